/*
 * Each Update, turns a unit toward another on the ground plane. It slerps from the current
 * rotation by a rate that grows with elapsed time, then writes the result back to the unit's move
 * state.
 */
using UnityEngine;

/// <summary>
/// Turns a unit to face another one over the trigger's duration.
/// </summary>
public class CTriggerTargetRotation : CTrigger
{
    int m_iTargetIndex;

    public CTriggerTargetRotation(float fStartTime, float fDurationTime, int iIndex, int iTargetIndex)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_iTargetIndex = iTargetIndex;
    }

    public override void Update()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        CUnit pTarget = pUnitManager.GetUnit(m_iTargetIndex);
        if (pUnit == null || pTarget == null)
            return;

        Vector3 v3Direction = pTarget.pMove.vPosition - pUnit.pMove.vPosition;
        // The height difference is dropped so the unit turns only around the vertical axis. A
        // target on the same spot, or straight above, leaves the rotation as it is.
        v3Direction.y = 0f;
        if (v3Direction == Vector3.zero)
            return;

        Quaternion qTarget = Quaternion.LookRotation(v3Direction);
        float fDuration = fEndTime - fStartTime;
        // The rate is the elapsed share of the duration: 0.25 s into a 1 s trigger slerps a
        // quarter of the way. Because each frame starts from the rotation already reached, the
        // turn closes faster than linear, and it snaps fully at the end or when there is no
        // duration.
        float fRate = fDuration <= 0f ? 1f : Mathf.Clamp01((Time.time - fStartTime) / fDuration);
        pUnit.pVisual.pTransform.rotation = Quaternion.Slerp(pUnit.pVisual.pTransform.rotation, qTarget, fRate);
        // Keeps the move state's rotation equal to the transform's rotation.
        pUnit.pMove.vRotation = pUnit.pVisual.pTransform.rotation.eulerAngles;
    }
}
