/*
 * Spawns monsters from a map script. After the action's delay and a first-spawn delay, it picks a
 * random monster entry and a random regen point, then reserves that monster with the unit manager.
 * Later spawns depend on the regen type. Spawn repeats on a fixed period. Wave waits for the unit
 * given to SetSaveUnit to vanish or die, then waits m_fRegenTime more. Once completes after its
 * first spawn. Clear resets all timing state so the action can run again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMapActCreateMonster : CMapAction
{
	private List<string> m_lstMonsterIndex;
	private List<string> m_lstRegenPoint;

	private stMapRegen.e_RegenType m_eRegenType;

	private float m_fRegenFirstDelay;
	private float m_fRegenTime;

	/// <summary>
	/// Game time the regen timer counts from; a spawn goes once this plus m_fRegenTime is reached.
	/// </summary>
	private float m_fSaveRegenTime;

	private bool m_bSaveRegenTime;

	private bool m_bFirstRegen;

	/// <summary>
	/// Index of the tracked unit for the wave type; zero means none yet, so the wave branch stays
	/// idle.
	/// </summary>
	private int m_iSaveUnit;

	private float m_fCheckTime;

	public CMapActCreateMonster( List<string> lstMonsterIndex, List<string> lstRegenPoint, List<int> lstItemIndex, float fItemPercent, stMapRegen.e_RegenType eRegenType, float fRegenFirstDelay, float fRegenTime )
	{
		m_eAction = e_Action.createMonster;
		m_lstMonsterIndex = lstMonsterIndex;
		m_lstRegenPoint = lstRegenPoint;
		m_eRegenType = eRegenType;
		m_fRegenFirstDelay = fRegenFirstDelay;
		m_fRegenTime = fRegenTime;
	}

	public override void Clear( CGameMain pGameMain )
	{
		m_bProcess = false;
		m_fActionTime = 0.0f;
		m_bComplete = false;
		m_bKeepAction = false;
		m_fSaveRegenTime = 0.0f;
		m_bSaveRegenTime = false;
		m_bFirstRegen = false;
		m_iSaveUnit = 0;
		m_fCheckTime = 0.0f;
	}

	public override void Action( CGameMain pGameMain )
	{
		// The first call stamps the start time, and nothing happens until m_fDelayTime of game
		// time has passed.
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
			m_bKeepAction = true;
		}

		// Checks run at most once per second of Time.time, so spawns land on these one-second
		// ticks.
		if( Time.time < m_fCheckTime + 1.0f )
		{
			return;
		}
		m_fCheckTime = Time.time;

		bool bGo = false;
		if( !m_bFirstRegen )
		{
			// Example: a start at 100 with a first delay of 5 spawns on the first tick at or after
			// 105.
			if( m_fActionTime + m_fRegenFirstDelay <= pGameMain.GameTime() )
			{
				m_bFirstRegen = true;
				bGo = true;
				m_fSaveRegenTime = pGameMain.GameTime();
			}
		}

		if( m_eRegenType == stMapRegen.e_RegenType.wave )
		{
			if( m_iSaveUnit != 0 && !m_bSaveRegenTime )
			{
				CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
				CUnit pUnit = pUnitManager.GetUnit( m_iSaveUnit );
				// A missing unit counts the same as a dead one. The timer starts from now, and
				// m_bSaveRegenTime blocks a restart while it runs.
				if( pUnit == null || (pUnit != null && pUnit.pUnitInfo != null && pUnit.pUnitInfo.bDied == true) )
				{
					m_bSaveRegenTime = true;
					m_fSaveRegenTime = pGameMain.GameTime();
				}
			}

			if( m_bSaveRegenTime && m_fSaveRegenTime + m_fRegenTime <= pGameMain.GameTime() )
			{
				m_bSaveRegenTime = false;
				bGo = true;
			}
		}

		if( m_eRegenType == stMapRegen.e_RegenType.spawn )
		{
			if( m_fSaveRegenTime + m_fRegenTime <= pGameMain.GameTime() )
			{
				m_fSaveRegenTime = pGameMain.GameTime();
				bGo = true;
			}
		}

		if( bGo )
		{
			CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CARD_CONTROL );
			CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );
			int iRandom = CSingleton<CRandomTable>.Instance.GetRandom( 15, 0, m_lstMonsterIndex.Count );
			int iMonsterSetIndex = pMapManager.GetMonsterSetIndex( m_lstMonsterIndex[iRandom], 0 );
			stCardInfo sCardInfo = pCardControl.GetCardInfo( iMonsterSetIndex );
			// A card index of zero means no card was found, so nothing is reserved on this tick.
			if( sCardInfo.iIndex == 0 )
			{
				return;
			}

			CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
			iRandom = CSingleton<CRandomTable>.Instance.GetRandom( 16, 0, m_lstRegenPoint.Count );
			List<stMapRegen> lstMapRegen = pMapManager.GetlstMapRegen( m_lstRegenPoint[iRandom], null );
			// Only the first regen entry of the chosen point is used, with section 0 and no
			// rotation.
			pUnitManager.ReserveCreateMonster( m_iIndex, (byte)0, sCardInfo.iIndex, lstMapRegen[0].strIndex, lstMapRegen[0].v3Position, 0.0f, string.Empty, false );

			if( m_eRegenType == stMapRegen.e_RegenType.once )
			{
				m_bKeepAction = false;
				m_bComplete = true;
			}
		}
	}

	public List<string> lstMonsterIndex
	{
		get { return m_lstMonsterIndex; }
	}

	public List<string> lstRegenPoint
	{
		get { return m_lstRegenPoint; }
	}

	public void SetSaveUnit( int iIndex )
	{
		m_iSaveUnit = iIndex;
	}
}
