/*
 * Holds one skill's table data: its id from e_Type, how it is triggered, cooldown and cost
 * numbers, passive values, effect and sound names, text codes and per-level entries. Numeric
 * values sit in private fields offset by a CDefine.ANTI_CHEAT_* constant. Properties remove that
 * offset on read and add it on write. Three methods turn a skill power into a bonus by splitting
 * it into a base part and a mastery part. The base part is capped at 9 levels, or 19 for the azit
 * character, and the mastery part covers the rest; each part is multiplied by its own per-level
 * rate.
 */
using System.Collections.Generic;

public class stSkillInfo
{
	/// <summary>
	/// Values are explicit, and most characters get a block of ten whose ones digit matches the
	/// number in the member name, e.g. crow3_HolyCross = 13 and jin6_Baldo = 106.
	/// </summary>
	public enum e_Type
	{
		none,

		/// <summary>
		/// none is 0 and the first skill starts at 1, so an unset eType never matches a real skill.
		/// </summary>
		luci1_TripleShockWave = 1,
		luci2_HurricaneCutter = 2,
		luci3_DiveCrash = 3,
		luci4_WindBlade = 4,
		luci5_ChainDrive = 5,
		luci6_GuardianRush = 6,
		luci7_Attribute = 7,

		crow1_Flare = 11,
		crow2_Flurry = 12,
		crow3_HolyCross= 13,
		crow4_Napalm = 14,
		crow5_EvasionShoot = 15,
		crow6_CastNet = 16,
		crow7_Attribute = 17,
		
		freyja1_WrathOfGod = 21,
		freyja2_VengeanceOfGod = 22,
		freyja3_JudgementOfGod = 23,
		freyja4_ThunderOfGod = 24,
		freyja5_ArrowShower = 25,
		freyja6_FlyFireShoot = 26,
		freyja7_Attribute = 27,

		jcob1_GigaStraight = 31,
		jcob2_NoPainNoGain = 32,
		jcob3_StepBackSurprise = 33,
		jcob4_FlickerJab = 34,
		jcob5_TyphoonUpper = 35,
		jcob6_CounterUpperCut = 36,
		jcob7_Attribute = 37,
		jcob8_DempseyRoll = 38,

		slimemong1_Tackle = 41,
		slimemong2_Beam = 42,
		slimemong3_BodyPress = 43,
		slimemong4_Rush = 44,
		slimemong5_Fire = 45,
		slimemong6_Impact = 46,
		slimemong7_Attribute = 47,
		slimemong8_Ranger = 48, // 슬라임 멍 궁

		irene1_IceBall = 51,
		irene2_ForceField = 52,
		irene3_Meteor = 53,
		irene4_IceBeam = 54,
		irene5_FireWall = 55,
		irene6_Blizzard = 56,
		irene7_MagicShield = 57,

		huma1_ShadowCutter = 61,
		huma2_ExplosionKnife = 62,
		huma3_ElectricRun = 63,
		huma4_Illusion = 64,
		huma5_FireKnife = 65,
		huma6_SpiralRush = 66,
		huma7_Attribute = 67,

		pica1_TrickShot = 71,
		pica2_DotgeAndShoot = 72,
		pica3_SmokeOnTheField = 73,
		pica4_GunAway = 74,
		pica5_KillersStep = 75,
		pica6_DeadManFlight = 76,
		pica7_Attribute = 77,

		/// <summary>
		/// xiao and shura carry only numbers in their names, with the 7 slot marked as the
		/// attribute entry.
		/// </summary>
		xiao1 = 81,
		xiao2 = 82,
		xiao3 = 83,
		xiao4 = 84,
		xiao5 = 85,
		xiao6 = 86,
		xiao7_Attribute = 87,

		shura1 = 91,
		shura2 = 92,
		shura3 = 93,
		shura4 = 94,
		shura5 = 95,
		shura6 = 96,
		shura7_Attribute = 97,

		jin1_Arang = 101,
		jin2_Biyun = 102,
		jin3_GerHap = 103,
		jin4_GiBaek = 104,
		jin5_FokFung = 105,
		jin6_Baldo = 106,
		jin7_Attribute = 107,


		/// <summary>
		/// From here many blocks fill only some of their ten slots, leaving numbers such as 114 to
		/// 116 unused.
		/// </summary>
		dubhe1 = 111,
		dubhe2 = 112,
		dubhe3 = 113,

		/// <summary>
		/// dubhe has two members named with 7, at 117 and 118, so the name digit and the ones digit
		/// differ for the second.
		/// </summary>
		dubhe7_Die = 117,
		dubhe7_Resurrection = 118,

		merak1 = 121,
		merak2 = 122,
		merak7_Attribute = 127,
		merak8_slow = 128,

