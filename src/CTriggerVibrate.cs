/*
 * Requests a device vibration of m_lTime (default 100) when the trigger starts, unless the vibrate
 * option is off or the UI named sleep_set(Clone)_sleep is active.
 */
using UnityEngine;

public class CTriggerVibrate : CTrigger
{
    long m_lTime;

    public CTriggerVibrate(float fStartTime, float fDurationTime, long lTime = 100) : base(fStartTime, fDurationTime)
    {
        m_lTime = lTime;
    }

    public override void Start()
    {
        COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        if (pOption.eVibrate == COptionControl.E_VIBRATE.VIBRATE_OFF)
        {
            return;
        }

        // Without an option UI, the sleep check is skipped and the vibration goes ahead.
        if (pOption.pUI != null)
        {
            if (pOption.pUI.GetActiveUI("sleep_set(Clone)_sleep"))
            {
                return;
            }
        }

        AndroidManager.Instance.requestVibrate(m_lTime);
    }

    public override void OnDestroy()
    { }

    public override void Update()
    { }
}
