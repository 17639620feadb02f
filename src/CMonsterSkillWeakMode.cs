/*
 * Puts the monster into weak mode for fTime seconds. Start sets bWeakMode and records the start
 * time. Each Update switches a walking unit to idle and otherwise requests the skill animation. On
 * expiry the skill restores walking, clears bWeakMode and destroys itself. Hit extends the
 * duration by fJumpHeight, so fTime 5 and fJumpHeight 1 with two hits lasts 7 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMonsterSkillWeakMode : CMonsterSkill
{
	float m_fCollisionTime														= 0.0f;
	Dictionary<int, float>	m_dicDamageUnit	= new Dictionary<int, float>();				// 대미지 유닛
	float m_fStartTime															= 0.0f;
	CAnimatorController.e_State	m_eState			= new CAnimatorController.e_State();
	UnityEngine.Vector3	m_v3StartPosition	= new UnityEngine.Vector3();
	float m_fDurationTime														= 15.0f;

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillWeakMode()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		m_fStartTime	= UnityEngine.Time.time;
		m_v3StartPosition	= m_pUnit.pMove.vPosition;

		CVisualControl pVisualControl	= (CVisualControl)CClient.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		m_eState	= pVisualControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
		m_fDurationTime	= m_sMonsterSkill.fTime;

		m_pUnit.pMonsterInfo.bWeakMode	= true;
	}


	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
		// 죽고 있다면 넘기기
		if( m_pUnit.pUnitInfo.bDied == true )
		{
			// While the unit is dying, expiry is not checked on those frames and bWeakMode stays
			// true.
			return;
		}

		CAnimatorController.e_State eState	=  m_pUnit.GetAnimState();
		// A walking unit is forced to idle first. The skill animation is requested only from other
		// states, so leaving a walk takes an extra frame before the animation is set.
		if( eState == CAnimatorController.e_State.Walk )
		{
			m_pUnit.Idle(true);
		}
		else
		{
			SetSkillAnimation();
		}

		if( m_fStartTime + m_fDurationTime < UnityEngine.Time.time )
		{
			m_pUnit.pMonsterInfo.eWalkState	= CMonsterInfo.e_WalkState.walk;
			m_pUnit.Walk(true);
			// Within this skill, this is the only place bWeakMode is set back to false.
			m_pUnit.pMonsterInfo.bWeakMode	= false;

			OnDestroy();
		}
	}

	//====================================================================
	//	맞았을때
	//====================================================================
	public void Hit()
	{
		m_fDurationTime	+= m_sMonsterSkill.fJumpHeight;
	}

}
