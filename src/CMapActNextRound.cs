/*
 * Once its start delay passes, plays the final shot with no delay and completes at once; unlike
 * the portal action, it adds no fade or effects.
 */
using UnityEngine;

// 다음 라운드로 이동
public class CMapActNextRound : CMapAction {

	public CMapActNextRound( ) {
		m_eAction 			= e_Action.nextRound;
	}

    public override void Clear (CGameMain pGameMain) {
		m_bProcess			= false;
		m_fActionTime 		= 0f;		
		m_bComplete 		= false; 	
		m_bKeepAction 		= false;
    }
	
	public override void Action (CGameMain pGameMain) {
		if( m_fActionTime == 0f )
			m_fActionTime = pGameMain.GameTime();

		if( pGameMain.GameTime() < m_fDelayTime + m_fActionTime )
			return;

		if( !m_bProcess )
			m_bProcess = true;

		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );

		pMapManager.PlayFinalShoot( 0, 0f );

		m_bComplete = true;
    }
}
