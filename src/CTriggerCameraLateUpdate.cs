/*
 * Trigger that calls the soldier camera's LateUpdate whenever its own Update runs; Start and
 * OnDestroy do nothing.
 */
using UnityEngine;

public class CTriggerCameraLateUpdate : CTrigger
{
    public CTriggerCameraLateUpdate(float fStartTime, float fDurationTime) : base(fStartTime, fDurationTime)
    {
    }

    public override void Start()
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        // The manager is looked up again on every call, not cached.
        var pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
        pCameraManager.pSoldierCamera.LateUpdate();
    }
}
