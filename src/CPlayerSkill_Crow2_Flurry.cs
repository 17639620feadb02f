/*
 * Fires a volley of missiles once the unit enters its second skill animation. Update requests the
 * animation until it plays. In one frame it then collects every attackable unit within
 * fMissileDistance and launches btMissileCount missiles, each with its launch time pushed back by
 * fMissileDelay so they leave one after another. The skill ends when the animation leaves Skill2
 * after firing, or at once if the unit starts rolling. A list of hit unit indices is kept for
 * other code to record and query through AddHitMonster and IsHitMonster.
 */
using System;
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;

public class CPlayerSkill_Crow2_Flurry : CPlayerSkill
{

    public override void Start()
    {
        // Both phases restart here; m_fWaitTime is not reset, so it begins at its field default of
        // 0.
        m_bMotion = false;
        m_bAttack = false;
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    List<int> m_lstHitMonster = new List<int>();//현재몬스터가 해당 몬스터에게 이미 맞았는지를 체크..

    bool m_bMotion;
    bool m_bAttack;

    float m_fFixedY;
    float m_fWaitTime;

    public override void Update()
    {
        // A roll cancels the skill in any phase, including before any missile is launched.
        if (m_pUnit.pUnitInfo.bRoll)
        {
            OnDestroy();
            return;
        }
        if (!m_bMotion)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();

            if (eState == CAnimatorController.e_State.Skill2)
            {
                m_bMotion = true;
            }
            else
            {
                m_fFixedY = m_pUnit.pVisual.dicBipSocket["ArrowSocket"].position.y;
                m_pUnit.SetAnimState(42, false);
            }
        }
        else
        {
            // Targets are gathered and all missiles are queued in this one frame; m_bAttack keeps
            // this from running again.
            if (!m_bAttack)
            {
                m_bAttack = true;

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
                        if (fDistance < m_sSkillLevel.fMissileDistance)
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
                            // Missile i aims at the i-th unit found; once every unit has one, the
                            // rest go to random units. With 3 units and 5 missiles, missiles 0 to
                            // 2 go to units 0 to 2, and missiles 3 and 4 each pick one at random.
                            if (lstUnits.Count <= i)
                                iIndex = UnityEngine.Random.Range(0, lstUnits.Count);
                            else
                                iIndex = i;

                            pGetUnit = lstUnits[iIndex];
                            v3Position = pGetUnit.pMove.vPosition;
                        }
                        else
                        {
                            // With no unit in range, every missile aims at the same point
                            // fMissileDistance ahead.
                            v3Position = m_pUnit.pVisual.pTransform.position + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fMissileDistance;
                        }

                        Vector3 v3StartPos = m_pUnit.pVisual.dicBipSocket["ArrowSocket"].position;
                        // Start and aim point share height 0.5, so the direction is horizontal.
                        // Each missile ends fMissileDistance from the socket along that direction,
                        // past the target if the target is closer.
                        v3Position.y = v3StartPos.y = 0.5f;

                        Vector3 v3Dir = (v3Position - v3StartPos).normalized;

                        Ray ray = new Ray(v3StartPos, v3Dir);

                        pMissileManager.CreateMissile(m_pUnit, null, ray.origin + ray.direction * m_sSkillLevel.fMissileDistance, sMissileInfo.iIndex, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex
                            , Time.time + m_fWaitTime, "ArrowSocket");

                        // Each missile's launch time grows by fMissileDelay: with 0.1 the volley
                        // leaves at now, now+0.1 and now+0.2.
                        m_fWaitTime += m_sSkillLevel.fMissileDelay;
                    }
                }
            }

            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // Checked every frame after the motion starts; the skill lives until the animation
            // leaves Skill2.
            if (eState != CAnimatorController.e_State.Skill2 && m_bAttack)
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

    public void AddHitMonster(int iIndex)
    {
        m_lstHitMonster.Add(iIndex);
    }

    /// <summary>
    /// Linear search, so the cost grows with the number of recorded hits; a duplicate index is
    /// stored again and still returns true.
    /// </summary>
    public bool IsHitMonster(int iIndex)
    {
        for (int i = 0; i < m_lstHitMonster.Count; i++)
        {
            if (m_lstHitMonster[i] == iIndex)
                return true;
        }
        return false;
    }
}
