/*
 * Opens the cash-purchase popup. Start instantiates the prefab once, or registers the existing one
 * again, then marks the cash tab in CGlobalUI.eBuyTab, shows only the ruby group and wires the
 * buttons to handlers on m_CUI. The sort-alarm checkbox shows COptionControl.bSortAdsAlarm and is
 * saved back when clicked. Ad timers are refreshed with force in Start, then every frame in
 * Update.
 */
using UnityEngine;


public class CChildBuyCashUI : CChildUI 
{
	void OnDestroy()
	{
	}

	void Awake()
	{
	}

	void Start()
	{
		if(m_CUI.GetUI( "demong_ui_buy_point_set(Clone)" ) == null)
		{
			GameObject go     = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_ui_buy_point_set")); /*loading prefab*/
			m_CUI.AddDynamicUI(go.transform, "Anchor");
			m_CUI.AddPopupUI(go.name, EChildID.buyCash);
			// Tapjoy Store content is requested only when the prefab is first created, and the
			// result is not used.
			if( !CSingletonMono<TapjoyManager>.newInstance.ShowContent( TapjoyManager.e_TapjoyMenu.Store ) )
			{
			}
		}
		else
		{
			m_CUI.SetPopupChildID("demong_ui_buy_point_set(Clone)", EChildID.buyCash);
		}

		// 구매탭 슬롯 정리 상태정보 저장
		CSingleton<CGlobalUI>.Instance.eBuyTab = CGlobalUI.e_BuyTab.cash;

		// The ruby group and its selection sprite are shown, and the gold and action-point groups
		// are hidden, to match the cash tab.
		m_CUI.ActiveUI				("buy_ruby_group", true, false);
		m_CUI.ActiveUI				("buy_action_point_group", false, false);
		m_CUI.ActiveUI				("buy_gold_group", false, false);

		m_CUI.EditButtonLinkScript		("Btt_buy_point_close", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction	("Btt_buy_point_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript		("Btt_buy_point_gold", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction	("Btt_buy_point_gold", "EH_btn_GoBuyGold", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript		("Btt_buy_point_ruby", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction	("Btt_buy_point_ruby", "EH_btn_GoBuyCash", UIButtonMessage.Trigger.OnClick);	//다이아

		m_CUI.EditButtonLinkScript		("Btt_buy_point_action", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction	("Btt_buy_point_action", "EH_btn_GoBuyPoint", UIButtonMessage.Trigger.OnClick);	//액션포인트

		//
		m_CUI.ActiveUI				("sprite_select_buy_point_ruby", true, false);
		m_CUI.ActiveUI				("sprite_select_buy_point_gold", false, false);
		m_CUI.ActiveUI				("sprite_select_buy_point_action", false, false);

		//
		m_CUI.EditButtonLinkScript		("Btt_buy_point_event", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction	("Btt_buy_point_event", "EH_btn_GoSpecialEventCloseBuy", UIButtonMessage.Trigger.OnClick);


		m_CUI.EditButtonLinkScript		("quick_btt_buy_special4", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction	("quick_btt_buy_special4", "requestTapjoy", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript		("quick_btt_buy_special3", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction	("quick_btt_buy_special3", "playAdsVideo", UIButtonMessage.Trigger.OnClick);
		// The ads button carries the cash ad type as its data.
		m_CUI.SetUIData					("quick_btt_buy_special3", CUserInfo.e_AdsType.cash, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("quick_btt_buy_special5", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("quick_btt_buy_special5", "EH_btn_GoShopCash", UIButtonMessage.Trigger.OnClick);

		//
		COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);		// 광고알람 정렬옵션
		// The checkbox starts from the saved option, and its click goes to this class, not to
		// m_CUI.
		m_CUI.SetUICheckbox				("checkbox_alarm", pOption.bSortAdsAlarm);
		m_CUI.EditButtonLinkScript		("checkbox_alarm", this , UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction	("checkbox_alarm", "EH_btn_CheckSortAlarm" , UIButtonMessage.Trigger.OnClick);
		//
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI, true);

		//시네마틱시 문제 방지
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
	}

	public override bool Escape()
	{
		// ESC 눌렀을 때 Child UI 종료 하지 않음
		return false;
	}

	void Update()
	{
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI);
	}

	void EH_btn_CheckSortAlarm(GameObject pData)
	{
		COptionControl pOption			= (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		// Copies the checkbox state into the option and saves the account, so the choice is kept.
		pOption.bSortAdsAlarm			= m_CUI.GetUICheckbox("checkbox_alarm");

		CSingleton<CFileControl>.Instance.SaveAccount();
	}

}
