/*
 * Keeps a player's team lineup as cTeamCharacter entries keyed by slot. After each add or remove,
 * cTeamInfo rebuilds its dictionary in slot order, assigns consecutive UI positions and recounts
 * genders through the client's character control. Team power, grade badge and total grade are read
 * from the owned characters in a CUserInfo. Alongside it are plain save records for dungeon
 * progress, shop counters and per-index counter sequences. It also holds mail entries whose fields
 * are stored offset by constants, and friend or guild member records whose guild teams are filled
 * from chat-server PVP packets.
 */
using UnityEngine;
using ScottGarland;
using System.Collections.Generic;

/// <summary>
/// One character's combat stats for a guild team; attack, defence and max HP are BigInteger values
/// parsed from packet strings.
/// </summary>
public class cPVPChar
{
	public int iCharacterIndex				= 0;
	public int iSkinIndex					= 0;
	public byte btGrade						= 0;
	public byte btMastery					= 0;
	public byte btMasterRank				= 0;
	public BigInteger biAttack				= 0;
	public BigInteger biDefence				= 0;
	public BigInteger biMaxHP				= 0;
	
	public int	iCriticalPercent			= 0;
	public int	iCriticalAttack				= 0;
	public int	iAttackSpeed				= 0;
	public int	iMoveSpeed					= 0;
	public int	iDefencePenetrate			= 0;
	public int	iDefenceMastery				= 0;

	public byte btSkill1					= 0;
	public byte btSkill2					= 0;
	public byte btSkill5					= 0;
	public byte btSkill11					= 0;
	public byte btSkill21					= 0;
	public byte btSkill25					= 0;
	
	public byte btSortCalcPower				= 0;
	
	public cPVPChar()
	{
	}
	/// <summary>
	/// Overwrites every field except btSortCalcPower: plain numbers come from each packet field's
	/// .n member, and the three BigInteger stats are built from their .str text.
	/// </summary>
	public void Copy(ChatServer.CChatPacket.PackPVPChar packPVPChar)
	{
		iCharacterIndex		= packPVPChar.iCharacterIndex.n;
		iSkinIndex			= packPVPChar.iSkinIndex.n;
		btGrade				= packPVPChar.btGrade.n;
		btMastery			= packPVPChar.btMastery.n;
		btMasterRank		= packPVPChar.btMasterRank.n;
		biAttack			= new BigInteger(packPVPChar.biAttack.str);
		biDefence			= new BigInteger(packPVPChar.biDefence.str);
		biMaxHP				= new BigInteger(packPVPChar.biMaxHP.str);
		
		iCriticalPercent	= packPVPChar.iCriticalPercent.n;
		iCriticalAttack		= packPVPChar.iCriticalAttack.n;
		iAttackSpeed		= packPVPChar.iAttackSpeed.n;
		iMoveSpeed			= packPVPChar.iMoveSpeed.n;
		iDefencePenetrate	= packPVPChar.iDefencePenetrate.n;
		iDefenceMastery		= packPVPChar.iDefenceMastery.n;

		btSkill1			= packPVPChar.btSkill1.n;
		btSkill2			= packPVPChar.btSkill2.n;
		btSkill5			= packPVPChar.btSkill5.n;
		btSkill11			= packPVPChar.btSkill11.n;
		btSkill21			= packPVPChar.btSkill21.n;
		btSkill25			= packPVPChar.btSkill25.n;
	}
}

/// <summary>
/// c team info class.
/// </summary>
public class cTeamInfo
{
	/// <summary>
	/// dicTeamCharacter is keyed by each entry's btSlot once CalcUISlot has run. The gender counts
	/// and each entry's btUISlot are derived from it and recomputed by the add, remove and set
	/// methods, so change the team through them rather than editing the dictionary directly.
	/// </summary>
	public e_TeamType						eTeamType		= e_TeamType.pve;
	public e_TeamFormation					eTeamFormation 	= e_TeamFormation.general;
	public Dictionary<byte, cTeamCharacter>	dicTeamCharacter = new Dictionary<byte, cTeamCharacter>();
	public byte btMaleCount					= 0;
	public byte btFemaleCount				= 0;
	
	/// <summary>
	/// Scratch collections: the list is refilled by CalcUISlot and the grade count by
	/// GetTeamGradeImage on every call, so neither carries state between calls.
	/// </summary>
	private List<cTeamCharacter>			lstTeamCharacter = new List<cTeamCharacter>();
	private Dictionary<byte, byte>			dicTeamGradeCount = new Dictionary<byte, byte>();
	
	public cTeamInfo()
	{
	}
	/// <summary>
	/// Pulls the current skin of each member from the player's owned characters. A member whose
	/// character the user no longer has keeps its old skin index. Genders are then recounted
	/// because a skin can switch the gender used.
	/// </summary>
	public void SetSkinIndex(CUserInfo pUserInfo)
	{
		foreach(byte key in dicTeamCharacter.Keys)
		{
			CCharacter pCha = pUserInfo.GetCharacter(dicTeamCharacter[key].iCharacterIndex);
			if (pCha != null)
			{
				dicTeamCharacter[key].iSkinIndex = pCha.iSkin;
			}
		}
		CalcGenderCount();
	}
	
	/// <summary>
	/// The bytes are promoted to int, so the difference is negative, zero or positive without
	/// wrapping, which gives an ascending order by slot.
	/// </summary>
	public static int SortByTeam(cTeamCharacter a, cTeamCharacter b)
	{
		return (a.btSlot - b.btSlot);
	}
	
