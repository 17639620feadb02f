/*
 * Monster skill behaviours, each a CMonsterSkill subclass whose Start runs once to pick a target
 * and animation and whose Update runs every frame as a small state machine of boolean flags,
 * ending the skill with OnDestroy. The rush variants compute a point fRushDistance away from the
 * nearest enemy, at an angle derived from CalDegree, and run the unit there with weapon collision
 * on. They stop on arrival, when the optional fTime limit runs out, or on a hit. The Disappear
 * variants then queue a CTriggerRemoveUnitAddRemoveCount trigger for the unit. Several methods
 * share the static scratch fields CDefine.fTemp, v3Temp and pNavMeshHit, so their values only hold
 * within the call that wrote them.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// 몬스터사용 레쉬.
/// </summary>
public class CMonsterSkillRush : CMonsterSkill
{
    /// <summary>
    /// Time the skill began, checked against m_sMonsterSkill.fTime for the rush timeout.
    /// </summary>
    private float m_fStartTime;
    /// <summary>
    /// Set once the weapon collision has been turned on, so that it is enabled only the first time
    /// the unit reaches the Run state.
    /// </summary>
    private bool m_bWeapon;


    /// <summary>
    /// Becomes true when the rush ends (arrival, timeout or a stun hit), which stops the
    /// run-and-check block from running again.
    /// </summary>
    private bool m_bBounce;

    /// <summary>
    /// Phase flags: the first is set when the animator reaches m_eState, the second when both the
    /// current and the next state have left it.
    /// </summary>
    private bool m_bAttackReadyMotion;
    private bool m_bAttackReadyEndMotion;

    /// <summary>
    /// Wind-up animation played before the rush, taken from strAnimation.
    /// </summary>
    private CAnimatorController.e_State m_eState;

    /// <summary>
    /// While true, the nav agent stays as it is until fDelayTime2 has passed.
    /// </summary>
    private bool m_bLie;//bounce자고 있는거.
    private float fDelayTime2;

    /// <summary>
    /// m_v3Target is the NavMesh-snapped destination and m_v3CalcTarget the raw computed point,
    /// compared later to spot a snap that moved the target.
    /// </summary>
    private Vector3 m_v3Target;
    private Vector3 m_v3CalcTarget;
    /// <summary>
    /// Fixed origin for recomputing the rush angle when btRushLead is 0.
    /// </summary>
    private Vector3 m_v3StartPosition;
    /// <summary>
    /// Works out the wind-up state and the first rush target; if there is no live enemy it returns
    /// early, leaving both targets at Vector3.zero.
    /// </summary>
    public override void Start()
    {
        m_v3StartPosition = m_pUnit.pMove.vPosition;

        CVisualControl pControl = (CVisualControl)CSingleton<CClient>.Instance.Control(
        CControl.EControlID.CI_VISUAL_CONTROL);

        m_eState = pControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
        // An Idle result is treated as a missing animation and is replaced by mon_attackready.
        if (m_eState == CAnimatorController.e_State.Idle)
        {
            m_eState = CAnimatorController.e_State.mon_attackready;
        }


        m_fStartTime = Time.time;

        CUnitManager pManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pEnemyUnit = pManager.SearchToNearestEnemy(m_pUnit);
        if (pEnemyUnit == null)
            return;
        if (pEnemyUnit.pUnitInfo == null)
            return;
        if (pEnemyUnit.pUnitInfo.bDied == true)
            return;

        m_pUnit.pMonsterInfo.iFollowTargetIndex = pEnemyUnit.iIndex;

        // The angle is in degrees, taken as 360 minus CalDegree of the monster and enemy positions
        // on the XZ plane.
        CDefine.fTemp = 360.0f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x,
            m_pUnit.pMove.vPosition.z,
            pEnemyUnit.pMove.vPosition.x,
            pEnemyUnit.pMove.vPosition.z
            );


        CDefine.v3Temp = Vector3.zero;
        // For example, with fTemp 180 and fRushDistance 4 the cosine is -1 and the sine is 0, so
        // the target is (enemy.x + 4, enemy.z); with fTemp 90 it is (enemy.x, enemy.z + 4).
        CDefine.v3Temp.x = -sMonsterSkill.fRushDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.x;
        CDefine.v3Temp.z = sMonsterSkill.fRushDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.z;




        m_v3CalcTarget = CDefine.v3Temp;

        // Snaps the point onto the NavMesh within 100 units over all areas; if sampling fails,
        // m_v3Target keeps its previous value.
        if (NavMesh.SamplePosition(CDefine.v3Temp, out CDefine.pNavMeshHit, 100.0f, -1))
            m_v3Target = CDefine.pNavMeshHit.position;

    }

    /// <summary>
    /// Runs in order: the wind-up, waiting for the wind-up to finish, then the rush, the lie timer
    /// and finally the return to normal movement. Each early phase returns, so only one phase runs
    /// per frame.
    /// </summary>
    public override void Update()
    {
        // Always true; the comparisons below against it simply test for true.
        bool bReturn = true;
        // A dead unit does nothing here, and the skill does not end itself.
        if (m_pUnit.pUnitInfo.bDied == true)
            return;

        // The state is requested every frame until the animator reports it; only then does the
        // unit turn toward the target.
        if (m_bAttackReadyMotion == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if (eState == m_eState)
            {
                m_bAttackReadyMotion = true;
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, m_v3Target, false);
            }
            else
                m_pUnit.SetAnimState((int)m_eState, true);
            return;
        }

        // Waits until neither the current nor the next animator state is the wind-up, so the rush
        // starts only after the transition out of it.
        if (m_bAttackReadyEndMotion == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            CAnimatorController.e_State eState2 = m_pUnit.GetNextAnimState();
            if (eState != m_eState && eState2 != m_eState)
            {
                m_bAttackReadyEndMotion = true;
            }
            return;
        }


        // Runs each frame until m_bBounce is set; with no live enemy it returns before the lie
        // timer below.
        if (m_bBounce == false)
        {
            CUnitManager pManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

            CUnit pEnemyUnit = pManager.SearchToNearestEnemy(m_pUnit);
            if (pEnemyUnit == null)
                return;
            if (pEnemyUnit.pUnitInfo == null)
                return;
            if (pEnemyUnit.pUnitInfo.bDied == true)
                return;

            m_pUnit.pMonsterInfo.iFollowTargetIndex = pEnemyUnit.iIndex;

            // The angle comes from the fixed start position, not the unit's current one, while the
            // enemy's current position is used, so the target moves with the enemy along a stable
            // line.
            if(sMonsterSkill.btRushLead == 0)//clint type 0번 고정방향으로.
            {
                //계속 방향 갱신해준다. 
                CDefine.fTemp = 360.0f - CDefine.CalDegree(m_v3StartPosition.x,
                    m_v3StartPosition.z,
                   pEnemyUnit.pMove.vPosition.x,
                    pEnemyUnit.pMove.vPosition.z
                    );

                
                CDefine.v3Temp = Vector3.zero;
                CDefine.v3Temp.x = -sMonsterSkill.fRushDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.x;
                CDefine.v3Temp.z = sMonsterSkill.fRushDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.z;




                m_v3CalcTarget = CDefine.v3Temp;

                if (NavMesh.SamplePosition(CDefine.v3Temp, out CDefine.pNavMeshHit, 100.0f, -1))
                    m_v3Target = CDefine.pNavMeshHit.position;

            }


            // Run speed state must be set before Walk so the unit moves at run pace toward the
            // target.
            m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;
            

            m_pUnit.SetDestination(m_v3Target);
            m_pUnit.Walk(true);

            

            // Weapon collision waits for the Run animation, so no hit counts during the wind-up
            // tail; it is tagged with this skill's m_iIndex for damage.
            if(m_bWeapon == false)
            {
                CAnimatorController.e_State eState2 = m_pUnit.GetAnimState();

                if (eState2 ==  CAnimatorController.e_State.Run)
                {
                    m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true);

                    m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_iIndex);//m_pUnit.iSkillIndex 0 is for itself deal. and m_sSkill.iIndex == 0 is really 0

                    m_bWeapon = true;
                }
            }

            bool bCheckPosition = false;
            CAIManager pAIManager = (CAIManager)(Manager(CManager.EManagerID.MI_AI_MANAGER));

            //깨구리가 공격했을때 이동하지 않고 계속 plane 적인 를 때리는 문제가 있어서 코딩함. 2021.03.26
            m_pUnit.NavMeshAgentEnable(true);
            // Ends the rush on arrival or on a timeout; an fTime of 0 turns off the timeout. For
            // example, a start at 10 s with fTime 2 ends the rush on the first frame after 12 s.
            if (pAIManager.ArrivalDestination(m_pUnit, default(Vector3)) || ((m_sMonsterSkill.fTime != 0) && (m_fStartTime + m_sMonsterSkill.fTime < Time.time)))
            {
                m_bBounce = true;
                m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);

                m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.walk;
                m_pUnit.Walk(true);

                m_bLie = true;
                // Setting the delay to now clears m_bLie on the next frame, because the check
                // below uses a strict less-than.
                fDelayTime2 = Time.time;

                // bCheckPosition is set when the unit's position differs in 2D from its nearest
                // NavMesh point, meaning it ended off the mesh.
                if(NavMesh.SamplePosition(m_pUnit.pMove.vPosition, out CDefine.pNavMeshHit, 100.0f, -1))
                {
                    Vector3 v3BasedPosition = CDefine.pNavMeshHit.position;

                    if(CDefine.IsSame2D(m_pUnit.pMove.vPosition, v3BasedPosition) == false)
                        bCheckPosition = true;
                }
            }

            CCollisionProcess pProcess = m_pUnit.GetCCollisionProcess(CCollisionProcess.e_CollisionPart.WEAPON);
            
            // True only when the weapon collision process exists and IsHit reports a unit hit.
            bool bIsHit = pProcess != null && pProcess.IsHit(
                CCollisionProcess.cHitInfo.e_Type.unit,
                0) == bReturn;

            // True only after the rush has ended and the NavMesh snap had moved the target, so an
            // arrival at a shifted target can also trigger the stun branch in the same frame.
            bool bCheckTarget = CDefine.IsSame2D(m_v3Target, m_v3CalcTarget) == false && m_bBounce == bReturn;

            // With any other btRushType the rush ends without the stun and missile below.
            if(sMonsterSkill.btRushType == 0)//적중시멈춤.
            {
                if (bIsHit || bCheckTarget || bCheckPosition)
                {
                    m_bBounce = true;
                    m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);

                    m_pUnit.SetAnimState((int)CAnimatorController.e_State.mon_fall_start, true);
                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

                    // Queues the stun-star effect now, a change to mon_standing_108 after 1 s, and
                    // an immediate camera shake.
                    pTriggerManager.CreateTrigger(new CTriggerAddStunStar(Time.time, 0, m_pUnit.iIndex, "Prefabs/FX/FX_Star", 1.0f, string.Empty, 1.0f));
                    pTriggerManager.CreateTrigger(new CTriggerAnimStateChange(Time.time + 1.0f, 0, m_pUnit.iIndex, (int)CAnimatorController.e_State.mon_standing_108, true));
                    pTriggerManager.CreateTrigger(new CTriggerShakeCamera(Time.time, 0, 0.3f, 20.0f, 0.3f, CTriggerShakeCamera.e_ShakeDirection.leftRight));

                    m_bLie = true;
                    // Holds the lie for 0.8 s before the nav agent is turned off.
                    fDelayTime2 = Time.time + 0.8f;

                    // The missile is aimed at the enemy's position found this frame.
                    LaunchMissile(pEnemyUnit.pMove.vPosition);//여따가 한다.
                }

            }

        }
        // Once the delay has passed, the nav agent is turned off while the fall and stand
        // animations play.
        if (m_bLie == true && fDelayTime2 < Time.time)
        {
            m_bLie = false;
            m_pUnit.NavMeshAgentEnable(false);
        }
        // Finishes only when the animator is back in Idle, Walk or Run, after the stun animations
        // have played out.
        if(m_bLie == false && m_bBounce == true)
        {
            CAnimatorController.e_State eState2 = m_pUnit.GetAnimState();
            if (eState2 == CAnimatorController.e_State.Idle || eState2 == CAnimatorController.e_State.Walk || eState2 == CAnimatorController.e_State.Run)
            {
                m_pUnit.NavMeshAgentEnable(true);
                m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.walk;
                // Destination is set to the current position so the unit stops where it is before
                // normal AI takes over.
                m_pUnit.SetDestination(m_pUnit.pMove.vPosition);

                CAIManager pAIManager = (CAIManager)(Manager(CManager.EManagerID.MI_AI_MANAGER));
                pAIManager.UpdatePath(m_pUnit);//periperi변수들 초기화되니까 업댓해준다.

                m_pUnit.Walk(true);
                // Ends the skill; after this the rush fields are no longer used.
                OnDestroy();
            }
        }

    }

}

/// <summary>
/// 몬스터소환.
/// </summary>

public class CMonsterSkillWaveInvoke : CMonsterSkill
{
    /// <summary>
    /// m_eStartState is the animation the skill waits on; m_bAnimStart is set once the animator has
    /// entered it.
    /// </summary>
    private CAnimatorController.e_State m_eStartState;
    private bool m_bAnimStart;

    /// <summary>
    /// Summons the listed waves at the unit's position at once; with no animation named, the skill
    /// ends right away.
    /// </summary>
    public override void Start()
    {

        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        pMapManager.ImmediatelySummonWaveInvoke(m_sMonsterSkill.lstWaveIndex, m_pUnit, m_pUnit.pMove.vPosition);

        if(string.IsNullOrEmpty(m_sMonsterSkill.strAnimation))
        {
            OnDestroy();
            return;
        }
        CVisualControl pControl = (CVisualControl)CSingleton<CClient>.Instance.Control(
        CControl.EControlID.CI_VISUAL_CONTROL);
        m_eStartState = pControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
    }

    /// <summary>
    /// Keeps asking for the skill animation until it is playing, then ends the skill on the first
    /// frame it has changed to another state.
    /// </summary>
    public override void Update()
    {
        if (m_bAnimStart == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if (eState == m_eStartState)
                m_bAnimStart = true;
            else
                SetSkillAnimation();

            return;
        }

        CAnimatorController.e_State eState2 = m_pUnit.GetAnimState();
        if (eState2 != m_eStartState)
        {
            OnDestroy();
            return;
        }

    }
}
////////?///여기부턴 대마왕 던전.?///////////////////////////////////////////////

public class CMonsterSkillRushEndDisappear : CMonsterSkill
{
    /// <summary>
    /// Timeout start time and a flag so the weapon collision is enabled once.
    /// </summary>
    private float m_fStartTime;
    private bool m_bWeapon;


    

    private bool m_bAttackReadyMotion;
    private bool m_bAttackReadyEndMotion;

    private CAnimatorController.e_State m_eState;

    private Vector3 m_v3Target;
    private Vector3 m_v3StartPosition;
    /// <summary>
    /// Same target rule as CMonsterSkillRush.Start, but the point is not snapped to the NavMesh.
    /// </summary>
    public override void Start()
    {
        m_v3StartPosition = m_pUnit.pMove.vPosition;

        CVisualControl pControl = (CVisualControl)CSingleton<CClient>.Instance.Control(
        CControl.EControlID.CI_VISUAL_CONTROL);

        m_eState = pControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
        if (m_eState == CAnimatorController.e_State.Idle)
        {
            m_eState = CAnimatorController.e_State.mon_attackready;
        }


        m_fStartTime = Time.time;

        CUnitManager pManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pEnemyUnit = pManager.SearchToNearestEnemy(m_pUnit);
        if (pEnemyUnit == null)
            return;
        if (pEnemyUnit.pUnitInfo == null)
            return;
        if (pEnemyUnit.pUnitInfo.bDied == true)
            return;

        m_pUnit.pMonsterInfo.iFollowTargetIndex = pEnemyUnit.iIndex;

        CDefine.fTemp = 360.0f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x,
            m_pUnit.pMove.vPosition.z,
            pEnemyUnit.pMove.vPosition.x,
            pEnemyUnit.pMove.vPosition.z
            );


        CDefine.v3Temp = Vector3.zero;
        CDefine.v3Temp.x = -sMonsterSkill.fRushDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.x;
        CDefine.v3Temp.z = sMonsterSkill.fRushDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.z;




        // If Start returned early for lack of an enemy, m_v3Target stays Vector3.zero until Update
        // recomputes it.
        m_v3Target = CDefine.v3Temp;
    }

    /// <summary>
    /// After the same two wind-up phases as CMonsterSkillRush, it runs toward the target every
    /// frame until arrival or timeout, then removes the unit.
    /// </summary>
    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bDied == true)
            return;

        if (m_bAttackReadyMotion == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if (eState == m_eState)
            {
                m_bAttackReadyMotion = true;
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, m_v3Target, false);
            }
            else
                m_pUnit.SetAnimState((int)m_eState, true);
            return;
        }

        if (m_bAttackReadyEndMotion == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            CAnimatorController.e_State eState2 = m_pUnit.GetNextAnimState();
            if (eState != m_eState && eState2 != m_eState)
            {
                m_bAttackReadyEndMotion = true;
            }
            return;
        }



        CUnitManager pManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pEnemyUnit = pManager.SearchToNearestEnemy(m_pUnit);
        // A dead enemy is not rejected here, unlike in Start.
        if (pEnemyUnit == null)
            return;
        if (pEnemyUnit.pUnitInfo == null)
            return;
        m_pUnit.pMonsterInfo.iFollowTargetIndex = pEnemyUnit.iIndex;

        if(sMonsterSkill.btRushLead == 0)//clint type 0번 고정방향으로.
        {
            //계속 방향 갱신해준다. 
            CDefine.fTemp = 360.0f - CDefine.CalDegree(m_v3StartPosition.x,
                m_v3StartPosition.z,
                pEnemyUnit.pMove.vPosition.x,
                pEnemyUnit.pMove.vPosition.z
                );

            
        
            CDefine.v3Temp = Vector3.zero;
            CDefine.v3Temp.x = -sMonsterSkill.fRushDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.x;
            CDefine.v3Temp.z = sMonsterSkill.fRushDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.z;

            m_v3Target = CDefine.v3Temp;

        }

        m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;
        m_pUnit.SetDestination(m_v3Target);
        m_pUnit.Walk(true);

        // Weapon collision is enabled on the first rush frame without waiting for the Run state.
        if (m_bWeapon == false)
        {
            m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true);

            m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_iIndex);//m_pUnit.iSkillIndex 0 is for itself deal. and m_sSkill.iIndex == 0 is really 0
            m_bWeapon = true;
        }

        CAIManager pAIManager = (CAIManager)(Manager(CManager.EManagerID.MI_AI_MANAGER));

        //깨구리가 공격했을때 이동하지 않고 계속 plane 적인 를 때리는 문제가 있어서 코딩함. 2021.03.26
        m_pUnit.NavMeshAgentEnable(true);
        // Arrival or an fTime timeout (0 disables it) ends the rush; there is no hit check or stun
        // in this variant.
        if (pAIManager.ArrivalDestination(m_pUnit, default(Vector3)) || ((m_sMonsterSkill.fTime != 0) && (m_fStartTime + m_sMonsterSkill.fTime < Time.time)))
        {
            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

            // The removal trigger is queued only for a unit not already being destroyed, so it is
            // not queued twice.
            if (m_pUnit.bDestroy == false)
                pTriggerManager.CreateTrigger(new CTriggerRemoveUnitAddRemoveCount(Time.time, 0, m_pUnit.iIndex));

            OnDestroy();
        }
    }

}

/// <summary>
/// 몬스터사용 강인함.
/// </summary>
public class CMonsterSkillSuperArmor : CMonsterSkill
{
    /// <summary>
    /// Both overrides are empty, and neither calls OnDestroy.
    /// </summary>
    public override void Start()
    {
    }

    public override void Update()
    {
    }

}
/// <summary>
/// 몬스터사용 방어시 상대적으로 이속증가.
/// </summary>
public class CMonsterSkillRun : CMonsterSkill
{
    /// <summary>
    /// Switches the unit to run speed and walks; Update ends the skill on its first frame.
    /// </summary>
    public override void Start()
    {
        m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;
        m_pUnit.Walk(true);
    }

    public override void Update()
    {
        OnDestroy();
    }

}
/// <summary>
/// 몬스터 스킬 걷기.
/// </summary>
public class CMonsterSkillWalk : CMonsterSkill
{
    /// <summary>
    /// Switches the unit to walk speed and walks; Update ends the skill on its first frame.
    /// </summary>
    public override void Start()
    {
        m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.walk;
        m_pUnit.Walk(true);
    }

    public override void Update()
    {
        OnDestroy();
    }
}


public class CMonsterSkillNormalAttackImmune : CMonsterSkill
{
    /// <summary>
    /// Both overrides are empty, and neither calls OnDestroy.
    /// </summary>
    public override void Start()
    {

    }

    public override void Update()
    {

    }
}

public class CMonsterSkillAttackEscapeAndDisappear : CMonsterSkill
{
    /// <summary>
    /// m_bAttack is set once the unit is seen in Attack; m_bEscape is set when it later leaves
    /// Attack.
    /// </summary>
    private bool m_bAttack;
    private bool m_bEscape;
    public override void Start()
    {

    }

    /// <summary>
    /// Waits for an attack to play and finish, then runs to the first regen point at boosted speed
    /// and removes the unit on arrival.
    /// </summary>
    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bDied == true)
            return;

        // Seeing Attack on any frame arms the escape; m_bAttack never clears.
        if (m_pUnit.GetAnimState() == CAnimatorController.e_State.Attack)
            m_bAttack = true;

        if(m_bEscape == false && m_bAttack == true)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if(eState != CAnimatorController.e_State.Attack)
            {
                m_bEscape = true;
                CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                // Plays the "도망" motion sound once, when the escape begins.
                pSoundManager.PlayMotionSound(m_pUnit.sCardInfo.iAniNo, "도망", false, 0);

            }
        }

        if(m_bEscape == true)
        {
            // The added speeds are set to twice the base walk and run speeds, and this repeats on
            // every escape frame.
            m_pUnit.pMonsterInfo.fAddedSpeed = m_pUnit.pMonsterInfo.fSpeedMS * 2.0f;
            m_pUnit.pMonsterInfo.fAddedRunSpeed = m_pUnit.pMonsterInfo.fRunSpeedMS * 2.0f;
            m_pUnit.SetCurrentMotionSpeed(CAnimatorController.e_State.Run);
            m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;

            // Heads to the first entry of lstMapRegen, so the list must hold at least one entry.
            m_pUnit.SetDestination(m_pUnit.pMonsterInfo.lstMapRegen[0].v3Position);
            m_pUnit.Walk(true);


            CAIManager pAIManager = (CAIManager)(Manager(CManager.EManagerID.MI_AI_MANAGER));

            //깨구리가 공격했을때 이동하지 않고 계속 plane 적인 를 때리는 문제가 있어서 코딩함. 2021.03.26
            m_pUnit.NavMeshAgentEnable(true);
            // Arrival is the only exit here; there is no fTime timeout.
            if (pAIManager.ArrivalDestination(m_pUnit, default(Vector3)))
            {
                CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

                if(m_pUnit.bDestroy == false)
                    pTriggerManager.CreateTrigger(new CTriggerRemoveUnitAddRemoveCount(Time.time, 0, m_pUnit.iIndex));

                OnDestroy();
            }

        }
    }
}

/// <summary>
/// 몬스터 레쉬.
/// </summary>
public class CMonsterSkillRushAttackEndDisappear : CMonsterSkill
{
    private float m_fStartTime;
    /// <summary>
    /// Set once the escape target has been computed, so it is fixed for the rest of the escape.
    /// </summary>
    private bool m_bEndTarget;


    /// <summary>
    /// Set when the enemy comes within attack range, after which the unit stops chasing.
    /// </summary>
    private bool m_bBounce;

    private bool m_bAttack;
    private bool m_bEscape;

    private Vector3 m_v3Target;
    private Vector3 m_v3StartPosition;
    /// <summary>
    /// Same initial target rule as the other rushes, not snapped to the NavMesh.
    /// </summary>
    public override void Start()
    {
        m_v3StartPosition = m_pUnit.pMove.vPosition;
        m_fStartTime = Time.time;

        CUnitManager pManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pEnemyUnit = pManager.SearchToNearestEnemy(m_pUnit);
        if (pEnemyUnit == null)
            return;
        if (pEnemyUnit.pUnitInfo == null)
            return;
        if (pEnemyUnit.pUnitInfo.bDied == true)
            return;

        m_pUnit.pMonsterInfo.iFollowTargetIndex = pEnemyUnit.iIndex;

        CDefine.fTemp = 360.0f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x,
            m_pUnit.pMove.vPosition.z,
            pEnemyUnit.pMove.vPosition.x,
            pEnemyUnit.pMove.vPosition.z
            );


        CDefine.v3Temp = Vector3.zero;
        CDefine.v3Temp.x = -sMonsterSkill.fRushDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.x;
        CDefine.v3Temp.z = sMonsterSkill.fRushDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.z;




        m_v3Target = CDefine.v3Temp;
    }

    /// <summary>
    /// Every frame it finds the nearest enemy, chases until in attack range, attacks in place, then
    /// escapes to a point fixed once and removes the unit on arrival or timeout.
    /// </summary>
    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bDied == true)
            return;
        CAIManager pAIManager = (CAIManager)(Manager(CManager.EManagerID.MI_AI_MANAGER));

        CUnitManager pManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pEnemyUnit = pManager.SearchToNearestEnemy(m_pUnit);
        if (pEnemyUnit == null)
            return;
        if (pEnemyUnit.pUnitInfo == null)
            return;

        // A monster whose z is below the enemy's escapes at once, even without attacking.
        if (m_pUnit.pMove.vPosition.z < pEnemyUnit.pMove.vPosition.z)
        {
            m_bEscape = true;
        }

        m_pUnit.pMonsterInfo.iFollowTargetIndex = pEnemyUnit.iIndex;

        if (m_pUnit.GetAnimState() == CAnimatorController.e_State.Attack)
            m_bAttack = true;

        // The attack end is seen when the state leaves Attack; weapon collision turns off and the
        // nav agent turns back on for the escape run.
        if (m_bEscape == false && m_bAttack == true)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if (eState != CAnimatorController.e_State.Attack)
            {
                m_bEscape = true;
                m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
                m_pUnit.NavMeshAgentEnable(true);

            }
        }

        if (m_bBounce == false)
        {
            // Distance is measured in 2D against this skill's attack range; inside it the unit
            // plays the skill animation in place with the nav agent off and the weapon on.
            if(CDefine.GetDistance2D(pEnemyUnit.pMove.vPosition, m_pUnit.pMove.vPosition) < m_pUnit.GetMonsterAttackRange(m_sMonsterSkill.iIndex))
			{
                m_bBounce = true;
                
                
                SetSkillAnimation();
                m_pUnit.NavMeshAgentEnable(false);
                m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true);

                m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_iIndex);//m_pUnit.iSkillIndex 0 is for itself deal. and m_sSkill.iIndex == 0 is really 0
            }
            else
            {
                // In the chase, a zero btRushLead recomputes the target from the start position
                // each frame; any other value keeps the target from Start.
                if (sMonsterSkill.btRushLead == 0)//clint type 0번 고정방향으로.
                {
                    //계속 방향 갱신해준다. 
                    CDefine.fTemp = 360.0f - CDefine.CalDegree(m_v3StartPosition.x,
                        m_v3StartPosition.z,
                        pEnemyUnit.pMove.vPosition.x,
                        pEnemyUnit.pMove.vPosition.z
                        );

                    CDefine.v3Temp = Vector3.zero;
                    CDefine.v3Temp.x = -sMonsterSkill.fRushDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.x;
                    CDefine.v3Temp.z = sMonsterSkill.fRushDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.z;

                    m_v3Target = CDefine.v3Temp;

                }
                m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;
                m_pUnit.SetDestination(m_v3Target);
                m_pUnit.Walk(true);
            }
        }

        // If the chase and the escape both run in one frame, the escape's SetDestination is the
        // one that holds.
        if (m_bEscape == true)
        {
            // The escape point uses the same fRushDistance formula from the start position and the
            // enemy's position on this frame only.
            if (m_bEndTarget == false)
            {
                m_bEndTarget = true;
                CDefine.fTemp = 360.0f - CDefine.CalDegree(m_v3StartPosition.x,
                m_v3StartPosition.z,
                pEnemyUnit.pMove.vPosition.x,
                pEnemyUnit.pMove.vPosition.z
                );

                CDefine.v3Temp = Vector3.zero;
                CDefine.v3Temp.x = -sMonsterSkill.fRushDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.x;
                CDefine.v3Temp.z = sMonsterSkill.fRushDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + pEnemyUnit.pMove.vPosition.z;

                m_v3Target = CDefine.v3Temp;
            }

            m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;
            m_pUnit.SetDestination(m_v3Target);
            m_pUnit.Walk(true);


            //깨구리가 공격했을때 이동하지 않고 계속 plane 적인 를 때리는 문제가 있어서 코딩함. 2021.03.26
            m_pUnit.NavMeshAgentEnable(true);
            // Ends on arrival or when fTime (0 disables it) runs out, queuing unit removal if the
            // unit is not already being destroyed.
            if (pAIManager.ArrivalDestination(m_pUnit, default(Vector3)) || ((m_sMonsterSkill.fTime != 0) && (m_fStartTime + m_sMonsterSkill.fTime < Time.time)))
            {
                CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

                if(m_pUnit.bDestroy == false)
                    pTriggerManager.CreateTrigger(new CTriggerRemoveUnitAddRemoveCount(Time.time, 0, m_pUnit.iIndex));

                OnDestroy();
            }
        }

    }

}

/// <summary>
/// 몬스터사용 강인함 + 약점.
/// </summary>
public class CMonsterSkillSuperArmorWeekPoint : CMonsterSkill
{

    /// <summary>
    /// Both overrides are empty, and neither calls OnDestroy.
    /// </summary>
    public override void Start()
    {

    }

    public override void Update()
    {

    }

}

/// <summary>
/// 몬스터 돌멩이 던지기.
/// </summary>
public class CMonsterSkillThrowStone : CMonsterSkill
{
    /// <summary>
    /// m_bMotion is set once the skill animation plays; m_bAttack is set once the throw has been
    /// set up.
    /// </summary>
    private CAnimatorController.e_State m_eState;
    private bool m_bMotion;
    private bool m_bAttack;

    /// <summary>
    /// Range gating runs only when the skill has no missiles: btRangeOn 1 cancels when the target
    /// is farther than the attack range, and 2 cancels when it is nearer.
    /// </summary>
    public override void Start()
    {
        CVisualControl pControl = (CVisualControl)CSingleton<CClient>.Instance.Control(
    CControl.EControlID.CI_VISUAL_CONTROL);

        m_eState = pControl.GetAnimAtString(m_sMonsterSkill.strAnimation);

        if (m_sMonsterSkill.lstMissileIndex == null || m_sMonsterSkill.lstMissileIndex.Count == 0)
        {
            CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);

            CUnit pFollowTarget = pAIManager.CalcFollowTargetIndex(m_pUnit, false);
            if (pFollowTarget != null && pFollowTarget.pUnitInfo != null && pFollowTarget.pUnitInfo.bDied == false)
            {

                m_pUnit.pMonsterInfo.iFollowTargetIndex = pFollowTarget.iIndex;

                float fAttackRange = m_pUnit.GetMonsterAttackRange(sMonsterSkill.iIndex);

                float fTargetDistance = CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pFollowTarget.pMove.vPosition);
                if (m_sMonsterSkill.btRangeOn == 1 && fAttackRange < fTargetDistance)
                {
                    OnDestroy();
                    return;
                }
                else if (m_sMonsterSkill.btRangeOn == 2 && fAttackRange > fTargetDistance)
                {
                    OnDestroy();
                    return;
                }
            }

        }

    }
    /// <summary>
    /// The first frame with a live target sets up the throw; afterwards it follows the animation
    /// and ends when the animation leaves m_eState.
    /// </summary>
    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bDied == true)
            return;
        if (m_bAttack == false)
        {
            CUnit pFollowTarget = null;

            // btRangeOn 3 aims at the farthest enemy instead of the AI follow target.
            if (m_sMonsterSkill.btRangeOn == 3)
            {

                CUnitManager pManager = (CUnitManager)(Manager(CManager.EManagerID.MI_UNIT_MANAGER));
                // Without a live target, Update returns before the animation block, so the search
                // repeats next frame.
                pFollowTarget = pManager.SearchToFarestEnemy(m_pUnit);

            }
            else
            {
                CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);

                 pFollowTarget = pAIManager.CalcFollowTargetIndex(m_pUnit, false);
            }


            if (pFollowTarget == null)
                return;
            if (pFollowTarget.pUnitInfo == null)
                return;
            if (pFollowTarget.pUnitInfo.bDied == true)
                return;

            // For mode 3, a target nearer than the skill's fAttackRange cancels the throw.
            if(m_sMonsterSkill.btRangeOn == 3 && m_sMonsterSkill.fAttackRange > CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pFollowTarget.pMove.vPosition))
            {
                OnDestroy();
                return;
            }


            m_pUnit.pMonsterInfo.iFollowTargetIndex = pFollowTarget.iIndex;

            m_bAttack = true;
            m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_iIndex);


            Vector3 v3Target = pFollowTarget.pMove.vPosition;
            // A nonzero btAtCloseRangeTo aims at a point one attack range from the monster toward
            // the target, not at the target itself. For example, a range of 5 with fTemp 90 gives
            // (monster.x, monster.z + 5).
            if (m_sMonsterSkill.btAtCloseRangeTo != (byte)0 )
            {
                CDefine.fTemp = 360.0f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x,
               m_pUnit.pMove.vPosition.z,
               v3Target.x,
               v3Target.z
               );

                v3Target.x = (-m_pUnit.GetMonsterAttackRange(m_sMonsterSkill.iIndex)) * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.x;
                v3Target.z = m_pUnit.GetMonsterAttackRange(m_sMonsterSkill.iIndex) * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.z;
             
            }

            SetSkillAnimation();
            // A missile is launched whenever lstMissileIndex is non-null, aimed at v3Target.
            if (m_sMonsterSkill.lstMissileIndex != null)
            {
                LaunchMissile(v3Target);
            }

            {
                // Card index 500001 skips the turn toward the target.
                if (m_pUnit.sCardInfo.iIndex != 500001)
                {

                    // A preset attack direction is used first and then reset to zero, so it
                    // applies to one throw only.
                    if (m_pUnit.pMonsterInfo.v3AttackDirection != Vector3.zero)
					{
                        
                        m_pUnit.SetNavStopRotation(m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, m_pUnit.pMonsterInfo.v3AttackDirection, false));
                        m_pUnit.pMonsterInfo.v3AttackDirection = Vector3.zero;//초기화 해준다.
                    }
                    else
					{
                        m_pUnit.SetNavStopRotation(m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, pFollowTarget.pMove.vPosition, false));
                    }
                }
            }




            // A camera shake is queued fTime seconds ahead only when both btJumpCamera and fTime
            // are nonzero; the NotShake value gets the smaller shake values.
            if(m_sMonsterSkill.btJumpCamera != 0)
            {
                if (m_sMonsterSkill.fTime != 0)
                {
                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

                    if (m_sMonsterSkill.btJumpAttack == (byte)CMonsterSkill.e_JumpAttack.NotShake)
                    {
                        pTriggerManager.CreateTrigger(new CTriggerShakeCamera(
                        Time.time + m_sMonsterSkill.fTime,
                        0,
                        0.3f,
                        20.0f,
                        0.2f,
                        CTriggerShakeCamera.e_ShakeDirection.leftRight));
                    }
                    else
                    {
                        pTriggerManager.CreateTrigger(new CTriggerShakeCamera(
                        Time.time + m_sMonsterSkill.fTime,
                        0,
                        0.6f,
                        40.0f,
                        0.6f,
                        CTriggerShakeCamera.e_ShakeDirection.leftRight));
                    }

                }
            }


            // With no monster animator, or when the skill's state is Walk or Run, the skill ends
            // on the setup frame.
            if (m_pUnit.GetAnimatorMonster() == null ||
                m_eState == CAnimatorController.e_State.Walk ||
                m_eState == CAnimatorController.e_State.Run)
                OnDestroy();
        }


        // Until the animator reports m_eState, the skill animation is requested again each frame.
        if (m_bMotion == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if (eState == m_eState)
            {
                m_bMotion = true;
            }
            else
                SetSkillAnimation();
        }
        else
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if (eState != m_eState)
                OnDestroy();
        }

    }
}
