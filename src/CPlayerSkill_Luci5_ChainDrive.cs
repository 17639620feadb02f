/*
 * Runs a multi-stage dash-and-strike skill as a per-frame state machine. Update first waits for
 * the Skill5 animation, then dashes the unit toward the nearest enemy in range, or straight ahead,
 * through a CTriggerMove. It then steps through S_Second5, S_Third5, S_Fourth5 and, above level 0,
 * S_Fifth5; each stage waits for a Time.time deadline and for the animator to report the requested
 * state. Each confirmed stage calls AttackTime to schedule a weapon-collision window.
 * DamageAfterProcess queues delayed damage per hit and cancels the dash on the first hit, and
 * OnDestroy undoes the dash and the bone changes before the common cleanup.
 */
using UnityEngine;

public class CPlayerSkill_Luci5_ChainDrive : CPlayerSkill
{
    #region Default
    private float   m_fUpdateTime;
    /// <summary>
    /// Time.time deadlines: a stage is requested only after the previous stage's deadline has
    /// passed.
    /// </summary>
    private float	m_fMotionTime2;
    private float	m_fMotionTime3;
    private float	m_fMotionTime4;
    private float	m_fMotionTime5;
    /// <summary>
    /// Each flag is set once the animator's next state matches the requested stage; until then
    /// Update re-requests that stage every frame.
    /// </summary>
    private bool	m_bMotion;	
    private bool	m_bMotion2;
    private bool	m_bMotion3;
    private bool	m_bMotion4;
    private bool	m_bMotion5;
    /// <summary>
    /// Guards the one-time dash setup so it runs only on the first frame after Skill5 is confirmed.
    /// </summary>
    private bool	m_bAttack;
    /// <summary>
    /// The stage currently being requested; Update overwrites it as the combo advances.
    /// </summary>
    private CAnimatorController.e_State m_eState;
    /// <summary>
    /// Set on the first hit, when DamageAfterProcess removes the dash trigger; OnDestroy removes
    /// the dash itself only while this is still false.
    /// </summary>
    private bool	m_bHitAfterProcess;
    /// <summary>
    /// Bone values captured in Start and written back in OnDestroy, since the fifth stage offsets
    /// them.
    /// </summary>
    private Vector3 m_v3BipScale          = Vector3.zero;
    private Vector3 m_v3BipPosition       = Vector3.zero;
    /// <summary>
    /// Time.time of the combo's final stage; stays at float.MaxValue until that stage starts.
    /// </summary>
    private float   m_fLastAttack           = float.MaxValue;
    #endregion
    
	// Use this for initialization
	public override void Start () 
    {
        m_fUpdateTime = 0.0f;
        m_bMotion = false;
        m_bAttack = false;

        // The weapon hitbox stays off until the dash begins; AttackTime later opens it in timed
        // windows.
        m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false, 0);
        
        m_eState = CAnimatorController.e_State.Skill5;

        CVisualManager pVisualManager = (CVisualManager)this.Manager(EManagerID.MI_START_INIT);

