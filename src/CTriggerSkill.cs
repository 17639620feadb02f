/*
 * Three timed buffs that each change one stat in Start and undo it in OnDestroy, looking the unit
 * up again each time and doing nothing if it is gone. CTriggerSkillCoolDown scales the max gauge
 * of every equipped skill and restores the saved values. CTriggerAddOptionStatsBySkill adds and
 * then subtracts an option stat on users. CTriggerAttackUp raises attack by a percentage and puts
 * the saved value back.
 */
using System.Collections.Generic;
using UnityEngine;
using ScottGarland;

public class CTriggerSkillCoolDown : CTrigger
{
    float m_fCoolValue;

    /// <summary>
    /// Original max gauge per equipped skill slot; only slots recorded here are restored, so a slot
    /// that was null at Start keeps whatever gauge it has.
    /// </summary>
    Dictionary<byte, float> m_dicSkillGauge = new Dictionary<byte, float>();

    public CTriggerSkillCoolDown(float fStartTime, float fDurationTime, int iIndex, float fCoolValue) : base(fStartTime, fDurationTime, iIndex)
    {
        m_fCoolValue = fCoolValue;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex, false);

        if (pUnit == null)
        { return; }

        for (byte i = 0; i < pUnit.pPlayerInfo.lstEquipSkill.Count; ++i)
        {
            CPlayerInfo.cEquipSkill pSkill = pUnit.pPlayerInfo.lstEquipSkill[i];

            if (pSkill == null)
            { continue; }

            // The key check keeps a slot from being scaled twice; with max gauge 100 and
            // m_fCoolValue 0.8, the slot becomes 80 and goes back to 100 on destroy.
            if (!m_dicSkillGauge.ContainsKey(i))
            {
                m_dicSkillGauge.Add(i, pSkill.fMaxSkillGage);

                pUnit.pPlayerInfo.ChangeSkillMaxGauge(i, pSkill.fMaxSkillGage * m_fCoolValue);
            }
        }
    }

    public override void OnDestroy()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex, false);

        if (pUnit == null)
        { return; }

        for (byte i = 0; i < pUnit.pPlayerInfo.lstEquipSkill.Count; ++i)
        {
            CPlayerInfo.cEquipSkill pSkill = pUnit.pPlayerInfo.lstEquipSkill[i];

            if (pSkill == null)
            { continue; }

            if (m_dicSkillGauge.ContainsKey(i))
            {
                pUnit.pPlayerInfo.ChangeSkillMaxGauge(i, m_dicSkillGauge[i]);
            }
        }

        // Cleared so the dictionary holds no stale slots if Start runs again.
        m_dicSkillGauge.Clear();
    }

    public override void Update()
    { }
}

public class CTriggerAddOptionStatsBySkill : CTrigger
{
    CItem.e_OptionType m_eOptionType;
    float m_fValue;

    public CTriggerAddOptionStatsBySkill(float fStartTime, float fDurationTime, int iIndex, CItem.e_OptionType eOptionType, float fValue) : base(fStartTime, fDurationTime, iIndex)
    {
        m_eOptionType = eOptionType;
        m_fValue = fValue;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex, false);

        if (pUnit == null)
        { return; }

        if (pUnit.eUnitType != CUnit.e_UnitType.user)
        { return; }

        // Undone in OnDestroy by adding -m_fValue, so the pair only balances when the unit is
        // still a user at that point.
        pUnit.pCharacter.AddOptionStatsBySkill(m_eOptionType, m_fValue);

        if (m_eOptionType == CItem.e_OptionType.moveSpeedIncrease)
        {
            // A moveSpeedIncrease change refreshes the user's current motion speed, passing state
            // None.
            pUnit.GetAnimatorUser().SetUserCurrentMotionSpeed(CAnimatorController.e_State.None);
        }
    }

    public override void OnDestroy()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex, false);

        if (pUnit == null)
        { return; }

        if (pUnit.eUnitType != CUnit.e_UnitType.user)
        { return; }

        pUnit.pCharacter.AddOptionStatsBySkill(m_eOptionType, -m_fValue);

        if (m_eOptionType == CItem.e_OptionType.moveSpeedIncrease)
        {
            pUnit.GetAnimatorUser().SetUserCurrentMotionSpeed(CAnimatorController.e_State.None);
        }
    }

    public override void Update()
    { }
}

public class CTriggerAttackUp : CTrigger
{
    float m_fAttack;
    BigInteger m_biOriAttack = 0;

    public CTriggerAttackUp(float fStartTime, float fDurationTime, int iIndex, float fAttack) : base(fStartTime, fDurationTime, iIndex)
    {
        m_fAttack = fAttack;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex, false);

        if (pUnit == null)
        { return; }

        // The pre-buff value is saved and written back in OnDestroy, so any other change to
        // biAttack made while the buff runs is lost at that point.
        m_biOriAttack = pUnit.pPlayerInfo.biAttack;
        // The rate is truncated to a whole percent: biAttack 1000 with m_fAttack 0.25 gives 1000 *
        // 25 / 100 = 250 more, 1250 in all; 0.259 still counts as 25.
        pUnit.pPlayerInfo.biAttack += (pUnit.pPlayerInfo.biAttack * (int)(m_fAttack * 100) / 100);
    }

    public override void OnDestroy()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex, false);

        if (pUnit == null)
        { return; }

        pUnit.pPlayerInfo.biAttack = m_biOriAttack;
    }

    public override void Update()
    { }
}
