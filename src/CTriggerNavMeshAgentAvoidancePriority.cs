/*
 * While active, Update forces the unit's nav-mesh avoidance priority to the stored value every
 * frame. Start does nothing, so the value first takes effect on the first Update. OnDestroy sets a
 * priority based on the unit's current animation state.
 */
using UnityEngine;

public class CTriggerNavMeshAgentAvoidancePriority : CTrigger
{
    int m_iAvoidancePriority;

    public CTriggerNavMeshAgentAvoidancePriority(float fStartTime, float fDurationTime, int iIndex, int iAvoidancePriority) : base(fStartTime, fDurationTime, iIndex)
    {
        m_iAvoidancePriority = iAvoidancePriority;
    }

    public override void Start()
    {
    }

    public override void OnDestroy()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        // Example: a unit that is walking, running or in a motion accepted by AttackTotalMotion
        // gets 99; an idle unit gets 98.
        CAnimatorController.e_State eState = pUnit.GetAnimState();
        if (eState == CAnimatorController.e_State.Walk || eState == CAnimatorController.e_State.Run || CAnimatorController.AttackTotalMotion(eState))
            pUnit.NavMeshAgentAvoidancePriority(99);
        else
            pUnit.NavMeshAgentAvoidancePriority(98);
    }

    public override void Update()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        pUnit.NavMeshAgentAvoidancePriority(m_iAvoidancePriority);
    }
}
