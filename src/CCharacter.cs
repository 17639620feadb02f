/*
 * Holds one owned character's level, skills and equipment upgrade levels, and rebuilds its fight
 * stats from them. The level, each skill's power and each equipment's upgrade and smelt pair are
 * stored beside a second check copy scaled by a per-object factor drawn from CDefine.randSeed, and
 * the Same methods report whether the two copies still agree. Table data such as character info,
 * skin, skill costs, mastery caps and equip info is fetched through CClient's controls on each
 * use. Stat changes end in ResetStatsPoint, which returns at once unless SetUserInfo has supplied
 * user info.
 */
using System.Collections.Generic;
using ScottGarland;

// 보유 헌터: 레벨, 스킬, 장비 강화, 캐릭터 옵션 스탯
public class CCharacter
{
	// 캐릭터 슬롯 (GetCharacter의 btSlot)
	public static class E_CHARACTER_TYPE
	{
		public const byte SOLO_CHARACTER = 0;
	}

	public static class e_ActiveTeam
	{
		public const byte TEAM_ONE = 0;
	}

	public class cSkillInfo
	{
		public enum e_Active
		{
			active,
			passive,
			use,
		}

		public int iIndex;
		public byte btSlot;
		public e_Active eActive;

		/// <summary>
		/// Power is stored offset by CDefine.ANTI_CHEAT_I, and the check copy holds power times
		/// m_iCheckValue plus the same offset, so a new skill reads as power 0 with both copies
		/// agreeing.
		/// </summary>
		int m_iSkillPower = CDefine.ANTI_CHEAT_I;
		int m_iCheckSkillPower = CDefine.ANTI_CHEAT_I;
		int m_iCheckValue = CDefine.randSeed.Next(2, 10);

		public int iSkillPower
		{
			get { return m_iSkillPower - CDefine.ANTI_CHEAT_I; }
		}

		public cSkillInfo()
		{
		}

		/// <summary>
		/// Goes through SetSkillPower, so the copy's check field is rebuilt with the copy's own
		/// factor instead of being taken from the source.
		/// </summary>
		public cSkillInfo(cSkillInfo pSkill)
		{
			iIndex = pSkill.iIndex;
			btSlot = pSkill.btSlot;
			eActive = pSkill.eActive;
			SetSkillPower(pSkill.iSkillPower);
		}

		public void SetSkillPower(int iPower)
		{
			m_iSkillPower = CDefine.ANTI_CHEAT_I + iPower;
			m_iCheckSkillPower = CDefine.ANTI_CHEAT_I + iPower * m_iCheckValue;
		}

		/// <summary>
		/// True when the check copy still equals power times factor; for example, power 5 with
		/// factor 3 needs m_iCheckSkillPower minus the offset to be 15.
		/// </summary>
		public bool SameSkillPower()
		{
			return m_iCheckSkillPower - CDefine.ANTI_CHEAT_I == iSkillPower * m_iCheckValue;
		}

		// 스킬 등급: 슬롯 1~4 = 1, 5~8 = 2, ...
		public int GetGrade(stCharacterInfo.e_Character eCharacter)
		{
			// Integer division: slot 5 gives 4/4+1 = 2, slot 8 gives 2 and slot 9 gives 3, while
			// slot 0 gives -1/4 = 0 in C#, so it is grade 1.
			return (btSlot - 1) / 4 + 1;
		}
	}

	public class cItemUpgrade
	{
		public int iIndex;
		public int iExperience;
		public stEquipInfo sEquipInfo;
		public Dictionary<int, int> dicEquipRune = new Dictionary<int, int>();

		short m_sLevel;
		short m_sSmeltLevel;
		/// <summary>
		/// m_iCheck packs both levels as level times 1000 plus smelt, times this object's factor;
		/// level 3, smelt 2 and factor 4 give 3002 × 4 = 12008.
		/// </summary>
		int m_iCheck;
		int m_iCheckValue = CDefine.randSeed.Next(2, 10);

