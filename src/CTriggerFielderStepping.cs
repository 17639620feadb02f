/*
 * Moves a unit at constant speed along the line from a start to an end location. The speed is
 * fixed at construction as 2D distance divided by the trigger duration.
 */
using UnityEngine;

/// <summary>
/// 이동
/// </summary>
public class CTriggerFielderStepping : CTrigger
{
    private float m_fSpeed;

    private Vector3 m_vStartLocation = Vector3.zero;
    private Vector3 m_vFinalLocation = Vector3.zero;

    public CTriggerFielderStepping(float fStartTime, float fDurationTime, int iIndex, Vector3 v3StartPosition, Vector3 v3EndPosition) : base(fStartTime, fDurationTime, iIndex)
    {
        m_vStartLocation = v3StartPosition;
        m_vFinalLocation = v3EndPosition;

        float fDistance = CDefine.GetDistance2D(m_vStartLocation, m_vFinalLocation);
        m_fSpeed = fDistance / (fEndTime - fStartTime);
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
        if(pUnit != null)
        {
            Vector3 vecDir = m_vFinalLocation - m_vStartLocation;
            vecDir.Normalize();

            // Position is computed from elapsed time, not accumulated per frame, and is not
            // clamped at the end location. For example, 4 units over 2 s gives speed 2, so after 1
            // s the unit is 2 units along.
            pUnit.pMove.vPosition = m_vStartLocation + vecDir * m_fSpeed * (Time.time - fStartTime);
            pUnit.pMove.vRotation = CDefine.GetRotation2D(m_vFinalLocation, Vector3.zero);


            if(pUnit.pPlayerInfo != null && pUnit.pAnimatorController != null)
            {
                // The same constant speed is reported to the animator every call.
                pUnit.pAnimatorController.SetMoveSpeed(m_fSpeed);
            }
        }
    }
}
