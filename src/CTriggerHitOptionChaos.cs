/// <summary>
/// Chaos on a unit: while it runs the unit is marked (its next hit taken ends it early).
/// </summary>
public class CTriggerHitOptionChaos : CTrigger
{
    public CTriggerHitOptionChaos(float fStartTime, float fDurationTime, int iIndex, float fTime)
        : base(fStartTime, fDurationTime, iIndex)
    {
    }

    public override void Start()
    {
        SetChaos(true);
    }

    public override void OnDestroy()
    {
        SetChaos(false);
    }

    void SetChaos(bool bValue)
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit != null)
            pUnit.bHitOptionChaos = bValue;
    }
}
