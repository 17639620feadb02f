/*
 * When started, marks the unit at iIndex as dead by setting pUnitInfo.bDied; a missing unit is
 * ignored, and nothing else happens.
 */
using UnityEngine;

public class CTriggerUnitStateDie : CTrigger
{
    public CTriggerUnitStateDie(float fStartTime, float fDurationTime, int iIndex)
        : base(fStartTime, fDurationTime, iIndex)
    {
    }

    public override void Start()
    {
        CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = pUnitMgr.GetUnit(iIndex);
        if (pUnit == null)
            return;

        pUnit.pUnitInfo.bDied = true;
    }

    // Delete
    public override void OnDestroy()
    {

    }

    public override void Update()
    {

    }
}
