/*
 * Once its start delay has passed, this action strips the arrow visual from every unit in the
 * player's pve team. It then reports each stored monster index to the map manager as
 * action-complete, and completes in that same call.
 */
using UnityEngine;
using System.Collections.Generic;

// 부대 적용 끄기
public class CMapActArrowOff : CMapAction {
	private List<int> 					m_lstMonsterIndex 				= new List<int>();

	public CMapActArrowOff( List<int> lstMonsterIndex ) {
		m_eAction 				= e_Action.arrowOff;
		m_lstMonsterIndex		= lstMonsterIndex;
    }
	
    public override void Clear (CGameMain pGameMain) {
		m_bProcess			= false;
		m_fActionTime 		= 0f;		
		m_bComplete 		= false; 	
		m_bKeepAction 		= false;
    }

	// Action
    public override void Action( CGameMain pGameMain ) {
		if( m_fActionTime == 0f )
			m_fActionTime = pGameMain.GameTime();

		if( pGameMain.GameTime() < m_fDelayTime + m_fActionTime )
			return;

		if( !m_bProcess )
			m_bProcess = true;

		CVisualManager pVisualManager = (CVisualManager)pGameMain.Manager( CManager.EManagerID.MI_START_INIT );
		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );

		// 모든 유닛들 화살표 표시 제거
		cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam( e_TeamType.pve );

		// Team slots whose unit index no longer resolves to a live unit are skipped.
		foreach( byte slot in pTeamInfo.dicTeamCharacter.Keys ) {
			CUnit pUnit = pUnitManager.GetUnit( pTeamInfo.GetUnitIndex( slot ) );
			if( pUnit != null ) {
				if( pUnit.pObjectArrowVisual != null ) {
					// The visual is released back to the visual manager before the reference is
					// nulled, so a later call finds nothing left to remove.
					pVisualManager.SetUseVisual( pUnit.pObjectArrowVisual.sVisualIndex, false );
					pUnit.pObjectArrowVisual = null;
				}
			}
		}

		// 몬스터 진행 없애기
		for( int i = 0; i < m_lstMonsterIndex.Count; ++i ) {
			// An empty index list skips this loop, so no map action is marked complete.
			CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );
			pMapManager.ActionComplete( m_lstMonsterIndex[i] );
		}

		m_bComplete = true;
    }
}
