/*
 * Applies m_fValue to each listed stat of monsters whose card index matches one of the listed
 * monster sets. The overridden Action sweeps all units once after the start delay, skipping user
 * units, units without monster info and dead ones. The two-argument overload applies the same
 * matching to one given unit at once.
 */
using System.Collections.Generic;
using UnityEngine;

// 스탯 변경
public class CMapActChangeStats : CMapAction {
	private float 							m_fValue;	

	/// <summary>
	/// Holds monster set keys; GetMonsterSetIndex turns each one into a card index when the action
	/// runs.
	/// </summary>
	private List<string> 					m_lstMonsterIndex = new List<string>();
	private List<stMonsterSkill.e_Stats>	m_lstStats = new List<stMonsterSkill.e_Stats>();

	public CMapActChangeStats( List<string> lstMonsterIndex, List<stMonsterSkill.e_Stats> lstStats, float fValue ) {
		m_eAction 				= e_Action.changeStats;
		m_lstMonsterIndex 		= lstMonsterIndex;
		m_lstStats 				= lstStats;
		m_fValue 				= fValue;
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

		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );
		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		CUnit pUnit = null;
		for( int i = 0; i < pUnitManager.lstUnit.Count; ++i ) {
			pUnit = pUnitManager.lstUnit[i];
			if( pUnit == null )
				continue;

			// Hero 는 체인지 하지않는다.
			if( pUnit.eUnitType == CUnit.e_UnitType.user )
				continue;

			if( pUnit.pMonsterInfo == null )
				continue;

			if( pUnit.pMonsterInfo.bDied )
				continue;

			// Monster
			for( int j = 0; j < m_lstMonsterIndex.Count; ++j ) {
				int iMonsterIndex = pMapManager.GetMonsterSetIndex( m_lstMonsterIndex[j] );
				// A resolved index of 0 matches every monster. A unit matching several entries,
				// such as one specific entry plus one that resolves to 0, gets each stat changed
				// once per match.
				if( pUnit.sCardInfo.iIndex == iMonsterIndex || iMonsterIndex == 0 ) {
					for( int k = 0; k < m_lstStats.Count; ++k ) {
						pUnit.ChangeStatsMonster( m_lstStats[k], m_fValue );
					}
				}
			}			
		}

		m_bComplete = true;
    }

	// Action
	public void Action( CUnit pUnit, CGameMain pGameMain ) {
		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );

		// Monster
		for( int j = 0; j < m_lstMonsterIndex.Count; ++j ) {
			int iMonsterIndex = pMapManager.GetMonsterSetIndex( m_lstMonsterIndex[j] );
			if( pUnit.sCardInfo.iIndex == iMonsterIndex || iMonsterIndex == 0 ) {
				for( int k = 0; k < m_lstStats.Count; ++k ) {
					pUnit.ChangeStatsMonster( m_lstStats[k], m_fValue );
				}
			}
		}		
	}
}
