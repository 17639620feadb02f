/*
 * Grants an attack-speed bonus for a duration that grows with skill power: to each living team-0
 * member when bTeamValue is set, and otherwise to the caster. Start applies the bonus through
 * OnBuff, which records each unit in m_listBuffed. OnDestroy subtracts the same amount again, so
 * the pair must stay symmetric and both must read the same fAttackAddDamage. Update keeps
 * requesting the Skill1 animation and, separately, ends the skill when the duration runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CPlayerSkill_Engi7_Attribute : CPlayerSkill
{
	private float	m_fDelayTime;	
	private float m_fEndTime;
	private List<CUnit>	m_listBuffed	= new List<CUnit>();
	private bool	m_bMotion;
	private CAnimatorController.e_State	m_eState;
	public CPlayerSkill_Engi7_Attribute()
	{
		m_bMotion	= false;
		m_eState	= CAnimatorController.e_State.Skill1;
	}
	public override void	Start()
	{
		// fBaseValue 10 plus an increase of 2 gives a 12-second buff, used alike for the timer,
		// the head effect and the icon.
		m_fDelayTime	= m_sSkillInfo.fBaseValue + m_sSkillInfo.GetIncrease(m_pUnit.sCharacterInfo.eCharacter, m_pUnit.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, m_sSkillInfo.iIndex));
		m_fEndTime	= Time.time + m_fDelayTime;
		m_listBuffed.Clear();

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
	}

	private void	OnBuff(CUnit pUnit)
	{
		CUIManager	pUIManager	= (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
		
		pUIManager.AddHeadFx(pUnit, m_sSkillLevel.strEffect1, String.Empty, 1.0f, true, false, m_fDelayTime);
		pUIManager.AddBuffUnit(pUnit, m_sSkillInfo.iIndex, m_sSkillInfo.strIcon, Time.time + m_fDelayTime, 0.0f, String.Empty);
		// Recording the unit in the same call that adds the bonus keeps the list an exact record
		// of who must lose it.
		pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.attackSpeedIncrease, m_sSkillLevel.fAttackAddDamage);
		m_listBuffed.Add(pUnit);
	}

	private void	OffBuff(CUnit pUnit)
	{
		pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.attackSpeedIncrease, -m_sSkillLevel.fAttackAddDamage);
	}

	public override void	OnDestroy()
	{
		CUnitManager	pUnitManager	= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		
		// Only units that received the bonus at cast and are alive at expiry lose it; a death
		// already cleared it.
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
				
				if(false == m_listBuffed.Contains(pUnit))
					continue;
				
				OffBuff(pUnit);
			}
		}
		else
		{
			// The caster loses the bonus here without the death check applied to team members.
			OffBuff(m_pUnit);
		}
		CommonOnDestroy();
	}
	
	public override void	Update()
	{
		if(false == m_bMotion)
		{
			CAnimatorController.e_State	eState	= m_pUnit.GetAnimState();
			if(m_eState == eState)
			{
				m_bMotion	= true;
			}
			else
			{
				m_pUnit.SetAnimState((int)m_eState, false);
			}
		}
		// This check is not chained to the motion check, so expiry can happen even if the
		// animation was never seen.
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
