/*
 * Turns the unit for an evasive move and fires a volley at nearby units once the fifth skill
 * animation plays. On the first frame of the motion it applies RollRotation. If the movement stick
 * is off centre, it then sets the visual's yaw from the stick direction. Next it gathers
 * attackable units within fSearchDistance and launches btMissileCount missiles spaced by
 * fMissileDelay. The skill ends when the animation leaves Skill5 after firing, or at once if the
 * unit is rolling.
 */
using System;
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;

public class CPlayerSkill_Crow5_EvasionShoot : CPlayerSkill
{
    bool m_bMotion;
    bool m_bAttack;

    float m_fFixedY;
    float m_fWaitTime;

    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void Update()
    {
        // Checked first each frame, so a roll stops the skill either before or after the volley.
        if (m_pUnit.pUnitInfo.bRoll)
        {
            OnDestroy();
            return;
        }

        if (!m_bMotion)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();

            if (eState == CAnimatorController.e_State.Skill5)
            {
                m_bMotion = true;
            }
            else
            {
                m_fFixedY = m_pUnit.pVisual.dicBipSocket["ArrowSocket"].position.y;
                m_pUnit.SetAnimState(45, false);
            }
        }
        else
        {
            if (!m_bAttack)
            {
                // The turn, the target search and every missile all happen in this one frame;
                // m_bAttack keeps them from repeating.
                m_bAttack = true;

                m_pUnit.RollRotation();

                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                // A zero stick keeps the rotation RollRotation set. Otherwise the yaw is 360 minus
                // the angle CalDegree gives for the stick vector, computed into the shared
                // CDefine.fTemp3.
                if (m_pUnit.pMove.v2UIPosition != Vector2.zero)
                {
                    CDefine.fTemp3 = 360 - CDefine.CalDegree(0, 0, -m_pUnit.pMove.v2UIPosition.y, m_pUnit.pMove.v2UIPosition.x);

                    pVisualManager.ResetRotation(m_pUnit.sVisualIndex);
                    pVisualManager.SetRotation(m_pUnit.sVisualIndex, new Vector3(0, CDefine.fTemp3, 0));
                }

                CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                CUnit pGetUnit = null;
                List<CUnit> lstUnits = new List<CUnit>();

                for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
                {
                    pGetUnit = pUnitManager.lstUnit[i];
                    if (pUnitManager.AttackAble(m_pUnit, pGetUnit, true, true))
                    {
                        //거리가 닿는 타깃적용..
                        float fDistance = CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pGetUnit.pMove.vPosition);
                        // The search radius here is fSearchDistance, not the missile distance,
                        // measured in 2D from the unit.
                        if (fDistance < m_sSkillLevel.fSearchDistance)
                        {
                            lstUnits.Add(pGetUnit);
                        }
                    }
                }

                CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
                if (sMissileInfo.iIndex != 0)
                {
                    int iIndex = 0;
                    Vector3 v3Position = Vector3.zero;

                    for (int i = 0; i < m_sSkillLevel.btMissileCount; i++)
                    {
                        if (lstUnits.Count > 0)
                        {
                            // Missile i targets the i-th unit found, and extra missiles choose at
                            // random: 2 units and 4 missiles give units 0 and 1, then two random
                            // picks.
                            if (lstUnits.Count <= i)
                                iIndex = UnityEngine.Random.Range(0, lstUnits.Count);
                            else
                                iIndex = i;

                            pGetUnit = lstUnits[iIndex];
                            v3Position = pGetUnit.pMove.vPosition;
                        }
                        else
                        {
                            // Without targets, every missile heads to the point fMissileDistance
                            // in front of the visual transform.
                            v3Position = m_pUnit.pVisual.pTransform.position + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fMissileDistance;
                        }

                        Vector3 v3StartPos = m_pUnit.pVisual.dicBipSocket["ArrowSocket"].position;
                        // Both ends sit at height 0.5, so each missile flies level for
                        // fMissileDistance from the socket and overshoots closer targets.
                        v3Position.y = v3StartPos.y = 0.5f;

                        Vector3 v3Dir = (v3Position - v3StartPos).normalized;

                        Ray ray = new Ray(v3StartPos, v3Dir);

                        pMissileManager.CreateMissile(m_pUnit, null, ray.origin + ray.direction * m_sSkillLevel.fMissileDistance, sMissileInfo.iIndex, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex
                            , Time.time + m_fWaitTime, "ArrowSocket");

                        // Launch times step by fMissileDelay from 0: with 0.15 they are now,
                        // now+0.15 and now+0.3.
                        m_fWaitTime += m_sSkillLevel.fMissileDelay;
                    }
                }
            }

            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // The skill lives until the animation leaves Skill5; a failed missile lookup still
            // ends it here.
            if (eState != CAnimatorController.e_State.Skill5 && m_bAttack)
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
        if (m_pOtherUnit == null)
            return;

    }
}
