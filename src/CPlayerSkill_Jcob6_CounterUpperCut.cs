/*
 * Runs a counter uppercut as a per-frame state machine over four animation states. Update first
 * plays Skill6, then loops S_Second6 and S_Third6 once per repeat up to btMotionCount, and after
 * the last loop or on a button press sets the attack flag. UpperCut runs each frame and fires
 * once. It turns the unit toward the nearest enemy in range, moves it, launches the missile, and
 * creates the camera shake and area damage triggers. HitAfterProcess then applies the first skill
 * option once per struck unit, and the skill ends once the unit leaves all four states.
 */
using UnityEngine;
using System.Collections.Generic;

// 버튼을 누르면 어퍼컷 모션을 하다가 판정이 됩니다.

public class CPlayerSkill_Jcob6_CounterUpperCut : CPlayerSkill
{
	/********** Value *********/
	float m_fUpdateTime = 0;

	/// <summary>
	/// Time after which the S_Second6 step may start; zeroing it makes the check pass on the next
	/// frame.
	/// </summary>
	float m_fMotionTime1 = 0;
	/// <summary>
	/// Time after which S_Third6 may be requested: the queue time of S_Second6 plus fMotionDelay /
	/// fAnimSpeed.
	/// </summary>
	float m_fMotionTime2 = 0;

	Vector3 m_v3StartPos = Vector3.zero;
	Vector3 m_v3TargetPos = Vector3.zero;

	int iTargetIndex = 0;

	bool m_bMotion	= false;
	bool m_bMotion2	= false;
	bool m_bMotion3	= false;
	bool m_bMotion4	= false;

	/// <summary>
	/// Set by Attack; UpperCut acts on it only once m_iRepeatCount is above zero.
	/// </summary>
	bool m_bAttack	= false;
	/// <summary>
	/// Set once the uppercut has fired; it blocks a second firing and switches Update to the
	/// S_Fourth6 and end checks.
	/// </summary>
	bool m_bDamage	= false;

	/// <summary>
	/// Units already given the hit option, so each gets it only once per cast.
	/// </summary>
	List<int> m_lstTargetIndex = new List<int>();
	bool m_bButtonClick = true;
	bool m_bPrevButtonClick = true;

	CAnimatorController.e_State m_eState = CAnimatorController.e_State.Skill6;

	int m_iRepeatCount = 0;				// UpperCut에서 사용됩니다. 0이면 스킬 발동 안하도록
	int m_iMaxRepeatCount = 0;


	/************ Function ************/
	public CPlayerSkill_Jcob6_CounterUpperCut()
	{

	}

	public override void Start()
	{
		m_fUpdateTime = 0;

		m_bMotion = false;
		m_bAttack = false;

		m_v3TargetPos = Vector3.zero;
		iTargetIndex = 0;

		m_eState = CAnimatorController.e_State.Skill6;
		m_iMaxRepeatCount = m_sSkillLevel.btMotionCount;
	}

