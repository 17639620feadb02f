/*
 * Writes a fixed start position into a unit's movement data each time Update runs, and skips units
 * that are not found.
 */
using UnityEngine;

/// <summary>
/// 시작 위치 지정
/// </summary>
public class CTriggerStartPosition : CTrigger
{
    private Vector3 m_v3StartPosition = Vector3.zero;

    public CTriggerStartPosition(float fStartTime, float fDurationTime, int iIndex, Vector3 v3StartPosition) : base(fStartTime, fDurationTime, iIndex)
    {
        m_v3StartPosition = v3StartPosition;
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
            // This only stores the value in pMove.v3StartPosition; the unit's current position is
            // not changed here.
            pUnit.pMove.v3StartPosition = m_v3StartPosition;
        }
    }
}
