/*
 * Builds and refreshes an event popup page where the player spends event tickets on listed
 * rewards. Start creates or reuses the popup window, sets the global event tab and draws the page
 * through InitScroll. InitScroll reads the current item event, the ticket count and the purchase
 * counts. It then fills the banner, the date range, the ticket display and one slot per event
 * item, and binds each buy button to EH_btn_TradeItem with that item as its data. EH_btn_TradeItem
 * checks the tickets and opens a confirmation, and EH_btn_TradeItemOK spends the tickets, mails
 * the reward, records the purchase, saves and redraws.
 */
using System;
using UnityEngine;
using ScottGarland;

public class CChildEventItemUI : CChildUI {
	/// <summary>
	/// Set on the first Update, so CommonEventUI runs once more on the first frame after Start and
	/// every later frame returns at once.
	/// </summary>
	bool	m_bUpdate;

	void OnDestroy() {		// 파괴될때
	}

	void Awake() {			// Enable(킨)후 Init전에 호출됩니다.
	}

	void Start() {			// Init처리합니다.
		string	strUseWindow		= "_total";
		string	strWindowName		= "popup_total_event_Panel";

		// Instantiate appends "(Clone)" to the prefab name, and the window is registered under
		// that name plus the suffix. This lookup therefore finds a window made by an earlier open,
		// which is only reassigned to this child instead of being loaded again.
		if (m_CUI.GetUI(strWindowName + "(Clone)" + strUseWindow) == null) {
			GameObject	goWindowPrefab		= ( GameObject )Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + strWindowName));
			m_CUI.AddDynamicUI(goWindowPrefab.transform, "Anchor", strUseWindow);
			m_CUI.AddPopupUI(goWindowPrefab.name, EChildID.eventItem);
		} else {
			m_CUI.SetPopupChildID(strWindowName + "(Clone)" + strUseWindow, EChildID.eventItem);
		}

		// The tab is forced to holiday and the account saved before drawing. InitScroll and both
		// handlers compare against this tab to decide whether to close the whole popup when no
		// event exists.
		CSingleton<CGlobalUI>.Instance.eEventTab	= CGlobalUI.e_EventTab.holiday;
		CSingleton<CFileControl>.Instance.SaveAccount();

		CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

		CGamePlayUI		GamePlayUI									= CSingletonMono<CGamePlayUI>.Instance;
		if (GamePlayUI != null) {
			GamePlayUI.UpdateEventItem(true);
		}

		InitScroll();
	}

	public override bool Escape() {	// 이 윈도우가 ESC입력에 관계된 부분을 연결하기 위해, 나머지 않는 나머지 필요한 경우 오버라이드
		return	false;
	}

	void Update() {			// 프레임별처리
		if (m_bUpdate == true) {
			return;
		}

		m_bUpdate						= true;
		CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
	}

	/// <summary>
	/// Public entry that redraws all slots, the ticket count and the buttons from current data
	/// without recreating the window.
	/// </summary>
	public void ResetDisplay() {
		InitScroll();
	}

	/// <summary>
	/// With no item event it returns, closing the popup only on the holiday tab. The ticket count
	/// is read once and drives both the label and every slot's buy button, so this must run again
	/// after any purchase, as EH_btn_TradeItemOK does.
	/// </summary>
	void InitScroll() {
		CItemControl	ItemControl		= ( CItemControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEvent			EventData		= ItemControl.GetEvent(cEvent.e_Type.item);
		if (EventData == null) {
			if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.holiday) {		// 탭UI면 제거하지 않습니다.
				m_CUI.RemovePopupUI($"popup_total_event_Panel(Clone)_total", true);
			}
			return;
		}

		string			strUseWindow	= "_total";

		COptionControl	OptionControl	= ( COptionControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

		// Both banners are hidden first so that only the one chosen below stays visible, whichever
		// one an earlier draw showed.
		m_CUI.ActiveUI($"sprite_event_banner01_holiday{strUseWindow}", false, false);
		m_CUI.ActiveUI($"sprite_event_banner02_holiday{strUseWindow}", false, false);
		string			eventSprite		= "sprite_event_banner01_holiday";
		if (EventData.iIndex > 75)		// 현재 event _holiday_2 구간
			eventSprite					= "sprite_event_banner02_holiday";

		m_CUI.ActiveUI($"{eventSprite}{strUseWindow}", true, false);
		// Korean and Japanese have their own banner sprites, and every other language falls back
		// to strBannerUI_1_en.
		if (OptionControl.eLang == COptionControl.E_LANG.LANG_KOR) {
			m_CUI.EditUISprite($"{eventSprite}{strUseWindow}", EventData.strBannerUI_1);				// 지역언어 B-1
		} else if (OptionControl.eLang == COptionControl.E_LANG.LANG_JAP) {
			m_CUI.EditUISprite($"{eventSprite}{strUseWindow}", EventData.strBannerUI_1_jp);				// 지역언어 B-1
		} else {
			m_CUI.EditUISprite($"{eventSprite}{strUseWindow}", EventData.strBannerUI_1_en);				// 지역언어 B-1
		}

		// Ticket
		CUserInfo		UserInfo		= CSingleton<CClient>.Instance.pUser.pUserInfo;
		int				iTicketCount	= UserInfo.GetItemCount(EventData.iItemIndex);
		m_CUI.EditUILabelText($"txt_event_ticket_num{strUseWindow}", m_CUI.InsertComma(iTicketCount.ToString()));

		string			strStartTime	= EventData.lStartTime.ToString();
		// Keeps the first eight digits, the date part of the yyyyMMddHHmmss number, and then
		// inserts a dot at 6 before 4. So "yyyyMMdd" becomes "yyyyMM.dd" and then "yyyy.MM.dd";
		// inserting at 4 first would shift the second position.
		strStartTime					= strStartTime.Substring(0, 8);
		strStartTime					= strStartTime.Insert(6, ".");
		strStartTime					= strStartTime.Insert(4, ".");

		// 종료일을 하루 전으로 설정한다.
		DateTime		dtEndTime		= CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		// The server time is only a fallback. If lEndTime doesn't parse as yyyyMMddHHmmss, the
		// exception is swallowed and the current server time minus one day is shown as the end.
		try {
			dtEndTime					= DateTime.ParseExact(EventData.lEndTime.ToString(), "yyyyMMddHHmmss", null);
		} catch {
		}
		dtEndTime						= dtEndTime.AddDays(-1);
		// Formats the time back into the 14-digit number and reuses the same eight-digit cut and
		// dot insertion as the start date.
		long			iEndTime		= long.Parse(dtEndTime.ToString("yyyyMMddHHmmss"));
		string			strEndTime		= iEndTime.ToString();
		strEndTime						= strEndTime.Substring(0, 8);
		strEndTime						= strEndTime.Insert(6, ".");
		strEndTime						= strEndTime.Insert(4, ".");

		m_CUI.EditUILabelText($"txt_popup_event_time_limit{strUseWindow}", $"{strStartTime} ~ {strEndTime}");

		// Tiket
		m_CUI.EditButtonLinkScript($"Btt_event_ticket{strUseWindow}", m_CUI, UIButtonMessage.Trigger.OnPress);
		// The ticket icon's press and release reach m_CUI's item detail handlers, with the ticket
		// item index as data.
		m_CUI.EditButtonLinkFunction($"Btt_event_ticket{strUseWindow}", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData($"Btt_event_ticket{strUseWindow}", EventData.iItemIndex, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript($"Btt_event_ticket{strUseWindow}", m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction($"Btt_event_ticket{strUseWindow}", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData($"Btt_event_ticket{strUseWindow}", EventData.iItemIndex, UIButtonMessage.Trigger.OnRelease);

		stEtcInfo		TicketInfo		= ItemControl.GetEtcInfo(EventData.iItemIndex);
		m_CUI.EditUISprite($"sprite_event_ticket{strUseWindow}", TicketInfo.strIcon);

		CLanguageControl LanguageCtrl	= ( CLanguageControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// Slot names are built as 0 followed by i+1, so list position 0 fills the elements ending
		// in 01. A null entry skips its slot, which keeps whatever was drawn there before.
		for (int i = 0; i < EventData.lstEventItem.Count; i++) {
			cEvent.cEventItem EventItem = EventData.lstEventItem[i];
			if (EventItem == null) {
				continue;
			}

			// Cost - Ticket Image
			m_CUI.EditUISprite($"popup_event_image_gold0{i + 1}{strUseWindow}", TicketInfo.strIcon);

			// Current Item Data
			bool	bHave				= false;
			// Types other than these four set no icon or name for the slot. Only the skin case can
			// set bHave, which keeps an already owned skin from being bought.
			switch (ItemControl.GetItemType(EventItem.iItemIndex)) {
				case CItem.e_Type.etc: {
					stEtcInfo	EtcInfo		= ItemControl.GetEtcInfo(EventItem.iItemIndex);
					m_CUI.EditUISprite($"sprite_event_item0{i + 1}{strUseWindow}", EtcInfo.strIcon);
					m_CUI.EditUILabelText($"txt_event_item_element_name0{i + 1}{strUseWindow}", EtcInfo.iCodeName);
					// The parts-set marker shows only when the item info has a second icon.
					m_CUI.ActiveUI($"etc_equip_parts_set0{i + 1}{strUseWindow}", string.IsNullOrEmpty(EtcInfo.strIcon2) == false, false);
					break;
				}
				case CItem.e_Type.character: {
					stItemChaInfo	ChaInfo		= ItemControl.GetItemChaInfo(EventItem.iItemIndex);
					m_CUI.EditUISprite($"sprite_event_item0{i + 1}{strUseWindow}", ChaInfo.strIcon);

					m_CUI.EditUILabelText($"txt_event_item_element_name0{i + 1}{strUseWindow}", ChaInfo.iCodeName);
					m_CUI.ActiveUI($"etc_equip_parts_set0{i + 1}{strUseWindow}", false, false);
					break;
				}
				case CItem.e_Type.skin: {
					stSkinInfo		SkinInfo	= ItemControl.GetSkinInfo(EventItem.iItemIndex);
					m_CUI.EditUISprite($"sprite_event_item0{i + 1}{strUseWindow}", SkinInfo.strIcon);
					m_CUI.EditUISprite($"sprite_event_item_skin0{i + 1}{strUseWindow}", SkinInfo.strIcon);

					m_CUI.EditUILabelText($"txt_event_item_element_name0{i + 1}{strUseWindow}", SkinInfo.iCodeName);
					m_CUI.ActiveUI($"etc_equip_parts_set0{i + 1}{strUseWindow}", false, false);

					bHave					= UserInfo.CheckHaveSkin(SkinInfo.iCharacterIndex, SkinInfo.iSkinIndex);
					break;
				}
				case CItem.e_Type.group: {
					stGroupInfo		GroupInfo	= ItemControl.GetGroupInfo(EventItem.iItemIndex);
					m_CUI.EditUISprite($"sprite_event_item0{i + 1}{strUseWindow}", GroupInfo.strIcon);

					m_CUI.EditUILabelText($"txt_event_item_element_name0{i + 1}{strUseWindow}", GroupInfo.iCodeName);
					m_CUI.ActiveUI($"etc_equip_parts_set0{i + 1}{strUseWindow}", string.IsNullOrEmpty(GroupInfo.strIcon2) == false, false);
					break;
				}
			}

			// 구입제한
			m_CUI.ActiveUI($"txt_event_item_charge0{i + 1}{strUseWindow}", EventItem.iMaxCount > 0, false);
			// The limit label shows only for a positive iMaxCount; zero means unlimited, and the
			// count label below then reads "n / 0".
			m_CUI.EditUILabelText($"txt_event_item_charge0{i + 1}{strUseWindow}", LanguageCtrl.GetText(31900004).Replace("[value]", EventItem.iMaxCount.ToString()));	// [value]회까지 구입가능

			// 구입횟수
			int				iItemCount		= UserInfo.GetEntryCount(EventItem.iGroup, EventItem.iIndex);
			// The buy button below is enabled when the skin isn't owned, the tickets cover iPrice,
			// and the limit is zero or not yet reached. For example, with iMaxCount 3 it stays on
			// after two purchases and turns off after the third.
			m_CUI.EditUILabelText($"txt_event_item_count0{i + 1}{strUseWindow}", $"{iItemCount} / {EventItem.iMaxCount}");

			// Buy button
			m_CUI.SetUIButtonEnabled($"Btt_event_buy_item0{i + 1}{strUseWindow}", bHave == false && iTicketCount >= EventItem.iPrice && (EventItem.iMaxCount == 0 || ((EventItem.iMaxCount > 0) && (iItemCount < EventItem.iMaxCount))), false);
			m_CUI.EditButtonLinkScript($"Btt_event_buy_item0{i + 1}{strUseWindow}", this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction($"Btt_event_buy_item0{i + 1}{strUseWindow}", "EH_btn_TradeItem", UIButtonMessage.Trigger.OnClick);
			// The event item object is stored on the button for OnClick, and EH_btn_TradeItem
			// reads it back by the button's name.
			m_CUI.SetUIData($"Btt_event_buy_item0{i + 1}{strUseWindow}", EventItem, UIButtonMessage.Trigger.OnClick);

			// Detail Button
			BigInteger		iCount		= ( BigInteger )EventItem.iItemCount;

			// For this item, iItemCount acts as a percentage of a return point value computed from
			// the highest stage, and the result is formatted with InsertAlphabet rather than
			// commas. EH_btn_TradeItemOK repeats the same computation for the mailed amount.
			if (EventItem.iItemIndex == 899994) {		// 명예 포인트
				CUnitControl	UnitCtrl	= ( CUnitControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
				BigInteger		iReturnPoint		= UnitCtrl.GetFormulaValue(e_FormulaType.stageReturnPoint, UserInfo.iTotalMaxStage, null);
				// The option stat is a percent. Times 100 and rounded it becomes hundredths of a
				// percent, hence the division by 10000. With 1000 points and a stat of 12.5, that
				// gives 1250, then 1000*1250/10000 = 125, so 1125 points. Multiplying before
				// dividing keeps the integer division from dropping the bonus.
				iReturnPoint					+= iReturnPoint * (BigInteger)(int)CDefine.ToHalfAdjust(UserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointIncrease) * 100.0f, 0.0f) / (BigInteger)10000;

				int				iNecktieCnt			= UserInfo.GetItemCount(410004),		  // 클로버 넥타이 갯수
								iHalloweenSkinCnt	= UserInfo.GetSkinCount();			  //  할로윈 코스튬 갯수
				float			iGiantEqChest100	= UserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointPetIncrease);
				if ((iNecktieCnt > 0) || (iHalloweenSkinCnt > 0) || (iGiantEqChest100 > 0f)) {
					stEtcInfo		NecktieInfo			= ItemControl.GetEtcInfo(410004);				
					float		iNecktieEffect		= ((iNecktieCnt * NecktieInfo.fEtcValue) + iHalloweenSkinCnt + iGiantEqChest100);
					iReturnPoint					= iReturnPoint + (iReturnPoint * (BigInteger)(int)CDefine.ToHalfAdjust(iNecktieEffect * 100.0f, 0.0f) / (BigInteger)10000);
				}

				// With 1125 points and an iItemCount of 200, the slot shows 1125*200/100 = 2250.
				iCount							= iReturnPoint * (BigInteger)iCount / (BigInteger)100;

				m_CUI.EditUILabelText($"txt_event_item_element_num0{i + 1}{strUseWindow}", $"x {m_CUI.InsertAlphabet(iCount.ToString(), 0)}");
			} else {
				m_CUI.EditUILabelText($"txt_event_item_element_num0{i + 1}{strUseWindow}", $"x {m_CUI.InsertComma(iCount.ToString())}");
			}
			m_CUI.EditUILabelText($"popup_txt_buy_event_item_num0{i + 1}{strUseWindow}", m_CUI.InsertComma(EventItem.iPrice.ToString()));
			// Each item slot also links press and release to m_CUI's item detail handlers, with
			// the item index as data.
			m_CUI.EditButtonLinkScript($"Btt_event_item0{i + 1}{strUseWindow}", m_CUI, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction($"Btt_event_item0{i + 1}{strUseWindow}", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData($"Btt_event_item0{i + 1}{strUseWindow}", EventItem.iItemIndex, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkScript($"Btt_event_item0{i + 1}{strUseWindow}", m_CUI, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction($"Btt_event_item0{i + 1}{strUseWindow}", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData($"Btt_event_item0{i + 1}{strUseWindow}", EventItem.iItemIndex, UIButtonMessage.Trigger.OnRelease);
		}
	}

	/// <summary>
	/// data is the clicked button's GameObject, and a button with no stored OnClick data returns at
	/// once. After the ticket check, the item is handed to the OK/No popup together with the
	/// handler name EH_btn_TradeItemOK and this component as its target.
	/// </summary>
	void EH_btn_TradeItem(object data) {
		if (m_CUI.GetUIData(( data as GameObject ).name, UIButtonMessage.Trigger.OnClick) == null) {
			return;
		}

		cEvent.cEventItem	EventItem		= ( cEvent.cEventItem )m_CUI.GetUIData(( data as GameObject ).name, UIButtonMessage.Trigger.OnClick);

		// Event Data
		CItemControl	ItemControl		= ( CItemControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEvent			EventData		= ItemControl.GetEvent(cEvent.e_Type.item);
		// The event may have ended since the page was drawn, so it is looked up again and the
		// popup is closed on the holiday tab, as in InitScroll.
		if (EventData == null) {
			if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.holiday) {		// 탭UI면 제거하지 않습니다.
				m_CUI.RemovePopupUI($"popup_total_event_Panel(Clone)_total", true);
			}
			return;
		}

		CLanguageControl	LanguageCtrl	= ( CLanguageControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUserInfo			UserInfo		= CSingleton<CClient>.Instance.pUser.pUserInfo;
		int					iTicketCount	= UserInfo.GetItemCount(EventData.iItemIndex);
		if (iTicketCount < EventItem.iPrice) {
			// 이벤트 티켓이 모자랍니다.
			CSystemMessageControl	SystemMessageCtrl		= ( CSystemMessageControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			SystemMessageCtrl.Add(E_SYS_MESSAGE.centerItem, 2f, LanguageCtrl.GetText(31900006));
			return;
		}

		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(LanguageCtrl.GetText(31900007), EventItem, "EH_btn_TradeItemOK", "RemovePopupUI", this, m_CUI, m_CUI);
	}

	/// <summary>
	/// Runs from the confirmation's OK button, whose stored data is the event item passed on by
	/// EH_btn_TradeItem. It closes the confirmation first, then spends the tickets, builds the
	/// reward text, mails the reward, records the purchase, saves and redraws.
	/// </summary>
	void EH_btn_TradeItemOK(object data) {
		if (m_CUI.GetUIData(( data as GameObject ).name, UIButtonMessage.Trigger.OnClick) == null) {
			return;
		}

		cEvent.cEventItem	EventItem		= ( cEvent.cEventItem )m_CUI.GetUIData(( data as GameObject ).name, UIButtonMessage.Trigger.OnClick);

		m_CUI.EH_btn_popup_set_ok_no_OK();

		// Event Data
		CItemControl	ItemControl		= ( CItemControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEvent			EventData		= ItemControl.GetEvent(cEvent.e_Type.item);
		if (EventData == null) {
			if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.holiday) {		// 탭UI면 제거하지 않습니다.
				m_CUI.RemovePopupUI($"popup_total_event_Panel(Clone)_total", true);
			}
			return;
		}

		CLanguageControl	LanguageCtrl	= ( CLanguageControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUserInfo			UserInfo		= CSingleton<CClient>.Instance.pUser.pUserInfo;
		// iPrice units of the event's ticket item are taken before the reward is mailed; the
		// sufficiency check ran in EH_btn_TradeItem.
		UserInfo.RemoveItem(EventData.iItemIndex, EventItem.iPrice);

		// Item Data
		string			strItemName		= string.Empty;
		// The text is the localized name with the comma-formatted count. A type not listed leaves
		// it empty, so the message then begins with a line break.
		switch (ItemControl.GetItemType(EventItem.iItemIndex)) {
			case CItem.e_Type.rune: {
				stRuneInfo		RuneInfo		= ItemControl.GetRuneInfo(EventItem.iItemIndex);
				strItemName						= $"{LanguageCtrl.GetText(RuneInfo.iCodeName)} x{m_CUI.InsertComma(EventItem.iItemCount.ToString())}";
				break;
			}
			case CItem.e_Type.material: {
				stMaterialInfo	MaterialInfo	= ItemControl.GetMaterialInfo(EventItem.iItemIndex);
				strItemName						= $"{LanguageCtrl.GetText(MaterialInfo.iCodeName)} x{m_CUI.InsertComma(EventItem.iItemCount.ToString())}";
				break;
			}
			case CItem.e_Type.etc: {
				stEtcInfo		EtcInfo			= ItemControl.GetEtcInfo(EventItem.iItemIndex);
				strItemName						= $"{LanguageCtrl.GetText(EtcInfo.iCodeName)} x{m_CUI.InsertComma(EventItem.iItemCount.ToString())}";
				break;
			}
			case CItem.e_Type.part: {
				stPartInfo		PartInfo		= ItemControl.GetPartInfo(EventItem.iItemIndex);
				strItemName						= $"{LanguageCtrl.GetText(PartInfo.iCodeName)} x{m_CUI.InsertComma(EventItem.iItemCount.ToString())}";
				break;
			}
			case CItem.e_Type.relic: {
				stRelicInfo		RelicInfo		= ItemControl.GetRelicInfo(EventItem.iItemIndex);
				strItemName						= $"{LanguageCtrl.GetText(RelicInfo.iCodeName)} x{m_CUI.InsertComma(EventItem.iItemCount.ToString())}";
				break;
			}
			case CItem.e_Type.character: {
				stItemChaInfo	ChaInfo			= ItemControl.GetItemChaInfo(EventItem.iItemIndex);
				strItemName						= $"{LanguageCtrl.GetText(ChaInfo.iCodeName)} x{m_CUI.InsertComma(EventItem.iItemCount.ToString())}";
				break;
			}
			case CItem.e_Type.skin: {
				stSkinInfo		SkinInfo		= ItemControl.GetSkinInfo(EventItem.iItemIndex);
				strItemName						= $"{LanguageCtrl.GetText(SkinInfo.iCodeName)} x{m_CUI.InsertComma(EventItem.iItemCount.ToString())}";
				break;
			}
		}

		BigInteger		iCount			= ( BigInteger )EventItem.iItemCount;

		// Uses the same return point computation as InitScroll, so the mailed amount matches the
		// amount shown in the slot. The name text is then rebuilt with the computed count in
		// alphabet format.
		if (EventItem.iItemIndex == 899994) {						// 명예 포인트
			CUnitControl	UnitCtrl	= ( CUnitControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
			BigInteger		iReturnPoint		= UnitCtrl.GetFormulaValue(e_FormulaType.stageReturnPoint, UserInfo.iTotalMaxStage, null);
			iReturnPoint					+= iReturnPoint * (BigInteger)(int)CDefine.ToHalfAdjust(UserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointIncrease) * 100.0f, 0.0f) / (BigInteger)10000;

			int				iNecktieCnt			= UserInfo.GetItemCount(410004),		  // 클로버 넥타이 갯수
							iHalloweenSkinCnt	= UserInfo.GetSkinCount();			  //  할로윈 코스튬 갯수
			float			iGiantEqChest100	= UserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointPetIncrease);
			// The pet option stat is added to the necktie and skin counts in the second step.
			if ((iNecktieCnt > 0) || (iHalloweenSkinCnt > 0) || (iGiantEqChest100 > 0f)) {
				stEtcInfo		NecktieInfo			= ItemControl.GetEtcInfo(410004);				
				// Each necktie adds fEtcValue percent and each owned skin adds one percent.
				// Together with the pet option stat, the sum goes through the same *100 / 10000 step
				// as above.
				float		iNecktieEffect		= ((iNecktieCnt * NecktieInfo.fEtcValue) + iHalloweenSkinCnt + iGiantEqChest100);
				iReturnPoint					= iReturnPoint + (iReturnPoint * (BigInteger)(int)CDefine.ToHalfAdjust(iNecktieEffect * 100.0f, 0.0f) / (BigInteger)10000);
			}

			iCount							= iReturnPoint * (BigInteger)iCount / (BigInteger)100;
			stEtcInfo		EtcInfo			= ItemControl.GetEtcInfo(EventItem.iItemIndex);
			strItemName						= $"{LanguageCtrl.GetText(EtcInfo.iCodeName)} x{m_CUI.InsertAlphabet(iCount.ToString(), 0)}";
		}

		// Mail
		System.DateTime	dtDelete		= CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
		// The reward mail expires ten days after the real server time.
		dtDelete						= dtDelete.AddDays(10d);
		// The purchase is recorded under the item's group and index before the mail is sent. The
		// reset loop below and InitScroll read it back through GetEntryCount.
		UserInfo.SetEntryCount(EventItem.iGroup, EventItem.iIndex);
		UserInfo.SendMail(0L, string.Empty, EventItem.iItemIndex, iCount, dtDelete, EventItem.iSendCode);

		// Message
		CSystemMessageControl	SystemMessageCtrl		= ( CSystemMessageControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
		SystemMessageCtrl.Add(E_SYS_MESSAGE.centerItem, 2f, $"{strItemName}\n{LanguageCtrl.GetText(20001628)}\n{LanguageCtrl.GetText(20001629)}");

		// Sound
		CSoundControl	SoundControl	= ( CSoundControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		SoundControl.Play("fx_Get_item");

		bool	bReset					= true;
		// bReset stays true only if every non-null item has a positive limit that is already
		// reached. After the loop EventItem holds the last non-null item, so the reset uses that
		// item's group. With an empty or all-null list it stays the purchased item, and the reset
		// still runs.
		for (int i = 0; i < EventData.lstEventItem.Count; i++) {
			if (EventData.lstEventItem[i] == null) {
				continue;
			}
			EventItem					= EventData.lstEventItem[i];

			if ((EventItem.iMaxCount == 0) || (UserInfo.GetEntryCount(EventItem.iGroup, EventItem.iIndex) < EventItem.iMaxCount)) {
				bReset					= false;			// 이벤트 아이템을 하나라도 구입 가능하면 리셋하지 않는다.
			}
		}

		if (bReset) {
			UserInfo.SetEntryCount(EventItem.iGroup, 0);
		}

		// Saves first, then InitScroll redraws the ticket count, purchase counts and button states
		// from the updated data.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);

		InitScroll();
	}
}
