/*
 * Shows a popup that trades 300 cash for one of item 899978. Start creates and registers the popup
 * once, or rebinds the existing clone, then fills it through ResetDisplay. ResetDisplay shows the
 * cash, price and item count and wires the close and charge buttons. The charge handler adds the
 * item, takes the cash, saves, and redraws this popup and the goReturn child when present.
 */
using UnityEngine;

public class CChildReserveReturnTicketUI : CChildUI 
{
	public CChildReserveReturnTicketUI(){} // don't add any code here

	
	void OnDestroy()
	{		
	}
	
	void Awake()
	{		
	}
		
	void Start()
	{
		string strPostFix = "_reserveTicket";

		if(m_CUI.GetUI("demong_return_reserve_ticket(Clone)"+strPostFix) == null )
		{
			GameObject page = (GameObject)GameObject.Instantiate( ResourceSwitcher.Load("Prefabs/demong_ui/demong_return_reserve_ticket"));
			
			m_CUI.AddDynamicUI(page.transform, "Anchor", strPostFix);
			
			// A new clone is registered as a popup, while an existing one only has its child ID
			// set again.
			m_CUI.AddPopupUI(page.name, EChildID.returnreserveticket);		
		}
		else
		{
			m_CUI.SetPopupChildID("demong_return_reserve_ticket(Clone)"+strPostFix, EChildID.returnreserveticket);		
		}

		InitScroll();
	}
	
	#region 자식 UI 오버라이드 함수 -----------------------------------------
	void InitScroll()
	{
		ResetDisplay();
	}

	void ResetDisplay()
	{
		string strPostFix = "_reserveTicket";

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		m_CUI.EditUILabelText(m_CUI.SbString("txt_marble_image552", strPostFix), m_CUI.InsertComma(pUserInfo.GetCash().ToString()));
		m_CUI.EditUILabelText(m_CUI.SbString("label_charge_count_return_reserve", strPostFix), 300.ToString());
		m_CUI.EditUILabelText(m_CUI.SbString("txt_ticket_image552", strPostFix), m_CUI.InsertComma(pUserInfo.GetItemCount(899978).ToString()));
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strPostFix), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strPostFix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_charge_return_reserve", strPostFix), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_charge_return_reserve", strPostFix), "EH_btn_ChargeReturnReserve", UIButtonMessage.Trigger.OnClick);
		// The charge button is enabled only at 300 cash or more, so 299 disables it.
		m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_charge_return_reserve", strPostFix), 300 <= pUserInfo.GetCash());
	}
	
	public override bool Escape()
	{
		return false;
	}

	void EH_btn_ChargeReturnReserve()
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// The balance is checked again here, and below 300 nothing changes.
		if( pUserInfo.GetCash() < 300 )
		{
			return;
		}

		// The item is added before the cash is taken, and both happen before the save.
		pUserInfo.AddItem(899978, 1);
		pUserInfo.AddCash(-300);
		
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		
		CChildUI childUI = m_CUI.GetChildUI(EChildID.goReturn);
		if (childUI != null)
		{
			((CChildReturnUI)childUI).ResetDisplay();
		}

		ResetDisplay();
	}
	#endregion
}
