/*
 * Revives a unit or restores it for the next stage. Start clears the death flags and sets HP to a
 * percentage of max. It resets the animation, turns on body collision and the NavMesh agent, and
 * snaps the unit to the nearest NavMesh point. It refreshes the HP bar and the stat display of
 * certain team members. A normal revive plays a resurrection FX and sound. A next-stage restore
 * instead hides the renderer for half a second and toggles weapon sub-renderers per character.
 * Update keeps repeating the animation reset until the unit is Idle.
 */
using UnityEngine;
using UnityEngine.AI;

public class CTriggerResurrectionPlayer : CTrigger
{
	float				m_fHPPercent;
	bool				m_bNextStage;
	stSkillInfo.e_Type	m_eParentSkill;
	/// <summary>
	/// fHPPercent is on a 0–100 scale; the default 100 restores full HP.
	/// </summary>
	public CTriggerResurrectionPlayer(float fStartTime, float fDurationTime, int iIndex, float fHPPercent = 100f, bool bNextStage = false, stSkillInfo.e_Type eParentSkill = stSkillInfo.e_Type.none)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_fHPPercent = fHPPercent;
		m_bNextStage = bNextStage;
		m_eParentSkill = eParentSkill;
	}
	public override void Start()
	{
		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitMgr.GetUnit(iIndex);

		if (pUnit == null)
		{
			return;
		}

		pUnit.pPlayerInfo.bDied = false;
		pUnit.pPlayerInfo.bUseDieSkill = false;
		float fRate = m_fHPPercent * 0.01f;
		// HP uses a rounded integer percent: 50 gives fRate 0.5, then 50, so max HP 2000 becomes
		// 2000 * 50 / 100 = 1000.
		pUnit.pPlayerInfo.biHP = pUnit.pPlayerInfo.biMaxHP * (int)CDefine.ToHalfAdjust(fRate * 100f) / 100;

		// Only revives coming from the dami2 skill grant one second of invulnerability.
		if (m_eParentSkill == stSkillInfo.e_Type.dami2)
			pUnit.pPlayerInfo.fUnBeatableTime = Time.time + 1;

		// Non-user units are always reset. User units are reset only when
		// GetHaveNoneBuffPlayerSkill returns null.
		if (pUnit.eUnitType != CUnit.e_UnitType.user 
			|| (pUnit.eUnitType == CUnit.e_UnitType.user && pUnit.pPlayerInfo.GetHaveNoneBuffPlayerSkill() == null))
		{
			pUnit.SetAnimState(0);
		}

		pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.BODY, true, 0);

		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		if (m_bNextStage == false)
		{
			// 부활
			CVisual pResurrectionFXVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/Resurrection", false, pUnit.pMove.vPosition, Quaternion.identity, false);
			// The resurrection FX lives for two seconds before its release trigger fires.
			if (pResurrectionFXVisual != null)
			{
				pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pResurrectionFXVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
				CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2f, 0f, pResurrectionFXVisual.sVisualIndex, false));
			}
		}
		else
		{
			pVisualManager.RendererEnable(pUnit.sVisualIndex, false);
			CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			// The whole renderer comes back 0.5 s later. The weapon triggers below run at the same
			// time and override specific parts by name.
			pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + 0.5f, 0f, pUnit.sVisualIndex, true));

			if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma
				|| pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.engi)
			{
				pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + 0.5f, 0f, pUnit.sVisualIndex, false, "sword"));
				pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + 0.5f, 0f, pUnit.sVisualIndex, false, "weaponz"));
			}
			else if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.cali)
			{
				pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + 0.5f, 0f, pUnit.sVisualIndex, false, "sword02"));
				pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + 0.5f, 0f, pUnit.sVisualIndex, true, "sword"));
			}
			else if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin)
			{
				pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + 0.5f, 0f, pUnit.sVisualIndex, false, "weapon01"));
				pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + 0.5f, 0f, pUnit.sVisualIndex, true, "weapon02"));
			}
		}

		pUnit.NavMeshAgentEnable(true);
		// Searches all NavMesh areas (-1) within 100 units of the visual's local position. The hit
		// is stored in the shared CDefine.pNavMeshHit and applied only when a point is found,
		// otherwise the position is kept.
		if (NavMesh.SamplePosition(pVisualManager.GetLocalPosition(pUnit.sVisualIndex), out CDefine.pNavMeshHit, 100f, -1))
		{
			pVisualManager.SetLocalPosition(pUnit.sVisualIndex, CDefine.pNavMeshHit.position);
		}

		// 부활
		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		if (m_bNextStage == false)
		{
			CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
			pSoundManager.Play("Fx_Resurrection");
		}
		pUIManager.UpdateHPBarLabel(pUnit);

		CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
		CUser pUser = pUserControl.GetUser(pUnit.lUserSeq);
		if (pUser != null)
		{
			if (pUser.pUserInfo != null)
			{
				cTeamInfo pTeam = pUser.pUserInfo.GetTeam(0);
				if (pTeam != null)
				{
					// Every occupied slot of team 0 is checked, and only crow and freyja
					// characters get their stat display reset after the revive.
					foreach (byte iPos in pTeam.dicTeamCharacter.Keys)
					{
						CUnit pTargetUnit = pUnitMgr.GetUnit(pTeam.GetUnitIndex(iPos));
						if (pTargetUnit != null)
						{
							if (pTargetUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow
								|| pTargetUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja)
							{
								pTargetUnit.pCharacter.ResetStatsDisplay();
							}
						}
					}
				}
			}
		}
	}
	public override void OnDestroy() { }
	public override void Update() 
	{
		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitMgr.GetUnit(iIndex);

		if (pUnit == null)
		{
			return;
		}

		// Reaching Idle ends the repeated reset.
		if (pUnit.GetAnimState() == CAnimatorController.e_State.Idle)
		{
			return;
		}

		// Same condition as in Start: the reset is repeated each frame until the animator reports
		// Idle.
		if (pUnit.eUnitType != CUnit.e_UnitType.user
			|| (pUnit.eUnitType == CUnit.e_UnitType.user && pUnit.pPlayerInfo.GetHaveNoneBuffPlayerSkill() == null))
		{
			pUnit.SetAnimState(0);
		}
	}
}
