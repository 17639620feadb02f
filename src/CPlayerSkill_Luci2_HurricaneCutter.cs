/*
 * Moves the unit's own transform through a two-way dash. After the Skill2 animation starts, a
 * 0.7-second delay passes. Then one frame aims the unit, attaches two slash effects to it and
 * creates a first damage circle. Every later frame steps the transform by a heading computed from
 * its position and m_v3TargetPosition, snaps it to the nav mesh and repeats damage on a timer. The
 * target switches back to the start point halfway through m_fMoveMaxTime. The skill ends when the
 * animation leaves Skill2 or a UI element is active, and OnDestroy detaches and releases both
 * effects.
 */
using UnityEngine;

public class CPlayerSkill_Luci2_HurricaneCutter : CPlayerSkill
{
    /// <summary>
    /// Time since the last periodic damage tick; it only advances after the 0.7 s delay.
    /// </summary>
    float m_fUpdateTime;
	bool m_bMotion;		// 모션 실행 중인지	
    bool m_bAttack;		// 공격 중인지

	CVisual m_pVisualSlash;
    CVisual m_pVisualSlash2;

	/// <summary>
	/// Start and turn-back points of the dash, captured on the attack frame.
	/// </summary>
	Vector3 m_v3StartPosition = Vector3.zero;
    Vector3 m_v3TargetPosition = Vector3.zero;
    float   m_fMoveMaxTime = 4.3f;          // 이동시간
    /// <summary>
    /// Time since the Skill2 motion was first seen; it drives both the 0.7 s delay and the halfway
    /// switch of the target.
    /// </summary>
    float   m_fMoveUpdateTime = 0;

    #region Init

	public override void Start()
	{
        m_fUpdateTime = 0;
		m_bMotion = false;
		m_bAttack = false;
    }