		public short sLevel { get { return m_sLevel; } }
		public short sSmeltLevel { get { return m_sSmeltLevel; } }
		// 저장 이름 (btUpgrade, sSmelt)
		public short sUpgrade { get { return m_sLevel; } }
		public short sSmelt { get { return m_sSmeltLevel; } }

		/// <summary>
		/// Every change goes through Set, so the check value is rebuilt for each new pair.
		/// </summary>
		public void Set(short sUpgradeLevel, short sSmeltLv)
		{
			m_sLevel = sUpgradeLevel;
			m_sSmeltLevel = sSmeltLv;
			m_iCheck = (m_sLevel * 1000 + m_sSmeltLevel) * m_iCheckValue;
		}

		public void AddUpgrade(int iValue)
		{
			Set((short)(m_sLevel + iValue), m_sSmeltLevel);
		}

		public void AddSmelt(int iValue)
		{
			Set(m_sLevel, (short)(m_sSmeltLevel + iValue));
		}

		public bool SameUpgrade()
		{
			return m_iCheck == (m_sLevel * 1000 + m_sSmeltLevel) * m_iCheckValue;
		}

		public void SetRuneInfo(int iSlot, int iRuneIndex)
		{
			dicEquipRune[iSlot] = iRuneIndex;
		}

		public void RemoveRuneInfo(int iRuneIndex)
		{
			// The keys are copied to a list first because removing entries while enumerating the
			// dictionary would throw; every slot holding that rune is cleared, not just the first
			// one.
			foreach (int iSlot in new List<int>(dicEquipRune.Keys))
			{
				if (dicEquipRune[iSlot] == iRuneIndex) dicEquipRune.Remove(iSlot);
			}
		}

		// 슬롯에 끼운 룬 아이템 (없으면 빈 아이템)
		public CItem GetRuneSlotItem(int iSlot)
		{
			CItem pItem = null;
			// An index of 0 or below counts as an empty slot, and the item is looked up in the
			// current client user's inventory, not in m_pUserInfo.
			if (dicEquipRune.ContainsKey(iSlot) && dicEquipRune[iSlot] > 0)
				pItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(dicEquipRune[iSlot]);
			// Never returns null: a missing slot, or an index the user no longer holds, gives a
			// fresh empty CItem.
			return pItem != null ? pItem : new CItem();
		}
	}

	public int iCharacterIndex;
	public int iExperience;
	public int iSkin;
	public int iReservSkin;
	public bool bSelected;
	public byte btGrade;
	public byte btGradePart;
	public byte btMastery;
	public byte btMasterRank;
	public byte btSlot;
	public byte btSortCalcPower;
	public int iPotential;
	public int iPotentialExp;
	public double dPlayTime;
	public int iPrevLevel;
	public BigInteger biCalcPower = 0;

	public List<cSkillInfo> lstSkillInfo = new List<cSkillInfo>();
	public List<cItemUpgrade> lstItemUpgrade = new List<cItemUpgrade>();
	public CPlayerInfo pPlayerInfo = new CPlayerInfo();

	CUserInfo m_pUserInfo;
	/// <summary>
	/// Uses the same offset-and-check scheme as cSkillInfo's power; it is read through iLevel and
	/// written through SetLevel.
	/// </summary>
	int m_iLevel = CDefine.ANTI_CHEAT_I;
	int m_iCheckLevel = CDefine.ANTI_CHEAT_I;
	int m_iCheckValue = CDefine.randSeed.Next(2, 10);
	/// <summary>
	/// The character's own option values, with skill-granted values kept in a separate dictionary
	/// so they can be cleared alone; GetOptionStats adds the skill values only on request.
	/// </summary>
	Dictionary<CItem.e_OptionType, float> m_dicOption = new Dictionary<CItem.e_OptionType, float>();
	Dictionary<CItem.e_OptionType, float> m_dicSkillOption = new Dictionary<CItem.e_OptionType, float>();

