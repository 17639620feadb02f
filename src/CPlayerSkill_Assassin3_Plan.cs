/*
 * Grants a timed buff, either to the caster alone or to every living character of the caster's
 * team 0, as bTeamValue decides. Start applies the head effect and buff icon to each target and
 * sets an end time fAttackDelay seconds ahead. Update ends the skill at that time. OnDestroy walks
 * the same selection again and calls OffBuff on each unit, so a unit that died during the buff is
 * skipped at the end.
 */
using UnityEngine;

public class CPlayerSkill_Assassin3_Plan : CPlayerSkill
{
    private float m_fEndTime;

    public CPlayerSkill_Assassin3_Plan()
    {
    }

    public override void Start()
    {
        CUnitManager cUnitManager = (CUnitManager)base.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        if (this.m_sSkillInfo.bTeamValue)
        {
            cTeamInfo team = this.m_pUnit.pUser.pUserInfo.GetTeam(0);
            // Each team slot key is mapped to a unit index; units that are missing or dead get no
            // buff.
            foreach (byte current in team.dicTeamCharacter.Keys)
            {
                CUnit unit = cUnitManager.GetUnit(team.GetUnitIndex(current), false);
                if (unit != null && !unit.pUnitInfo.bDied)
                {
                    this.OnBuff(unit);
                }
            }
        }
        else
        {
            this.OnBuff(this.m_pUnit);
        }
        this.m_fEndTime = Time.time + this.m_sSkillLevel.fAttackDelay;
    }

    private void OnBuff(CUnit pUnit)
    {
        CUIManager cUIManager = (CUIManager)base.Manager(CManager.EManagerID.MI_UI_MANAGER);
        // The head effect and the buff icon both last fAttackDelay, the same span as m_fEndTime.
        cUIManager.AddHeadFx(pUnit, this.m_sSkillLevel.strEffect1, string.Empty, 1f, true, false, this.m_sSkillLevel.fAttackDelay);
        cUIManager.AddBuffUnit(pUnit, this.m_sSkillInfo.iIndex, this.m_sSkillInfo.strIcon, Time.time + this.m_sSkillLevel.fAttackDelay, 0f, string.Empty);
    }

    private void OffBuff(CUnit pUnit)
    {
        // Removing the buff charges the unit's cooltime skill gauge with fixed arguments instead
        // of reverting a stat.
        pUnit.pPlayerInfo.ChargeSkillGageMax(stSkillInfo.e_InvokeType.cooltime, 390, 30f);
    }

    public override void OnDestroy()
    {
        CUnitManager cUnitManager = (CUnitManager)base.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        if (this.m_sSkillInfo.bTeamValue)
        {
            cTeamInfo team = this.m_pUnit.pUser.pUserInfo.GetTeam(0);
            foreach (byte current in team.dicTeamCharacter.Keys)
            {
                CUnit unit = cUnitManager.GetUnit(team.GetUnitIndex(current), false);
                if (unit != null && !unit.pUnitInfo.bDied)
                {
                    this.OffBuff(unit);
                }
            }
        }
        else
        {
            this.OffBuff(this.m_pUnit);
        }
        this.CommonOnDestroy();
    }

    public override void Update()
    {
        if (this.m_fEndTime < Time.time)
        {
            this.OnDestroy();
        }
    }

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if (this.m_pOtherUnit == null)
        {
            return;
        }
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
    }
}
