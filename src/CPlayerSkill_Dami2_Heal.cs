/*
 * Drives a Skill1 cast through three per-frame phases chained by flags. First it requests the
 * animation until it plays. Then, once, it queues a CTriggerVampiric and a head effect for each
 * living team-0 member. Then, once, fAttackDelay - 0.5 seconds later, it attaches effect1 to each
 * living member and plays one sound. Each unit's amount is its own max HP times the skill value,
 * read as a percent with two decimals. OnDestroy runs once the animation has left Skill1, the last
 * phase has run and fMissileDelay has passed.
 */
using UnityEngine;

public class CPlayerSkill_Dami2_Heal : CPlayerSkill
{
	private float 	m_fAttackTime;
	private float 	m_fEndTime;
	private bool	m_bMotion;
	private bool	m_bAttack;
	private bool	m_bAttack2;
	private CAnimatorController.e_State	m_eState;
	private Vector3	m_v3Position;
	public CPlayerSkill_Dami2_Heal()
	{
		m_bNoneBuffMotionEnd	= false;
	}
	public override void	Start()
	{
		m_bMotion	= false;
		m_bAttack	= false;
		m_eState	= CAnimatorController.e_State.Skill1;
	}
	
	public override void	OnDestroy()
	{
		CommonOnDestroy();
	}

	public override void	Update()
	{
		if(false == m_bMotion)
		{
			CAnimatorController.e_State	eNowState	= m_pUnit.GetAnimState();
			if(m_eState == eNowState)
			{
				m_bMotion	= true;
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

			CCharacter.cSkillInfo	pSkillInfo		= m_pUnit.pCharacter.GetSkill(CCharacter.cSkillInfo.e_Active.active, m_sSkillInfo.iIndex);
			// This is computed once before the loop, so every member gets the same percentage and
			// only their max HP changes the amount.
			float					fBaseValue		= sSkillInfo.fBaseValue + sSkillInfo.GetIncrease(m_pUnit.sCharacterInfo.eCharacter, pSkillInfo.iSkillPower);

			CUnitManager	pUnitManager	= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
			cTeamInfo		pTeamInfo		= m_pUnit.pUser.pUserInfo.GetTeam(0);
			foreach(byte bPos in pTeamInfo.dicTeamCharacter.Keys)
			{
				CUnit	pUnit	= pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(bPos));

				if(null == pUnit)
					continue;

				if(true == pUnit.pUnitInfo.bDied)
					continue;

				float	fBaseResult		= fBaseValue; // DAMAGE CALCULATE!!!
				// If the ToHalfAdjust step gives 250, members with max HP 8000 and 12000 get 200
				// and 300.
				ScottGarland.BigInteger	fMissHPBase     = pUnit.pUnitInfo.biMaxHP * (ScottGarland.BigInteger)(int)CDefine.ToHalfAdjust(fBaseResult * 100.0f, 0.0) / (ScottGarland.BigInteger)10000; // CALCULATE!!
				pTriggerManager.CreateTrigger(new CTriggerVampiric(Time.time, m_sSkillLevel.fAttackDelay, pUnit.iIndex, fMissHPBase,
				                                                   m_pUnit.pMove.vPosition, 0.0f));
				pUIManager.AddHeadFx(pUnit, m_sSkillLevel.strEffect2, pUnit.pVisual.pGameObject.name, m_sSkillLevel.fAttackDistance,
				                         false, false, m_sSkillLevel.fAttackDelay - 0.5f);
			}

			m_fAttackTime	= Time.time + m_sSkillLevel.fAttackDelay - 0.5f;
		}
		else if(m_fAttackTime < Time.time && false == m_bAttack2)
		{
			m_bAttack2 = true;
			m_fEndTime = Time.time + m_sSkillLevel.fMissileDelay;

			CTriggerManager	pTriggerManager	= (CTriggerManager)	Manager(EManagerID.MI_TRIGGER_MANAGER);
			CVisualManager 	pVisualManager 	= (CVisualManager)	Manager(EManagerID.MI_START_INIT);

			CUnitManager	pUnitManager	= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
			cTeamInfo		pTeamInfo		= m_pUnit.pUser.pUserInfo.GetTeam(0);

			// Membership and death are read again here. A unit that died after the second phase
			// gets no effect1, and one no longer marked dead does get one.
			foreach(byte bPos in pTeamInfo.dicTeamCharacter.Keys)
			{
				CUnit	pUnit	= pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(bPos));

				if(null == pUnit)
					continue;

				if(true == pUnit.pUnitInfo.bDied)
					continue;

				CVisual pVisual = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect1, false, pUnit.pMove.vPosition, new Quaternion(), false);
				
				if(null != pVisual)
				{
					pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
					pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0.0f, pVisual.sVisualIndex, false));
				}
			}

			// The sound plays once per cast, outside the loop, even when no member got a visual.
			CSoundManager	pSoundManager	= (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
			pSoundManager.Play(m_sSkillLevel.strSound1, false);
		}

		CAnimatorController.e_State	eState	= m_pUnit.GetAnimState();
		// The skill outlasts the animation by at least fMissileDelay after the last phase, because
		// all three conditions are needed.
		if(eState != m_eState && m_bAttack2 && m_fEndTime < Time.time)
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
