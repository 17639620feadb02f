/*
 * Runs a two-phase skill. First, Update keeps requesting the skill animation state until the unit
 * reports it. Then, on the first frame in that state, it aims the unit and schedules a row of
 * missiles, damage circles and camera shakes ahead of it through the missile and trigger managers.
 * m_bMotion and m_bAttack gate the phases so each setup runs once. The skill ends through
 * OnDestroy when the animation leaves the state or the unit starts rolling. The ginger2 type
 * watches Skill2 instead of Skill1 and adds a yellow shader tint trigger that OnDestroy removes.
 */
using UnityEngine;

public class CPlayerSkill_Luci1_TripleShockWave : CPlayerSkill
{
    bool m_bMotion;		// 모션 실행 중인지	
	bool m_bAttack;		// 공격 중인지

	/// <summary>
	/// Animation state the skill waits for and then watches for its end; it is only assigned in
	/// Start.
	/// </summary>
	CAnimatorController.e_State m_eState;

	#region Init

	public override void Start()
	{
		m_bMotion = false;
		m_bAttack = false;

		m_eState = CAnimatorController.e_State.Skill1;
		if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger2)
		{
			m_eState = CAnimatorController.e_State.Skill2;
		}
	}

	public override void OnDestroy ()
	{
		// 버프 및 디버프 연출 효과
		if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger2)
		{
			CTriggerManager TriMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			// The tint trigger is looked up by the unit's visual index, so it is removed even if
			// it is still running.
			TriMgr.RemoveTrigger(m_pUnit.sVisualIndex, typeof(CTriggerUpdateChangeShaderColor));
		}

        CommonOnDestroy();
	}

	#endregion



	#region Update
	public override void Update()
	{
		// 구르기 중이면
		if( m_pUnit.pUnitInfo.bRoll )
		{
			// Rolling ends the skill in either phase.
			OnDestroy();
			return; 
		}

		if( m_bMotion == false )
		{
			CAnimatorController.e_State motion = m_pUnit.GetAnimState();
			if( motion == m_eState )
			{
				m_bMotion = true;

				// 버프 및 디버프 연출 효과
				if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger2)
				{
					CTriggerManager TriMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
					TriMgr.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, 5, m_pUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", Color.yellow, "_OutlineColor", Color.yellow));
				}
			}
			else 
				m_pUnit.SetAnimState( (int)m_eState, false ); 
		}
		else 
		{
			if( m_bAttack == false )
			{
				m_bAttack = true;

				CSoundManager SndMgr = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
				SndMgr.PlayMotionSound( m_pUnit.sCharacterInfo.iIndex, "공격1", false);

				// 유닛을 원하는 방향으로 돌린다.
				CUnitManager UntMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
				CUnit pUnit = UntMgr.SearchToNearestEnemy(m_pUnit, false);

				// The default aim point is fSearchDistance straight ahead. The nearest enemy
				// replaces it only when closer than fSearchDistance plus the player's fPlusRange;
				// with 6 and 1, an enemy 6.5 away is targeted.
				Vector3 v3MyPos = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;
				if( pUnit != null )
				{
					float UnitDist = Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
					if (UnitDist < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange)
					{
						v3MyPos = pUnit.pMove.vPosition;
					}
				}
				v3MyPos.y = 0;
				m_pUnit.SetTargetRotation( m_pUnit.pMove.vPosition, v3MyPos );
				m_pUnit.pMove.v2UIPosition = Vector2.zero;

				CTriggerManager TriMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				CMissileManager MisMgr = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);

				stMissileInfo info = MisMgr.GetMissileInfo( m_sSkillLevel.iMissileIndex );
				// Returning here leaves m_bAttack set, so no missiles are launched on later frames
				// either; only the end-of-animation check keeps running.
				if( info.iIndex == 0 )
					return;

				float RunDist = 0;
				// A zero fAttackDelay falls back to 1, so consecutive waves still get distinct
				// times.
				float fDelayValue = 1;
				if (m_sSkillLevel.fAttackDelay != 0)
				{
					fDelayValue = m_sSkillLevel.fAttackDelay;
				}

				// The base launch offset is 2, or 1 for mike, or 3 for ginger2. The ginger2 check
				// runs last, so it wins even for mike.
				float fLauncTime = 2;
				if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mike)
				{
					fLauncTime = 1;
				}

				// 진저2의 경우 발사 시간 조정
				if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger2)
				{
                    fLauncTime = 3f;
                }

				for (int count = 0; count < m_sSkillLevel.btMissileCount; count++)
				{
					// Each wave sits fAttackDistance + count * fAttackInterval along the current
					// forward. Its missile, damage circle and shake share the time Time.time +
					// (count * fDelayValue + fLauncTime) * fMissileDelay. Example: distance 3,
					// interval 2, delay 1, launch 2 and missile delay 0.2 put three waves at 3, 5
					// and 7 units, arriving 0.4, 0.6 and 0.8 s later.
					RunDist = m_sSkillLevel.fAttackDistance	+ count * m_sSkillLevel.fAttackInterval;
                    MisMgr.CreateMissile(m_pUnit, null, m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * RunDist,
                                         info.iIndex, info.strLaunchSound,
                                         m_sSkillInfo.iIndex, Time.time + (count * fDelayValue + fLauncTime) * m_sSkillLevel.fMissileDelay);

					TriMgr.CreateTrigger(new CTriggerDamageAreaCircle(Time.time + (count * fDelayValue + fLauncTime) * m_sSkillLevel.fMissileDelay,
																	  0, m_pUnit.iIndex, m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * RunDist, 
																	  m_sSkillInfo.iIndex, 2, 0.5f));

					TriMgr.CreateTrigger(new CTriggerShakeCamera(Time.time + (count * fDelayValue + fLauncTime) * m_sSkillLevel.fMissileDelay,
																 0, 0.3f, 20, 0.2f, CTriggerShakeCamera.e_ShakeDirection.leftRight));
					// 처음에만 진동 추가.
					if (count == 0)
					{
						// Vibration is scheduled only for the local user's unit, 0.1 s before the
						// first wave. (count + fLauncTime) matches the wave formula here because
						// count is 0.
						if (m_pUnit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
						{
							TriMgr.CreateTrigger(new CTriggerVibrate(Time.time + (count + fLauncTime) * m_sSkillLevel.fMissileDelay - 0.1f,
															0, 20));
						}
					}
                }
			}

			CAnimatorController.e_State motion = m_pUnit.GetAnimState();
			// Checked every frame after the motion starts, including the launch frame; once the
			// animator leaves m_eState the skill ends.
			if( motion != m_eState )
			{
				OnDestroy(); 
			}
		}			
	}
	#endregion

	#region Special Override
	public override bool Shoot(Ray ray)
	{
		// Always false; all casting work happens in Update.
		return false;
	}

	public override void DamageAfterProcess()
	{
		if( m_pOtherUnit == null )
			return;
	}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
	{
		if( m_pOtherUnit == null )
			return;
	} 
	#endregion 
}
