/*
 * Lobs one missile at a ground point chosen from the nearest enemy. It uses the fourth skill
 * animation, or the second or third for the keres2 and keres8 skill types. Update requests the
 * animation until it plays, waits fMotionDelay scaled by animation speed, then picks the target
 * point, turns the unit toward it and launches. On PVP maps and for those two types, the nearest
 * enemy in range is used. Otherwise a point beside the enemy is chosen by how many attackable
 * units sit in three sample circles. The skill ends slightly after the missile's fSpeedS time.
 */
using ScottGarland;
using UnityEngine;

public class CPlayerSkill_Crow4_Napalm : CPlayerSkill
{
    float m_fStartTime;
    float m_fDestroyTime;

    bool m_bMotion;
    bool m_bAttack;
    /// <summary>
    /// Animation state this skill waits for; Start replaces it for the two keres types before the
    /// first Update.
    /// </summary>
    CAnimatorController.e_State m_eState = CAnimatorController.e_State.Skill4;

    public CPlayerSkill_Crow4_Napalm()
    {
        // Stays false until the missile is launched.
        m_bNoneBuffMotionEnd = false;
    }

    public override void Start()
    {
        if (m_sSkillInfo.eType == stSkillInfo.e_Type.keres2)
            m_eState = CAnimatorController.e_State.Skill2;
        else if (m_sSkillInfo.eType == stSkillInfo.e_Type.keres8)
            m_eState = CAnimatorController.e_State.Skill3;
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void Update()
    {
        if (!m_bMotion)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();

            if (eState == m_eState)
            {
                m_bMotion = true;
                // For example, fMotionDelay 0.5 with fAnimSpeed 2 fires 0.25 s after the state is
                // reached.
                m_fStartTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
            }
            else
            {
                m_pUnit.SetAnimState((int)m_eState, false);
            }
        }
        else if (!m_bAttack && m_fStartTime < Time.time)
        {
            // Flagged before the missile lookup, so it is set even if the lookup fails and nothing
            // is launched. The skill is then destroyed on the next frame, since m_fDestroyTime is
            // still 0.
            m_bNoneBuffMotionEnd = true;
            m_bAttack = true;

            CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
            stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

            if (sMissileInfo.iIndex == 0)
                return;


            //거리가 닿는 타깃적용..
            Vector3 v3EndPosition = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            CUnit pEnemy = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
            if (pEnemy != null)
            {
                CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
                if (pMapManager.sMapInfo.IsPVP()
                    || m_sSkillInfo.eType == stSkillInfo.e_Type.keres2
                    || m_sSkillInfo.eType == stSkillInfo.e_Type.keres8)
                {
                    float fDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pEnemy.pMove.vPosition);
                    // The range here is fSearchDistance plus fPlusRange; out of range, the default
                    // point ahead is kept.
                    if (fDistance < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange)
                    {
                        v3EndPosition = pEnemy.pMove.vPosition;
                    }
                }
                else
                {
                    //지역적으로 가운데에 두개찍혀서 한번만처리되는 현상이있기떔에 처리
                    int iCount1 = pUnitManager.AttackAbleCount(pEnemy.pMove.vPosition, 1f, m_pUnit);
                    int iCount2 = pUnitManager.AttackAbleCount(pEnemy.pMove.vPosition + new Vector3(1, 0, 0), 1f, m_pUnit);
                    int iCount3 = pUnitManager.AttackAbleCount(pEnemy.pMove.vPosition + new Vector3(2, 0, 0), 1f, m_pUnit);
                    // Picks the highest of the three circle counts, each of radius 1 and spaced 1
                    // apart along x. Ties go to the earlier circle, because a later one replaces
                    // it only when strictly higher.
                    int iTempMAX = iCount1;
                    if (iTempMAX < iCount2) iTempMAX = iCount2;
                    if (iTempMAX < iCount3) iTempMAX = iCount3;

                    // Each winning circle maps to a point one step further along x than the circle
                    // itself: counts 2, 3, 1 pick the second circle and land at the enemy plus 2.
                    // A lone unit in the first circle lands on the enemy itself. If all counts are
                    // 0, the first circle wins and the point is the enemy plus 1. This branch has
                    // no range check.
                    if (iTempMAX == iCount1)
                    {
                        if (iTempMAX == 1)
                        {
                            v3EndPosition = pEnemy.pMove.vPosition;
                        }
                        else
                        {
                            v3EndPosition = pEnemy.pMove.vPosition + new Vector3(1, 0, 0);
                        }
                    }
                    else if (iTempMAX == iCount2)
                    {
                        v3EndPosition = pEnemy.pMove.vPosition + new Vector3(2, 0, 0);
                    }
                    else if (iTempMAX == iCount3)
                    {
                        v3EndPosition = pEnemy.pMove.vPosition + new Vector3(3, 0, 0);
                    }
                }
            }
            v3EndPosition.y = 0;

            m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3EndPosition);
            m_pUnit.pMove.v2UIPosition = Vector2.zero;

            pMissileManager.CreateMissile(m_pUnit, null, v3EndPosition, sMissileInfo.iIndex, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time, "ArrowSocket");

            float fSpeedS = sMissileInfo.fSpeedS;
            // Ends at launch plus fSpeedS plus 10%; fSpeedS 2 gives 2.2 s.
            m_fDestroyTime = Time.time + fSpeedS + fSpeedS * 0.1f;
        }

        if (m_bAttack && m_fDestroyTime < Time.time)
        {
            OnDestroy();
        }
    }

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if (m_pOtherUnit == null)
            return;
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
    {
        if (m_pOtherUnit == null)
            return;
    }
}
