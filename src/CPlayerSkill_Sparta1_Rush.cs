/*
 * Performs a rush. Once the attack animation is under way and a motion delay passes, the caster
 * turns toward the map's left or right place, arms a damaging weapon collider and moves along that
 * bearing until the rush time runs out. Update handles timing, animation and collision, while Run
 * moves the visual transform during the rush. Each unit hit gets two chained option effects, once
 * per cast. When the rush ends, or StopSkill cuts it short, the caster is given skill 423 (a
 * CPlayerSkill_Sparta3_Drive) if it lacks one, and this skill ends.
 */
using System.Collections.Generic;
using UnityEngine;

/* ------------------------------------------------------------------- *
    >>> [[[ ***캐릭터 스킬1 ]]] <<<
 * ------------------------------------------------------------------- */

public class CPlayerSkill_Sparta1_Rush : CPlayerSkill
{
    #region Class Variables
    private float m_fRepeatTime;
    private float m_fDirection;

    private float m_fMotionTime;
    private float m_fAttackTime;
    private float m_fDuration;
    /// <summary>
    /// Raised by one on each Start of this instance.
    /// </summary>
    public int i_RepeatCount = 0;
    private bool m_bMotion;
    private bool m_bMotion2;
    private bool m_bAttack;
    private CAnimatorController.e_State m_eState;
    private bool m_bHitAfterProcess;
    private Vector3 m_v3TargetPosition;
    /// <summary>
    /// Latches the one-time retiming of the rush end when the GoGo_set UI appears.
    /// </summary>
    private bool m_bGogoSet = false;
    /// <summary>
    /// Indices of units already hit this cast, so each receives the option effects once.
    /// </summary>
    private List<int> m_lstTargetIndex = new List<int>();
    #endregion

