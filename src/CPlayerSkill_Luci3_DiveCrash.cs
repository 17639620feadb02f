/*
 * Runs a leap attack. A trigger moves the unit from its spot to a point near the nearest enemy, or
 * straight ahead, with damage at takeoff and landing plus a landing missile, camera shake and
 * vibration. At btLevel above 0, a charge-up first plays animation 63 with two attached slash
 * effects, waits fAttackDelay / fAnimSpeed, schedules btAttackCount damage circles and releases
 * the effects. All jump timing is scheduled once as triggers at absolute times, and
 * m_fGroundAttackTime records the landing so HitAfterProcess forwards only hits from then on.
 * Rolling calls OnDestroy, which removes this unit's pending move, missile and damage triggers.
 */
using UnityEngine;

public class CPlayerSkill_Luci3_DiveCrash : CPlayerSkill
{
	/// <summary>
	/// Defaults only; both are recomputed from fMotionDelay on the launch frame before any trigger
	/// uses them.
	/// </summary>
	float m_fJumpTime = 0.4f;
	float m_fDuration = 0.4f;
	
	bool m_bMotion;		// 모션 실행 중인지	
    bool m_bAttack;		// 공격 중인지

	/// <summary>
	/// Absolute landing time. It stays 0 until launch, which HitAfterProcess treats as not yet
	/// landed.
	/// </summary>
	float m_fGroundAttackTime;
	/// <summary>
	/// Set once the btLevel &gt; 0 charge-up has started, so its animation and effects are started
	/// only once.
	/// </summary>
	bool m_bUpgrade;
    float m_fUpdateTime;

    /// <summary>
    /// Seconds spent outside Skill3 during the second phase; passing 0.2 s ends the skill.
    /// </summary>
    float m_fDelayTime;
    #region Init

	public override void Start()
	{
		m_fUpdateTime = 0;
		m_bMotion = false;
		m_bAttack = false;

        m_bUpgrade = false;
    }

