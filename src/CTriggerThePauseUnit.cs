/*
 * Pauses a unit for the trigger's lifetime. Start sets bThePause on the unit found by the
 * trigger's index, and OnDestroy clears it.
 */
using UnityEngine;

public class CTriggerThePauseUnit : CTrigger
{
    public CTriggerThePauseUnit(float fStartTime, float fDurationTime, int iIndex) : base(fStartTime, fDurationTime, iIndex)
    {
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        pUnit.bThePause = true;
    }

    public override void OnDestroy()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        // The unit is looked up again here. If it is gone by then, the method does nothing.
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        pUnit.bThePause = false;
    }

    public override void Update()
    {

    }
}
