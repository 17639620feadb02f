/*
 * Applies a timed recovery buff at cast time: to each living team-0 member when bTeamValue is set,
 * and otherwise to the caster alone. For each unit, OnBuff queues a CTriggerRecoverHp over
 * fAttackDelay seconds and shows a floating HP text. It also replaces any visuals already found
 * under the two effect names with fresh ones and adds a buff icon. Update only waits for
 * fAttackDelay and then calls OnDestroy; nothing is undone there, because the recovery is carried
 * by the trigger.
 */
using System;
using UnityEngine;

public class CPlayerSkill_Dami7_Heal : CPlayerSkill
{
	private float m_fEndTime;
	public CPlayerSkill_Dami7_Heal()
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
		m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
	}
	
	private void	OnBuff(CUnit pUnit)
	{
		CVisualManager	pVisualManager	= (CVisualManager)	Manager(EManagerID.MI_START_INIT);

		CSoundManager	pSoundManager	= (CSoundManager)	Manager(EManagerID.MI_SOUND_MANAGER);
		CUIManager		pUIManager		= (CUIManager)		Manager(EManagerID.MI_UI_MANAGER);
		CTriggerManager	pTriggerManager	= (CTriggerManager)	Manager(EManagerID.MI_TRIGGER_MANAGER);

		// fAttackAddDamage is read as a percent of max HP with two decimals. If the ToHalfAdjust
		// step gives 1500, a unit with 10000 max HP recovers 10000 * 1500 / 10000 = 1500.
		ScottGarland.BigInteger	nRecoverHP	= pUnit.pUnitInfo.biMaxHP * (ScottGarland.BigInteger)(int)CDefine.ToHalfAdjust(m_sSkillLevel.fAttackAddDamage * 100.0f, 0.0) / (ScottGarland.BigInteger)10000;
		pTriggerManager.CreateTrigger(new CTriggerRecoverHp(Time.time, m_sSkillLevel.fAttackDelay, pUnit.iIndex, nRecoverHP));
		string strText = "+" + pUIManager.pGamePlayUI.InsertAlphabet(nRecoverHP.ToString(),2,false) + " HP";
		pUIManager.AddText2DUI( "Prefabs/UI/txt_object", 0, 0, pUnit,
		                       CUIManager.cGameText.e_Type.text, strText);
		short sChildIndex = pVisualManager.GetChildIndex(pUnit.sVisualIndex, sSkillLevel.strEffect1);
		// A child index of 0 means no such visual is attached. Otherwise its pending
		// CTriggerSetUseVisual is dropped and it is switched off, so a recast does not leave an
		// earlier copy running under the new one.
		if(0 != sChildIndex)
		{
			pTriggerManager.RemoveTrigger(sChildIndex, typeof(CTriggerSetUseVisual));
			pVisualManager.SetUseVisual(sChildIndex, false);
		}
		sChildIndex = pVisualManager.GetChildIndex(pUnit.sVisualIndex, sSkillLevel.strEffect2);
		if(0 != sChildIndex)
		{
			pTriggerManager.RemoveTrigger(sChildIndex, typeof(CTriggerSetUseVisual));
			pVisualManager.SetUseVisual(sChildIndex, false);
		}

		CVisual pVisual = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect1, false, pUnit.pMove.vPosition, new Quaternion(), false);
		if(null != pVisual)
		{
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
			pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0.0f, pVisual.sVisualIndex, false));
		}
		CVisual pVisual2 = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect2, false, pUnit.pMove.vPosition, new Quaternion(), false);
		if(null != pVisual2)
		{
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual2.sVisualIndex, pUnit.pVisual.pGameObject.name);
			pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0.0f, pVisual2.sVisualIndex, false));
		}
		
		// The sound plays once per buffed unit, so a team cast plays it several times.
		pSoundManager.Play(m_sSkillLevel.strSound1, false);	

		pUIManager.AddBuffUnit(pUnit, m_sSkillInfo.iIndex, m_sSkillInfo.strIcon, Time.time + m_sSkillLevel.fAttackDelay, 0.0f, String.Empty);
	}
	public override void	OnDestroy()
	{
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
