/*
 * Start spawns illusion units from a fixed skin list. Update then steps the caster and illusions
 * through the Spawn animation, waits fMotionDelay, moves them into Skill2, and after a fire delay
 * scaled by attack speed shoots one horizontal missile from each. The skill ends once neither the
 * current nor the next animation is Skill2. OnDestroy marks the illusions dead, fades them out
 * over one second, and removes them.
 */
using UnityEngine;
using ScottGarland;
using System.Collections.Generic;

public class CPlayerSkill_Slime8_Ranger : CPlayerSkill
{
    /// <summary>
    /// m_bMotion and m_bMotion2 mark that Spawn, then Skill2, was confirmed as the next animation
    /// state.
    /// </summary>
    bool m_bMotion = false;
    bool m_bMotion2 = false;
    /// <summary>
    /// m_bAttack means the fire time has been set; m_bShoot means the missiles have already been
    /// created, so they fire once.
    /// </summary>
    bool m_bAttack = false;
    bool m_bShoot = false;
    /// <summary>
    /// Scratch ray rebuilt for each shot; only its origin and direction are used.
    /// </summary>
    Ray m_ray;
    float m_fFireTime = 0;
    float m_fMotionDelay = 0;

    List<CUnit> m_lstUnitIllusion = new List<CUnit>();
    /// <summary>
    /// Skin entries passed by reference to the inherited CreateIllusion, which builds the illusion
    /// units from them.
    /// </summary>
    List<cItemSkin> m_lstSkin = new List<cItemSkin>();
    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
        m_bShoot = false;
        m_fFireTime = 0f;

        m_lstSkin.Add(new cItemSkin(0));
        m_lstSkin.Add(new cItemSkin(1040));
        m_lstSkin.Add(new cItemSkin(1041));
        m_lstSkin.Add(new cItemSkin(1043));
        m_lstSkin.Add(new cItemSkin(1044));

