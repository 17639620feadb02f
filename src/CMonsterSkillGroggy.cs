/*
 * Stuns the monster for m_sMonsterSkill.fTime seconds. Start plays the groggy animation and queues
 * a stun-star effect trigger with the same duration, and Update returns the unit to Idle and ends
 * once that time has passed.
 */
using UnityEngine;

public class CMonsterSkillGroggy : CMonsterSkill
{
	private float m_fStartTime;

	public CMonsterSkillGroggy()
		: base()
	{
	}

	public override void Start()
	{
		m_pUnit.SetAnimState(CAnimatorController.e_State.mon_groggy);

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		pTriggerManager.CreateTrigger(new CTriggerAddStunStar(Time.time, 0f, m_pUnit.iIndex, "Prefabs/FX/FX_Star"
		                                                      , m_sMonsterSkill.fTime));

		m_fStartTime = Time.time;
	}

	public override void Update()
	{
		// While the unit is dead the skill stays alive and the animation is not reset.
		if (true == m_pUnit.pUnitInfo.bDied)
			return;

		if (m_fStartTime + m_sMonsterSkill.fTime < Time.time)
		{
			m_pUnit.SetAnimState(CAnimatorController.e_State.Idle);
			OnDestroy();
		}
	}
}
