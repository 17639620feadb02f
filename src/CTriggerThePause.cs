/*
 * Starts a pause around a unit once, in Start, by calling ThePause on both the missile manager and
 * the unit manager. Both get the same flag, the unit and its position, the distance, time and
 * all-targets option.
 */
using UnityEngine;

public class CTriggerThePause : CTrigger
{
	float					m_fDistance;
	float					m_fTime;
	bool					m_bAll;

	public CTriggerThePause(float fStartTime, float fDurationTime, int iIndex, float fDistance, float fTime, bool bAll = false)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_fDistance			= fDistance;
		m_fTime				= fTime;
		m_bAll				= bAll;
	}
	public override void Start()
	{
		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitMgr.GetUnit(iIndex);

		if (pUnit == null) return;

		CMissileManager pMissileMgr = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
		// Missiles are paused before units, and both calls share the position read once here.
		pMissileMgr.ThePause(true, pUnit, pUnit.pMove.vPosition, m_fDistance, m_fTime, m_bAll);
		pUnitMgr.ThePause(true, pUnit, pUnit.pMove.vPosition, m_fDistance, m_fTime, m_bAll);
	}
	public override void OnDestroy() { }
	public override void Update() { }
}