	public override void OnDestroy()
	{
		CTriggerManager pTriggerMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		// Move and damage triggers are removed only for this unit, while shake and vibrate
		// triggers are removed by type alone.
		pTriggerMgr.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));
		pTriggerMgr.RemoveTrigger(typeof(CTriggerShakeCamera));
		pTriggerMgr.RemoveTrigger(typeof(CTriggerVibrate));
		pTriggerMgr.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerDamageAreaAngle));

		CommonOnDestroy();
	}

	override public void Update()
	{
		// A roll cancels the skill and clears its triggers.
		if(m_pUnit.pUnitInfo.bRoll)
		{
			OnDestroy();
			return;
		}

		if(!m_bMotion)
		{
			CAnimatorController.e_State eState = m_pUnit.GetNextAnimState();
			if(eState == m_eState)
			{
				m_bMotion = true;
				m_fMotionTime1 = Time.time;
			}
			else
			{
				m_pUnit.SetAnimState((int)m_eState);
			}
		}
		else
		{
			CAnimatorController.e_State eState = m_pUnit.GetAnimState();
			CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();
			m_fUpdateTime += Time.deltaTime;

			if(m_fMotionTime1 < Time.time)
			{
				if(!m_bMotion2)
				{
					m_eState = CAnimatorController.e_State.S_Second6;
					if(eNextState == m_eState)
					{
						m_bMotion2 = true;
						// Example: fMotionDelay 0.6 and fAnimSpeed 1.5 hold S_Third6 back by 0.4
						// seconds.
						m_fMotionTime2 = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
					}
					else
					{
						m_pUnit.SetAnimState((int)m_eState);
					}
				}
				else if(m_fMotionTime2 < Time.time)
				{
					if(!m_bMotion3)
					{
						m_eState = CAnimatorController.e_State.S_Third6;
						if(eNextState == m_eState)
						{
							m_bMotion3 = true;

							// With btMotionCount 2, S_Third6 queues three times: the first two
							// raise the count to 1 and 2 and restart the S_Second6 step, and the
							// third leaves m_bMotion3 set so later frames call Attack.
							if(m_iRepeatCount < m_iMaxRepeatCount)
							{
								m_iRepeatCount ++;					// 1부터 시작함

								// Zero times let the next frame request S_Second6 right away.
								m_fMotionTime1 = 0;
								m_fMotionTime2 = 0;
								m_bMotion2 = false;
								m_bMotion3 = false;
							}
							else
							{
							}
						}
						else
						{
							m_pUnit.SetAnimState((int)m_eState);
						}
					}
					else
					{
						Attack();
					}
				}
			}

			if(m_bDamage && !m_bMotion4)
			{
				// Resets speed so the finishing motion plays at the normal rate.
				m_pUnit.SetAnimSpeed(1);
				m_eState = CAnimatorController.e_State.S_Fourth6;
				if(eNextState == m_eState)
				{
					m_bMotion4 = true;
				}
				else
				{
					m_pUnit.SetAnimState((int)m_eState);
				}
			}

			// Ends the skill only after the uppercut fired and the animator has left, and is not
			// entering, all four skill states; this path calls CommonOnDestroy without the trigger
			// removal done in OnDestroy.
			if(m_bDamage &&
				(eState != CAnimatorController.e_State.Skill6 && eNextState != CAnimatorController.e_State.Skill6) &&			// 첫번째 Anim 패스
				(eState != CAnimatorController.e_State.S_Second6 && eNextState != CAnimatorController.e_State.S_Second6) &&		// 두번째 Anim 패스
				(eState != CAnimatorController.e_State.S_Third6 && eNextState != CAnimatorController.e_State.S_Third6) &&		// 세번째 Anim 패스
				(eState != CAnimatorController.e_State.S_Fourth6 && eNextState != CAnimatorController.e_State.S_Fourth6))		// 네번째 Anim 패스
			{
				CommonOnDestroy();
			}
		}

		CheckButton();
		UpperCut();
	}

	public bool IsPossibleNextAttack()
	{
		return m_bMotion;
	}

	public void Attack()
	{
		m_bAttack = true;
	}

	// 버튼을 누르면
	void CheckButton()
	{
		// Fires Attack only on a change from not pressed to pressed, so holding the button does
		// not repeat it.
		if(m_bPrevButtonClick == false)
		{
			if(m_bButtonClick == true)
			{
				Attack();
			}
		}

		m_bPrevButtonClick = m_bButtonClick;
	}

	void UpperCut()
	{
		if (!m_bAttack)
			return;

		// With btMotionCount 0 the count never rises, so the uppercut never fires.
		if(m_iRepeatCount == 0)			// 0이면 발동 안하도록
			return;

		if(!m_bDamage)
		{
			m_fMotionTime1 = 0;
			m_fMotionTime2 = 0;
			// Setting every motion flag stops Update from sequencing the earlier states again.
			m_bMotion = true;
			m_bMotion2 = true;
			m_bMotion3 = true;
			m_bDamage = true;

			m_eState = CAnimatorController.e_State.S_Fourth6;
			m_pUnit.SetAnimState((int)m_eState);

			// +++++ 스킬 날릴 방향을 구합니다.
			CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			CUnit pTargetUnit = pUnitMgr.SearchToNearestEnemy(m_pUnit, false, true);

			// Default aim is fSearchDistance straight ahead. The nearest enemy's position replaces
			// it only if that enemy is closer than fSearchDistance plus fPlusRange, e.g. 5 plus 1
			// means under 6 units.
			Vector3 v3TargetPos = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;
			if(pTargetUnit != null)
			{
				float fDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pTargetUnit.pMove.vPosition);

				// 공용 패시브 영향으로 추가된 스킬 거리만큼 사거리 증가 fPlusRange
				if(fDistance < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange)		// 어퍼컷 타겟 검색 사거리
				{
					// Passed to the damage trigger; stays 0 when no enemy is in range.
					iTargetIndex = pTargetUnit.iIndex;
					v3TargetPos = pTargetUnit.pMove.vPosition;
				}
			}
			// Flattens the aim point to ground height.
			v3TargetPos.y = 0;

			m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPos, true); // 방향을 돌립니다.
			m_pUnit.pMove.v2UIPosition = Vector2.zero;

			// Origin later passed to CTriggerSkillHitAfterOption.
			m_v3StartPos = m_pUnit.pMove.vPosition;
			m_v3TargetPos = v3TargetPos;				// 스킬 원점에서 y값을 0으로 해서 남은 Distance만큼 전진합니다.

			// 뒤로 밀리는 정도에요.
			float fPushPower = m_sSkillLevel.fAttackDistance; // 위력

			float fHitStartTime = m_sSkillLevel.fMotionDelay;
			
			// Angle from CalDegree between the unit and the aim point. It becomes a point
			// fPushPower away from the unit, and the move trigger covers that distance over
			// fMotionDelay seconds.
			CDefine.fTemp = 360 - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3TargetPos.x, v3TargetPos.z);

			CDefine.v3Temp = Vector3.zero;
			CDefine.v3Temp.x = (-fPushPower * Mathf.Cos(CDefine.fTemp * CDefine.fDeg2Rad) + m_pUnit.pMove.vPosition.x);
			CDefine.v3Temp.z = ((fPushPower) * Mathf.Sin(CDefine.fTemp * CDefine.fDeg2Rad) + m_pUnit.pMove.vPosition.z);
			
			CTriggerManager pTriggerMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			pTriggerMgr.CreateTrigger(new CTriggerMove(Time.time, fHitStartTime, m_pUnit.iIndex, m_pUnit.pMove.vPosition, CDefine.v3Temp, true));

			
			// === 미사일 날림

			CMissileManager pMissileMgr = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
			stMissileInfo stMissile = pMissileMgr.GetMissileInfo(m_sSkillLevel.iMissileIndex);
			// Index 0 means no missile. The return skips the missile, shake and damage triggers,
			// and since m_bDamage is already set the uppercut is not retried.
			if(stMissile.iIndex == 0)
			{
				return;
			}


			pMissileMgr.CreateMissile(m_pUnit, null, m_v3TargetPos, stMissile.iIndex, stMissile.strLaunchSound, m_sSkillInfo.iIndex, Time.time);


			// === 카메라 흔들기 SkillInfo에 있던 내용

			pTriggerMgr.CreateTrigger(new CTriggerShakeCamera(Time.time + m_sSkillLevel.fAttackInterval, 0.0f, 0.3f, 20, 0.2f, CTriggerShakeCamera.e_ShakeDirection.leftRight));
			
			// === 충돌 트리거

			pTriggerMgr.CreateTrigger(new CTriggerDamageAreaAngle(Time.time, m_sSkillLevel.fAttackInterval,
				m_pUnit.iIndex,
				m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, m_sSkillLevel.fAttackAngle, iTargetIndex, 1.0f, true, 0, m_sSkillLevel.fAttackDelay, 0));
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

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
	{
		if(m_pOtherUnit == null)
			return;

		// Only a unit not yet in the list gets the option trigger, built from the first entry of
		// each option list.
		if(m_lstTargetIndex.Exists(delegate (int value) {return m_pOtherUnit.iIndex == value;}) == false)
		{
			m_lstTargetIndex.Add(m_pOtherUnit.iIndex);

			// 미사일 시전자는 m_v3StartPos를 원점으로 하여 처리합니다.
			CTriggerManager pTriggerMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			pTriggerMgr.CreateTrigger(new CTriggerSkillHitAfterOption(Time.time, 0, m_pOtherUnit.iIndex, m_pUnit.iIndex,
				m_sSkillLevel.lstOption[0], m_sSkillLevel.lstOptionTime[0], m_v3StartPos, m_sSkillLevel.lstOptionValue[0], m_sSkillInfo.iIndex));
		}
	}
}
