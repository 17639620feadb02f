/*
 * Moves a unit at once at its start time, setting its move position, its navigation stop point and
 * its transform to the same place.
 */
using UnityEngine;

/// <summary>
/// Puts a unit at a place at its start time.
/// </summary>
public class CTriggerPosition : CTrigger
{
    Vector3 m_v3Position;

    public CTriggerPosition(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Position)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_v3Position = v3Position;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit == null)
            return;

        pUnit.pMove.vPosition = m_v3Position;
        // Sets the navigation stop point to the same spot as the new position.
        pUnit.SetNavStopPosition(m_v3Position);
        pUnit.pVisual.pTransform.position = m_v3Position;
    }
}
