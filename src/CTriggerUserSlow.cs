/*
 * Slows a user or pet unit by setting its movement bonus and animation speed to a given value for
 * the trigger's lifetime. Start sets both, and Update reapplies the animation speed every frame,
 * so other changes are overridden while the trigger is active. OnDestroy resets the bonus to 0 and
 * restores the current motion speed. All three ignore units of other types.
 */
using UnityEngine;

//유저 느려짐
public class CTriggerUserSlow : CTrigger
{
	/// <summary>
	/// The same value is written to fAddMoveSpeed and passed to SetAnimSpeed.
	/// </summary>
	float m_fAddMoveSpeed = 0f;
	//===========================================================
	// <T>유저 느려짐 트리거 생성자.</T>
	//===========================================================
	public CTriggerUserSlow(float fStartTime, float fDurationTime, int iIndex, float fAddMoveSpeed)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_fAddMoveSpeed = fAddMoveSpeed;
	}
	
	//===========================================================
	// <T>트리거 시작시 처리.</T>
	//===========================================================
	public override void Start()
	{
		CUnitManager UnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit Unit = UnitMgr.GetUnit(iIndex);
		if(null == Unit)
		{
			return;
		}
        if (CUnit.e_UnitType.user != Unit.eUnitType && CUnit.e_UnitType.Pet != Unit.eUnitType)
        {
            return;
        }
        Unit.pPlayerInfo.fAddMoveSpeed = m_fAddMoveSpeed;
		Unit.SetAnimSpeed(m_fAddMoveSpeed);
	}
	
	//===========================================================
	// <T>트리거 종료시 처리.</T>
	//===========================================================
	public override void OnDestroy()
	{
		CUnitManager UnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit Unit = UnitMgr.GetUnit(iIndex);
		if(null == Unit)
		{
			return;
		}
        if (CUnit.e_UnitType.user != Unit.eUnitType && CUnit.e_UnitType.Pet != Unit.eUnitType)
        {
            return;
        }
        // Reset to 0 rather than to the value from before Start, so an earlier bonus is not
        // brought back.
        Unit.pPlayerInfo.fAddMoveSpeed = 0;
        Unit.SetCurrentMotionSpeed(CAnimatorController.e_State.None);
    }
	
	//===========================================================
	// <T>트리거 업데이트 처리.</T>
	//===========================================================
	public override void Update()
	{
		CUnitManager UnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit Unit = UnitMgr.GetUnit(iIndex);
		if(null == Unit)
		{
			return;
		}
        if (CUnit.e_UnitType.user != Unit.eUnitType && CUnit.e_UnitType.Pet != Unit.eUnitType)
        {
            return;
        }
        Unit.SetAnimSpeed(m_fAddMoveSpeed);
	}
}
