/*
 * Runs a server-selection popup. Awake picks a recommended server and an initial selection from
 * SelectServerManager's list. Start creates or reuses the popup and wires its buttons, and
 * InitScroll, run as a coroutine on m_CUI, lays out one element per server in two-column rows.
 * Clicking an element changes m_iServerIndex and redraws the checkmarks; confirming hands the
 * index to SelectServerManager.SelectServerOK, saves the account and closes the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ChatServer;

public class CChildSelectServerUI : CChildUI {
	/// <summary>
	/// Suffix added to the UI names this class looks up and creates, so lookups find this popup's
	/// copies of the prefab objects.
	/// </summary>
	const string strIndex = "_server";

	int m_iServerIndex = 0;
	/// <summary>
	/// Server that gets the recommend label in InitScroll.
	/// </summary>
	int m_iRecommandIndex = 0;

	void OnDestroy () {
	}

	/// <summary>
	/// With no stored server (iServerIndex 0), the same country search as SearchRecommandServer
	/// picks the first selection. Otherwise the stored server stays selected, which leaves the
	/// confirm button disabled in RefreshSelectServer until the player picks another server.
	/// </summary>
	void Awake () {
		SearchRecommandServer();

		SelectServerManager pSelectServerManager = SelectServerManager.newInstance;

		if( pSelectServerManager.iServerIndex == 0 )
		{
			bool bFound = false;

			List<stServerInfo> lstServerInfo = pSelectServerManager.GetServerList();
			// Sorting by btDefault ascending means the country match with the lowest btDefault
			// wins.
			lstServerInfo.Sort( SortByDefault );

			for( int i = 0; i < lstServerInfo.Count; i++ )
			{
				if( string.IsNullOrEmpty( lstServerInfo[i].strCountry ) )
					continue;

				if( lstServerInfo[i].strCountry.Contains( CGlobalUI.Instance.m_strCountry ) )
				{
					m_iServerIndex = lstServerInfo[i].iIndex;
					bFound = true;
					break;
				}
			}

			if( !bFound )
			{
				// No country match falls back to the lowest-btDefault entry, so the list must hold
				// at least one server.
				m_iServerIndex = lstServerInfo[0].iIndex;
			}
		}
		else
		{
			m_iServerIndex = pSelectServerManager.iServerIndex;
		}
	}

	/// <summary>
	/// Finds the first server, in ascending btDefault order, whose strCountry contains CGlobalUI's
	/// m_strCountry, skipping entries with no country. Without a match it takes the first sorted
	/// entry.
	/// </summary>
	void SearchRecommandServer()
	{
		SelectServerManager pSelectServerManager = SelectServerManager.newInstance;

		bool bFound = false;

		List<stServerInfo> lstServerInfo = pSelectServerManager.GetServerList();
		lstServerInfo.Sort( SortByDefault );

		for( int i = 0; i < lstServerInfo.Count; i++ )
		{
			if( string.IsNullOrEmpty( lstServerInfo[i].strCountry ) )
				continue;

			if( lstServerInfo[i].strCountry.Contains( CGlobalUI.Instance.m_strCountry ) )
			{
				m_iRecommandIndex = lstServerInfo[i].iIndex;
				bFound = true;
				break;
			}
		}

		if( !bFound )
		{
			m_iRecommandIndex = lstServerInfo[0].iIndex;
		}
	}

	// Use this for initialization
	void Start () {
		// An existing popup with this suffix is reused and only re-tagged, so reopening does not
		// instantiate a second copy.
		if( m_CUI.GetUI( "popup_set_server(Clone)" + strIndex ) == null)
		{		
			GameObject obj = ( GameObject )Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_server"));
			m_CUI.AddDynamicUI(obj.transform, "Anchor", strIndex);
			
			m_CUI.AddPopupUI(obj.name, EChildID.selectServer);
		}
		else
		{
			m_CUI.SetPopupChildID("popup_set_server(Clone)" + strIndex, EChildID.selectServer);
		}
		
		// The close button is shown only when no CPatchUI instance exists.
		m_CUI.ActiveUI( m_CUI.SbString("Btt_close", strIndex), ( CPatchUI.Instance == null ), false );
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction( m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString("Btt_set_server", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction( m_CUI.SbString("Btt_set_server", strIndex), "EH_btn_select_server_ok", UIButtonMessage.Trigger.OnClick);
		
		m_CUI.StartCoroutine(InitScroll( 0.0f ));
	}
	
	void Update () {
	}

	/// <summary>
	/// The byte fields are promoted to int before subtracting, so results stay within -255..255 and
	/// cannot overflow.
	/// </summary>
	public static int SortByOrder( stServerInfo a, stServerInfo b ) { return a.btOrder - b.btOrder; }

	public static int SortByDefault( stServerInfo a, stServerInfo b ) { return a.btDefault - b.btDefault; }
	
	IEnumerator InitScroll( float fDelay )
	{
        yield return new WaitForSeconds(fDelay);

        if (m_CUI.GetUI(m_CUI.SbString("set_server_grid", strIndex)) == null)
			yield break;

		SelectServerManager pSelectServerManager = SelectServerManager.newInstance;
		List<stServerInfo> lstServerInfo	 = pSelectServerManager.GetServerList();
		
		GameObject go =  (GameObject) ResourceSwitcher.Load("GlobalPrefabs/element_select_server");		
		GameObject newColume = null;
		
		lstServerInfo.Sort( SortByOrder );
		
		// Height grows 50 units per extra pair of servers, using integer division. With 5 servers,
		// (5-1)/2 = 2, so the background becomes 230+100 = 330, the confirm panel moves to -170
		// and the popup panel moves up 50.
		m_CUI.SetUIWidgetSize(m_CUI.SbString( "Background_size", strIndex), new Vector2(m_CUI.GetUIWidgetSize(m_CUI.SbString( "Background_size", strIndex)).x, 230.0f + ((lstServerInfo.Count - 1) / 2 * 50.0f)));
		m_CUI.SetLocalPosition(m_CUI.SbString("panel_btt_set_server", strIndex), new Vector3(m_CUI.GetLocalPosition(m_CUI.SbString("panel_btt_set_server", strIndex)).x, -70.0f - ((lstServerInfo.Count - 1) / 2 * 50.0f )));
		m_CUI.SetLocalPosition(m_CUI.SbString("popup_set_server_panel", strIndex), new Vector3(m_CUI.GetLocalPosition(m_CUI.SbString("popup_set_server_panel", strIndex)).x, ((lstServerInfo.Count - 1) / 2 * 25.0f)));
		
		int iChildCount = m_CUI.GetUIGridChildCount( m_CUI.SbString( "set_server_grid", strIndex ) );
		
		for( int i = ( lstServerInfo.Count / 2 ) ; i < iChildCount ; i++ )
		{
			m_CUI.RemoveDynamicUI( m_CUI.SbString( "element_select_server_slot(Clone)", i ), true );
		}

		int iTotalCount  = 0;
		int iRecordCount = 0;
		int iColumCount  = 0;

		// Each even iTotalCount starts a new 1-based row and resets the column, and each server
		// goes to column iColumCount-1 (0 or 1) of that row. For example, 5 servers fill rows 1
		// and 2 with two each and row 3 with one.
		for( int i = 0; i < lstServerInfo.Count; i++ )
		{
			if( iTotalCount % 2 == 0 )
			{
				iRecordCount++;
				iColumCount = 0;

				if( m_CUI.GetUI(m_CUI.SbString("element_select_server_slot(Clone)", iRecordCount, strIndex)) == null )
				{
					GameObject obj = ( GameObject )Instantiate(ResourceSwitcher.Load("GlobalPrefabs/element_select_server_slot"));
					
					m_CUI.AddDynamicUI(obj.transform, m_CUI.SbString("set_server_grid", strIndex), m_CUI.SbString( iRecordCount, strIndex ));
				}
			}
			
			iTotalCount++;			
			iColumCount++;
			
			stServerInfo sServerInfo = lstServerInfo[i];
			
			int iIndex = sServerInfo.iIndex;
			
			// Elements are named by server iIndex, not list position, so existing elements are
			// reused and only rewired and relabelled.
			if(m_CUI.GetUI(m_CUI.SbString("element_select_server(Clone)", iIndex, strIndex)) == null )
			{
				newColume = (GameObject)MonoBehaviour.Instantiate(go);
				
				m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("server_slot", iColumCount - 1, iRecordCount, strIndex), m_CUI.SbString(iIndex, strIndex));
			}
			
			m_CUI.EditButtonLinkScript(m_CUI.SbString( "element_select_server(Clone)", iIndex, strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString( "element_select_server(Clone)", iIndex, strIndex), "EH_btn_select_server", UIButtonMessage.Trigger.OnClick);
			// Stores the server index on the button, and EH_btn_select_server reads it back
			// through the clicked object's name.
			m_CUI.SetUIData( m_CUI.SbString( "element_select_server(Clone)", iIndex, strIndex), iIndex, UIButtonMessage.Trigger.OnClick);
		
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_select_server", iIndex, strIndex ), sServerInfo.iNameCode );
			m_CUI.ActiveUI( m_CUI.SbString( "txt_select_server_recommend", iIndex, strIndex ), sServerInfo.iIndex == m_iRecommandIndex, false );
		}
		
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("set_server_Panel", strIndex), 0f));
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("set_server_grid", strIndex), true);

		RefreshSelectServer();
	}
	
	void EH_btn_select_server( object data )
	{
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
			return;

		int iIndex = ( int )m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );
		
		// Clicking the already-selected server does nothing.
		if( m_iServerIndex == iIndex )
			return;
		
		m_iServerIndex = iIndex;
		
		RefreshSelectServer();
	}
	
	/// <summary>
	/// Shows only the selected server's checkmark. The confirm button is enabled only for a
	/// positive index that differs from the manager's current server.
	/// </summary>
	void RefreshSelectServer()
	{
		SelectServerManager pSelectServerManager = SelectServerManager.newInstance;
		
		List<stServerInfo> lstServerInfo = pSelectServerManager.GetServerList();
		lstServerInfo.Sort( SortByOrder );
		
		for( int i = 0; i < lstServerInfo.Count; i++ )
		{
			stServerInfo sServerInfo = lstServerInfo[i];
			
			int iIndex = sServerInfo.iIndex;
			
			m_CUI.ActiveUI( m_CUI.SbString( "checkmark_select_server", iIndex, strIndex), m_iServerIndex == sServerInfo.iIndex, false );
		}

        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_set_server", strIndex), m_iServerIndex > 0 && !(m_iServerIndex == pSelectServerManager.iServerIndex));		
	}
	
	/// <summary>
	/// Commits and saves the choice before touching other UI. When the option child UI is open, it
	/// refreshes that UI's server label, runs the server-change process, shows a popup whose OK
	/// calls EH_btn_GoTitle, and logs out of chat. The popup is closed in every case.
	/// </summary>
	void EH_btn_select_server_ok( object data )
	{
		SelectServerManager pSelectServerManager = SelectServerManager.newInstance;
		pSelectServerManager.SelectServerOK(m_iServerIndex);

		CFileControl.Instance.SaveAccount();

		if (CPatchUI.Instance != null)
		{
			CPatchUI.Instance.SetSelectServer(true);
		}

		CChildUI pChildUI = m_CUI.GetChildUI(EChildID.option);
		
		if( pChildUI != null )
		{
			( ( CChildOptionUI )pChildUI ).ResetServerLabel();
			CFileControl.Instance.ChangeServerProcess();
			stServerInfo sServerInfo = pSelectServerManager.GetServerInfo(m_iServerIndex);
			CLanguageControl pText = (CLanguageControl)CClient.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			// The [value] token in text 32000003 is replaced with the chosen server's localized
			// name.
			CGlobalUI.Instance.NGUIPopupSetOk(pText.GetText(32000003).Replace("[value]", pText.GetText(sServerInfo.iNameCode)), null, "EH_btn_GoTitle", pText.pUI);
			
			CChatClient pChatClient = (CChatClient)CNetClient.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
			pChatClient.SendC_CS_LOGOUT();
		}

		m_CUI.RemovePopupUI("popup_set_server(Clone)" + strIndex, true);
	}
}
