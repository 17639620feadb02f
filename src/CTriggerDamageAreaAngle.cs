/*
 * Repeats area damage from the unit at iIndex around a fixed point. Start hits once, and Update
 * hits again each time m_fAttackDelay seconds have built up, for the life of the trigger. Each hit
 * does the same steps. It collects units whose 2D distance to the point, or to one of their
 * non-weapon colliders, is within range, and keeps those that can be attacked, have body collision
 * and pass an optional facing cone. It then sorts them nearest first from the caster and damages
 * up to m_iDamageUnitCount of them. The hit effect's missile comes from the first skill level for
 * the user, or the first monster-skill missile otherwise.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CTriggerDamageAreaAngle : CTrigger
{
    Vector3 m_v3Position;
    int m_iSkillindex;
    int m_iTargetIndex;
    /// <summary>
    /// Accumulates Time.deltaTime; it is reset to 0 after each hit rather than reduced by the
    /// delay, so leftover time past the delay is dropped.
    /// </summary>
    float m_fUpdateTime = 0f;
    float m_fRange;
    float m_fAngle;
    /// <summary>
    /// Targets closer than this distance skip the facing-cone test; 0 applies the cone to every
    /// target.
    /// </summary>
    float m_fNear;
    float m_fDamagePer;
    bool m_bHitEffect;

    /// <summary>
    /// Passed to DamageProcess: true for the first damaged target of the first hit only, then
    /// false, except user skills 103 and 106, which set it true before every target.
    /// </summary>
    bool m_bFirstAttack = true;
    float m_fAttackDelay = 0.5f;

    /// <summary>
    /// 0 means no cap; otherwise only this many of the nearest sorted targets are damaged per hit,
    /// e.g. 2 with four targets damages the two nearest.
    /// </summary>
    int m_iDamageUnitCount;

    /// <summary>
    /// m_lstUnit is cleared at the start of each tick, so only targets found in that tick are hit.
    /// </summary>
    List<CUnit> m_lstUnit = new List<CUnit>();
    /// <summary>
    /// Keyed by unit index. Entries are only added, never replaced or removed, so a unit keeps the
    /// hit position from the first hit that found it.
    /// </summary>
    Dictionary<int, Vector3> m_dicHitPosition = new Dictionary<int, Vector3>();

    /// <summary>
    /// Caster cached for SortByOrder, which measures distances from it.
    /// </summary>
    CUnit m_pUnit;

    public CTriggerDamageAreaAngle(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Position, int iSkillIndex, float fRange, float fAngle = 0f, int iTargetIndex = 0, float fNear = 0f, bool bHitEffect = true, float fDamagePer = 0f,float fAttackDelay =0.5f, int iDamageUnitCount = 0)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_v3Position = v3Position;
        m_iSkillindex = iSkillIndex;
        m_iTargetIndex = iTargetIndex;
        m_fRange = fRange;
        m_fAngle = fAngle;
        m_fNear = fNear;
        m_bHitEffect = bHitEffect;
        m_fDamagePer = fDamagePer;
        m_fAttackDelay = fAttackDelay;
        m_iDamageUnitCount = iDamageUnitCount;
    }

    public override void Start()
    {
        Damage();
    }

    // Delete
    public override void OnDestroy()
    {
    }

    /// <summary>
    /// With a 0.5 delay at about 60 fps, roughly 30 frames pass between hits; a hit also happens in
    /// Start, so the first repeat comes one delay later.
    /// </summary>
    public override void Update()
    {
        m_fUpdateTime += Time.deltaTime;
        if (m_fUpdateTime < m_fAttackDelay)
            return;

        m_fUpdateTime = 0f;
        Damage();
    }

    void Damage()
    {
        CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        // If the caster is missing, this hit is skipped, but Update keeps trying on later delays.
        CUnit pUnit = pUnitMgr.GetUnit(iIndex);
        if (pUnit == null)
            return;

        m_pUnit = pUnit;


        CUIManager UIMgr = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CSoundManager SoundMgr = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);


        int iMissileIndex = 0;

        // The missile index stays 0 when the skill has no levels or the monster skill lists no
        // missiles; the effect lookup later then finds no missile.
        if (pUnit.eUnitType == CUnit.e_UnitType.user)
        {
            CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
            stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(m_iSkillindex);

            if (sSkillInfo.lstLevel != null && sSkillInfo.lstLevel.Count > 0)
            {
                iMissileIndex = sSkillInfo.lstLevel[0].iMissileIndex;
            }
        }
        else
        {
            CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
            stMonsterSkill sMonsterSkillInfo = pCardControl.GetMonsterSkill(m_iSkillindex);

            if (sMonsterSkillInfo.lstMissileIndex != null && sMonsterSkillInfo.lstMissileIndex.Count > 0)
            {
                iMissileIndex = sMonsterSkillInfo.lstMissileIndex[0];
            }
        }

        // Cleared here so each hit only damages targets found in this pass.
        m_lstUnit.Clear();
        CUnit pTarget = null;
        float fDistance = 0f;
        for (int i = 0; i < pUnitMgr.lstUnit.Count; ++i)
        {
            pTarget = pUnitMgr.lstUnit[i];
            if (pTarget == null)
                continue;

            bool bInRange = false;

            // Default hit point; replaced below by a collider point when only a collider, not the
            // unit's position, is in range.
            Vector3 v3Pos = pTarget.GetHitPos();

            //Distance로 전체 타겟 및 전체 충돌체크
            fDistance = CDefine.GetDistance2D(m_v3Position, pTarget.pMove.vPosition);
            // 2D distance from the area point to the unit's move position, not its hit position.
            if (fDistance <= m_fRange)
            {
                bInRange = true;
            }

            // Non-weapon colliders are checked only when the unit's position is out of range; the
            // first collider in range wins and sets the hit point.
            if (bInRange == false)
            {
                //Distacne로 전체 충돌 체크 했으로 충돌체에 대한 예외처리만
                CCollisionProcess pCollision = null;
                for (int j = 0; j < pTarget.lstCollisionProcess.Count; ++j)
                {
                    pCollision = pTarget.lstCollisionProcess[j];
                    if (pCollision != null)
                    {
                        if (pCollision.COLLISION_PART != CCollisionProcess.e_CollisionPart.WEAPON)
                        {
                            fDistance = CDefine.GetDistance2D(m_v3Position, pCollision.transform.position);
                            // A collider also counts when the point lies within its GetSize(),
                            // even if that is beyond m_fRange, so a large body can be hit from
                            // outside the range.
                            if (fDistance <= m_fRange || CDefine.GetDistance2D(m_v3Position, pCollision.transform.position) <= pCollision.GetSize())
                            {
                                bInRange = true;

                                // The hit point is raised to at least half the unit's height above
                                // its move position, e.g. a move y of 0 and height 2 gives a
                                // minimum y of 1.
                                Vector3 v = pCollision.GetComponent<Collider>().ClosestPointOnBounds(pCollision.transform.position);
                                if (v.y < pTarget.pMove.vPosition.y + pTarget.GetHeight() * 0.5f)
                                    v.y = pTarget.pMove.vPosition.y + pTarget.GetHeight() * 0.5f;
                                v3Pos = v;

                                break;
                            }
                        }
                    }
                }
            }

            // Attackability and body collision are checked only after range, so units out of range
            // never reach AttackAble.
            if (bInRange == true &&
                pUnitMgr.AttackAble(pUnit, pTarget, true, true) &&
                pTarget.IsEnableCollision(CCollisionProcess.e_CollisionPart.BODY) == true)
            {
                // fDistance here is the unit distance, or the distance of the collider that
                // matched, whichever set bInRange.
                if (m_fNear == 0f || m_fNear < fDistance)
                {
                    // Vector3.Angle is unsigned, so m_fAngle 45 keeps targets within 45 degrees of
                    // the caster's forward on either side, a 90 degree cone; the direction is
                    // measured from the area point, not from the caster.
                    if (m_fAngle > 0f)
                    {
                        Vector3 v3Dir = pTarget.pMove.vPosition - m_v3Position;
                        float fAngle = Vector3.Angle(v3Dir, pUnit.pVisual.pTransform.forward);
                        if (fAngle > m_fAngle)
                            continue;
                    }
                }
                m_lstUnit.Add(pTarget);

                if (m_dicHitPosition.ContainsKey(pTarget.iIndex) == false)
                    m_dicHitPosition.Add(pTarget.iIndex, v3Pos);
            }
        }

        // Sorted before the cap is applied, so m_iDamageUnitCount keeps the nearest units.
        m_lstUnit.Sort(SortByOrder);

        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            // i equals the cap after exactly m_iDamageUnitCount targets have been handled.
            if (m_iDamageUnitCount > 0 && i == m_iDamageUnitCount)
                break;

            pTarget = m_lstUnit[i];
            if (pTarget == null)
                continue;

            Vector3 v3BulletPos = Vector3.zero;
            float fDamagePer = 1f;
            // A nonzero m_fDamagePer is used for every target; 0 falls back to a full ratio of 1.
            if (m_fDamagePer == 0)
            {
                //skill dot change damege 50% constant
                if (pUnit.eUnitType == CUnit.e_UnitType.user && m_iSkillindex == 31 && pTarget.iIndex != m_iTargetIndex)
                    fDamagePer = 0.5f;
            }
            else
            {
                fDamagePer = m_fDamagePer;
            }

            if (pUnit.eUnitType == CUnit.e_UnitType.user)
            {
                // These two skills treat every target as a first attack.
                if (m_iSkillindex == 103 || m_iSkillindex == 106)
                {
                    m_bFirstAttack = true;
                }
            }
            // The position stored in the dictionary takes priority over the target's current hit
            // position.
            Vector3 vHitPos = pTarget.GetHitPos();
            if (m_dicHitPosition.ContainsKey(pTarget.iIndex))
                vHitPos = m_dicHitPosition[pTarget.iIndex];

            // A raw damage of 0 is passed together with the ratio, missile and skill index, so the
            // amount dealt is worked out inside DamageProcess.
            CUnitManager.e_DamageResult eDamageResult = pUnitMgr.DamageProcess(pUnit, pTarget, vHitPos + v3BulletPos, 0, m_bFirstAttack, CCollisionProcess.e_CollisionPart.BODY, fDamagePer, 0f, iMissileIndex, m_iSkillindex);

            if (eDamageResult == CUnitManager.e_DamageResult.ok || eDamageResult == CUnitManager.e_DamageResult.kill)
            {
                if (m_bHitEffect == true)
                {
                    CMissileManager pMissileMgr = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                    stMissileInfo sMissile = pMissileMgr.GetMissileInfo(iMissileIndex);

                    if (sMissile.iIndex != 0)
                    {
                        UIMgr.AddDamageFX(sMissile.strExplosionFile, vHitPos + v3BulletPos, sMissile.fExplosionScale, sMissile.fExplosionTime);
                        SoundMgr.Play(sMissile.strExplosionSound);
                    }
                }
            }

            // Runs after every non-null target, damaged or not, so only the first target handled
            // keeps the first-attack flag.
            m_bFirstAttack = false;
        }
    }

    /// <summary>
    /// Returns the difference in 2D distance from the caster times 100, cast to int, so units less
    /// than 0.01 apart in distance compare as equal, e.g. 3.004 and 3.0 give 0.4, which becomes 0.
    /// </summary>
    int SortByOrder(CUnit a, CUnit b)
    {
        return (int)((CDefine.GetDistance2D(m_pUnit.pMove.vPosition, a.pMove.vPosition) - CDefine.GetDistance2D(m_pUnit.pMove.vPosition, b.pMove.vPosition)) * 100f);
    }
}
