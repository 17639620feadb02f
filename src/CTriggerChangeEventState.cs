/*
 * Switches the global CState to a given event state and adds a delay to its change time, once, in
 * Start.
 */
using UnityEngine;

public class CTriggerChangeEventState : CTrigger
{
	CState.E_EVENT_STATES m_EventStates;
	float m_fDelay;
	public CTriggerChangeEventState(float fStartTime, float fDurationTime, CState.E_EVENT_STATES eventStates, float fDelay)
		: base(fStartTime, fDurationTime)
	{
		m_EventStates = eventStates;
		m_fDelay = fDelay;
	}
	public override void Start()
	{
		// Returning here when the state already matches keeps the delay from being added a second
		// time.
		if (CSingleton<CState>.Instance.EventState == m_EventStates) return;

		CSingleton<CState>.Instance.ChangeEventState(m_EventStates);
		CSingleton<CState>.Instance.AddEventStateChangeTime(m_fDelay);
	}
	public override void OnDestroy() { }
	public override void Update() { }
}