		fekda1 = 131,
		fekda2 = 132,
		fekda7_Heal = 137,
		fekda7_Drunk = 138,

		alcarid1 = 141,
		alcarid2 = 142,
		alcarid7_Arrogance = 147,
		alcarid8_forcefield = 148,

		megrez1 = 151,
		megrez2 = 152,
		megrez7_Concentrate = 157,
		megrez8_ArrowShower = 158, //fury

		aliots1 = 161,
		aliots2 = 162,
		aliots7_Guardian = 167,
		aliots8_JusticeStorm = 168, //fury

		mizar1 = 171,
		mizar2 = 172,
		mizar7 = 177, //attribute
		mizar8_Sazahu = 178, //fury

		gang1 = 181,
		gang2 = 182,
		gang7_MagicShield = 187, //attribute

		gang8 = 188, 
		//탤런트

		dami1 = 191,
		dami2 = 192,
		dami7 = 197,	//attribute
		dami8 = 198,
		//기쁨

		jaina1 = 201,
		jaina2 = 202,
		jaina7_Excite = 207, //attribute
		//기술특화

		sera1 = 211,
		sera2 = 212,
		sera7_Talent = 217, //attribute
		//기술특화


		slimemong_flower1 = 221,
		slimemong_flower2 = 222,

		slimemong_fun1 = 231,
		slimemong_fun2 = 232,

		slimemong_angry1 = 241,
		slimemong_angry2 = 242,

		slimemong_agent1 = 251,
		slimemong_agent2 = 252,

		yura1 = 261,
		yura2 = 262,

		mike1 = 271,
		mike2 = 272,
		mike7 = 277,	//attribute

		engi1 = 281,
		engi2 = 282,
		engi7 = 287,	//attribute

		mari1 = 291,
		mari2 = 292,
		mari7 = 297,	//attribute

		kayla1 = 301,
		kayla2 = 302,
		kayla7 = 307,	//attribute
		kayla8 = 308,	//fury

		violet1 = 311,
		violet2 = 312,
		violet7 = 317,	//attribute

		candy1 = 321,
		candy2 = 322,
		candy7 = 327,	//attribute

		cherry1 = 331,
		cherry2 = 332,
		cherry7 = 337,	//attribute

		ginger1 = 341,
		ginger2 = 342,
		ginger7 = 347,	//attribute
		ginger8 = 348,	//fury

		robot1 = 351,
		robot2 = 352,
		robot7 = 357,	//attribute
		robot8 = 358,	//fury

		keres1 = 361,
		keres2 = 362,
		keres7 = 367,	//attribute
		keres8 = 368,	//fury

		ashe1 = 371,
		ashe2 = 372,
		ashe7 = 377,	//attribute
		ashe8 = 378,	//fury

		fighter1 = 381,
		fighter2 = 382,
		fighter6 = 386,
		fighter7 = 387, //attribute
		fighter8 = 388,	//fury

		/// <summary>
		/// assassin and duel take 389 to 396 right after fighter8, outside the block-of-ten layout,
		/// so new members nearby must avoid those numbers.
		/// </summary>
		assassin1 = 389,
		assassin2 = 390,
		assassin3 = 391,
		assassin4 = 392,
		//그림자

		duel1 = 393,
		duel2 = 394,
		duel3 = 395,
		duel4 = 396,
		//칼잡이

		hammer1 = 411,
		hammer2 = 412,
		hammer6 = 416,
		hammer7 = 417,
		hammer8 = 418,	//fury
		//망치

		sparta1 = 421,
		sparta2 = 422,
		sparta3 = 423,
		sparta4 = 424,

		/// <summary>
		/// The shared fury explosion skills sit at 9001 to 9004, apart from every character block.
		/// </summary>
		common3_fury_explosion_tankPhysics = 9001,
		common3_fury_explosion_tankMagic = 9002,
		common3_fury_explosion_dealerPhysics = 9003,
		common3_fury_explosion_dealerMagic = 9004,

		/// <summary>
		/// azit1 sits alone at 9991, far from the numbered character blocks.
		/// </summary>
		azit1 = 9991,
	}
	/// <summary>
	/// Values are implicit, from none = 0 through stune = 14, so inserting a member renumbers
	/// everything after it.
	/// </summary>
	public enum e_InvokeType
	{
		none,
		cooltime,
		attackpercent, //갯수
		hitpercent,
		attackMotion,
		skillafter, //attribute 후의 skill
		fury,
		attribute,
		passive, //attribute
		die,
		stageStart,
		dieTeam,
		hitStateTime,
		allattack, //소환 + 패시브
		stune, //기절
	}

	public e_Type eType;
	public e_InvokeType eInvokeType;
	public bool bDirectUse;

	public string strName;

