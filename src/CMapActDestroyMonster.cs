/*
 * Removes each living non-user unit whose card matches one of the configured monster entries, in
 * one pass once the action's delay has passed, and then marks the action complete. Each match is
 * frozen, set idle, and handed to the trigger manager for a timed fade-out and removal.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMapActDestroyMonster : CMapAction
{
	private List<string> m_lstMonsterIndex;

	public CMapActDestroyMonster( List<string> lstMonsterIndex )
	{
		m_eAction = e_Action.destroyMonster;
		m_lstMonsterIndex = lstMonsterIndex;
	}

	public override void Clear( CGameMain pGameMain )
	{
		m_bProcess = false;
		m_fActionTime = 0.0f;
		m_bComplete = false;
		m_bKeepAction = false;
	}

	public override void Action( CGameMain pGameMain )
	{
		if( m_fActionTime == 0.0f )
		{
			m_fActionTime = pGameMain.GameTime();
		}
		if( pGameMain.GameTime() < m_fDelayTime + m_fActionTime )
		{
			return;
		}
		if( !m_bProcess )
		{
			m_bProcess = true;
		}

		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );

		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		CUnit pUnit = null;
		for( int iArray = 0; iArray < pUnitManager.lstUnit.Count; iArray++ )
		{
			pUnit = pUnitManager.lstUnit[iArray];
			if( pUnit == null )
			{
				continue;
			}
			if( pUnit.eUnitType == CUnit.e_UnitType.user )
			{
				continue;
			}
			if( pUnit.pUnitInfo == null )
			{
				continue;
			}
			if( pUnit.pUnitInfo.bDied )
			{
				continue;
			}

			for( int iList = 0; iList < m_lstMonsterIndex.Count; iList++ )
			{
				// Each entry string is resolved to a monster set index and compared with the
				// unit's card index.
				int iMonsterSetIndex = pMapManager.GetMonsterSetIndex( m_lstMonsterIndex[iList], 0 );
				if( pUnit.sCardInfo.iIndex == iMonsterSetIndex )
				{
					pUnit.pUnitInfo.bMotionStop = true;
					pUnit.Idle( false );
					float fWaitRemoveTime = 1.3f;
					if( pUnit.eUnitType == CUnit.e_UnitType.Object )
					{
						fWaitRemoveTime = 1.3f;
					}
					CTriggerManager pTriggerManager = (CTriggerManager)pGameMain.Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
					// Removal fires 1.3 s from now; the fade starts 1 s earlier and lasts 1 s, so
					// it ends just as the unit is removed.
					pTriggerManager.CreateTrigger( new CTriggerRemoveUnit( Time.time + fWaitRemoveTime, 0.0f, pUnit.iIndex ) );
					pTriggerManager.CreateTrigger( new CTriggerSetSkinnedMeshTextureAlphaFadeOut( Time.time + fWaitRemoveTime - 1.0f, 1.0f, pUnit.sVisualIndex, "_Color" ) );
				}
			}
		}

		// The action completes in this same call even when nothing matched.
		m_bComplete = true;
	}
}
