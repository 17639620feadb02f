/*
 * Periodically applies map skills to monsters. After the action's delay and a first delay, it
 * gives every configured skill to each living non-user monster whose card matches a configured
 * entry, then repeats every m_fRegenTime. Monsters that carry the map-skill immunity skill are
 * skipped. A regen time of zero makes it a one-shot action that completes after the first
 * application.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMapActSkillMonster : CMapAction
{
	private List<string> m_lstMonsterIndex;
	private List<int> m_lstSkillIndex;

	private float m_fRegenFirstDelay;
	private float m_fRegenTime;

	private float m_fSaveRegenTime;

	private bool m_bFirstRegen;

	private float m_fCheckTime;

	public CMapActSkillMonster( List<string> lstMonsterIndex, List<int> lstSkillIndex, float fRegenFirstDelay, float fRegenTime )
	{
		m_eAction = e_Action.skillMonster;
		m_lstMonsterIndex = lstMonsterIndex;
		m_lstSkillIndex = lstSkillIndex;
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
		m_bFirstRegen = false;
		m_fCheckTime = 0.0f;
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
			m_bKeepAction = true;
		}

		// Checks run at most once per second of Time.time.
		if( Time.time < m_fCheckTime + 1.0f )
		{
			return;
		}
		m_fCheckTime = Time.time;

		bool bGo = false;
		if( !m_bFirstRegen )
		{
			if( m_fActionTime + m_fRegenFirstDelay <= pGameMain.GameTime() )
			{
				m_bFirstRegen = true;
				bGo = true;
				m_fSaveRegenTime = pGameMain.GameTime();
			}
		}

		// The first application also stamps m_fSaveRegenTime, so the next waits a full period from
		// it. For example, a first application at 105 with a period of 20 gives the next on the
		// first tick at or after 125.
		if( m_bFirstRegen && m_fSaveRegenTime + m_fRegenTime <= pGameMain.GameTime() )
		{
			m_fSaveRegenTime = pGameMain.GameTime();
			bGo = true;
		}

		if( bGo )
		{
			CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );
			CAIManager pAIManager = (CAIManager)pGameMain.Manager( CManager.EManagerID.MI_AI_MANAGER );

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
				if( pUnit.pMonsterInfo == null )
				{
					continue;
				}
				if( pUnit.pMonsterInfo.bDied )
				{
					continue;
				}
				if (pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.mapSkillImmune) != null) {
					continue;
				}

				for( int iList = 0; iList < m_lstMonsterIndex.Count; iList++ )
				{
					int iMonsterSetIndex = pMapManager.GetMonsterSetIndex( m_lstMonsterIndex[iList], 0 );
					// A resolved set index of zero matches every monster, so such an entry applies
					// the skills to all eligible units.
					if( pUnit.sCardInfo.iIndex == iMonsterSetIndex || iMonsterSetIndex == 0 )
					{
						for( int iSkill = 0; iSkill < m_lstSkillIndex.Count; iSkill++ )
						{
							pAIManager.CreateMonsterSkill( pUnit, m_lstSkillIndex[iSkill], true, true, false );
						}
					}
				}
			}

			// A zero period means a single application, after which the action completes.
			if( m_fRegenTime == 0.0f )
			{
				m_bKeepAction = false;
				m_bComplete = true;
			}
		}
	}

}