	/// <summary>
	/// Each private m_ field holds its value plus the CDefine.ANTI_CHEAT_* constant of its type and
	/// starts at that constant, so its property reads 0 until it is set; unlike stMapInfo.iIndex,
	/// the skill index is stored this way too.
	/// </summary>
	private int m_iIndex = CDefine.ANTI_CHEAT_I;
	private float m_fCoolTime = CDefine.ANTI_CHEAT_F;
	private float m_fInvokePercent = CDefine.ANTI_CHEAT_F;	//기본 발동될 확률
	private float m_fInvokePercentIncrease = CDefine.ANTI_CHEAT_F;
	private float m_fInvokePercentIncreaseMastery = CDefine.ANTI_CHEAT_F;

	// 소환스킬 발동시 소환하는 소환스킬
	private int m_iInvokeSkill = CDefine.ANTI_CHEAT_I;
	private float m_fNeedFury = CDefine.ANTI_CHEAT_F;

	private float m_fNeedAttribute = CDefine.ANTI_CHEAT_F;
	private float m_fChargeAttribute = CDefine.ANTI_CHEAT_F;// 차지 횟수/

	// 패시브 정보
	private float m_fWeaponPer = CDefine.ANTI_CHEAT_F;
	private float m_fBaseValue = CDefine.ANTI_CHEAT_F;
	private float m_fIncreaseValue = CDefine.ANTI_CHEAT_F;
	private float m_fIncreaseValueMastery = CDefine.ANTI_CHEAT_F;
	private byte m_btMaxLevel = CDefine.ANTI_CHEAT_BT;

	public string strLinkCost;

	private float m_fStartEffectDuration = CDefine.ANTI_CHEAT_F;

	public bool bTeamValue;
	public string strIcon;
	public string strStartEffect;
	public string strStartEffectPosition;
	public float fStartSoundDelay;
	public string strStartSound;
	public string strStartSound2;
	public string strArrowEffect;

	public int iNameCode; //code
	public int iSkillCode; //code
	public int iTypeCode; //code
	public int iCodeOption; //code
	public int iCodeOption2; //code

	public List<stSkillLevel> lstLevel;
	public bool bBuffType;

	public int iIndex
	{
		get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
		set
		{
			m_iIndex = CDefine.ANTI_CHEAT_I + value;
		}
	}
	/// <summary>
	/// Float offsets are added and removed in float arithmetic, so a value read back can differ
	/// from the one written by rounding, more so when the offset is large next to the value.
	/// </summary>
	public float fCoolTime
	{
		get { return m_fCoolTime - CDefine.ANTI_CHEAT_F; }
		set
		{
			m_fCoolTime = CDefine.ANTI_CHEAT_F + value;
		}
	}
	public float fInvokePercent
	{
		get { return m_fInvokePercent - CDefine.ANTI_CHEAT_F; }
		set
		{
			m_fInvokePercent = CDefine.ANTI_CHEAT_F + value;
		}
	}
	public float fInvokePercentIncrease
	{
		get { return m_fInvokePercentIncrease - CDefine.ANTI_CHEAT_F; }
		set
		{
			m_fInvokePercentIncrease = CDefine.ANTI_CHEAT_F + value;
		}
	}
	public float fInvokePercentIncreaseMastery
	{
		get { return m_fInvokePercentIncreaseMastery - CDefine.ANTI_CHEAT_F; }
		set
		{
			m_fInvokePercentIncreaseMastery = CDefine.ANTI_CHEAT_F + value;
		}
	}
	public int iInvokeSkill
	{
		get { return m_iInvokeSkill - CDefine.ANTI_CHEAT_I; }
		set
		{
			m_iInvokeSkill = CDefine.ANTI_CHEAT_I + value;
		}
	}
	public float fNeedFury
	{
		get { return m_fNeedFury - CDefine.ANTI_CHEAT_F; }
		set
		{
			m_fNeedFury = CDefine.ANTI_CHEAT_F + value;
		}
	}
	public float fNeedAttribute
	{
		get { return m_fNeedAttribute - CDefine.ANTI_CHEAT_F; }
		set
		{
			m_fNeedAttribute = CDefine.ANTI_CHEAT_F + value;
		}
	}
	public float fChargeAttribute
	{
		get { return m_fChargeAttribute - CDefine.ANTI_CHEAT_F; }
		set
		{
			m_fChargeAttribute = CDefine.ANTI_CHEAT_F + value;
		}
	}
	public float fWeaponPer
	{
		get { return m_fWeaponPer - CDefine.ANTI_CHEAT_F; }
		set
		{
			m_fWeaponPer = CDefine.ANTI_CHEAT_F + value;
		}
	}
	public float fBaseValue
	{
		get { return m_fBaseValue - CDefine.ANTI_CHEAT_F; }
		set
		{
			m_fBaseValue = CDefine.ANTI_CHEAT_F + value;
		}
	}
	public float fIncreaseValue
	{
		get { return m_fIncreaseValue - CDefine.ANTI_CHEAT_F; }
		set
		{
			m_fIncreaseValue = CDefine.ANTI_CHEAT_F + value;
		}
	}
	public float fIncreaseValueMastery
	{
		get { return m_fIncreaseValueMastery - CDefine.ANTI_CHEAT_F; }
		set
		{
			m_fIncreaseValueMastery = CDefine.ANTI_CHEAT_F + value;
		}
	}
	/// <summary>
	/// The byte casts wrap modulo 256, so any byte written reads back unchanged.
	/// </summary>
	public byte btMaxLevel
	{
		get { return (byte)(m_btMaxLevel - CDefine.ANTI_CHEAT_BT); }
		set
		{
			m_btMaxLevel = (byte)(CDefine.ANTI_CHEAT_BT + value);
		}
	}
	public float fStartEffectDuration
	{
		get { return m_fStartEffectDuration - CDefine.ANTI_CHEAT_F; }
		set
		{
			m_fStartEffectDuration = CDefine.ANTI_CHEAT_F + value;
		}
	}

