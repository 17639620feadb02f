/*
 * Runs a channelled skill, created and started by BodyPress. It plays Skill4, then after a motion
 * delay switches to S_Second4. It alternates S_Second4 and S_Third4 every 1.3 seconds for the loop
 * duration set through SetRepeatCount, then plays S_Fourth4 and waits fAttackInterval. At the end,
 * if the character has positive skill power for this skill, damage accumulated through AddShieldHP
 * becomes a shield entry with an attached effect; otherwise the skill simply tears down. Rolling
 * cancels it at any stage.
 */
using System.Collections.Generic;
using UnityEngine;
using ScottGarland;

public class CPlayerSkill_Sparta3_Drive : CPlayerSkill
{
	/// <summary>
	/// Damage accumulated through AddShieldHP; it is the base from which the shield amount is
	/// computed.
	/// </summary>
	BigInteger biDamage = 0;
	bool m_bOnBuff;

	int m_iStartStage;
	private float m_fEndMotionTime;
	bool m_bEndMotion;
	private float	m_fMotionTime;
	private bool	m_bMotion;

	private float m_fMotionTime2;
	private bool m_bMotion2;
	private float m_fEndTime;
	private float m_fOverTime;

	/// <summary>
	/// Loop duration in seconds. If it is left at 0, the closing motion follows as soon as
	/// S_Second4 is reached.
	/// </summary>
	float fLoopTime = 0;
	/// <summary>
	/// Time of the next S_Second4/S_Third4 flip.
	/// </summary>
	float fRepeatTime = 0;

	private CAnimatorController.e_State m_eState;

	public CPlayerSkill_Sparta3_Drive()
		: base()
	{
	}

	public void AddShieldHP( BigInteger _damage )
	{
		biDamage += _damage;
	}

	public void SetRepeatCount(float fTime)
	{
		// The argument is stored as a duration in seconds, not a count.
		fLoopTime = fTime;
	}

	public override void Start()
	{		
		m_bMotion = false;
		m_eState = CAnimatorController.e_State.Skill4;
	}

	public override void OnDestroy()
	{
		CommonOnDestroy();
	}

	/// <summary>
	/// Becomes true once S_Fourth4 has been requested.
	/// </summary>
	public bool CheckEndRest()
	{
		return m_bEndMotion;
	}

	void OnBuff( CUnit pUnit )
	{
		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

		// Hides any existing strEffect1 child and drops its pending hide trigger, so a repeated
		// buff does not stack visuals.
		short _sVisualIndex = pVisualManager.GetChildIndex(pUnit.sVisualIndex, sSkillLevel.strEffect1);
		if (_sVisualIndex != 0)
		{
			pTriggerManager.RemoveTrigger(_sVisualIndex, typeof(CTriggerSetUseVisual));
			pVisualManager.SetUseVisual(_sVisualIndex, false);
		}

		CVisual pVisual = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect1, false, pUnit.pMove.vPosition, new Quaternion(), false);
		// Index 0 when the effect could not be created; the hide trigger below is still scheduled
		// with it.
		short sVisualIndex = pVisual != null ? pVisual.sVisualIndex : (short)0;
		if (pVisual != null)
		{
			pVisualManager.Attach( pUnit.pVisual.sVisualIndex, sVisualIndex, pUnit.pVisual.pGameObject.name );
			pVisualManager.SetScale( sVisualIndex, m_sSkillLevel.fEffectScale );
		}

