/*
 * Writes a fixed target position into a unit's movement data each time Update runs, and skips
 * units that are not found.
 */
using UnityEngine;

/// <summary>
/// 종료 위치 지정
/// </summary>
public class CTriggerTargetPosition : CTrigger
{
    private Vector3 m_v3TargetPosition = Vector3.zero;

    public CTriggerTargetPosition(float fStartTime, float fDurationTime, int iIndex, Vector3 v3TargetPosition) : base(fStartTime, fDurationTime, iIndex)
    {
        m_v3TargetPosition = v3TargetPosition;
    }

    public override void Start()
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit != null)
        {
            // This only stores the value in pMove.v3TargetPosition; the unit's current position is
            // not changed here.
            pUnit.pMove.v3TargetPosition = m_v3TargetPosition;
        }
    }
}
