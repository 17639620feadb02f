/*
 * Applies a skill level's after-hit options to a target when the trigger starts. Each option other
 * than none is paired with the time and value at the same list position, or 0 when that list is
 * shorter. Each pair goes to the unit manager's SkillHitAfterOption. Knockback uses the attacker's
 * position as its point, and other options use the stored point. A missing attacker or target, or
 * a null option list, applies nothing.
 */
using System;
using UnityEngine;

public class CTriggerSkillAfterProcess : CTrigger
{
    int m_iAttackIndex;
    int m_iTargetIndex;
    Vector3 m_v3Point;

    stSkillInfo m_sSkillInfo;
    stSkillLevel m_sSkillLevel;
    /// <summary>
    /// Passed unchanged to every SkillHitAfterOption call; it defaults to 0.
    /// </summary>
    float SLOW_PERCENT;

    public CTriggerSkillAfterProcess
        (float fStartTime, float fDurationTime, int iAttackIndex, int iTargetIndex, Vector3 v3Point, stSkillInfo sSkillInfo, stSkillLevel sSkillLevel, float _SLOW_PERCENT = 0 )
        : base(fStartTime, fDurationTime)
    {
        m_iAttackIndex = iAttackIndex;
        m_iTargetIndex = iTargetIndex;
        m_v3Point = v3Point;
        m_sSkillInfo = sSkillInfo;
        m_sSkillLevel = sSkillLevel;
        SLOW_PERCENT = _SLOW_PERCENT;
    }

    public override void Start()
    {
        CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pAttack = pUnitMgr.GetUnit(m_iAttackIndex);
        if (pAttack == null)
            return;

        CUnit pTarget = pUnitMgr.GetUnit(m_iTargetIndex);
        if (pTarget == null)
            return;

        if(m_sSkillLevel.lstOption != null)
        {
            for (int i = 0; i < m_sSkillLevel.lstOption.Count; ++i)
            {
                if (m_sSkillLevel.lstOption[i] == stMonsterSkill.e_Option.none)
                    continue;

                float fTime = 0f;
                // Shorter time or value lists are allowed; e.g. three options with two times give
                // the third option a time of 0.
                if (i < m_sSkillLevel.lstOptionTime.Count)
                    fTime = m_sSkillLevel.lstOptionTime[i];

                float fValue = 0f;
                if (i < m_sSkillLevel.lstOptionValue.Count)
                    fValue = m_sSkillLevel.lstOptionValue[i];


                Vector3 v3Point = m_v3Point;
                // The attacker's position is read when the trigger starts, not when it was
                // created.
                if (m_sSkillLevel.lstOption[i] == stMonsterSkill.e_Option.knockBack)
                {
                    v3Point = pAttack.pMove.vPosition;
                }

                pUnitMgr.SkillHitAfterOption(pTarget, pAttack.iIndex, m_sSkillLevel.lstOption[i], fTime, v3Point, fValue, m_sSkillInfo.iIndex,SLOW_PERCENT);
            }
        }
	}

    // Delete
    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
