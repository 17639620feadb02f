/*
 * Shows a popup that lets the player spend a held item to refill the PVP play count. Start builds
 * or reuses the popup, fills the count labels, and enables the charge button only when the held
 * count covers the cost of 100. The button calls EH_btn_ChargePVP, which posts a request.
 * ResponsePvpCharge then applies the server result, redraws the same labels and asks the match and
 * ready screens, if they are open, to refresh their ticket display.
 */
using UnityEngine;
using SimpleJSON;

public class CChildPVPTicketUI : CChildUI
{
	/// <summary>
	/// Item index whose held count pays for a charge; it is read through GetItemCount in Start,
	/// EH_btn_ChargePVP and ResponsePvpCharge.
	/// </summary>
	private int m_iTicket = 899993;

	void OnDestroy()
	{

	}

	void Awake()
	{

	}
	
	new void Start ()
	{
		string strSuffix = "_pvpCharge";//UI별로 반드시 추가해줘야 하는 접미사

		// The popup is instantiated only once; on later openings the existing clone, found by its
		// name plus the suffix, is only reassigned to this child ID.
		if( m_CUI.GetUI( "demong_pvp_set_reload(Clone)"+strSuffix ) == null )
		{
			GameObject goNew = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_pvp_set_reload"));
			m_CUI.AddDynamicUI( goNew.transform, "Anchor", strSuffix );
			m_CUI.AddPopupUI( goNew.name, CChildUI.EChildID.pvpTicket );
		}
		else
		{
			m_CUI.SetPopupChildID( "demong_pvp_set_reload(Clone)"+strSuffix, CChildUI.EChildID.pvpTicket );
		}
		
		CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		int iCharge = 100;
		int iMarbleCount = cUserInfo.GetItemCount( m_iTicket );
		
		m_CUI.EditUILabelText( m_CUI.SbString( "energy_count", strSuffix ), m_CUI.SbString( cUserInfo.pPVPInfo.iPvpCount, "/", cUserInfo.pPVPInfo.iPvpMaxCount ) );
		m_CUI.EditUILabelText( m_CUI.SbString( "label_charge_count_pvp", strSuffix ), m_CUI.InsertComma( iCharge.ToString() ) );
		m_CUI.EditUILabelText( m_CUI.SbString( "txt_marble_image552", strSuffix ), m_CUI.InsertComma( iMarbleCount.ToString() ) );
		
		// The hint label is visible only while the PVP count is exactly zero.
		m_CUI.ActiveUI( m_CUI.SbString( "popup_txt_charge_pvp", strSuffix ), cUserInfo.pPVPInfo.iPvpCount == 0 );
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_charge_pvp", strSuffix ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_charge_pvp", strSuffix ), "EH_btn_ChargePVP", UIButtonMessage.Trigger.OnClick );
		// With the cost fixed at 100, holding 99 leaves the button disabled, while holding 100 or
		// more enables it.
		m_CUI.SetUIButtonEnabled( m_CUI.SbString( "Btt_charge_pvp", strSuffix ), iCharge <= iMarbleCount );
		
		// Closing is routed to the parent UI's RemovePopupUI rather than to a handler in this
		// class.
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_close_charge_pvp", strSuffix ), m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_close_charge_pvp", strSuffix ), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );		
	}
	
	/// <summary>
	/// Always returns false, so this child never takes the escape key for itself.
	/// </summary>
	public override bool					Escape()				{ return false; }
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void EH_btn_ChargePVP( object data )
	{
		CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		int iCharge = 100;
		int iMarbleCount = cUserInfo.GetItemCount( m_iTicket );
		// The count is checked again at click time, so a click while holding fewer than 100 sends
		// nothing.
		if( iMarbleCount < iCharge )	return;
		
		WWWForm form = new WWWForm();
		form.AddField( "cmd", "pvpcharge" );
		form.AddField( "userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString() );
		CSingletonMono<CWebManager>.newInstance.StartCoroutine( CSingletonMono<CWebManager>.newInstance.Send( CDefine.ACCOUNT_URL, form.data, ResponsePvpCharge, false, 31003, 0 ) );
		// An empty blocking popup stays up until the reply arrives; ResponsePvpCharge removes it
		// before doing anything else.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}
	
	void ResponsePvpCharge( string data )
	{
		m_CUI.EH_btn_popup_empty();
		JSONNode node = JSON.Parse(data);
		
		int iResultCode = 0;
		int iPvpCount = 0;
		long lPvpCountDateKey = 0;
		int iItemIndex = 0;
		int iItemCount = 0;
		
		// Every entry of every inner array is read into the same locals, so when the reply holds
		// several entries only the last one's values remain; an empty reply leaves iResultCode at
		// 0 and takes the failure branch.
		for( int j=0; j<node.Count; j++ )
		{
			for( int k=0; k<node[j].Count; k++ )
			{
				iResultCode = int.Parse( node[j][k]["iResultCode"] );
				iPvpCount = int.Parse( node[j][k]["iPvpCount"] );
				lPvpCountDateKey = long.Parse( node[j][k]["lPvpCountDateKey"] );
				iItemIndex = int.Parse( node[j][k]["iItemIndex"] );
				iItemCount = int.Parse( node[j][k]["iItemCount"] );
			}
		}
		
		// Only a result code of 1 counts as success; any other value shows an error popup and
		// leaves local state unchanged.
		if( iResultCode == 1 )
		{
			CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

			cUserInfo.pPVPInfo.iPvpCount = iPvpCount;
			cUserInfo.pPVPInfo.lPvpCountDateKey = lPvpCountDateKey;
			
			CSingletonMono<CWebManager>.newInstance.RefreshResetDayTime();
			
			// The item count sent by the server overwrites the local one, so the held count read
			// further down already reflects the spent cost.
			cUserInfo.SetItemCount( iItemIndex, iItemCount );
			CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);    // 창 포커싱을 위한
			
			CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SOUND_CONTROL );
			cSoundControl.Play( "fx_Get_item" );
			
			int iCharge = 100;
			string strSuffix = "_pvpCharge";
			m_CUI.EditUILabelText( m_CUI.SbString( "energy_count", strSuffix ), m_CUI.SbString( cUserInfo.pPVPInfo.iPvpCount, "/", cUserInfo.pPVPInfo.iPvpMaxCount ) );
			m_CUI.EditUILabelText( m_CUI.SbString( "label_charge_count_pvp", strSuffix ), m_CUI.InsertComma( iCharge.ToString() ) );			
			
			m_CUI.ActiveUI( m_CUI.SbString( "popup_txt_charge_pvp", strSuffix ), cUserInfo.pPVPInfo.iPvpCount == 0 );
			
			int iMarbleCount = cUserInfo.GetItemCount( m_iTicket );
			m_CUI.SetUIButtonEnabled( m_CUI.SbString( "Btt_charge_pvp", strSuffix ), iCharge <= iMarbleCount );			
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_marble_image552", strSuffix ), m_CUI.InsertComma( iMarbleCount.ToString() ) );
			
			CSingleton<CClient>.Instance.TrackEvent( "Charge", "PVPTicket", iCharge.ToString(), string.Empty, 1 );
			
			// Other PVP screens that are open are told to redraw their ticket display; a null
			// lookup means that screen is not open and is skipped.
			CChildUI pChildUI = m_CUI.GetChildUI( EChildID.pvpmatch );
			if( pChildUI != null )	((CChildPvpMatchUI)pChildUI).ResetDisplayTicket();
			
			pChildUI = m_CUI.GetChildUI( EChildID.pvpReady );
			if( pChildUI != null )	((CChildPvpReadyUI)pChildUI).ResetDisplayTicket();
		}
		else
		{
			CLanguageControl cLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLangControl.GetText( 10006028 ),null,"RemovePopupUI",m_CUI);	
		}	
	}
}