    public override void Start()
    {
        i_RepeatCount++;
        m_bMotion = false;
        m_bAttack = false;

        m_eState = CAnimatorController.e_State.Skill1;

    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }
    public void StopSkill()
    {
        // Cancels any current movement and replaces it with a 0.1 s move 0.6 units back against
        // the caster's facing.
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));
        Vector3 v3Temp = Vector3.zero;

        v3Temp = m_pUnit.pMove.vPosition - (m_pUnit.pVisual.pTransform.forward * 0.6f);

        pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, 0.1f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, v3Temp, true));

        // This is the same hand-off as the normal end in Update, but with a repeat count of 4
        // instead of 3. The new skill is registered, filled with skill 423's data and this skill's
        // managers, then started.
        if(m_pUnit.pPlayerInfo.GetHavePlayerSkill(423) == null)
        {
            CPlayerSkill pUserSkillTemp = new CPlayerSkill_Sparta3_Drive();
            
            m_pUnit.pPlayerInfo.AddSkill(pUserSkillTemp);

            CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
            pUserSkillTemp.SetData(m_pUnit, pSkillControl.GetSkillInfo(423), pSkillControl.GetSkillLevel(423), pSkillControl.GetEmptyEquipSkill());
            pUserSkillTemp.lstManager = lstManager;
            CPlayerSkill_Sparta3_Drive temp = (CPlayerSkill_Sparta3_Drive)pUserSkillTemp;
            temp.SetRepeatCount(4);
            pUserSkillTemp.StartEffect();
            pUserSkillTemp.Start();
        }
        OnDestroy();
    }
    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bRoll == true)
        {
            OnDestroy();
            return;
        }

        if (m_bMotion == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetNextAnimState();
            // Either Skill1 or S_Second1 as the next state starts the motion. Otherwise the
            // request alternates: S_Second4 while the current state is Skill1, else S_Second1.
            if ((eState == CAnimatorController.e_State.Skill1) || (eState == CAnimatorController.e_State.S_Second1))
            {
                m_bMotion = true;
                m_fAttackTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
            }
            else
            {
                CAnimatorController.e_State eState2 = m_pUnit.GetAnimState();
                if(eState2 == CAnimatorController.e_State.Skill1)
                    m_pUnit.SetAnimState((int)CAnimatorController.e_State.S_Second4);
                else
                    m_pUnit.SetAnimState((int)CAnimatorController.e_State.S_Second1);
            }
        }
        else
        {
            CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

            // The comparison is strict, so firing happens on the first frame after m_fAttackTime.
            if (m_bAttack == false && m_fAttackTime < Time.time)
            {
                m_bAttack = true;

                // The weapon collider is armed with this skill's index so its hits reach this
                // skill.
                m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true);
                m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_sSkillInfo.iIndex);

                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pUnit = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
                // The default aim is fSearchDistance straight ahead. The nearest enemy replaces it
                // only if it is closer than fSearchDistance plus the player's bonus range.
                Vector3 v3Position = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);
                if (pUnit != null)
                {
                    float fDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
                    if (fDistance < (m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange))
                        v3Position = pUnit.pMove.vPosition;
                }
                // The aim point only picks the side. The destination is the map's right place if
                // the aim lies at larger x than the caster, otherwise its left place.
                if (v3Position.x > m_pUnit.pMove.vPosition.x)
                {
                    v3Position = pMapManager.GetRightPlace();
                }
                else
                {
                    v3Position = pMapManager.GetLeftPlace();
                }
                float fDistanceTemp = m_sSkillLevel.fAttackDistance;
                // The rush lasts fAttackInterval seconds, and Run also moves at fAttackInterval
                // units per second. Example: fAttackInterval 3 covers 9 units over 3 s.
                float fSpeed = m_sSkillLevel.fAttackInterval;
                m_fDuration = fSpeed;
                fSpeed = Vector3.Distance(m_pUnit.pMove.vPosition, v3Position) / fSpeed;

                float fAngleTemp = 360 - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3Position.x, v3Position.z);
                // The bearing toward the destination in radians, stored for Run, which steps −cos
                // on x and +sin on z.
                m_fDirection = fAngleTemp * CDefine.ToRadianMutiplier;

                v3Position.y = 0.0f;
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3Position, true);

                m_pUnit.pMove.v2UIPosition = Vector2.zero;

                m_fMotionTime = Time.time + m_fDuration;
            }

            // During the rush, once a second collision is re-armed and the animation toggles
            // between S_Second4 and S_Second1. This also happens on the first rushing frame, since
            // m_fRepeatTime starts at 0.
            if (m_fMotionTime > Time.time)
            {
                if (m_fRepeatTime == 0 || m_fRepeatTime < Time.time)
                {
                    m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true);
                    m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_sSkillInfo.iIndex);

                    m_fRepeatTime = Time.time + 1.0f;

                    CAnimatorController.e_State eState = m_pUnit.GetAnimState();
                    if (eState == CAnimatorController.e_State.Skill1)
                        m_pUnit.SetAnimState((int)CAnimatorController.e_State.S_Second4);
                    else
                        m_pUnit.SetAnimState((int)CAnimatorController.e_State.S_Second1);

                }
            }

            CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
            // The first time GoGo_set is active after firing, the rush is set to end 0.5 s later;
            // this can lengthen as well as shorten it.
            if (m_bAttack == true && m_bGogoSet == false && pUIManager.pGamePlayUI.GetActiveUI("GoGo_set") == true)
            {
                m_bGogoSet = true;
                m_fMotionTime = Time.time + 0.5f;
            }
            // At the end of the rush, movement stops and the weapon collider is disarmed. The
            // Drive skill is then handed off with 3 repeats before S_Third4 plays.
            if (m_bAttack == true && m_fMotionTime <= Time.time)
            {
                CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));
                m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
                m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, 0);

                if ( m_pUnit.pPlayerInfo.GetHavePlayerSkill(423)== null)
                {
                    CPlayerSkill pUserSkillTemp = new CPlayerSkill_Sparta3_Drive();

                    m_pUnit.pPlayerInfo.AddSkill(pUserSkillTemp);

                    CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

                    pUserSkillTemp.SetData(m_pUnit, pSkillControl.GetSkillInfo(423), pSkillControl.GetSkillLevel(423), pSkillControl.GetEmptyEquipSkill());

                    pUserSkillTemp.lstManager = lstManager;
                    CPlayerSkill_Sparta3_Drive temp = (CPlayerSkill_Sparta3_Drive)pUserSkillTemp;
                    temp.SetRepeatCount(3);
                    pUserSkillTemp.StartEffect();
                    pUserSkillTemp.Start();
                }
                m_pUnit.SetAnimState((int)CAnimatorController.e_State.S_Third4);

                OnDestroy();
            }
        }
    }

    public override bool Shoot(Ray ray)
    {
        return (false);
    }

    public override void DamageAfterProcess()
    {
        if (m_pOtherUnit == null)
            return;
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
        if (m_pOtherUnit == null)
            return;

        // A unit the weapon touches repeatedly still gets the option effects only once per cast.
        if (m_lstTargetIndex.Exists(value => m_pOtherUnit.iIndex == value) == false)
        {
            m_lstTargetIndex.Add(m_pOtherUnit.iIndex);

            CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

            // The first option starts now with value lstOptionValue[0] for lstOptionTime[0]. The
            // second is scheduled for when the first ends, with value 0. lstOption and
            // lstOptionTime need at least two entries.
            pTriggerManager.CreateTrigger(new CTriggerSkillHitAfterOption(Time.time, 0.0f, m_pOtherUnit.iIndex, m_pUnit.iIndex,
            m_sSkillLevel.lstOption[0], m_sSkillLevel.lstOptionTime[0], m_pOtherUnit.pMove.vPosition, m_sSkillLevel.lstOptionValue[0], m_sSkillInfo.iIndex, 0.0f));

            pTriggerManager.CreateTrigger(new CTriggerSkillHitAfterOption(Time.time + m_sSkillLevel.lstOptionTime[0], 0.0f, m_pOtherUnit.iIndex, m_pUnit.iIndex,
            m_sSkillLevel.lstOption[1], m_sSkillLevel.lstOptionTime[1], m_pOtherUnit.pMove.vPosition, 0, m_sSkillInfo.iIndex, 0.0f));
        }
    }

    public void Run()
    {
        // Moves only while the rush is active, and only the visual transform, not pMove.vPosition.
        // It writes through the shared CDefine.v3Temp scratch vector.
        if (m_bAttack == true && m_fMotionTime > Time.time)
        {
            CDefine.v3Temp = m_pUnit.pVisual.pTransform.position;
            CDefine.v3Temp.x = m_pUnit.pVisual.pTransform.position.x - (m_sSkillLevel.fAttackInterval * Mathf.Cos(m_fDirection) * Time.deltaTime);
            CDefine.v3Temp.z = m_pUnit.pVisual.pTransform.position.z + (m_sSkillLevel.fAttackInterval * Mathf.Sin(m_fDirection) * Time.deltaTime);
            m_pUnit.pVisual.pTransform.position = CDefine.v3Temp;
        }
    }
}
