/*
 * Shows the valentine event on the shared total event panel and lets the player trade event
 * tickets for prizes. Start creates or reuses the panel, marks the valentine tab in CGlobalUI and
 * calls InitScroll, which fills in the ticket count, the dates and the go button. ResetDisplay and
 * each finished trade call InitScroll again. The go button carries the previewed prize as its
 * data; EH_btn_TradeItem checks tickets and opens an OK/No popup, and EH_btn_TradeItemOK picks the
 * prize again by the same rule, charges tickets, records the entry and mails the prize. InitScroll
 * and both trade handlers close the panel when the event is missing and the valentine tab is
 * current.
 */
using System;
using System.Runtime.CompilerServices;
using ScottGarland;
using UnityEngine;

public class CChildEventValentineUI : CChildUI
{
	/// <summary>
	/// Guards Update so that it calls CommonEventUI only once, on the first frame Update runs,
	/// repeating the call Start already made; nothing in this class clears it.
	/// </summary>
	private bool m_bUpdate;

    private void OnDestroy()
    {

    }

	private void Awake()
	{
	}


	private void Start()
	{
		// Every widget name on the shared panel ends in this suffix, and the panel itself is
		// registered as "popup_total_event_Panel(Clone)" plus it, the same name the handlers use
		// when removing it.
		string strIndex = "_total";
		// With no panel yet, a fresh one is instantiated and registered as dynamic UI under
		// "Anchor" and as a popup owned by eventValentine; an existing panel, which
		// CChildEventWeekUI also uses under the same name, is only re-assigned to this child.
		if (this.m_CUI.GetUI("popup_total_event_Panel(Clone)" + strIndex) == null)
		{
            GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
			this.m_CUI.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
			this.m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.eventValentine);
		}
		else
		{
			this.m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + strIndex, CChildUI.EChildID.eventValentine);
		}
		// The tab must be set before CommonEventUI and InitScroll: the first is passed it, and
		// InitScroll checks it to decide whether a missing event closes the panel.
		CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.valentine;
        CSingleton<CFileControl>.Instance.SaveAccount();
        this.CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

		// The gameplay UI may be absent, so its event item is refreshed only when an instance
		// exists.
		CGamePlayUI gamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
		if (gamePlayUI != null)
		{
			gamePlayUI.UpdateEventItem(true);
		}
        this.InitScroll();
	}

    public override bool Escape()
    {
        return false;
    }

	private void Update()
	{
		if (this.m_bUpdate)
		{
			return;
		}
		this.m_bUpdate = true;
		this.CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
	}

    public void ResetDisplay()
    {
        this.InitScroll();
    }

    // True when at least one prize from 2 up has no cap or is still below its cap.
    private bool HasOpenPrize(cEvent @event, CUserInfo pUserInfo)
    {
        for (int i = 2; i <= @event.lstEventItem.Count; i++)
        {
            cEvent.cEventItem item = @event.GetEventItem(i);
            int entryCount = pUserInfo.GetEntryCount(item.iGroup, item.iIndex);
            // A negative iMaxCount never counts as open, and zero means no cap. Prize 1 is left
            // out because InitScroll checks it on its own.
            if (item.iMaxCount == 0 || (item.iMaxCount > 0 && entryCount < item.iMaxCount))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Redraws the panel from current user data and picks the prize the go button will offer: prize
    /// 1 while its entry count is zero, otherwise a random prize from 2 up that is still under its
    /// cap.
    /// </summary>
    private void InitScroll()
    {
        CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent @event = cItemControl.GetEvent(cEvent.e_Type.valentine);
        if (@event == null)
        {
            if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.valentine)
            {
                this.m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
            }
            return;
        }
        string strIndex = "_total";
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        int itemCount = pUserInfo.GetItemCount(@event.iItemIndex);
        // The comma-grouped ticket count shown here is also compared with the chosen prize's price
        // to enable the go button.
        this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[] { "txt_event_valentine_ticket_num", strIndex }), this.m_CUI.InsertComma(itemCount.ToString()));
        // lStartTime is a yyyyMMddHHmmss number; its first eight digits yyyyMMdd become
        // yyyy.MM.dd. The dot at 6 goes in first, because inserting at 4 first would move the
        // month/day boundary to index 7.
        string strStartDate = @event.lStartTime.ToString();
        strStartDate = strStartDate.Substring(0, 8);
        strStartDate = strStartDate.Insert(6, ".");
        strStartDate = strStartDate.Insert(4, ".");
        // Server time is only a fallback: if lEndTime does not parse in that format, the catch
        // leaves t as server time and the label shows the day before it.
        DateTime t = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        try
        {
            t = DateTime.ParseExact(@event.lEndTime.ToString(), "yyyyMMddHHmmss", null);
        }
        catch
        {
        }
        // The end shown is one day before the parsed end. The round trip through long.Parse yields
        // the same 14 digits, which are then cut and dotted like the start.
        t = t.AddDays(-1.0);
        long lEndDate = long.Parse(t.ToString("yyyyMMddHHmmss"));
        string strEndDate = lEndDate.ToString();
        strEndDate = strEndDate.Substring(0, 8);
        strEndDate = strEndDate.Insert(6, ".");
        strEndDate = strEndDate.Insert(4, ".");
        this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[] { "txt_popup_event_valentine_time_limit", strIndex }), this.m_CUI.SbString(new object[]
		{
			strStartDate,
			" ~ ",
			strEndDate
		}));

        // Press and release on the ticket icon go to m_CUI's item-detail handlers, each carrying
        // the ticket item index as data.
        this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[] { "Btt_event_valentine_ticket", strIndex }), this.m_CUI, UIButtonMessage.Trigger.OnPress);
        this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[] { "Btt_event_valentine_ticket", strIndex }), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        this.m_CUI.SetUIData(this.m_CUI.SbString(new object[] { "Btt_event_valentine_ticket", strIndex }), @event.iItemIndex, UIButtonMessage.Trigger.OnPress);
        this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[] { "Btt_event_valentine_ticket", strIndex }), this.m_CUI, UIButtonMessage.Trigger.OnRelease);
        this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[] { "Btt_event_valentine_ticket", strIndex }), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        this.m_CUI.SetUIData(this.m_CUI.SbString(new object[] { "Btt_event_valentine_ticket", strIndex }), @event.iItemIndex, UIButtonMessage.Trigger.OnRelease);
        stEtcInfo etcInfo = cItemControl.GetEtcInfo(@event.iItemIndex);
        this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[] { "sprite_eventt_valentine_ticket", strIndex }), etcInfo.strIcon, null);
        cShopSaveInfo shopSafeInfo = pUserInfo.pShopSaveInfo;
        int iPrize = 1;
        cEvent.cEventItem eventItem = @event.GetEventItem(iPrize);
        // bOpen is false only when prize 1 is already taken and every prize from 2 up is capped;
        // then the go button stays disabled.
        bool bOpen = pUserInfo.GetEntryCount(eventItem.iGroup, eventItem.iIndex) == 0 || this.HasOpenPrize(@event, pUserInfo);
        // Draws happen only when prize 1 is taken and bOpen is true, so HasOpenPrize has found a
        // prize the loop can land on; while prize 1 is untaken it remains the offer.
        if (bOpen && pUserInfo.GetEntryCount(eventItem.iGroup, eventItem.iIndex) > 0)
        {
            int iDrawCount = 0;
            while (true)
            {
                // Modulo Count-1 plus 2 gives a prize number from 2 to Count. For example, with
                // Count = 5 the result is 2 to 5. This needs at least 2 prizes, and the loop is
                // entered only when some prize 2..Count is below its cap.
                iPrize = CSingleton<CRandomTable>.Instance.GetRandomNumber(shopSafeInfo.GetRandom((int)@event.iIndex)) % (@event.lstEventItem.Count - 1) + 2;
                iDrawCount++;
                eventItem = @event.GetEventItem(iPrize);
                int entryCount = pUserInfo.GetEntryCount(eventItem.iGroup, eventItem.iIndex);
                if (eventItem.iMaxCount == 0 || (eventItem.iMaxCount > 0 && entryCount < eventItem.iMaxCount))
                {
                    break;
                }
            }
            // The number of draws is passed negated to AddRandomCount under the same event index
            // GetRandom read from; EH_btn_TradeItemOK repeats the draw without this call. Two
            // capped hits and then an open one give iDrawCount = 3 and a call with -3.
            shopSafeInfo.AddRandomCount((int)@event.iIndex, -iDrawCount);
        }
        // The chosen item is stored on the go button, and its price decides enabling: with 40
        // tickets and a price of 50 the button is disabled even when bOpen is true.
        this.m_CUI.SetUIButtonEnabled(this.m_CUI.SbString(new object[] { "btt_event_valentine_go", strIndex }), bOpen && itemCount >= eventItem.iPrice, false);
        this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[] { "btt_event_valentine_go", strIndex }), this, UIButtonMessage.Trigger.OnClick);
        this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[] { "btt_event_valentine_go", strIndex }), "EH_btn_TradeItem", UIButtonMessage.Trigger.OnClick);
        this.m_CUI.SetUIData(this.m_CUI.SbString(new object[] { "btt_event_valentine_go", strIndex }), eventItem, UIButtonMessage.Trigger.OnClick);
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // The language text fetched here has its "[value]" placeholder replaced by the
        // comma-grouped price of the chosen item.
        this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[] { "txt_event_valentine_go", strIndex }), cLanguageControl.GetText(32101053).Replace("[value]", this.m_CUI.InsertComma(eventItem.iPrice.ToString())));
    }

	/// <summary>
	/// Runs on the go button's click: reads the item InitScroll stored, re-checks that the event
	/// exists and that tickets cover the price, then asks for confirmation. OK calls
	/// EH_btn_TradeItemOK on this object with the item as data; No calls RemovePopupUI on m_CUI.
	/// </summary>
	private void EH_btn_TradeItem(object data)
	{
		if (this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		cEvent.cEventItem goldenweekItem = (cEvent.cEventItem)this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent @event = cItemControl.GetEvent(cEvent.e_Type.valentine);
        if (@event == null)
        {
            if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.valentine)
            {
                this.m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
            }
            return;
        }
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        int itemCount = pUserInfo.GetItemCount(@event.iItemIndex);
        // Too few tickets show a two-second centre message and stop before any popup opens.
        if (itemCount < goldenweekItem.iPrice)
        {
            CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, cLanguageControl.GetText(31900006), 0f);
            return;
        }
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(cLanguageControl.GetText(31900007), goldenweekItem, "EH_btn_TradeItemOK", "RemovePopupUI", this, this.m_CUI, this.m_CUI, null);
    }

	/// <summary>
	/// Completes a trade. The popup data is only checked for null; the prize is picked again below
	/// by the rule InitScroll uses, and the price charged and item mailed come from that pick.
	/// </summary>
	private void EH_btn_TradeItemOK(object data)
	{
		if (this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		cEvent.cEventItem goldenweekItem = (cEvent.cEventItem)this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		// Called before the event check, so it runs even when the event has gone.
		this.m_CUI.EH_btn_popup_set_ok_no_OK();
        CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent @event = cItemControl.GetEvent(cEvent.e_Type.valentine);
        if (@event == null)
        {
            if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.valentine)
            {
                this.m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
            }
            return;
        }
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
        int iPrize = 1;
        goldenweekItem = @event.GetEventItem(iPrize);
        // Prize 1 is granted while its entry count is zero; after that the loop draws from 2 up to
        // Count until a prize under its cap comes up.
        if (pUserInfo.GetEntryCount(goldenweekItem.iGroup, goldenweekItem.iIndex) > 0)
        {
            while (true)
            {
                iPrize = CSingleton<CRandomTable>.Instance.GetRandomNumber(pShopSaveInfo.GetRandom((int)@event.iIndex)) % (@event.lstEventItem.Count - 1) + 2;
                goldenweekItem = @event.GetEventItem(iPrize);
                int entryCount = pUserInfo.GetEntryCount(goldenweekItem.iGroup, goldenweekItem.iIndex);
                if (goldenweekItem.iMaxCount == 0 || (goldenweekItem.iMaxCount > 0 && entryCount < goldenweekItem.iMaxCount))
                {
                    break;
                }
            }
        }
        // Tickets are removed and the entry recorded before mailing, so the next InitScroll sees
        // prize 1 as taken and any newly capped prize as closed.
        pUserInfo.RemoveItem(@event.iItemIndex, goldenweekItem.iPrice);
        DateTime Dt_time = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
        // The DateTime passed to SendMail is ten days after real server time.
        DateTime now = Dt_time.AddDays(10.0);
        pUserInfo.SetEntryCount((int)goldenweekItem.iGroup, (int)goldenweekItem.iIndex);
        // For item index 410001 one mail goes out per unit, so a count of 3 gives three mails of
        // quantity 1; any other item goes in one mail with the full count.
        if (goldenweekItem.iItemIndex == 410001u)
        {
            for (uint i = 0u; i < goldenweekItem.iItemCount; i += 1u)
            {
                pUserInfo.SendMail(0, string.Empty, goldenweekItem.iItemIndex, 1, now, 32101055, 0, true, 0, 0);
            }
        }
        else
        {
            pUserInfo.SendMail(0, string.Empty, goldenweekItem.iItemIndex, goldenweekItem.iItemCount, now, 32101055, 0, true, 0, 0);
        }
        CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
        cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, this.m_CUI.SbString(new object[]
		{
			cLanguageControl.GetText(32101055),
			"\n",
			cLanguageControl.GetText(20001628),
			"\n",
			cLanguageControl.GetText(20001629)
		}), 0f);
		CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		cSoundControl.Play("fx_Get_item");
		// Saves, then InitScroll redraws so the ticket count and the next offered prize reflect
		// this trade.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
        this.InitScroll();
        this.m_CUI.ClearGachaInvoke();
        // base.StartCoroutine ties the coroutine to this component, so it stops if this object is
        // destroyed or deactivated.
        base.StartCoroutine(this.m_CUI.DailyGachaInvoke(0f, goldenweekItem.iItemIndex, goldenweekItem.iItemCount, 1, 5f));
	}
}
