/*
 * Holds a unit's facing fixed while the trigger is active. Start saves the animator controller's
 * rotation, and every Update writes that rotation back. OnDestroy does nothing, so the unit keeps
 * whatever rotation it has after the last Update.
 */
using UnityEngine;

public class CTriggerLockRotation : CTrigger
{
    //===========================//
    // 멤버 변수                 //
    //===========================//
    Quaternion m_qNavStopRotation;

    public CTriggerLockRotation(float fStartTime, float fDurationTime, int iIndex) : base(fStartTime, fDurationTime, iIndex)
    {

    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        if (pUnit.pAnimatorController == null)
            return;

        // The rotation is captured only once. Any turn the unit makes later is undone on the next
        // Update.
        m_qNavStopRotation = pUnit.pAnimatorController.transform.rotation;
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        if (pUnit.pAnimatorController == null)
            return;

        // Writing the rotation every frame overrides whatever turned the unit since the previous
        // frame.
        pUnit.pAnimatorController.transform.rotation = m_qNavStopRotation;
    }
}
