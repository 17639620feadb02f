/*
 * Every Update, unless camera shake is switched off in the options, this trigger sets the camera's
 * shake amplitude and frequency. It then starts an up-down or left-right shake lasting m_fTime.
 */
using UnityEngine;

public class CTriggerShakeCamera : CTrigger
{
    public enum e_ShakeDirection
    {
        upDown,
        leftRight
    }

    float m_fAmp;
    float m_fFreq;
    float m_fTime;
    /// <summary>
    /// The constructor always overwrites this initial value.
    /// </summary>
    e_ShakeDirection m_eShakeDirection = e_ShakeDirection.leftRight;

    public CTriggerShakeCamera(float fStartTime, float fDurationTime, float fAmp, float fFreq, float fTime, e_ShakeDirection eShakeDirection) : base(fStartTime, fDurationTime)
    {
        m_fAmp = fAmp;
        m_fFreq = fFreq;
        m_fTime = fTime;
        m_eShakeDirection = eShakeDirection;
    }

    public override void Start()
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // The option is read every frame, so switching it off while the trigger is running stops
        // any further shake calls.
        if (pOptionControl.eCameraShake == COptionControl.E_CAMERA_SHAKE.CAMERA_SHAKE_OFF)
            return;

        CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
        pCameraManager.SetShakeOption(m_fAmp, m_fFreq);
        // The shake start call is made again on every frame the trigger is active, not only once.
        switch (m_eShakeDirection)
        {
            case e_ShakeDirection.upDown:
                pCameraManager.StartUpDownShake(m_fTime);
                break;
            case e_ShakeDirection.leftRight:
                pCameraManager.StartLeftRightShake(m_fTime);
                break;
        }
    }
}