        CreateIllusion(ref m_lstUnitIllusion, ref m_lstSkin);
    }

    public override void OnDestroy()
    {
        // With fRate 1, the fade starts now and lasts 1 s, and removal is at +1 s, so each
        // illusion is removed just as the fade completes.
        float fRate = 1f;
        for (int i = 0; i < m_lstUnitIllusion.Count; i++)
        {
            CUnit pUnit = m_lstUnitIllusion[i];
            if (pUnit != null && pUnit.pUnitInfo != null)
            {
                // Marked dead immediately, before the delayed removal.
                pUnit.pUnitInfo.bDied = true;
                CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.CreateTrigger(new CTriggerRemoveUnit(Time.time + fRate, 0, pUnit.iIndex));
                pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time + fRate - 1f, 1f, pUnit.sVisualIndex, "_Color"));
            }
        }
        CommonOnDestroy();
    }

    public override void Update()
    {
        CAnimatorController.e_State eState = m_pUnit.GetAnimState();
        // Checks use the next state, so each phase advances as soon as the transition is queued,
        // not after it plays.
        CAnimatorController.e_State eNextAniState = m_pUnit.GetNextAnimState();
        if (!m_bMotion)
        {
            // Spawn is requested on the caster and every illusion each frame until it is queued.
            // The return keeps the later phases from running in the same frame.
            if (eNextAniState == CAnimatorController.e_State.Spawn)
            {
                m_bMotion = true;
                // The Skill2 phase starts only after fMotionDelay from the Spawn confirmation.
                m_fMotionDelay = Time.time + m_sSkillLevel.fMotionDelay;
            }
            else
            {
                m_pUnit.SetAnimState(CAnimatorController.e_State.Spawn);
                for (int i = 0; i < m_lstUnitIllusion.Count; i++)
                {
                    m_lstUnitIllusion[i].SetAnimState(CAnimatorController.e_State.Spawn);
                }
                return;
            }
        }
        else
        {
            if (Time.time < m_fMotionDelay) return;

            if (!m_bMotion2)
            {
                if (eNextAniState == CAnimatorController.e_State.Skill2)
                {
                    m_bMotion2 = true;
                }
                else
                {
                    m_pUnit.SetAnimState(CAnimatorController.e_State.Skill2);
                    for (int i = 0; i < m_lstUnitIllusion.Count; i++)
                    {
                        m_lstUnitIllusion[i].SetAnimState(CAnimatorController.e_State.Skill2);
                    }
                    return;
                }
            }
            else
            {
                if (!m_bAttack)
                {
                    m_bAttack = true;

                    float fAttackSpeed = m_sSkillLevel.fAnimSpeed;
                    // Speeds below 1 fall back to the character's attack speed. For example, speed
                    // 2 fires 0.2 s after this frame.
                    if (fAttackSpeed < 1f)
                    {
                        fAttackSpeed = m_pUnit.pCharacter.GetAttackSpeed();
                    }
                    m_fFireTime = Time.time + 0.4f / fAttackSpeed;
                }

                if (m_bAttack && !m_bShoot && m_fFireTime < Time.time)
                {
                    m_bShoot = true;

                    CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                    stMissileInfo sMissile = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

                    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                    // The target only decides left or right. With no enemy in range, the point
                    // ahead of the unit decides instead. The shot always goes fSearchDistance
                    // along +x or −x.
                    CUnit pTargetUnit = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
                    Vector3 v3TargetPosition = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;
                    if (pTargetUnit != null)
                    {
                        float fDist = Vector3.Distance(m_pUnit.pMove.vPosition, pTargetUnit.pMove.vPosition);
                        if (fDist < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange)
                        {
                            v3TargetPosition = pTargetUnit.pMove.vPosition;
                        }
                    }

                    if (m_pUnit.pMove.vPosition.x <= v3TargetPosition.x)
                    {
                        v3TargetPosition = m_pUnit.pMove.vPosition + new Vector3(m_sSkillLevel.fSearchDistance, 0f, 0f);
                    }
                    else
                    {
                        v3TargetPosition = m_pUnit.pMove.vPosition + new Vector3(-m_sSkillLevel.fSearchDistance, 0f, 0f);
                    }
                    v3TargetPosition.y = 0f;
                    m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPosition);
                    m_pUnit.pMove.v2UIPosition = Vector2.zero;

                    Vector3 v3Pos = m_pUnit.pMove.vPosition;
                    // Both ends are set to a height of 0.5, so the ray is flat. The missile is
                    // aimed 100 units along it.
                    v3TargetPosition.y = v3Pos.y = 0.5f;
                    Vector3 v3Direction = (v3TargetPosition - v3Pos).normalized;
                    m_ray = new Ray(v3Pos, v3Direction);
                    pMissileManager.CreateMissile(m_pUnit, null, m_ray.origin + m_ray.direction * 100f, sMissile.iIndex, sMissile.strLaunchSound, m_sSkillInfo.iIndex, Time.time, "ArrowSocket", Vector3.zero, m_ray.origin, CUnit.e_UnitType.user);
                    for (int i = 0; i < m_lstUnitIllusion.Count; i++)
                    {
                        // Illusion i uses the missile index one past the caster's, plus i.
                        sMissile = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex + 1 + i);

                        // The side test reuses v3TargetPosition from the previous shot. The first
                        // illusion follows the caster's side, and each later one follows the side
                        // of the illusion before it.
                        if (m_pUnit.pMove.vPosition.x <= v3TargetPosition.x)
                        {
                            v3TargetPosition = m_lstUnitIllusion[i].pMove.vPosition + new Vector3(m_sSkillLevel.fSearchDistance, 0f, 0f);
                        }
                        else
                        {
                            v3TargetPosition = m_lstUnitIllusion[i].pMove.vPosition + new Vector3(-m_sSkillLevel.fSearchDistance, 0f, 0f);
                        }
                        v3TargetPosition.y = 0f;
                        m_lstUnitIllusion[i].SetTargetRotation(m_lstUnitIllusion[i].pMove.vPosition, v3TargetPosition);
                        m_lstUnitIllusion[i].pMove.v2UIPosition = Vector2.zero;
                                                
                        v3Pos = m_lstUnitIllusion[i].pMove.vPosition;
                        v3TargetPosition.y = v3Pos.y = 0.5f;
                        v3Direction = (v3TargetPosition - v3Pos).normalized;
                        m_ray = new Ray(v3Pos, v3Direction);
                        // Illusion missiles are created with the monster unit type, while the
                        // caster's uses user.
                        pMissileManager.CreateMissile(m_lstUnitIllusion[i], null, m_ray.origin + m_ray.direction * 100f, sMissile.iIndex, sMissile.strLaunchSound, m_sSkillInfo.iIndex, Time.time, "ArrowSocket", Vector3.zero, m_ray.origin, CUnit.e_UnitType.monster);
                    }
                }

                // Checked on every frame after Skill2 is confirmed. The skill ends as soon as
                // Skill2 is neither current nor next.
                if (eState != CAnimatorController.e_State.Skill2 && 
                    eNextAniState != CAnimatorController.e_State.Skill2)
                {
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
        if (m_pOtherUnit == null) return;
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
        if (m_pOtherUnit == null) return;
    }
}
