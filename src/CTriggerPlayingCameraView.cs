/*
 * Every Update, this trigger sets the camera manager's playing view. When the reset flag is set,
 * it also zeroes fCameraViewStartTime, which keeps that time at 0 while the trigger is active.
 * Start and OnDestroy do nothing.
 */
using UnityEngine;

public class CTriggerPlayingCameraView : CTrigger
{
    CCameraManager.e_PlayingCameraView m_ePlayingCameraView;
    bool m_bResetTime;

    public CTriggerPlayingCameraView(float fStartTime, float fDurationTime, CCameraManager.e_PlayingCameraView ePlayingCameraView, bool bResetTime) : base(fStartTime, fDurationTime)
    {
        m_ePlayingCameraView = ePlayingCameraView;
        m_bResetTime = bResetTime;
    }

    public override void Start()
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
        pCameraManager.SetPlayingCameraView(m_ePlayingCameraView);

        if (m_bResetTime)
            pCameraManager.fCameraViewStartTime = 0f;
    }
}
