/*
 * Passes timing and a unit index to the base trigger through either constructor; its own Start,
 * OnDestroy and Update overrides have empty bodies.
 */
using UnityEngine;

/// <summary>
///  도착 예상 지점 일정 시간 지난 후 사운드 재생
/// </summary>
public class CTriggerDelayExpectArrivalPlaySound : CTrigger
{
    public CTriggerDelayExpectArrivalPlaySound(float fStartTime, float fDurationTime, int iIndex, string strSoundName) : base(fStartTime, fDurationTime, iIndex)
    {
    }

    public CTriggerDelayExpectArrivalPlaySound(float fStartTime, float fDurationTime, int iIndex, string strSoundName, float fDelay) : base(fStartTime, fDurationTime, iIndex)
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
    }
}
