/*
 * Shows the Halloween event page in the shared total event popup, where tickets of the event's
 * item are traded for rewards from the event's groups. Start attaches or reuses the popup and
 * calls InitScroll, which draws the ticket count, the event period and the go button for the next
 * reward. The reward is group 1 until the player has an entry for it; after that a group from 2
 * upward is drawn from the shop's random state until one below its maximum is found. A go click
 * checks the price and opens an OK/No popup; OK picks the reward again, spends the tickets, mails
 * the items, saves and redraws the page.
 */
using System;
using UnityEngine;
using LitJson;

public class CChildEventHalloweenUI : CChildUI
{
    /// <summary>
    /// Set on the first Update, so CommonEventUI runs from Update only once per instance.
    /// </summary>
    private bool m_bUpdate = false;

    public CChildEventHalloweenUI()
    {
    }
    void OnDestroy()
    {
    }
    void Awake()
    {
    }
    void Start()
    {
        string totalUICotainer = "_total";

        // The panel with the "_total" suffix is created once and otherwise just switched to this
        // page's child ID.
        if(m_CUI.GetUI("popup_total_event_Panel(Clone)" + totalUICotainer)==null)
        {
            GameObject popupTotalEventUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
            m_CUI.AddDynamicUI(popupTotalEventUI.transform, "Anchor", totalUICotainer);
            m_CUI.AddPopupUI(popupTotalEventUI.name, CChildUI.EChildID.eventHalloween);
        }
        else
        {
            m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + totalUICotainer, CChildUI.EChildID.eventHalloween);
        }

        CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.halloween;
        CSingleton<CFileControl>.Instance.SaveAccount();

        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

        CGamePlayUI gamePlayUI = CSingletonMono<CGamePlayUI>.Instance;

        if (gamePlayUI != null)
        {
            gamePlayUI.UpdateEventItem(true);
        }

