/*
 * Runs a looping area-attack skill as a per-frame state machine. After Skill6 plays, the unit
 * turns toward the nearest enemy in range, hops one unit back, and loops the S_Second6/S_Third6
 * pair while circular damage ticks around it at a fixed interval. It then plays S_Fourth6, plus
 * S_Fifth6 for the aliots2 type, each scheduling one delayed area hit and arming HitAfterProcess.
 * When the animator has left every Skill6 state, the unit teleports back to the hop point and the
 * skill ends.
 */
using UnityEngine;

public class CPlayerSkill_Luci6_GuardianRush : CPlayerSkill
{
    #region Default
    /// <summary>
    /// Aim angle after multiplying degrees by CDefine.DEGREE; returned by GetDirection.
    /// </summary>
    private float   m_fDirection;
    /// <summary>
    /// Frame time accumulated between damage ticks; it is compared against fAttackDelay after
    /// scaling by fAnimSpeed.
    /// </summary>
    private float   m_fUpdateTime;
    /// <summary>
    /// Deadlines for requesting S_Second6, requesting S_Third6, and reaching the fifth stage,
    /// respectively.
    /// </summary>
    private float	m_fMotionTime1;
    private float	m_fMotionTime2;
    private float	m_fMotionTime3;
    private bool	m_bMotion;
    private bool	m_bMotion2;
    private bool	m_bMotion3;
    private bool	m_bMotion4;
    private bool	m_bMotion5;
    private bool	m_bAttack;
    /// <summary>
    /// The second/third pair repeats while m_iRepeatCount is below m_iMaxRepeatCount.
    /// </summary>
    private int		m_iRepeatCount;
    private int		m_iMaxRepeatCount;
    private CAnimatorController.e_State m_eState;
    /// <summary>
    /// Arms HitAfterProcess; set only when a finishing stage begins.
    /// </summary>
    private bool	m_bHitAfterProcess;
    /// <summary>
    /// Point one unit behind where the skill began; the end teleport returns the unit here.
    /// </summary>
    private Vector3	m_v3StartPosition;
    /// <summary>
    /// Ticks run only while this is below Time.time. MaxValue keeps them off until S_Second6
    /// starts, and the value returns to MaxValue when the loop ends.
    /// </summary>
    private float   m_fUpdateAttack         = float.MaxValue;
    /// <summary>
    /// Time the repeat loop finished; float.MaxValue until then.
    /// </summary>
    private float   m_fLastAttack           = float.MaxValue;
    #endregion

	// Use this for initialization
	public override void Start () 
    {
        m_fUpdateTime = 0.0f;
        m_bMotion = false;
        m_bAttack = false;

        m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false, 0);

        m_eState = CAnimatorController.e_State.Skill6;

