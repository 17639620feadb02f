using UnityEngine;

/// <summary>
/// Switches a unit's collision parts of a kind (only the one named strName, when given) on or off
/// at its start time.
/// </summary>
public class CTriggerEnableCollision : CTrigger
{
    public enum e_Type
    {
        unit = 0,
    }

    CCollisionProcess.e_CollisionPart m_ePart;
    bool m_bValue;
    int m_iSwitchCondition;
    e_Type m_eType;
    string m_strName;

    public CTriggerEnableCollision(float fStartTime, float fDurationTime, int iIndex, CCollisionProcess.e_CollisionPart ePart, bool bValue, int iSwitchCondition = 0, e_Type eType = e_Type.unit, string strName = "")
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_ePart = ePart;
        m_bValue = bValue;
        m_iSwitchCondition = iSwitchCondition;
        m_eType = eType;
        m_strName = strName;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit == null)
            return;

        if (string.IsNullOrEmpty(m_strName))
            pUnit.EnableCollision(m_ePart, m_bValue, m_iSwitchCondition);
        else
            pUnit.EnableCollision(m_ePart, m_strName, m_bValue, m_iSwitchCondition);
    }
}
