/*
 * Gives the unit a timed power-up look once its Skill7 animation plays. Update requests Skill7
 * until the animator reports it, then enlarges the unit, its shadow and its mark, tints the shader
 * yellow, grays the card color and starts an afterimage. After fAttackDelay seconds it clears the
 * card color and calls OnDestroy, which restores the scales and removes the afterimage trigger.
 */
using UnityEngine;

// 일정 시간 동안 캐릭터를 키우고 색상을 바꾸며 잔상 효과를 줍니다.

public class CPlayerSkill_Jcob7_Attribute2 : CPlayerSkill
{
	/********** Value *********/
	bool m_bMotion = false;
	bool m_bAttack = false;
	float m_fStartTime = 0;
	CAnimatorController.e_State m_eState = CAnimatorController.e_State.Skill7;


	/************ Function ************/
	public CPlayerSkill_Jcob7_Attribute2()
	{
		// Stays false until the Skill7 state is reached.
		m_bNoneBuffMotionEnd = false;
	}

	public override void Start()
	{
	}

	public override void OnDestroy()
	{
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		// Restores the body to its stored pVisual.v3Scale and the shadow and mark to 1.0, undoing
		// the scaling done in Update.
		pVisualManager.SetScale(m_pUnit.sVisualIndex, m_pUnit.pVisual.v3Scale);
		if(m_pUnit.pObjectShadowVisual != null)
		{
			pVisualManager.SetScale(m_pUnit.pObjectShadowVisual.sVisualIndex, 1.0f);
		}
		
		if(m_pUnit.pObject3v3MarkVisual != null)
		{
			pVisualManager.SetScale(m_pUnit.pObject3v3MarkVisual.sVisualIndex, 1.0f);
		}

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
				m_fStartTime = Time.time;


				// 아랑곳 않고와 비슷하게 커짐
				CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
				// Body scale is multiplied, e.g. fEffectScale 1.3 makes it 30% larger, while
				// shadow and mark are set to fEffectScale directly.
				pVisualManager.SetScale(m_pUnit.sVisualIndex, m_pUnit.pVisual.v3Scale * m_sSkillLevel.fEffectScale);
				if(m_pUnit.pObjectShadowVisual != null)
				{
					pVisualManager.SetScale(m_pUnit.pObjectShadowVisual.sVisualIndex, m_sSkillLevel.fEffectScale);
				}
				
				if(m_pUnit.pObject3v3MarkVisual != null)
				{
					pVisualManager.SetScale(m_pUnit.pObject3v3MarkVisual.sVisualIndex, m_sSkillLevel.fEffectScale);
				}

				CTriggerManager pTriggerMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				pTriggerMgr.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, m_sSkillLevel.fAttackDelay, m_pUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", Color.yellow, "_OutlineColor", Color.yellow));
				pVisualManager.SetShaderCardColor(m_pUnit.sVisualIndex, stCardInfo.e_Color.gray);

				CSimulationManager pManager = (CSimulationManager)Manager(CManager.EManagerID.MI_SIMULATION_MANAGER);
				pManager.CreateAfterEffect(m_pUnit, 5);

				// Duration float.MaxValue keeps the afterimage running until OnDestroy removes it.
				pTriggerMgr.CreateTrigger(new CTriggerAfterEffect(Time.time, float.MaxValue, m_pUnit.iIndex, 0.1f, 0.5f));
			}
			else
			{
				m_pUnit.SetAnimState((int)m_eState);
			}
		}
		else
		{
			// 애니메이션에 의한 게 아니라 종료됨
			if(!m_bAttack)
			{
				m_bAttack = true;
			}

			// Example: fAttackDelay 5 ends the effect on the first frame more than 5 seconds after
			// Skill7 was reached.
			if(m_fStartTime + m_sSkillLevel.fAttackDelay < Time.time)
			{
				CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
				pVisualManager.SetShaderCardColor(m_pUnit.sVisualIndex, stCardInfo.e_Color.none);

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
