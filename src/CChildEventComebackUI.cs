/*
 * Builds and refreshes the comeback event popup. Start makes sure the shared "_total" event panel
 * exists and is tagged for this child. It then records the comeback tab, saves the account, fills
 * the common event UI and starts InitScroll. InitScroll lays out one cell per entry of the daily
 * control's comeback list, in rows of seven. Each entry's state comes from the save slot under
 * shop tab 2 whose btSlot equals the entry's btDaily: state 1 shows the claim button and state 2
 * shows the check mark. EH_btn_Reward handles that claim button; it moves a state-1 slot to state
 * 2, mails the reward, saves and calls ResetDisplay, which reruns InitScroll to redraw the states.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using ScottGarland;

public class CChildEventComebackUI : CChildUI
{
    /// <summary>
    /// Set on the first Update so that CommonEventUI is refreshed there exactly once after Start;
    /// nothing here clears it again.
    /// </summary>
    private bool m_bUpdate;

    private void OnDestroy()
    {
    }

    void Awake()
    {
    }

	// Use this for initialization
	void Start () {
        // Suffix appended to every dynamic UI name in this popup, so the panel, grid, rows and
        // cells are all looked up as name plus "_total"; InitScroll uses the same suffix and must
        // stay in step with it.
        string strIndex = "_total";
        // If the panel already exists, it is only retagged with the comeback child ID and not
        // instantiated a second time.
        if (m_CUI.GetUI("popup_total_event_Panel(Clone)" + strIndex) == null)
        {
            GameObject children = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
            m_CUI.AddDynamicUI(children.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(children.name, CChildUI.EChildID.eventComeback);
        }
        else
        {
            m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + strIndex, CChildUI.EChildID.eventComeback);
        }
        // The tab is set before SaveAccount, so the saved account holds comeback as the current
        // tab, and before CommonEventUI, which is passed this value.
        CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.comeback;
        CSingleton<CFileControl>.Instance.SaveAccount();
        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

        CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
        // The gameplay UI may be absent, so its event item is refreshed only when an instance
        // exists.
        if (pGamePlayUI != null)
        {
            pGamePlayUI.UpdateEventItem(true);
        }
        // The coroutine suspends on WaitForSeconds even with zero delay, so the grid is filled
        // after this Start has returned.
        StartCoroutine(InitScroll(0f));
	}

    public override bool Escape()
    {
        // Returns false unconditionally; how the caller treats that result is decided outside this
        // class.
        return false;
    }

    void Update()
    {
        // Only the first frame gets past this check, so CommonEventUI runs one more time after the
        // call in Start.
        if (m_bUpdate)
        {
            return;
        }
        m_bUpdate = true;
        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

    }

    public void ResetDisplay()
    {
        // Existing cells are kept because InitScroll only instantiates names it cannot find, but
        // buttons, labels and check marks are all set again from the current save slots.
        StartCoroutine(InitScroll(0f));
    }

    IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        string strIndex = "_total";

        // Nothing is filled if the grid has not been created under the panel yet.
        if (m_CUI.GetUI(m_CUI.SbString("event_set_comeback_item_grid", strIndex)) == null)
        {
            yield break;
        }

        GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/UI/event_item");
        GameObject newColumn = null;
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        List<cShopTab> lstShopTab = null;
        // Without this key lstShopTab stays null, and pTab is null for every entry below.
        if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(2))
            lstShopTab = pUserInfo.pShopSaveInfo.dicShopTab[2];

        int iTotalCount = 0, iColumnCount = 0, iRecordCount = 0;

        // i is 1-based because it becomes part of each cell's UI name; for example, list entry 0
        // is named with i = 1.
        for (byte i = 1; i <= pDailyControl.lstComebackEvent.Count; i++)
        {
            stComebackEvent stInfo = pDailyControl.lstComebackEvent[i - 1];

            cShopTab pTab = null;
            cShopTab pTemp = null;
            if (lstShopTab != null)
            {
                // The first slot whose btSlot equals the entry's btDaily wins; null slots are
                // skipped.
                for (int slot = 0; slot < lstShopTab.Count; slot++)
                {

                    pTemp = lstShopTab[slot];
                    if (pTemp == null)
                        continue;

                    if (stInfo.btDaily == pTemp.btSlot)
                    {
                        pTab = pTemp;
                        break;
                    }
                }
            }

            // Starts a new row every seven cells. Before the 8th entry iTotalCount is 7, so
            // iRecordCount goes from 1 to 2 and the column resets to 0; after the increments the
            // cell goes under weekly_slot column 0 of row 2.
            if (iTotalCount % 7 == 0)
            {
                iRecordCount++; iColumnCount = 0;

                if (m_CUI.GetUI(m_CUI.SbString("event_weekly_check_slot(Clone)", iRecordCount, strIndex)) == null)
                {
                    GameObject item = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/event_weekly_check_slot"));
                    m_CUI.AddDynamicUI(item.transform, m_CUI.SbString("event_set_comeback_item_grid", strIndex), m_CUI.SbString(iRecordCount, strIndex));
                }
            }
            iTotalCount++; iColumnCount++;

            // Cells are created only once, so on later runs the icon setup below is skipped and
            // only the buttons and states are rewritten.
            if (m_CUI.GetUI(m_CUI.SbString("event_item(Clone)", i, strIndex)) == null)
            {
                newColumn = (GameObject)GameObject.Instantiate(go);
                m_CUI.AddDynamicUI(newColumn.transform, m_CUI.SbString("weekly_slot", (iColumnCount - 1), iRecordCount, strIndex), m_CUI.SbString(i, strIndex));

                switch (pItemControl.GetItemType(stInfo.iItemIndex))
                {
                    case CItem.e_Type.rune:
                        stRuneInfo pStRelicInfo = pItemControl.GetRuneInfo(stInfo.iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("event_item_element", i, strIndex), pStRelicInfo.strIcon);
                        break;
                    case CItem.e_Type.material:
                        stMaterialInfo pStMaterialInfo = pItemControl.GetMaterialInfo(stInfo.iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("event_item_element", i, strIndex), pStMaterialInfo.strIcon);
                        break;
                    case CItem.e_Type.etc:
                        stEtcInfo pStEtcInfo = pItemControl.GetEtcInfo(stInfo.iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("event_item_element", i, strIndex), pStEtcInfo.strIcon);
                        // Day packs also get a scaled pack_mix overlay inside the cell. The
                        // pack_set_ child named by the item index is activated, and the day label
                        // shows iItemCount followed by a localized text.
                        if (CDefine.IsDayPack(stInfo.iItemIndex) == true)
                        {
                            GameObject dayPack = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/pack_mix"));
                            m_CUI.AddDynamicUI(dayPack.transform, m_CUI.SbString("event_item_element", i, strIndex), m_CUI.SbString(i, strIndex));

                            m_CUI.ActiveUI(m_CUI.SbString("pack_set_", stInfo.iItemIndex.ToString(), i, strIndex), true, true);
                            m_CUI.EditScale(m_CUI.SbString("pack_mix(Clone)", i, strIndex), 0.65f);
                            m_CUI.ActiveUI(m_CUI.SbString("pack_mix_day", i, strIndex), true);
                            CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                            m_CUI.EditUILabelText(m_CUI.SbString("pack_mix_day", i, strIndex), m_CUI.SbString(stInfo.iItemCount, cLang.GetText(10010731)));
                        }
                        break;
                    case CItem.e_Type.part:
                        stPartInfo pStPartInfo = pItemControl.GetPartInfo(stInfo.iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("event_item_element", i, strIndex), pStPartInfo.strIcon);
                        break;
                    case CItem.e_Type.relic:
                        stRelicInfo pRelicInfo = pItemControl.GetRelicInfo(stInfo.iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("event_item_element", i, strIndex), pRelicInfo.strIcon);
                        break;
                    case CItem.e_Type.character:
                        stItemChaInfo pStItemChaInfo = pItemControl.GetItemChaInfo(stInfo.iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("event_item_element", i, strIndex), pStItemChaInfo.strIcon);
                        break;
                }
            }

            // Press and release on the item go to m_CUI's detail handlers with the item index. Day
            // packs also carry iItemCount as third data, the same value that the count label below
            // replaces with 1.
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_item_element", i, strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_item_element", i, strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("Btt_item_element", i, strIndex), stInfo.iItemIndex, UIButtonMessage.Trigger.OnPress);
            if (CDefine.IsDayPack(stInfo.iItemIndex) == true)
            {
                m_CUI.SetUIData3(m_CUI.SbString("Btt_item_element", i, strIndex), stInfo.iItemCount, UIButtonMessage.Trigger.OnPress);
            }

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_item_element", i, strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_item_element", i, strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("Btt_item_element", i, strIndex), stInfo.iItemIndex, UIButtonMessage.Trigger.OnRelease);
            if (CDefine.IsDayPack(stInfo.iItemIndex) == true)
            {
                m_CUI.SetUIData3(m_CUI.SbString("Btt_item_element", i, strIndex), stInfo.iItemCount, UIButtonMessage.Trigger.OnRelease);
            }

            // An entry with no save slot of the same btSlot value under shop tab 2 is shown as
            // neither ready nor claimed.
            m_CUI.EditUILabelText(m_CUI.SbString("event_item_element_name", i, strIndex), stInfo.btDaily.ToString());
            // The check mark is shown only for a matched slot in state 2.
            m_CUI.ActiveUI(
                m_CUI.SbString("event_item_element_check", i, strIndex), pTab != null && pTab.iItemIndex == 2, false);

            int iItemCount = stInfo.iItemCount;
            // Day packs show x 1, since their count is the day value already shown on the overlay.
            if (CDefine.IsDayPack(stInfo.iItemIndex) == true)
            {
                iItemCount = 1;
            }
            // These two item indices format the count with InsertAlphabet; every other item uses
            // InsertComma.
            if (stInfo.iItemIndex == 899994 || stInfo.iItemIndex == 899998)
                m_CUI.EditUILabelText(m_CUI.SbString("event_item_element_num", i, strIndex), m_CUI.SbString("x ", m_CUI.InsertAlphabet(iItemCount.ToString(), 0, false)));
            else
                m_CUI.EditUILabelText(m_CUI.SbString("event_item_element_num", i, strIndex), m_CUI.SbString("x ", m_CUI.InsertComma(iItemCount.ToString())));

            // The claim button is shown only for state 1. It carries the whole entry struct, which
            // EH_btn_Reward reads back from the OnClick data.
            m_CUI.ActiveUI(m_CUI.SbString("Btt_item_ok", i, strIndex), pTab != null && pTab.iItemIndex == 1, false);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_item_ok", i, strIndex), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_item_ok", i, strIndex), "EH_btn_Reward", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_item_ok", i, strIndex), stInfo, UIButtonMessage.Trigger.OnClick);
        }
        // Once all cells are placed, the scroll view is pulled back within bounds and the grid
        // repositioned.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("event_set_comeback_item_Panel", strIndex), 0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("event_set_comeback_item_grid", strIndex), true);
    }

    /// <summary>
    /// data is the clicked button's GameObject, and its name keys the OnClick data set in
    /// InitScroll. The slot is searched again here, not kept from the layout pass, so the current
    /// saved state decides.
    /// </summary>
    void EH_btn_Reward(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        stComebackEvent stData = (stComebackEvent)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        DateTime pTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        List<cShopTab> lstShopTab = null;
        if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(2))
            lstShopTab = pUserInfo.pShopSaveInfo.dicShopTab[2];

        cShopTab pTab = null;
        cShopTab pTemp = null;
        if (lstShopTab != null)
        {
            for (int i = 0; i < lstShopTab.Count; i++)
            {
                pTemp = lstShopTab[i];
                if (pTemp == null)
                    continue;

                if (stData.btDaily == pTemp.btSlot)
                {
                    pTab = pTemp;
                    break;
                }
            }
        }

        // Only a state-1 slot is claimed. It is set to 2 before any mail is sent, so a repeat
        // click on the same entry finds state 2 and does nothing.
        if (pTab != null && pTab.iItemIndex == 1)
        {
            pTab.iItemIndex = 2;

            // Item 410001 is mailed one unit per mail, with the ninth argument pTab.iPrice * 10
            // plus the loop index; iPrice 4 and count 3 give 40, 41 and 42. Every other item goes
            // as one mail with the full count and iPrice * 10.
            if (stData.iItemIndex == 410001)
            {
                for (int iDummyIndex = 0; iDummyIndex < stData.iItemCount; iDummyIndex++)
                {
                    // Every mail gets the server time read above plus 30 days as its date
                    // argument.
                    pUserInfo.SendMail(0, "", stData.iItemIndex, 1, pTime.AddDays(30), 32100202, 0,
                                           true, (pTab.iPrice * 10) + iDummyIndex, 10);
                }
            }
            else
            {
                pUserInfo.SendMail(0, "", stData.iItemIndex, stData.iItemCount, pTime.AddDays(30), 32100202, 0,
                                           true, pTab.iPrice * 10, 10);
            }

            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSystemMessageControl pSystemMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            // Shows a centered system message that joins three localized texts with line breaks.
            pSystemMsgControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, m_CUI.SbString(pLang.GetText(32100202),
                "\n", pLang.GetText(20001628),
                "\n", pLang.GetText(20001629)));

            // Saves the changed slot state to file before the reward animation and the redraw.
            CSingleton<CFileControl>.Instance.SaveFile();

            // Pending gacha invokes are cleared before the one for this reward's item index and
            // count is started.
            m_CUI.ClearGachaInvoke();
            m_CUI.StartCoroutine(m_CUI.DailyGachaInvoke(0.0f, stData.iItemIndex, stData.iItemCount, 1));

            // Redraws the grid so this entry's claim button hides and its check mark shows.
            ResetDisplay();
        }
    }
}