	public override void OnDestroy ()
	{
		// Both slash visuals are released to the visual manager and re-parented under the missile
		// model root, so they no longer move with the unit.
		CVisualManager VisMgr = (CVisualManager)Manager( CManager.EManagerID.MI_START_INIT );
		CMissileManager MisMgr = (CMissileManager)Manager( CManager.EManagerID.MI_MISSILE_MANAGER );

		if( m_pVisualSlash != null )
		{
			VisMgr.SetUseVisual( m_pVisualSlash.sVisualIndex, false );
			m_pVisualSlash.pTransform.parent = MisMgr.goModelMissile.transform;
		}

        if (m_pVisualSlash2 != null)
        {
            VisMgr.SetUseVisual(m_pVisualSlash2.sVisualIndex, false);
            m_pVisualSlash2.pTransform.parent = MisMgr.goModelMissile.transform;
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
			OnDestroy();
			return; 
		}

        if (m_bMotion == false)
        {
            CAnimatorController.e_State motion = m_pUnit.GetAnimState();
            if (motion == CAnimatorController.e_State.Skill2)
            {
                m_bMotion = true;
            }
            else
                m_pUnit.SetAnimState(42, false);
        }
        else
        {
            m_fMoveUpdateTime += Time.deltaTime;

            // 0.7초 딜레이 타임을 준다.
            if (m_fMoveUpdateTime > 0.7f)
            {
                if (m_bAttack == false)
                {
                    // Runs once; later frames go straight to the movement code.
                    m_bAttack = true;

                    CSoundManager SndMgr = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                    SndMgr.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "공격1", false);

                    // 유닛을 원하는 방향으로 돌린다.
                    CUnitManager UntMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                    CUnit pUnit = UntMgr.SearchToNearestEnemy(m_pUnit, false);
                    if (pUnit != null)
                    {
                        // Unlike the other Luci skills, the unit turns only when the enemy is
                        // within fSearchDistance, with no fPlusRange bonus and no fallback
                        // direction.
                        if (Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition) < m_sSkillLevel.fSearchDistance)
                        {
                            m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
                            m_pUnit.pMove.v2UIPosition = Vector2.zero;
                        }
                    }

                    CVisualManager VisMgr = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                    // Both effects are parented to the unit's visual so they travel with it during
                    // the dash; OnDestroy undoes this.
                    m_pVisualSlash = VisMgr.AddNotUseVisual(m_sSkillLevel.strEffect1, false, m_pUnit.pMove.vPosition, default(Quaternion), false);
                    VisMgr.SetParticleScale(m_pVisualSlash.sVisualIndex, m_sSkillLevel.fEffectScale);

                    m_pVisualSlash.pTransform.parent = m_pUnit.pVisual.pTransform;

                    m_pVisualSlash2 = VisMgr.AddNotUseVisual(m_sSkillLevel.strEffect2, false, m_pUnit.pMove.vPosition, default(Quaternion), false);
                    VisMgr.SetParticleScale(m_pVisualSlash2.sVisualIndex, m_sSkillLevel.fEffectScale);
                    m_pVisualSlash2.pTransform.parent = m_pUnit.pVisual.pTransform;

                    CTriggerManager TriMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                    TriMgr.CreateTrigger(new CTriggerDamageAreaCircle(Time.time, 0, m_pUnit.iIndex, m_pUnit.pMove.vPosition,
                                                                      m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f));

                    m_v3StartPosition = m_pUnit.pVisual.pTransform.position;
                    // The second point is 10 units along the unit's forward at this frame.
                    m_v3TargetPosition = m_v3StartPosition + m_pUnit.pVisual.pTransform.forward * 10.0f;
                }

                // With m_fMoveMaxTime at 4.3, the target stays ahead until 2.15 s after the motion
                // starts (1.45 s of movement after the delay), then becomes m_v3StartPosition.
                // Nothing restores it afterwards.
                if (m_fMoveUpdateTime < m_fMoveMaxTime / 2)
                {
                }
                else
                    m_v3TargetPosition = m_v3StartPosition;

                const int RESERVATIONMOVE_MOVE_PRIORITY = 96;
                // Sets the nav agent avoidance priority to 96 while the transform is moved
                // directly.
                m_pUnit.NavMeshAgentAvoidancePriority(RESERVATIONMOVE_MOVE_PRIORITY);

                Vector3 v3MovePosition = m_pUnit.pVisual.pTransform.position;

                float angle = 360 - CDefine.CalDegree(v3MovePosition.x, v3MovePosition.z,
                                              m_v3TargetPosition.x, m_v3TargetPosition.z);
                float rad = angle * CDefine.ANGLE_TO_RADIAN;
                // Each step is deltaTime * 3.5, so 3.5 units per second regardless of the distance
                // left; there is no arrival check.
                v3MovePosition.x = v3MovePosition.x - Time.deltaTime * 3.5f * Mathf.Cos(rad);
                v3MovePosition.z = v3MovePosition.z + Time.deltaTime * 3.5f * Mathf.Sin(rad);

                // Snaps the step to the nearest nav mesh point within 100 units over all areas; if
                // none is found, the raw step is used.
                if (UnityEngine.AI.NavMesh.SamplePosition(v3MovePosition, out CDefine.pNavMeshHit, 100, -1))
                {
                    v3MovePosition = CDefine.pNavMeshHit.position;
                }

                m_pUnit.pVisual.pTransform.position = v3MovePosition;

                m_fUpdateTime += Time.deltaTime;

                // Ticks scale with fAnimSpeed: fAttackDelay 0.5 and fAnimSpeed 1.25 tick every 0.4
                // s. Resetting to 0 drops any frame overshoot.
                if (m_sSkillLevel.fAttackDelay <= m_fUpdateTime * m_sSkillLevel.fAnimSpeed)
                {
                    m_fUpdateTime = 0;

                    CTriggerManager TriMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                    // Each tick damages around the unit's position at that moment.
                    TriMgr.CreateTrigger(new CTriggerDamageAreaCircle(Time.time, 0, m_pUnit.iIndex, m_pUnit.pMove.vPosition,
                                                                      m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f));
                }
            }

			CUIManager UIMgr = (CUIManager)Manager( CManager.EManagerID.MI_UI_MANAGER );
			CAnimatorController.e_State motion = m_pUnit.GetAnimState();
			// This end check runs every frame after the motion starts, even during the 0.7 s
			// delay; the GoGo_set UI being active also ends the skill.
			if( motion != CAnimatorController.e_State.Skill2 || UIMgr.pGamePlayUI.GetActiveUI("GoGo_set"))
			{
				// Forces Idle before cleanup, since the skill can end while Skill2 is still
				// playing.
				m_pUnit.SetAnimState( (int)CAnimatorController.e_State.Idle, true );  
				OnDestroy(); 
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
		if( m_pOtherUnit == null )
			return;

		// Only the mizar1 type adds a buff icon to the hit unit, ending fAttackInterval seconds
		// from now and passing fAttackAngle as the last argument.
		if( m_sSkillInfo.eType == stSkillInfo.e_Type.mizar1 )
		{
			CUIManager UIMgr = (CUIManager)Manager( CManager.EManagerID.MI_UI_MANAGER );
			UIMgr.AddBuffUnit( m_pOtherUnit, m_sSkillInfo.iIndex, m_sSkillInfo.strIcon, 
							   Time.time + m_sSkillLevel.fAttackInterval, m_sSkillLevel.fAttackAngle ); 			
		}				
	} 
	#endregion 
}
