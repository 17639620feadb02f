/*
 * Sends the monster to the regen point named by strRegenPoint through the AI manager and starts it
 * walking, with a motion speed that matches its walk or run state. Each Update calls Walk again
 * with the nav agent enabled and ends the skill once the AI manager reports that the unit has
 * arrived.
 */
using UnityEngine;

public class CMonsterSkillMove : CMonsterSkill
{ 
	public CMonsterSkillMove()
		: base()
	{
	}

	public override void Start()
	{
		m_pUnit.pMonsterInfo.fDoPathActionTime = 0f;
		
		CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
		pAIManager.PathActionMoveRegenPoint(m_pUnit, m_sMonsterSkill.strRegenPoint);

		m_pUnit.Walk();
		
		m_pUnit.SetCurrentMotionSpeed(m_pUnit.pMonsterInfo.eWalkState == CMonsterInfo.e_WalkState.walk ? CAnimatorController.e_State.Walk : CAnimatorController.e_State.Run);
	}

	public override void Update()
	{
		if (true == m_pUnit.pUnitInfo.bDied)
			return;

		m_pUnit.Walk();
		
		CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
		
		m_pUnit.NavMeshAgentEnable(true);
		
		if (pAIManager.ArrivalDestination(m_pUnit, Vector3.zero))
		{
			OnDestroy();
		}
	}
}
