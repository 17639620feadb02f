/*
 * Once its start delay passes, plays the final shot with a one-second delay and schedules a black
 * fade-out trigger 3 seconds from now. For every regen point that has map regen entries, it adds a
 * lightning burst 2 units above the first entry and plays its sound, both after the same
 * one-second delay. It completes in one call.
 */
using UnityEngine;
using System.Collections.Generic;

// 다음 라운드로 이동
public class CMapActNextPortal : CMapAction {
	private List<string> m_lstRegenPoint;

	public CMapActNextPortal( List<string> lstRegenPoint ) {
		m_eAction 			= e_Action.nextPortal;
		m_lstRegenPoint		= lstRegenPoint;
	}

	public List<string> lstRegenPoint {
		get { return m_lstRegenPoint; }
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

		float fDelay = 1.0f;

		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );
		pMapManager.PlayFinalShoot( 0, fDelay );

		CTriggerManager pTriggerManager = (CTriggerManager)pGameMain.Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
		pTriggerManager.CreateTrigger( new CTriggerBackColorMode( Time.time + fDelay + 2f, 0f, Color.black, CGamePlay.e_BackColorMode.fadeOut, 2f ) );
		for( int i = 0; i < m_lstRegenPoint.Count; ++i ) {
			List<stMapRegen> lstMapRegen = pMapManager.GetlstMapRegen( m_lstRegenPoint[i] );
			// Regen points with no entries are skipped, so they get no effect and no sound.
			if( lstMapRegen.Count == 0 )
				continue;
			// Only the first entry of each regen list gets an effect.
			pTriggerManager.CreateTrigger( new CTriggerAddDamageFX( Time.time + fDelay, 0f, 0, "Prefabs/Missile/FX_lightming_boom", lstMapRegen[0].v3Position + new Vector3( 0f, 2f, 0f ), 2f, 4f ) );
			CSoundManager pSoundManager = (CSoundManager)pGameMain.Manager( CManager.EManagerID.MI_SOUND_MANAGER );
			pSoundManager.Play( "Fx_lightning_boom", fDelay  );

		}

		m_bComplete = true;
    }
}
