/*
 * Rushes the monster at the nearest enemy and back. Start schedules both legs at once as two
 * CTriggerMove triggers, the return one given m_fRushEndTime, and turns weapon collision on.
 * Update turns collision off once the rush leg is over and ends the skill after both legs or on
 * death.
 */
using UnityEngine;

/// <summary>
/// 돌진 후 복귀: the monster rushes at the nearest enemy in fTime (1 second when not set), hitting
/// what its weapon touches, then goes back to where it started in the same time.
/// </summary>
public class CMonsterSkillRushReturn : CMonsterSkill
{
    Vector3 m_v3Start;
    float m_fRushEndTime;
    float m_fEndTime;
    bool m_bReturn;

    public override void Start()
    {
        SetSkillAnimation();
        float fTime = m_sMonsterSkill.fTime > 0f ? m_sMonsterSkill.fTime : 1f;
        m_v3Start = m_pUnit.pMove.vPosition;
        m_fRushEndTime = Time.time + fTime;
        // Example: fTime 1.5 started at time 10 gives a rush end of 11.5 and a skill end of 13.
        m_fEndTime = m_fRushEndTime + fTime;
        m_bReturn = false;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pEnemy = pUnitManager.SearchToNearestEnemy(m_pUnit);
        // With no enemy, nothing moves and collision stays off, yet Update still waits out both
        // legs before ending.
        if (pEnemy == null)
            return;

        Vector3 v3Target = pEnemy.pMove.vPosition;
        // Without a distance, the target is the enemy's own position, height included; with one,
        // it is that far horizontally toward the enemy, at the start's height.
        if (m_sMonsterSkill.fRushDistance > 0f)
        {
            Vector3 v3Diff = v3Target - m_v3Start;
            v3Diff.y = 0f;
            v3Target = m_v3Start + v3Diff.normalized * m_sMonsterSkill.fRushDistance;
        }

        m_pUnit.pMonsterInfo.iFollowTargetIndex = pEnemy.iIndex;
        m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true);
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, m_pUnit.iIndex, m_v3Start, v3Target));
        pTriggerManager.CreateTrigger(new CTriggerMove(m_fRushEndTime, fTime, m_pUnit.iIndex, v3Target, m_v3Start));
    }

    public override void Update()
    {
        // m_bReturn makes this switch happen only once.
        if (m_bReturn == false && m_fRushEndTime < Time.time)
        {
            m_bReturn = true;
            m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
        }
        if (m_pUnit.pUnitInfo.bDied || m_fEndTime < Time.time)
        {
            // Collision is switched off here too, since death can come during the rush leg.
            m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
            OnDestroy();
        }
    }
}
