/// <summary>
/// Changes a monster's walk and run speed by a share of its own (0.3 = 30% faster) while it runs.
/// </summary>
public class CTriggerMonsterAddSpeed : CTrigger
{
    /// <summary>
    /// Share of the base speed to add. For example, 0.3 on an fSpeedMS of 2 gives an fAddedSpeed of
    /// 0.6.
    /// </summary>
    float m_fAddMoveSpeed;

    public CTriggerMonsterAddSpeed(float fStartTime, float fDurationTime, int iIndex, float fAddMoveSpeed)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_fAddMoveSpeed = fAddMoveSpeed;
    }

    public override void Start()
    {
        CUnit pUnit = GetMonster();
        if (pUnit == null)
            return;

        // Computed from the base values at start. With fSpeedMS 2 and m_fAddMoveSpeed 0.3 this
        // gives 0.6, and it replaces any added speed already set rather than adding to it.
        pUnit.pMonsterInfo.fAddedSpeed = pUnit.pMonsterInfo.fSpeedMS * m_fAddMoveSpeed;
        pUnit.pMonsterInfo.fAddedRunSpeed = pUnit.pMonsterInfo.fRunSpeedMS * m_fAddMoveSpeed;
        // Refreshes the motion speed so the new speed takes effect at once.
        pUnit.SetCurrentMotionSpeed();
    }

    public override void OnDestroy()
    {
        CUnit pUnit = GetMonster();
        if (pUnit == null)
            return;

        // Sets the added speeds to 0 instead of subtracting this trigger's share, so any added
        // speed from another source is cleared as well.
        pUnit.pMonsterInfo.fAddedSpeed = 0f;
        pUnit.pMonsterInfo.fAddedRunSpeed = 0f;
        pUnit.SetCurrentMotionSpeed();
    }

    CUnit GetMonster()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        // Users and pets are filtered out, so only units of other types get their monster info
        // changed.
        if (pUnit == null || pUnit.eUnitType == CUnit.e_UnitType.user || pUnit.eUnitType == CUnit.e_UnitType.Pet)
            return null;
        return pUnit;
    }
}