        // With btMotionCount 2, the pair plays three times in total: once, then two repeats.
        m_iMaxRepeatCount = m_sSkillLevel.btMotionCount;

	}
	
	public override void OnDestroy ()
	{
        base.CommonOnDestroy();
	}

	// Update is called once per frame
	public override void Update () 
    {

        // 롤 당하면 삭제
        if ( m_pUnit.pUnitInfo.bRoll )
        {
            // Rolling cancels the skill immediately, with no teleport back.
            OnDestroy();
            return;
        }

        if ( !m_bMotion )
        {
            CAnimatorController.e_State eState = m_pUnit.GetNextAnimState();
            if ( eState == m_eState )
            {
                m_bMotion = true;
                // Delay before the first S_Second6 request; for example, fMotionDelay 0.4 at
                // fAnimSpeed 2 gives 0.2 s.
                m_fMotionTime1 = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
            }
            else
            {
                m_pUnit.SetAnimState((int)m_eState, false);
            }
        }
        else
        {
            if ( !m_bAttack )
            {
                m_bAttack = true;

                CUnitManager pUnitManager = (CUnitManager)this.Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pSearchUnit = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
                Vector3 v3TargetPosition = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);
                if ( null != pSearchUnit )
                {
                    float fSearchDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pSearchUnit.pMove.vPosition);
                    // The enemy is targeted only if within fSearchDistance plus fPlusRange;
                    // otherwise the aim stays straight ahead.
                    if ( fSearchDistance < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange  )
                    {
                        v3TargetPosition = pSearchUnit.pMove.vPosition;
                    }
                }
                v3TargetPosition.y = 0.0f;
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPosition, true);

                m_pUnit.pMove.v2UIPosition = Vector2.zero;

                float fDirection = (360.0f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3TargetPosition.x, v3TargetPosition.z));
                m_fDirection = fDirection * CDefine.DEGREE;


                CTriggerManager pTriggerManager2 = (CTriggerManager)this.Manager(EManagerID.MI_TRIGGER_MANAGER);
                // A 0.1 s hop one unit opposite the facing read here.
                pTriggerManager2.CreateTrigger(new CTriggerMove(Time.time, 0.1f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * -1.0f * 1.0f, true));

                // Saved as the teleport destination, using the same facing as the hop.
                m_v3StartPosition = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * -1.0f * 1.0f;
            }

            CAnimatorController.e_State eCurrentState = m_pUnit.GetAnimState();
            CAnimatorController.e_State eNextState    = m_pUnit.GetNextAnimState();
            // Accumulates even while ticks are off, so a tick can fire on the frame after
            // S_Second6 starts if the delay has already elapsed.
            m_fUpdateTime += Time.deltaTime;
            // Example: fAttackDelay 0.5 at fAnimSpeed 2 fires a tick every 0.25 s of accumulated
            // time.
            if ( m_sSkillLevel.fAttackDelay <= m_fUpdateTime * m_sSkillLevel.fAnimSpeed && m_fUpdateAttack < Time.time )
            {
                m_fUpdateTime = 0.0f;

                CTriggerManager pTriggerManager = (CTriggerManager)this.Manager(EManagerID.MI_TRIGGER_MANAGER);
                // Each tick hits a circle of radius fAttackDistance around the unit's current
                // position.
                pTriggerManager.CreateTrigger(new CTriggerDamageAreaCircle(Time.time, 0.0f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f));
            }

            // Each loop pass requests S_Second6, waits 30% of fEndMotionTime scaled by speed, then
            // requests S_Third6.
            if ( m_fMotionTime1 < Time.time )
            {
                if ( !m_bMotion2 )
                {
                    m_eState = CAnimatorController.e_State.S_Second6;
                    if ( eNextState == m_eState )
                    {
                        m_bMotion2 = true;
                        // Example: fEndMotionTime 1.0 at fAnimSpeed 1.5 waits 0.2 s before
                        // S_Third6.
                        m_fMotionTime2 = Time.time + m_pUnit.fEndMotionTime * 0.3f / m_sSkillLevel.fAnimSpeed;
                        m_fUpdateAttack = Time.time;
                    }
                    else
                    {
                        m_pUnit.SetAnimState((int)m_eState, false);
                    }
                }
                else if ( m_fMotionTime2 < Time.time )
                {
                    if ( !m_bMotion3 )
                    {
                        m_eState = CAnimatorController.e_State.S_Third6;
                        if ( eNextState == m_eState )
                        {
                            m_bMotion3 = true;

                            // Repeat: re-arm the deadline and clear both flags, so the next frames
                            // request S_Second6 again after the delay.
                            if ( m_iRepeatCount < m_iMaxRepeatCount )
                            {
                                m_iRepeatCount++;
                                m_fMotionTime1 = Time.time + m_pUnit.fEndMotionTime * 0.3f / m_sSkillLevel.fAnimSpeed;
                                m_fMotionTime2 = 0.0f;

                                m_bMotion2 = false;
                                m_bMotion3 = false;
                            }
                            else
                            {
                                // Final pass: ticks stop and the loop end time is recorded.
                                m_fUpdateAttack = float.MaxValue;
                                m_fLastAttack = Time.time;
                            }
                        }
                        else
                        {
                            m_pUnit.SetAnimState((int)m_eState, false);
                        }
                    }
                    else
                    {
                        // Animation speed is set back to 1 on every frame from here on.
                        m_pUnit.SetAnimSpeed(1f);
                        if ( !m_bMotion4 )
                        {
                            m_eState = CAnimatorController.e_State.S_Fourth6;
                            if ( eNextState == m_eState )
                            {
                                m_bMotion4 = true;
                                // luci6_GuardianRush arms HitAfterProcess in the fourth stage;
                                // aliots2 arms it in the fifth.
                                if ( m_sSkillInfo.eType == stSkillInfo.e_Type.luci6_GuardianRush )
                                {
                                    m_bHitAfterProcess = true;
                                }
                                // The fifth-stage deadline and the delayed hit both use half of
                                // fEndMotionTime, scaled by fAnimSpeed.
                                m_fMotionTime3 = Time.time + m_pUnit.fEndMotionTime * 0.5f / m_sSkillLevel.fAnimSpeed;

                                float fTime = m_pUnit.fEndMotionTime * 0.5f / m_sSkillLevel.fAnimSpeed;

                                CTriggerManager pTriggerManager = (CTriggerManager)this.Manager(EManagerID.MI_TRIGGER_MANAGER);
                                // The finishing hit is centred on the position captured now, not
                                // where the unit is when it fires.
                                pTriggerManager.CreateTrigger(new CTriggerDamageAreaCircle(Time.time + fTime, 0.0f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f));

                                CUIManager pUIManager = (CUIManager)this.Manager(EManagerID.MI_UI_MANAGER);
                                pUIManager.AddDamageFX(m_sSkillLevel.strEffect1, m_pUnit.pMove.vPosition, m_sSkillLevel.fEffectScale, 2.0f);

                                CSoundManager pSoundManager = (CSoundManager)this.Manager(EManagerID.MI_SOUND_MANAGER);
                                pSoundManager.Play(sSkillLevel.strSound1);
                            }
                            else
                            {
                                m_pUnit.SetAnimState((int)m_eState, false);
                            }
                        }
                        else if( m_sSkillInfo.eType == stSkillInfo.e_Type.aliots2 )
                        {
                            // Only the aliots2 type reaches this fifth stage, and only after the
                            // fourth stage's deadline.
                            if ( m_fMotionTime3 < Time.time )
                            {
                                m_pUnit.SetAnimSpeed(1f);
                                if ( !m_bMotion5 )
                                {
                                    m_eState = CAnimatorController.e_State.S_Fifth6;
                                    if ( eNextState == m_eState )
                                    {
                                        m_bMotion5 = true;
                                        m_bHitAfterProcess = true;

                                        // The fifth-stage hit lands at 80% of fEndMotionTime; for
                                        // example, 1.0 s at speed 2 gives 0.4 s.
                                        float fTime = m_pUnit.fEndMotionTime * 0.8f / m_sSkillLevel.fAnimSpeed;

                                        CTriggerManager pTriggerManager = (CTriggerManager)this.Manager(EManagerID.MI_TRIGGER_MANAGER);
                                        pTriggerManager.CreateTrigger(new CTriggerDamageAreaCircle(Time.time + fTime, 0.0f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f));
                                    }
                                    else
                                    {
                                        m_pUnit.SetAnimState((int)m_eState, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The finishing stage depends on type: aliots2 ends after S_Fifth6, luci6_GuardianRush
            // after S_Fourth6.
            if ( (m_sSkillInfo.eType == stSkillInfo.e_Type.aliots2 && m_bMotion5) || ( m_sSkillInfo.eType == stSkillInfo.e_Type.luci6_GuardianRush && m_bMotion4) )
            {
                // Waits until neither the current nor the next animator state is any of the five
                // Skill6 states.
                if ( eCurrentState != CAnimatorController.e_State.Skill6 &&
                     eNextState    != CAnimatorController.e_State.Skill6 &&
                     eCurrentState != CAnimatorController.e_State.S_Second6 &&
                     eNextState    != CAnimatorController.e_State.S_Second6 &&
                     eCurrentState != CAnimatorController.e_State.S_Third6 &&
                     eNextState    != CAnimatorController.e_State.S_Third6 &&
                     eCurrentState != CAnimatorController.e_State.S_Fourth6 &&
                     eNextState    != CAnimatorController.e_State.S_Fourth6 &&
                     eCurrentState != CAnimatorController.e_State.S_Fifth6 &&
                     eNextState    != CAnimatorController.e_State.S_Fifth6 )
                {

                    CTriggerManager pTriggerManager = (CTriggerManager)this.Manager(EManagerID.MI_TRIGGER_MANAGER);
                    // Zero-duration move back to the saved start point, with a teleport sound and
                    // an effect at both the position read here and the start point.
                    pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, 0.0f, m_pUnit.iIndex, m_v3StartPosition, true));

                    CSoundManager pSoundManager = (CSoundManager)this.Manager(EManagerID.MI_SOUND_MANAGER);
                    pSoundManager.Play("fx_skill_teleport");

                    CUIManager pUIManager = (CUIManager)this.Manager(EManagerID.MI_UI_MANAGER);
                    pUIManager.AddDamageFX("Prefabs/FX/FX_teleport", m_pUnit.pMove.vPosition, 3f, 0f);
                    pUIManager.AddDamageFX("Prefabs/FX/FX_teleport", m_v3StartPosition, 3f, 0f);
                    OnDestroy();
                }
            }
        }
	}

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if ( m_pOtherUnit == null )
        {
            return;
        }
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
    {
        // Hits create an after-process trigger only once a finishing stage has set the flag;
        // loop-phase hits are ignored here.
        if ( !m_bHitAfterProcess )
        {
            return;
        }

        CTriggerManager pTriggerManager = (CTriggerManager)this.Manager(EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.CreateTrigger(new CTriggerSkillAfterProcess(Time.time, 0.0f, m_pUnit.iIndex, m_pOtherUnit.iIndex, v3Point, m_sSkillInfo, m_sSkillLevel));
    }

    public float GetDirection()
    {
        return m_fDirection;
    }

    public float GetLastAttack()
    {
        return m_fLastAttack;
    }
}
