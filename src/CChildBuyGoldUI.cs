/*
 * Shows the gold tab of the shared buy popup built from the demong_ui_buy_point_set prefab. Start
 * creates or reuses that popup and tags it with the buyGold child ID, hides the ruby and
 * action-point groups, and links the close and tab buttons to m_CUI. InitScroll then wires the ad
 * and special-item buttons and fills their gold labels from the current stage gold. The alarm
 * checkbox is loaded from and saved to COptionControl, and Update keeps the ad timer running each
 * frame. When this component is destroyed, the character child UI, if it is open, resets its
 * display.
 */
using UnityEngine;

public class CChildBuyGoldUI : CChildUI {
	public CChildBuyGoldUI() : base() { }

	void OnDestroy()
	{
		// The character panel is looked up through m_CUI rather than held here, so when it is
		// closed the lookup gives null and the reset is skipped; a non-null entry is cast to
		// CChildCharacterUI.
		CChildUI ChildUI = m_CUI.GetChildUI(CChildUI.EChildID.character);
		if (ChildUI != null)
		{
			((CChildCharacterUI)ChildUI).ResetDisplay();
		}
	}

	// Use this for initialization
	void Awake () { }
	void Start () {
		// Unity gives an instantiated prefab the (Clone) suffix, so this finds a popup left open
		// by either buy tab; the prefab is instantiated and the store content is shown only when
		// no popup exists yet.
		if (m_CUI.GetUI("demong_ui_buy_point_set(Clone)") == null)
		{
			GameObject obj = (GameObject)Instantiate((GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong_ui_buy_point_set"));
			m_CUI.AddDynamicUI(obj.transform, "Anchor");
			m_CUI.AddPopupUI(obj.name, EChildID.buyGold);

            CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store);

		}
        else
		{
			// The existing popup is reused, and only its child ID is switched to buyGold.
			m_CUI.SetPopupChildID("demong_ui_buy_point_set(Clone)", EChildID.buyGold);
		}

		// 버튼 셋팅

		CSingleton<CGlobalUI>.Instance.eBuyTab = CGlobalUI.e_BuyTab.gold;

		// 다른거 끄고
		m_CUI.ActiveUI("buy_ruby_group", false);
		m_CUI.ActiveUI("buy_action_point_group", false);
		// 우리것 켜고
		m_CUI.ActiveUI("buy_gold_group", true);


		// 중요 상단 버튼
		m_CUI.EditButtonLinkScript("Btt_buy_point_close", m_CUI, UIButtonMessage.Trigger.OnClick);
		// Each button gets two calls: the first passes m_CUI as the target object and the second
		// names the method to run on click.
		m_CUI.EditButtonLinkFunction("Btt_buy_point_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Btt_buy_point_gold", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_point_gold", "EH_btn_GoBuyGold", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Btt_buy_point_ruby", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_point_ruby", "EH_btn_GoBuyCash", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Btt_buy_point_action", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_point_action", "EH_btn_GoBuyPoint", UIButtonMessage.Trigger.OnClick);

		// 샾 탭변경
		m_CUI.ActiveUI("sprite_select_buy_point_ruby", false);
		// Only the gold tab's selection sprite is shown, matching the groups toggled above.
		m_CUI.ActiveUI("sprite_select_buy_point_gold", true);
		m_CUI.ActiveUI("sprite_select_buy_point_action", false);



		// 57072
		COptionControl OptionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		// The checkbox starts from the saved bSortAdsAlarm flag. Its clicks go to this component,
		// whose EH_btn_CheckSortAlarm writes the flag back.
		m_CUI.SetUICheckbox("checkbox_alarm", OptionCtrl.bSortAdsAlarm, false);
		m_CUI.EditButtonLinkScript("checkbox_alarm", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("checkbox_alarm", "EH_btn_CheckSortAlarm", UIButtonMessage.Trigger.OnClick);



		//137이후 추가된것
		//광고 손딱지용 호출.
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI ,true);
		// AdTimeUpdate gets true once here and false from each Update, since Unity runs Start
		// before the first Update.
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        //list
        InitScroll();


	}

	public override bool Escape()
	{
		return false;
	}

	void Update()
	{
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI, false);
	}


	void InitScroll()
	{
		m_CUI.EditButtonLinkScript("quick_btt_buy_special7", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("quick_btt_buy_special7", "playAdsVideo", UIButtonMessage.Trigger.OnClick);
		// The ad button targets m_CUI's playAdsVideo and carries the gold ad type as data instead
		// of a shop item id.
		m_CUI.SetUIData("quick_btt_buy_special7", CUserInfo.e_AdsType.gold); // 광고는 좀 다르다.

		m_CUI.EditButtonLinkScript("quick_btt_buy_special6", this, UIButtonMessage.Trigger.OnClick);
		// The 1M gold item button is handled by this component, with the item id as its data.
		m_CUI.EditButtonLinkFunction("quick_btt_buy_special6", "EH_btn_BuySpecial", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("quick_btt_buy_special6", (int)CShopControl.E_SHOP_ITEM.GET_GOLD_1M);


		// txt 교체
		CCardControl cardCtrl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
		CUnitManager unitMan = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CMapManager mapMan = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);


		CShopControl ShopInfoCtrl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopInfo = ShopInfoCtrl.GetShopItemInfo((int)CShopControl.E_SHOP_ITEM.GET_GOLD_10M);
		// Both labels use the same formula: stage gold for the user unit and card 1, times the
		// item's iValue, held as a BigInteger. For example, stage gold 500 with iValue 20 gives
		// 10000, which goes to InsertAlphabet as the string "10000".
		ScottGarland.BigInteger iGold = mapMan.GetStageGold(unitMan.GetUserUnit(), cardCtrl.GetCardInfo(1)) * shopInfo.iValue;
		// The GET_GOLD_10M amount goes to the image7 label, and the GET_GOLD_1M amount below goes
		// to image6.
		m_CUI.EditUILabelText("quick_txt_special_image7_num", m_CUI.InsertAlphabet(iGold.ToString(), 0, false));

		shopInfo = ShopInfoCtrl.GetShopItemInfo((int)CShopControl.E_SHOP_ITEM.GET_GOLD_1M);
		iGold = mapMan.GetStageGold(unitMan.GetUserUnit(), cardCtrl.GetCardInfo(1)) * shopInfo.iValue;
		m_CUI.EditUILabelText("quick_txt_special_image6_num", m_CUI.InsertAlphabet(iGold.ToString(), 0, false));

	}
	// 각 항목 핸들러들 아래에 쓰면편할듯? 항목당 함수 하나로 합하는건 가독성을 위해 비추. 개인 성향...
	// 체크박스핸들러 : 코드 실행용 / EH: 유저액션핸들러 : UI이벤트처리용

	// 체크박스
	void EH_btn_CheckSortAlarm(object data)
	{
		COptionControl OptionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		OptionCtrl.bSortAdsAlarm = m_CUI.GetUICheckbox("checkbox_alarm");
		// The changed flag is saved through SaveAccount right away, not when the popup closes.
		CSingleton<CFileControl>.Instance.SaveAccount();
	}

}
