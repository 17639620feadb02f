/*
 * Once its start delay passes, removes every living non-user unit whose monster group equals
 * m_strGroup. Each such unit is frozen in idle, then starts a one-second alpha fade 0.3 s later,
 * and is removed at 1.3 s, when the fade ends. The action completes in the same call.
 */
using UnityEngine;

// 몬스터  그룹을 제거
public class CMapActDestroyGroup : CMapAction {
	private string							m_strGroup;
	
    public CMapActDestroyGroup( string strGroup ) {
		m_eAction 			= e_Action.destroyGroup;
		
		m_strGroup			= strGroup;
    }
	
    public override void Clear (CGameMain pGameMain) {
		m_bProcess			= false;
		m_fActionTime 		= 0f;		
		m_bComplete 		= false; 	
		m_bKeepAction 		= false;	
    }
	
    public override void Action (CGameMain pGameMain){
		if( m_fActionTime == 0f )
			m_fActionTime = pGameMain.GameTime();
		
		if( pGameMain.GameTime() < m_fDelayTime + m_fActionTime )
			return;
		
		if( !m_bProcess )
			m_bProcess = true;

		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );

		CUnit pUnit = null;
		for( int i = 0; i < pUnitManager.lstUnit.Count; ++i ) {
			pUnit = pUnitManager.lstUnit[i];
			if( pUnit == null ) {
				continue;
			}

			if( pUnit.eUnitType == CUnit.e_UnitType.user )
				continue;

			if( pUnit.pUnitInfo == null )
				continue;

			if( pUnit.pUnitInfo.bDied )
				continue;

			// Units with no group are skipped, so an empty m_strGroup matches nothing.
			if( string.IsNullOrEmpty( pUnit.pMonsterInfo.strGroup ) )
				continue;
			
			if( pUnit.pMonsterInfo.strGroup == m_strGroup ) {
				// bMotionStop plus Idle keeps the unit from acting while it fades out.
				pUnit.pUnitInfo.bMotionStop = true;
				pUnit.Idle();

				float fDelay = 1.3f;
				if( pUnit.eUnitType == CUnit.e_UnitType.Object ) {
					fDelay = 1.3f;
				}

				CTriggerManager pTriggerManager = (CTriggerManager)pGameMain.Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
				// These triggers are timed with Unity's Time.time, not the game time used for the
				// delay.
				pTriggerManager.CreateTrigger( new CTriggerRemoveUnit( Time.time + fDelay, 0f, pUnit.iIndex ) );
                pTriggerManager.CreateTrigger( new CTriggerSetSkinnedMeshTextureAlphaFadeOut( Time.time + fDelay - 1f, 1f, pUnit.sVisualIndex, "_Color" ) );
            }

		}

		m_bComplete = true;
    }
}
