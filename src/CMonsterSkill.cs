/*
 * Runs the shared lifecycle of one monster skill: subclasses implement Start and Update, while
 * this base class applies the skill's animation, sub state and motion speed, spawns its missiles,
 * pulses its tint, sets off linked skills on nearby monsters and adds super armor skills. SetData
 * must run first, because every method reads the stored unit and skill data, and lstManager must
 * be assigned before any manager lookup. OnDestroy is the single teardown path. It undoes the
 * per-type effects, clears the speed and collision state, schedules the delay, child and
 * after-process triggers, and restores any NavMesh radius that SetData saved.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class CMonsterSkill
{ 
	/// <summary>
	/// btJumpAttack of a jump skill: 0 shakes the camera sideways on landing.
	/// </summary>
	public enum e_JumpAttack
	{
		NotShake = 0,
		Shake,
	}


	/// <summary>
	/// Set by StartProcessSuperArmor on each super armor, immune or unbeatable skill it creates for
	/// the unit.
	/// </summary>
	public bool							bStartProcessSuperArmor;
	/// <summary>
	/// Skill data copied in by SetData; every method reads its settings from here.
	/// </summary>
	protected stMonsterSkill			m_sMonsterSkill;
	protected int						m_iIndex;
	/// <summary>
	/// Indexed by the integer value of CManager.EManagerID through Manager(); it must be assigned
	/// before any method that looks up a manager.
	/// </summary>
	protected List<CManager>			m_lstManager;
	protected CUnit						m_pUnit;
	protected bool						m_bActiveSkill;
	protected bool						m_bStartProcessSuperArmor;
	protected bool						m_bDestroyed;
	/// <summary>
	/// Agent radius saved by SetData when bSaveRadius is set; it stays 0 otherwise, so OnDestroy
	/// restores only a value above 0.
	/// </summary>
	protected float						m_fSaveNavMeshAgentRadius;

	// Color
	private float						m_fChangeTime = 0.5f;
	/// <summary>
	/// m_fChangeTime is the length of one half of the colour pulse, and m_fColorTime is the time
	/// elapsed in the current cycle.
	/// </summary>
	private float						m_fColorTime;

	/**
	 * @brief 몬스터 스킬 Start
	 */
	public abstract void Start();

	/**
	 * @brief 몬스터 스킬 Update
	 */
	public abstract void Update();

	/**
	 * @brief 애니메이션 설정
	 */
	public void SetSkillAnimation()
	{
		// Animation이 있다면..
		if (m_sMonsterSkill.strAnimation != null && m_sMonsterSkill.strAnimation != "")
		{
			// Maps the animation name to an animator state; the same state drives the melee flags,
			// the walk state and the attack speed checks below.
			CVisualControl pVisualControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL) as CVisualControl;
			CAnimatorController.e_State eState = pVisualControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
			// Melee attack motions mark the unit as attacking and clear its hit flag before the
			// new state is set.
			if(CAnimatorController.AttackMeleeMotion(eState) == true)
			{
				m_pUnit.pUnitInfo.bAttacked = true;
				m_pUnit.pUnitInfo.bHitted = false;
			}
			m_pUnit.SetAnimState((int)eState, true);

			// Walk이나 Run이면 제자리 걷지않는 문제 해결을 위해, pMonsterInfo.eWalkState 변경
			if(eState == CAnimatorController.e_State.Walk)
			{
				m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.walk;
				m_pUnit.Walk(true);
			}
			else if(eState == CAnimatorController.e_State.Run)
			{
				m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;
				m_pUnit.Walk(true);
			}
			
			// Indexes the last two characters, so any animation name that gets this far needs at
			// least two characters.
			char cLastChar = m_sMonsterSkill.strAnimation[m_sMonsterSkill.strAnimation.Length - 1];
			char cLastFirstChar = m_sMonsterSkill.strAnimation[m_sMonsterSkill.strAnimation.Length - 2];
			bool bLastCharNum = cLastChar == '0' || cLastChar == '1' || cLastChar == '2' || cLastChar == '3' || cLastChar == '4' || cLastChar == '5' || cLastChar == '6' || cLastChar == '7' || cLastChar == '8' || cLastChar == '9';
			bool bLastFirstCharNum = cLastFirstChar == '0' || cLastFirstChar == '1' || cLastFirstChar == '2' || cLastFirstChar == '3' || cLastFirstChar == '4' || cLastFirstChar == '5' || cLastFirstChar == '6' || cLastFirstChar == '7' || cLastFirstChar == '8' || cLastFirstChar == '9';
			float fSubState = 0;
			// Sub State가 있다면..
			if(bLastCharNum == true)
			{
				string strNumber = "";
				if(bLastFirstCharNum == true)
				{
					strNumber += cLastFirstChar;
				}
				strNumber += cLastChar;
				// Trailing digits give a zero-based sub state: "Attack12" parses "12" to 11,
				// "Skill3" gives 2, and a name with no trailing digit keeps 0.
				fSubState = float.Parse(strNumber) - 1f;
				m_pUnit.SetAnimSubState(fSubState);
			}

			// A nonzero skill motion speed is recorded together with the state and sub state it
			// applies to.
			if(m_sMonsterSkill.fMotionSpeed != 0f)
			{
				m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.bProcess = true;
				m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.eState = eState;
				m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.fSubState = fSubState;
				m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.fSpeed = m_sMonsterSkill.fMotionSpeed;
			}

			// 몬스터 공격 모션 시에 스킬인 공격속도 증가나 감소를 적용시킴.
			if(eState == CAnimatorController.e_State.Attack || eState == CAnimatorController.e_State.Attack2
			   || eState == CAnimatorController.e_State.Attack3 || eState == CAnimatorController.e_State.Attack4
			   || eState == CAnimatorController.e_State.Attack5 || eState == CAnimatorController.e_State.DashEnd
			   || eState == CAnimatorController.e_State.AttackReady || eState == CAnimatorController.e_State.AttackIdle
			   || eState == CAnimatorController.e_State.AttackShoot)
			{
				// Starts from the speed recorded above, or 1 when none was set, and reduces it by
				// the percentage that HaveBuffUnit returns. For example, with speed 1 and a return
				// of 20, 1 - 1 × 20 × 0.01 = 0.8.
				float fMotionSpeed = m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.fSpeed;
				if(fMotionSpeed == 0)
				{
					fMotionSpeed = 1;
				}
				CUIManager pUIManager = Manager(CManager.EManagerID.MI_UI_MANAGER) as CUIManager;
				fMotionSpeed -= (fMotionSpeed * pUIManager.HaveBuffUnit(m_pUnit, 142) * 0.01f);
				// The override is written only when the result differs from 1, so a normal speed
				// leaves any earlier entry as it was.
				if(fMotionSpeed != 1f)
				{
					m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.bProcess = true;
					m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.eState = eState;
					m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.fSubState = fSubState;
					m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.fSpeed = fMotionSpeed;
				}
			}
		}
	}

	/**
	 * @brief 몬스터 스킬 데이터 설정
	 * @param pUnit			Unit
	 * @param iIndex		몬스터 스킬 번호
	 * @param sMonsterSkill	몬스터 스킬 데이터
	 * @param bActive		현재 발동중인 스킬인지 Flag
	 */
	public void SetData(CUnit pUnit, int iIndex, stMonsterSkill sMonsterSkill, bool bActive)
	{
		m_pUnit = pUnit;
		m_iIndex = iIndex;
		m_sMonsterSkill = sMonsterSkill;
		m_bActiveSkill = bActive;

		// Radius 저장 요청일 때, 저장하고 Radius를 0으로
		if(m_sMonsterSkill.bSaveRadius == true)
		{
			// The radius is set to 0 for the life of the skill, and OnDestroy puts the saved value
			// back.
			m_fSaveNavMeshAgentRadius = m_pUnit.GetNavMeshAgentRadius();
			m_pUnit.SetNavMeshAgentRadius(0f);
		}
	}

	/**
	 * @brief 초기화
	 */
	public void Init()
	{
	}

	#region -----Property-----

	public int iIndex
	{
		get
		{
			return m_iIndex;
		}
	}

	public stMonsterSkill sMonsterSkill
	{
		get
		{
			return m_sMonsterSkill;
		}
	}

	public bool bActiveSkill
	{
		get
		{
			return m_bActiveSkill;
		}
	}

	public List<CManager> lstManager
	{
		get
		{
			return m_lstManager;
		}
		set
		{
			m_lstManager = value;
		}
	}

	public bool bDestroyed
	{
		get
		{
			return m_bDestroyed;
		}
	}

	#endregion
	#region -----Function-----

	/**
	 * @brief 몬스터 스킬용 Destroy
	 */
	public void OnDestroy()
	{
		// While the game play object reports that managers are being destroyed, the skill is only
		// flagged and none of the cleanup or triggers below run.
		if(CSingletonMono<CGamePlay>.Instance.GetOnDestroyManager() == true)
		{
			m_bDestroyed = true;
			return;
		}

		// Makes a second OnDestroy call a no-op, so triggers are not scheduled twice.
		if(m_bDestroyed == true)
		{
			return;
		}
		m_bDestroyed = true;

		CTriggerManager pTriggerManager = Manager(CManager.EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;

		// eType이 Delay는 이미 OnDestroy가 호출됐으므로, 직접 코드 작성
		switch(m_sMonsterSkill.eType)
		{
		// Per-type cleanup. The unbeatable and metamorphosis cases cast this to their subclass, so
		// eType must match the concrete class or the cast throws.
		case stMonsterSkill.e_Type.delay:
				{
					m_pUnit.pUnitInfo.bAttacked = false;
				}
				break;
		case stMonsterSkill.e_Type.whiteTarget:
		case stMonsterSkill.e_Type.redTarget:
		case stMonsterSkill.e_Type.clearQuestTarget:
		case stMonsterSkill.e_Type.questTarget:
		case stMonsterSkill.e_Type.colorRed:
				{
					CVisualManager pVisualManager = Manager(CManager.EManagerID.MI_START_INIT) as CVisualManager;
					pVisualManager.RestoreShader(m_pUnit.sVisualIndex);
				}
				break;
		case stMonsterSkill.e_Type.unbeatableMarkOn:
				{
					// A nonzero effect visual index is faded out by a one-second scale trigger
					// instead of being hidden at once.
					CMonsterSkillUnbeatAbleMarkOn pUnbeatAbleMarkOn = (CMonsterSkillUnbeatAbleMarkOn)(this);
					if(pUnbeatAbleMarkOn.sVisualIndexEffect != 0)
					{
						pTriggerManager.CreateTrigger(new CTriggerScaleFade(Time.time, 1f, pUnbeatAbleMarkOn.sVisualIndexEffect));
					}
				}
				break;
		case stMonsterSkill.e_Type.unbeatableKey:
				{
					CMonsterSkillUnbeatAbleKey pUnbeatAbleKey = (CMonsterSkillUnbeatAbleKey)(this);
					if(pUnbeatAbleKey.sVisualIndexEffect != 0)
					{
						CVisualManager pVisualManager = Manager(CManager.EManagerID.MI_START_INIT) as CVisualManager;
						pVisualManager.SetUseVisual(pUnbeatAbleKey.sVisualIndexEffect, false);
					}
				}
				break;
		case stMonsterSkill.e_Type.afterEffectOn:
				{
					// Hides every after-effect visual on the unit and removes that unit's
					// CTriggerAfterEffect triggers.
					for(int i = 0; i < m_pUnit.lstAfterEffect.Count; ++i)
					{
						CVisualManager pVisualManager = Manager(CManager.EManagerID.MI_START_INIT) as CVisualManager;
						pVisualManager.SetUseVisual(m_pUnit.lstAfterEffect[i].pVisual.sVisualIndex, false);
						pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerAfterEffect));
					}
				}
				break;
		case stMonsterSkill.e_Type.backGroundBlackOn:
				{
					CMapManager pMapManager = Manager(CManager.EManagerID.MI_MAP_MANAGER) as CMapManager;
					pMapManager.BackGroundShaderRevert();
				}
				break;
		// Movement skills can leave the unit off the ground, so the NavMeshAgent is turned back
		// on, but only while its visual is in use.
		case stMonsterSkill.e_Type.rush:
		case stMonsterSkill.e_Type.rushAttackEndDisappear:
		case stMonsterSkill.e_Type.jump:
		case stMonsterSkill.e_Type.stunFall:
				// 몬스터가 하늘에 둓 떠있어서, NavMesh 제대로 적용 안 되는것 예방, NavMeshAgent 적용
				if(m_pUnit.pVisual.GetUse() == true)
				{
					m_pUnit.NavMeshAgentEnable(true);
				}
				break;
		case stMonsterSkill.e_Type.metamorphosis:
				{
					CMonsterSkillMetamorphosis pMonsterSkillMetamorphosis = (CMonsterSkillMetamorphosis)(this);

					CVisualManager pVisualManager = Manager(CManager.EManagerID.MI_START_INIT) as CVisualManager;
					if(pMonsterSkillMetamorphosis.m_pTempVisual != null)
					{
						pVisualManager.SetUseVisual(pMonsterSkillMetamorphosis.m_pTempVisual.sVisualIndex, false);
					}
					pVisualManager.RendererEnable(m_pUnit.sVisualIndex, true, false);

					if(m_pUnit.pVisual.GetUse() == true)
					{
						m_pUnit.NavMeshAgentEnable(true);
					}
				}
				break;
		default:
				break;
		}

		// Skill에 의해 변경됐던 몬스터 속도 원래대로
		m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.Clear();

		// 충돌하고 있는 몬스터 Skill Index를 0으로하여, 해제상황 알리기
		m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, 0);
		m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.BODY, 0);

		// 몬스터 Skill이 끝났음의 처리를 호출
		if(m_sMonsterSkill.fLastDelay != 0f)
		{
			// With a last delay, a delay skill holds the unit for fLastDelay, and the child skill
			// is set to start when that delay ends.
			CAIManager pAIManager = Manager(CManager.EManagerID.MI_AI_MANAGER) as CAIManager;
			CMonsterSkillDelay pMonsterSkillDelay = pAIManager.CreateMonsterSkill(m_pUnit, stMonsterSkill.e_Type.delay, true, true, true) as CMonsterSkillDelay;
			if(pMonsterSkillDelay != null)
			{
				pMonsterSkillDelay.SetDelay(m_sMonsterSkill.fLastDelay);
			}

			// Child를 Trigger로 호출
			if(m_sMonsterSkill.iChild != 0)
			{
				pTriggerManager.CreateTrigger(new CTriggerCreateMonsterSkill(Time.time + m_sMonsterSkill.fLastDelay, 0f, m_pUnit.iIndex, m_sMonsterSkill.iChild, true, true));
			}
		}
		else
		{
			// Child를 Trigger로 스킬 처리
			if(m_sMonsterSkill.iChild != 0)
			{
				// Without a last delay, the child skill is triggered for the current time.
				pTriggerManager.CreateTrigger(new CTriggerCreateMonsterSkill(Time.time, 0f, m_pUnit.iIndex, m_sMonsterSkill.iChild, true, true));
			}
		}
		// The after-process trigger always fires at Time.time + fLastDelay; with a delay of 0 it
		// fires immediately.
		pTriggerManager.CreateTrigger(new CTriggerMonsterSkillAfterProcess(Time.time + m_sMonsterSkill.fLastDelay, 0f, m_pUnit.iIndex, m_sMonsterSkill.iIndex));

		// Radius가 0 이상이면, 지속중인 세팅을 원래대로 복원해줌
		if(m_fSaveNavMeshAgentRadius > 0f)
		{
			// Example: a radius of 0.5 saved by SetData is restored here after being 0 while the
			// skill ran.
			m_pUnit.SetNavMeshAgentRadius(m_fSaveNavMeshAgentRadius);
		}
	}

	/**
	 * @brief Start 시에 몬스터 Super Armor 적용
	 */
	public void StartProcessSuperArmor()
	{
		// Each mode creates a superArmor skill; modes 2 to 5 add option immune, stun option
		// immune, unbeatable with its mark, or skill and option immune skills. Values outside 1 to
		// 6 add nothing.
		switch(m_sMonsterSkill.btSuperArmor)
		{
			// Super Armor
		case 1:
				{
					CAIManager pAIManager = Manager(CManager.EManagerID.MI_AI_MANAGER) as CAIManager;
					CMonsterSkill pMonsterSkill = pAIManager.CreateMonsterSkill(m_pUnit, stMonsterSkill.e_Type.superArmor, true, true, true);
					if(pMonsterSkill != null)
					{
						pMonsterSkill.bStartProcessSuperArmor = true;
					}
				}
				break;
			// Super Armor + 옵션 해제 면역
		case 2:
				{
					CAIManager pAIManager = Manager(CManager.EManagerID.MI_AI_MANAGER) as CAIManager;
					CMonsterSkill pMonsterSkill = pAIManager.CreateMonsterSkill(m_pUnit, stMonsterSkill.e_Type.superArmor, true, true, true);
					if(pMonsterSkill != null)
					{
						pMonsterSkill.bStartProcessSuperArmor = true;
					}
					pMonsterSkill = pAIManager.CreateMonsterSkill(m_pUnit, stMonsterSkill.e_Type.optionImmune, true, true, true);
					if(pMonsterSkill != null)
					{
						pMonsterSkill.bStartProcessSuperArmor = true;
					}
				}
				break;
			// Super Armor + 스턴 해제 면역
		case 3:
				{
					CAIManager pAIManager = Manager(CManager.EManagerID.MI_AI_MANAGER) as CAIManager;
					CMonsterSkill pMonsterSkill = pAIManager.CreateMonsterSkill(m_pUnit, stMonsterSkill.e_Type.superArmor, true, true, true);
					if(pMonsterSkill != null)
					{
						pMonsterSkill.bStartProcessSuperArmor = true;
					}
					pMonsterSkill = pAIManager.CreateMonsterSkill(m_pUnit, stMonsterSkill.e_Type.stunOptionImmune, true, true, true);
					if(pMonsterSkill != null)
					{
						pMonsterSkill.bStartProcessSuperArmor = true;
					}
				}
				break;
			// Super Armor + 언비터블
		case 4:
				{
					CAIManager pAIManager = Manager(CManager.EManagerID.MI_AI_MANAGER) as CAIManager;
					CMonsterSkill pMonsterSkill = pAIManager.CreateMonsterSkill(m_pUnit, stMonsterSkill.e_Type.superArmor, true, true, true);
					if(pMonsterSkill != null)
					{
						pMonsterSkill.bStartProcessSuperArmor = true;
					}
					pMonsterSkill = pAIManager.CreateMonsterSkill(m_pUnit, stMonsterSkill.e_Type.unbeatableOn, true, true, true);
					if(pMonsterSkill != null)
					{
						pMonsterSkill.bStartProcessSuperArmor = true;
					}
					pMonsterSkill = pAIManager.CreateMonsterSkill(m_pUnit, stMonsterSkill.e_Type.unbeatableMarkOn, true, true, true);
					if(pMonsterSkill != null)
					{
						pMonsterSkill.bStartProcessSuperArmor = true;
					}
				}
				break;
			// Super Armor + 스킬 면역 + 옵션 해제 면역
		case 5:
				{
					CAIManager pAIManager = Manager(CManager.EManagerID.MI_AI_MANAGER) as CAIManager;
					CMonsterSkill pMonsterSkill = pAIManager.CreateMonsterSkill(m_pUnit, stMonsterSkill.e_Type.superArmor, true, true, true);
					if(pMonsterSkill != null)
					{
						pMonsterSkill.bStartProcessSuperArmor = true;
					}
					pMonsterSkill = pAIManager.CreateMonsterSkill(m_pUnit, stMonsterSkill.e_Type.skillImuneOptionImmune, true, true, true);
					if(pMonsterSkill != null)
					{
						pMonsterSkill.bStartProcessSuperArmor = true;
					}
				}
				break;
			// Super Armor + 다운 제외 피격
		case 6:
				{
					CAIManager pAIManager = Manager(CManager.EManagerID.MI_AI_MANAGER) as CAIManager;
					CMonsterSkill pMonsterSkill = pAIManager.CreateMonsterSkill(m_pUnit, stMonsterSkill.e_Type.superArmor, true, true, true);
					if(pMonsterSkill != null)
					{
						pMonsterSkill.bStartProcessSuperArmor = true;
					}
				}
				break;
		default:
				break;
		}
	}

	/**
	 * @brief Attack Start 시 연결된 Sound 처리
	 */
	public void StartSound()
	{
		// Plays the skill sound after fSoundFirstDelay; a null or empty name plays nothing.
		if(string.IsNullOrEmpty(m_sMonsterSkill.strSound) == false)
		{
			CSoundManager pSoundManager = Manager(CManager.EManagerID.MI_SOUND_MANAGER) as CSoundManager;
			pSoundManager.Play(m_sMonsterSkill.strSound, m_sMonsterSkill.fSoundFirstDelay);
		}
	}

	/**
	 * @brief Attack Start 시 연결된 Link Monster 처리 (일정 범위내의 몬스터가 특정 몬스터 혹은 몬스터 스킬을 사용)
	 */
	public void StartProcessLinkRange()
	{
		// Runs when either a link range or a link monster list is set. With both unset, no other
		// monster reacts.
		if(m_sMonsterSkill.fLinkRange != 0f || m_sMonsterSkill.lstLinkMonster != null)
		{
			CCardControl pCardControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL) as CCardControl;
			CAIManager pAIManager = Manager(CManager.EManagerID.MI_AI_MANAGER) as CAIManager;
			CUnitManager pUnitManager = Manager(CManager.EManagerID.MI_UNIT_MANAGER) as CUnitManager;
			CTriggerManager pTriggerManager = Manager(CManager.EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;

			CUnit pUnit = null;
			// Skips missing, dead and motion-stopped units, missiles, the caster itself and
			// link-immune monsters. A nonzero fLinkRange acts as a diameter, so a range of 10
			// reaches units within 5 in 2D.
			for(int i = 0; i < pUnitManager.lstUnit.Count; ++i)
			{
				pUnit = pUnitManager.lstUnit[i];
				if(pUnit							== null)								continue;
				if(pUnit.pUnitInfo					== null)								continue;
				if(pUnit.pUnitInfo.bDied			== true)								continue;
				if(pUnit.pUnitInfo.bMotionStop		== true)								continue;
				if(pUnit.eUnitType					== CUnit.e_UnitType.missile)			continue;
				if(pUnit.iIndex						== m_pUnit.iIndex)						continue;
				if(pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.linkImmune) != null)	continue;

				// 범위 체크
				if(m_sMonsterSkill.fLinkRange != 0 && CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition) > m_sMonsterSkill.fLinkRange / 2)	continue;

				// A list of only zeros, or an empty list, accepts every monster. For {0, 5}, only
				// monsters whose card index is 5 pass.
				if(m_sMonsterSkill.lstLinkMonster != null)
				{
					bool bAllCheck = true;
					bool bFindMonster = false;
					for(int j = 0; j < m_sMonsterSkill.lstLinkMonster.Count; ++j)
					{
						if(m_sMonsterSkill.lstLinkMonster[j] != 0)
						{
							bAllCheck = false;
						}
						if(m_sMonsterSkill.lstLinkMonster[j] == pUnit.sCardInfo.iIndex)
						{
							bFindMonster = true;
							break;
						}
					}
					if(bAllCheck == false && bFindMonster == false)
					{
						continue;
					}
				}

				// By default the linked unit repeats this skill; for pageSkill it uses iLinkSkill
				// from its own skill set at its current skill page.
				int iSetSkillIndex = m_sMonsterSkill.iIndex;
				if(m_sMonsterSkill.eLinkType == stMonsterSkill.e_LinkType.pageSkill)
				{
					iSetSkillIndex = pCardControl.GetMonsterSkillSet(pUnit.sCardInfo.iSkillSet, pUnit.pMonsterInfo.iDoSkillPage).iLinkSkill;
				}
				// With a link delay, the unit idles now and a trigger creates the skill fLinkDelay
				// seconds later.
				if(m_sMonsterSkill.fLinkDelay != 0f)
				{
					pUnit.Idle(true);
					pTriggerManager.CreateTrigger(new CTriggerCreateMonsterSkill(Time.time + m_sMonsterSkill.fLinkDelay, 0f, pUnit.iIndex, iSetSkillIndex, true, false));
				}
				else
				{
					pAIManager.CreateMonsterSkill(pUnit, iSetSkillIndex, true, false, true, false);
				}
			}
		}
	}

	/**
	 * @brief 몬스터 Color를 몬스터 스킬대로 Update
	 */
	public void UpdateColor()
	{
		// Does nothing for dead units, for skills without a colour, or for visuals using the
		// "Outlined/Toon2" shader.
		if(m_pUnit.pUnitInfo.bDied == true)		return;
		if(string.IsNullOrEmpty(m_sMonsterSkill.strColor) == true)		return;

		CVisualManager pVisualManager = Manager(CManager.EManagerID.MI_START_INIT) as CVisualManager;
		if(pVisualManager.GetShaderName(m_pUnit.sVisualIndex) == "Outlined/Toon2")
		{
			return;
		}

		// Colour names that are not listed keep white for both colours.
		Color cCharacterColor = Color.white;
		Color cOutLineColor = Color.white;
		switch(m_sMonsterSkill.strColor)
		{
		case "black":	cCharacterColor = Color.black;		cOutLineColor = Color.black;	break;
		case "blue":	cCharacterColor = Color.blue;		cOutLineColor = Color.blue;		break;
		case "clear":	cCharacterColor = Color.clear;		cOutLineColor = Color.clear;	break;
		case "cyan":	cCharacterColor = Color.cyan;		cOutLineColor = Color.cyan;		break;
		case "gray":	cCharacterColor = Color.gray;		cOutLineColor = Color.cyan;		break;
		case "green":	cCharacterColor = Color.green;		cOutLineColor = Color.green;	break;
		case "grey":	cCharacterColor = Color.grey;		cOutLineColor = Color.grey;		break;
		case "magenta":	cCharacterColor = Color.magenta;	cOutLineColor = Color.magenta;	break;
		case "red":		cCharacterColor = Color.red;		cOutLineColor = Color.red;		break;
		case "white":	cCharacterColor = Color.black;		cOutLineColor = Color.black;	break;
		case "yellow":	cCharacterColor = Color.yellow;		cOutLineColor = Color.yellow;	break;
		}

		// 몬스터 Color Update
		m_fColorTime += Time.deltaTime;
		// The cycle lasts twice m_fChangeTime, which is 1 second at the default 0.5; once the
		// elapsed time passes that, it starts again from 0.
		if(m_fChangeTime * 2 < m_fColorTime)
		{
			m_fColorTime = 0f;
		}
		
		// Rising half: the ratio t / 0.5 scales the emission channel up to 0.3, and the outline
		// alpha is 1 minus the ratio. At t = 0.25 the channel is 0.15 and the alpha 0.5.
		if(m_fColorTime < m_fChangeTime)
		{
			switch(m_sMonsterSkill.strColor)
			{
			case "black":	cOutLineColor.a = m_fColorTime / m_fChangeTime;		cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "blue":	cCharacterColor.b = m_fColorTime / m_fChangeTime * 0.3f;	cOutLineColor.a = m_fColorTime / m_fChangeTime;	cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "clear":	cOutLineColor.a = m_fColorTime / m_fChangeTime;		cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "cyan":	cOutLineColor.a = m_fColorTime / m_fChangeTime;		cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "gray":	cOutLineColor.a = m_fColorTime / m_fChangeTime;		cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "green":	cCharacterColor.g = m_fColorTime / m_fChangeTime * 0.3f;	cOutLineColor.a = m_fColorTime / m_fChangeTime;	cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "grey":	cOutLineColor.a = m_fColorTime / m_fChangeTime;		cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "magenta":	cOutLineColor.a = m_fColorTime / m_fChangeTime;		cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "red":		cCharacterColor.r = m_fColorTime / m_fChangeTime * 0.3f;	cOutLineColor.a = m_fColorTime / m_fChangeTime;	cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "white":	cCharacterColor.r = cCharacterColor.g = cCharacterColor.b = m_fColorTime / m_fChangeTime * 0.3f;	cOutLineColor.a = m_fColorTime / m_fChangeTime;	cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "yellow":	cCharacterColor.r = cCharacterColor.g = m_fColorTime / m_fChangeTime * 0.3f;	cOutLineColor.a = m_fColorTime / m_fChangeTime;	cOutLineColor.a = 1f - cOutLineColor.a;		break;
			}
		}
		else
		{
			// Falling half: the ratio (0.5 - (t - 0.5)) / 0.5 drops back toward 0. At t = 0.75 the
			// ratio is 0.5, so the channel is 0.15 and the alpha 0.5.
			switch(m_sMonsterSkill.strColor)
			{
			case "black":	cOutLineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;		cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "blue":	cCharacterColor.b = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime * 0.3f;	cOutLineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;	cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "clear":	cOutLineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;		cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "cyan":	cOutLineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;		cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "gray":	cOutLineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;		cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "green":	cCharacterColor.g = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime * 0.3f;	cOutLineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;	cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "grey":	cOutLineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;		cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "magenta":	cOutLineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;		cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "red":		cCharacterColor.r = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime * 0.3f;	cOutLineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;	cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "white":	cCharacterColor.r = cCharacterColor.g = cCharacterColor.b = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime * 0.3f;	cOutLineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;	cOutLineColor.a = 1f - cOutLineColor.a;		break;
			case "yellow":	cCharacterColor.r = cCharacterColor.g = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime * 0.3f;	cOutLineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;	cOutLineColor.a = 1f - cOutLineColor.a;		break;
			}
		}

		if(m_sMonsterSkill.strColor == "white")
		{
			pVisualManager.ChangeShaderColor(m_pUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", cCharacterColor, "_OutlineColor", cOutLineColor, string.Empty, 0f, false);
		}
		else
		{
			pVisualManager.ChangeShaderColor(m_pUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", cCharacterColor, "_OutlineColor", cOutLineColor, string.Empty, 0f, false);
		}
	}

	/**
	 * @brief 몬스터 Color를 몬스터 스킬 종료 시에 원상 복구
	 */
	public void EndColor()
	{
		// Undoes UpdateColor by restoring the unit's shader, but only for skills that set a
		// colour.
		if(string.IsNullOrEmpty(m_sMonsterSkill.strColor) == true)		return;
		
		CVisualManager pVisualManager = Manager(CManager.EManagerID.MI_START_INIT) as CVisualManager;
		pVisualManager.RestoreShader(m_pUnit.sVisualIndex);
	}

	/**
	 * @brief 몬스터 스킬의 Missile 발사
	 */
	protected List<int> LaunchMissile(Vector3 v3Target)
	{
		// Returns null when the skill has no missiles, so callers must handle null.
		if(m_sMonsterSkill.lstMissileIndex == null)
		{
			return null;
		}

		List<int> lstMissileIndex = new List<int>();
		lstMissileIndex.AddRange(m_sMonsterSkill.lstMissileIndex);
		// A nonzero btMissileCount keeps that many random entries by removing the rest: with 5 ids
		// and a count of 2, three are removed. A count at or above the list size keeps all of
		// them.
		if(m_sMonsterSkill.btMissileCount != 0)
		{
			for(int i = 0; i < m_sMonsterSkill.lstMissileIndex.Count - m_sMonsterSkill.btMissileCount; ++i)
			{
				lstMissileIndex.RemoveAt(CSingleton<CRandomTable>.Instance.GetRandom(56 + i, 0, lstMissileIndex.Count));
			}
		}

		CMissileManager pMissileManager = Manager(CManager.EManagerID.MI_MISSILE_MANAGER) as CMissileManager;
		for(int j = 0; j < lstMissileIndex.Count; ++j)
		{
			stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(lstMissileIndex[j]);
			// An iIndex of 0 means no missile info was found; that id is logged and skipped but
			// stays in the returned list.
			if(sMissileInfo.iIndex == 0)
			{
				Debug.Log(lstMissileIndex[j]);
				continue;
			}
			string strStartBipPosition	= sMissileInfo.strStartBipPosition;
			float fFirstDelayTime = sMissileInfo.fFirstDelayTime;
			Vector3 v3StartPosition = sMissileInfo.v3StartPosition;
			string strLaunchSound = sMissileInfo.strLaunchSound;
			for(byte i = 0; i < sMissileInfo.btCount; ++i)
			{
				// Shot i of btCount fires at fFirstDelayTime + i × fDiffDelayTime, divided by an
				// active motion speed. For example, 0.2 + 2 × 0.1 = 0.4, which becomes 0.2 at
				// speed 2.
				float fProcessTime = fFirstDelayTime + i * sMissileInfo.fDiffDelayTime;

				// pMonsterSkill의 MotionSpeed가 0이 아닐 시 딜레이 타임 줄여줌
				if(m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.bProcess == true && m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.fSpeed != 0)
				{
					fProcessTime /= m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.fSpeed;
				}

				Vector3 v3Interval = sMissileInfo.CalcInterval(i);
				pMissileManager.CreateMissile(m_pUnit, null, v3Target, lstMissileIndex[j], strLaunchSound, sMonsterSkill.iIndex, Time.time + fProcessTime,
				                               strStartBipPosition, v3StartPosition, Vector3.zero, CUnit.e_UnitType.user, v3Interval, false, 0);
				// Only the first shot of each missile id carries the launch sound.
				strLaunchSound = string.Empty;
			}
		}
		// Returns the selected ids, including any that were skipped because no info was found.
		return lstMissileIndex;
	}

	#region -----Get Manager-----

	/**
	 * @brief Manager 반환
	 * @param eManagerID	Manager ID
	 */
	public CManager Manager(CManager.EManagerID eManagerID)
	{
		// Returns null when the list is unset or the ID is beyond its end; callers cast the result
		// and use it without checking for null.
		if(m_lstManager == null)
		{
			return null;
		}
		
		if((int)eManagerID < m_lstManager.Count)
		{
			return m_lstManager[(int)eManagerID];
		}
		return null;
	}
	#endregion
	#endregion
}
