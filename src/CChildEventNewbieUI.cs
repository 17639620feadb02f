/*
 * Builds and refreshes the newbie-event page of the shared total-event popup, and mails a slot's
 * reward when its claim button is pressed. The page is a grid of reward slots laid out in rows of
 * seven. Start creates or reuses the popup, records the newbie tab as current and saves it, then
 * runs the InitScroll coroutine. InitScroll reads the newbie event list from the daily control and
 * the claim states kept in shop tab list 3 of the user's save. On every pass it creates any
 * missing rows and items and rebinds each slot's labels and buttons. EH_btn_Reward moves a
 * claimable slot to claimed, sends the mail and saves, then calls ResetDisplay so that InitScroll
 * redraws the slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ScottGarland;

/// <summary>
/// Child page for the newbie event tab. It finds, creates and wires every widget by name through
/// m_CUI, and each of those names ends in the "_total" suffix.
/// </summary>
public class CChildEventNewbieUI : CChildUI {

    //=========================================================================
    // Variable
    //=========================================================================
    bool                        m_bUpdate;     // 업데이트

    //=========================================================================
    // Init Function
    //=========================================================================
    //-------------------------------------------------------------------------
    void        OnDestroy()
    {

    }

    //-------------------------------------------------------------------------
    void Awake()
    {

    } // Awake()

    // 처음 생성
    //-------------------------------------------------------------------------
    void Start()
    {
        // The lookup name is Unity's clone name plus this suffix, which is the same suffix handed
        // to AddDynamicUI below.
        string strIndex = "_total";

        // The normal event page uses this same popup name. The popup is created and registered
        // only when it is absent; otherwise it is just pointed at this child page.
        if (m_CUI.GetUI(string.Concat("popup_total_event_Panel(Clone)", strIndex)) == null)
        {
            GameObject go = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
            // Mounted under the "Anchor" widget and registered as a popup owned by the newbie
            // event page.
            m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(go.name, EChildID.eventNewbie);
        }
        else
        {
            m_CUI.SetPopupChildID(string.Concat("popup_total_event_Panel(Clone)", strIndex), EChildID.eventNewbie);
        }

        // Stores the newbie tab as the current event tab and saves the account, so CommonEventUI
        // receives this tab.
        CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.newbie;
        CSingleton<CFileControl>.Instance.SaveAccount();
        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

        CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;

        // The gameplay UI instance can be null, and the event-item refresh is skipped in that
        // case.
        if (pGamePlayUI != null)
        {
            pGamePlayUI.UpdateEventItem(true);
        }
        // With a delay of zero, the slot list is built by the coroutine rather than inline in
        // Start.
        StartCoroutine(InitScroll(0f));

    } // Start()

    //-------------------------------------------------------------------------
    public override bool Escape()
    {
        
        // Always returns false and takes no action of its own on escape.
        return false;

    } // Escape()

    //=========================================================================
    // Event Function
    //=========================================================================
    //-------------------------------------------------------------------------
    void        Update() {

        // CommonEventUI runs once more, on the first Update only, with whatever tab is current at
        // that time. The flag stops every later frame from repeating it.
        if (m_bUpdate == true)
            return;
        m_bUpdate = true;

        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

    } // Update()

    //-------------------------------------------------------------------------
    public void ResetDisplay()
    {
        // Reruns InitScroll, which keeps items already created and rebinds their labels, check
        // marks and buttons.
        StartCoroutine(InitScroll(0f));
    }

    //-------------------------------------------------------------------------
    IEnumerator InitScroll(float fDelay)
    {
        // Even a zero delay suspends the coroutine until a later frame before the grid is checked.
        yield return new WaitForSeconds(fDelay);
        string strIndex = "_total";

        // Nothing is built while the newbie grid widget cannot be found.
        if(m_CUI.GetUI(m_CUI.SbString("event_set_newbie_item_grid",strIndex)) == null)
        {
            yield break;
        }

        // Loaded once here, then instantiated for each item that does not exist yet.
        GameObject pPrefab      = (GameObject)ResourceSwitcher.Load("Prefabs/UI/event_item");
        GameObject newColumn    = null;

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CDailyControl   pDailyControl   = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        CItemControl    pItemControl    = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        List<cShopTab> pTabArr = null;

        // Claim states for newbie slots live in shop tab list 3. If that key is absent, every slot
        // is drawn with no check mark and no claim button.
        if(pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(3))
        {
            pTabArr = pUserInfo.pShopSaveInfo.dicShopTab[3];
        }

        // 현재 보여지는 최대 개수
        int iTotalCount     = 0;
        // iColumnCount counts the items placed in the current row (1 to 7), and iRecordCount
        // numbers the rows from 1.
        int iColumnCount    = 0;
        int iRecordCount    = 0;

        // 이벤트 컨테이너에 있는 데이터
        for (byte btContainer = 1; btContainer <= pDailyControl.lstNewbieEvent.Count; btContainer++)
        {
            // The loop counter starts at 1, so list entry i-1 becomes item i, and i goes into all
            // of that item's widget names.
            stNewbieEvent pNormalEvent = pDailyControl.lstNewbieEvent[btContainer - 1];

            // 슬롯
            cShopTab pEventTab      = null;
            cShopTab pEventTabTemp  = null;

            if(pTabArr != null)
            {
                // The first tab entry whose btSlot equals the event's btIndex is used; null
                // entries are skipped.
                for (int iSlot = 0; iSlot < pTabArr.Count; iSlot++)
                {
                    pEventTabTemp = pTabArr[iSlot];

                    if(pEventTabTemp == null)
                    {
                        continue;
                    }

                    if (pNormalEvent.btIndex == pEventTabTemp.btSlot)
                    {
                        pEventTab = pEventTabTemp;
                        break;
                    }
                }
            }

            // 횟수가 7개임 7개를 넘기 전에 미리 생성하기
            if (iTotalCount % 7 == 0)
            {
                // A new row starts before items 1, 8, 15 and so on, where iTotalCount is 0, 7, 14.
                // For example, the 9th event sees iTotalCount 8, so it stays in row 2 and becomes
                // column 2.
                iRecordCount++;
                iColumnCount = 0;

                // A row widget is created only if it is missing. It goes under the grid, with the
                // row number added to its name.
                if (m_CUI.GetUI(m_CUI.SbString("event_weekly_check_slot(Clone)", iRecordCount, strIndex)) == null)
                {
                    GameObject pPrefabColumn = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/event_weekly_check_slot"));
                    m_CUI.AddDynamicUI(pPrefabColumn.transform, m_CUI.SbString("event_set_newbie_item_grid", strIndex), m_CUI.SbString(iRecordCount, strIndex));
                }
            }

            iTotalCount++;
            iColumnCount++;

            // 해당 Ui가 없으면 생성 있으면 생성 하지 말기
            if (m_CUI.GetUI(m_CUI.SbString("event_item(Clone)", btContainer, strIndex)) == null)
            {
                // An item is created only once. Its parent is the weekly_slot cell named from
                // column index iColumnCount-1 (0 to 6) and the row number. On a redraw, an
                // existing item keeps its icon and pack widgets.
                newColumn = (GameObject)Instantiate(pPrefab);

                // 탭에 있는 칸수 2계층으로 생성한 이유는 매 7칸마다 부모 설정이 다르기 때문이다.
                m_CUI.AddDynamicUI(newColumn.transform, m_CUI.SbString("weekly_slot",
                    iColumnCount - 1, iRecordCount, strIndex), m_CUI.SbString(btContainer, strIndex));

                // 이벤트 엘리먼트 이미지 설정
                switch (pItemControl.GetItemType(pNormalEvent.iItemIndex))
                {
                    // The icon comes from the info record for the item's type; a type with no case
                    // here leaves the sprite unchanged.
                    case CItem.e_Type.rune:
                        {
                            stRuneInfo pRuneInfo = pItemControl.GetRuneInfo(pNormalEvent.iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("event_item_element", btContainer, strIndex), pRuneInfo.strIcon);
                            break;
                        }

                    case CItem.e_Type.material:
                        {
                            stMaterialInfo pMaterialInfo = pItemControl.GetMaterialInfo(pNormalEvent.iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("event_item_element", btContainer, strIndex), pMaterialInfo.strIcon);
                            break;
                        }

                    case CItem.e_Type.etc:
                        {
                            stEtcInfo pEtcInfo = pItemControl.GetEtcInfo(pNormalEvent.iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("event_item_element", btContainer, strIndex), pEtcInfo.strIcon);

                            // Day packs also get a pack_mix overlay on the icon. The overlay's set
                            // node for this item index is switched on and the overlay is scaled to
                            // 0.65. Its day label shows iItemCount followed by text 10010731.
                            if(CDefine.IsDayPack(pNormalEvent.iItemIndex))
                            {
                                GameObject pPrefabPack = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/pack_mix"));
                                m_CUI.AddDynamicUI(pPrefabPack.transform, m_CUI.SbString("event_item_element", btContainer, strIndex), m_CUI.SbString(btContainer, strIndex));
                                m_CUI.ActiveUI(m_CUI.SbString("pack_set_",pNormalEvent.iItemIndex.ToString(),btContainer, strIndex), true, true);
                                m_CUI.EditScale(m_CUI.SbString("pack_mix(Clone)", btContainer, strIndex), 0.65f);
                                m_CUI.ActiveUI(m_CUI.SbString("pack_mix_day", btContainer, strIndex), true, false);

                                CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                                m_CUI.EditUILabelText(m_CUI.SbString("pack_mix_day", btContainer, strIndex), m_CUI.SbString(pNormalEvent.iItemCount, pLanguageControl.GetText(10010731)));
                            }

                            break;
                        }

                    case CItem.e_Type.part:
                        {
                            stPartInfo pPartInfo = pItemControl.GetPartInfo(pNormalEvent.iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("event_item_element", btContainer, strIndex), pPartInfo.strIcon);
                            break;
                        }

                    case CItem.e_Type.relic:
                        {
                            stRelicInfo pRelicInfo = pItemControl.GetRelicInfo(pNormalEvent.iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("event_item_element", btContainer, strIndex), pRelicInfo.strIcon);
                            break;
                        }

                    case CItem.e_Type.character:
                        {
                            stItemChaInfo pItemChaInfo = pItemControl.GetItemChaInfo(pNormalEvent.iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("event_item_element", btContainer, strIndex), pItemChaInfo.strIcon);
                            break;
                        }
                }
            }

            // 엘리먼트 버튼에 = 아이템 상세보기 할 아이콘
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_item_element", btContainer, strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
            // Pressing and releasing the icon calls the detail handlers on m_CUI, not on this
            // page, with the item index as the data.
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_item_element", btContainer, strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("Btt_item_element", btContainer, strIndex), pNormalEvent.iItemIndex, UIButtonMessage.Trigger.OnPress);
            // For day packs, iItemCount is also stored as the third data value for both the press
            // and the release trigger.
            if (CDefine.IsDayPack(pNormalEvent.iItemIndex))
            {
                m_CUI.SetUIData3(m_CUI.SbString("Btt_item_element", btContainer, strIndex), pNormalEvent.iItemCount, UIButtonMessage.Trigger.OnPress);
            }

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_item_element", btContainer, strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_item_element", btContainer, strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("Btt_item_element", btContainer, strIndex), pNormalEvent.iItemIndex, UIButtonMessage.Trigger.OnRelease);
            if (CDefine.IsDayPack(pNormalEvent.iItemIndex))
            {
                m_CUI.SetUIData3(m_CUI.SbString("Btt_item_element", btContainer, strIndex), pNormalEvent.iItemCount, UIButtonMessage.Trigger.OnRelease);
            }

            // 스프라이트 이미지
            m_CUI.EditUILabelText(m_CUI.SbString("event_item_element_name", btContainer, strIndex), pNormalEvent.btIndex.ToString());
            // pEventTab may be null when no tab entry matches; the slot then shows no claim state.
            // Claim state 2 shows the check mark.
            m_CUI.ActiveUI(m_CUI.SbString("event_item_element_check", btContainer, strIndex), pEventTab != null && pEventTab.iItemIndex == 2, false);

            // 스프라이트 수량 
            // 0 은 아무것도 없음 1은 받을수 있음 2는 굿!
            int iItemCount = pNormalEvent.iItemCount;
            // A day pack's iItemCount already appears on its pack day label, so its count label
            // reads "x 1".
            if (CDefine.IsDayPack(pNormalEvent.iItemIndex))
            {
                iItemCount = 1;
            }

            // The counts of these two item indices are formatted with InsertAlphabet; every other
            // item uses InsertComma.
            if (pNormalEvent.iItemIndex == 899994 || pNormalEvent.iItemIndex == 899998)
            {
                m_CUI.EditUILabelText(m_CUI.SbString("event_item_element_num", btContainer, strIndex), m_CUI.SbString("x ",
                    m_CUI.InsertAlphabet(iItemCount.ToString(), 0, false)));
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("event_item_element_num", btContainer, strIndex), m_CUI.SbString("x "
                    + m_CUI.InsertComma(iItemCount.ToString())));
            }

            // The claim button shows only in state 1, the same test EH_btn_Reward makes. The whole
            // event record is stored as its click data.
            m_CUI.ActiveUI(m_CUI.SbString("Btt_item_ok", btContainer, strIndex), pEventTab != null && pEventTab.iItemIndex == 1, false);
            // Unlike the icon, the claim button calls this page's own EH_btn_Reward.
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_item_ok", btContainer, strIndex), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_item_ok", btContainer, strIndex), "EH_btn_Reward", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_item_ok", btContainer, strIndex), pNormalEvent, UIButtonMessage.Trigger.OnClick);
        }

        // Once every slot is bound, the scroll view is clamped to its bounds and the grid is
        // repositioned at once so that new rows and items are laid out.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("event_set_newbie_item_Panel", strIndex), 0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("event_set_newbie_item_grid", strIndex), true);
    } // InitScroll()

    //-------------------------------------------------------------------------
    void EH_btn_Reward(object data)
    {
        // data is the clicked button object, and its name keys the event record stored by
        // InitScroll. A button with no stored record is ignored.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        stNewbieEvent stNormalEvent = (stNewbieEvent)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // The 30-day mail expiry is counted from server time.
        System.DateTime pSytemTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        List<cShopTab> pTabArr = null;

        // The claim state is read again from the live save instead of from the button, so a slot
        // pays out only while it is still in state 1.
        if(pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(3))
        {
            pTabArr = pUserInfo.pShopSaveInfo.dicShopTab[3];
        }

        cShopTab pEventTab = null;

        if(pTabArr != null)
        {
            cShopTab pEventTabTemp = null;
            for (int iSlot = 0; iSlot < pTabArr.Count; iSlot++)
            {
                pEventTabTemp = pTabArr[iSlot];

                if(pEventTabTemp == null)
                {
                    continue;
                }

                if (stNormalEvent.btIndex == pEventTabTemp.btSlot)
                {
                    pEventTab = pEventTabTemp;
                    break;
                }
            }
        }

        // 이벤트 데이터가 있으면
        if (pEventTab != null && pEventTab.iItemIndex == 1)
        {
            // The state becomes 2 before any mail is sent, so a second click on the same slot
            // finds nothing claimable.
            pEventTab.iItemIndex = 2;

            // Item 410001 is mailed as iItemCount separate mails of one each, passing iPrice*10+i
            // after true. For example, iPrice 5 and count 3 give 50, 51 and 52. Every other item
            // goes in one mail of the full count, passing iPrice*10.
            if(stNormalEvent.iItemIndex == 410001)
            {
                for (int i = 0; i < stNormalEvent.iItemCount; i++)
                {
                    pUserInfo.SendMail(
                        0,
                        string.Empty, 
                        stNormalEvent.iItemIndex, 
                        1, 
                        pSytemTime.AddDays(30), 
                        32202063, 
                        0, 
                        true, 
                        pEventTab.iPrice * 10 + i, 
                        (byte)EMailType.newbie);
                }
            }
            else
            {
                // 우편으로 30일안에 내게 아이템 저장.
                pUserInfo.SendMail(
                    0, 
                    string.Empty, 
                    stNormalEvent.iItemIndex, 
                    stNormalEvent.iItemCount, 
                    pSytemTime.AddDays(30), 
                    32202063, 
                    0, 
                    true, 
                    pEventTab.iPrice * 10, 
                    (byte)EMailType.newbie);
            }

            CLanguageControl    pLanguageControl    = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSystemMessageControl pSysMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            // The first text is the same number passed to SendMail. The message stays for 2
            // seconds.
            pSysMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(pLanguageControl.GetText(32202063), "\n", 
                                                                            pLanguageControl.GetText(20001628),"\n", 
                                                                            pLanguageControl.GetText(20001629)));

            // Saves the file after the claim state has changed.
            CSingleton<CFileControl>.Instance.SaveFile(false, false);

            // Clears any pending gacha invoke, then starts one for this reward's item index and
            // count.
            m_CUI.ClearGachaInvoke();
            m_CUI.StartCoroutine(m_CUI.DailyGachaInvoke(0f, stNormalEvent.iItemIndex, stNormalEvent.iItemCount, 1, 0));
            // Redraws the list, so this slot now shows its check mark and hides its claim button.
            ResetDisplay();
        }
    } // EH_btn_Reward()

} // CChildEventNewbieUI()
