/*
 * Makes a monster run to the regen point named by strRegenPoint and then removes it. Start ends
 * the skill at once when no regen with a non-empty index is found. Update waits until the unit is
 * out of its Hit animation and plays the escape voice once. After that, every frame doubles its
 * speed the first time, runs it toward the regen position, and on arrival queues a trigger that
 * removes the unit before ending the skill.
 */
using UnityEngine;

public class CMonsterSkillEscapeAndDisappear : CMonsterSkill
{
	/// <summary>
	/// Becomes true once the hit motion is over and stays true for the rest of the skill.
	/// </summary>
	bool m_bEscape;

	public CMonsterSkillEscapeAndDisappear()
		: base()
	{
	}

	public override void Start()
	{
		CMapManager mapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

		stMapRegen sMapRegen = mapManager.GetMapRegen(m_sMonsterSkill.strRegenPoint, m_pUnit);

		if (true == string.IsNullOrEmpty(sMapRegen.strIndex))
		{
			OnDestroy();
			return;
		}
	}

	public override void Update()
	{
		if (true == m_pUnit.pUnitInfo.bDied)
			return;

		if (false == m_bEscape)
		{
			CAnimatorController.e_State state = m_pUnit.GetAnimState();
			if (CAnimatorController.e_State.Hit != state) // 힛 모션이 끝난상태
			{
				m_bEscape = true;

				CSoundManager soundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
				// 도망 - 목소리
				soundManager.PlayMotionSound(m_pUnit.sCardInfo.iAniNo, "도망", false);
			}
		}

		if (true == m_bEscape)
		{
			CMapManager mapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
			stMapRegen sMapRegen = mapManager.GetMapRegen(m_sMonsterSkill.strRegenPoint, m_pUnit);

			Vector3 sEscapePos = sMapRegen.v3Position;

			// Zero added speed means the boost is not applied yet; for example, fSpeedMS 3 gives
			// fAddedSpeed 6, and later frames skip this block.
			if (m_pUnit.pMonsterInfo.fAddedSpeed == 0f)
			{
				m_pUnit.pMonsterInfo.fAddedSpeed = m_pUnit.pMonsterInfo.fSpeedMS * 2f;
				m_pUnit.pMonsterInfo.fAddedRunSpeed = m_pUnit.pMonsterInfo.fRunSpeedMS * 2f;
				m_pUnit.SetCurrentMotionSpeed(CAnimatorController.e_State.Run);
			}

			m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;
			m_pUnit.SetDestination(sEscapePos);
			m_pUnit.Walk();

			CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);

			m_pUnit.NavMeshAgentEnable(true);
			
			if (true == pAIManager.ArrivalDestination(m_pUnit, Vector3.zero))
			{
				CTriggerManager triggerMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				// A unit already being destroyed gets no removal trigger, but the skill still
				// ends.
				if(!m_pUnit.bDestroy)
					triggerMgr.CreateTrigger(new CTriggerRemoveUnitAddRemoveCount(Time.time, 0f, m_pUnit.iIndex));
				OnDestroy();
			}
		}
	}
}
