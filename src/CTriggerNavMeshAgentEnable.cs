/*
 * Enables or disables a unit's nav-mesh agent in Start and applies the same setting again on every
 * Update. This keeps the setting in force while the trigger lives. OnDestroy does not restore the
 * previous setting.
 */
using UnityEngine;

public class CTriggerNavMeshAgentEnable : CTrigger
{
    bool m_bEnable;

    public CTriggerNavMeshAgentEnable(float fStartTime, float fDurationTime, int iIndex, bool bEnable) : base(fStartTime, fDurationTime, iIndex)
    {
        m_bEnable = bEnable;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        pUnit.NavMeshAgentEnable(m_bEnable);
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

        pUnit.NavMeshAgentEnable(m_bEnable);
    }
}
