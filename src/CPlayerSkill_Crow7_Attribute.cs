/*
 * Applies a timed last-attack damage bonus to the caster or, when bTeamValue is set, to every
 * living unit of team 0, and removes it when fAttackDelay runs out. Start buffs the units and sets
 * the end time. Update calls OnDestroy once that time passes, which takes the bonus back from the
 * buffed units. HitAfterProcess turns each hit into a CTriggerSkillAfterProcess trigger.
 */
using ScottGarland;
using System.Collections.Generic;
using UnityEngine;

public class CPlayerSkill_Crow7_Attribute : CPlayerSkill
{
    float m_fEndTime;
    /// <summary>
    /// Units that received the bonus; OnDestroy checks it so a unit that joined the team later does
    /// not lose a bonus it never got.
    /// </summary>
    List<CUnit> m_listBuffUnit = new List<CUnit>();

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        if (m_sSkillInfo.bTeamValue)
        {
            cTeamInfo pTeamInfo = m_pUnit.pUser.pUserInfo.GetTeam(0);
            foreach (byte key in pTeamInfo.dicTeamCharacter.Keys)
            {
                // Units missing from the unit manager or already dead are skipped and get no
                // bonus.
                CUnit pUnit = pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(key));
                if (pUnit != null && pUnit.pUnitInfo.bDied == false)
                    OnBuff(pUnit);
            }
        }
        else
        {
            OnBuff(m_pUnit);
        }
        // The buff lasts fAttackDelay from the skill's start, the same length given to the head
        // effect and the buff icon.
        m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
    }

    void OnBuff(CUnit pUnit)
    {
        //쿨타임추가..
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        pUIManager.AddHeadFx(pUnit, m_sSkillLevel.strEffect1, string.Empty, 1, true, false, m_sSkillLevel.fAttackDelay);

        //버프아이콘 표시..
        pUIManager.AddBuffUnit(pUnit, m_sSkillInfo.iIndex, m_sSkillInfo.strIcon, Time.time + m_sSkillLevel.fAttackDelay, 0, string.Empty);
        // Adds fAttackAddDamage; OffBuff adds the negative to undo it, so both must read the same
        // level value.
        pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastAttackIncrease, m_sSkillLevel.fAttackAddDamage);
        m_listBuffUnit.Add(pUnit);
    }

    void OffBuff(CUnit pUnit)
    {
        pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastAttackIncrease, -m_sSkillLevel.fAttackAddDamage);
    }

    public override void OnDestroy()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        // Team is walked again at the end; only members that received the buff and are alive now
        // lose it, as a death already cleared it.
        if (m_sSkillInfo.bTeamValue)
        {
            cTeamInfo pTeamInfo = m_pUnit.pUser.pUserInfo.GetTeam(0);
            foreach (byte key in pTeamInfo.dicTeamCharacter.Keys)
            {
                CUnit pUnit = pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(key));
                if (pUnit != null && pUnit.pUnitInfo.bDied == false && m_listBuffUnit.Contains(pUnit))
                    OffBuff(pUnit);
            }
        }
        else
        {
            // In the single-unit case, the bonus is removed without a death check or a list check.
            OffBuff(m_pUnit);
        }

        CommonOnDestroy();
    }

    public override void Update()
    {
        // Checked each frame; the first frame past m_fEndTime ends the skill.
        if (m_fEndTime < Time.time)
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
        if (m_pOtherUnit == null)
            return;
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
    {
        if (m_pOtherUnit == null)
            return;

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        // The trigger fires immediately and carries the caster, the unit hit, the hit point, and
        // this skill's info and level.
        pTriggerManager.CreateTrigger(new CTriggerSkillAfterProcess(Time.time, 0, m_pUnit.iIndex, m_pOtherUnit.iIndex, v3Point, m_sSkillInfo
            , m_sSkillLevel, 0));
    }
}
