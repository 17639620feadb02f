/*
 * Trigger that resets the soldier camera once, in Start; Update and OnDestroy are empty.
 */
using UnityEngine;

public class CTriggerResetSoldierCamera : CTrigger
{
    public CTriggerResetSoldierCamera(float fStartTime, float fDurationTime) : base(fStartTime, fDurationTime)
    {
    }

    public override void Start()
    {
        // Reaches the camera through the camera manager's pSoldierCamera member.
        var pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
        pCameraManager.pSoldierCamera.ResetCamera();
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
