/*
 * Shows a popup that buys one life for 300 cash. Start creates or reuses the popup, tags it as the
 * chargeTicket child, fills the life, price and cash labels, and wires the buttons.
 * EH_btn_ChargePVP checks the cash, deducts it, records quest progress, adds a life, saves, then
 * refreshes the popup, the dungeon and sweep panels and the play time.
 */
using UnityEngine;
using ScottGarland;

public class CChildChargeTicketUI : CChildUI
{
	void OnDestroy()
	{
		
	}
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start()
	{
		// Every widget name gets this suffix, so lookups reach this popup's clone.
		string suffix = "_pvpCharge";
		
		// On first open the prefab is instantiated and registered; later opens only reassign the
		// child ID on the existing popup.
		if (m_CUI.GetUI("popup_buy_charge_pvp_panel(Clone)" + suffix) == null)
		{
			GameObject original = ResourceSwitcher.Load("Prefabs/demong_ui/popup_buy_charge_pvp_panel") as GameObject;
			GameObject newObj = (GameObject)Instantiate(original);
			m_CUI.AddDynamicUI(newObj.transform, "Anchor", suffix);
			m_CUI.AddPopupUI(newObj.name, CChildUI.EChildID.chargeTicket);
		}
		else
		{
			m_CUI.SetPopupChildID("popup_buy_charge_pvp_panel(Clone)" + suffix, CChildUI.EChildID.chargeTicket);
		}
		
		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// The displayed maximum is 10 plus the count of item 410003; for example, holding 2 shows
		// "iLife/12".
		int ticketMax = 10 + pUser.GetItemCount(410003);
		m_CUI.EditUILabelText(m_CUI.SbString("energy_count", suffix),
							  m_CUI.SbString(pUser.iLife,
											 "/",
											 ticketMax));
		
		// EH_btn_ChargePVP sets the same value, so the label matches the charge only while both
		// agree.
		int price = 300;
		
		m_CUI.EditUILabelText(m_CUI.SbString("label_charge_count_pvp", suffix), m_CUI.InsertComma(price.ToString()));
		
		m_CUI.EditUILabelText(m_CUI.SbString("txt_ruby_image552", suffix), m_CUI.InsertComma(pUser.GetCash().ToString()));
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_charge_pvp", suffix), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_charge_pvp", suffix), "EH_btn_ChargePVP",
									 UIButtonMessage.Trigger.OnClick);
		
		// The close button targets m_CUI's RemovePopupUI rather than this script.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_charge_pvp", suffix), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_charge_pvp", suffix), "RemovePopupUI",
									 UIButtonMessage.Trigger.OnClick);
		
		// The hint text is visible only when the life count is exactly zero.
		m_CUI.ActiveUI(m_CUI.SbString("popup_txt_charge_pvp", suffix), (pUser.iLife == 0), false);
	}
	
	public override bool Escape()
	{
		return false;
	}
	
	void Update()
	{
	}
	
	void EH_btn_ChargePVP(object data)
	{
		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
		
		int price = 300;
		// When cash is short, the handler opens the cash popup and returns before changing any
		// state.
		if (pUser.GetCash() < price)
		{
			m_CUI.OpenNeedCashPopup();
			return;
		}
		
		pUser.AddCash(-price);
		
		// QUEST CHECK
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, price);
		
		pUser.AddLife(1);
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		
		CSoundControl soundctl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
		soundctl.Play("fx_Get_item");
		
		// The save comes after both the cash deduction and the life gain, so the file holds both.
		CSingleton<CFileControl>.Instance.SaveFile();
		
		string suffix = "_pvpCharge";
		int ticketMax = 10 + pUser.GetItemCount(410003);
		m_CUI.EditUILabelText(m_CUI.SbString("energy_count", suffix),
							  m_CUI.SbString(pUser.iLife,
											 "/",
											 ticketMax));
		
		m_CUI.EditUILabelText(m_CUI.SbString("label_charge_count_pvp", suffix), m_CUI.InsertComma(price.ToString()));
		m_CUI.ActiveUI(m_CUI.SbString("popup_txt_charge_pvp", suffix), (pUser.iLife == 0), false);

		CSingleton<CClient>.Instance.TrackEvent("Charge", "Life", price.ToString(), string.Empty, 1);


		// 새로고침
		CChildUI child = m_CUI.GetChildUI(CChildUI.EChildID.goDungeon);
		// The dungeon and sweep panels are refreshed only if they are currently open.
		if (child != null)
		{
			((CChildGoDungeonUI)child).ResetDisplay();
		}
		
		child = m_CUI.GetChildUI(CChildUI.EChildID.sweep);
		if (child != null)
		{
			((CChildSweepUI)child).ResetDisplay();
		}
		
		CGamePlayUI gameUI = CSingletonMono<CGamePlayUI>.Instance;
		// Play time is updated only when a gameplay UI instance exists.
		if(gameUI != null)
			gameUI.UpdatePlayTime(true);
	}
}
