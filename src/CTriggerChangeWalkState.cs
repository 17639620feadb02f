/*
 * When it starts, this trigger sets the walk state in a monster unit's info. It skips units that
 * are missing, of user type, or without monster info. Nothing is restored when the trigger ends.
 */
using UnityEngine;

public class CTriggerChangeWalkState : CTrigger
{
    CMonsterInfo.e_WalkState m_eWalkState;

    public CTriggerChangeWalkState(float fStartTime, float fDurationTime, int iIndex, CMonsterInfo.e_WalkState eWalkState)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_eWalkState = eWalkState;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        // User units are left unchanged, even if they carry monster info.
        if (pUnit.eUnitType == CUnit.e_UnitType.user)
            return;

        if (pUnit.pMonsterInfo == null)
            return;

        pUnit.pMonsterInfo.eWalkState = m_eWalkState;           
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
