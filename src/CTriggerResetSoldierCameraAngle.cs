/*
 * When it starts, this trigger stores the point on the soldier camera and rotates the camera's
 * target to match it. It has no per-frame or teardown work.
 */
using UnityEngine;

public class CTriggerResetSoldierCameraAngle : CTrigger
{
    Vector2 m_v2Point;

    public CTriggerResetSoldierCameraAngle(float fStartTime, float fDurationTime, Vector2 v2Point) : base(fStartTime, fDurationTime)
    {
        m_v2Point = v2Point;
    }

    public override void Start()
    {
        CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
        pCameraManager.pSoldierCamera.v2Point = m_v2Point;
        // The point's y becomes the X (pitch) angle and its x the Y (yaw) angle. Example: (90, 30)
        // gives Euler(30, 90, 0).
        pCameraManager.pSoldierCamera.target.rotation = Quaternion.Euler(m_v2Point.y, m_v2Point.x, 0);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
