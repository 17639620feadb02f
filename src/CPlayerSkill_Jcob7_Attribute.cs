using UnityEngine;

// 공격하면 범위내의 타겟 몬스터에게 속성 부여 및 일정 시간동안 속성 데미지

public class CPlayerSkill_Jcob7_Attribute : CPlayerSkill
{
	/************ Function ************/
	public CPlayerSkill_Jcob7_Attribute()
	{
		
	}
	
	public override void Start()
	{
	}
	
	public override void OnDestroy()
	{
		CommonOnDestroy();
	}
	
	/// <summary>
	/// The skill does its work only in HitAfterProcess and ends on its first update.
	/// </summary>
	override public void Update()
	{
		OnDestroy();
	}
	
	public override bool Shoot(Ray ray)
	{
		return false;
	}
	
	// 적중 후 처리
	public override void DamageAfterProcess()
	{
		if(m_pOtherUnit == null)
			return;
	}

	// 히트후 처리
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
	{
		if (m_pOtherUnit == null) return;

		CTriggerManager pTriggerMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		
		// 현재 위치에서 근처 몬스터들의 리스트를 뽑아옴
		CUnit pUnit = null;
		// Every attackable unit within fAttackDistance of the struck unit, measured in 2D, gets
		// the skill effect.
		for (int i = 0; i < pUnitMgr.lstUnit.Count; ++i)
		{
			pUnit = pUnitMgr.lstUnit[i];
			if (pUnit == null)
				continue;

			// The struck unit is skipped here and handled after the loop, so it is hit exactly
			// once.
			if (m_pOtherUnit.iIndex == pUnit.iIndex)				// 자기 자신은 패스
				continue;
			
			if (!pUnitMgr.AttackAble(m_pUnit, pUnit, true, true))	// 공격 가능한 대상이 아님
				continue;

			if (CDefine.GetDistance2D(m_pOtherUnit.pMove.vPosition, pUnit.pMove.vPosition) <= m_sSkillLevel.fAttackDistance)	// 지정된 사거리만큼 공격 시작
				pTriggerMgr.CreateTrigger(new CTriggerSkillAfterProcess(Time.time, 0, m_pUnit.iIndex, pUnit.iIndex, v3Point, m_sSkillInfo, m_sSkillLevel, 0.0f));
		}

		// 원래 목표물 추가로 공격
		pTriggerMgr.CreateTrigger(new CTriggerSkillAfterProcess(Time.time, 0, m_pUnit.iIndex, m_pOtherUnit.iIndex, v3Point, m_sSkillInfo, m_sSkillLevel, 0.0f));
	}
}
