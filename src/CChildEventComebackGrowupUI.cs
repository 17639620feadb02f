/*
 * Shows the comeback growth event as a reusable scrolling grid of quest rows and pays out a row's
 * reward by mail when its button is clicked. Start finds or creates the shared total panel, tags
 * it for eventComebackGrowup, records the tab and starts the InitScroll coroutine. InitScroll
 * rebuilds the grid from the daily control's event list. EH_btn_reward matches the clicked row to
 * a saved shop tab slot, marks it claimed, mails the reward, saves and redraws through
 * ResetDisplay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CChildEventComebackGrowupUI : CChildUI
{
    /// <summary>
    /// Set on the first Update so CommonEventUI runs there once after Start. It is never cleared.
    /// </summary>
    private bool m_bUpdate;

    private void OnDestory()
    {
    }

    private void Awake()
    {
    }

    private void Start()
    {
        string strIndex = "_total";
        if (m_CUI.GetUI(m_CUI.SbString("popup_total_event_Panel(Clone)", strIndex)) == null)
        {
            GameObject gameObject = (GameObject) UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
            m_CUI.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.eventComebackGrowup);
        }
        else
        {
            m_CUI.SetPopupChildID(m_CUI.SbString("popup_total_event_Panel(Clone)", strIndex), CChildUI.EChildID.eventComebackGrowup);
        }
        CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.comebackgrowup;
        CSingleton<CFileControl>.Instance.SaveAccount();
        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
        CGamePlayUI instance = CSingletonMono<CGamePlayUI>.Instance;
        if (instance != null)
        {
            instance.UpdateEventItem(true);
        }
        // InitScroll is a coroutine here, so the grid is filled after its wait rather than inside
        // Start.
        StartCoroutine(InitScroll(0f));
    }

    public override bool Escape()
    {
        return false;
    }

    private void Update()
    {
        if (m_bUpdate)
        {
            return;
        }
        m_bUpdate = true;
        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
    }

    public void ResetDisplay()
    {
        StartCoroutine(InitScroll(0f));
    }

    /// <summary>
    /// Both callers pass 0. If the grid widget is missing when the wait ends, the coroutine stops
    /// without changing anything.
    /// </summary>
    private IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        string strUIGrid = "comeback_growup_quest_grid_total";
        if (m_CUI.GetUI(strUIGrid) == null)
        {
            yield break;
        }
        CAdvanceControl pAdvanceControl = (CAdvanceControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CDailyControl pDailyControl = (CDailyControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        CItemControl pItemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        List<cShopTab> lstShopTab = null;
        if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(5))
        {
            lstShopTab = pUserInfo.pShopSaveInfo.dicShopTab[5];
        }
        // The cell count is read before the grid is cleared. Only rows below that count get a
        // dynamic element attached.
        int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
        m_CUI.UIReuseGridClearItem(strUIGrid, false);
        // The counter is a byte, so the loop cannot end if the list ever holds 255 or more
        // entries. Each cell's data index is btRow - 1.
        for (byte btRow = 1; btRow <= pDailyControl.lstCombackGrowupEvent.Count; btRow = (byte) (btRow + 1))
        {
            m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(btRow - 1, pDailyControl.lstCombackGrowupEvent[btRow - 1], null, null), false);
            // A row gets an element only if its cell is among the existing ones and no element for
            // that index exists yet, so repeated redraws do not attach a second one.
            if (btRow - 1 < iCellCount && m_CUI.GetUI(m_CUI.SbString("comeback_growup_element(Clone)", btRow - 1)) == null)
            {
                UIReuseScrollViewCell uIReuseScrollViewCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, btRow - 1);
                m_CUI.AddDynamicUI(uIReuseScrollViewCell, strUIGrid, (btRow - 1).ToString());
                uIReuseScrollViewCell.SetIndex((btRow - 1).ToString());
            }
        }
        // All cells are refreshed at the end from the data items added above.
        m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
    }

    private void EH_btn_reward(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        // The click data is the row's event entry, which is cast back to read its index and
        // reward.
        stComebackGrowupEvent stComebackGrowupEvent = (stComebackGrowupEvent) m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        DateTime now = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        List<cShopTab> list = null;
        if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(5))
        {
            list = pUserInfo.pShopSaveInfo.dicShopTab[5];
        }
        // Picks the first non-null tab in list 5 whose slot equals the row's index. With no match,
        // or no list, the click does nothing.
        cShopTab cShopTab = null;
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                cShopTab cShopTab2 = list[i];
                if (cShopTab2 != null)
                {
                    if (stComebackGrowupEvent.btIndex == cShopTab2.btSlot)
                    {
                        cShopTab = cShopTab2;
                        break;
                    }
                }
            }
        }
        if (cShopTab != null)
        {
            // Only a tab with value 1 pays out. It is set to 2 before anything is sent, so a
            // repeated click finds 2 and does nothing.
            if (cShopTab.iItemIndex == 1)
            {
                cShopTab.iItemIndex = 2;
                // Item 410001 is sent as iItemCount separate mails of one each, with the mail ID
                // made by joining 6 to the row index. Index 3 with count 3 gives IDs 63, 64 and
                // 65. Mails expire 30 days after server time.
                if (stComebackGrowupEvent.iItemIndex == 410001)
                {
                    for (int j = 0; j < stComebackGrowupEvent.iItemCount; j++)
                    {
                        int iMailId = Convert.ToInt32(6.ToString() + stComebackGrowupEvent.btIndex.ToString());
                        pUserInfo.SendMail(0L, string.Empty, stComebackGrowupEvent.iItemIndex, 1, now.AddDays(30.0), 32202059, 0, true, iMailId + j, 9);
                    }
                }
                else
                {
                    // Every other item goes in one mail with the full count. Its ID joins 6, 0010
                    // and the index, so index 3 gives 600103.
                    int iMailId = Convert.ToInt32(6.ToString() + "0010" + stComebackGrowupEvent.btIndex.ToString());
                    pUserInfo.SendMail(0L, string.Empty, stComebackGrowupEvent.iItemIndex, stComebackGrowupEvent.iItemCount, now.AddDays(30.0), 32202059, 0, true, iMailId, 9);
                }
                CLanguageControl cLanguageControl = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                CSystemMessageControl cSystemMessageControl = (CSystemMessageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                // A two-second center message combines texts 32202059, 20001628 and 20001629.
                cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(cLanguageControl.GetText(32202059), "\n", cLanguageControl.GetText(20001628), "\n", cLanguageControl.GetText(20001629)), 0f);
                // The changed claim value is saved before the gacha effect starts and the grid is
                // redrawn.
                CSingleton<CFileControl>.Instance.SaveFile(false);
                m_CUI.ClearGachaInvoke();
                m_CUI.StartCoroutine(m_CUI.DailyGachaInvoke(0f, stComebackGrowupEvent.iItemIndex, stComebackGrowupEvent.iItemCount, 1, 0f));
                ResetDisplay();
            }
        }
    }
}
