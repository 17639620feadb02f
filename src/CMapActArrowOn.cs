/*
 * Shows the "GoGo_set" prompt and keeps the action alive until any pve team hero stands near the
 * first regen point, or until the timeout passes. On its first processing frame it turns off wall
 * checks and grants the current stage's field items to the user, with a system message. Clear
 * hides the prompt again, so a reused action starts hidden.
 */
using UnityEngine;
using System.Collections.Generic;

// 부대 등장
public class CMapActArrowOn : CMapAction {
	private List<string>					m_lstRegenPoint;
	/// <summary>
	/// Makes the wall and item block run only once between Clear calls; without it, items would be
	/// granted every frame.
	/// </summary>
	private bool 							m_bCheckWall;

	public CMapActArrowOn( List<string> lstRegenPoint ) {
		m_eAction 				= e_Action.arrowOn;
		m_lstRegenPoint			= lstRegenPoint;
    }
	
    public override void Clear (CGameMain pGameMain) {
		m_bProcess			= false;
		m_fActionTime 		= 0f;		
		m_bComplete 		= false; 	
		m_bKeepAction 		= false;

		m_bCheckWall 		= false;

		CUIManager pUIManager = (CUIManager)pGameMain.Manager( CManager.EManagerID.MI_UI_MANAGER );
		pUIManager.pGamePlayUI.ActiveUI( "GoGo_set", false );
    }

	// Action
    public override void Action( CGameMain pGameMain ) {
		if( m_fActionTime == 0f )
			m_fActionTime = pGameMain.GameTime();

		if( pGameMain.GameTime() < m_fDelayTime + m_fActionTime )
			return;

		if( !m_bProcess ) {
			m_bProcess = true;
			// Setting the keep flag makes the action stay active across frames until m_bComplete
			// is set.
			m_bKeepAction = true;
		}

		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );
		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		CUIManager pUIManager = (CUIManager)pGameMain.Manager( CManager.EManagerID.MI_UI_MANAGER );

		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;

		if( !m_bCheckWall ) {
			m_bCheckWall = true;
			pUnitManager.SetCheckWall( false );

			CSimulationManager pSimulationManager = (CSimulationManager)pGameMain.Manager( CManager.EManagerID.MI_SIMULATION_MANAGER );
			int iMapIndex = pMapManager.GetStage();
			Dictionary<int, int> dicItem = pSimulationManager.GetFieldItem( iMapIndex );
			pUser.AddDicItem( dicItem );
			CItemManager pItemManager = (CItemManager)pGameMain.Manager( CManager.EManagerID.MI_ITEM_MANAGER );
			pItemManager.DicItemSystemMessage( dicItem );
        }

		// 강제 이동 부대 등장했습니다.
		pUIManager.pGamePlayUI.ActiveUI( "GoGo_set", true );

		cTeamInfo pTeam = pUser.GetTeam(  e_TeamType.pve );

		foreach( byte slot in pTeam.dicTeamCharacter.Keys ) {
			CUnit pHeroUnit = pUnitManager.GetUnit( pTeam.GetUnitIndex( slot ) );
			if( pHeroUnit != null ) {
				if( m_lstRegenPoint.Count > 0 ) {
					stMapRegen pMapRegen = pMapManager.GetMapRegen( m_lstRegenPoint[0] );
					// A square test, not a circle: a regen at x=10, z=5 with fRange 3 accepts
					// heroes with x in 7..13 and z in 2..8.
					if( pHeroUnit.pMove.vPosition.x >= pMapRegen.v3Position.x - pMapRegen.fRange && pHeroUnit.pMove.vPosition.x <= pMapRegen.v3Position.x + pMapRegen.fRange && pHeroUnit.pMove.vPosition.z >= pMapRegen.v3Position.z - pMapRegen.fRange && pHeroUnit.pMove.vPosition.z <= pMapRegen.v3Position.z + pMapRegen.fRange ) {
						m_bComplete = true;
					}
                }
            }
		}

		// The timeout counts from the stored start time, which includes the delay: with a delay of
		// 2, the prompt stays up at most 8 more seconds.
		if( m_fActionTime + 10f < pGameMain.GameTime() ) {
			m_bComplete = true;
        }


		if( m_bComplete ) {
			pUIManager.pGamePlayUI.ActiveUI( "GoGo_set", false );
        }
	}

	/// <summary>
	/// Returns the first regen point, which is the one used for the arrival test, or an empty
	/// string when the list is empty.
	/// </summary>
	public string GetRegenPoint() {
		if( m_lstRegenPoint.Count > 0 )
			return m_lstRegenPoint[0];
		return string.Empty;
    }
}