        // Snapshots are taken before any change, so OnDestroy can restore the original sword scale
        // and socket position.
        m_v3BipScale    = pVisualManager.GetScaleBip(m_pUnit.sVisualIndex, "sword02");
        m_v3BipPosition = pVisualManager.GetLocalPositionBip(m_pUnit.sVisualIndex, "ArrowSocket2");

	}
	
	public override void OnDestroy ()
	{
        CTriggerManager pTriggerManager = (CTriggerManager)this.Manager(EManagerID.MI_TRIGGER_MANAGER);
        // If a hit already stopped the dash, the move trigger is gone; otherwise an unfinished
        // dash is cancelled here.
        if ( !m_bHitAfterProcess)
        {
            pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));
        }

        CVisualManager pVisualManager = (CVisualManager)this.Manager(EManagerID.MI_START_INIT);
        // Restoring unconditionally also undoes the fifth-stage enlargement.
        pVisualManager.SetScaleBip(m_pUnit.sVisualIndex, "sword02", m_v3BipScale);
        pVisualManager.SetLocalPositionBip(m_pUnit.sVisualIndex, "ArrowSocket2", m_v3BipPosition);

        base.CommonOnDestroy();
	}

	// Update is called once per frame
	public override void Update () 
    {
        // 롤 당하면 삭제
        if ( m_pUnit.pUnitInfo.bRoll )
        {
            // A rolled unit aborts the skill at once; the return keeps the rest of this frame from
            // running after cleanup.
            OnDestroy();
            return;
        }

        m_fUpdateTime += Time.deltaTime;
        if ( !m_bMotion )
        {
            // Stage 1: the skill counts as started only once the animator's next state is Skill5.
            CAnimatorController.e_State eState = m_pUnit.GetNextAnimState();
            if ( eState == m_eState )
            {
                m_bMotion = true;
            }
            else
            {
                // Re-issued every frame until the animator takes the transition.
                m_pUnit.SetAnimState((int)m_eState, false);
            }
        }
        else
        {
            if ( !m_bAttack )
            {
                // One-time setup: opens the weapon hitbox, tags its hits with this skill index,
                // aims, and launches the dash.
                m_bAttack = true;

                m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true, 0);
                m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_sSkillInfo.iIndex);
                // Without a target in range, the dash covers fAttackDistance rather than the
                // search distance used for aiming.
                float fDistance = m_sSkillLevel.fAttackDistance;

                CUnitManager pUnitManager = (CUnitManager)this.Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pSearchUnit = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
                // The fallback aim point is straight ahead at fSearchDistance.
                Vector3 v3TargetPosition = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);
                if ( null != pSearchUnit )
                {
                    float fSearchDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pSearchUnit.pMove.vPosition);
                    // An enemy counts only if it is closer than fSearchDistance plus fPlusRange;
                    // for example, 6 + 2 accepts an enemy at 7.5.
                    if ( fSearchDistance < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange  )
                    {
                        v3TargetPosition = pSearchUnit.pMove.vPosition;
                        // The dash stops one unit short of the enemy: an enemy 7.5 away gives a
                        // 6.5 dash.
                        fDistance = fSearchDistance - 1.0f;
                    }
                }
                // The aim point is flattened to y = 0 before rotating.
                v3TargetPosition.y = 0.0f;
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPosition, true);
                
                m_pUnit.pMove.v2UIPosition = Vector2.zero;

                // Dash duration scales with animation speed: fMotionDelay 0.6 at fAnimSpeed 1.5
                // gives 0.4 s.
                float fTime = m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
                // The end point is built in the shared CDefine scratch fields from the angle 360
                // minus CalDegree, converted by CDefine.DEGREE. x is offset by minus cosine times
                // the distance and z by sine times the distance.
                CDefine.fTemp = (360.0f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3TargetPosition.x, v3TargetPosition.z));
                CDefine.v3Temp = Vector3.zero;
                CDefine.v3Temp.x = -fDistance * Mathf.Cos(CDefine.fTemp * CDefine.DEGREE) + m_pUnit.pMove.vPosition.x;
                CDefine.v3Temp.z =  fDistance * Mathf.Sin(CDefine.fTemp * CDefine.DEGREE) + m_pUnit.pMove.vPosition.z;
                CTriggerManager pTriggerManager = (CTriggerManager)this.Manager(EManagerID.MI_TRIGGER_MANAGER);
                // The dash runs as a trigger, so DamageAfterProcess or OnDestroy can cancel it by
                // removing this unit's CTriggerMove.
                pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, m_pUnit.iIndex, m_pUnit.pMove.vPosition, CDefine.v3Temp, true));

                // The second stage is held back until the dash duration has elapsed.
                m_fMotionTime2 = Time.time + fTime;
                
            }

            // Sampled once per frame; the stage checks below and the end check all use these two
            // values.
            CAnimatorController.e_State eCurrentState = m_pUnit.GetAnimState();
            CAnimatorController.e_State eNextState    = m_pUnit.GetNextAnimState();

            // Nested cascade: a stage is examined only after the previous stage is confirmed and
            // its deadline has passed, so at most one stage advances per frame.
            if ( m_fMotionTime2 < Time.time )
            {
                if ( !m_bMotion2 )
                {
                    m_eState = CAnimatorController.e_State.S_Second5;
                    if ( eNextState == m_eState )
                    {
                        m_bMotion2 = true;
                        // eCurrentState is still the stage being left, so AttackTime keys its
                        // sound and collision state to that stage.
                        AttackTime(eCurrentState);
                        // Stage spacing is fAttackDelay divided by fAnimSpeed; for example, 0.3 /
                        // 1.5 gives 0.2 s.
                        m_fMotionTime3 = Time.time + m_sSkillLevel.fAttackDelay / m_sSkillLevel.fAnimSpeed;
                    }
                    else
                    {
                        m_pUnit.SetAnimState((int)m_eState, false);
                    }
                }
                else if ( m_fMotionTime3 < Time.time )
                {
                    if ( !m_bMotion3 )
                    {
                        m_eState = CAnimatorController.e_State.S_Third5;
                        if ( eNextState == m_eState )
                        {
                            m_bMotion3 = true;
                            AttackTime(eCurrentState);
                            m_fMotionTime4 = Time.time + m_sSkillLevel.fAttackDelay / m_sSkillLevel.fAnimSpeed;
                        }
                        else
                        {
                            m_pUnit.SetAnimState((int)m_eState, false);
                        }
                    }
                    else if ( m_fMotionTime4 < Time.time )
                    {
                        if ( !m_bMotion4 )
                        {
                            m_eState = CAnimatorController.e_State.S_Fourth5;
                            if ( eNextState == m_eState )
                            {
                                m_bMotion4 = true;
                                AttackTime(eCurrentState);
                                // At level 0 the fourth stage is final: it records the last attack
                                // time and sets no fifth deadline.
                                if ( 0 == m_sSkillLevel.btLevel )
                                {
                                    m_fLastAttack = Time.time;
                                }
                                else
                                {
                                    m_fMotionTime5 = Time.time + m_sSkillLevel.fAttackDelay / m_sSkillLevel.fAnimSpeed;
                                }
                            }
                            else
                            {
                                m_pUnit.SetAnimState((int)m_eState, false);
                            }
                        }
                        else if ( 0 < m_sSkillLevel.btLevel )
                        {
                            if ( m_fMotionTime5 < Time.time )
                            {
                                if ( !m_bMotion5 )
                                {
                                    m_eState = CAnimatorController.e_State.S_Fifth5;
                                    if ( eNextState == m_eState )
                                    {
                                        m_bMotion5 = true;
                                        AttackTime(eCurrentState);

                                        m_fLastAttack = Time.time;

                                        CVisualManager pVisualManager = (CVisualManager)this.Manager(EManagerID.MI_START_INIT);
                                        // The fifth stage stretches sword02 by one on y and pushes
                                        // ArrowSocket2 two units along local z; OnDestroy restores
                                        // the saved values.
                                        pVisualManager.SetScaleBip(m_pUnit.sVisualIndex, "sword02", m_v3BipScale + new Vector3(0f, 1f, 0f));
                                        pVisualManager.SetLocalPositionBip(m_pUnit.sVisualIndex, "ArrowSocket2", m_v3BipPosition + new Vector3(0f, 0f, 2f));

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

            // Level 0 ends after the fourth stage; any higher level ends after the fifth.
            if ( ( 0 == m_sSkillLevel.btLevel && m_bMotion4 ) || ( 0 < m_sSkillLevel.btLevel && m_bMotion5 ) )
            {
                // Cleanup waits until neither the current nor the next animator state is any of
                // the five skill states, so the final animation finishes first.
                if ( eCurrentState != CAnimatorController.e_State.Skill5 &&
                     eNextState    != CAnimatorController.e_State.Skill5 && 
                     eCurrentState != CAnimatorController.e_State.S_Second5 &&
                     eNextState    != CAnimatorController.e_State.S_Second5 && 
                     eCurrentState != CAnimatorController.e_State.S_Third5 &&
                     eNextState    != CAnimatorController.e_State.S_Third5 && 
                     eCurrentState != CAnimatorController.e_State.S_Fourth5 &&
                     eNextState    != CAnimatorController.e_State.S_Fourth5 &&
                     eCurrentState != CAnimatorController.e_State.S_Fifth5 &&
                     eNextState    != CAnimatorController.e_State.S_Fifth5 )
                {
                    OnDestroy();
                }
            }
        }
	}

    /// <summary>
    /// Plays a stage sound, then replaces any pending weapon-collision triggers with a new open and
    /// close window measured from now.
    /// </summary>
    private void AttackTime(CAnimatorController.e_State eCurrentState)
    {
        CSoundManager pSoundManager = (CSoundManager)this.Manager(EManagerID.MI_SOUND_MANAGER);
        // Only S_Second5 and S_Third5 have a motion sound here; other states play none.
        if ( CAnimatorController.e_State.S_Second5 == eCurrentState )
        {
            pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "공격1");
        }
        else if ( CAnimatorController.e_State.S_Third5 == eCurrentState )
        {
            pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "공격2");
        }

        // The window's start comes from the character's attack decision data, where zero means
        // unset.
        float fStartTime = m_pUnit.sCharacterInfo.GetAttackStartDecisionTime(0);
        if ( fStartTime == 0.0f )
        {
            // Fallback is 20% of fEndMotionTime; for example, 1.0 s gives 0.2 s, or 0.1 s at
            // fAnimSpeed 2.
            fStartTime = m_pUnit.fEndMotionTime * 0.2f;
        }
        // A zero fAnimSpeed leaves the time unscaled instead of dividing by zero; the end time
        // below does the same.
        if ( 0.0f != m_sSkillLevel.fAnimSpeed )
        {
            fStartTime /= m_sSkillLevel.fAnimSpeed;
        }
        CTriggerManager pTriggerManager = (CTriggerManager)this.Manager(EManagerID.MI_TRIGGER_MANAGER);
        // Removing earlier collision triggers first keeps a previous stage's pending enable or
        // disable from cutting into this window.
        pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerEnableCollision));
        pTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fStartTime, 0.0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, true, (int)eCurrentState));

        float fEndTime = m_pUnit.sCharacterInfo.GetAttackEndDecisionTime(0);
        if ( fEndTime == 0.0f )
        {
            // Fallback closes the window at the full fEndMotionTime.
            fEndTime = m_pUnit.fEndMotionTime;
        }
        if ( 0.0f != m_sSkillLevel.fAnimSpeed )
        {
            fEndTime /= m_sSkillLevel.fAnimSpeed;
        }
        CPlayerInfo pPlayerInfo = m_pUnit.pPlayerInfo;
        // Emptying the hit list means each stage's window starts with no recorded hits.
        pPlayerInfo.lstHitUnitIndex.Clear();
        pTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fEndTime, 0.0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, false));
    }

    public override bool Shoot(Ray ray)
    {

        return false;
    }

    public override void DamageAfterProcess()
    {
        // Does nothing without a recorded other unit.
        if ( m_pOtherUnit == null )
        {
            return;
        }

        CTriggerManager pTriggerManager = (CTriggerManager)this.Manager(EManagerID.MI_TRIGGER_MANAGER);

        // Each reported hit queues extra skill damage on that unit 0.1 s later.
        pTriggerManager.CreateTrigger(new CTriggerSkillDamage(Time.time + 0.1f, 0.0f, m_pUnit.iIndex, m_pOtherUnit.iIndex, m_sSkillInfo.iIndex, 0.5f));

        if ( !m_bHitAfterProcess )
        {
            m_bHitAfterProcess = true;
            // First hit only: the dash stops where it is, and the flag tells OnDestroy the move
            // trigger is already gone.
            pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));
        }

    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
    {
    }
}
