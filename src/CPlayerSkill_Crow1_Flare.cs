/*
 * Drives one use of a targeted shot as a per-frame state machine. Update first requests the skill
 * animation until the unit reports it, then waits out the scaled motion delay. It then fires a
 * single missile at the nearest enemy in range, or at a point straight ahead, and schedules a
 * circular damage area where the missile lands. The skill ends itself a little after the missile's
 * fSpeedS time. DamageAfterProcess adds splash damage to units standing near the unit that was
 * hit, with an explosion effect and sound on each one that takes damage.
 */
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;

public class CPlayerSkill_Crow1_Flare : CPlayerSkill
{
    /// <summary>
    /// Time after which the shot fires; set once, when the animation state is first seen.
    /// </summary>
    float m_fStartTime;
    /// <summary>
    /// Time after which the skill ends; stays 0 until the shot is fired.
    /// </summary>
    float m_fDestroyTime;

    /// <summary>
    /// True once the unit's animation has reached the skill state; m_bAttack becomes true when the
    /// shot fires, and both only ever move from false to true.
    /// </summary>
    bool m_bMotion;
    bool m_bAttack;
    public CPlayerSkill_Crow1_Flare()
    {
    }

    public override void Start()
    {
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
            
            if (eState == CAnimatorController.e_State.Skill1)
            {
                m_bMotion = true;
                // The delay is divided by animation speed, so a faster animation fires sooner:
                // fMotionDelay 0.5 with fAnimSpeed 2 fires 0.25 s after the state is seen.
                m_fStartTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
            }
            else
            {
                // Requested again every frame until GetAnimState reports Skill1, so the delay only
                // starts once the motion is actually playing.
                m_pUnit.SetAnimState(41, false);
            }
        }
        else if (!m_bAttack && m_fStartTime < Time.time)
        {
            // Set before the missile lookup so the shot never repeats. If that lookup fails, the
            // early return leaves m_fDestroyTime at 0 and the end check on the next frame destroys
            // the skill.
            m_bAttack = true;

            CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
            stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

            if (sMissileInfo.iIndex == 0)
                return;

            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            CUnit pEnemy = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);

            // The default aim is fSearchDistance straight ahead; the nearest enemy replaces it
            // only when closer than fSearchDistance plus the player's fPlusRange.
            Vector3 v3EndPosition = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;
            if (pEnemy != null)
            {
                float fDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pEnemy.pMove.vPosition);
                if (fDistance < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange)
                {
                    v3EndPosition = pEnemy.pMove.vPosition;
                }
            }
            // Flattened to ground height, so the missile target and the damage circle share the
            // same ground point.
            v3EndPosition.y = 0;

            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();
            // Turning the unit and clearing the stick input happen only when neither the current
            // nor the queued animation is Roll; the missile is launched either way.
            if (eState != CAnimatorController.e_State.Roll && eNextState != CAnimatorController.e_State.Roll)
            {
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3EndPosition);

                m_pUnit.pMove.v2UIPosition = Vector2.zero;
            }

            pMissileManager.CreateMissile(m_pUnit, null, v3EndPosition, sMissileInfo.iIndex, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time, "ArrowSocket");

            float fSpeedS = sMissileInfo.fSpeedS;
            // Ends the skill at launch plus fSpeedS plus 10%, so fSpeedS 2 gives 2.2 s. This keeps
            // the skill alive past the damage trigger scheduled at launch plus fSpeedS.
            m_fDestroyTime = Time.time + fSpeedS + fSpeedS * 0.1f;

            float fAttackDistance = m_sSkillLevel.fAttackDistance;
            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            // Damage circle of radius fAttackDistance centred on the target point, set to go off
            // fSpeedS after launch.
            pTriggerManager.CreateTrigger(new CTriggerDamageAreaCircle(Time.time + fSpeedS, 0, m_pUnit.iIndex, v3EndPosition, m_sSkillInfo.iIndex
                , fAttackDistance));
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
        // Splash needs the unit that was hit as its centre; without one nothing happens.
        if (m_pOtherUnit == null)
            return;

        float fAttackDistance = m_sSkillLevel.fAttackDistance;
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        //공격범주에 들어가는 타깃들을 찾는다..
        CUnit pGetUnit = null;
        List<CUnit> lstUnits = new List<CUnit>();
        for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
        {
            pGetUnit = pUnitManager.lstUnit[i];
            // The unit that was hit is skipped, so only units around it take this extra damage,
            // with distance measured in 2D from its position.
            if (m_pOtherUnit.iIndex != pGetUnit.iIndex && pUnitManager.AttackAble(m_pUnit, pGetUnit, true, true))
            {
                //거리가 닿는 타깃적용..
                float fDistance = CDefine.GetDistance2D(m_pOtherUnit.pMove.vPosition, pGetUnit.pMove.vPosition);
                if (fDistance < fAttackDistance)
                {
                    lstUnits.Add(pGetUnit);
                }
            }
        }
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
        for (int i = 0; i < lstUnits.Count; i++)
        {
            CUnitManager.e_DamageResult eResult = pUnitManager.DamageProcess(m_pUnit, lstUnits[i], lstUnits[i].GetHitPos(), 0, false, CCollisionProcess.e_CollisionPart.BODY, 0, 0
                , m_sSkillLevel.iMissileIndex, m_sSkillInfo.iIndex, 1f, CSingleton<CInput>.Instance.eAutoFire);

            // Effect and sound play only for hits that DamageProcess reports as ok or
            // dead_monster; other results pass silently.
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
        if (m_pOtherUnit == null)
            return;
    }
}
