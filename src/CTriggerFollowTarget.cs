/*
 * Walks a unit toward a target point each frame through the input manager until it arrives.
 * Arrival ends the trigger. With bEndGame it also faces the unit toward -Z, removes its
 * animator-speed trigger and, for the last follower, moves the game to the result state.
 */
using UnityEngine;

public class CTriggerFollowTarget : CTrigger
{
	Vector3					m_v3Target;
	float					m_fWalkDistance;
	bool					m_bEndGame;

	public CTriggerFollowTarget(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Target, float fWalkDistance, bool bEndGame = false)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_v3Target			= v3Target;
		m_fWalkDistance		= fWalkDistance;
		m_bEndGame			= bEndGame;
	}
	public override void Start() { }
	public override void OnDestroy() { }
	public override void Update() 
	{ 
		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitMgr.GetUnit(iIndex);
		
		if(pUnit == null) return;

		// A dash in progress is pushed to DashEnd before steering, so the unit does not keep
		// dashing while it is being walked.
		CAnimatorController.e_State eAnimState = pUnit.GetAnimState();
		if (eAnimState == CAnimatorController.e_State.DashStart
			|| eAnimState == CAnimatorController.e_State.DashMid)
		{
			pUnit.SetAnimState((int)CAnimatorController.e_State.DashEnd, true);
		}

		CInputManager pInputManager = (CInputManager)Manager(CManager.EManagerID.MI_INPUT_MANAGER);
		Vector2 v2Input = pInputManager.FollowTarget(pUnit, m_v3Target, m_fWalkDistance);

		// A zero input vector from FollowTarget is treated as arrival within m_fWalkDistance.
		if (v2Input == Vector2.zero)
		{
			// Setting fEndTime to 0 puts the end time in the past.
			fEndTime = 0;

			if (m_bEndGame)
			{
				// The look target is 10 units along -Z from the unit's own position, so the unit
				// turns to face that direction.
				pUnit.SetTargetRotation(pUnit.pMove.vPosition, pUnit.pMove.vPosition + new Vector3(0, 0, -10f));
				CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				pTriggerManager.RemoveTrigger(pUnit.iIndex, typeof(CTriggerAnimatorSpeed));

				int iCount = pTriggerManager.GetTypeCount(typeof(CTriggerFollowTarget));
				// A count of one or less is read as no other follow trigger remaining, so the
				// result state is entered only once, by the last unit to arrive.
				if (iCount <= 1)
				{
					CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_RESULT);
					CSingleton<CState>.Instance.AddEventStateChangeTime(0);
				}
			}
		}
	}
}
