/*
 * Overrides a unit's animation speed for as long as the trigger lives. Start saves the current
 * speed and applies the new one. Update applies the new speed again every frame, replacing any
 * other change made meanwhile. OnDestroy puts the saved speed back.
 */
using UnityEngine;

public class CTriggerAnimatorSpeed : CTrigger
{
    //===========================//
    // 멤버 변수                 //
    //===========================//
    float m_fSpeed;
    /// <summary>
    /// Stays 0 when the unit was missing at Start.
    /// </summary>
    float m_fOriginSpeed;

    public CTriggerAnimatorSpeed(float fStartTime, float fDurationTime, int iIndex, float fSpeed) : base(fStartTime, fDurationTime, iIndex)
    {
        m_fSpeed = fSpeed;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

		// 예외처리
		if (pUnit == null)
			return;

        m_fOriginSpeed = pUnit.GetAnimSpeed();
        pUnit.SetAnimSpeed(m_fSpeed);
    }

    public override void OnDestroy()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

		// 예외처리
		if (pUnit == null)
			return;

		// A saved value of 0 is restored as 1.0, so a speed that was never captured does not leave
		// the unit at 0.
		if (m_fOriginSpeed == 0)
			m_fOriginSpeed = 1.0f;
        pUnit.SetAnimSpeed(m_fOriginSpeed);
    }

	public override void Update()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);

		// 예외처리
		if (pUnit == null)
			return;

		pUnit.SetAnimSpeed(m_fSpeed);
	}
}