        InitScroll();
    }
    public override bool Escape()
    {
        return false;
    }
    void Update()
    {
        if (m_bUpdate == true)
            return;
        m_bUpdate = true;

        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
    }

    /// <summary>
    /// Redraws the whole page through InitScroll.
    /// </summary>
    public void ResetdDisplay()
    {
        InitScroll();
    }

    private void InitScroll()
    {
        CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent newEvent = itemControl.GetEvent(cEvent.e_Type.halloween);
        // When the Halloween event no longer exists the shared popup is closed, but only while the
        // Halloween tab is the one selected, so another event's page stays open.
        if (newEvent == null)
        {
            if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.halloween)
            {
                m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
            }
            return;
        }

        string totalUICotainer = "_total";
        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // The ticket item comes from the event data, and its count is shown with thousands
        // separators.
        int iTicketNum = userInfo.GetItemCount(newEvent.iItemIndex);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_event_halloween_ticket_num", totalUICotainer), m_CUI.InsertComma(iTicketNum.ToString()));

        // event period shown as yyyy.MM.dd ~ yyyy.MM.dd, the last day being the day before the end time
        string startText = newEvent.lStartTime.ToString().Substring(0, 8);
        // The insert at 6 runs before the one at 4 so index 4 still falls between the year and
        // month digits, e.g. 12345678 becomes 123456.78 and then 1234.56.78.
        startText = startText.Insert(6, ".").Insert(4, ".");

        // Server time is the fallback when lEndTime does not parse as yyyyMMddHHmmss; the empty
        // catch keeps that fallback.
        DateTime endTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        try
        {
            endTime = DateTime.ParseExact(newEvent.lEndTime.ToString(), "yyyyMMddHHmmss", null);
        }
        catch
        {
        }
        endTime = endTime.AddDays(-1);

        // The first eight digits of the formatted value are the date part.
        string endText = long.Parse(endTime.ToString("yyyyMMddHHmmss")).ToString().Substring(0, 8);
        endText = endText.Insert(6, ".").Insert(4, ".");

        m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_event_halloween_time_limit", totalUICotainer), m_CUI.SbString(startText, " ~ ", endText));

        string ticketButton = m_CUI.SbString("Btt_event_halloween_ticket", totalUICotainer);
        // Press and release on the ticket icon go to m_CUI's item detail handlers, each with the
        // ticket item index as data.
        m_CUI.EditButtonLinkScript(ticketButton, m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(ticketButton, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(ticketButton, newEvent.iItemIndex, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkScript(ticketButton, m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(ticketButton, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(ticketButton, newEvent.iItemIndex, UIButtonMessage.Trigger.OnRelease);

        // The ticket icon comes from the etc info of the ticket item.
        stEtcInfo etcInfo = itemControl.GetEtcInfo(newEvent.iItemIndex);
        m_CUI.EditUISprite(m_CUI.SbString("sprite_event_halloween_ticket", totalUICotainer), etcInfo.strIcon, null);

        cShopSaveInfo shop = userInfo.pShopSaveInfo;
        // Group 1 is offered first; the draw below runs only once the player has an entry for it.
        int iGroup = 1;
        cEvent.cEventItem eventItem = newEvent.GetEventItem(iGroup);
        bool bAvailable = true;
        if (userInfo.GetEntryCount(eventItem.iGroup, eventItem.iIndex) > 0)
        {
            bAvailable = false;
            // Groups 2 through lstEventItem.Count are scanned; one with a maximum of 0, or with
            // fewer entries than its maximum, keeps a reward available.
            for (int g = 2; g <= newEvent.lstEventItem.Count; g++)
            {
                cEvent.cEventItem checkItem = newEvent.GetEventItem(g);
                int iCheckCnt = userInfo.GetEntryCount(checkItem.iGroup, checkItem.iIndex);
                if (checkItem.iMaxCount == 0 || (checkItem.iMaxCount > 0 && iCheckCnt < checkItem.iMaxCount))
                {
                    bAvailable = true;
                    break;
                }
            }
            int iCnt = 0;
            while (bAvailable)
            {
                // The modulo by Count - 1 plus 2 keeps the group in 2..Count; e.g. with 5 items
                // the remainder is 0..3 and the group 2..5.
                iGroup = CSingleton<CRandomTable>.Instance.GetRandomNumber(shop.GetRandom(newEvent.iIndex)) % (newEvent.lstEventItem.Count - 1) + 2;
                iCnt++;
                eventItem = newEvent.GetEventItem(iGroup);
                int iEntryCnt = userInfo.GetEntryCount(eventItem.iGroup, eventItem.iIndex);
                // A maximum count of 0 means unlimited; otherwise a group is usable only while
                // below its maximum. If every group is capped this loop is skipped.
                if (eventItem.iMaxCount == 0 || eventItem.iMaxCount == 0 || (eventItem.iMaxCount > 0 && iEntryCnt < eventItem.iMaxCount))
                    break;
            }
            // The iCnt draws taken here are subtracted from the shop's random count for this
            // event.
            shop.AddRandomCount(newEvent.iIndex, -iCnt);
        }

        string goButton = m_CUI.SbString("btt_event_halloween_go", totalUICotainer);
        // The go button shows the chosen reward's price and is enabled only when the tickets cover
        // it and a reward remains.
        m_CUI.SetUIButtonEnabled(goButton, bAvailable && iTicketNum >= eventItem.iPrice, false);
        m_CUI.EditButtonLinkScript(goButton, this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(goButton, "EH_btn_TradeItem", UIButtonMessage.Trigger.OnClick);
        // The chosen event item is stored on the button as click data for EH_btn_TradeItem, and
        // the label below shows its price.
        m_CUI.SetUIData(goButton, eventItem, UIButtonMessage.Trigger.OnClick);

        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_event_halloween_go", totalUICotainer), langControl.GetText(32101053).Replace("[value]", m_CUI.InsertComma(eventItem.iPrice.ToString())));
    }

    private void EH_btn_TradeItem(object data)
    {
        // A click with no stored data is ignored.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
        cEvent.cEventItem eventItem = (cEvent.cEventItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent newEvent = itemControl.GetEvent(cEvent.e_Type.halloween);
        // The event is looked up again, so a click after the event has ended closes the page
        // instead of trading.
        if (newEvent == null)
        {
            if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.halloween)
            {
                m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
            }
            return;
        }

        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        int iTicketNum = userInfo.GetItemCount(newEvent.iItemIndex);

        // The price is checked before the confirm popup; a shortfall only shows a message.
        if (iTicketNum < eventItem.iPrice)
        {
            CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            systemMessageControl.Add(E_SYS_MESSAGE.centerItem, (float)2, (langControl.GetText(31900006)), 0f);
            return;
        }

        // OK calls EH_btn_TradeItemOK on this object with eventItem as the popup data; No calls
        // RemovePopupUI on m_CUI.
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(langControl.GetText(31900007), eventItem, "EH_btn_TradeItemOK", "RemovePopupUI", this, m_CUI, m_CUI, null); // OK
    }

    private void EH_btn_TradeItemOK(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
        cEvent.cEventItem eventItem = (cEvent.cEventItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // The popup's own OK handling runs before the trade itself.
        m_CUI.EH_btn_popup_set_ok_no_OK();
        CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent newEvent = itemControl.GetEvent(cEvent.e_Type.halloween);
        if (newEvent == null)
        {
            if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.halloween)
            {
                m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
            }
            return;
        }

        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cShopSaveInfo shop = userInfo.pShopSaveInfo;
        int byGroup = 1;
        // The item from the popup data is replaced here: the reward is picked again, group 1 first
        // and otherwise by the same random draw as InitScroll, without that method's availability
        // scan or count adjustment.
        eventItem = newEvent.GetEventItem(byGroup);
        if (userInfo.GetEntryCount(eventItem.iGroup, eventItem.iIndex) > 0)
        {
            while (true)
            {
                // 다음 아이템....//흠....
                byGroup = CSingleton<CRandomTable>.Instance.GetRandomNumber(shop.GetRandom(newEvent.iIndex)) % (newEvent.lstEventItem.Count - 1) + 2;
                eventItem = newEvent.GetEventItem(byGroup);
                int iEntryCnt = userInfo.GetEntryCount(eventItem.iGroup, eventItem.iIndex);
                if (eventItem.iMaxCount == 0 || eventItem.iMaxCount == 0 || ((eventItem.iMaxCount > 0 && iEntryCnt < eventItem.iMaxCount)))
                    break;
            }
        }

        // Tickets are spent at the chosen item's price, and SetEntryCount below records the entry
        // that later selections check.
        userInfo.RemoveItem(newEvent.iItemIndex, eventItem.iPrice);

        DateTime currDT = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
        // Reward mail expires 10 days after the real server time.
        DateTime loginDT = currDT.AddDays(10);

        userInfo.SetEntryCount(eventItem.iGroup, eventItem.iIndex);

        // Item 410001 is sent as iItemCount separate mails of one each, e.g. a count of 3 gives
        // three mails; any other item goes in a single mail with the whole count.
        if (eventItem.iItemIndex == 410001)
        {
            for (int i = 0; i < eventItem.iItemCount; i++)
            {
                userInfo.SendMail(0, string.Empty, eventItem.iItemIndex, 1, loginDT, 32101055, 0, true, 0, 0);
            }
        }
        else
        {
            userInfo.SendMail(0, string.Empty, eventItem.iItemIndex, eventItem.iItemCount, loginDT, 32101055, 0, true, 0, 0);
        }

        CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
        systemMessageControl.Add(E_SYS_MESSAGE.centerItem, (float)2, (m_CUI.SbString(langControl.GetText(32101055), "\n", langControl.GetText(20001628), "\n", langControl.GetText(20001629))), 0f);

        CSoundControl soundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        soundControl.Play("fx_Get_item");

        // The file is saved before InitScroll redraws the ticket count and the next reward.
        CSingleton<CFileControl>.Instance.SaveFile(false, false);

        InitScroll();

        // Any pending gacha display is cleared before the coroutine shows the received item and
        // count.
        m_CUI.ClearGachaInvoke();
        StartCoroutine(m_CUI.DailyGachaInvoke(0, eventItem.iItemIndex, eventItem.iItemCount, 1, 5));
    }
};
