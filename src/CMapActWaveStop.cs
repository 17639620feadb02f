/*
 * Stops a wave through the map manager once the action's delay has passed, and again on every call
 * after that. On its first processed call it also runs each linked map action of the wave-stop
 * kind. It does not set m_bComplete itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMapActWaveStop : CMapAction
{
	private int m_iWaveIndex;

	public List<int> m_lstWaveIndex = new List<int>();

	public CMapActWaveStop( int iWaveIndex )
	{
		m_eAction = e_Action.waveStop;
		m_iWaveIndex = iWaveIndex;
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
		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );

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

			for( int i = 0; i < m_lstWaveIndex.Count; i++ )
			{
				CMapAction pMapAction = pMapManager.GetMapAction( m_lstWaveIndex[i] );
				if( pMapAction.eAction == e_Action.waveStop )
				{
					pMapAction.Action( pGameMain );
				}
			}
		}

		pMapManager.WaveStop( m_iWaveIndex );
	}
}
