/*
 * Stages a monster's death. Start freezes the monster in its hit pose and gives every user unit
 * four seconds of invulnerability. It also starts a final-shot trigger, counts the kill and may
 * show a stage-100 banner. While the trigger lives, Update keeps the pose slowed and spawns small
 * explosions with a sound at random bone sockets. OnDestroy plays a large explosion, schedules a
 * knockback and runs the unit manager's death processing. Start must run first, because it
 * resolves the units and fills the socket list that later calls use.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTriggerMonsterDieEvent : CTrigger
{
	int						m_iAttackIndex;
	CUnit					m_pAttack;
	CUnit					m_pUnit;
	bool					m_bFirstAttack;
	ScottGarland.BigInteger m_biDamage;

	bool					m_bMotion;

	/// <summary>
	/// Filled once in Start from the unit's bip sockets; explosion positions are picked from it.
	/// </summary>
	List<Transform>			m_lstBipSocket = new List<Transform>();
	List<Transform>			m_lstTransform = new List<Transform>();
	/// <summary>
	/// Next time an explosion may spawn. It starts at 0, so the first Update after Start spawns one
	/// at once.
	/// </summary>
	float					m_fUpdateTime;
	CAnimatorController.e_State m_eState;

	int						m_iFXCount;
	
	public CTriggerMonsterDieEvent(float fStartTime, float fDurationTime, int iIndex, int iAttack, bool bFirstAttack, ScottGarland.BigInteger biDamage)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_iAttackIndex		= iAttack;
		m_bFirstAttack		= bFirstAttack;
		m_biDamage			= biDamage;
	}
	public override void Start()
	{
		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		m_pAttack = pUnitMgr.GetUnit(m_iAttackIndex);
		m_pUnit = pUnitMgr.GetUnit(iIndex);
		// These flags are set without a null check, so the dying unit must exist when the trigger
		// starts.
		m_pUnit.pUnitInfo.bMotionStop = true;
		m_pUnit.pUnitInfo.bDieEvent = true;
		
		m_eState = CAnimatorController.e_State.Hit;
		m_pUnit.SetAnimState((int)m_eState, true);		

		m_lstBipSocket.AddRange(m_pUnit.pVisual.dicBipSocket.Values);

		float fTime = 4f;
		for (int i = 0; i < pUnitMgr.lstUnit.Count; ++i)
		{
			if (pUnitMgr.lstUnit[i].eUnitType == CUnit.e_UnitType.user)
			{ 
				// Invulnerability runs until an absolute time, e.g. Start at t = 10 gives 14 for
				// each user unit.
				pUnitMgr.lstUnit[i].pUnitInfo.fUnBeatableFinalShot = Time.time + fTime;
			}
		}
		
		pUnitMgr.SetLastHitUnit(m_pUnit);

		CTriggerManager pTriggerMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		pTriggerMgr.CreateTrigger(new CTriggerFinalShoot(Time.time, 2.9f));

		CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
		CUIManager pUIMgr = (CUIManager) Manager(CManager.EManagerID.MI_UI_MANAGER);
		CMapManager pMapMgr = (CMapManager) Manager(CManager.EManagerID.MI_MAP_MANAGER);
		pMapMgr.AddKillCount(m_pUnit.sCardInfo.iIndex, 1);
		// The banner needs three things: a rotation map, a stage that is a multiple of 100, and
		// that stage equal to the user's highest reached stage. Stage 300 reached as the new
		// maximum qualifies; replaying stage 200 with maximum 300 does not.
		if (pMapMgr.sMapInfo.eType == stMapInfo.e_Type.rotation && (pMapMgr.GetStage() % 100) == 0 && CSingleton<CClient>.Instance.pUser.pUserInfo.iNowMaxStage == pMapMgr.GetStage())
		{
			pUIMgr.Add2DInGameUI("play_base_panel", "Prefabs/FX/stage_100pass_set", UITweener.Style.Once, 3f);
			pUIMgr.pGamePlayUI.EditUILabelText("stage_100pass_txt02", pLanguageControl.GetText(30040010).Replace("[value]", pUIMgr.pGamePlayUI.InsertComma(pMapMgr.GetStage().ToString())));
		}
	}
	public override void Update() 
	{ 
		if (m_pUnit.pUnitInfo.bDied)
		{
		}
		else
		{
			// Until the animator reports the hit state, the request is repeated each frame. Once
			// it does, playback is slowed to 0.05.
			if (!m_bMotion)
			{
				CAnimatorController.e_State eState = m_pUnit.GetAnimState();
				if (eState == m_eState)
				{
					m_bMotion = true;
					m_pUnit.SetAnimSpeed(0.05f);
				}
				else
				{
					m_pUnit.SetAnimState((int)m_eState, true);
				}
			}
			else
			{
				// After the hit pose is reached, any other state is frozen with speed 0, so the
				// unit cannot visibly leave the pose.
				CAnimatorController.e_State eState = m_pUnit.GetAnimState();
				if (eState == m_eState)
					m_pUnit.SetAnimSpeed(0.05f);
				else
					m_pUnit.SetAnimSpeed(0f);
			}
			if (m_fUpdateTime < Time.time)
			{
				// A new delay between 0.1 and 0.2 seconds is drawn each time, giving irregular
				// bursts.
				m_fUpdateTime = Time.time + Random.Range(0.1f, 0.2f);
				// The socket index comes from CRandomTable with m_iFXCount as its first argument
				// and a range of 0 to the socket count. Each chosen socket is also recorded in
				// m_lstTransform.
				Transform pTransform = m_lstBipSocket[CSingleton<CRandomTable>.Instance.GetRandom(m_iFXCount, 0, m_lstBipSocket.Count)];
				m_lstTransform.Add(pTransform);

				CUIManager pUIMgr = (CUIManager) Manager(CManager.EManagerID.MI_UI_MANAGER);

				pUIMgr.AddDamageFX("Prefabs/Missile/Fx_fireball_boom", pTransform.position, m_pUnit.GetRadius());
				CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
				pSoundManager.Play("Fx_boom01");
			}
		}
	}
	public override void OnDestroy() 
	{
		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUIManager pUIMgr = (CUIManager) Manager(CManager.EManagerID.MI_UI_MANAGER);

		// The final explosion's radius is ten times the unit's radius, so it is much larger than
		// the burst effects.
		pUIMgr.AddDamageFX("Prefabs/Missile/Fx_explode", m_pUnit.pMove.vPosition, m_pUnit.GetRadius() * 10f);

		CTriggerManager pTriggerMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		pTriggerMgr.CreateTrigger(new CTriggerDieKnockback(Time.time + 0.1f, 0f, m_pUnit.iIndex, m_pUnit.iIndex));

		pUnitMgr.DieProcess(m_pAttack, m_pUnit, m_biDamage, m_bFirstAttack, m_pUnit.pMove.vPosition);
		// Speed goes back to 1 after death processing, undoing the 0.05 or 0 set in Update.
		m_pUnit.SetAnimSpeed(1f);
	}
}
