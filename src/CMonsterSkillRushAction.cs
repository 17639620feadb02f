using UnityEngine;

/// <summary>
/// 돌진 액션: the monster plays the skill's motion and rushes fRushDistance (to the nearest enemy
/// when no distance is set) in fTime (1 second when not set), hitting what its weapon touches.
/// </summary>
public class CMonsterSkillRushAction : CMonsterSkill
{
    float m_fEndTime;

    public override void Start()
    {
        SetSkillAnimation();
        float fTime = m_sMonsterSkill.fTime > 0f ? m_sMonsterSkill.fTime : 1f;
        m_fEndTime = Time.time + fTime;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pEnemy = pUnitManager.SearchToNearestEnemy(m_pUnit);
        if (pEnemy == null)
            return;

        Vector3 v3Start = m_pUnit.pMove.vPosition;
        Vector3 v3Diff = pEnemy.pMove.vPosition - v3Start;
        v3Diff.y = 0f;
        if (m_sMonsterSkill.fRushDistance > 0f)
            v3Diff = v3Diff.normalized * m_sMonsterSkill.fRushDistance;

        m_pUnit.pMonsterInfo.iFollowTargetIndex = pEnemy.iIndex;
        m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true);
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, m_pUnit.iIndex, v3Start, v3Start + v3Diff));
    }

    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bDied || m_fEndTime < Time.time)
        {
            m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
            OnDestroy();
        }
    }
}
