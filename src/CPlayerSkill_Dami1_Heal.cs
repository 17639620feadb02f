/*
 * Runs one cast of a single-target skill through three phases, advanced once per frame by Update.
 * The first phase keeps asking for the Skill1 animation until the unit reports it. The second runs
 * once: it picks the living team-0 member with the lowest CalPercent value, queues a
 * CTriggerVampiric for a share of that unit's max HP, and shows a head effect over it. The third
 * runs once, fAttackDelay - 0.5 seconds later: it attaches effect1 to the target, plays a sound
 * and queues a CTriggerDamageAreaCircle at the target.
 */
using UnityEngine;

public class CPlayerSkill_Dami1_Heal : CPlayerSkill
{
	private float 	m_fAttackTime;
	private float 	m_fEndTime;
	private bool	m_bMotion;
	private bool	m_bAttack;
	private bool	m_bAttack2;
	private CAnimatorController.e_State	m_eState;
	private Vector3	m_v3Position;
	/// <summary>
	/// Set in the second phase and read again in the third, so it must hold the same unit across
	/// both.
	/// </summary>
	private CUnit m_pTargetUnit;
	public CPlayerSkill_Dami1_Heal()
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
		// The phases are chained with else-if, so at most one runs per frame, and each starts on a
		// later frame than the one that set the previous flag.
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

			// Because the search starts at float.MaxValue with the caster as the default, the
			// caster becomes the target when no living team member is found.
			float fHp = float.MaxValue;
			int iTargetUnitIndex = m_pUnit.iIndex;

			CUnitManager	pUnitManager	= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
			cTeamInfo		pTeamInfo		= m_pUnit.pUser.pUserInfo.GetTeam(0);
			foreach(byte bPos in pTeamInfo.dicTeamCharacter.Keys)
			{
				CUnit	pUnit	= pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(bPos));

				if(null == pUnit)
					continue;

				if(true == pUnit.pUnitInfo.bDied)
					continue;

				float fUnitHp = CDefine.CalPercent (pUnit.pUnitInfo.biMaxHP, pUnit.pUnitInfo.biHP);

				// Strict less-than keeps the first unit in key order on a tie; values 40, 25, 25
				// select the first unit with 25.
				if (fUnitHp < fHp) {
					fHp = fUnitHp;
					iTargetUnitIndex = pUnit.iIndex;
				}
			}

			m_pTargetUnit = pUnitManager.GetUnit(iTargetUnitIndex);

			if(null != m_pTargetUnit)
			{
				CCharacter.cSkillInfo	pSkillInfo		= m_pUnit.pCharacter.GetSkill(CCharacter.cSkillInfo.e_Active.active, m_sSkillInfo.iIndex);
				float					fBaseValue		= sSkillInfo.fBaseValue + sSkillInfo.GetIncrease(m_pUnit.sCharacterInfo.eCharacter, pSkillInfo.iSkillPower);
				float					fBaseResult		= fBaseValue; // DAMAGE CALCULATE!!!
				// Multiplying before the BigInteger division keeps precision to the end. If the
				// ToHalfAdjust step gives 500 and max HP is 20001, the amount is 20001 * 500 /
				// 10000 = 1000, with the remainder dropped.
				ScottGarland.BigInteger	fMissHPBase     = m_pTargetUnit.pUnitInfo.biMaxHP * (ScottGarland.BigInteger)(int)CDefine.ToHalfAdjust(fBaseResult * 100.0f, 0.0) / (ScottGarland.BigInteger)10000; // CALCULATE!!

				pTriggerManager.CreateTrigger(new CTriggerVampiric(Time.time, m_sSkillLevel.fAttackDelay, m_pTargetUnit.iIndex, fMissHPBase,
				                                                   m_pUnit.pMove.vPosition, 0.0f));
				pUIManager.AddHeadFx(m_pTargetUnit, m_sSkillLevel.strEffect2, m_pTargetUnit.pVisual.pGameObject.name, m_sSkillLevel.fAttackDistance,
				                         false, false, m_sSkillLevel.fAttackDelay - 0.5f);

				// The caster turns and resets its UI position only when another unit was picked.
				if(m_pTargetUnit.iIndex != m_pUnit.iIndex)
				{
					m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, m_pTargetUnit.pMove.vPosition, true);
					m_pUnit.pMove.v2UIPosition = Vector2.zero;
				}

			}

			// This uses the same fAttackDelay - 0.5 given to AddHeadFx; a delay of 2.0 starts the
			// third phase 1.5 seconds after this frame.
			m_fAttackTime	= Time.time + m_sSkillLevel.fAttackDelay - 0.5f;
		}
		else if(m_fAttackTime < Time.time && false == m_bAttack2)
		{
			m_bAttack2 = true;
			m_fEndTime = Time.time + m_sSkillLevel.fMissileDelay;

			// With no target, the phase still counts as done and the end timer still starts.
			if(null != m_pTargetUnit)
			{
				CTriggerManager	pTriggerManager	= (CTriggerManager)	Manager(EManagerID.MI_TRIGGER_MANAGER);

				CVisualManager	pVisualManager	= (CVisualManager)	Manager(EManagerID.MI_START_INIT);
				CVisual pVisual = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect1, false, m_pTargetUnit.pMove.vPosition, new Quaternion(), false);

				if(null != pVisual)
				{
					pVisualManager.Attach(m_pTargetUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, m_pTargetUnit.pVisual.pGameObject.name);
					pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0.0f, pVisual.sVisualIndex, false));
				}

				CSoundManager	pSoundManager	= (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
				pSoundManager.Play(m_sSkillLevel.strSound1, false);

				pTriggerManager.CreateTrigger(new CTriggerDamageAreaCircle(Time.time, 0.0f, m_pUnit.iIndex, m_pTargetUnit.pMove.vPosition, m_sSkillInfo.iIndex,
				                                                           m_sSkillLevel.fAttackDistance, 0.5f, false));
			}
		}

		// All three conditions must hold, so the skill lives at least fMissileDelay past the third
		// phase, even if the animation ended sooner.
		CAnimatorController.e_State	eState	= m_pUnit.GetAnimState();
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
