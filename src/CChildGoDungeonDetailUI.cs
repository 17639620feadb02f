/*
 * Shows the maps of one dungeon zone in a popup list and starts play or sweep on a chosen map.
 * Start builds or reuses the popup, wires the close button and the auto checkbox, then runs
 * InitScroll, which lists only maps whose zone equals m_usZoneNo, so SetUsZoneNo must come before
 * Start or ResetDisplay. A play click checks energy, stores the map index in m_iIndex and asks the
 * web manager to retime the server. ResponseGoDungeon later reads that index to set up the game
 * mode and load the scene. A sweep click first looks for a playable map in the same zone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CChildGoDungeonDetailUI : CChildUI
{
	/// <summary>
	/// Unscaled time after which the next once-per-second tick may run.
	/// </summary>
	float m_fUpdatePlayTime;
	/// <summary>
	/// Map index chosen by EH_btn_GoDungeonDetail; ResponseGoDungeon reads it later, so that
	/// handler must have stored it first.
	/// </summary>
	int m_iIndex;
	/// <summary>
	/// Zone whose maps InitScroll lists.
	/// </summary>
	ushort m_usZoneNo;

	public CChildGoDungeonDetailUI() 
	{
	}

	void OnDestroy() 
	{
	}

	void Awake() 
	{
	}

	public void Start()
	{
		string strIndex = "_dungeon_detail";
		// The prefab is instantiated only once; on later calls, such as ResetDisplay or the week
		// list reopening this view, the existing clone is just registered again as this child's
		// popup.
		if( m_CUI.GetUI( "demong_dungeon_detail_set(Clone)" + strIndex ) == null )
		{
			GameObject goDungeonSet = (GameObject)GameObject.Instantiate( ResourceSwitcher.Load( "Prefabs/demong_ui/demong_dungeon_detail_set" ) );
			m_CUI.AddDynamicUI( goDungeonSet.transform, "Anchor", strIndex );
			m_CUI.AddPopupUI( goDungeonSet.name, CChildUI.EChildID.goDungeonDetail );
		}
		else
		{
			m_CUI.SetPopupChildID( "demong_dungeon_detail_set(Clone)" + strIndex, CChildUI.EChildID.goDungeonDetail );
		}

		// The close button targets the main UI's RemovePopupUI, while the checkbox below targets
		// this component.
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_detail_close", strIndex ), m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_detail_close", strIndex ), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "checkbox_auto", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "checkbox_auto", strIndex ), "EH_btn_CheckAuto", UIButtonMessage.Trigger.OnClick );

		COptionControl pOption = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL ) as COptionControl;
		// The checkbox starts from the saved option, the same flag ResponseGoDungeon copies into
		// auto-fire.
		m_CUI.SetUICheckbox( m_CUI.SbString( "checkbox_auto", strIndex ), pOption.bAutoDungeon, false );

		StartCoroutine( InitScroll( 0f ) );
		UpdatePlayTime( true );
	}

	void EH_btn_CheckAuto(object data)
	{
		string strIndex = "_dungeon_detail";

		COptionControl pOption = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL ) as COptionControl;
		// Reads the checkbox state after the click, stores it in the option control and then saves
		// the account data.
		pOption.bAutoDungeon = m_CUI.GetUICheckbox( m_CUI.SbString( "checkbox_auto", strIndex ) );

		CSingleton<CFileControl>.Instance.SaveAccount();
	}

	public override bool Escape()
	{
		return false;
	}

	void Update()
	{
		UpdatePlayTime( false );
	}

	void UpdatePlayTime( bool bForce = false )
	{
		// A forced call restarts the one-second window at once; otherwise the deadline moves only
		// after it has passed.
		if( m_fUpdatePlayTime < Time.unscaledTime || bForce )
		{
			m_fUpdatePlayTime = Time.unscaledTime + 1f;
		}
	}

	IEnumerator InitScroll( float fDelay = 0f )
	{
		yield return new WaitForSeconds( fDelay );

		string strIndex = "_dungeon_detail";

		string strUIGrid = m_CUI.SbString( "select_dungeon_detail_grid", strIndex );
		if( m_CUI.GetUI( strUIGrid ) == null )
			yield break;
		CMapControl pMapControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT ) as CMapControl;

		System.DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

		// The result is copied into a new list, so the removals below leave the map control's own
		// collection untouched.
		List<stMapInfo> lstMapInfo = new List<stMapInfo>( pMapControl.GetSortCategoryTypeMapInfo( stMapInfo.e_Category.dungeon, stMapInfo.e_Type.day_of_week ) );
		for( int i = 0; i < lstMapInfo.Count; ++i )
		{
			stMapInfo stInfo = lstMapInfo[i];

			if( stInfo.usZoneNo != m_usZoneNo )
			{
				// Stepping i back after RemoveAt keeps the element that slid into slot i from
				// being skipped; e.g. zones 3,4,4,3 with m_usZoneNo 3 leave 3,3.
				lstMapInfo.RemoveAt( i );
				--i;
			}
		}

		// The cell count is read before clearing; only the first that many items get a UI object,
		// and only when no object with that index exists yet.
		int iCellCount = m_CUI.GetUIReuseGridCellCount( strUIGrid );

		m_CUI.UIReuseGridClearItem( strUIGrid, false );
		for( int i = 0; i < lstMapInfo.Count; ++i )
		{
			stMapInfo stInfo = lstMapInfo[i];
			// Each item carries its list position, its map data and the single server time read
			// above, so all cells use the same moment.
			m_CUI.UIReuseGridAddItem( strUIGrid, new CReuseCellData( i, stInfo, dtServerTime ), false );

			if( i < iCellCount )
			{
				if( m_CUI.GetUI( m_CUI.SbString("dungeon_detail_element(Clone)", i) ) == null )
				{
					UIReuseScrollViewCell reuseScrollViewCell = m_CUI.UIReuseGridGetScrollViewCell( strUIGrid, i );

					m_CUI.AddDynamicUI(reuseScrollViewCell, strUIGrid, i.ToString());
					reuseScrollViewCell.SetIndex(i.ToString());
				}
			}
		}

		// Once every item is added, all cells are refreshed from their data in one pass.
		m_CUI.UIReuseGridUpdateAllCellData( strUIGrid );
	}


	void EH_btn_GoDungeonDetail(object data)
	{
		if( m_CUI.GetUIData( (data as GameObject).name, UIButtonMessage.Trigger.OnClick ) == null )
			return;

		// A repeat click on the same button within 0.1 s of the last accepted one is dropped; e.g.
		// accepted at 5.00 s, a click at 5.08 s is ignored.
		if( Time.unscaledTime <= m_CUI.GetUserPressedTime( (data as GameObject).name ) + 0.1f )
		{
			return;
		}
		m_CUI.SetUserPressedTime( (data as GameObject).name );

		m_iIndex = (int)m_CUI.GetUIData( (data as GameObject).name, UIButtonMessage.Trigger.OnClick  );
		CMapControl pMapControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT ) as CMapControl;
		stMapInfo stInfo = pMapControl.GetMapInfo( m_iIndex );

		// An index of 0 in the returned info is treated as no map.
		if( stInfo.iIndex == 0 )
			return;

		// When the map's cost exceeds current life, the charge screen opens instead; e.g. a cost
		// of 3 with 2 life.
		if( stInfo.btWinEnergy > CSingleton<CClient>.Instance.pUser.pUserInfo.iLife )
		{
			m_CUI.EH_btn_GoChargeTicketUI();
			return;
		}

		if( stInfo.eType == stMapInfo.e_Type.tournament )
			return;

		// Only the server retime is requested here; entering the map happens in ResponseGoDungeon,
		// which reuses m_iIndex.
		CSingletonMono<CWebManager>.newInstance.ReTimeServerForDungeon();
	}

	public void ResponseGoDungeon()
	{
		CMapControl pMapControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT ) as CMapControl;
		stMapInfo stInfo = pMapControl.GetMapInfo( m_iIndex );

		if(stInfo.iIndex == 0)
			return;

		// Records the start time and the selected map in the user info, global UI and game mode,
		// and clears the hunted-monster table before the scene load.
		CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
		CSingleton<CClient>.Instance.pUser.pUserInfo.SetLastSelectMap( stInfo );
		CSingleton<CGlobalUI>.Instance.iSelectMap = CSingleton<CClient>.Instance.pGameMode.iSelectMap = m_iIndex;
		CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();

		CSingleton<CGlobalUI>.Instance.SetMainUI( m_CUI );

		COptionControl pOption = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL ) as COptionControl;
		CSingleton<CClient>.Instance.pGameMode.bAutoFire = pOption.bAutoDungeon;

		m_CUI.requestNetworkStateLoadScene();
	}

	void EH_btn_GoSweep(object data)
	{
		if( m_CUI.GetUIData( (data as GameObject).name, UIButtonMessage.Trigger.OnClick ) == null )
			return;

		if( Time.unscaledTime <= m_CUI.GetUserPressedTime( (data as GameObject).name ) + 0.1f )
		{
			return;
		}
		m_CUI.SetUserPressedTime( (data as GameObject).name );

		int iIndex = (int)m_CUI.GetUIData( (data as GameObject).name, UIButtonMessage.Trigger.OnClick  );
		CMapControl pMapControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT ) as CMapControl;
		stMapInfo stInfo = pMapControl.GetMapInfo( iIndex );

		if( stInfo.iIndex == 0 )
			return;


		// Walks forward from the clicked map through consecutive indices while type and zone stay
		// the same, stopping at the first map CheckSoloPlay accepts; e.g. from index 20 it checks
		// 20, 21, 22 in turn until one passes or one has another zone or type.
		bool bOpenDungeon = false;
		int iCount = 0;
		while( bOpenDungeon == false )
		{
			stMapInfo stCheck = pMapControl.GetMapInfo( stInfo.iIndex + iCount );
			if( stCheck.eType != stInfo.eType )
				break;
			if( stCheck.usZoneNo != stInfo.usZoneNo )
				break;

			bool bCheck = pMapControl.CheckSoloPlay( stCheck.iIndex );
			if( bCheck == true )
				bOpenDungeon = bCheck;

			iCount++;
		}

		// If no map in that run is playable, a centered system message shows for 2 seconds and the
		// sweep is cancelled.
		if( bOpenDungeon == false )
		{
			CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
			CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL ) as CLanguageControl;
			pSystemMessageControl.Add( E_SYS_MESSAGE.centerItem, 2f, pLanguageControl.GetText( 32100627 ) );
			return;
		}

		// Energy is checked only after the open check, against the clicked map's cost.
		if( stInfo.btWinEnergy > CSingleton<CClient>.Instance.pUser.pUserInfo.iLife )
		{
			m_CUI.EH_btn_GoChargeTicketUI();
			return;
		}

		// The main UI performs the sweep with the clicked index, not with the index found by the
		// scan.
		m_CUI.EH_btn_GoSweep( iIndex, false );
	}

	public void SetUsZoneNo( ushort usZoneNo )
	{
		m_usZoneNo = usZoneNo;
	}

	public ushort GetUsZoneNo()
	{
		return m_usZoneNo;
	}

	/// <summary>
	/// Rebuilds the whole display, re-reading the checkbox option and refilling the list for the
	/// current zone.
	/// </summary>
	public void ResetDisplay()
	{
		Start();
	}
}
