/*
 * Holds a unit's animation speed at m_fAnimSpeed for the trigger's life. Start sets it, and Update
 * sets it again every frame. OnDestroy calls SetCurrentMotionSpeed with state None. A missing unit
 * turns each of these into a no-op.
 */
using UnityEngine;

public class CTriggerUnitSlow : CTrigger
{
    float m_fAnimSpeed;

    public CTriggerUnitSlow(float fStartTime, float fDurationTime, int iIndex, float fAnimSpeed)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_fAnimSpeed = fAnimSpeed;
    }

    public override void Start()
    {
        CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = pUnitMgr.GetUnit(iIndex);
        if (pUnit == null)
            return;

        pUnit.SetAnimSpeed(m_fAnimSpeed);
    }

    // Delete
    public override void OnDestroy()
    {
        // Runs even if Start found no unit, so a unit that appears later still has its motion
        // speed reset.
        CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = pUnitMgr.GetUnit(iIndex);
        if (pUnit == null)
            return;

        pUnit.SetCurrentMotionSpeed(CAnimatorController.e_State.None);
    }

    public override void Update()
    {
        CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = pUnitMgr.GetUnit(iIndex);
        if (pUnit == null)
            return;

        pUnit.SetAnimSpeed(m_fAnimSpeed);
    }
}