	public CCharacter()
	{
		// Sets level 1 through SetLevel so the check copy starts consistent with it.
		SetLevel(1);
	}

	public stCharacterInfo sCharacterInfo
	{
		// Fetched from the character control on every read, so each use inside a loop repeats the
		// lookup.
		get { return CharacterControl().GetCharacterInfo(iCharacterIndex); }
	}

	public stSkin sSkin
	{
		get { return CharacterControl().GetSkinInfo(iCharacterIndex, iSkin); }
	}

	public int iLevel
	{
		get { return m_iLevel - CDefine.ANTI_CHEAT_I; }
		set { SetLevel(value); }
	}

	static CCharacterControl CharacterControl()
	{
		return (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
	}

	public void SetUserInfo(CUserInfo pUserInfo)
	{
		m_pUserInfo = pUserInfo;
	}

	#region 레벨
	public void SetLevel(int iValue)
	{
		m_iLevel = CDefine.ANTI_CHEAT_I + iValue;
		m_iCheckLevel = CDefine.ANTI_CHEAT_I + iValue * m_iCheckValue;
	}

	public void AddLevel(int iValue)
	{
		iPrevLevel = iLevel;
		SetLevel(iLevel + iValue);
	}

	public short GetLevel(int iExp)
	{
		return (short)iLevel;
	}

	public bool SameLevel()
	{
		return m_iCheckLevel - CDefine.ANTI_CHEAT_I == iLevel * m_iCheckValue;
	}
	#endregion

	#region 스킬
	public void SetSkill(cSkillInfo pSkill)
	{
		for (int i = 0; i < lstSkillInfo.Count; i++)
		{
			// A skill is identified by index and kind together, so one index can exist once as
			// active and once as passive; a match is replaced by the given object, and otherwise
			// the skill is appended.
			if (lstSkillInfo[i].iIndex == pSkill.iIndex && lstSkillInfo[i].eActive == pSkill.eActive)
			{
				lstSkillInfo[i] = pSkill;
				return;
			}
		}
		lstSkillInfo.Add(pSkill);
	}

	public cSkillInfo GetSkill(cSkillInfo.e_Active eActive, int iIndex)
	{
		return lstSkillInfo.Find(s => s.eActive == eActive && s.iIndex == iIndex);
	}

	public cSkillInfo GetSkill(int iIndex)
	{
		// Matches by index only and returns the first match in list order, whatever its kind.
		return lstSkillInfo.Find(s => s.iIndex == iIndex);
	}

	public int GetSkillPower(cSkillInfo.e_Active eActive, int iIndex)
	{
		cSkillInfo pSkill = GetSkill(eActive, iIndex);
		return pSkill != null ? pSkill.iSkillPower : 0;
	}

	public void SetSkillPower(cSkillInfo.e_Active eActive, int iIndex, int iPower)
	{
		cSkillInfo pSkill = GetSkill(eActive, iIndex);
		// Does nothing when no skill of that kind and index exists.
		if (pSkill != null) pSkill.SetSkillPower(iPower);
	}

	public int GetSkillPowerAtSlot(int iSlot)
	{
		cSkillInfo pSkill = lstSkillInfo.Find(s => s.btSlot == iSlot);
		return pSkill != null ? pSkill.iSkillPower : 0;
	}

	public void SetSkillPowerAtSlot(int iSlot, int iPower)
	{
		cSkillInfo pSkill = lstSkillInfo.Find(s => s.btSlot == iSlot);
		// A slot without a skill gets a new entry with index 0 and the first e_Active value, which
		// is active.
		if (pSkill == null)
		{
			pSkill = new cSkillInfo();
			pSkill.btSlot = (byte)iSlot;
			lstSkillInfo.Add(pSkill);
		}
		pSkill.SetSkillPower(iPower);
	}

	// 스킬 레벨 정보 (스킬 테이블)
	public stSkillLevel GetSkillLevel(int iSkill)
	{
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		return pSkillControl.GetSkillLevel(iSkill);
	}

	public int GetAllSkillPower()
	{
		return GetGradeAllSkillPower(0);
	}

	// btGrade 0 = 전체
	public int GetGradeAllSkillPower(int iGrade)
	{
		int iPower = 0;
		for (int i = 0; i < lstSkillInfo.Count; i++)
		{
			// Grade 0 sums every skill; any other grade takes only the skills whose slot grade
			// matches, so grade 2 takes slots 5 to 8.
			if (iGrade == 0 || lstSkillInfo[i].GetGrade(sCharacterInfo.eCharacter) == iGrade) iPower += lstSkillInfo[i].iSkillPower;
		}
		return iPower;
	}

	public int GetGradeMaxSkillPower(int iGrade)
	{
		int iMax = 0;
		for (int i = 0; i < lstSkillInfo.Count; i++)
		{
			int iSkillGrade = lstSkillInfo[i].GetGrade(sCharacterInfo.eCharacter);
			// Adds the mastery cap for each counted skill's grade, giving the power these skills
			// could reach together under the current btMastery and btMasterRank.
			if (iGrade == 0 || iSkillGrade == iGrade) iMax += GetSkillMax(iSkillGrade);
		}
		return iMax;
	}

	int GetSkillMax(int iSkillGrade)
	{
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		// The mastery table is indexed from 0, so grade 1 reads entry 0.
		return pSkillControl.GetMasteryInfo(btMastery, btMasterRank).GetSkillMax((byte)(iSkillGrade - 1));
	}

	// 열린 슬롯(btGrade * 4)의 스킬이 모두 최대인가
	public bool IsNowSkillMax()
	{
		for (int i = 0; i < lstSkillInfo.Count; i++)
		{
			// Slots above btGrade × 4 are not open yet and are skipped, so with btGrade 2 only
			// slots up to 8 are checked; an empty list gives true.
			if (lstSkillInfo[i].btSlot > btGrade * 4) continue;
			if (lstSkillInfo[i].iSkillPower < GetSkillMax(lstSkillInfo[i].GetGrade(sCharacterInfo.eCharacter))) return false;
		}
		return true;
	}

	public bool SameSkillPower()
	{
		return lstSkillInfo.TrueForAll(s => s.SameSkillPower());
	}

	static int StartSkillPower(cSkillInfo pSkill)
	{
		// Slots up to 2 start at power 1 and the rest at 0; spent cost is counted only above this
		// start.
		return pSkill.btSlot <= 2 ? 1 : 0;
	}

	// 스킬 강화에 쓴 눈물(마고) 합계
	public BigInteger GetAllMago()
	{
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		BigInteger biMago = 0;
		for (int i = 0; i < lstSkillInfo.Count; i++)
		{
			cSkillInfo pSkill = lstSkillInfo[i];
			// Passive skills take their cost key from the passive table, and all other kinds take
			// it from the skill table.
			string strLinkCost = pSkill.eActive == cSkillInfo.e_Active.passive ? pSkillControl.GetSkillPassive(pSkill.iIndex).strLinkCost : pSkillControl.GetSkillInfo(pSkill.iIndex).strLinkCost;
			// Sums the cost of each step from the start power up to the current power: a slot-3
			// skill at power 3 adds the costs for p = 0, 1 and 2, while a slot-1 skill at power 3
			// adds only p = 1 and 2.
			for (int p = StartSkillPower(pSkill); p < pSkill.iSkillPower; p++)
				biMago += (BigInteger)pSkillControl.GetSkillCost(strLinkCost, p);
		}
		return biMago;
	}

	public void ResetMago()
	{
		for (int i = 0; i < lstSkillInfo.Count; i++)
			lstSkillInfo[i].SetSkillPower(StartSkillPower(lstSkillInfo[i]));
		ResetStatsPoint(false, true, true);
	}
	#endregion

	#region 장비 강화
	public void SetItemUpgrade(int iIndex, short sLevel, short sSmelt, int iExp)
	{
		cItemUpgrade pUpgrade = GetItemUpgrade(iIndex);
		if (pUpgrade == null)
		{
			CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			pUpgrade = new cItemUpgrade();
			pUpgrade.iIndex = iIndex;
			// Equipment table data is fetched only when the entry is created; later calls keep it
			// and overwrite only the levels and experience.
			pUpgrade.sEquipInfo = pItemControl.GetEquipInfo(iIndex);
			lstItemUpgrade.Add(pUpgrade);
		}
		pUpgrade.Set(sLevel, sSmelt);
		pUpgrade.iExperience = iExp;
	}

	public void SetItemUpgrade(int iIndex, bool bResetStat)
	{
		cItemUpgrade pUpgrade = GetItemUpgrade(iIndex);
		// Does nothing for an item without an upgrade entry; only existing entries are raised, by
		// one level.
		if (pUpgrade == null) return;
		pUpgrade.AddUpgrade(1);
		if (bResetStat) ResetStatsPoint(false, true, true);
	}

	public void SetItemSmelt(int iIndex, bool bResetStat)
	{
		cItemUpgrade pUpgrade = GetItemUpgrade(iIndex);
		if (pUpgrade == null) return;
		pUpgrade.AddSmelt(1);
		if (bResetStat) ResetStatsPoint(false, true, true);
	}

	public cItemUpgrade GetItemUpgrade(int iIndex)
	{
		return lstItemUpgrade.Find(u => u.iIndex == iIndex);
	}

	public cItemUpgrade GetItemUpgrade(CItem.e_ItemPart ePart)
	{
		// Entries without equip info or with table index 0 are skipped, and the first matching
		// entry for the part is used.
		return lstItemUpgrade.Find(u => u.sEquipInfo != null && u.sEquipInfo.iIndex != 0 && u.sEquipInfo.eItemPart == ePart);
	}

	public short GetEquipLevel(int iIndex)
	{
		cItemUpgrade pUpgrade = GetItemUpgrade(iIndex);
		// An item without an upgrade entry counts as level 1.
		return pUpgrade != null ? pUpgrade.sLevel : (short)1;
	}

	public short GetEquipLevel(CItem.e_ItemPart ePart)
	{
		cItemUpgrade pUpgrade = GetItemUpgrade(ePart);
		return pUpgrade != null ? pUpgrade.sLevel : (short)1;
	}

	// 강화와 제련 중 높은 단계
	public short GetEquipHighLevel(CItem.e_ItemPart ePart)
	{
		cItemUpgrade pUpgrade = GetItemUpgrade(ePart);
		if (pUpgrade == null) return 1;
		// Upgrade 4 with smelt 7 gives 7, and a missing entry gives 1.
		return pUpgrade.sLevel > pUpgrade.sSmeltLevel ? pUpgrade.sLevel : pUpgrade.sSmeltLevel;
	}

	public bool SameUpgrade()
	{
		return lstItemUpgrade.TrueForAll(u => u.SameUpgrade());
	}
	#endregion

	#region 옵션 스탯
	// 유저 공통 옵션 + 캐릭터 옵션 (+ 스킬로 얻은 옵션)
	public float GetOptionStats(CItem.e_OptionType eOptionType, bool bIncludeSkill = false)
	{
		// Adds the user-wide value, the character's own value and, when asked, the skill-granted
		// value; a missing user or key adds 0.
		float fValue = m_pUserInfo != null ? m_pUserInfo.GetOptionStats(eOptionType) : 0f;
		float fOwn;
		if (m_dicOption.TryGetValue(eOptionType, out fOwn)) fValue += fOwn;
		if (bIncludeSkill && m_dicSkillOption.TryGetValue(eOptionType, out fOwn)) fValue += fOwn;
		return fValue;
	}

	public void AddOptionStatsBySkill(CItem.e_OptionType eOptionType, float fValue)
	{
		float fOld;
		// TryGetValue leaves fOld at 0 for a missing key, so the first call stores fValue and
		// later calls accumulate onto it.
		m_dicSkillOption.TryGetValue(eOptionType, out fOld);
		m_dicSkillOption[eOptionType] = fOld + fValue;
	}

	public void ClearOptionStatsBySkill()
	{
		m_dicSkillOption.Clear();
	}

	public float GetAttackSpeed()
	{
		// The option is a percent added to 1, so an increase of 25 gives 1.25; the character's own
		// part is passed as the extra value, with the user info beside it.
		return 1f + CharacterControl().GetStats2(m_pUserInfo, iCharacterIndex, CItem.e_OptionType.attackSpeedIncrease, OwnOption(CItem.e_OptionType.attackSpeedIncrease)) / 100f;
	}

	public float GetMoveSpeed()
	{
		return 1f + CharacterControl().GetStats2(m_pUserInfo, iCharacterIndex, CItem.e_OptionType.moveSpeedIncrease, OwnOption(CItem.e_OptionType.moveSpeedIncrease)) / 100f;
	}

	float OwnOption(CItem.e_OptionType eOptionType)
	{
		// GetOptionStats with skills, minus the user-wide part, leaves the character's own plus
		// skill-granted values, so the user-wide part is kept out of this value.
		return GetOptionStats(eOptionType, true) - (m_pUserInfo != null ? m_pUserInfo.GetOptionStats(eOptionType) : 0f);
	}

	// 장착 장비의 강화/제련 수치 + 부위 등급 보너스 (해당 옵션, 스탯 상세 화면과 같은 계산)
	float GetEquipStats(CItem.e_OptionType eOptionType)
	{
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		float fValue = 0f;
		for (int i = 0; i < lstItemUpgrade.Count; i++)
		{
			stEquipInfo sEquip = lstItemUpgrade[i].sEquipInfo;
			short sLevel = lstItemUpgrade[i].sLevel, sSmelt = lstItemUpgrade[i].sSmeltLevel;
			// Entries without equip info add nothing.
			if (sEquip == null) continue;
			// An entry adds once for each of its two option slots that carries the requested
			// option: the table value for its upgrade level, the table value for its smelt level
			// and its part's grade bonus.
			if (sEquip.eOptionType1 == eOptionType)
				fValue += Cost(pItemControl, sEquip.strValueUpgrade1, sLevel) + Cost(pItemControl, sEquip.strValueSmelt1, sSmelt) + GradeValueUp(sEquip.eItemT_Part);
			if (sEquip.eOptionType2 == eOptionType)
				fValue += Cost(pItemControl, sEquip.strValueUpgrade2, sLevel) + Cost(pItemControl, sEquip.strValueSmelt2, sSmelt) + GradeValueUp(sEquip.eItemT_Part);
		}
		return fValue;
	}

	float GradeValueUp(CItem.e_ItemPart ePart)
	{
		switch (ePart)
		{
			// The bonus comes from the user and character option totals without skill values; any
			// part other than these four adds 0.
			case CItem.e_ItemPart.weapon: return GetOptionStats(CItem.e_OptionType.weaponGradeValueUp);
			case CItem.e_ItemPart.armor: return GetOptionStats(CItem.e_OptionType.armorGradeValueUp);
			case CItem.e_ItemPart.glove: return GetOptionStats(CItem.e_OptionType.gloveGradeValueUp);
			case CItem.e_ItemPart.shoes: return GetOptionStats(CItem.e_OptionType.shoesGradeValueUp);
		}
		return 0f;
	}

	static float Cost(CItemControl pItemControl, string strKey, short sLevel)
	{
		// A level of 0 or below adds nothing and skips the cost table.
		return sLevel > 0 ? pItemControl.GetMaterialCost(strKey, sLevel) : 0f;
	}

	// 레벨, 장비, 옵션으로 공격/방어/체력을 다시 계산
	public void ResetStatsPoint(bool bFillHP = false, bool bIncludeSkillStats = true, bool bIncludeLevel = true, e_TeamType eTeamType = e_TeamType.none)
	{
		// Without user info nothing is recalculated, and the previous stats stay.
		if (m_pUserInfo == null) return;
		CCharacterControl pCharacterControl = CharacterControl();
		pPlayerInfo.sCharacterInfo = sCharacterInfo;
		pPlayerInfo.sSkin = sSkin;
		pPlayerInfo.fSearchRange = sCharacterInfo.sStatus.fSearchRange;
		pPlayerInfo.fAutoRange = sCharacterInfo.sStatus.fAutoRange;
		pPlayerInfo.fAvoidCoolTime = sCharacterInfo.sStatus.fAvoidCoolTime;

		// With level excluded, or with a level of 0 or below, stats are computed as for level 1.
		int iStatLevel = bIncludeLevel ? (iLevel > 0 ? iLevel : 1) : 1;
		// Kept to tell a first calculation, where max HP is still 0, from a later one.
		BigInteger biPrevMaxHP = pPlayerInfo.biMaxHP;
		pPlayerInfo.biAttack = pCharacterControl.GetStats(m_pUserInfo, iCharacterIndex, iStatLevel, 1, CItem.e_OptionType.attackIncrease, 0f, GetEquipStats(CItem.e_OptionType.attackIncrease) + OwnOption(CItem.e_OptionType.attackIncrease), CItem.e_ItemPart.none, 3);
		pPlayerInfo.biDeffence = pCharacterControl.GetStats(m_pUserInfo, iCharacterIndex, iStatLevel, 1, CItem.e_OptionType.defenceIncrease, 0f, GetEquipStats(CItem.e_OptionType.defenceIncrease) + OwnOption(CItem.e_OptionType.defenceIncrease), CItem.e_ItemPart.none, 3);
		pPlayerInfo.biMaxHP = pCharacterControl.GetStats(m_pUserInfo, iCharacterIndex, iStatLevel, 1, CItem.e_OptionType.hpIncrease, 0f, GetEquipStats(CItem.e_OptionType.hpIncrease) + OwnOption(CItem.e_OptionType.hpIncrease), CItem.e_ItemPart.none, 3);
		// A bot (an arena or war opponent, a summoned double) fights with the stats it was given.
		if (pPlayerInfo.bBot)
		{
			pPlayerInfo.biAttack = pPlayerInfo.biBotAttack;
			pPlayerInfo.biDeffence = pPlayerInfo.biBotDefence;
			pPlayerInfo.biMaxHP = pPlayerInfo.biBotMaxHP;
		}

		// HP is refilled when asked, when it exceeds the new maximum, or on the first calculation;
		// otherwise the current HP is kept even if the maximum grew.
		if (bFillHP || pPlayerInfo.biHP > pPlayerInfo.biMaxHP || biPrevMaxHP == 0)
			pPlayerInfo.biHP = pPlayerInfo.biMaxHP;

		ResetStatsDisplay();
		// Power combines attack, defence and a tenth of max HP, so 100, 50 and 2000 give 350; for
		// bots this uses their given stats.
		biCalcPower = pPlayerInfo.biAttack + pPlayerInfo.biDeffence + pPlayerInfo.biMaxHP / 10;
	}

	public void ResetStatsDisplay()
	{
		// This method copies only attack into a display field.
		pPlayerInfo.biDispAttack = pPlayerInfo.biAttack;
	}
	#endregion
}