	/// <summary>
	/// Returns the invoke chance bonus for a skill power: each level up to the cap adds
	/// fInvokePercentIncrease, and each level past it adds fInvokePercentIncreaseMastery.
	/// </summary>
	public float GetInvokePercentIncrease(stCharacterInfo.e_Character eCharacter, int iSkillPower)
	{
		// Power 0 returns 0 at once; a negative power skips both caps and yields level times
		// fInvokePercentIncrease, a negative bonus when that rate is positive.
		if (iSkillPower == 0)
			return 0f;

		int _iLevel = iSkillPower;
		int _iLevel2 = 0;
		// The 9 and 19 caps are written out separately in each of the three methods, so changing
		// one means editing all three.
		if (eCharacter == stCharacterInfo.e_Character.azit)
		{
			// For azit, power 25 splits into 19 base levels and 6 mastery levels.
			if (iSkillPower > 19)
			{
				_iLevel = 19;
				_iLevel2 = iSkillPower - 19;
			}
		}
		else
		{
			// For any other character, power 12 splits into 9 base and 3 mastery levels, giving 9
			// * fInvokePercentIncrease + 3 * fInvokePercentIncreaseMastery.
			if (iSkillPower > 9)
			{
				_iLevel = 9;
				_iLevel2 = iSkillPower - 9;
			}
		}
		return _iLevel * fInvokePercentIncrease + _iLevel2 * fInvokePercentIncreaseMastery;
	}
	/// <summary>
	/// Same split as GetInvokePercentIncrease, but each mastery level counts 4.2 times as much;
	/// below the cap both methods return the same value.
	/// </summary>
	public float GetInvokePercentIncrease2(stCharacterInfo.e_Character eCharacter, int iSkillPower)
	{
		if (iSkillPower == 0)
			return 0f;

		int _iLevel = iSkillPower;
		int _iLevel2 = 0;
		if (eCharacter == stCharacterInfo.e_Character.azit)
		{
			if (iSkillPower > 19)
			{
				_iLevel = 19;
				_iLevel2 = iSkillPower - 19;
			}
		}
		else
		{
			if (iSkillPower > 9)
			{
				_iLevel = 9;
				_iLevel2 = iSkillPower - 9;
			}
		}
		// Power 12 for a non-azit character gives 9 * fInvokePercentIncrease + 3 * 4.2 = 12.6
		// times fInvokePercentIncreaseMastery.
		return _iLevel * fInvokePercentIncrease + _iLevel2 * fInvokePercentIncreaseMastery * 4.2f;
	}
	/// <summary>
	/// Same split applied to the passive values: base levels use fIncreaseValue and the levels past
	/// the cap use fIncreaseValueMastery.
	/// </summary>
	public float GetIncrease(stCharacterInfo.e_Character eCharacter, int iSkillPower)
	{
		if (iSkillPower == 0)
			return 0f;

		int _iLevel = iSkillPower;
		int _iLevel2 = 0;
		if (eCharacter == stCharacterInfo.e_Character.azit)
		{
			if (iSkillPower > 19)
			{
				_iLevel = 19;
				_iLevel2 = iSkillPower - 19;
			}
		}
		else
		{
			if (iSkillPower > 9)
			{
				_iLevel = 9;
				_iLevel2 = iSkillPower - 9;
			}
		}
		// Up to the cap there is no mastery part, so power 5 for a non-azit character gives 5 *
		// fIncreaseValue.
		return _iLevel * fIncreaseValue + _iLevel2 * fIncreaseValueMastery;
	}
}
