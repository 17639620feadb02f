using UnityEngine;

/// <summary>
/// Turns a unit to a rotation at once at its start time (or when its animation strAnimation ends,
/// through CTriggerManager.RunByCTriggerImmediateRotation).
/// </summary>
public class CTriggerImmediateRotation : CTrigger
{
    public string strAnimation;
    Vector3 m_v3Rotation;

    public CTriggerImmediateRotation(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Rotation, string strAnimation)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_v3Rotation = v3Rotation;
        this.strAnimation = strAnimation;
    }

    public override void Update()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit == null)
            return;

        pUnit.pMove.vRotation = m_v3Rotation;
        pUnit.pVisual.pTransform.rotation = Quaternion.Euler(m_v3Rotation);
    }
}