		// Hides the effect after fAttackDelay, the same span used for m_fOverTime.
		pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_sSkillLevel.fAttackDelay, 0, sVisualIndex, false));

		if (!pUnit.pPlayerInfo.dicShieldHp.ContainsKey(m_sSkillInfo.iIndex))
			pUnit.pPlayerInfo.dicShieldHp.Add( m_sSkillInfo.iIndex, 0 );

		float fValue = m_sSkillInfo.fBaseValue + m_sSkillInfo.GetIncrease(m_pUnit.sCharacterInfo.eCharacter, m_pUnit.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, m_sSkillInfo.iIndex));
		// The skill value is scaled by 100 and rounded to an integer, then applied over 10000 with
		// BigInteger integer division. Example: fValue 25 gives 2500, and 1000 damage becomes a
		// 250 shield.
		double iValue = CDefine.ToHalfAdjust(fValue * 100f, 0);
		pUnit.pPlayerInfo.dicShieldHp[m_sSkillInfo.iIndex] = biDamage * (int)iValue / 10000;
	}

	void OffBuff( CUnit pUnit )
	{
		if (pUnit.pPlayerInfo.dicShieldHp.ContainsKey(m_sSkillInfo.iIndex))
			pUnit.pPlayerInfo.dicShieldHp.Remove( m_sSkillInfo.iIndex );

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

		short _sVisualIndex = pVisualManager.GetChildIndex(pUnit.sVisualIndex, sSkillLevel.strEffect1);
		if (_sVisualIndex != 0)
		{
			pTriggerManager.RemoveTrigger(_sVisualIndex, typeof(CTriggerSetUseVisual));
			pVisualManager.SetUseVisual(_sVisualIndex, false);
		}

		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		pUIManager.RemoveBuffUnit( pUnit, m_sSkillInfo.iIndex );
	}

	public override void Update()
	{
		if (m_pUnit.pUnitInfo.bRoll)
		{
			OnDestroy();
			return;
		}

		// The buff expires fAttackDelay after it was applied.
		if (m_bOnBuff && m_fOverTime < Time.time)
		{
			OnDestroy();
		}

		if (!m_bMotion )
		{
			if (m_pUnit.GetNextAnimState() == m_eState)
			{
				m_bMotion = true;
				m_fMotionTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
			}
			else
				m_pUnit.SetAnimState((int)m_eState, false);
		}
		else
		{
			// After the motion delay, S_Second4 is requested each frame until the animator reports
			// it. The loop end and first flip are timed from that moment.
			if (!m_bMotion2 && m_fMotionTime < Time.time)
			{
				CAnimatorController.e_State m_eState2 = m_pUnit.GetAnimState();
				if (m_eState2 == CAnimatorController.e_State.S_Second4)
				{
					m_bMotion2 = true;
					m_fEndTime = Time.time + fLoopTime;

					fRepeatTime = Time.time + 1.3f;					
				}
				else
					m_pUnit.SetAnimState((int)CAnimatorController.e_State.S_Second4, false);
			}

			// Example: with fLoopTime 2, one flip happens at about 1.3 seconds and the loop ends
			// at 2 seconds.
			if ( (m_bMotion2) && (fRepeatTime < Time.time) && (m_fEndTime >= Time.time) )
			{
				CAnimatorController.e_State m_eState2 = m_pUnit.GetAnimState();
				fRepeatTime = Time.time + 1.3f;
				if (m_eState2 == CAnimatorController.e_State.S_Second4)
					m_pUnit.SetAnimState((int)CAnimatorController.e_State.S_Third4, false);
				else
					m_pUnit.SetAnimState((int)CAnimatorController.e_State.S_Second4, false);
			}
			
			// The m_fEndMotionTime == 0 check makes the closing motion start only once.
			if ( (m_bMotion2) && (m_fEndTime < Time.time) && (m_fEndMotionTime == 0))
			{
				m_bEndMotion = true;

				// The closing wait is not scaled by animation speed.
				m_fEndMotionTime = Time.time + m_sSkillLevel.fAttackInterval;
				m_pUnit.SetAnimState((int)CAnimatorController.e_State.S_Fourth4, false);
			}

			if ( (m_bEndMotion) && (m_fEndMotionTime < Time.time ) )
			{
				// The shield is granted only when the character's active skill power for this
				// skill is above 0.
				if (m_pUnit.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, m_sSkillInfo.iIndex) > 0)
				{
					m_bOnBuff = true;
					m_fOverTime = Time.time + m_sSkillLevel.fAttackDelay;

					OnBuff(m_pUnit);
					OnDestroy();
				}
				else
					OnDestroy();
			}
		}
	}

	public override bool Shoot(Ray ray)
	{
		return false;
	}

	public override void DamageAfterProcess()
	{
		//최근 타겟을 기준으로 타격, 범위내에 대상이 없다면 타격하지 않음.
		if (m_pOtherUnit == null)
			return;
	}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
	{

	}
}
