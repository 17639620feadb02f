/*
 * On each interval tick in Update, hits the target with a skill's damage: the damage amount is
 * given as 0 and the skill index is passed instead.
 */
using UnityEngine;

/// <summary>
/// Hits a unit with a skill's damage every fInterval seconds while it runs (once when it has no
/// duration).
/// </summary>
public class CTriggerSkillDamage : CTrigger
{
    int m_iAttackIndex;
    int m_iSkillIndex;
    float m_fInterval;
    /// <summary>
    /// Time of the next hit. It starts at 0, so the first Update after the start time hits at once.
    /// </summary>
    float m_fNextTime;

    public CTriggerSkillDamage(float fStartTime, float fDurationTime, int iAttackIndex, int iTargetIndex, int iSkillIndex, float fInterval)
        : base(fStartTime, fDurationTime, iTargetIndex)
    {
        m_iAttackIndex = iAttackIndex;
        m_iSkillIndex = iSkillIndex;
        m_fInterval = fInterval;
    }

    public override void Update()
    {
        if (Time.time < m_fNextTime)
            return;
        // The next time is set before the unit checks, so a missing or dead target still waits a
        // full interval. With fInterval 0.5 and a hit at 3.0, the next hit comes at 3.5 or later.
        m_fNextTime = Time.time + m_fInterval;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pAttack = pUnitManager.GetUnit(m_iAttackIndex);
        CUnit pTarget = pUnitManager.GetUnit(iIndex);
        if (pAttack == null || pTarget == null || pTarget.pUnitInfo.bDied)
            return;

        pUnitManager.DamageProcess(pAttack, pTarget, pTarget.GetHitPos(), 0, false, CCollisionProcess.e_CollisionPart.BODY, 0f, 0f, 0, m_iSkillIndex);
    }
}
