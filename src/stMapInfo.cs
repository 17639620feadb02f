/*
 * Holds one stage's table data: location numbers, category and type, rewards, limits, monsters,
 * drops and recommended hunters, mostly as public fields set by outside code. Many numeric values
 * are kept in private fields offset by a CDefine.ANTI_CHEAT_* constant. They are read and written
 * only through properties that subtract or add that constant. A few query methods classify the
 * stage. GetMileaseItem adds a random number of points to a per-grade point item and turns them
 * into group items each time the user's count of that item passes a cap taken from item data.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 맵 정보
/// </summary>
public class stMapInfo
{
	/// <summary>
	/// normal is an alias of hunt, so both have value 0 and a switch cannot list them as separate
	/// cases.
	/// </summary>
	public enum e_Category
	{
		hunt,
		dungeon,
		boss,
		// The hunt stages (the first-hunt list is filled from them).
		normal = hunt,
	}
	/// <summary>
	/// none is 0, the value an unset field of this type holds.
	/// </summary>
	public enum e_GoCondition
	{
		none,
		male,
		female,
		melee,
		range,
	}

	/// <summary>
	/// Values are implicit and run from none = 0 upward, so inserting a member renumbers every
	/// later one; max's value equals the number of members before it.
	/// </summary>
	public enum e_Type
	{
		none,
		normal,
		hard,
		day_of_week,
		infinity,
		challenge,	// 무한 도전
		boss,
		mirror,
		pvp,
		illusion,
		gold,
		exp,
		time,		// 도울 쉬는 시간
		tournament,
		rotation,
		chaos,	// 대혼란
		guild_raid,
		guild_war,	//길드 전쟁
		guild_coop,	//길드 협동전
		guild_newraid, //길드 레이드
		max,
	}

	public int iIndex;

	public string strName;
	/// <summary>
	/// Each private m_ field stores its logical value plus the matching CDefine.ANTI_CHEAT_*
	/// constant and starts at that constant, so a property using the same constant reads 0 until it
	/// is written; read and write these fields only through their paired property.
	/// </summary>
	private int m_iHonorStage		= CDefine.ANTI_CHEAT_I;		// 스테이지 명예치
	private int m_iHonorArea		= CDefine.ANTI_CHEAT_I;		// 지역     명예치
	private ushort m_usStatue	= CDefine.ANTI_CHEAT_US;	// 예상 소모 체력 ( 스테이지1이면 statue 1 ) ex) 7-1 => statue 71

	public ushort usZoneNo;											//지역
	public ushort usMapNo;
	public ushort usSubNo;
	public int iCondition;
	public int iOpenMap;
	public string strMapFile;

	public e_Category eCategory;	// 헌팅, 던전, 보스
	public e_Type eType;			// 일반, 하드, 데이, 인피니티
	public e_GoCondition eGoCondition;
	private ushort m_usCash = CDefine.ANTI_CHEAT_US;

	public int iCalcOrderZoneMapSubNo;	// 진행 순서 판단을 위한 (Zone_Map_Sub) 숫자

	public List<string> lstBGM;	// bgm

	public CGlobalUI.E_DIFFICULT eDifficult;

	public int iCodeName;				// 언어Code
	public int iCodeContinent;			// 언어Code
	public int iCodeArea;				// 언어Code

	public int iCodeExplain;		// 스테이지 보상 설명

	public bool bBossStage;
	public bool bHunterRank;		// 헌터레벨 보상유무
	public bool bEventMonster;
	public bool bRelic;
	private ushort m_usRound = CDefine.ANTI_CHEAT_US;

	private int m_iRewardGoldMin = CDefine.ANTI_CHEAT_I;	// 클리어 골드보상1
	private int m_iRewardGoldMax = CDefine.ANTI_CHEAT_I; // 클리어 골드보상2
	private byte m_btContinue = CDefine.ANTI_CHEAT_BT;	// 일반 몬스터 처치시 증가 횟수

	private int m_iStageExp = CDefine.ANTI_CHEAT_I;		// 클리어 대장장이 exp
	private int m_iStageGold = CDefine.ANTI_CHEAT_I;		// 클리어 골드
	private int m_iHunterExp = CDefine.ANTI_CHEAT_I;		// 클리어 헌터  exp

	private byte m_btWinEnergy = CDefine.ANTI_CHEAT_BT;	// 승리 보상 에너지
	private byte m_btLoseEnergy = CDefine.ANTI_CHEAT_BT;	// 패배 보상 에너지

	public List<int> lstDropItem;

	public List<string> lstMonsterBoss;				// 보스
	public List<string> lstMonsterNormal;			// 일반 몬스터 (등장순시 Index 순)

	private byte m_btTryCount = CDefine.ANTI_CHEAT_BT;	//입장권 몇 번 먹는지

	public List<int> lstRecommend;						// 추천 헌터
	private short m_sLimitRank = CDefine.ANTI_CHEAT_S;	// 제한 레벨
	private byte m_btLimitPlayer = CDefine.ANTI_CHEAT_BT;// 제한 인원

	public void OnDestroy()
	{
	}

	public void Init()
	{
	}

	public bool IsTutorial()
	{
		// Only zone 1, map 0 counts, whatever usSubNo holds, so every sub stage of that map is a
		// tutorial.
		return usZoneNo == 1 && usMapNo == 0;
	}
	public bool IsPVP()
	{
		// Four types count as PVP: pvp, tournament, chaos and guild_war; guild_raid, guild_coop
		// and guild_newraid do not.
		return eType == e_Type.pvp || eType == e_Type.tournament || eType == e_Type.chaos || eType == e_Type.guild_war;
	}
	public bool IsRecommandHunter(int iCharacter)
	{
		// A null list gives false; otherwise a linear scan returns true at the first equal
		// character id.
		if (lstRecommend != null)
			for (int i = 0; i < lstRecommend.Count; i++)
				if (lstRecommend[i] == iCharacter)
					return true;
		return false;
	}

	/// <summary>
	/// The ushort casts make the offset arithmetic wrap modulo 65536, so any ushort written reads
	/// back unchanged.
	/// </summary>
	public ushort usStatue
	{
		get { return (ushort)(m_usStatue - CDefine.ANTI_CHEAT_US); }
		set
		{
			m_usStatue = (ushort)(CDefine.ANTI_CHEAT_US + value);
		}
	}

	public ushort usCash
	{
		get { return (ushort)(m_usCash - CDefine.ANTI_CHEAT_US); }
		set
		{
			m_usCash = (ushort)(CDefine.ANTI_CHEAT_US + value);
		}
	}
	/// <summary>
	/// Int offsets are added and subtracted in the default unchecked context, so a sum that
	/// overflows on write wraps back on read.
	/// </summary>
	public int iHonorStage
	{
		get { return m_iHonorStage - CDefine.ANTI_CHEAT_I; }
		set
		{
			m_iHonorStage = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public int iHonorArea
	{
		get { return m_iHonorArea - CDefine.ANTI_CHEAT_I; }
		set
		{
			m_iHonorArea = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public ushort usRound
	{
		get { return (ushort)(m_usRound - CDefine.ANTI_CHEAT_US); }
		set
		{
			m_usRound = (ushort)(CDefine.ANTI_CHEAT_US + value);
		}
	}

	public int iRewardGoldMin
	{
		get { return m_iRewardGoldMin - CDefine.ANTI_CHEAT_I; }
		set
		{
			m_iRewardGoldMin = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public int iRewardGoldMax
	{
		get { return m_iRewardGoldMax - CDefine.ANTI_CHEAT_I; }
		set
		{
			m_iRewardGoldMax = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public byte btContinue
	{
		get { return (byte)(m_btContinue - CDefine.ANTI_CHEAT_US); }
		set
		{
			m_btContinue = (byte)(CDefine.ANTI_CHEAT_US + value);
		}
	}

	public int iStageExp
	{
		get { return m_iStageExp - CDefine.ANTI_CHEAT_I; }
		set
		{
			m_iStageExp = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public int iStageGold
	{
		get { return m_iStageGold - CDefine.ANTI_CHEAT_I; }
		set
		{
			m_iStageGold = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public int iHunterExp
	{
		get { return m_iHunterExp - CDefine.ANTI_CHEAT_I; }
		set
		{
			m_iHunterExp = CDefine.ANTI_CHEAT_I + value;
		}
	}

	/// <summary>
	/// The byte casts wrap the offset arithmetic modulo 256, so any byte written reads back
	/// unchanged.
	/// </summary>
	public byte btWinEnergy
	{
		get { return (byte)(m_btWinEnergy - CDefine.ANTI_CHEAT_BT); }
		set
		{
			m_btWinEnergy = (byte)(CDefine.ANTI_CHEAT_BT + value);
		}
	}

	public byte btLoseEnergy
	{
		get { return (byte)(m_btLoseEnergy - CDefine.ANTI_CHEAT_BT); }
		set
		{
			m_btLoseEnergy = (byte)(CDefine.ANTI_CHEAT_BT + value);
		}
	}

	public byte btTryCount
	{
		get { return (byte)(m_btTryCount - CDefine.ANTI_CHEAT_BT); }
		set
		{
			m_btTryCount = (byte)(CDefine.ANTI_CHEAT_BT + value);
		}
	}

	/// <summary>
	/// The short casts wrap modulo 65536 in the same way, so negative ranks round-trip too.
	/// </summary>
	public short sLimitRank
	{
		get { return (short)(m_sLimitRank - CDefine.ANTI_CHEAT_S); }
		set
		{
			m_sLimitRank = (short)(CDefine.ANTI_CHEAT_S + value);
		}
	}

	public byte btLimitPlayer
	{
		get { return (byte)(m_btLimitPlayer - CDefine.ANTI_CHEAT_BT); }
		set
		{
			m_btLimitPlayer = (byte)(CDefine.ANTI_CHEAT_BT + value);
		}
	}

	/// <summary>
	/// Keyed by strings such as "u_min3" or "s_max3" built in GetMileaseItem; a null dictionary
	/// turns the point award off.
	/// </summary>
	public Dictionary<string, int> dicEquipMilease;
	/// <summary>
	/// Returns _dicItem unchanged whenever a setting is missing or zero; otherwise it changes the
	/// user's item counts as a side effect and may return a different dictionary.
	/// </summary>
	public Dictionary<int, int> GetMileaseItem(Dictionary<int, int> _dicItem, byte _btGrade, byte _btSmelt, CUserInfo _pUserInfo)
	{
		if (dicEquipMilease == null)
			return _dicItem;
		// Smelt 0 uses the u_ keys and any other smelt the s_ keys, suffixed with the grade: grade
		// 3, smelt 0 gives "u_min3" and "u_max3".
		string _strMin = (_btSmelt == 0 ? "u_min" : "s_min") + _btGrade;
		if (!dicEquipMilease.ContainsKey(_strMin))
			return _dicItem;
		string _strMax = (_btSmelt == 0 ? "u_max" : "s_max") + _btGrade;
		if (!dicEquipMilease.ContainsKey(_strMax))
			return _dicItem;

		// A range of 0 to 0 means this grade awards nothing.
		if (dicEquipMilease[_strMin] == 0 && dicEquipMilease[_strMax] == 0)
			return _dicItem;
		
		// The point item key is looked up by grade times ten plus smelt, e.g. grade 3, smelt 2
		// gives 32.
		int _iKey = _btGrade * 10 + _btSmelt;
		if (!CDefine.dicEquipPointKey.ContainsKey(_iKey))
			return _dicItem;
		int _iPointKey = CDefine.dicEquipPointKey[_iKey];
		CItemControl _pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		stEtcInfo _stMaxPoint = _pItemControl.GetEtcInfo(_iPointKey);
		// The etc info's iEtcTime is used as the point cap; a zero index or a zero cap stops here,
		// before any user data changes.
		if (_stMaxPoint.iIndex == 0)
			return _dicItem;
		if (_stMaxPoint.iEtcTime == 0)
			return _dicItem;

		// The award is min plus the random value modulo the range size: with min 2 and max 5 the
		// size is 4, so a random value of 7 gives 7 % 4 + 2 = 5.
		int _iPointCount = _pUserInfo.pShopSaveInfo.GetRandom(_iPointKey) % (dicEquipMilease[_strMax] - dicEquipMilease[_strMin] + 1);
		_iPointCount += dicEquipMilease[_strMin];
		// Clamping first means a count already above the cap is cut down to it, and only points
		// added by this call can push it over.
		if (_pUserInfo.GetItemCount(_iPointKey) > _stMaxPoint.iEtcTime)
			_pUserInfo.SetItemCount(_iPointKey, _stMaxPoint.iEtcTime);
		_pUserInfo.AddItem(_iPointKey, (ScottGarland.BigInteger)_iPointCount);

		// Each pass spends exactly the cap and grants one group item, and a count equal to the cap
		// is kept: cap 10, count 8 and award 5 give 13, then one item with 3 left.
		while (_pUserInfo.GetItemCount(_iPointKey) > _stMaxPoint.iEtcTime)
		{
			_pUserInfo.RemoveItem(_iPointKey, _stMaxPoint.iEtcTime);
			stGroupInfo _stGroup = _pItemControl.GetGroupItemAtGradeSmelt(_btGrade, _btSmelt);
			// GetGroupItem's result replaces _dicItem, so callers should take the returned
			// dictionary rather than rely on the one passed in.
			_dicItem = _pItemControl.GetGroupItem(_dicItem, _stGroup.iIndex, _stGroup.iIndex, (ScottGarland.BigInteger)1, false);
		}
		return _dicItem;
	}

	private int m_iFirstClearItem = CDefine.ANTI_CHEAT_I;	// 첫번째 클리어 보상 아이템
	public int iFirstClearItem
	{
		get { return m_iFirstClearItem - CDefine.ANTI_CHEAT_I; }
		set
		{
			m_iFirstClearItem = CDefine.ANTI_CHEAT_I + value;
		}
	}
	private int m_iFirstClearItemCount = CDefine.ANTI_CHEAT_I;// 첫번째 클리어 보상 아이템 개수
	public int iFirstClearItemCount
	{
		get { return m_iFirstClearItemCount - CDefine.ANTI_CHEAT_I; }
		set
		{
			m_iFirstClearItemCount = CDefine.ANTI_CHEAT_I + value;
		}
	}
}
