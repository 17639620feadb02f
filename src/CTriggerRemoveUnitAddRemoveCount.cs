/// <summary>
/// Takes a monster that left the field (escaped, vanished) away and counts it as removed for the
/// map's remove condition.
/// </summary>
public class CTriggerRemoveUnitAddRemoveCount : CTrigger
{
    public CTriggerRemoveUnitAddRemoveCount(float fStartTime, float fDurationTime, int iIndex)
        : base(fStartTime, fDurationTime, iIndex)
    {
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit == null)
            return;

        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        pMapManager.AddRemoveCount(pUnit.sCardInfo.iIndex);
        pUnitManager.RemoveUnit(iIndex);
    }
}
