/*
 * Shows the weekly dungeon list as a popup, one entry per zone, with a life counter that refills
 * over time. Start builds or reuses the popup, wires the close and charge buttons, and fills the
 * reuse grid through InitScroll. Update calls UpdatePlayTime, which once per second grants life
 * for each elapsed half hour, stores the new recovery start in the user info and shows the
 * countdown and life total. Clicking an entry passes its zone number to the detail child, creating
 * that child if needed, and then rebuilds this list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CChildGoDungeonUI : CChildUI
{
	/// <summary>
	/// Unscaled time after which the next once-per-second refresh may run.
	/// </summary>
	float m_fUpdatePlayTime;

	public CChildGoDungeonUI() 
	{
	}

	private void OnDestroy() 
	{
	}

	private void Awake() 
	{
	}

	private void Start()
	{
		string strIndex = "_dungeon";
		if( m_CUI.GetUI( "demong_dungeon_week_set(Clone)" + strIndex ) == null )
		{
			GameObject goDungeonSet = (GameObject)GameObject.Instantiate( ResourceSwitcher.Load( "Prefabs/demong_ui/demong_dungeon_week_set" ) );
			m_CUI.AddDynamicUI( goDungeonSet.transform, "Anchor", strIndex );
			m_CUI.AddPopupUI( goDungeonSet.name, CChildUI.EChildID.goDungeon );
		}
		else
		{
			m_CUI.SetPopupChildID( "demong_dungeon_week_set(Clone)" + strIndex, CChildUI.EChildID.goDungeon );
		}

		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_close", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		// Closing uses this class's ThisRemovePopupUI, so the detail popup closes along with the
		// week popup; the upgrade button goes to the main UI's charge screen.
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_close", strIndex ), "ThisRemovePopupUI", UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_dungeon_point_upgrade", strIndex ), m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_dungeon_point_upgrade", strIndex ), "EH_btn_GoChargeTicketUI", UIButtonMessage.Trigger.OnClick );

		StartCoroutine( InitScroll( 0f ) );
		UpdatePlayTime( true );
	}

	public void ResetDisplay()
	{
		// Forces an immediate refresh of the life display without rebuilding the list.
		UpdatePlayTime( true );
	}

	void ThisRemovePopupUI()
	{
		m_CUI.RemovePopupUI( "demong_dungeon_detail_set(Clone)", true );
		m_CUI.RemovePopupUI( "demong_dungeon_week_set(Clone)", true );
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
		if( m_fUpdatePlayTime < Time.unscaledTime || bForce )
		{
			m_fUpdatePlayTime = Time.unscaledTime + 1f;

			string strIndex = "_dungeon";
			// Life is recalculated only while the countdown label is active.
			if( m_CUI.GetActiveUI( m_CUI.SbString( "ui_dungeon_point_time", strIndex ) ) == true )
			{
				CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
				// Maximum life is 10 plus the count of item 410003; e.g. holding 2 of that item
				// gives 12.
				int iMAXPoint = 10 + pUserInfo.GetItemCount( 410003 );
				if( pUserInfo.iLife < iMAXPoint )
				{
					System.DateTime currentDate = CSingletonMono<CWebManager>.newInstance.GetRealTime();
					// A stored key below this threshold is replaced with the current time before
					// it is used as the recovery start.
					if( pUserInfo.lLifeDateKey < 20160415123022 )
					{
						pUserInfo.lLifeDateKey = long.Parse( currentDate.ToString( "yyyyMMddHHmmss" ) );
					}
					System.DateTime usedDate = currentDate;
					try
					{
						// The key is a yyyyMMddHHmmss number; if parsing fails, usedDate stays at
						// the current time and the elapsed time is zero.
						usedDate = System.DateTime.ParseExact( pUserInfo.lLifeDateKey.ToString(), "yyyyMMddHHmmss", null );
					}
					catch
					{
					}
						
					System.TimeSpan spend = currentDate - usedDate;

					// The first test holds only for negative elapsed time, as does the second, so
					// a recovery start in the future is reset to now; spend is not recomputed, so
					// its negative value grants no life this tick.
					if( 1800 - (int)spend.TotalSeconds > 1800 || spend.TotalSeconds < 0 )
					{
						pUserInfo.lLifeDateKey = long.Parse( currentDate.ToString( "yyyyMMddHHmmss" ) );
					}

					// Each full 1800 s adds one life, and the start moves to now minus the
					// leftover, so partial progress carries over; e.g. 4000 s elapsed gives 2
					// life, and the start is set 400 s before now.
					double fRecoveryPoint = spend.TotalSeconds / 1800;
					double spare = spend.TotalSeconds % 1800;
					if( (int)fRecoveryPoint > 0 )
					{
						// SET LIFE DATE
						pUserInfo.lLifeDateKey = long.Parse( currentDate.AddSeconds( -spare ).ToString( "yyyyMMddHHmmss" ) );
						pUserInfo.AddLife( (int)fRecoveryPoint );

						// Recovery can overshoot, so life is capped back to the maximum.
						if( iMAXPoint < pUserInfo.iLife )
							pUserInfo.SetLife( iMAXPoint );
					}

					// Shows the time left in the current 1800 s period, using the spend measured
					// above; e.g. 700 s elapsed leaves 1100 s, about 18.3 minutes and 20 seconds,
					// which FloorPoint formats with zero decimals.
					string strMin = CDefine.FloorPoint( (float)((1800 - spend.TotalSeconds) / 60), 0 ).ToString();
					string strSec = CDefine.FloorPoint( (float)((1800 - spend.TotalSeconds) % 60), 0 ).ToString();
					// One-digit seconds get a leading zero, so "5" becomes "05".
					if( strSec.Length == 1 )
						strSec = "0" + strSec;

					m_CUI.EditUILabelText( m_CUI.SbString( "ui_dungeon_point_time", strIndex ), m_CUI.SbString( strMin, ":", strSec ) );
				}
				else
				{
					m_CUI.EditUILabelText( m_CUI.SbString( "ui_dungeon_point_time", strIndex ), "(FULL)" );
				}

				m_CUI.EditUILabelText( m_CUI.SbString( "ui_dungeon_point_num", strIndex ), m_CUI.SbString( pUserInfo.iLife, "/", iMAXPoint ) );
			}
		}
	}

	IEnumerator InitScroll( float fDelay = 0f )
	{
		yield return new WaitForSeconds( fDelay );

		string strIndex = "_dungeon";

		string strUIGrid = m_CUI.SbString( "select_dungeon_grid", strIndex );
		if( m_CUI.GetUI( strUIGrid ) == null )
			yield break;
		CMapControl pMapControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT ) as CMapControl;

		int iSelectMapSlot = -1;
		System.DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

		// The result is copied, so the removals below don't change the map control's list.
		List<stMapInfo> lstMapInfo = new List<stMapInfo>( pMapControl.GetSortCategoryTypeMapInfo( stMapInfo.e_Category.dungeon, stMapInfo.e_Type.day_of_week ) );
		for( int i=0; i<lstMapInfo.Count; ++i )
		{
			stMapInfo stInfo = lstMapInfo[i];

			// Keeps only the first entry of each run of consecutive entries with the same zone;
			// e.g. zones 1,1,2,2 become 1,2, but 1,2,1 stays whole. The starting -1 never equals a
			// ushort zone, so the first entry is always kept.
			if( iSelectMapSlot == stInfo.usZoneNo )
			{
				lstMapInfo.RemoveAt( i );
				--i;
			}
			else
			{
				iSelectMapSlot = stInfo.usZoneNo;
			}
		}

		// The grid is filled the same way as the detail list: the cell count is read before
		// clearing, and UI objects are created only for visible cells that lack one.
		int iCellCount = m_CUI.GetUIReuseGridCellCount( strUIGrid );

		m_CUI.UIReuseGridClearItem( strUIGrid, false );
		for( int i=0; i<lstMapInfo.Count; ++i )
		{
			stMapInfo stInfo = lstMapInfo[i];
			m_CUI.UIReuseGridAddItem( strUIGrid, new CReuseCellData( i, stInfo, dtServerTime ), false );

			if( i < iCellCount )
			{
				if( m_CUI.GetUI( m_CUI.SbString("dungeon_element(Clone)", i) ) == null )
				{
					UIReuseScrollViewCell reuseScrollViewCell = m_CUI.UIReuseGridGetScrollViewCell( strUIGrid, i );

					m_CUI.AddDynamicUI(reuseScrollViewCell, strUIGrid, i.ToString());
					reuseScrollViewCell.SetIndex(i.ToString());
				}
			}

		}

		m_CUI.UIReuseGridUpdateAllCellData( strUIGrid );
	}

	void EH_btn_GoDungeonDetail(object data)
	{
		if( m_CUI.GetUIData( (data as GameObject).name, UIButtonMessage.Trigger.OnClick ) == null )
			return;
		// The button data here is a zone number, not a map index.
		ushort usZoneNo = (ushort)m_CUI.GetUIData( (data as GameObject).name, UIButtonMessage.Trigger.OnClick  );

		
		// A newly added detail child only gets its zone set here; an existing one gets the new
		// zone and a direct Start call, so its popup and list are rebuilt for that zone.
		CChildUI childUI = m_CUI.GetChildUI(CChildUI.EChildID.goDungeonDetail);
		if(childUI == null)
		{
			m_CUI.AddChildUI(CChildUI.EChildID.goDungeonDetail);
			childUI = m_CUI.GetChildUI(CChildUI.EChildID.goDungeonDetail);
			if(childUI != null)
			{
				(childUI as CChildGoDungeonDetailUI).SetUsZoneNo(usZoneNo);
			}
		}
		else
		{
			(childUI as CChildGoDungeonDetailUI).SetUsZoneNo(usZoneNo);
			(childUI as CChildGoDungeonDetailUI).Start();
		}
		// This list is then refilled as well.
		StartCoroutine( InitScroll( 0f ) );
	}
}
