/*
 * Shows the action-point tab of the same buy popup prefab that the gold tab uses. It creates the
 * popup on first open and otherwise only retags it with the buyPoint child ID. Start shows the
 * action-point group and its selection sprite, links the close and tab buttons to m_CUI, wires a
 * game-speed ad button and binds the alarm checkbox to COptionControl.bSortAdsSpeed. InitScroll
 * links one special-item button, and Update runs the ad timer every frame.
 */
using UnityEngine;

public class CChildBuyPointUI : CChildUI {
	public CChildBuyPointUI() : base() { }

	void OnDestroy()
	{
	}

	// Use this for initialization
	void Awake () { }
	void Start () {
		// The (Clone) name lets this find a popup already created by the gold tab, so the prefab
		// and store content load only when no tab has opened it yet.
		if (m_CUI.GetUI("demong_ui_buy_point_set(Clone)") == null)
		{
			GameObject obj = (GameObject)Instantiate((GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong_ui_buy_point_set"));
			m_CUI.AddDynamicUI(obj.transform, "Anchor");
			m_CUI.AddPopupUI(obj.name, EChildID.buyPoint);

            CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store);

        }else
		{
			m_CUI.SetPopupChildID("demong_ui_buy_point_set(Clone)", EChildID.buyPoint);
		}

		// 버튼 셋팅
		// 버튼 셋팅

		CSingleton<CGlobalUI>.Instance.eBuyTab = CGlobalUI.e_BuyTab.point;

		m_CUI.ActiveUI("buy_ruby_group", false);
		// Only the action-point group stays visible; the other two are hidden so content from a
		// previous tab does not show.
		m_CUI.ActiveUI("buy_action_point_group", true);
		m_CUI.ActiveUI("buy_gold_group", false);


		// 중요 상단 버튼
		m_CUI.EditButtonLinkScript("Btt_buy_point_close", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_point_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Btt_buy_point_gold", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_point_gold", "EH_btn_GoBuyGold", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Btt_buy_point_ruby", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_point_ruby", "EH_btn_GoBuyCash", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Btt_buy_point_action", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_point_action", "EH_btn_GoBuyPoint", UIButtonMessage.Trigger.OnClick);

		// 샾 탭변경
		m_CUI.ActiveUI("sprite_select_buy_point_ruby", false);
		m_CUI.ActiveUI("sprite_select_buy_point_gold", false);
		m_CUI.ActiveUI("sprite_select_buy_point_action", true);

		//전체 광고.
		m_CUI.EditButtonLinkScript("quick_btt_buy_special1", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("quick_btt_buy_special1", "playAdsVideo", UIButtonMessage.Trigger.OnClick);
		// Unlike shop buttons, this ad button carries the gamespeed ad type as its data and
		// targets m_CUI's playAdsVideo.
		m_CUI.SetUIData("quick_btt_buy_special1", CUserInfo.e_AdsType.gamespeed); // 광고는 좀 다르다.

		// 57072
		COptionControl OptionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		// This tab keeps its own flag, bSortAdsSpeed, separate from the gold tab's bSortAdsAlarm,
		// even though both use the checkbox_alarm widget.
		m_CUI.SetUICheckbox("checkbox_alarm", OptionCtrl.bSortAdsSpeed, false);
		m_CUI.EditButtonLinkScript("checkbox_alarm", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("checkbox_alarm", "EH_btn_CheckSortAlarm", UIButtonMessage.Trigger.OnClick);

		//137이후 추가된것
		//광고 손딱지용 호출.
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI ,true);
		// The true call runs once on open; Update follows with false on each frame.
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
		m_CUI.EditButtonLinkScript("quick_btt_buy_special2", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("quick_btt_buy_special2", "EH_btn_BuySpecial", UIButtonMessage.Trigger.OnClick);
		// This list holds a single special item, the normal scroll, whose id is sent to
		// EH_btn_BuySpecial on this component.
		m_CUI.SetUIData("quick_btt_buy_special2", (int)CShopControl.E_SHOP_ITEM.WIND_WEAVING_SCROLL_NORMAL);
	}

	void EH_btn_CheckSortAlarm(object data)
	{
		COptionControl OptionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		// The handler reads the checkbox state back rather than toggling the flag, then saves the
		// account so the stored value matches the widget.
		OptionCtrl.bSortAdsSpeed = m_CUI.GetUICheckbox("checkbox_alarm");
		CSingleton<CFileControl>.Instance.SaveAccount();
	}

}
