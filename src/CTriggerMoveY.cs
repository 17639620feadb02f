/*
 * Interpolates a unit from its position at the first Update to a fixed end position over the
 * trigger window. The result is written only for monster units, directly to their visual
 * transform.
 */
using UnityEngine;
using System;

/// <summary>
/// 이동
/// </summary>
public class CTriggerMoveY : CTrigger
{
    private Vector3 m_vStartLocation = Vector3.zero;
    private Vector3 m_vFinalLocation = Vector3.zero;

    public CTriggerMoveY(float fStartTime, float fDurationTime, int iIndex, Vector3 v3EndPosition) : base(fStartTime, fDurationTime, iIndex)
    {
        m_vFinalLocation = v3EndPosition;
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
            // The start is captured on the first Update. A unit sitting exactly at the origin is
            // re-read on every call, because zero means unset.
            if (m_vStartLocation.Equals(Vector3.zero))
            {
                m_vStartLocation = pUnit.pMove.vPosition;
            }

            // All three axes are interpolated. For example, halfway from (0,0,0) to (0,4,2) gives
            // (0,2,1).
            CDefine.fTemp = CDefine.CalPercent(fEndTime - fStartTime, Time.time - fStartTime);
            CDefine.v3Temp = m_vStartLocation + (m_vFinalLocation - m_vStartLocation) * CDefine.fTemp;

            if (pUnit.eUnitType == CUnit.e_UnitType.monster)
            {
                pUnit.pVisual.pTransform.position = CDefine.v3Temp;
            }
        }
    }
}
