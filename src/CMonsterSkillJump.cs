/*
 * Makes the monster jump at the nearest enemy one or more times: Start makes the first jump, and
 * Update makes each next one once the current jump's time is up, ending the skill after the last
 * jump or on death.
 */
using UnityEngine;

/// <summary>
/// 점프: the monster jumps at the nearest enemy iJumpCount times (at least once), each jump at most
/// fJumpDistance long and fJumpHeight high, and lasting fTime (1 second when not set).
/// </summary>
public class CMonsterSkillJump : CMonsterSkill
{
    int m_iJumpCount;
    float m_fJumpEndTime;

    public override void Start()
    {
        m_iJumpCount = 0;
        SetSkillAnimation();
        Jump();
    }

    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bDied)
        {
            OnDestroy();
            return;
        }
        if (Time.time < m_fJumpEndTime)
            return;

        // Example: with iJumpCount 3, Start makes one jump and Update makes two more, then
        // OnDestroy runs once the third one's time is up; 0 or less still gives one jump.
        if (m_iJumpCount < Mathf.Max(1, m_sMonsterSkill.iJumpCount))
            Jump();
        else
            OnDestroy();
    }

    void Jump()
    {
        ++m_iJumpCount;
        float fTime = m_sMonsterSkill.fTime > 0f ? m_sMonsterSkill.fTime : 1f;
        // Count and end time are set before looking for an enemy, so a jump with no enemy still
        // counts and still waits fTime.
        m_fJumpEndTime = Time.time + fTime;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pEnemy = pUnitManager.SearchToNearestEnemy(m_pUnit);
        if (pEnemy == null)
            return;

        Vector3 v3Start = m_pUnit.pMove.vPosition;
        Vector3 v3Diff = pEnemy.pMove.vPosition - v3Start;
        v3Diff.y = 0f;
        // The difference is flattened, so the cap is horizontal: an enemy 10 units off with
        // fJumpDistance 4 gives a landing 4 units toward it at the start's height; 0 means no cap.
        if (m_sMonsterSkill.fJumpDistance > 0f && v3Diff.magnitude > m_sMonsterSkill.fJumpDistance)
            v3Diff = v3Diff.normalized * m_sMonsterSkill.fJumpDistance;

        m_pUnit.pMonsterInfo.iFollowTargetIndex = pEnemy.iIndex;
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, m_pUnit.iIndex, v3Start, v3Start + v3Diff, true, m_sMonsterSkill.fJumpHeight));
    }
}
