/*
 * When started, passes m_fTime to the simulation manager's ResultMoveCharacter; this value is
 * separate from the trigger's own duration, and Update and OnDestroy do nothing.
 */
using UnityEngine;

public class CTriggerResultMoveCharacter : CTrigger
{
    float m_fTime;

    public CTriggerResultMoveCharacter(float fStartTime, float fDurationTime, float fTime)
        : base(fStartTime, fDurationTime)
    {
        m_fTime = fTime;
    }

    public override void Start()
    {

        CSimulationManager pSimulationMgr = (CSimulationManager)Manager(CManager.EManagerID.MI_SIMULATION_MANAGER);
        pSimulationMgr.ResultMoveCharacter(m_fTime);
    }

    // Delete
    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
