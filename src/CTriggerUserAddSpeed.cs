/*
 * Gives a user or pet unit an extra move speed while the trigger lives. Start sets the bonus and
 * recalculates motion speed. Update recalculates it every frame, and OnDestroy resets the bonus to
 * 0 and recalculates. Other unit types are ignored in all three steps.
 */
using UnityEngine;

public class CTriggerUserAddSpeed : CTrigger
{
    float m_fAddMoveSpeed;

    public CTriggerUserAddSpeed(float fStartTime, float fDurationTime, int iIndex, float fAddMoveSpeed) : base(fStartTime, fDurationTime, iIndex)
    {
        m_fAddMoveSpeed = fAddMoveSpeed;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        if (pUnit.eUnitType != CUnit.e_UnitType.user && pUnit.eUnitType != CUnit.e_UnitType.Pet)
            return;

        // The bonus replaces any earlier value rather than adding to it. With two overlapping
        // triggers, the later Start wins.
        pUnit.pPlayerInfo.fAddMoveSpeed = m_fAddMoveSpeed;
        pUnit.SetCurrentMotionSpeed();
    }

    public override void OnDestroy()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        if (pUnit.eUnitType != CUnit.e_UnitType.user && pUnit.eUnitType != CUnit.e_UnitType.Pet)
            return;

        // The bonus goes back to 0, not to a saved value. Ending one trigger therefore removes the
        // bonus even while another such trigger is still active.
        pUnit.pPlayerInfo.fAddMoveSpeed = 0f;
        pUnit.SetCurrentMotionSpeed();
    }

    public override void Update()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        if (pUnit.eUnitType != CUnit.e_UnitType.user && pUnit.eUnitType != CUnit.e_UnitType.Pet)
            return;

        // The recalculation runs every frame, so the bonus keeps being applied while the unit's
        // other speed inputs change.
        pUnit.SetCurrentMotionSpeed();
    }
}