	/// <summary>
	/// Copies the entries to the list, sorts them by btSlot, and rebuilds the dictionary so each
	/// entry sits under its own btSlot. Each entry's btUISlot becomes its position in the sorted
	/// order.
	/// </summary>
	private void CalcUISlot()
	{
		lstTeamCharacter.Clear();
		lstTeamCharacter.AddRange(dicTeamCharacter.Values);
		lstTeamCharacter.Sort(SortByTeam);
		
		// Clearing is only safe because the entries were already copied to the list above; they
		// are re-added one by one below.
		Reset();
		for (byte i=0; i<lstTeamCharacter.Count; i++)
		{
			// If two entries share a btSlot, only one of them stays in the dictionary, though both
			// still receive a UI position.
			if (dicTeamCharacter.ContainsKey(lstTeamCharacter[i].btSlot) == false)
			{
				dicTeamCharacter.Add(lstTeamCharacter[i].btSlot, lstTeamCharacter[i]);
			}
			else
			{
				dicTeamCharacter[lstTeamCharacter[i].btSlot] = lstTeamCharacter[i];
			}
			// Example: slots 4, 1 and 7 sort to 1, 4, 7 and get UI slots 0, 1 and 2 in that order.
			lstTeamCharacter[i].btUISlot = i;
		}
		
		CalcGenderCount();
	}
	/// <summary>
	/// Counts members by gender using the static character info for each character index. Members
	/// whose gender is neither male nor female add to neither count.
	/// </summary>
	private void CalcGenderCount()
	{
		btMaleCount = btFemaleCount = 0;
		CCharacterControl pChaCon = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		foreach(var objKey in dicTeamCharacter.Keys)
		{
			var chaInfo = pChaCon.GetCharacterInfo(dicTeamCharacter[objKey].iCharacterIndex);
			stCharacterInfo.e_Gender gender = chaInfo.eGender;
			// Some character and skin pairs use the character's second gender instead of its base
			// one.
			if (stCharacterInfo.Gender2(chaInfo.eCharacter, dicTeamCharacter[objKey].iSkinIndex)==true)
			{
				gender      = chaInfo.eGender2;
			}
			if (gender == stCharacterInfo.e_Gender.male)
			{
				btMaleCount++;
			}
			else if (gender == stCharacterInfo.e_Gender.female)
			{
				btFemaleCount++;
			}
		}
	}
	/// <summary>
	/// Returns 0 when the slot is empty.
	/// </summary>
	public int GetUnitIndex(byte btSlot)
	{
		if (dicTeamCharacter.ContainsKey(btSlot) == true)
		{
			return dicTeamCharacter[btSlot].iUnitIndex;
		}
		return (int)0;
	}
	/// <summary>
	/// Linear search over members; returns the first member's unit index whose UI position matches,
	/// or 0 if none does.
	/// </summary>
	public int GetUnitIndexAtUISlot(byte btUISlot)
	{
		foreach(byte objKey in dicTeamCharacter.Keys)
		{
			if (dicTeamCharacter[objKey].btUISlot == btUISlot)
			{
				return dicTeamCharacter[objKey].iUnitIndex;
			}
		}
		return (int)0;
	}
	public int GetUnitIndexAtCharacter(int iCharacter)
	{
		foreach(var objKey in dicTeamCharacter.Keys)
		{
			if (dicTeamCharacter[objKey].iCharacterIndex == iCharacter)
			{
				return dicTeamCharacter[objKey].iUnitIndex;
			}
		}
		return (int)0;
	}
	/// <summary>
	/// Does nothing to the team when the slot is empty, but still recounts genders because the skin
	/// may have changed.
	/// </summary>
	public void SetUnitIndex(byte btSlot, int iUnitIndex, int iSkinIndex)
	{
		if (dicTeamCharacter.ContainsKey(btSlot) == true)
		{
			dicTeamCharacter[btSlot].iUnitIndex			= iUnitIndex;
			dicTeamCharacter[btSlot].iSkinIndex			= iSkinIndex;
		}
		CalcGenderCount();
	}
	/// <summary>
	/// Stores the argument itself, replacing any member already in that slot; later changes to the
	/// object show up in the team.
	/// </summary>
	public void AddTeamCharacter(cTeamCharacter pTeamCharacter)
	{
		if (dicTeamCharacter.ContainsKey(pTeamCharacter.btSlot)==false)
		{
			dicTeamCharacter.Add(pTeamCharacter.btSlot, pTeamCharacter);
		}
		else
		{
			dicTeamCharacter[pTeamCharacter.btSlot] = pTeamCharacter;
		}
		CalcUISlot();
	}
	/// <summary>
	/// Removing an absent slot changes nothing, but the UI positions are still rebuilt.
	/// </summary>
	public void RemoveTeamSlot(byte btSlot)
	{
		var bResult = dicTeamCharacter.Remove(btSlot);
		CalcUISlot();
	}
	public void RemoveTeamCharacter(int iCharacter)
	{
		// 지울 놈 찾기
		byte btRemoveSlot = 99;
		foreach(byte objKey in dicTeamCharacter.Keys)
		{
			if (dicTeamCharacter[objKey].iCharacterIndex == iCharacter)
			{
				btRemoveSlot = objKey;
				break;
			}
		}
		// 99 is the marker for no match; only the first member holding the character is removed.
		if (btRemoveSlot != 99)
		{
			// 지우기
			var bResult = dicTeamCharacter.Remove(btRemoveSlot);
		}
		// 다시 정리해줌
		CalcUISlot();
	}
	/// <summary>
	/// The entry takes the team count (itself included) as btSlot, or the next free slot above it,
	/// and is keyed by that slot. CalcUISlot then re-keys every entry by its own btSlot.
	/// </summary>
	public void AddTeamCharacter(int iCharacterIndex, int iUnitIndex, int iSkinIndex)
	{
		// A character already in the team is reused. Its old key is removed before counting, so
		// the count excludes it.
		cTeamCharacter pTeamCha = GetTeamCharacter(iCharacterIndex);
		if (pTeamCha == null)
		{
			pTeamCha	= new cTeamCharacter();
		}
		else
		{
			dicTeamCharacter.Remove(pTeamCha.btSlot);
		}
		// Example: keys 1 and 2 give 3. Keys 1 and 3 also start at 3, which is taken, so the entry
		// gets 4.
		byte btNewSlot = (byte)(dicTeamCharacter.Count + 1);
		while (dicTeamCharacter.ContainsKey(btNewSlot) == true)
		{
			btNewSlot++;
		}
		dicTeamCharacter.Add(btNewSlot, pTeamCha);
		pTeamCha.iCharacterIndex	= iCharacterIndex;
		pTeamCha.btSlot				= btNewSlot;
		pTeamCha.iUnitIndex			= iUnitIndex;
		pTeamCha.iSkinIndex     	= iSkinIndex;
		CalcUISlot();
	}
	/// <summary>
	/// Removes the slot, then packs the remaining characters from slots 0 to 4 into consecutive
	/// slots starting at 0. Example: slots 0, 1, 2 and 3 with slot 1 removed become the characters
	/// of old slots 0, 2 and 3 in slots 0, 1 and 2.
	/// </summary>
	public void RemoveTeamAuto(byte btSlot)
	{
		dicTeamCharacter.Remove(btSlot);
		
		List<int>		lstCharacter = new List<int>();
		for (byte i=0; i<5; i++)
		{
			if (dicTeamCharacter.ContainsKey(i) == false)
			{
				continue;
			}
			lstCharacter.Add(dicTeamCharacter[i].iCharacterIndex);
		}
		
		dicTeamCharacter.Clear();
		for (byte i=0; i<lstCharacter.Count; i++)
		{
			// The rebuilt entries carry only the character index and slot; unit and skin index
			// start at 0 and btUISlot is set by CalcUISlot.
			cTeamCharacter pTeamCha	= new cTeamCharacter();
			pTeamCha.iCharacterIndex = lstCharacter[i];
			pTeamCha.btSlot = i;
			dicTeamCharacter.Add(i, pTeamCha);
		}
		
		CalcUISlot();
	}
	public bool CheckTeamSlot(byte btSlot)
	{
		if (dicTeamCharacter.ContainsKey(btSlot) == true)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// 99 is the same empty-slot marker that cGuildTeam returns.
	/// </summary>
	public int GetCharacterIndex(byte btSlot)
	{
		if (dicTeamCharacter.ContainsKey(btSlot) == true)
		{
			return dicTeamCharacter[btSlot].iCharacterIndex;
		}
		return 99;      // NullCharacter
	}
	/// <summary>
	/// Returns the member's UI position. An empty slot 5 maps to 5, and any other empty slot maps
	/// to 99.
	/// </summary>
	public byte GetUISlot(byte btSlot)
	{
		if (dicTeamCharacter.ContainsKey(btSlot) == true)
		{
			return dicTeamCharacter[btSlot].btUISlot;
		}
		if (btSlot == 5)
		{
			return 5;
		}
		return 99;
	}
	public bool CheckTeam(int iIndex)
	{
		foreach(byte key in dicTeamCharacter.Keys)
		{
			if (dicTeamCharacter[key].iCharacterIndex == iIndex)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// True only when the same slot in this team holds the same character index; unit and skin are
	/// not compared.
	/// </summary>
	public bool IsSameCharacter(cTeamCharacter pTeamCharacter)
	{
		if (dicTeamCharacter.ContainsKey(pTeamCharacter.btSlot) == true &&
			dicTeamCharacter[pTeamCharacter.btSlot].iCharacterIndex == pTeamCharacter.iCharacterIndex)
		{
			return true;
		}
		return false;
	}
	public byte CharacterCount()
	{
		return (byte)dicTeamCharacter.Count;
	}
	public void Reset()
	{
		dicTeamCharacter.Clear();
	}
	public cTeamCharacter GetTeamCharacter(int iCharacterIndex)
	{
		foreach(byte key in dicTeamCharacter.Keys)
		{
			if (dicTeamCharacter[key].iCharacterIndex == iCharacterIndex)
			{
				return dicTeamCharacter[key];
			}
		}		
		return null;
	}
	/// <summary>
	/// Slot 0 is treated as the leader; an empty slot 0 gives 0.
	/// </summary>
	public int GetLeaderCharacter()
	{
		if (dicTeamCharacter.ContainsKey((byte)0) == true)
		{
			return dicTeamCharacter[(byte)0].iCharacterIndex;
		}
		return 0;
	}
	/// <summary>
	/// Copies the formation but not the team type. Each member is added as a new cTeamCharacter,
	/// and each add rebuilds the UI positions, so btUISlot is recomputed rather than copied.
	/// </summary>
	public void Copy(cTeamInfo _pTeamInfo)
	{
		eTeamFormation = _pTeamInfo.eTeamFormation;
		dicTeamCharacter.Clear();
		foreach(byte key in _pTeamInfo.dicTeamCharacter.Keys)
		{
			AddTeamCharacter(new cTeamCharacter(_pTeamInfo.dicTeamCharacter[key]));
		}
	}
	/// <summary>
	/// Teams are equal when formation, member count and the character index in every slot match;
	/// unit and skin indices are ignored.
	/// </summary>
	public bool Equal(cTeamInfo _pTeamInfo)
	{
		if (eTeamFormation != _pTeamInfo.eTeamFormation)
		{
			return false;
		}
		if (CharacterCount() != _pTeamInfo.CharacterCount())
		{
			return false;
		}
		foreach(byte key in dicTeamCharacter.Keys)
		{
			if (dicTeamCharacter.ContainsKey(key) == true)
			{
				if (_pTeamInfo.dicTeamCharacter.ContainsKey(key) == false)
				{
					return false;
				}
				if (dicTeamCharacter[key].iCharacterIndex != _pTeamInfo.dicTeamCharacter[key].iCharacterIndex)
				{
					return false;
				}
			}
		}
		return true;
	}
	//**********************************************************************************
    /// 팀 파워
    //**********************************************************************************
	public BigInteger CalcTeamPower(CUserInfo pUserInfo)
	{
		// Sums the stored power of every member the user owns and divides by 100 with integer
		// division. Example: members with power 12000 and 8345 give 20345, so the result is 203.
		BigInteger biResult = 0;
		foreach(byte key in dicTeamCharacter.Keys)
		{
			if (dicTeamCharacter.ContainsKey(key) == true)
			{
				CCharacter pCha = pUserInfo.GetCharacter(dicTeamCharacter[key].iCharacterIndex);
				if (pCha == null)
				{
					continue;
				}
				biResult += pCha.biCalcPower;
			}
		}
		return biResult / 100;
	}

	/// <summary>
	/// Sums btGrade over members the user owns; members with no owned character add nothing.
	/// </summary>
	public int GetTotalCharacterGrade(CUserInfo pUserInfo)
	{
		int grandTotal = 0;
		CCharacter pCha = null;
		
		foreach(var key in dicTeamCharacter.Keys)
		{
			if (dicTeamCharacter.ContainsKey(key) == false)
			{
				continue;
			}
			pCha = pUserInfo.GetCharacter(dicTeamCharacter[key].iCharacterIndex);
			if (pCha == null)
			{
				continue;
			}
			grandTotal+= pCha.btGrade;
		}
		return grandTotal;
	}
	
	/// <summary>
	/// Counts members per grade, then picks the image for the highest grade from 2 to 6 that any
	/// member has. Example: grades 2, 3 and 5 give "image_class_05". A team with no member of grade
	/// 2 or higher, including an empty team, gets "image_class_01".
	/// </summary>
	public string GetTeamGradeImage(CUserInfo pUserInfo)
	{
		dicTeamGradeCount.Clear();
		CCharacter pCha = null;
		foreach(var key in dicTeamCharacter.Keys)
		{
			if (dicTeamCharacter.ContainsKey(key) == false)
			{
				continue;
			}
			pCha = pUserInfo.GetCharacter(dicTeamCharacter[key].iCharacterIndex);
			if (pCha == null)
			{
				continue;
			}
			if (dicTeamGradeCount.ContainsKey(pCha.btGrade) == false)
			{
				dicTeamGradeCount.Add(pCha.btGrade, 0);
			}
			dicTeamGradeCount[pCha.btGrade]++;
		}
		
		// Each pass below widens the grade range downward by one, so the first range with any
		// member decides the image.
		byte btCount = 0;
		for (byte i=6; i<=6; i++)
		{
			if (dicTeamGradeCount.ContainsKey(i) == true)
			{
				btCount += dicTeamGradeCount[i];
			}
		}
		if (btCount >= 1)
		{
			return "image_class_06";
		}
		btCount = 0;
		for (byte i=5; i<=6; i++)
		{
			if (dicTeamGradeCount.ContainsKey(i) == true)
			{
				btCount += dicTeamGradeCount[i];
			}
		}
		if (btCount >= 1)
		{
			return "image_class_05";
		}
		btCount = 0;
		for (byte i=4; i<=6; i++)
		{
			if (dicTeamGradeCount.ContainsKey(i) == true)
			{
				btCount += dicTeamGradeCount[i];
			}
		}
		if (btCount >= 1)
		{
			return "image_class_04";
		}
		btCount = 0;
		for (byte i=3; i<=6; i++)
		{
			if (dicTeamGradeCount.ContainsKey(i) == true)
			{
				btCount += dicTeamGradeCount[i];
			}
		}
		if (btCount >= 1)
		{
			return "image_class_03";
		}
		btCount = 0;
		for (byte i=2; i<=6; i++)
		{
			if (dicTeamGradeCount.ContainsKey(i) == true)
			{
				btCount += dicTeamGradeCount[i];
			}
		}
		if (btCount >= 1)
		{
			return "image_class_02";
		}
		return "image_class_01";
	}
	
	/// <summary>
	/// Rotation and day-of-week maps become pve, and any map type not listed here also falls back
	/// to pve.
	/// </summary>
	public static e_TeamType MapTypeToTeamType(stMapInfo.e_Type eType)
	{
		e_TeamType	eTeamType = e_TeamType.pve;
		
		if (eType == stMapInfo.e_Type.rotation)
		{
			eTeamType = e_TeamType.pve;
		}
		else if (eType == stMapInfo.e_Type.pvp)
		{
			eTeamType = e_TeamType.pvp;
		}
		else if (eType == stMapInfo.e_Type.chaos)
		{
			eTeamType = e_TeamType.chaos;
		}
		else if (eType == stMapInfo.e_Type.challenge)
		{
			eTeamType = e_TeamType.challenge;
		}
		else if (eType == stMapInfo.e_Type.gold)
		{
			eTeamType = e_TeamType.gold;
		}
		else if (eType == stMapInfo.e_Type.exp)
		{
			eTeamType = e_TeamType.exp;
		}
		else if (eType == stMapInfo.e_Type.illusion)
		{
			eTeamType = e_TeamType.illusion;
		}
		else if (eType == stMapInfo.e_Type.boss)
		{
			eTeamType = e_TeamType.boss;
		}
		else if (eType == stMapInfo.e_Type.mirror)
		{
			eTeamType = e_TeamType.mirror;
		}
		else if (eType == stMapInfo.e_Type.time)
		{
			eTeamType = e_TeamType.time;
		}
		else if (eType == stMapInfo.e_Type.day_of_week)
		{
			eTeamType = e_TeamType.pve;
		}
		else if (eType == stMapInfo.e_Type.tournament)
		{
			eTeamType = e_TeamType.tournament;
		}
		else if (eType == stMapInfo.e_Type.guild_raid)	
		{
			eTeamType = e_TeamType.guild_raid;
		}
		else if (eType == stMapInfo.e_Type.guild_newraid)	
		{
			eTeamType = e_TeamType.guild_newraid;
		}
		else if (eType == stMapInfo.e_Type.guild_war)	
		{
			eTeamType = e_TeamType.guild_war;
		}
		else if (eType == stMapInfo.e_Type.guild_coop)	
		{
			eTeamType = e_TeamType.guild_coop;
		}
		return eTeamType;
	}
}
/// <summary>
/// c team character class.
/// </summary>
public class cTeamCharacter
{
	/// <summary>
	/// btSlot is the key in the team dictionary; btUISlot is recomputed by the owning cTeamInfo
	/// whenever the team changes.
	/// </summary>
	public byte				btSlot					= 0;
	public byte				btUISlot				= 0;
	public int				iCharacterIndex			= 0;
	public int				iUnitIndex				= 0;
	public int				iSkinIndex				= 0;
	
	public cTeamCharacter()
	{
	}
	/// <summary>
	/// Copies everything except btUISlot, which the team sets again when the copy is added.
	/// </summary>
	public cTeamCharacter(cTeamCharacter _p3v3Character)
	{
		btSlot			= _p3v3Character.btSlot;
		iCharacterIndex	= _p3v3Character.iCharacterIndex;
		iUnitIndex		= _p3v3Character.iUnitIndex;
		iSkinIndex		= _p3v3Character.iSkinIndex;
	}
	public cTeamCharacter(byte _btSlot, int _iCharacterIndex, int _iUnitIndex)
	{
		btSlot			= _btSlot;
		iCharacterIndex	= _iCharacterIndex;
		iUnitIndex		= _iUnitIndex;
	}
}
/// <summary>
/// c dungeon save info class.
/// </summary>
public class cDungeonSaveInfo
{
	/// <summary>
	/// Date and hour keys plus round numbers for the previous and current day, and lists of
	/// character and monster states with HP kept as BigInteger.
	/// </summary>
	public long			lYesterDateKey		= 0;
	public long			lTodayDateKey		= 0;
	public long			lTodayHourKey		= 0;
	public int 			iYesterRound 		= 0;
	public int 			iTodayRound 		= 0;
	
	public List<cChar>	lstChar = new List<cChar>();
	public List<cMon>	lstMon = new List<cMon>();
	public class cChar
	{
		public int 			iIndex 				= 0;
		public bool 		bDied				= false;
		public BigInteger	biHP				= 0;
	}
   public class cMon
	{
		public int 			iIndex 				= 0;
		public Vector3		v3Pos				= new Vector3();
		public BigInteger	biHP				= 0;
		public BigInteger	biMaxHP				= 0;
		public bool			bDied				= false;
	}
	public cDungeonSaveInfo()
	{
	}
	public void Reset()
	{
		lYesterDateKey		= 0;
		lTodayDateKey		= 0;
		lTodayHourKey		= 0;
		iYesterRound		= 0;
		iTodayRound			= 0;
		lstChar.Clear();
		lstMon.Clear();
	}
	/// <summary>
	/// Linear search by character index; returns null when no saved character matches.
	/// </summary>
	public cChar GetChar(int iIndex)
	{
		cChar pChar = null;
		for (int i=0; i<lstChar.Count; i++)
		{
			pChar = lstChar[i];
			if (pChar.iIndex == iIndex)
			{
				return pChar;
			}
		}
		return null;
	}
}
/// <summary>
/// Shop purchase counters, free-gacha timers and per-shop dictionaries. Only the special-package
/// values and the counter sequences in dicRandom have logic here.
/// </summary>
public class cShopSaveInfo
{
	/// 상점 수량제한
	public int iTodayRubyToLife			= 0;	/// 오늘 젬으로 스탯포인트 구매건수
	public int iTodayRubyToGold			= 0;	/// 오늘 젬으로 골드 구매건수
	/// 상점 일반구매
	public byte btRubyToLifeCount		= 0;	/// 등장 가능한 품목 번호(1-9)
	public byte btRubyToGoldCount		= 0;	/// 등장 가능한 품목 번호(1-9)
	/// 상점 교환
	public byte btExchangeRubyToLifeCount = 0;	/// 구매가능한 횟수
	public byte btExchangeRubyToGoldCount = 0;	/// 구매가능한 횟수
	public byte btExchangeAutoClearCount = 0;	/// 구매가능한 횟수
	public byte btExchangeHardResetCount = 0;	/// 구매가능한 횟수
	/// 무료 가챠
	public int iFreeGachaGoldKey			= 0;
	public int iFreeGachaRubyKey			= 0;
	public System.DateTime dtFreeGachaGold;	/// 다음 구매일자
	public System.DateTime dtFreeGachaRuby;	/// 다음 구매일자
	public byte btFreeGachaGold			= 0;	/// 다음 구매일자 남았는지 여부(bit 구조)
	public byte btFreeGachaRuby			= 0;	/// 다음 구매일자 남았는지 여부(bit 구조)
	/// 상점 가챠
	public byte btGachaGoldCount		= 0;	/// 등장 가능한 품목 번호(1-9)
	public byte btGachaRubyCount		= 0;	/// 등장 가능한 품목 번호(1-9)
	/// 캐릭터 획득창
	public long lGachaCharacterDateKey	= 20160415123022;
	public int iGachaCharacterCount		= 0;
	public int iGachaCharacterRewardCount= 0;
	///	코어 한정 판매
	public int iFreeCoreGoldKey			= 0;
	public int iFreeCoreRubyKey			= 0;
	public System.DateTime dtFreeCoreGold;	/// 다음 구매일자
	public System.DateTime dtFreeCoreRuby;	/// 다음 구매일자
	public byte btFreeCoreGold			= 0;	/// 등장 가능한 품목 번호(1-9)
	public byte btFreeCoreRuby			= 0;	/// 등장 가능한 품목 번호(1-9)
	public byte btCoreGoldCount			= 0;	/// 등장 가능한 품목 번호(1-9)
	public byte btCoreRubyCount			= 0;	/// 등장 가능한 품목 번호(1-9)
	
	public Dictionary<int, int> dicSpecialPackage = new Dictionary<int, int>();
	public Dictionary<byte, long> dicShopGold				= new Dictionary<byte, long>();
	public Dictionary<byte, long> dicShopRuby				= new Dictionary<byte, long>();
	public Dictionary<byte, long> dicShopHoner				= new Dictionary<byte, long>();
	public Dictionary<byte, long> dicShopWinner				= new Dictionary<byte, long>();
	public Dictionary<byte, long> dicShopChallenge				= new Dictionary<byte, long>();

	public Dictionary<byte, long> dicShopResetTime			= new Dictionary<byte, long>();
	public Dictionary<byte, int> dicShopResetcount			= new Dictionary<byte, int>();
	
	public Dictionary<int, int> dicDailyEvent				= new Dictionary<int, int>();
	public Dictionary<int, int> dicSpecialEvent				= new Dictionary<int, int>();
	public Dictionary<int, List<int>> dicSpecialDate 		= new Dictionary<int, List<int>>();
	public Dictionary<int, int> dicSpecialReward			= new Dictionary<int, int>();

	public Dictionary<int, List<cShopTab>> dicShopTab		= new Dictionary<int, List<cShopTab>>();

    public Dictionary<int, stRandom> dicRandom = new Dictionary<int, stRandom>();

	public cShopSaveInfo()
	{
	}
	/// <summary>
	/// Missing keys read as 0.
	/// </summary>
	public int GetSpecialPackageValue(int iKey)
	{
		if (dicSpecialPackage.ContainsKey(iKey) == true)
		{
			return dicSpecialPackage[iKey];
		}
		return 0;
	}
	/// <summary>
	/// Creates the key at 0 on first use, so adding to a new key stores the value itself; negative
	/// values subtract.
	/// </summary>
	public void AddSpecialPackageValue(int iKey, int iValue)
	{
		if (dicSpecialPackage.ContainsKey(iKey) == false)
		{
			dicSpecialPackage.Add(iKey, 0);
		}
		dicSpecialPackage[iKey] += iValue;
	}
    /// <summary>
    /// Creates a sequence only if none exists for the index. Its key comes from the web manager's
    /// guid-based integer, so an existing sequence keeps its key.
    /// </summary>
    public void MakeRandom(int iIndex)
    {
        if (dicRandom.ContainsKey(iIndex) == false)
        {
            stRandom info = new stRandom();
            info.iIndex = iIndex;
			info.iKey = CSingletonMono<CWebManager>.Instance.guidToInt();
            info.iCount = 0;
            dicRandom.Add(info.iIndex, info);
        }
    }
    /// <summary>
    /// Returns index plus key plus the current count, then advances the count. Example: index 3,
    /// key 100 and count 0 return 103 and leave count at 1. stRandom is a class, so the increment
    /// changes the stored entry.
    /// </summary>
    public int GetRandom(int iIndex)
    {
        if (dicRandom.ContainsKey(iIndex) == false)
        {
            MakeRandom(iIndex);
        }
        int iResult = (dicRandom[iIndex].iIndex + (int)dicRandom[iIndex].iKey) + (int)dicRandom[iIndex].iCount;
        dicRandom[iIndex].iCount++;
        return iResult;
    }
    /// <summary>
    /// Steps the count back first and returns the value it then gives. Right after GetRandom
    /// returned 103, this returns 103 again with the count back at 0.
    /// </summary>
    public int GetRandomRevert(int iIndex)
    {
        if (dicRandom.ContainsKey(iIndex) == false)
        {
            MakeRandom(iIndex);
        }
        dicRandom[iIndex].iCount--;
        int iResult = (dicRandom[iIndex].iIndex + (int)dicRandom[iIndex].iKey) + (int)dicRandom[iIndex].iCount;
        return iResult;
    }
    /// <summary>
    /// Same as the other overload but with a caller-given key. It too leaves an existing sequence
    /// untouched.
    /// </summary>
    public void MakeRandom(int iIndex, int iKey)
    {
        if (dicRandom.ContainsKey(iIndex) == false)
        {
            stRandom info = new stRandom();
            info.iIndex = iIndex;
            info.iKey = iKey;
            info.iCount = 0;
            dicRandom.Add(info.iIndex, info);
        }
    }
    /// <summary>
    /// Moves the count by any amount, creating the sequence with a generated key if needed.
    /// </summary>
    public void AddRandomCount(int iIndex, int _iCount)
    {
        if (dicRandom.ContainsKey(iIndex) == false)
        {
            MakeRandom(iIndex);
        }
        dicRandom[iIndex].iCount += _iCount;
    }
}
/// <summary>
/// Kept as a class rather than a struct so entries in dicRandom can be updated in place through the
/// indexer.
/// </summary>
public class stRandom
{
    public int iIndex;
    public int iKey;
    public int iCount;
}
public class stMailInfo
{
	/// Function Data	- 아래 내용을 변경하면
	private int			m_iIndex			= CDefine.ANTI_CHEAT_I;			/// 인덱스 번호이자 고유 키 값
	/// <summary>
	/// Each backing field holds its value plus a CDefine constant, and each property adds or
	/// subtracts it. Because the fields start at the constant, a new instance reads 0 through every
	/// property.
	/// </summary>
	private long		m_lMailSeq			= CDefine.ANTI_CHEAT_L;			/// 메일 고유번호
	/// Contents Data - 체크썸에 동의
	private int			m_iTitle			= CDefine.ANTI_CHEAT_I;
	private int			m_iItemIndex		= CDefine.ANTI_CHEAT_I;
	private BigInteger 	m_iItemCount		= CDefine.ANTI_CHEAT_BI;
	private byte		m_btItemType		= CDefine.ANTI_CHEAT_BT;
	/// 추가 데이터
	public 	string		strTitle;											/// 제목
	private int			m_iDateKey			= CDefine.ANTI_CHEAT_I;			/// 제한시간
	private byte		m_btDateType		= CDefine.ANTI_CHEAT_BT;		/// 제한시간 타입
	public System.DateTime	dtEndDate;										/// 제한시간
	public System.DateTime	dtReceiveDate;									/// 수령 제한시간
	public bool			bCheck		= false;									/// 수령 여부
	public bool			bReceive	= false;									/// 전송 여부
	public bool			bServerTime2= false;									/// 서버 시간에 맞춰집니다.
	public stMailInfo()
	{
	}
	public int iIndex
	{
		get
		{
			return m_iIndex - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			m_iIndex = CDefine.ANTI_CHEAT_I + value;
		}
	}
	public long lMailSeq
	{
		get
		{
			return m_lMailSeq - CDefine.ANTI_CHEAT_L;
		}
		set
		{
			m_lMailSeq = CDefine.ANTI_CHEAT_L + value;
		}
	}
	public int iTitle
	{
		get
		{
			return m_iTitle - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			m_iTitle = CDefine.ANTI_CHEAT_I + value;
		}
	}
	public int iItemIndex
	{
		get
		{
			return m_iItemIndex - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			m_iItemIndex = CDefine.ANTI_CHEAT_I + value;
		}
	}
	public BigInteger iItemCount
	{
		get
		{
			return m_iItemCount - CDefine.ANTI_CHEAT_BI;
		}
		set
		{
			m_iItemCount = CDefine.ANTI_CHEAT_BI + value;
		}
	}
	public byte btItemType
	{
		get
		{
			// The byte cast keeps the low eight bits in an unchecked context, and the getter's
			// subtraction undoes that, so every byte value round-trips.
			return (byte)(m_btItemType - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			m_btItemType = (byte)(CDefine.ANTI_CHEAT_BT + value);
		}
	}
	public int iDateKey
	{
		get
		{
			return m_iDateKey - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			m_iDateKey = CDefine.ANTI_CHEAT_I + value;
		}
	}
	public byte btDateType
	{
		get
		{
			return (byte)(m_btDateType - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			m_btDateType = (byte)(CDefine.ANTI_CHEAT_BT + value);
		}
	}
}
/// <summary>
/// A friend or guild member entry with profile, presence and a chat history. Guild members also
/// carry raid and war teams.
/// </summary>
public class cFriend
{
	public enum e_Type
	{
		friend = 0,
		invite,
		response,
	}
	public enum e_Show
	{
		online = 0,
		offline,
		sleep,
		// Named by the friend mark only: no show setting a player picks, and no packet, carries it.
		arena,
	}
	public enum e_GuildGrade
	{
		normal = 0,
		elite,
		subMaster,
		master,
	}
	/// <summary>
	/// A guild member's team of PVP characters keyed by slot; character index 99 marks an empty
	/// slot in the count and power sums.
	/// </summary>
	public class cGuildTeam
	{
		public e_ArenaRank	eArenaRank			= e_ArenaRank.arena_0;
		public e_TeamFormation eTeamFormation	= e_TeamFormation.general;
		
		private byte 		m_btSortCalcPower		= CDefine.ANTI_CHEAT_BT;
		private byte 		m_btSortCalcTeamPower	= CDefine.ANTI_CHEAT_BT;
		
		public BigInteger 	biTeamPower			= 0;
		
		public Dictionary<byte, cPVPChar> dicCharacter = new Dictionary<byte, cPVPChar>();
		
		public cGuildTeam()
		{			
		}
		/// <summary>
		/// Stored with the same constant offset as stMailInfo's byte fields, so a new instance
		/// reads 0.
		/// </summary>
		public byte btSortCalcPower
		{
			get
			{
				return (byte)(m_btSortCalcPower - CDefine.ANTI_CHEAT_BT);
			}
			set
			{
				m_btSortCalcPower = (byte)(CDefine.ANTI_CHEAT_BT + value);
			}
		}
		public byte btSortCalcTeamPower
		{
			get
			{
				return (byte)(m_btSortCalcTeamPower - CDefine.ANTI_CHEAT_BT);
			}
			set
			{
				m_btSortCalcTeamPower = (byte)(CDefine.ANTI_CHEAT_BT + value);
			}
		}
		/// <summary>
		/// Adds attack, defence and max HP for each non-empty slot and divides by 100 with integer
		/// division. Example: 500 + 300 + 1200 for one member gives 2000, so the result is 20.
		/// </summary>
		public void CalcTeamPower()
		{
			biTeamPower = 0;
			foreach(var btKey in dicCharacter.Keys)
			{
				if (dicCharacter[btKey].iCharacterIndex == 99)	// NullCharacter1
				{
					continue;
				}
				biTeamPower+= dicCharacter[btKey].biAttack + 
						      dicCharacter[btKey].biDefence + 
							  dicCharacter[btKey].biMaxHP;
			}
			biTeamPower = biTeamPower / 100;
		}
		public int GetCharacterCount()
		{
			int iResult = 0;
			foreach(var btKey in dicCharacter.Keys)
			{
				if (dicCharacter[btKey].iCharacterIndex == 99)	// NullCharacter1
				{
					continue;
				}
				iResult++;
			}
			return iResult;
		}
		/// <summary>
		/// Creates the slot's entry or overwrites the existing one in place, so references already
		/// held to that slot's cPVPChar see the new stats.
		/// </summary>
		public void AddCharacter(byte btSlot, ChatServer.CChatPacket.PackPVPChar packPVPChar)
		{
			cPVPChar info = null;
			if (dicCharacter.ContainsKey(btSlot) == false)
			{
				info = new cPVPChar();
				info.Copy(packPVPChar);
				dicCharacter.Add(btSlot, info);
			}
			else
			{
				info = dicCharacter[btSlot];
				info.Copy(packPVPChar);
			}
		}
		/// <summary>
		/// Sets only the character index; on a new entry every stat stays at 0.
		/// </summary>
		public void AddCharacter(byte btSlot, int iCharacter)
		{
			cPVPChar info = null;
			if (dicCharacter.ContainsKey(btSlot) == false)
			{
				info = new cPVPChar();
				info.iCharacterIndex = iCharacter;
				dicCharacter.Add(btSlot, info);
			}
			else
			{
				info = dicCharacter[btSlot];
				info.iCharacterIndex = iCharacter;
			}
		}
		public cPVPChar GetCharacter(byte btSlot)
		{
			if (dicCharacter.ContainsKey(btSlot) == true)
			{
				return dicCharacter[btSlot];
			}
			return null;
		}
		public cPVPChar GetCharacter(int iCharacter)
		{
			foreach(var btKey in dicCharacter.Keys)
			{
				if (dicCharacter[btKey].iCharacterIndex == iCharacter)
				{
					return dicCharacter[btKey];
				}
			}
			return null;
		}
		public int GetCharacterIndex(byte btSlot)
		{
			if (dicCharacter.ContainsKey(btSlot) == true)
			{
				return dicCharacter[btSlot].iCharacterIndex;
			}
			return 99;      // NullCharacter
		}
		/// <summary>
		/// Returns the argument itself when any slot holds that character, else 99.
		/// </summary>
		public int GetCharacterIndex(int iCharacter)
		{
			foreach(var btKey in dicCharacter.Keys)
			{
				if (dicCharacter[btKey].iCharacterIndex == iCharacter)
				{
					return dicCharacter[btKey].iCharacterIndex;
				}
			}
			return 99; // NullCharacter
		}
	}

	public e_Type			eType			= e_Type.friend;	
	public e_Show			eShow			= e_Show.online;	
	public long 			lUserSeq		= 0;
	public string			strNick;
	public string			strCountry;
	public int				iEmblem			= 0;
	public short			sHunterRank 	= 0;					/// 계급
	public bool				bConnectFlag	= false;		
	public System.DateTime 	dtDate;		// 최종 접속
	public int				iNewChat		= 0;
	public List<string>     lstChat         = new List<string>();
	// 길드원 전용
	public e_GuildGrade 	eGuildGrade		= e_GuildGrade.normal;
	public bool			 	bGuildJoin		= false;
	public cGuildTeam		pRaid;
	public cGuildTeam		pWar;
	
	/// <summary>
	/// pRaid and pWar are created only for guild members and stay null otherwise.
	/// </summary>
	public cFriend(bool bGuild = false)
	{
		if (bGuild==true)
		{
			pRaid = new cGuildTeam();
			pWar = new cGuildTeam();
		}
	}
	/// <summary>
	/// Resets identity and connection fields and stamps the last-seen date with the local time.
	/// Type, presence, chat history and guild fields are left as they are.
	/// </summary>
	public void Clear()
	{
		lUserSeq		= 0;
		strNick			= string.Empty;
		strCountry		= string.Empty;
		iEmblem			= 0;
		bConnectFlag	= false;
		dtDate			= System.DateTime.Now;
	}
	/// <summary>
	/// Drops the oldest line only once more than 50 are held, so the history stays at 51 lines at
	/// most.
	/// </summary>
	public void AddChat(string strChat)
	{
	    if (lstChat.Count > 50)
		{
			lstChat.RemoveAt(0);
		}
		lstChat.Add(strChat);
	}
}
