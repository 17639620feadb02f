/*
 * Once its start delay passes, hands its BGM list to the map manager as the action BGM and
 * completes in the same call.
 */
using UnityEngine;
using System.Collections.Generic;

// BGM 켜기
public class CMapActBGMOn : CMapAction {
	/// <summary>
	/// The constructor replaces this empty default with the caller's list, so that list is shared
	/// rather than copied.
	/// </summary>
	private List<string>					m_lstBGM        = new List<string> ();	
	
	public CMapActBGMOn( List<string> lstBGM ) {
		m_eAction 				= e_Action.bgmOn;
		m_lstBGM				= lstBGM;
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
		pMapManager.SetActionBGM( m_lstBGM );

		m_bComplete = true;
    }
}
