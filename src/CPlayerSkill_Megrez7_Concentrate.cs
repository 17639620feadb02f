/*
 * Gives a lastCriticalPercentIncrease bonus of fAttackAddDamage for fAttackDelay seconds: to each
 * living team-0 member, or only to the caster when bTeamValue is off. OnBuff adds the bonus, head
 * effect and icon, and records the unit. OnDestroy, called from Update once the time has passed,
 * subtracts the same amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CPlayerSkill_Megrez7_Concentrate : CPlayerSkill
{
	private float m_fEndTime;
	/// <summary>
	/// OnBuff fills this for every buffed unit, including the caster when bTeamValue is off; only
	/// the team branch of OnDestroy reads it.
	/// </summary>
	private List<CUnit> m_listBuffUnit = new List<CUnit>();

    public CPlayerSkill_Megrez7_Concentrate()
    {
    }

	public override void	Start()
	{		
		CUnitManager	pUnitManager	= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

		if(true == m_sSkillInfo.bTeamValue)
		{
			cTeamInfo	teamInfo	= m_pUnit.pUser.pUserInfo.GetTeam(0);
			foreach(byte bPos in teamInfo.dicTeamCharacter.Keys)
			{
				CUnit	pUnit	= pUnitManager.GetUnit(teamInfo.GetUnitIndex(bPos));

				if(null == pUnit)
					continue;

				if(true == pUnit.pUnitInfo.bDied)
					continue;

				OnBuff(pUnit);
			}
		}
		else
		{
			OnBuff(m_pUnit);
		}
		// This is set after the buffs, so all units share one end time; a cast at 50.0 with
		// fAttackDelay 8 ends on the first frame past 58.0.
		m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
	}

	private void	OnBuff(CUnit pUnit)
	{
		CUIManager	pUIManager	= (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

		pUIManager.AddHeadFx(pUnit, m_sSkillLevel.strEffect1, String.Empty, 1.0f, true, false, m_sSkillLevel.fAttackDelay);
		pUIManager.AddBuffUnit(pUnit, m_sSkillInfo.iIndex, m_sSkillInfo.strIcon, Time.time + m_sSkillLevel.fAttackDelay, 0.0f, String.Empty);
		pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastCriticalPercentIncrease, m_sSkillLevel.fAttackAddDamage);
		m_listBuffUnit.Add(pUnit);
	}

	private void	OffBuff(CUnit pUnit)
	{
		pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastCriticalPercentIncrease, -m_sSkillLevel.fAttackAddDamage);
	}

	/// <summary>
	/// Only the units that gained the bonus and are alive now lose it; a death already cleared it.
	/// </summary>
	public override void	OnDestroy()
	{
		CUnitManager	pUnitManager	= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

		if(true == m_sSkillInfo.bTeamValue)
		{
			cTeamInfo	teamInfo	= m_pUnit.pUser.pUserInfo.GetTeam(0);
			foreach(byte bPos in teamInfo.dicTeamCharacter.Keys)
			{
				CUnit	pUnit	= pUnitManager.GetUnit(teamInfo.GetUnitIndex(bPos));

				if(null == pUnit)
					continue;

				if(true == pUnit.pUnitInfo.bDied)
					continue;

				if(false == m_listBuffUnit.Contains(pUnit))
					continue;

				OffBuff(pUnit);
			}
		}
		else
		{
			// The solo branch removes the bonus without checking for death.
			OffBuff(m_pUnit);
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
