/*
 * Once its start delay passes, clears the map manager's action BGM and completes in the same call.
 */
using UnityEngine;

// BGM 끄기
public class CMapActBGMOff : CMapAction {

	public CMapActBGMOff( ) {
		m_eAction 				= e_Action.bgmOff;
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
		// This takes no argument, so the action has nothing to configure besides its delay.
		pMapManager.ClearActionBGM();

		m_bComplete = true;
    }
}
