/// <summary>
/// Takes a unit off the field at its start time.
/// </summary>
public class CTriggerRemoveUnit : CTrigger
{
    public CTriggerRemoveUnit(float fStartTime, float fDurationTime, int iIndex)
        : base(fStartTime, fDurationTime, iIndex)
    {
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        if (pUnitManager.GetUnit(iIndex) != null)
            pUnitManager.RemoveUnit(iIndex);
    }
}
