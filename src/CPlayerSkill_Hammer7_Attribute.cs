/*
 * Grants a timed buff that raises the caster's melee and ranged damage reduction by one computed
 * value. It also shows a head effect and a buff icon for the same span. Start adds the value,
 * Update watches the end time, and OnDestroy subtracts the stored m_fValue, so the removal matches
 * what was added even if skill power changed in between.
 */
using UnityEngine;

/* ------------------------------------------------------------------- *
    >>> [[[ 자이로스코프(궁중비기) ]]] <<<
 * ------------------------------------------------------------------- */

public class CPlayerSkill_Hammer7_Attribute : CPlayerSkill
{
    private float m_fValue;
    private float m_fPlusTime;

    private float m_fEndTime;

    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        int power = m_pUnit.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, sSkillInfo.iIndex);
        // The value is the base value plus the increase for this character type at its current
        // active-skill power.
        m_fValue = (sSkillInfo.fBaseValue + sSkillInfo.GetIncrease(m_pUnit.sCharacterInfo.eCharacter, power));
        m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.meleeDamageReduce, m_fValue);
        m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.rangeDamageReduce, m_fValue);

        // m_fPlusTime is read only here, so PlusTime must be called before Start to count.
        // Example: fAttackDelay 5 with PlusTime(2) gives a 7 s buff.
        float fTime = m_sSkillLevel.fAttackDelay + m_fPlusTime;
        pUIManager.AddHeadFx(m_pUnit, m_sSkillLevel.strEffect1, string.Empty, 1.0f, true, false, fTime);
        pUIManager.AddBuffUnit(m_pUnit, m_sSkillInfo.iIndex, m_sSkillInfo.strIcon, Time.time + fTime, 0f, string.Empty);

        m_fEndTime = Time.time + fTime;
    }
    public override void OnDestroy()
    {
        m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.meleeDamageReduce, -m_fValue);
        m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.rangeDamageReduce, -m_fValue);
        CommonOnDestroy();
    }
    public override void Update()
    {
        if (m_fEndTime < Time.time)
            OnDestroy();

    }

    public override bool Shoot(Ray ray)
    {
        return (false);
    }

    public override void DamageAfterProcess()
    {
        if (m_pOtherUnit == null)
            return;
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
        if (m_pOtherUnit == null)
            return;
    }

    public void PlusTime(float fValue)
    {
        m_fPlusTime = fValue;
    }
}
