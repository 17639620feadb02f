/*
 * Shortens the maximum gauge of every other equipped skill by a percentage for fAttackDelay
 * seconds. Update restores the gauges through OnDestroy once that time has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CPlayerSkill_Sera7_Talent : CPlayerSkill
{
	private float m_fEndTime;
	private Dictionary<int, float>	m_dicCoolTimeReduce = new Dictionary<int, float>();
	public CPlayerSkill_Sera7_Talent()
	{
	}
	public override void	Start()
	{
		CUIManager		pUIManager		= (CUIManager)		Manager(EManagerID.MI_UI_MANAGER);

		pUIManager.AddHeadFx(m_pUnit, m_sSkillLevel.strEffect1, String.Empty, 1.0f, true, false, m_sSkillLevel.fAttackDelay);

		for (int i = 0; i < m_pUnit.pPlayerInfo.lstEquipSkill.Count; i++) {
			CPlayerInfo.cEquipSkill pSkill = m_pUnit.pPlayerInfo.lstEquipSkill[i];
			if (pSkill.iIndex != m_pEquipSkill.iIndex) {
				if (!m_dicCoolTimeReduce.ContainsKey(pSkill.iIndex)) {
					// The cut is fAttackAddDamage percent of fMaxSkillGage; a gauge of 40 with a
					// value of 25 loses 10 and becomes 30. The amount is stored once per skill
					// index, so OnDestroy adds back exactly what was taken.
					m_dicCoolTimeReduce.Add (pSkill.iIndex, pSkill.fMaxSkillGage * m_sSkillLevel.fAttackAddDamage * 0.01f);
				}
				
				pSkill.fMaxSkillGage -= m_dicCoolTimeReduce[pSkill.iIndex];
			}
		}
		
		m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
		pUIManager.AddBuffUnit(m_pUnit, m_sSkillInfo.iIndex, m_sSkillInfo.strIcon, m_fEndTime, 0.0f, String.Empty);
	}

	public override void	OnDestroy()
	{
		for (int i = 0; i < m_pUnit.pPlayerInfo.lstEquipSkill.Count; i++) {
			CPlayerInfo.cEquipSkill pSkill = m_pUnit.pPlayerInfo.lstEquipSkill[i];
			// Skills that were never cut have no entry and are left alone.
			if (pSkill.iIndex != m_pEquipSkill.iIndex && m_dicCoolTimeReduce.ContainsKey (pSkill.iIndex)) {
				pSkill.fMaxSkillGage += m_dicCoolTimeReduce[pSkill.iIndex];
			}
		}

		CommonOnDestroy();
	}
	
	public override void	Update()
	{
		if(m_fEndTime < Time.time)
		{
			OnDestroy();
		}
	}
	
	public override bool	Shoot(Ray ray)
	{
		return false;		
	}
	
	public override void	DamageAfterProcess()
	{
		if(null == m_pOtherUnit)
		{
			return;
		}
	}
	public override void	HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT=0.0f)
	{
	}

}
