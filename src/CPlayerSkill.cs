/*
 * Abstract base for a player's skill. It keeps the skill data given by SetData, fetches managers
 * from a shared list by enum index, and spawns the start effect, sound and arrow visual. It also
 * fires missiles, resets the equip slot after a shot, and can clone the casting unit into illusion
 * units. lstManager must be set before any manager lookup, and SetData must run before StartEffect
 * or any shot. CommonOnDestroy, ShootAfterProcess and ShootFailProcess all release the arrow
 * visual tracked in m_sArrowVisualIndex and reset the unit's skill slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Subclasses supply the lifecycle hooks and shot logic; this base holds the shared visual,
/// missile, cleanup and illusion code they call.
/// </summary>
public abstract class CPlayerSkill
{
	protected stSkillInfo			m_sSkillInfo;
	/// <summary>
	/// Starts with a default value so the field is set even before SetData replaces it.
	/// </summary>
	protected stSkillLevel			m_sSkillLevel					= new stSkillLevel();
	protected List<CManager>		m_lstManager;
	protected CUnit					m_pUnit;
	/// <summary>
	/// Visual index of the arrow attached in StartEffect; 0 means no arrow is held, and every
	/// release path writes 0 back.
	/// </summary>
	protected short					m_sArrowVisualIndex;
	protected CPlayerInfo.cEquipSkill	m_pEquipSkill;
	/// <summary>
	/// Set by CommonOnDestroy so its teardown body runs at most once.
	/// </summary>
	protected bool						m_bDestroyed;
	/// <summary>
	/// Only written through SetOtherUnit; nothing in this base reads it.
	/// </summary>
	protected CUnit						m_pOtherUnit;
	/// <summary>
	/// Defaults to true and is never changed here; subclasses may change it, and
	/// GetNoneBuffMotionEnd reports it.
	/// </summary>
	protected bool						m_bNoneBuffMotionEnd		= true;

	/// <summary>
	/// Set on the first DarkChange call before any early return, so a skipped dark effect is never
	/// retried for this instance.
	/// </summary>
	private bool					m_bDarkChange;
	
	/// <summary>
	/// Skin index paired with a taken flag; CreateIllusion gives out untaken skins in list order
	/// and marks each one used.
	/// </summary>
	public class cItemSkin
	{
		public int					iIndex;
		public bool					bUse;
		
		public cItemSkin(int _iIndex, bool _bUse = false)
		{
			iIndex = _iIndex;
			bUse = _bUse;
		}
	}

	public abstract void Start();
	public abstract void OnDestroy();
	public abstract void Update();
	public abstract bool Shoot(Ray ray);
	public abstract void DamageAfterProcess();
	public abstract void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f);

	/// <summary>
	/// Idempotent teardown: it releases the arrow, runs the post-shot reset, then turns off the
	/// unit's weapon collision and clears the weapon's skill index.
	/// </summary>
	public void CommonOnDestroy()
	{
		if (m_bDestroyed)
			return;

		m_bDestroyed = true;

		// Only an arrow that was actually attached is turned off and forgotten.
		if (m_sArrowVisualIndex != 0)
		{
			CVisualManager pStartManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
			pStartManager.SetUseVisual(m_sArrowVisualIndex, false);
			m_sArrowVisualIndex = 0;
		}

		// For fury skills, ShootAfterProcess returns early, so the gauge, reserve flag and slot
		// are left as they were.
		ShootAfterProcess();

		m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
		m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, 0);
	}
	
	/// <summary>
	/// Empty; setup goes through SetData and StartEffect.
	/// </summary>
	public void Init()
	{

	}

	/// <summary>
	/// List indexed by casting EManagerID to int; Manager reads from it.
	/// </summary>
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
	
	/// <summary>
	/// Returns null when the list is unset or the id is past its end, e.g. an id of value 5 on a
	/// 3-entry list. Callers in this class cast and use the result without a null check, so the
	/// list must cover every id they use.
	/// </summary>
	public CManager Manager(CManager.EManagerID eManagerID)
	{
		if (m_lstManager == null)
			return null;
		
		if ((int)eManagerID < m_lstManager.Count)
			return m_lstManager[(int)eManagerID];
		return null;
	}

	/// <summary>
	/// Binds the skill to its unit, config, level and equip slot.
	/// </summary>
	public void SetData(CUnit _pUnit,
	                    stSkillInfo _sSkillInfo,
	                    stSkillLevel _sSkillLevel,
	                    CPlayerInfo.cEquipSkill _pEquipSkill)
	{
		m_pUnit = _pUnit;
		m_sSkillInfo = _sSkillInfo;
		m_sSkillLevel = _sSkillLevel;
		m_pEquipSkill = _pEquipSkill;
		
		// The cooldown is stored as an absolute end time: at Time.time 12.0 with fCoolTime 5 it
		// becomes 17.0. A zero cooldown leaves the equip slot's existing value untouched.
		if (m_sSkillInfo.fCoolTime != 0)
			m_pEquipSkill.fCoolTime = Time.time + m_sSkillInfo.fCoolTime;
	}
	/// <summary>
	/// Shows the start effect with a timed release, plays the start sound, attaches the arrow
	/// effect to the unit, then tries the one-time dark effect.
	/// </summary>
	public void StartEffect()
	{
		CVisualManager			pStartManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		CVisual					pVisual;

		pVisual = pStartManager.AddNotUseVisual (	m_sSkillInfo.strStartEffect,
		                                         false,
		                                         Vector3.zero,
		                                         new Quaternion(),
		                                         false);
		// A null visual skips the attach and the timed release entirely.
		if (pVisual != null)
		{
			// Attaches at the configured point when one is set; otherwise it uses the name of the
			// unit's own game object.
			if (string.IsNullOrEmpty (m_sSkillInfo.strStartEffectPosition) == false) {
				pStartManager.Attach (m_pUnit.sVisualIndex, pVisual.sVisualIndex, m_sSkillInfo.strStartEffectPosition);
			} else {
				pStartManager.Attach (m_pUnit.sVisualIndex, pVisual.sVisualIndex, m_pUnit.pVisual.pGameObject.name);
			}

			CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			float			fDuration = m_sSkillInfo.fStartEffectDuration;

			// Duration falls back from the configured value, to the particle length, to 2 seconds.
			// The trigger then hides the visual at Time.time + duration, e.g. 10.0 + 2.0 = 12.0.
			if (fDuration == 0.0f)
				fDuration = pStartManager.GetParticleDurationTime(pVisual.sVisualIndex);

			if (fDuration == 0.0f)
				fDuration = 2.0f;

			pTriggerManager.CreateTrigger (new CTriggerSetUseVisual(	Time.time + fDuration,
			                                                        0.0f,
			                                                        pVisual.sVisualIndex,
			                                                        false));
		}

		{
			CSoundManager			pSoundManager = (CSoundManager)Manager (CManager.EManagerID.MI_SOUND_MANAGER);
			string					strEvent;

			strEvent = m_sSkillInfo.strStartSound;
			// When Gender2 is true for this character and skin, the second start sound is used.
			if (stCharacterInfo.Gender2(m_pUnit.sCharacterInfo.eCharacter, m_pUnit.pCharacter.iSkin) == true)
				strEvent = m_sSkillInfo.strStartSound2;

			pSoundManager.Play (strEvent, sSkillInfo.fStartSoundDelay);
		}
		
		pVisual = pStartManager.AddNotUseVisual (	m_sSkillInfo.strArrowEffect,
		                                         false,
		                                         Vector3.zero,
		                                         new Quaternion(),
		                                         false);
		if (pVisual != null)
		{
			// The arrow's collider is disabled so the held arrow does not take part in collisions.
			if (pVisual.pGameObject.GetComponent<Collider>() != null)
				pVisual.pGameObject.GetComponent<Collider>().enabled = false;
			
			pStartManager.Attach (	m_pUnit.sVisualIndex,
			                      pVisual.sVisualIndex,
			                      "ArrowSocket");
			
			// Recording the index lets ArrowEffectPosition and the release paths find this arrow
			// later.
			m_sArrowVisualIndex = pVisual.sVisualIndex;
		}

		DarkChange ();
	}
	/// <summary>
	/// One-time fury intro: it blacks out the background, points the camera at the caster, briefly
	/// pauses nearby missiles and units, and flashes the fury visuals.
	/// </summary>
	void DarkChange()
	{
		if (m_bDarkChange)
			return;

		m_bDarkChange = true;

		// Skipped for units with a nonzero card index, for units owned by an illusion user (as set
		// in CreateIllusion), and on PVP maps.
		if (m_pUnit.sCardInfo.iIndex != 0)
			return;

		if (m_pUnit.pUser.eFriendType == CUser.e_FriendType.illusion)
			return;

		CMapManager			pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		if (pMapManager.sMapInfo.IsPVP ())
			return;

		if (pEquipSkill != null && pEquipSkill.sSkillInfo != null && pEquipSkill.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury) {
			float				fDuration = 1.0f;

			CTriggerManager		pTrigger = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

			// The background goes black now and reverts after fDuration, i.e. 1 second later.
			pTrigger.CreateTrigger (new CTriggerBackGroundShaderBlack(Time.time, 0.0f, "Mobile/BlackScale"));
			pTrigger.CreateTrigger (new CTriggerBackGroundShaderRevert(Time.time + fDuration, 0.0f));

			pTrigger.CreateTrigger (new CTriggerTargetSoldierCamera(Time.time, fDuration, m_pUnit.iIndex, 1.75f, fDuration));

			CMissileManager		missileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
			// Missiles and units are paused around the caster's position for fDuration - 0.5,
			// which is 0.5 seconds with the 1-second duration.
			missileManager.ThePause (true, m_pUnit, m_pUnit.pMove.vPosition, 99.0f, fDuration - 0.5f, true);

			CUnitManager		unitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			unitManager.ThePause (true, m_pUnit, m_pUnit.pMove.vPosition, 99.0f, fDuration - 0.5f, true);

			CUIManager			pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			// Each fury visual is set to alpha 1 and its tweener is enabled. A SetUISpriteAlpha
			// coroutine is then started, with first argument 1.0 for the first visual and 2.0 for
			// the second.
			pUIManager.pGamePlayUI.SetUISpriteAlpha("", 1.0f, m_pUnit.pObjectFuryVisual.pGameObject);
			pUIManager.pGamePlayUI.SetTweenerEnable("", true, m_pUnit.pObjectFuryVisual.pGameObject, null);
			pUIManager.pGamePlayUI.StartCoroutine(pUIManager.pGamePlayUI.SetUISpriteAlpha(1.0f, "", 0.0f, m_pUnit.pObjectFuryVisual.pGameObject));

			pUIManager.pGamePlayUI.SetUISpriteAlpha("", 1.0f, m_pUnit.pObjectFuryRotationVisual.pGameObject);
			pUIManager.pGamePlayUI.SetTweenerEnable("", true, m_pUnit.pObjectFuryRotationVisual.pGameObject, null);
			pUIManager.pGamePlayUI.StartCoroutine(pUIManager.pGamePlayUI.SetUISpriteAlpha(2.0f, "", 0.0f, m_pUnit.pObjectFuryRotationVisual.pGameObject));
		}
	}
	/// <summary>
	/// Puts the held arrow back at zero local position relative to its socket; it does nothing when
	/// no arrow is held.
	/// </summary>
	public void ArrowEffectPosition()
	{
		if (m_sArrowVisualIndex != 0)
		{
			CVisualManager pStartManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
			pStartManager.SetLocalPosition(m_sArrowVisualIndex, Vector3.zero);
		}
	}
	/// <summary>
	/// Fires one missile at a point along the aim ray.
	/// </summary>
	protected void ShootNormalMissile(Ray ray)
	{
		CMissileManager			pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);

		int								iMissileIndex = m_sSkillLevel.iMissileIndex;

		// Huma skins 1060 and 1061 swap in the second and third missile index; every other case
		// keeps the level's default.
		if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma) {
			if (m_pUnit.pCharacter.iSkin == 1060)
				iMissileIndex = m_sSkillLevel.iMissileIndex2;
			else if (m_pUnit.pCharacter.iSkin == 1061)
				iMissileIndex = m_sSkillLevel.iMissileIndex3;
		}

		stMissileInfo					sInfo = pMissileManager.GetMissileInfo (iMissileIndex);

		// A missile info with index 0 means the lookup found nothing, so no missile is fired.
		if (sInfo.iIndex == 0)
			return;

		// The target is ray.origin + direction × fMissileDistance; with origin (0,1,0), direction
		// (0,0,1) and distance 10 it is (0,1,10).
		pMissileManager.CreateMissile(	m_pUnit,
		                              null,
		                              ray.origin +  ray.direction * m_sSkillLevel.fMissileDistance,
		                              sInfo.iIndex,
		                              sInfo.strLaunchSound,
		                              m_sSkillInfo.iIndex,
		                              Time.time,
		                              "ArrowSocket",
		                              Vector3.zero,
		                              ray.origin);
	}
	/// <summary>
	/// Launches sInfo.btCount copies of a missile fanned around the target and returns their ids.
	/// It returns null for index 0 or an unknown missile.
	/// </summary>
	protected List<int> BaseLaunchMissile(Vector3 v3Target,
												int iMissileIndex)
	{
		if (iMissileIndex == 0)
			return null;

		CMissileManager			pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
		stMissileInfo			sInfo;
		sInfo = pMissileManager.GetMissileInfo(iMissileIndex);
		if (sInfo.iIndex == 0)
			return null;

		List<int>				lstMissile = new List<int>();
		int						iLaunchCount;
		string					strStartBip;
		float					fDelayTime;
		Vector3					v3StartPos;
		string					strSound;

		iLaunchCount = sInfo.btCount;
		strStartBip = sInfo.strStartBipPosition;
		fDelayTime = sInfo.fFirstDelayTime;
		v3StartPos = sInfo.v3StartPosition;
		strSound = sInfo.strLaunchSound;

		byte					btLoop;
		float					fLaunchTime;
		int						iMult;
		Vector3					v3Diff;
		int						iMissileIndex2;
		for (btLoop = 0; btLoop < iLaunchCount; ++btLoop)
		{
			// Launches are staggered: with fFirstDelayTime 0.2 and fDiffDelayTime 0.1, loops 0, 1,
			// 2 fire at +0.2, +0.3 and +0.4 seconds.
			fLaunchTime = fDelayTime + btLoop * sInfo.fDiffDelayTime;

			// Alternates sides outward: loops 0, 1, 2, 3, 4 give multipliers 0, 1, -1, 2, -2.
			iMult = btLoop;
			if (btLoop % 2 == 0)
				iMult = iMult / 2 * -1;
			else
				iMult = iMult / 2 + 1;

			v3Diff = sInfo.v3Interval;
			// The offset is v3Interval × multiplier; with interval (1,0,0), the first four
			// missiles land at offsets 0, +1, -1, +2 on x.
			v3Diff = v3Diff * iMult;

			iMissileIndex2 = pMissileManager.CreateMissile(	m_pUnit,
			                                               null,
			                                               v3Target,
			                                               sInfo.iIndex,
			                                               strSound,
			                                               m_sSkillInfo.iIndex,
			                                               Time.time + fLaunchTime,
			                                               strStartBip,
			                                               v3StartPos,
			                                               Vector3.zero,
			                                               CUnit.e_UnitType.user,
			                                               v3Diff);
			lstMissile.Add(iMissileIndex2);

			// Only the first launch carries the launch sound.
			strSound = string.Empty;
		}
		
		return lstMissile;
	}

	/// <summary>
	/// Post-shot reset: it releases the arrow, zeroes the skill gauge, clears the reserve flag and
	/// sets the unit's skill slot to 255. It does nothing when there is no equip slot or the skill
	/// is a fury skill.
	/// </summary>
	public void ShootAfterProcess()
	{
		if (m_pEquipSkill == null)
			return;

		if (m_pEquipSkill.sSkillInfo != null && m_pEquipSkill.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury)
			return;

		CVisualManager pStartManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		pStartManager.SetUseVisual(m_sArrowVisualIndex, false);
		m_sArrowVisualIndex = 0;

		m_pEquipSkill.fSkillGage = 0.0f;
		m_pEquipSkill.bReserve = false;
		m_pUnit.pPlayerInfo.btUseSkillSlot = 255;
	}

	/// <summary>
	/// Failed shot: it releases the arrow and sets the skill slot to 255 but leaves the gauge and
	/// reserve flag as they are. For crow it also resets the animation sub state to 0.
	/// </summary>
	public void ShootFailProcess()
	{
		CVisualManager pStartManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		pStartManager.SetUseVisual(m_sArrowVisualIndex, false);
		m_sArrowVisualIndex = 0;

		m_pUnit.pPlayerInfo.btUseSkillSlot = 255;

		if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow) {
			m_pUnit.SetAnimSubState (0.0f);
		}
	}

	public CPlayerInfo.cEquipSkill pEquipSkill
	{
		get
		{
			return m_pEquipSkill;
		}
	}

	public stSkillInfo sSkillInfo
	{
		get
		{
			return m_sSkillInfo;
		}
	}

	public stSkillLevel sSkillLevel
	{
		get
		{
			return m_sSkillLevel;
		}
	}

	/// <summary>
	/// True once CommonOnDestroy has run.
	/// </summary>
	public bool bDestroyed
	{
		get
		{
			return m_bDestroyed;
		}
	}

	public void SetOtherUnit(CUnit _pUnit)
	{
		m_pOtherUnit = _pUnit;
	}

	public bool GetNoneBuffMotionEnd()
	{
		return m_bNoneBuffMotionEnd;
	}

	/// <summary>
	/// Clones the casting unit into btMotionCount illusion units that share one illusion user and
	/// copy the master's stats. Each new unit is appended to lstUnitIllusion, and the flags in
	/// lstSkin are updated as skins are given out.
	/// </summary>
	protected void CreateIllusion(ref List<CUnit> lstUnitIllusion,
	                              ref List<cItemSkin> lstSkin,
	                              List<CPlayerSkill_Huma4_Illusion.cIllusion> lstTotalIllusion = null)
	{
		CUIManager							uiManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		CUnitManager						unitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUserControl						userControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
		// The illusion user is keyed by the owner's sequence minus a fixed offset, so repeated
		// casts by one owner reuse the same CUser; it is created and registered only the first
		// time.
		long								lUserSeq = m_pUnit.pUser.lUserSeq - 1000000000L;
		CUser								pUser = userControl.GetUser(lUserSeq);
		if (pUser == null)
		{
			pUser = new CUser();
			pUser.lUserSeq = lUserSeq;
			userControl.AddUser(pUser);
		}

		// Marking the user as illusion makes DarkChange skip units owned by it.
		pUser.eFriendType = CUser.e_FriendType.illusion;
		pUser.pUserInfo.strName = m_pUnit.pUser.pUserInfo.strName;
		pUser.pUserInfo.sHunterRank = m_pUnit.pUser.pUserInfo.sHunterRank;
		pUser.pUserInfo.btPVPTeam = m_pUnit.pUser.pUserInfo.btPVPTeam;

		CCharacter								pMasterCharacter = m_pUnit.pCharacter;
		// Stats points are reset on the master before its values are copied, and again after the
		// loop.
		m_pUnit.pCharacter.ResetStatsPoint (false, false, true, m_pUnit.pUser.pUserInfo.GetTeam().eTeamType);

		// For slimemong, the master's own skin is marked taken so illusions get different skins.
		if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
		{
			for (int l = 0; l < lstSkin.Count; ++l)
			{
				if (lstSkin[l].iIndex == pMasterCharacter.iSkin)
				{
					lstSkin[l].bUse = true;
					break;
				}
			}
		}

		byte									btSlot;
		byte									btLoop;
		bool									bUseSlot;
		List<byte>								lstCallSlot = new List<byte>();
		CCharacter								pSlaveCharacter;
		for (btLoop = 0; btLoop < m_sSkillLevel.btMotionCount; ++btLoop)
		{
			// The slot defaults to the loop index.
			btSlot = btLoop;

			// With existing illusions, it picks the lowest slot 0–49 used neither by them nor
			// earlier in this call: with {0,2} taken, the picks are 1, then 3. If none is free,
			// the loop index stays.
			if (lstTotalIllusion != null)
			{
				for (byte p = 0; p < 50; ++p)
				{
					bUseSlot = false;
					for (int lp = 0; lp < lstTotalIllusion.Count; ++lp)
					{
						if (p == lstTotalIllusion[lp].btSlot)
						{
							bUseSlot = true;
							break;
						}
					}

					if (bUseSlot == false && lstCallSlot.Contains(p) == false)
					{
						btSlot = p;
						break;
					}
				}
				lstCallSlot.Add(btSlot);
			}

			// ginger7 and ginger8 shift slots by 50 and 100, so their slots fall outside 0–49.
			if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger7)
				btSlot += 50;
			else if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger8)
				btSlot += 100;

			// An existing character in that slot is reused; otherwise a new one is made.
			pSlaveCharacter = pUser.pUserInfo.GetCharacter(pMasterCharacter.iCharacterIndex, btSlot);
			if (pSlaveCharacter == null)
				pSlaveCharacter = new CCharacter();

			pSlaveCharacter.iCharacterIndex = pMasterCharacter.iCharacterIndex;
			pSlaveCharacter.iExperience = pMasterCharacter.iExperience;
			pSlaveCharacter.bSelected = pMasterCharacter.bSelected;

			// With no skin list the master's skin is copied. Otherwise the first untaken skin is
			// used, and if all are taken the slave keeps its current skin.
			if (lstSkin.Count == 0) {
				pSlaveCharacter.iSkin = pMasterCharacter.iSkin;
			}
			else {
				for (int l = 0; l < lstSkin.Count; ++l)
				{
					if (lstSkin[l].bUse == false)
					{
						pSlaveCharacter.iSkin = lstSkin[l].iIndex;
						lstSkin[l].bUse = true;
						break;
					}
				}
			}

			pSlaveCharacter.btMastery = pMasterCharacter.btMastery;
			pSlaveCharacter.btMasterRank = pMasterCharacter.btMasterRank;
			pSlaveCharacter.btGrade = pMasterCharacter.btGrade;
			pSlaveCharacter.SetLevel(pMasterCharacter.iLevel);
			pSlaveCharacter.btSlot = btSlot;

			pSlaveCharacter.pPlayerInfo.ClearHitCount();
			pSlaveCharacter.pPlayerInfo.bBot = true;
			pSlaveCharacter.pPlayerInfo.biBotDefence = pMasterCharacter.pPlayerInfo.biDeffence;
			if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
			{
				// Integer division runs first: attack 1234 becomes 123 × 8 = 984, and max HP is a
				// tenth of the master's.
				pSlaveCharacter.pPlayerInfo.biBotAttack = pMasterCharacter.pPlayerInfo.biAttack / 10 * 8;
				pSlaveCharacter.pPlayerInfo.biBotMaxHP = pMasterCharacter.pPlayerInfo.biMaxHP / 10;
			}
			else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ginger) {

				if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger1)
				{
					int 								skillLevel = 0;
					ScottGarland.BigInteger				skillAttack = 0;
					float 								uniSkillAttack = 0.0f;
					if (pMasterCharacter != null)
					{
						skillLevel = pMasterCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, sSkillInfo.iIndex);
						skillAttack = pMasterCharacter.pPlayerInfo.biAttack;
						uniSkillAttack = pMasterCharacter.GetOptionStats(CItem.e_OptionType.skillAttackIncrease, true);
					}
					// The rate is the rounded sum × 100: option 0.1 + weapon 1.0 + increase 0.4 =
					// 1.5 gives 150, so attack 10000 yields 10000 × 150 / 10000 = 150. That is
					// then scaled by round(fBaseAttackPer / 203 × 100) / 100, which is 1 when
					// fBaseAttackPer is 203.
					ScottGarland.BigInteger skillIncreaseRate = (int)CDefine.ToHalfAdjust((uniSkillAttack + sSkillInfo.fWeaponPer + sSkillInfo.GetIncrease(m_pUnit.sCharacterInfo.eCharacter, skillLevel)) * 100.0f, 0);
					ScottGarland.BigInteger skillPureAttack = skillAttack * skillIncreaseRate / 10000;
					skillPureAttack  = skillPureAttack * (int)CDefine.ToHalfAdjust(m_pUnit.sCharacterInfo.sStatus.fBaseAttackPer / 203f * 100f, 0) / 100;

					pSlaveCharacter.pPlayerInfo.biBotAttack = skillPureAttack;
					pSlaveCharacter.pPlayerInfo.biBotMaxHP = pMasterCharacter.pPlayerInfo.biMaxHP / 10 * 7;
				}
				else if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger7)
				{
					// ginger7 and ginger8 double the attack; ginger7 keeps full HP, while ginger8
					// takes HP / 10 × 7. Characters not listed leave bot attack and HP as they
					// were.
					pSlaveCharacter.pPlayerInfo.biBotAttack = pMasterCharacter.pPlayerInfo.biAttack * 2;
					pSlaveCharacter.pPlayerInfo.biBotMaxHP = pMasterCharacter.pPlayerInfo.biMaxHP;
				}
				else if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger8)
				{
					pSlaveCharacter.pPlayerInfo.biBotAttack = pMasterCharacter.pPlayerInfo.biAttack * 2;
					pSlaveCharacter.pPlayerInfo.biBotMaxHP = pMasterCharacter.pPlayerInfo.biMaxHP / 10 * 7;
				}
			}
			else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
			{
				pSlaveCharacter.pPlayerInfo.biBotAttack = pMasterCharacter.pPlayerInfo.biAttack;
				pSlaveCharacter.pPlayerInfo.biBotMaxHP = pMasterCharacter.pPlayerInfo.biMaxHP;
			}

			// Option stats are copied rounded by CDefine.ToHalfAdjust to 0 digits.
			pSlaveCharacter.pPlayerInfo.iBotCriticalPercent = (int)CDefine.ToHalfAdjust(pMasterCharacter.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease, true), 0);
			pSlaveCharacter.pPlayerInfo.iBotCriticalAttack = (int)CDefine.ToHalfAdjust(pMasterCharacter.GetOptionStats(CItem.e_OptionType.criticalAttackIncrease, true), 0);
			pSlaveCharacter.pPlayerInfo.iBotAttackSpeed = (int)CDefine.ToHalfAdjust(pMasterCharacter.GetOptionStats(CItem.e_OptionType.attackSpeedIncrease, true), 0);
			if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
			{
				pSlaveCharacter.pPlayerInfo.iBotMoveSpeed = (int)CDefine.ToHalfAdjust(pMasterCharacter.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease, true), 0);
			}
			else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ginger) {

				if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger1)
				{
					pSlaveCharacter.pPlayerInfo.iBotMoveSpeed = (int)CDefine.ToHalfAdjust(pMasterCharacter.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease, true), 0);
				}
				else
				{
					// Other ginger types get 1.5 × move speed, truncated: 7 becomes 10.5, then 10.
					pSlaveCharacter.pPlayerInfo.iBotMoveSpeed = (int)(CDefine.ToHalfAdjust(pMasterCharacter.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease, true), 0) * 1.5f);
				}
			}
			else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
			{
				pSlaveCharacter.pPlayerInfo.iBotMoveSpeed = (int)CDefine.ToHalfAdjust(pMasterCharacter.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease, true), 0);
			}
			pSlaveCharacter.pPlayerInfo.iBotDefencePenetrate = (int)CDefine.ToHalfAdjust(pMasterCharacter.GetOptionStats(CItem.e_OptionType.defencePenetrateIncrease, true), 0);
			pSlaveCharacter.pPlayerInfo.iBotDefenceMastery = (int)CDefine.ToHalfAdjust(pMasterCharacter.GetOptionStats(CItem.e_OptionType.defenceMasteryIncrease, true), 0);

			// The slave is stored in its slot before skills and upgrades are written to that slot.
			pUser.pUserInfo.UpdateCharacter(pSlaveCharacter, btSlot);

			if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
			{
				// Huma illusions get every skill the master has with nonzero power, except the
				// skill being cast.
				for (int l = 0; l < pMasterCharacter.lstSkillInfo.Count; ++l)
				{
					if (pMasterCharacter.lstSkillInfo[l].iSkillPower == 0)
						continue;

					if (pMasterCharacter.lstSkillInfo[l].iIndex == m_sSkillInfo.iIndex)
						continue;

					CCharacter.cSkillInfo		pSkillInfo = pSlaveCharacter.GetSkill (pMasterCharacter.lstSkillInfo[l].iIndex);
					if (pSkillInfo == null || pSkillInfo.iIndex == 0)
						pSkillInfo = new CCharacter.cSkillInfo(pMasterCharacter.lstSkillInfo[l]);

					pUser.pUserInfo.SetSkill(pSlaveCharacter.iCharacterIndex, pSkillInfo, btSlot);
				}
			}

			for (int l = 0; l < pMasterCharacter.lstItemUpgrade.Count; ++l)
			{
				// Upgrade and smelt levels are passed one below the master's values; runes are
				// then copied onto the stored upgrade when the lookup finds it.
				pUser.pUserInfo.SetItemUpgrade(	pSlaveCharacter.iCharacterIndex,
				                               pMasterCharacter.lstItemUpgrade[l].iIndex,
				                               (short)(pMasterCharacter.lstItemUpgrade[l].sLevel - 1),
				                               (short)(pMasterCharacter.lstItemUpgrade[l].sSmeltLevel - 1),
				                               0,
				                               btSlot);
				CCharacter.cItemUpgrade			pItemUpgrade;
				pItemUpgrade = pUser.pUserInfo.GetItemUpgrade(	pSlaveCharacter.iCharacterIndex,
				                                              pMasterCharacter.lstItemUpgrade[l].iIndex);
				if (pItemUpgrade != null)
				{
					foreach(int key in pMasterCharacter.lstItemUpgrade[l].dicEquipRune.Keys)
					{
						pItemUpgrade.SetRuneInfo(key, pMasterCharacter.lstItemUpgrade[l].dicEquipRune[key]);
					}
				}
			}


			float					fScaleMin = 1.0f;
			bool					bPassenger = false;

			// ginger1 and ginger8 create the unit with minimum scale 0.7; ginger7 creates it as a
			// passenger.
			if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger1 || m_sSkillInfo.eType == stSkillInfo.e_Type.ginger8) {
				fScaleMin = 0.7f;
			} else if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger7) {
				bPassenger = true;
			}

			CUnit					pIllusion = unitManager.CreateUser(	pUser.lUserSeq,
			                                              pSlaveCharacter,
			                                              m_pUnit.pMove.vPosition,
			                                              Vector3.zero,
			                                              fScaleMin,
			                                             bPassenger);

			pUser.pUserInfo.AddTeamCharacter(pSlaveCharacter.iCharacterIndex, pIllusion.iIndex, pIllusion.pCharacter.iSkin);

			// Parent links tie the illusion to the casting unit and its user.
			pIllusion.iParentIndex = m_pUnit.iIndex;
			pIllusion.lParentUserSeq = m_pUnit.lUserSeq;

			Vector3					v3Pos;
			// Default placement is x + 0.5 with z stepping 0.5 per loop; loop 2 lands at +(0.5, 0,
			// 1.0).
			v3Pos = m_pUnit.pMove.vPosition + new Vector3(0.5f, 0.0f, btLoop * 0.5f);

			if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
			{
				// Slimemong uses four corner offsets for loops 0–3, keeps the default beyond that,
				// and sets the spawn time 10 seconds ahead.
				if (btLoop == 0)
					v3Pos = m_pUnit.pMove.vPosition + new Vector3(-0.5f, 0.0f, -0.5f);
				else if (btLoop == 1)
					v3Pos = m_pUnit.pMove.vPosition + new Vector3(-0.5f, 0.0f, 0.5f);
				else if (btLoop == 2)
					v3Pos = m_pUnit.pMove.vPosition + new Vector3(0.5f, 0.0f, -0.5f);
				else if (btLoop == 3)
					v3Pos = m_pUnit.pMove.vPosition + new Vector3(0.5f, 0.0f, 0.5f);

				pIllusion.fSpawnTime = Time.time + 10.0f;
			}
			else if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger8)
			{
				// ginger8 places loops 0–2 five units to one side, on the negative x side for PVP
				// team 0 and the positive side otherwise.
				if (m_pUnit.pUser.pUserInfo.btPVPTeam == 0)
				{
					if (btLoop == 0)
						v3Pos = m_pUnit.pMove.vPosition + new Vector3(-5.0f, 0.0f, -0.5f);
					else if (btLoop == 1)
						v3Pos = m_pUnit.pMove.vPosition + new Vector3(-5.0f, 0.0f, 0.0f);
					else if (btLoop == 2)
						v3Pos = m_pUnit.pMove.vPosition + new Vector3(-5.0f, 0.0f, 0.5f);	
				}
				else
				{
					if (btLoop == 0)
						v3Pos = m_pUnit.pMove.vPosition + new Vector3(5.0f, 0.0f, -0.5f);
					else if (btLoop == 1)
						v3Pos = m_pUnit.pMove.vPosition + new Vector3(5.0f, 0.0f, 0.0f);
					else if (btLoop == 2)
						v3Pos = m_pUnit.pMove.vPosition + new Vector3(5.0f, 0.0f, 0.5f);	
				}
			}


			CTriggerManager						pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			// The move trigger sets both positions to v3Pos over a 0.1 duration.
			pTriggerManager.CreateTrigger(new CTriggerMove(Time.time,
			                                               0.1f,
			                                               pIllusion.iIndex,
			                                               v3Pos,
			                                               v3Pos,
			                                               true));

			CVisualManager					pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
			pVisualManager.ResetRotation(pIllusion.sVisualIndex);

			// Slimemong and ginger7 illusions face the master's direction; all others are turned
			// 180 degrees around Y.
			if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong || m_sSkillInfo.eType == stSkillInfo.e_Type.ginger7) {
				pVisualManager.SetRotation(pIllusion.sVisualIndex, pVisualManager.GetRotation(m_pUnit.sVisualIndex).eulerAngles);
			} else {
				pVisualManager.SetRotation(pIllusion.sVisualIndex, pVisualManager.GetRotation(m_pUnit.sVisualIndex).eulerAngles + new Vector3(0, 180, 0));
			}
			if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma || m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ginger) {
				pVisualManager.SetShaderCardColor(pIllusion.sVisualIndex, stCardInfo.e_Color.gray);
			}
			if (m_sSkillInfo.eType == stSkillInfo.e_Type.ginger8) {
				pIllusion.pPlayerInfo.btBomb = 1;
			}

			pIllusion.eParentSkillType = m_sSkillInfo.eType;

			// The 3v3 mark is created only when the unit has none yet.
			if (pIllusion.pObject3v3MarkVisual == null) {
				pIllusion.pObject3v3MarkVisual = uiManager.CreateAttachShadow(pIllusion, null, "Prefabs/FX/FX_3v3shadow", pIllusion.sCharacterInfo.fShadowScale);
			}
			UISprite								pSprite = (UISprite)pIllusion.pObject3v3MarkVisual.pGameObject.GetComponentInChildren(typeof(UISprite));

			// Mark color: yellow for a friend summon (which also flags the child), one color when
			// the master belongs to the local client user, another color for everyone else.
			if (m_pUnit.bFriendSummon)
			{
				pSprite.color = Color.yellow;
				pIllusion.bFriendSummonChild = true;
			}
			else if (m_pUnit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
			{
				pSprite.color = new Color(0.0f, 0.7450981f, 1.0f, 1.0f);
			}
			else
			{
				pSprite.color = new Color(1.0f, 0.3843137f, 0.7411765f, 1.0f);
			}

			// The aura sprite follows the master's grade.
			pSprite.spriteName = CDefine.GetGradeAura (m_pUnit.pCharacter.btGrade);

			lstUnitIllusion.Add(pIllusion);
		}

		m_pUnit.pCharacter.ResetStatsPoint (false, false, true, m_pUnit.pUser.pUserInfo.GetTeam().eTeamType);
	}
}
