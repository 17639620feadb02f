/*
 * Waits fAttackInterval, plays a Skill2 motion, and then revives at most one fallen team-0 member.
 * Update returns early until the wait ends. It then requests the animation until it plays; at that
 * point it starts the skill effect and posts a skill notice. On the next frame it attaches effect1
 * to the caster and queues a CTriggerResurrectionPlayer for the member who died earliest. The
 * skill destroys itself on the first frame the animation leaves Skill2 after that step.
 */
using UnityEngine;

public class CPlayerSkill_Dami2_Resurrection : CPlayerSkill
{
	private float 	m_fAttackTime;
	private float 	m_fEndTime;
	private bool	m_bMotion;
	private bool	m_bAttack;
	private bool	m_bAttack2;
	private CAnimatorController.e_State	m_eState;
	private Vector3	m_v3Position;

	public CPlayerSkill_Dami2_Resurrection()
	{
		m_bNoneBuffMotionEnd	= true;
	}
	public override void	Start()
	{
		m_bMotion	= false;
		m_bAttack	= false;
		m_eState	= CAnimatorController.e_State.Skill2;

		// The early return in Update comes before every phase, so this wait also holds back the
		// animation request.
		m_fAttackTime	= Time.time + m_sSkillLevel.fAttackInterval;
	}
	
	public override void	OnDestroy()
	{
		CommonOnDestroy();
	}

	public override void	Update()
	{
		if (Time.time < m_fAttackTime)
			return;

		if(false == m_bMotion)
		{
			CAnimatorController.e_State	eNowState	= m_pUnit.GetAnimState();
			if(m_eState == eNowState)
			{
				m_bMotion	= true;
				// m_bNoneBuffMotionEnd is true from the constructor, false while the motion is
				// confirmed, and true again from the next step on.
				m_bNoneBuffMotionEnd = false;
				StartEffect();

				CEventControl		pEventControl	= (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
				pEventControl.AddSkillCommend(sSkillInfo.iIndex, sSkillInfo.iNameCode, m_pUnit, "#c", 2.0f);

			}
			else
			{
				m_pUnit.SetAnimState((int)m_eState, false);
			}
		}
		else if(false == m_bAttack)
		{
			m_bNoneBuffMotionEnd = true;
			m_bAttack	= true;

			CUIManager		pUIManager		= (CUIManager)		Manager(EManagerID.MI_UI_MANAGER);
			CTriggerManager	pTriggerManager	= (CTriggerManager)	Manager(EManagerID.MI_TRIGGER_MANAGER);

			CVisualManager 	pVisualManager	= (CVisualManager)	Manager(EManagerID.MI_START_INIT);
			CVisual pVisual = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect1, false, m_pUnit.pMove.vPosition, new Quaternion(), false);
			
			if(null != pVisual)
			{
				pVisualManager.Attach(m_pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, m_pUnit.pVisual.pGameObject.name);
				pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0.0f, pVisual.sVisualIndex, false));
			}

			CCharacter.cSkillInfo	pSkillInfo		= m_pUnit.pCharacter.GetSkill(CCharacter.cSkillInfo.e_Active.active, m_sSkillInfo.iIndex);
			float					fBaseValue		= sSkillInfo.fBaseValue + sSkillInfo.GetIncrease(m_pUnit.sCharacterInfo.eCharacter, pSkillInfo.iSkillPower);

			CUnitManager	pUnitManager	= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
			cTeamInfo		pTeamInfo		= m_pUnit.pUser.pUserInfo.GetTeam(0);
			int unitIdx = 0;
			// The smallest fDieTime wins, and ties keep the first in key order; deaths at 12.0 and
			// 30.5 select the one at 12.0.
			float dieTime = float.MaxValue;
			foreach(byte bPos in pTeamInfo.dicTeamCharacter.Keys)
			{
				CUnit	pUnit	= pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(bPos));
				
				if(null == pUnit)
					continue;
				
				if(false == pUnit.pUnitInfo.bDied)
					continue;

				if (pUnit.pUnitInfo.fDieTime < dieTime) {
					unitIdx = pUnit.iIndex;
					dieTime = pUnit.pUnitInfo.fDieTime;
				}
			}

			// An index of 0 doubles as "none found", so nothing is queued when no member is dead,
			// and a unit whose index is 0 is never picked.
			if (unitIdx > 0) {
				float	fBaseResult		= fBaseValue; // DAMAGE CALCULATE!!!
				pTriggerManager.CreateTrigger(new CTriggerResurrectionPlayer(Time.time + m_sSkillLevel.fAttackDelay, 1.0f, 
				                                                              unitIdx, fBaseResult, false, m_sSkillInfo.eType));
			}
		}

		CAnimatorController.e_State	eState	= m_pUnit.GetAnimState();
		// There is no end timer here; only the animation state and the revive step decide when the
		// skill ends.
		if(eState != m_eState && m_bAttack)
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
		if(null == m_pOtherUnit)
		{
			return;
		}
	}

}
