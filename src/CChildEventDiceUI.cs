/*
 * Runs the dice-board event panel. It builds or reuses the shared event popup and shows the event
 * period, the banner, the dice counts and the reward board, and it handles a roll. A roll
 * (EH_btn_Dice) locks the panel's buttons, throws the die and schedules timed triggers and
 * coroutines that step the player marker across board slots. DiceResult then commits the roll
 * through the user info and grants a slot or lap reward through EH_btn_Reward. That reward path
 * saves, shows a gacha display and calls ResetDisplay, whose InitScroll recomputes the counts
 * through ResetCount, redraws the labels and unlocks the buttons. OnDestroy cancels the triggers
 * of a roll still in flight.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ScottGarland;

/// <summary>
/// Every UI node is looked up through m_CUI by a prefab base name joined with an instance suffix:
/// the main panel uses _total, the daily-detail popup _ex and the completion popup _complete. Any
/// name built here must keep the matching suffix or the lookup will not find the node.
/// </summary>
public class CChildEventDiceUI : CChildUI
{
    //=========================================================================================================
    //  Variable
    //=========================================================================================================
    bool m_bUpdate = false;

    /// <summary>
    /// Dice counts derived by ResetCount from the saved shop entries of the dice event. They are
    /// zeroed and recomputed on each InitScroll, so they reflect the save data as of the last
    /// rebuild, and m_iNowHaveCount decides whether the roll button is enabled.
    /// </summary>
    int m_iTotalGetCount = 0;
    int m_iTotalUseCount = 0;
    int m_iNowHaveCount = 0;
    int m_iTodayGetCount = 0;
    int m_iCompleteCount = 0;
    //=========================================================================================================
    //  Function
    //=========================================================================================================
    public CChildEventDiceUI()
    {
    }
    /// <summary>
    /// Cancels a roll still in flight. The five trigger types are the ones EH_btn_Dice schedules,
    /// so removing them stops delayed rotations, messages and the dice removal from firing after
    /// the panel is gone. Queued marker moves and the thrown dice object are cleared as well. If
    /// the trigger manager is unavailable the method returns early and nothing is removed.
    /// </summary>
    private void OnDestroy()
    {
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        if( pTriggerManager == null )return;
        pTriggerManager.RemoveTrigger(typeof(CTriggerSetTweenerEnable));
        pTriggerManager.RemoveTrigger(typeof(CTriggerSetLocalRotation));
        pTriggerManager.RemoveTrigger(typeof(CTriggerAddSystemMessage));
        pTriggerManager.RemoveTrigger(typeof(CTriggerSetTweenerDuration));
        pTriggerManager.RemoveTrigger(typeof(CTriggerRemoveDynamicUI));
        m_CUI.ClearMovingUI();
        string strIndex = "_total";
        m_CUI.RemoveDynamicUI("obj_ItemDice(Clone)"+strIndex,true);
    }
    void Awake()
    {
    }
    void Start()
    {
        string strIndex = "_total";
        //  이벤트 창 추가
        if (m_CUI.GetUI("popup_total_event_Panel(Clone)" + strIndex) == null)
        {
            // If the shared event popup does not exist yet it is instantiated and registered under
            // the dice child id; an existing one is only reassigned to the dice child id, so no
            // second copy is made.
            GameObject coUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
            m_CUI.AddDynamicUI(coUI.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(coUI.name, CChildUI.EChildID.eventDice);
        }
        else
        {
            m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + strIndex, CChildUI.EChildID.eventDice);
        }
        // The dice tab is stored in the global UI state, which CommonEventUI reads here and again
        // on the first Update, before the account is saved.
        CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.dice;
        CSingleton<CFileControl>.Instance.SaveAccount();

        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

        // The game-play UI singleton may be absent, so the event-item refresh is skipped when it
        // is null.
        CGamePlayUI pGameUI = CSingletonMono<CGamePlayUI>.Instance;
        if( pGameUI != null )
        {
            pGameUI.UpdateEventItem(true);
        }
        //  스크롤 정보 출력
        InitScroll();
    }
    /// <summary>
    /// Returns true exactly when this panel's close button is disabled, which is the state
    /// SetAllButtonEnable(false) leaves during a roll, and false otherwise.
    /// </summary>
    public override bool Escape()
    {
        string strIndex = "_total";
        if (m_CUI.GetUIButtonEnable(m_CUI.SbString("Btt_close", strIndex)) == false)
        {
            return true;
        }
        return false;
    }

    void Update()
    {
        //  첫번째 업데이트 처리  해상도에 맞게 스크롤을 갱신하기 위해서 업데이트 한번 돌림
        if (m_bUpdate) return;
        // The flag is set before the call, so CommonEventUI runs on the first frame only and every
        // later frame returns at once.
        m_bUpdate = true;

        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
    }

    /// <summary>
    /// Public entry that rebuilds the whole panel. EH_btn_Reward calls it after granting a reward,
    /// so the counts, the marker position and the buttons show the new state.
    /// </summary>
    public void ResetDisplay()
    {
        InitScroll();
    }

    /// <summary>
    /// Redraws the main panel from the current dice event and the user's save data, and rebinds
    /// every button handler it uses, so it can be called repeatedly.
    /// </summary>
    void InitScroll()
    {
        bool bValue = true;
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent pEvent = pItemControl.GetEvent(cEvent.e_Type.dice);
        // Without a dice event nothing is drawn, and the popup is removed only when the dice tab
        // is the current event tab.
        if( pEvent == null )
        {
            if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.dice)
            {
                m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
            }
            return;
        }

        string strIndex = "_total";

        // Unlocks the tabs, the close button and the completion button that EH_btn_Dice locked;
        // the roll button is set further down from the dice count instead.
        SetAllButtonEnable(true);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        //  이벤트 시작, 끝
        string strStartTime = pEvent.lStartTime.ToString();
        // Keeps the yyyyMMdd part of the yyyyMMddHHmmss timestamp and inserts dots, the later
        // position first so that index 4 is not shifted, turning yyyyMMdd into yyyy.MM.dd.
        strStartTime = strStartTime.Substring(0, 8);
        strStartTime = strStartTime.Insert(6, ".");
        strStartTime = strStartTime.Insert(4, ".");
        // Server time is only a fallback: ParseExact replaces it with the event end time, and a
        // parse failure is swallowed so that the fallback stands.
        DateTime eNowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        try
        {
            eNowTime = DateTime.ParseExact(pEvent.lEndTime.ToString(), "yyyyMMddHHmmss", null);
        }
        catch
        {
        }
        // One day is subtracted before display, so an end timestamp at 00:00:00 shows the previous
        // day as the last date.
        eNowTime = eNowTime.AddDays(-1);
        // Converting back to a yyyyMMddHHmmss number lets the end date use the same
        // substring-and-dot formatting as the start date.
        long lEndTime = long.Parse(eNowTime.ToString("yyyyMMddHHmmss"));
        string strEndTime = lEndTime.ToString();
        strEndTime = strEndTime.Substring(0, 8);
        strEndTime = strEndTime.Insert(6, ".");
        strEndTime = strEndTime.Insert(4, ".");

        m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_event_dice_time_limit", strIndex), m_CUI.SbString(strStartTime, "\n~ ", strEndTime));

        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // Both banner sprites are hidden first and then only one is shown: banner02 for events
        // whose iIndex exceeds 75, banner01 otherwise.
        m_CUI.ActiveUI(m_CUI.SbString("sprite_event_banner01_dice", strIndex), false);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_event_banner02_dice", strIndex), false);

        string uiSpriteName = "sprite_event_banner01_dice";
        if (pEvent.iIndex > 75)
        {
            uiSpriteName = "sprite_event_banner02_dice";
        }

        m_CUI.ActiveUI(m_CUI.SbString(uiSpriteName, strIndex), true);

        // The banner image follows the option language. Korean and Japanese have their own sprite
        // names, and any other language uses the English one.
        if (pOptionControl.eLang == COptionControl.E_LANG.LANG_KOR)
        {
            m_CUI.EditUISprite(m_CUI.SbString(uiSpriteName, strIndex), pEvent.strBannerUI_1);
        }
        else if (pOptionControl.eLang == COptionControl.E_LANG.LANG_JAP)
        {
            m_CUI.EditUISprite(m_CUI.SbString(uiSpriteName, strIndex), pEvent.strBannerUI_1_jp);
        }
        else
        {
            m_CUI.EditUISprite(m_CUI.SbString(uiSpriteName, strIndex), pEvent.strBannerUI_1_en);
        }

        //  횟수
        string strCount = pLangControl.GetText(30060001).Replace("(", string.Empty).Replace("[value]", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        List<cShopTab> lstShopTab = null;
        // The dice event's save entries are keyed by the event's iItemIndex. The list stays null
        // when the user has none, and every loop over it checks for that.
        if( pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex) == true )
        {
            lstShopTab = pUserInfo.pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
        }
        DateTime eTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        // Today is compared as a yyyyMMdd integer against the iPrice of the save entries, the same
        // encoding ResetCount uses.
        int iToday = int.Parse(eTime.ToString("yyyyMMdd"));

        // Must run before the labels below, which read the count fields it fills.
        ResetCount();

        //  주사위 결과
        cShopTab pResultShopTab = pUserInfo.GetDiceResultShopTab(pEvent);
        // The result entry's iItemIndex holds the marker's board position. The marker is placed
        // directly on that slot button's local position, and the image tween is set to its normal
        // 0.5 s duration.
        int iNowPosition = pResultShopTab.iItemIndex;
        Vector3 v3Target = m_CUI.GetLocalPosition(m_CUI.SbString("Btt_dice_item", iNowPosition, strIndex));
        m_CUI.SetLocalPosition(m_CUI.SbString("dice_user_set", strIndex), v3Target);
        m_CUI.SetTweenerDuration(m_CUI.SbString("dice_user_image", strIndex), 0.5f, false);

        //  오늘 얻은 횟수
        m_CUI.EditUILabelText(m_CUI.SbString("txt_dice_mission_total_num", strIndex), m_CUI.InsertComma(m_iTodayGetCount.ToString()));
        //  누적 사용
        m_CUI.EditUILabelText(m_CUI.SbString("txt_dice_mission_use_count", strIndex), m_CUI.SbString(pLangControl.GetText(32100815), " : ", m_CUI.InsertComma(m_iTotalUseCount.ToString())));
        //  주사위 굴려
        m_CUI.EditUILabelText(m_CUI.SbString("txt_count_event_dice_mission_go", strIndex), m_CUI.SbString(pLangControl.GetText(30060001).Replace("[value]", m_CUI.InsertComma(m_iNowHaveCount.ToString())), " ", pLangControl.GetText(10000026)));
        //  누적 보상
        m_CUI.EditUILabelText(m_CUI.SbString("txt_dice_mission_complete_count", strIndex), m_CUI.SbString(pLangControl.GetText(32100810), " : ", m_CUI.InsertComma(m_iCompleteCount.ToString())));

        // Pressing the daily-count button opens the daily-detail popup, and releasing it closes
        // that popup again.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_reward_dice_mission_set1", strIndex), this, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_reward_dice_mission_set1", strIndex), "EH_btn_PressTodayGetCount", UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_reward_dice_mission_set1", strIndex), this, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_reward_dice_mission_set1", strIndex), "EH_btn_ReleaseTodayGetCount", UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_event_dice_mission_go", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_event_dice_mission_go", strIndex), "EH_btn_Dice", UIButtonMessage.Trigger.OnClick);
        // The roll button is usable only while at least one die is held, meaning total gained
        // minus total used is above 0.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_event_dice_mission_go", strIndex), (m_iNowHaveCount > 0), false);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_dice_mission_complete_reward", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_dice_mission_complete_reward", strIndex), "EH_btn_CompleteReward", UIButtonMessage.Trigger.OnClick);

        //  보상 리스트
        int iCount = 0;
        // Only DICE_DAILY items are board slots. iCount numbers them from 0, so the n-th daily
        // item fills slot node n wherever it sits in lstEventItem.
        for (byte i = 1; i <= pEvent.lstEventItem.Count; ++i)
        {
            cEvent.cEventItem pEventItem = pEvent.lstEventItem[i - 1];
            if (pEventItem == null || pEventItem.btType != (int)cEvent.E_EVENT_ITEM_TYPE.DICE_DAILY)
            {
                continue;
            }
            //  보상list
            cShopTab pTemp1 = null;
            cShopTab pTemp2 = null;
            if (lstShopTab != null)
            {
                for (int j = 0; j < lstShopTab.Count; ++j)
                {
                    pTemp2 = lstShopTab[j];
                    if (pTemp2 == null)
                    {
                        continue;
                    }
                    if (pTemp2.iPrice == iToday && pEventItem.iIndex == pTemp2.btSlot)
                    {
                        pTemp1 = pTemp2;
                        break;
                    }
                }
            }

            //  아이템 종류
            CItem.e_Type eItemType = pItemControl.GetItemType(pEventItem.iItemIndex);

            // The check mark is shown when lstDiceRecord contains this item's iPrice; bValue is
            // fixed at true, so the comparison just passes the Exists result through.
            m_CUI.ActiveUI(m_CUI.SbString("dice_item_check", iCount, strIndex), (pUserInfo.lstDiceRecord.Exists(delegate(int value)
             {
                 return pEventItem.iPrice == value;
             }) == bValue), false);

            // Item-detail press and release handlers, bound to m_CUI with the item index as their
            // data, are attached only to slots with a positive item index.
            if (pEventItem.iItemIndex > 0)
            {
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_dice_item", iCount, strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_dice_item", iCount, strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData(m_CUI.SbString("Btt_dice_item", iCount, strIndex), pEventItem.iItemIndex, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_dice_item", iCount, strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_dice_item", iCount, strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                m_CUI.SetUIData(m_CUI.SbString("Btt_dice_item", iCount, strIndex), pEventItem.iItemIndex, UIButtonMessage.Trigger.OnRelease);
            }

            // Icons are set only for etc and group items; other item types leave the slot sprite
            // as it was.
            switch (eItemType)
            {
                case CItem.e_Type.etc:
                    {
                        stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(pEventItem.iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("dice_item_image", iCount, strIndex), stEtcInfo.strIcon);
                    }
                    break;
                case CItem.e_Type.group:
                    {
                        stGroupInfo stGroupInfo = pItemControl.GetGroupInfo(pEventItem.iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("dice_item_image", iCount, strIndex), stGroupInfo.strIcon);
                    }
                    break;
            }

            // Item 899994 shows its range as a percentage, since EH_btn_Reward treats its rolled
            // amount as a percent of a formula value. Other items append the suffix left after
            // stripping parentheses, the [value] placeholder and spaces from text 30060001.
            if (pEventItem.iItemIndex == 899994)
            {
                m_CUI.EditUILabelText(m_CUI.SbString("dice_item_count", iCount, strIndex), m_CUI.SbString(pEventItem.iItemCount, "~", pEventItem.iMaxCount, "%"));
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("dice_item_count", iCount, strIndex), m_CUI.SbString(pEventItem.iItemCount, "~", pEventItem.iMaxCount, strCount));
            }
            ++iCount;
        }
    }
    void Display_Mission()
    {

    }
    void Display_Item()
    {

    }
    /// <summary>
    /// Recomputes the five count fields from the dice event's save entries. The entry with btSlot 0
    /// holds the totals, with iItemCount as dice used and iPrice as completions. Each other entry
    /// adds its iItemIndex to dice gained, and also to today's count when its iPrice equals today's
    /// yyyyMMdd. With no event all counts stay 0.
    /// </summary>
    void ResetCount()
    {
        m_iTotalGetCount = 0;
        m_iTotalUseCount = 0;
        m_iNowHaveCount = 0;
        m_iTodayGetCount = 0;
        m_iCompleteCount = 0;
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent pEvent = pItemControl.GetEvent(cEvent.e_Type.dice);
        if (pEvent == null)
        {
            return;
        }
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        List<cShopTab> lstShopTab = null;
        // Same save-entry lookup as InitScroll; when the user has no entries the gained and used
        // counts stay 0.
        if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex) == true)
        {
            lstShopTab = pUserInfo.pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
        }
        DateTime eTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        int iToday = int.Parse(eTime.ToString("yyyyMMdd"));
        //  보상list
        cShopTab pTemp1 = null;
        if (lstShopTab != null)
        {
            for (int i = 0; i < lstShopTab.Count; ++i)
            {
                pTemp1 = lstShopTab[i];
                if (pTemp1 == null)
                {
                    continue;
                }
                // The totals entry is assigned rather than summed, so if several entries had
                // btSlot 0 the last one in the list would win.
                if (pTemp1.btSlot == 0)
                {
                    m_iTotalUseCount = pTemp1.iItemCount;
                    m_iCompleteCount = pTemp1.iPrice;
                }
                else
                {
                    m_iTotalGetCount += pTemp1.iItemIndex;
                    if (pTemp1.iPrice == iToday)
                    {
                        m_iTodayGetCount += pTemp1.iItemIndex;
                    }
                }
            }
        }
        // Example: entries gaining 3 dice today and 2 on an earlier day, with 4 used, give
        // m_iTotalGetCount 5, m_iTodayGetCount 3 and m_iNowHaveCount 1.
        m_iNowHaveCount = m_iTotalGetCount - m_iTotalUseCount;
    }
    /// <summary>
    /// Fills the daily-mission popup shown while the button is held. For each DICE_RESET item it
    /// shows today's progress, taken from the save entry whose btSlot equals the item's iIndex and
    /// whose iPrice is today.
    /// </summary>
    void EH_btn_PressTodayGetCount(object data)
    {
        string strIndex = "_ex";
        if (m_CUI.GetUI("popup_dice_daily_detail_ex(Clone)" + strIndex) == null)
        {
            GameObject coUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_dice_daily_detail_ex"));
            m_CUI.AddDynamicUI(coUI.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(coUI.name, CChildUI.EChildID.none);
        }
        // The total is written before the event lookup, so it appears even when no dice event
        // exists.
        m_CUI.EditUILabelText(m_CUI.SbString("txt_dice_mission_total_num", strIndex), m_CUI.InsertComma(m_iTodayGetCount.ToString()));
        DateTime eTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        int iToday = int.Parse(eTime.ToString("yyyyMMdd"));
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent pEvent = pItemControl.GetEvent(cEvent.e_Type.dice);
        if (pEvent == null)
        {
            return;
        }
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        List<cShopTab> lstShopTab = null;
        if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex) == true)
        {
            lstShopTab = pUserInfo.pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
        }
        // Here i is the 1-based position in the whole lstEventItem, not a count of reset items, so
        // the popup's label nodes are numbered by list position.
        for (byte i = 1; i <= pEvent.lstEventItem.Count; ++i)
        {
            cEvent.cEventItem pEventItem = pEvent.lstEventItem[i - 1];
            if (pEventItem == null || pEventItem.btType != (int)cEvent.E_EVENT_ITEM_TYPE.DICE_RESET)
            {
                continue;
            }
            //  보상list
            cShopTab pTemp1 = null;
            cShopTab pTemp2 = null;
            if (lstShopTab != null)
            {
                for (int j = 0; j < lstShopTab.Count; ++j)
                {
                    pTemp2 = lstShopTab[j];
                    if (pTemp2 == null)
                    {
                        continue;
                    }
                    if (pTemp2.iPrice == iToday && pEventItem.iIndex == pTemp2.btSlot)
                    {
                        pTemp1 = pTemp2;
                        break;
                    }
                }
            }

            string strTemp = string.Empty;
            // The mission text joins the language text for iSendCode with the text for iPrice when
            // iPrice is positive; otherwise only the send-code text and a space are used.
            if (pEventItem.iPrice > 0)
            {
                strTemp = m_CUI.SbString(pLangControl.GetText(pEventItem.iSendCode), " ", pLangControl.GetText(pEventItem.iPrice));
            }
            else
            {
                strTemp = m_CUI.SbString(pLangControl.GetText(pEventItem.iSendCode), " ");
            }
            // Without a save entry for today both progress values show 0. The first label compares
            // the entry's iItemCount with the item's iItemCount, and the second compares the
            // entry's iItemIndex with the item's iMaxCount.
            m_CUI.EditUILabelText(m_CUI.SbString("txt_progress_dice_mission", i, strIndex), m_CUI.SbString(strTemp, " (", (pTemp1 != null ? pTemp1.iItemCount : 0), "/", pEventItem.iItemCount, ")"));
            m_CUI.EditUILabelText(m_CUI.SbString("txt_dice_mission_", i, strIndex), m_CUI.SbString("(", (pTemp1 != null ? pTemp1.iItemIndex : 0), "/", pEventItem.iMaxCount, ")"));
        }
    }
    /// <summary>
    /// Closes the popup that EH_btn_PressTodayGetCount opened when the button is released.
    /// </summary>
    void EH_btn_ReleaseTodayGetCount()
    {
        m_CUI.RemovePopupUI("popup_dice_daily_detail_ex(Clone)", true);
    }

    /// <summary>
    /// Starts a roll, and the order of steps matters. Old triggers are removed first so that a
    /// previous roll's delayed steps cannot fire into this one. The buttons are then locked, the
    /// die is thrown and its face is drawn. Timed triggers and coroutines play out the result
    /// before DiceResult commits it.
    /// </summary>
    void EH_btn_Dice(object data)
    {
        CSystemMessageControl pSysMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent pEvent = pItemControl.GetEvent(cEvent.e_Type.dice);
        if (pEvent == null)
        {
            return;
        }
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.RemoveTrigger(typeof(CTriggerSetTweenerEnable));
        pTriggerManager.RemoveTrigger(typeof(CTriggerSetLocalRotation));
        pTriggerManager.RemoveTrigger(typeof(CTriggerAddSystemMessage));
        pTriggerManager.RemoveTrigger(typeof(CTriggerSetTweenerDuration));
        pTriggerManager.RemoveTrigger(typeof(CTriggerRemoveDynamicUI));
        m_CUI.ClearMovingUI();
        GameObject dummyUIBtt = null;
        string strIndex = "_total";
        // The dice object is instantiated only when none exists under this suffix; otherwise the
        // existing one is reused.
        if (m_CUI.GetUI("obj_ItemDice(Clone)"+strIndex) == null)
        {
            dummyUIBtt = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/Object/obj_ItemDice"));
            m_CUI.AddDynamicUI(dummyUIBtt.transform, "Anchor", strIndex);
        }
        else
        {
            dummyUIBtt = m_CUI.GetUI("obj_ItemDice(Clone)" + strIndex).gameObject;
        }

        SetAllButtonEnable(false);

        //  주사위 굴려 버튼비활성화
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_event_dice_mission_go", strIndex), false,false);

        // Puts the die back at its throw start position before the tween moves it along the path
        // named dice1.
        CDefine.v3Temp3.x = -498f;
        CDefine.v3Temp3.y = 291f;
        CDefine.v3Temp3.z = -675f;
        m_CUI.SetLocalPosition(m_CUI.SbString("d6", strIndex), CDefine.v3Temp3);

        // The throw lasts one second multiplied by Time.timeScale, and every later delay in this
        // method is offset from it.
        float fTime = 1f * Time.timeScale;
        //  주사위 던지는 Tween
        try
        {
            // If d6 or the path is missing, the null result throws and the exception is only
            // logged, so the roll goes on without the throw animation.
            GameObject pDice = dummyUIBtt.transform.Find(m_CUI.SbString("d6", strIndex)).gameObject;
            iTween.MoveTo(pDice, iTween.Hash("path", iTweenPath.GetPath("dice1"), "time", fTime, "easetype", iTween.EaseType.linear));
        }
        catch (Exception ex)
        {
            CDefine.DebugLog(ex.Message);
        }
        //  주사위 소리 재생
        CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
        pSoundManager.Play("fx_dice_roll", false);

        m_CUI.SetTweenerEnable(m_CUI.SbString("d6", strIndex), true);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
        // The face is the number CRandomTable returns for this event's GetRandom value, modulo 6
        // plus 1, which is 1 to 6 for a non-negative number. The event's random count is then
        // moved by -1, and EH_btn_Reward moves it by +1 before its own draw.
        int iDice = (CSingleton<CRandomTable>.Instance.GetRandomNumber(pShopSaveInfo.GetRandom(pEvent.iIndex)) % 6) + 1;
        pShopSaveInfo.AddRandomCount(pEvent.iIndex, -1);
        // Each face maps to a fixed local rotation for the mesh, which a trigger applies once the
        // throw ends. The vector is written into CDefine.v3Temp3 and handed to that trigger a few
        // lines below.
        if (iDice == 1)
        {
            CDefine.v3Temp3.x = 8.336014f;
            CDefine.v3Temp3.y = -180f;
            CDefine.v3Temp3.z = 167.92f;
        }
        else if (iDice == 2)
        {
            CDefine.v3Temp3.x = 27.32756f;
            CDefine.v3Temp3.y = -84.01038f;
            CDefine.v3Temp3.z = -100.5041f;
        }
        else if (iDice == 3)
        {
            CDefine.v3Temp3.x = -47.8215f;
            CDefine.v3Temp3.y = -65.58456f;
            CDefine.v3Temp3.z = -16.47458f;
        }
        else if (iDice == 4)
        {
            CDefine.v3Temp3.x = 52.86325f;
            CDefine.v3Temp3.y = 69.64667f;
            CDefine.v3Temp3.z = -9.594635f;
        }
        else if (iDice == 5)
        {
            CDefine.v3Temp3.x = 60.52209f;
            CDefine.v3Temp3.y = 105.1797f;
            CDefine.v3Temp3.z = -58.19727f;
        }
        else if (iDice == 6)
        {
            CDefine.v3Temp3.x = 13.53864f;
            CDefine.v3Temp3.y = 6.584366f;
            CDefine.v3Temp3.z = -173.3681f;
        }


        // At the end of the throw the mesh tween stops. 0.01 s later the face rotation is applied,
        // the message with the rolled value appears and the marker image switches to a faster 0.1
        // s tween.
        pTriggerManager.CreateTrigger(new CTriggerSetTweenerEnable(Time.time + fTime, 0f, m_CUI.SbString("mesh", strIndex), false));
        pTriggerManager.CreateTrigger(new CTriggerSetLocalRotation(Time.time + fTime + 0.01f, 0f, m_CUI.SbString("mesh", strIndex), CDefine.v3Temp3));
        pTriggerManager.CreateTrigger(new CTriggerAddSystemMessage(Time.time + fTime + 0.01f, 0f, E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(pLangControl.GetText(32100807).Replace("[value]", iDice.ToString())), 0f));
        pTriggerManager.CreateTrigger(new CTriggerSetTweenerDuration(Time.time + fTime + 0.01f, 0f, m_CUI.SbString("dice_user_image", strIndex), 0.1f, false));

        cShopTab ShopTab = pUserInfo.GetDiceResultShopTab(pEvent);
        int iNowPosition = ShopTab.iItemIndex;
        int iChage = iDice;
        // Steps are computed from the position before the roll. The board has slots 0 to 21 and
        // stops at 0, so a roll that would pass 21 takes only enough steps to reach 0. Example:
        // position 19 and roll 5 give 24 > 21, so iChage = 21 - 19 + 1 = 3 steps, to slots 20, 21
        // and 0.
        if ((iNowPosition + iDice) > 21)
        {
            iChage = (21 - iNowPosition) + 1;
        }
        // Each step starts 0.5 s after the previous one and lasts 0.5 s. With timeScale 1 and 3
        // steps, the steps start at 1.01, 1.51 and 2.01 s and the last one ends at 2.51 s.
        float fBase = fTime + 0.01f;
        float fPlus = 0.5f;
        for (int i = 0; i < iChage; ++i)
        {
            int iIndex = iNowPosition + 1 + i;
            // The step past 21 is sent to slot 0, matching the clamp above.
            if (iIndex > 21)
            {
                iIndex = 0;
            }
            Vector3 v3Target = m_CUI.GetLocalPosition(m_CUI.SbString("Btt_dice_item", iIndex, strIndex));
            StartCoroutine(ReadyMovingUI(fBase + (fPlus * i), fPlus, v3Target));
        }
        // After the last step the image tween returns to 0.5 s. 0.3 s later the dice object is
        // removed and DiceResult runs, at 2.81 s in the example above.
        pTriggerManager.CreateTrigger(new CTriggerSetTweenerDuration(Time.time + fBase + ((fPlus) * (iChage)), 0f, m_CUI.SbString("dice_user_image", strIndex), 0.5f, false));
        pTriggerManager.CreateTrigger(new CTriggerRemoveDynamicUI(Time.time + fBase + ((fPlus) * (iChage)) + 0.3f, 0f, m_CUI.SbString("obj_ItemDice(Clone)", strIndex)));

        StartCoroutine(DiceResult((fBase + ((fPlus) * (iChage))) + 0.3f, iDice, pEvent));
    }
    /// <summary>
    /// Waits for the delay, then queues one marker move from its current spot to the target over
    /// fDuration. EH_btn_Dice starts one such coroutine per step, with staggered delays.
    /// </summary>
    IEnumerator ReadyMovingUI(float fDelay,float fDuration,Vector3 v3Target)
    {
        yield return new WaitForSeconds(fDelay);
        string strIndex = "_total";
        m_CUI.AddMovingUI(m_CUI.SbString("dice_user_set", strIndex), 0f, fDuration, CUI.E_MOVING_UI_POSITION.E_TARGET, 0f, true, true, true, v3Target);
    }
    /// <summary>
    /// Commits the roll after the animation. SetDiceEventGoResult updates the user's dice state,
    /// and the new result entry then supplies the position and the completion count used to pick at
    /// most one reward. If no item matches, nothing is granted.
    /// </summary>
    IEnumerator DiceResult(float fDelay, int iDice, cEvent pEvent)
    {
        yield return new WaitForSeconds(fDelay);

        CSystemMessageControl pSysMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        if (pEvent == null)
        {
            yield break;
        }
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        pUserInfo.SetDiceEventGoResult(iDice, false, pEvent);

        cShopTab ShopTab = pUserInfo.GetDiceResultShopTab(pEvent);
        int iNowPosition = ShopTab.iItemIndex;
        int iCompleteCount = ShopTab.iPrice;

        List<cShopTab> lstShopTab = null;
        if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex) == true)
        {
            lstShopTab = pUserInfo.pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
        }

        // Landing on 0 grants the DICE_COMPLETE item whose iPrice equals the completion count.
        // Once the count reaches the DICE_COMPLETE maximum, the item priced at that maximum is
        // granted instead, so later laps repeat the maximum reward.
        if (iNowPosition == 0)
        {
            for (byte i = 1; i <= pEvent.lstEventItem.Count; ++i)
            {
                cEvent.cEventItem pEventItem = pEvent.lstEventItem[i - 1];
                if (pEventItem == null || pEventItem.btType != (int)cEvent.E_EVENT_ITEM_TYPE.DICE_COMPLETE)
                {
                    continue;
                }
                if (pEventItem.iPrice == iCompleteCount || (iCompleteCount >= (int)cEvent.E_EVENT_MAX_COUNT.DICE_COMPLETE && pEventItem.iPrice == (int)cEvent.E_EVENT_MAX_COUNT.DICE_COMPLETE))
                {
                    EH_btn_Reward(pEvent, pEventItem);
                    break;
                }
            }
        }
        else
        {
            for (byte i = 1; i <= pEvent.lstEventItem.Count; ++i)
            {
                cEvent.cEventItem pEventItem = pEvent.lstEventItem[i - 1];
                if (pEventItem == null || pEventItem.btType != (int)cEvent.E_EVENT_ITEM_TYPE.DICE_DAILY)
                {
                    continue;
                }
                // Any other position grants the DICE_DAILY item whose iPrice equals the position;
                // the first match ends the search.
                if (pEventItem.iPrice == iNowPosition)
                {
                    EH_btn_Reward(pEvent, pEventItem);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Grants one reward by mail and refreshes the panel; every mail expires ten days after the
    /// current server time.
    /// </summary>
    void EH_btn_Reward(cEvent pEvent,cEvent.cEventItem pEventItem)
    {
        if (pEvent == null)return;
        if (pEventItem == null) return;

        DateTime eTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
        pShopSaveInfo.AddRandomCount(pEvent.iIndex, 1);
        BigInteger iRandom = (BigInteger)pEventItem.iItemCount;
        // The amount is iItemCount unless iMaxCount is larger. In that case it is the random
        // number modulo (iMaxCount - iItemCount) plus iItemCount, so the upper bound is exclusive:
        // with 10 and 20 the amount is 10 to 19.
        if (pEventItem.iMaxCount > pEventItem.iItemCount)
        {
            iRandom = (BigInteger)((CSingleton<CRandomTable>.Instance.GetRandomNumber(pShopSaveInfo.GetRandom(pEvent.iIndex)) % (pEventItem.iMaxCount - pEventItem.iItemCount)) + pEventItem.iItemCount);
        }
        
        if (pEventItem.iItemIndex == 899994)
        {
            CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
            CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
            // For 899994 the rolled amount is a percent of a formula value for the user's highest
            // stage. Each bonus is a percent rounded to two decimals and applied as x100/10000: a
            // stat of 12.5 gives 1250 and adds 12.5 % of value.
            BigInteger value = pUnitControl.GetFormulaValue(e_FormulaType.stageReturnPoint, pUserInfo.iTotalMaxStage, null);
            value += value * (BigInteger)(int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointIncrease) * 100f, 0) / (BigInteger)10000;
            int iRebirthPetCount = pUserInfo.GetItemCount(410004);
            int iPetSkinCount = pUserInfo.GetSkinCount();
            float fRBPSkin = pUserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointPetIncrease);
            // Pet bonus: each held item 410004 contributes its fEtcValue and each skin one point,
            // plus the pet option stat. The total is applied as a percent on the already increased
            // value.
            if (iRebirthPetCount > 0 || iPetSkinCount > 0 || fRBPSkin > 0)
            {
                stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(410004);
                float fResult = iRebirthPetCount * stEtcInfo.fEtcValue + iPetSkinCount + fRBPSkin;
                value += value * (BigInteger)(int)CDefine.ToHalfAdjust(fResult * 100f, 0) / (BigInteger)10000;
            }
            // Example: value 2000 and a rolled amount of 15 give 2000 * 15 / 100 = 300; BigInteger
            // division truncates any remainder.
            iRandom = (value * iRandom) / (BigInteger)100;
            pUserInfo.SendMail(0L, string.Empty, pEventItem.iItemIndex, iRandom, eTime.AddDays(10), 32100801, 0, true);
        }
        else if (pEventItem.iItemIndex == 410001)
        {
            // Item 410001 is sent as iRandom separate mails of one each rather than as a single
            // mail with the amount.
            for (int i = 0; (BigInteger)i < iRandom; ++i)
            {
                pUserInfo.SendMail(0L, string.Empty, pEventItem.iItemIndex, (BigInteger)1, eTime.AddDays(10), 32100801, 0, true);
            }
        }
        else
        {
            pUserInfo.SendMail(0L, string.Empty, pEventItem.iItemIndex, iRandom, eTime.AddDays(10), 32100801, 0, true);
        }
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSystemMessageControl pSysMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
        pSysMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(pLangControl.GetText(32100801), "\n", pLangControl.GetText(20001628), "\n", pLangControl.GetText(20001629)));

        // Saves, replaces any pending gacha display with this reward, and then calls ResetDisplay.
        // That panel rebuild is what unlocks the buttons EH_btn_Dice locked.
        CSingleton<CFileControl>.Instance.SaveFile(false, false);
        m_CUI.ClearGachaInvoke();
        StartCoroutine(m_CUI.DailyGachaInvoke(0f, pEventItem.iItemIndex, iRandom, 1, 0f));
        ResetDisplay();
    }

    /// <summary>
    /// Toggles the buttons locked during a roll: one tab per key of the daily control's total-event
    /// dictionary, named event_tab_ plus the enum name, along with the close button and the
    /// completion-reward button. The roll button is not part of this set; InitScroll and
    /// EH_btn_Dice set it.
    /// </summary>
    void SetAllButtonEnable(bool bValue)
    {
        string strIndex = "_total";
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        foreach (CGlobalUI.e_EventTab eEventType in pDailyControl.dicTotalEvent.Keys)
        {
            string strParam = "_" + ((CGlobalUI.e_EventTab)eEventType).ToString();
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("event_tab", strParam, strIndex), bValue, false);
        }
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_close", strIndex), bValue,false);
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_dice_mission_complete_reward", strIndex), bValue, false);
    }

    /// <summary>
    /// Opens the completion-reward popup and fills one row per DICE_COMPLETE item, with its close
    /// button bound to m_CUI.RemovePopupUI. Unlike the board, each row's nodes are numbered by the
    /// item's iPrice, its completion count, so the prefab needs a row for each such count.
    /// </summary>
    void EH_btn_CompleteReward(object data)
    {
        string strIndex = "_complete";
        if (m_CUI.GetUI("popup_dice_complete_detail_ex(Clone)" + strIndex) == null)
        {
            GameObject coUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_dice_complete_detail_ex"));
            m_CUI.AddDynamicUI(coUI.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(coUI.name, CChildUI.EChildID.none);
        }
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent pEvent = pItemControl.GetEvent(cEvent.e_Type.dice);
        if (pEvent == null)
        {
            return;
        }
        string strCount = pLangControl.GetText(30060001).Replace("(", string.Empty).Replace("[value]", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty);
        int iCount = 0;
        for (byte i = 1; i <= pEvent.lstEventItem.Count; ++i)
        {
            cEvent.cEventItem pEventItem = pEvent.lstEventItem[i - 1];
            if (pEventItem == null || pEventItem.btType != (int)cEvent.E_EVENT_ITEM_TYPE.DICE_COMPLETE)
            {
                continue;
            }
            iCount = pEventItem.iPrice;

            CItem.e_Type eItemType = pItemControl.GetItemType(pEventItem.iItemIndex);
            if (eItemType == CItem.e_Type.etc)
            {
                stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(pEventItem.iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("image_reward", iCount, strIndex), stEtcInfo.strIcon);
            }
            else if (eItemType == CItem.e_Type.group)
            {
                stGroupInfo pGroupInfo = pItemControl.GetGroupInfo(pEventItem.iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("image_reward", iCount, strIndex), pGroupInfo.strIcon);
            }
            m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_reward_set", iCount, strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_reward_set", iCount, strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("btt_reward_set", iCount, strIndex), pEventItem.iItemIndex, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_reward_set", iCount, strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_reward_set", iCount, strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("btt_reward_set", iCount, strIndex), pEventItem.iItemIndex, UIButtonMessage.Trigger.OnRelease);
            // Rows below the DICE_COMPLETE maximum follow the count with text 10010741, and the
            // maximum row uses text 32100811 instead.
            if (iCount < (int)cEvent.E_EVENT_MAX_COUNT.DICE_COMPLETE)
            {
                m_CUI.EditUILabelText(m_CUI.SbString("txt_progress_object", iCount, strIndex), string.Concat(iCount, pLangControl.GetText(10010741)));
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("txt_progress_object", iCount, strIndex), string.Concat(iCount, pLangControl.GetText(32100811)));
            }
            // Same amount formatting as the board: a percent sign for 899994, and for other items
            // the count suffix stripped from text 30060001.
            if (pEventItem.iItemIndex == 899994)
            {
                m_CUI.EditUILabelText(m_CUI.SbString("txt_", iCount, strIndex), m_CUI.InsertComma(pEventItem.iItemCount.ToString()) + "%");
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("txt_", iCount, strIndex), m_CUI.InsertComma(pEventItem.iItemCount.ToString()) + strCount);
            }
        }
    }
}