	public override void OnDestroy ()
	{
		CTriggerManager TriMgr = (CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
		// Pending triggers for this unit are removed, so a roll mid-jump cancels the move, the
		// landing damage and the landing missiles. The shake and vibrate removals pass only a
		// type, not this unit's index.
		TriMgr.RemoveTrigger( m_pUnit.iIndex, typeof(CTriggerDamageAreaCircle) );
		TriMgr.RemoveTrigger( typeof(CTriggerShakeCamera) ); 
        TriMgr.RemoveTrigger( typeof(CTriggerVibrate));

		TriMgr.RemoveTrigger( m_pUnit.iIndex, typeof(CTriggerMove) );	
		TriMgr.RemoveTrigger( m_pUnit.iIndex, typeof(CTriggerCreateMissile) );

		CVisualManager VisMgr = (CVisualManager)Manager( CManager.EManagerID.MI_START_INIT );
		CMissileManager MisMgr = (CMissileManager)Manager( CManager.EManagerID.MI_MISSILE_MANAGER );

        if (m_pVisualSlash != null)
        {
            VisMgr.SetUseVisual(m_pVisualSlash.sVisualIndex, false);
            m_pVisualSlash.pTransform.parent = MisMgr.goModelMissile.transform;
        }

        if (m_pVisualSlash2 != null)
        {
            VisMgr.SetUseVisual(m_pVisualSlash2.sVisualIndex, false);
            m_pVisualSlash2.pTransform.parent = MisMgr.goModelMissile.transform;
        }

        CommonOnDestroy();
	}

    /// <summary>
    /// Charge-up slash effects, attached to the unit until the jump phase starts or OnDestroy runs.
    /// </summary>
    CVisual m_pVisualSlash;
    CVisual m_pVisualSlash2;
    #endregion
    
	#region Update
	public override void Update()
	{
		// 구르기 중이면
		if( m_pUnit.pUnitInfo.bRoll )
		{
			OnDestroy();
			return; 
		}

        // Counts from Start, so the charge-up wait includes the frame that began it.
        m_fUpdateTime += Time.deltaTime;

        CAnimatorController.e_State motion = m_pUnit.GetAnimState();
        if ( m_bMotion == false )
		{
            if (0 < m_sSkillLevel.btLevel)
            {
                if (m_bUpgrade)
                {
                    // Example: fAttackDelay 0.6 and fAnimSpeed 1.2 wait 0.5 s. With btAttackCount
                    // 3, the circles then fire 0.6, 0.7 and 0.8 s later around the current spot.
                    if (m_fUpdateTime > m_sSkillLevel.fAttackDelay / m_sSkillLevel.fAnimSpeed)
                    {
                        // m_bMotion is set here without checking the animator for Skill3, so the
                        // jump setup runs on the next frame.
                        m_bMotion = true;

                        CTriggerManager TriMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                        for (byte i = 0; i < m_sSkillLevel.btAttackCount; i++)
                        {
                            TriMgr.CreateTrigger(new CTriggerDamageAreaCircle(Time.time + m_sSkillLevel.fAttackDelay + i * 0.1f, 0, m_pUnit.iIndex, m_pUnit.pMove.vPosition,
                                                                            m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f));
                        }

 
                        m_pUnit.SetAnimState(43, false);

                        CVisualManager VisMgr = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                        CMissileManager MisMgr = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                        
                        // The references are kept after release, so OnDestroy repeats the same
                        // release later.
                        if (m_pVisualSlash != null)
                        {
                            VisMgr.SetUseVisual(m_pVisualSlash.sVisualIndex, false);
                            m_pVisualSlash.pTransform.parent = MisMgr.goModelMissile.transform;
                        }

                        if (m_pVisualSlash2 != null)
                        {
                            VisMgr.SetUseVisual(m_pVisualSlash2.sVisualIndex, false);
                            m_pVisualSlash2.pTransform.parent = MisMgr.goModelMissile.transform;
                        }
                    }
                }
                else
                {
                    // On the first charge-up frame, this plays animation 63 and attaches both
                    // slash effects to the unit's visual.
                    m_pUnit.SetAnimState(63, false);

                    m_bUpgrade = true;

                    CVisualManager VisMgr = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                    m_pVisualSlash = VisMgr.AddNotUseVisual(m_sSkillLevel.strEffect1, false, m_pUnit.pMove.vPosition, default(Quaternion), false);
                    VisMgr.SetParticleScale(m_pVisualSlash.sVisualIndex, m_sSkillLevel.fEffectScale);
                    m_pVisualSlash.pTransform.parent = m_pUnit.pVisual.pTransform;

                    m_pVisualSlash2 = VisMgr.AddNotUseVisual(m_sSkillLevel.strEffect2, false, m_pUnit.pMove.vPosition, default(Quaternion), false);
                    VisMgr.SetParticleScale(m_pVisualSlash2.sVisualIndex, m_sSkillLevel.fEffectScale);
                    m_pVisualSlash2.pTransform.parent = m_pUnit.pVisual.pTransform;
                }
            }
            else if (motion == CAnimatorController.e_State.Skill3)
			{
				m_bMotion = true;
			}
			else
				m_pUnit.SetAnimState( 43, false );
		}
		else
		{
            // 감전상타 끊어주는 처리
            if (motion == CAnimatorController.e_State.S_Second3)
            {
                // Returning skips the launch and the end check for this frame.
                m_pUnit.SetAnimState(43, false);
                return;
            }


			if( m_bAttack == false )
			{
				// Set before the missile lookup, so a missing missile (index 0) returns without
				// jumping and is never retried.
				m_bAttack = true;
					
				CSoundManager SndMgr = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
				SndMgr.PlayMotionSound( m_pUnit.sCharacterInfo.iIndex, "공격1", false);

				CMissileManager MisMgr = (CMissileManager)Manager( CManager.EManagerID.MI_MISSILE_MANAGER );
				stMissileInfo info = MisMgr.GetMissileInfo( m_sSkillLevel.iMissileIndex );
				if( info.iIndex == 0 )
					return;

				// 유닛을 원하는 방향으로 돌린다.
				CUnitManager UntMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
				CUnit pUnit = UntMgr.SearchToNearestEnemy(m_pUnit, false);

				// Same aim rule as the other Luci skills: fSearchDistance ahead, or the nearest
				// enemy within fSearchDistance plus fPlusRange.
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

				// 애니매이션 속도 조절시 동기화 작업처리
				if (m_sSkillLevel.fAnimSpeed < 1)
				{
					if (0 < m_sSkillLevel.btLevel)
					{
						m_fJumpTime = m_sSkillLevel.fMotionDelay / m_pUnit.pCharacter.GetAttackSpeed();
						m_fDuration = m_sSkillLevel.fMotionDelay / m_pUnit.pCharacter.GetAttackSpeed();
					}
					else
					{
						m_fJumpTime = m_sSkillLevel.fMotionDelay / m_pUnit.pCharacter.GetAttackSpeed();
						m_fDuration = m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed * 0.7f;
					}
				}
				else
				{
					// Otherwise both halves are fMotionDelay / fAnimSpeed; fMotionDelay 0.5 at
					// speed 1 lands 1.0 s after launch.
					m_fJumpTime = m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
					m_fDuration = m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
				}

				// 점프 후 착지까지의 시간
				m_fGroundAttackTime = Time.time + m_fJumpTime + m_fDuration;

				// The landing stops 0.5 units short of the aim point. It is offset from the
				// current position along the CalDegree heading in the xz plane and keeps the
				// current y, so an enemy 5.5 away gives a 5-unit move.
				float MoveDist = Vector3.Distance(m_pUnit.pMove.vPosition, v3MyPos) - 0.5F;
				CDefine.fTemp = 360 - CDefine.CalDegree( m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z,
														 v3MyPos.x, v3MyPos.z );

				Vector3 v3MovePos = Vector3.zero;
				v3MovePos.x = -MoveDist * Mathf.Cos(CDefine.fTemp * CDefine.ANGLE_TO_RADIAN) + m_pUnit.pMove.vPosition.x;
				v3MovePos.z =  MoveDist * Mathf.Sin(CDefine.fTemp * CDefine.ANGLE_TO_RADIAN) + m_pUnit.pMove.vPosition.z;
				v3MovePos.y = m_pUnit.pMove.vPosition.y;

				CTriggerManager TriMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				// Takeoff damage hits immediately around the starting spot.
				TriMgr.CreateTrigger(new CTriggerDamageAreaCircle(Time.time, 0, m_pUnit.iIndex, m_pUnit.pMove.vPosition,
	            												  m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f));

				TriMgr.CreateTrigger( new CTriggerShakeCamera( Time.time + m_fJumpTime + m_fDuration, 0, 0.3f, 20, 0.3f, CTriggerShakeCamera.e_ShakeDirection.upDown ) );	 
                if( m_pUnit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq )                    
				    TriMgr.CreateTrigger( new CTriggerVibrate( Time.time + m_fJumpTime + m_fDuration + 0.15f, 0, 100 ) );

				m_pUnit.GetAnimatorUser().PlayRaise();

				// The move starts after m_fJumpTime and lasts m_fDuration, so it ends at
				// m_fGroundAttackTime, when the landing missile, damage and shake fire.
				TriMgr.CreateTrigger(new CTriggerMove(Time.time + m_fJumpTime, m_fDuration, m_pUnit.iIndex, m_pUnit.pMove.vPosition, v3MovePos, true));

				// 브이무브 미사일 생성
				TriMgr.CreateTrigger(new CTriggerCreateMissile(Time.time + m_fJumpTime + m_fDuration, 0, m_pUnit.iIndex,
															  0, v3MovePos, info.iIndex, info.strLaunchSound, m_sSkillInfo.iIndex, 0, string.Empty));

				float fAttackDistance = m_sSkillLevel.fAttackDistance;
				// Missiles with fModelSize above 1 widen the landing damage (fAttackDistance 2 and
				// size 1.5 give 3); smaller sizes never shrink it.
				if (info.fModelSize > 1)
				{
					fAttackDistance = m_sSkillLevel.fAttackDistance * info.fModelSize;
				}
					
                TriMgr.CreateTrigger(new CTriggerDamageAreaCircle(Time.time + m_fJumpTime + m_fDuration, 0, m_pUnit.iIndex, v3MovePos,
                                                                  m_sSkillInfo.iIndex, fAttackDistance, 0.5f));

				// 착지미사일 추가 생성
				if (m_sSkillLevel.iMissileIndex2 != 0)
				{
					info = MisMgr.GetMissileInfo(m_sSkillLevel.iMissileIndex2);
					if (info.iIndex != 0)
					{
						// 착지미사일 방향은 착지점에서 사거리 위치로
						if (m_pUnit.pMove.vPosition.x <= v3MovePos.x)
						{
							v3MovePos = m_pUnit.pMove.vPosition + new Vector3(m_sSkillLevel.fSearchDistance, 0, 0);
						}
						else
						{
							v3MovePos = m_pUnit.pMove.vPosition + new Vector3(-m_sSkillLevel.fSearchDistance, 0, 0);
						}

						CDefine.fTemp = 360 - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z,
														 v3MovePos.x, v3MovePos.z);

						// Rebuilds v3MovePos 20 units from the unit's current position, along the
						// heading to that side point; this second missile also launches at landing
						// time.
						v3MovePos.x = -20 * Mathf.Cos(CDefine.fTemp * CDefine.ANGLE_TO_RADIAN) + m_pUnit.pMove.vPosition.x;
						v3MovePos.z = 20 * Mathf.Sin(CDefine.fTemp * CDefine.ANGLE_TO_RADIAN) + m_pUnit.pMove.vPosition.z;


						// 브이무브 미사일 생성
						TriMgr.CreateTrigger(new CTriggerCreateMissile(Time.time + m_fJumpTime + m_fDuration, 0, m_pUnit.iIndex,
																	  0, v3MovePos, info.iIndex, info.strLaunchSound, m_sSkillInfo.iIndex, 0, string.Empty));
					}
				}
			}

			if( motion != CAnimatorController.e_State.Skill3 )
			{
                // m_fDelayTime only grows while the animator is outside Skill3.
                m_fDelayTime += Time.deltaTime;

                if (m_fDelayTime > 0.2f)
                {
                    // This path calls CommonOnDestroy directly, so the triggers that OnDestroy
                    // would remove stay scheduled.
                    CommonOnDestroy();
                }
			}			
		}			
	}
	#endregion

	#region Special Override
	public override bool Shoot(Ray ray)
	{
		return false;
	}

	public override void DamageAfterProcess()
	{
		if( m_pOtherUnit == null )
			return;
	}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
	{
		// Hits before the landing time, or before any launch, are ignored; later hits are passed
		// on through a CTriggerSkillAfterProcess trigger created now.
		if( Time.time < m_fGroundAttackTime || m_fGroundAttackTime == 0 )			// 뜨고 있는 과정은 스킵
			return;

		CTriggerManager TriMgr = (CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
		TriMgr.CreateTrigger( new CTriggerSkillAfterProcess( Time.time, 0, m_pUnit.iIndex, m_pOtherUnit.iIndex, v3Point, 
															 m_sSkillInfo, m_sSkillLevel ) );	 	
	} 
	#endregion 
}
