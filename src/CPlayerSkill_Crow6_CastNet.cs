/*
 * Throws one missile straight ahead once the sixth skill animation has run for its scaled motion
 * delay, and spreads its damage to units around whatever it hits. Update requests the animation
 * until it plays. It then turns the unit toward the nearest enemy in range, or a point ahead, and
 * launches a level missile from the arrow socket along the visual's forward axis.
 * DamageAfterProcess damages each other attackable unit within fAttackDistance of the unit hit,
 * playing the explosion effect and sound on each success. The skill ends when the animation leaves
 * Skill6 after firing, or on a roll.
 */
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;

public class CPlayerSkill_Crow6_CastNet : CPlayerSkill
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

        // Counted every frame, but reset to 0 when Skill6 is first seen.
        m_fUpdateTime += Time.deltaTime;
        if (!m_bMotion)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if (eState == CAnimatorController.e_State.Skill6)
            {
                m_fUpdateTime = 0;
                m_bMotion = true;
            }
            else
            {
                m_pUnit.SetAnimState(46, false);
            }
        }
        else
        {
            // Fires when animation time reaches fMotionDelay: 0.8 at speed 2 means 0.4 s after the
            // motion starts.
            if (!m_bAttack && m_sSkillLevel.fMotionDelay <= m_fUpdateTime * m_sSkillLevel.fAnimSpeed)
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                CUnit pEnemy = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);

                //거리가 닿는 타깃적용..
                Vector3 v3EndPosition = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;
                // The enemy replaces the forward point only within fSearchDistance plus the
                // player's fPlusRange.
                if (pEnemy != null)
                {
                    float fDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pEnemy.pMove.vPosition);
                    if (fDistance < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange)
                    {
                        v3EndPosition = pEnemy.pMove.vPosition;
                    }
                }

                v3EndPosition.y = 0;

                // The unit turns toward the ground-level point, and clearing v2UIPosition drops
                // the stick input at the same time.
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3EndPosition);
                m_pUnit.pMove.v2UIPosition = Vector2.zero;

                // Marked as fired before the missile lookup, so a failed lookup still ends the
                // skill when the animation leaves Skill6.
                m_bAttack = true;

                CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

                if (sMissileInfo.iIndex == 0)
                    return;

                Vector3 v3StartPos = m_pUnit.pVisual.dicBipSocket["ArrowSocket"].position;
                // The direction comes from the visual's forward axis, not from v3EndPosition, so
                // the missile follows whatever facing the transform has this frame.
                Vector3 v3Position = m_pUnit.pVisual.pTransform.position + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fMissileDistance;

                // Both heights are set to 0.5 so the flight is level.
                v3Position.y = v3StartPos.y = 0.5f;

                Vector3 v3Dir = (v3Position - v3StartPos).normalized;
                Ray ray = new Ray(v3StartPos, v3Dir);
                pMissileManager.CreateMissile(m_pUnit, null, ray.origin + ray.direction * m_sSkillLevel.fMissileDistance, m_sSkillLevel.iMissileIndex, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex
                    , Time.time, "ArrowSocket", Vector3.zero, ray.origin);
            }

            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // A Roll animation state also ends the skill, even before the shot.
            if (( eState != CAnimatorController.e_State.Skill6 && m_bAttack ) ||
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
        // Spreading is centred on the unit hit, so nothing happens without one.
        if (m_pOtherUnit == null)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        //공격범주에 들어가는 타깃들을 찾는다..
        CUnit pGetUnit = null;
        List<CUnit> lstUnits = new List<CUnit>();
        for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
        {
            pGetUnit = pUnitManager.lstUnit[i];
            // The unit hit is left out; every other unit is measured in 2D from its position.
            if (m_pOtherUnit.iIndex != pGetUnit.iIndex && pUnitManager.AttackAble(m_pUnit, pGetUnit, true, true))
            {
                //거리가 닿는 타깃적용..
                float fDistance = CDefine.GetDistance2D(m_pOtherUnit.pMove.vPosition, pGetUnit.pMove.vPosition);
                if (fDistance < m_sSkillLevel.fAttackDistance)
                {
                    lstUnits.Add(pGetUnit);
                }
            }
        }
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
        for (int i = 0; i < lstUnits.Count; i++)
        {
            // Each nearby unit gets its own DamageProcess call at its own hit position, using the
            // skill's missile and skill indices.
            CUnitManager.e_DamageResult eResult = pUnitManager.DamageProcess(m_pUnit, lstUnits[i], lstUnits[i].GetHitPos(), 0, false, CCollisionProcess.e_CollisionPart.BODY, 0, 0
                , m_sSkillLevel.iMissileIndex, m_sSkillInfo.iIndex, 1f, CSingleton<CInput>.Instance.eAutoFire);

            // Only ok and dead_monster results get the effect and sound; the missile info is
            // looked up again for each unit.
            if (eResult == CUnitManager.e_DamageResult.ok || eResult == CUnitManager.e_DamageResult.dead_monster)
            {
                CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
                if (sMissileInfo.iIndex != 0)
                {
                    //이펙트
                    pUIManager.AddDamageFX(sMissileInfo.strExplosionFile, lstUnits[i].GetHitPos(), sMissileInfo.fExplosionScale, sMissileInfo.fExplosionTime, false, false);
                    //사운드
                    pSoundManager.Play(sMissileInfo.strExplosionSound,false);
                }
            }
        }
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
    {
    }
}
