/*
 * Extends a unit's movement end time by a fixed delay each time Update runs, and does nothing if
 * the unit is not found.
 */
using UnityEngine;

/// <summary>
/// 종료 시간에 딜레이 만큼 더함
/// </summary>
public class CTriggerDelayEndTimeAddTime : CTrigger
{
    private float m_fDelay;

    public CTriggerDelayEndTimeAddTime(float fStartTime, float fDurationTime, int iIndex, float fDelay) : base(fStartTime, fDurationTime, iIndex)
    {
        m_fDelay = fDelay;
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
            // The addition is cumulative: two runs with a 0.5 delay push fEndTime out by 1.0 in
            // total.
            pUnit.pMove.fEndTime += m_fDelay;
        }
    }
}
