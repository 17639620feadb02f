/*
 * Keeps an afterimage effect on the unit for a set time after its Skill7 animation starts. Update
 * requests Skill7 until it is current, then computes the end time and creates the afterimage. Once
 * that time passes, OnDestroy removes the afterimage trigger.
 */
using UnityEngine;

// 지정된 시간 동안 잔상 효과를 유지합니다.

public class CPlayerSkill_Jcob8_DempseyRoll : CPlayerSkill
{
	/********** Value *********/
	bool m_bMotion = false;
	bool m_bAttack = false;

	float m_fEndTime = 0;

	CAnimatorController.e_State m_eState = CAnimatorController.e_State.Skill7;

	/************ Function ************/
	public CPlayerSkill_Jcob8_DempseyRoll()
	{
		// Stays false until the Skill7 state is reached.
		m_bNoneBuffMotionEnd = false;
	}

	public override void Start()
	{

	}

	public override void OnDestroy()
	{
		CTriggerManager pTriggerMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		pTriggerMgr.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerAfterEffect));

		CommonOnDestroy();
	}

	override public void Update()
	{
		if(!m_bMotion)
		{
			CAnimatorController.e_State eState = m_pUnit.GetAnimState();
			if(eState == m_eState)
			{
				m_bNoneBuffMotionEnd = true;		// 기본 버프 완료
				m_bMotion = true;
				// Duration is fBaseValue plus the increase for the character's active skill power;
				// e.g. 3 plus 1.5 ends the effect 4.5 seconds later.
				m_fEndTime = Time.time + m_sSkillInfo.fBaseValue + m_sSkillInfo.GetIncrease(m_pUnit.sCharacterInfo.eCharacter, m_pUnit.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, m_sSkillInfo.iIndex));
				
				CSimulationManager pManager = (CSimulationManager)Manager(CManager.EManagerID.MI_SIMULATION_MANAGER);
				pManager.CreateAfterEffect(m_pUnit, 5);

				CTriggerManager pTriggerMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				// Duration float.MaxValue means only OnDestroy removes this trigger.
				pTriggerMgr.CreateTrigger(new CTriggerAfterEffect(Time.time, float.MaxValue, m_pUnit.iIndex, 0.1f, 0.5f));
			}
			else
			{
				m_pUnit.SetAnimState((int)m_eState);
			}
		}
		else
		{
			if(!m_bAttack)
			{
				m_bAttack = true;
			}

			// 지정된 시간동안만!
			if(m_fEndTime < Time.time)
			{
				OnDestroy();
			}
		}
	}

	public override bool Shoot(Ray ray)
	{
		return false;
	}

	// 적중 후 처리
	public override void DamageAfterProcess()
	{
		if(m_pOtherUnit == null)
			return;
	}

	// 히트후 처리
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
	{
		if (m_pOtherUnit == null) return;
	}
}
