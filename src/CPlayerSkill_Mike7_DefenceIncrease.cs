/*
 * Raises lastDefenceIncrease by fAttackAddDamage for fAttackDelay seconds: on each living team-0
 * member when bTeamValue is set, and otherwise on the caster. Start applies the buff and, in the
 * team branch only, records the units in m_listBuffUnit. OnDestroy is reached from Update after
 * the timer. It subtracts the same value from the recorded units still alive, or from the caster,
 * and then empties the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CPlayerSkill_Mike7_DefenceIncrease : CPlayerSkill
{
	private float m_fEndTime;
	private List<CUnit> m_listBuffUnit = new List<CUnit>();

    public CPlayerSkill_Mike7_DefenceIncrease()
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
				// Units are added here rather than in OnBuff, so a solo cast never enters the
				// list; its removal relies on the else branch of OnDestroy.
				m_listBuffUnit.Add(pUnit);
			}
		}
		else
		{
			OnBuff(m_pUnit);
		}
		m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
	}

	private void	OnBuff(CUnit pUnit)
	{
		CUIManager	pUIManager	= (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

		pUIManager.AddHeadFx(pUnit, m_sSkillLevel.strEffect1, String.Empty, 1.0f, true, false, m_sSkillLevel.fAttackDelay);
		pUIManager.AddBuffUnit(pUnit, m_sSkillInfo.iIndex, m_sSkillInfo.strIcon, Time.time + m_sSkillLevel.fAttackDelay, 0.0f, String.Empty);
		pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastDefenceIncrease, m_sSkillLevel.fAttackAddDamage);
	}

	private void	OffBuff(CUnit pUnit)
	{
		pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastDefenceIncrease, -m_sSkillLevel.fAttackAddDamage);
	}

	/// <summary>
	/// Removal walks only the units that received the buff in Start and are alive at expiry; a
	/// death already cleared it.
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
			OffBuff(m_pUnit);
		}
		// Emptying the list stops a later cast on this instance from removing the bonus from units
		// it did not buff.
		m_listBuffUnit.Clear();
		CommonOnDestroy();
	}

	public override void	Update()
	{
		// Strict less-than means the skill ends on the first frame after the end time, not on it.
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
