/*
 * Shows a popup for buying PVP charges with cash, filled from the current user's chaos info, and
 * sends the purchase to the account server. Start either instantiates the popup prefab under an
 * anchor suffix or reuses an existing copy, then fills the labels and wires the charge and close
 * buttons. The charge handler checks cash, posts a "chaosticket" command and shows an empty popup
 * while waiting. The response callback closes that popup and parses the JSON. On result code 1 it
 * writes the new counts back into the user info and refreshes the same labels; otherwise it shows
 * an error popup.
 */
using UnityEngine;
using SimpleJSON;

public class CChildChaosTicketUI : CChildUI
{
	private void OnDestroy()
	{
	
	}
	
	void Awake()
	{
		
	}
	
	// Use this for initialization
	void Start ()
	{
		// Every widget name below is looked up as its base name plus this suffix; the response
		// handler repeats the same literal, so the two must stay in step.
		string strAnchor = "_pvpCharge";

		// The clone name plus suffix is checked first so a second opening reuses the existing
		// popup instead of adding another copy; both branches tag it with the chaosTicket child
		// ID.
		if(m_CUI.GetUI("demong_chaos_set_reload(Clone)" + strAnchor) == null){	
			GameObject ticketContent = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_chaos_set_reload")); 
			m_CUI.AddDynamicUI(ticketContent.transform, "Anchor", strAnchor);
			m_CUI.AddPopupUI(ticketContent.name, EChildID.chaosTicket);
		}else{
			m_CUI.SetPopupChildID("demong_chaos_set_reload(Clone)" + strAnchor, EChildID.chaosTicket);
		}
		
		CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		int iPrice = userInfo.iPriceTicket;

		m_CUI.EditUILabelText(m_CUI.SbString("energy_count" , strAnchor),m_CUI.SbString(userInfo.pChaosInfo.iPvpCount , "/", userInfo.pChaosInfo.iPvpMaxCount) );
		
		m_CUI.EditUILabelText(m_CUI.SbString("label_charge_count_pvp" , strAnchor),m_CUI.InsertComma(iPrice.ToString()));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_marble_image552" , strAnchor),m_CUI.InsertComma(userInfo.GetCash().ToString()));
		
		// The hint text is shown only when the count is exactly zero.
		m_CUI.ActiveUI(m_CUI.SbString("popup_txt_charge_pvp" , strAnchor),userInfo.pChaosInfo.iPvpCount == 0);
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_charge_pvp" , strAnchor), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_charge_pvp" , strAnchor), "EH_btn_ChargePVP", UIButtonMessage.Trigger.OnClick);
		// The charge button is enabled only when cash covers the price; for example, a price of 50
		// with 40 cash disables it.
		m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_charge_pvp" , strAnchor), iPrice <= userInfo.GetCash() );
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_charge_pvp" , strAnchor), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_charge_pvp" , strAnchor), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		
	}
	
	public override bool Escape ()
	{
		return false;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void EH_btn_ChargePVP(object data)
	{
		CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		int iPrice = userInfo.iPriceTicket;
		// Cash is checked again here because it may have changed since Start set the button state.
		if(userInfo.GetCash() < iPrice)
			return;
		
		WWWForm form = new WWWForm();
		form.AddField("cmd" , "chaosticket");		
		form.AddField("userseq" , CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseChaosTicket, false, 31003, 0f));
		// This empty popup stays up until the response arrives, where EH_btn_popup_empty removes
		// it first.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}
	
	
	void ResponseChaosTicket(string data)
	{
		m_CUI.EH_btn_popup_empty();
        JSONNode N = JSON.Parse(data);
		
		int resultCode = 0;
		int pvpCount = 0;
		int pvpMaxCount = 0;
		long lastPvpCountDateKey = 0;
		int useCash = 0;
		
        // Each entry of each array is parsed in turn and overwrites the previous values, so the
        // last entry wins; an empty response leaves resultCode at 0 and takes the error branch.
        for(int i = 0; i < N.Count; i++)
        {	
			for(int n = 0; n < N[i].Count; n++)
			{
				string temp;
		 		temp = N[i][n]["iResultCode"];
				resultCode = int.Parse(temp);
				
				temp = N[i][n]["iPvpCount"];
				pvpCount = int.Parse(temp);
				
				temp = N[i][n]["iPvpMaxCount"];
				pvpMaxCount = int.Parse(temp);
				
				
				temp = N[i][n]["lPvpCountDateKey"];
				lastPvpCountDateKey = long.Parse(temp);
				
				temp = N[i][n]["iUseCash"];
				useCash = int.Parse(temp);
			}	
        }
		
				
		if(resultCode == 1)
		{		
			CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

			//퀘스트 관련 처리 ruby 지불
			if( userInfo.iUseCash < useCash )
			{
				// A rise in the server's used-cash total over the cached one counts as a ruby
				// payment for quests, so this comparison must run before iUseCash is overwritten
				// below.
				userInfo.SetQuestEventResult("ruby", 1);
			}

			userInfo.pChaosInfo.iPvpCount = pvpCount;
			userInfo.pChaosInfo.lPvpCountDateKey = lastPvpCountDateKey;
			userInfo.iUseCash = useCash;
			CSingletonMono<CWebManager>.newInstance.RefreshResetDayTime();
			
			
			CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
			
			CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			pSoundControl.Play("fx_Get_item");
			
			int iPrice = userInfo.iPriceTicket;
			string strAnchor = "_pvpCharge";

			m_CUI.EditUILabelText(m_CUI.SbString("energy_count" , strAnchor),m_CUI.SbString(userInfo.pChaosInfo.iPvpCount , "/", userInfo.pChaosInfo.iPvpMaxCount) );
			
			m_CUI.EditUILabelText(m_CUI.SbString("label_charge_count_pvp" , strAnchor),m_CUI.InsertComma(iPrice.ToString()));
			m_CUI.ActiveUI(m_CUI.SbString("popup_txt_charge_pvp" , strAnchor), userInfo.pChaosInfo.iPvpCount == 0);
			
		    m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_charge_pvp" , strAnchor), iPrice <= userInfo.GetCash() );
			
			m_CUI.EditUILabelText(m_CUI.SbString("txt_marble_image552" , strAnchor),m_CUI.InsertComma(userInfo.GetCash().ToString()));

			CSingleton<CClient>.Instance.TrackEvent("Charge", "PVPTicket", iPrice.ToString(), "", 1);
			
			// An open chaos match child, if there is one, is told to refresh its ticket display.
			CChildUI chaosmatchUI = m_CUI.GetChildUI(EChildID.chaosmatch);
			if(chaosmatchUI != null){
				((CChildChaosMatchUI)chaosmatchUI).ResetDisplayTicket();
			}
			
			
		}
		else
		{
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			// Any result code other than 1 ends here with a localized message and an OK button
			// wired to RemovePopupUI.
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.GetText(10006028), null, "RemovePopupUI", m_CUI );
		}
	}
}
