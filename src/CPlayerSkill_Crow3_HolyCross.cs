/*
 * Fires one missile along a level line once the third skill animation has run for its scaled
 * motion delay. Update requests the animation until it plays and resets its timer at that point.
 * It fires when fMotionDelay is reached in animation time. The enemy search only decides which
 * side along the x axis the unit faces. The skill ends once the animation leaves Skill3 after
 * firing, or when the unit rolls.
 */
using ScottGarland;
using UnityEngine;

public class CPlayerSkill_Crow3_HolyCross : CPlayerSkill
{
    bool m_bMotion;
    bool m_bAttack;
    float m_fUpdateTime;

    public override void Start()
    {
        m_fUpdateTime = 0;
        m_bMotion = false;
        m_bAttack = false;
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bRoll)
        {
            OnDestroy();
            return;
        }

        // Accumulates frame time; it is reset to 0 when Skill3 is first seen, so only time spent
        // in the motion counts.
        m_fUpdateTime += Time.deltaTime;
        if (!m_bMotion)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if (eState == CAnimatorController.e_State.Skill3)
            {
                m_fUpdateTime = 0;
                m_bMotion = true;
            }
            else
            {
                m_pUnit.SetAnimState(43, false);
            }
        }
        else
        {
            // Elapsed time is scaled by animation speed: fMotionDelay 0.6 with fAnimSpeed 1.5
            // fires after 0.4 s.
            if (!m_bAttack && m_sSkillLevel.fMotionDelay <= m_fUpdateTime * m_sSkillLevel.fAnimSpeed)
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                CUnit pEnemy = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);

                //거리가 닿는 타깃적용..
                Vector3 v3EndPosition = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;
                if (pEnemy != null)
                {
                    float fDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pEnemy.pMove.vPosition);
                    if (fDistance < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange)
                    {
                        v3EndPosition = pEnemy.pMove.vPosition;
                    }
                }

                // Only the x side of the chosen point survives; it is replaced by a point
                // fSearchDistance to the left or right of the unit. A unit at x 5 with the enemy
                // at x 2 aims at x 5 minus fSearchDistance, and an equal x picks the right side.
                if (m_pUnit.pMove.vPosition.x <= v3EndPosition.x) v3EndPosition = m_pUnit.pMove.vPosition + new Vector3(m_sSkillLevel.fSearchDistance, 0, 0);
                else v3EndPosition = m_pUnit.pMove.vPosition + new Vector3(-m_sSkillLevel.fSearchDistance, 0, 0);

                v3EndPosition.y = 0;

                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3EndPosition);
                m_pUnit.pMove.v2UIPosition = Vector2.zero;

                // Set before the missile lookup, so a failed lookup still counts as fired and the
                // skill ends when the animation leaves Skill3.
                m_bAttack = true;

                CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

                if (sMissileInfo.iIndex == 0)
                    return;

                Vector3 v3StartPos = m_pUnit.pVisual.dicBipSocket["ArrowSocket"].position;

                // Launch height is capped at 0.7 and the aim point is set to 0.7, so the line
                // stays level unless the socket is lower.
                if (v3StartPos.y > 0.7f)
                    v3StartPos.y = 0.7f;

                Vector3 v3Position = m_pUnit.pVisual.pTransform.position + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fMissileDistance;
                v3Position.y = 0.7f;

                Vector3 v3Dir = (v3Position - v3StartPos).normalized;
                Ray ray = new Ray(v3StartPos, v3Dir);
                pMissileManager.CreateMissile(m_pUnit, null, ray.origin + ray.direction * m_sSkillLevel.fMissileDistance, m_sSkillLevel.iMissileIndex, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex
                    , Time.time, "ArrowSocket", Vector3.zero, ray.origin);
            }

            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // A Roll animation state also ends the skill, in addition to the bRoll flag checked at
            // the top.
            if (( eState != CAnimatorController.e_State.Skill3 && m_bAttack ) ||
                (eState == CAnimatorController.e_State.Roll ))
            {
                OnDestroy();
            }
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

    }
}
