/*
 * Waits out the action's start delay, then asks the tutorial control each frame to activate one
 * tutorial event, and completes on the first frame that call returns true.
 */
using UnityEngine;

// 튜토리얼 이벤트가 활성화될 때까지 대기
public class CMapActActiveTutorial : CMapAction {
	private int							m_iTutorialIndex;

    public CMapActActiveTutorial( int iIndex ) {
		m_eAction 			= e_Action.activeTutorial;
		m_iTutorialIndex	= iIndex;
    }

    public override void Clear (CGameMain pGameMain) {
		m_bProcess			= false;
		m_fActionTime 		= 0f;		
		m_bComplete 		= false; 	
		m_bKeepAction 		= false;	
    }

    /// <summary>
    /// The first call stores the current game time as the start; every call before start plus
    /// m_fDelayTime returns early.
    /// </summary>
    public override void Action (CGameMain pGameMain){
		if( m_fActionTime == 0f )
			m_fActionTime = pGameMain.GameTime();

		if( pGameMain.GameTime() < m_fDelayTime + m_fActionTime )
			return;

		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_TUTORIAL_CONTROL );
		bool bProcess = pTutorialControl.ActiveTutorialEvent( m_iTutorialIndex );

		if( bProcess ) {
			if( !m_bProcess )
				m_bProcess = true;

			m_bComplete = true;
		}
    }
}
