/*
 * Describes one playable character: identity, attack and UI types, skins, per-slot attack timing
 * lists, skills, a nested stStatus, and masked dash, combo, charge, missile and fury values. The
 * masked properties store the value plus a CDefine offset and subtract it on read, so they start
 * at zero like the card stats. Two lookups read the timing lists by slot and fall back to 0. The
 * static Gender2 tests a character and skin id pair against fixed id lists. The e_Character enum
 * numbers the characters, mostly by declaration order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using ScottGarland;

public class	stCharacterInfo
{
	public						e_Character							eCharacter;
	public						int									iIndex;
	public						int									iOrder;
	public						string								strName;
	public						stCardInfo.e_AttackType				eAttackType;
	public						e_Gender							eGender;
	public						e_Gender							eGender2;
	public						stCardInfo.e_AttackType				eUIType;
	public						stCardInfo.e_TankDeal				eTankDeal;
	public						int									iCodeTankDeal;
	public						int									iCodeGet;
	/// <summary>
	/// Explicitly null until a dictionary is assigned, so readers must test it before a lookup.
	/// </summary>
	public						Dictionary<int, stSkin>				dicSkin		= null;
	public						bool								bActive;
	public						float								fAttackAfterDelay;
	/// <summary>
	/// These two lists are indexed by attack slot through the Get methods below, which tolerate a
	/// null or short list.
	/// </summary>
	public						List<float>							lstAttackStartDecisionTime;
	public						List<float>							lstAttackEndDecisionTime;
	public						string								strIcon;
	public						string								strIMapcon;
	public						List<string>						lstSkill;
	/// <summary>
	/// This is a class reference with no initializer, so it is null until a stStatus is assigned,
	/// and reading through it before then throws NullReferenceException.
	/// </summary>
	public						stStatus							sStatus;
	public						int									iCodeName;
	public						float								fScale;
	public						float								fShadowScale;
	public						byte								btMinimunRank;
	public						byte								btMaxRank;
	public						string								strLinkCost;
	public						string								strFurySound;
	public						string								strFurySound2;
	public						bool								bDashAttack;
	public						e_ChargeType						eChargeType;
	public						int									iCharacterItem;
	public						int									iCharacterPart;
	public						int									iLuckyItem1;
	public						int									iLuckyItem2;

	#region	ANTI_CHEAT
	/// <summary>
	/// The field holds CDefine.ANTI_CHEAT_F plus the value, and the getter subtracts it. A new
	/// instance reads 0, and float rounding applies to the round trip.
	/// </summary>
	float						m_fDashRange				= CDefine.ANTI_CHEAT_F;
	public float				fDashRange
	{
		get	{ return m_fDashRange - CDefine.ANTI_CHEAT_F; }
		set	{ m_fDashRange		= CDefine.ANTI_CHEAT_F + value; }
	}
	/// <summary>
	/// Byte stats are computed in int and cast back, wrapping modulo 256, so any byte value set
	/// here reads back unchanged.
	/// </summary>
	byte						m_btComboCount				= CDefine.ANTI_CHEAT_BT;
	public byte					btComboCount
	{
		get	{ return (byte)(m_btComboCount - CDefine.ANTI_CHEAT_BT); }
		set	{ m_btComboCount	= (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}
	byte						m_btChargeMax				= CDefine.ANTI_CHEAT_BT;
	public byte					btChargeMax
	{
		get	{ return (byte)(m_btChargeMax - CDefine.ANTI_CHEAT_BT); }
		set	{ m_btChargeMax		= (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}
	float						m_fChargeCoolTime			= CDefine.ANTI_CHEAT_F;
	public float				fChargeCoolTime
	{
		get	{ return m_fChargeCoolTime - CDefine.ANTI_CHEAT_F; }
		set	{ m_fChargeCoolTime	= CDefine.ANTI_CHEAT_F + value; }
	}
	/// <summary>
	/// Each of the eight missile indices has its own masked field, so each must be set separately;
	/// an unset one reads 0.
	/// </summary>
	int							m_iMissileIndex				= CDefine.ANTI_CHEAT_I;
	public int					iMissileIndex
	{
		get	{ return m_iMissileIndex - CDefine.ANTI_CHEAT_I; }
		set	{ m_iMissileIndex	= CDefine.ANTI_CHEAT_I + value; }
	}
	int							m_iMissileIndex2			= CDefine.ANTI_CHEAT_I;
	public int					iMissileIndex2
	{
		get	{ return m_iMissileIndex2 - CDefine.ANTI_CHEAT_I; }
		set	{ m_iMissileIndex2	= CDefine.ANTI_CHEAT_I + value; }
	}
	int							m_iMissileIndex3			= CDefine.ANTI_CHEAT_I;
	public int					iMissileIndex3
	{
		get	{ return m_iMissileIndex3 - CDefine.ANTI_CHEAT_I; }
		set	{ m_iMissileIndex3	= CDefine.ANTI_CHEAT_I + value; }
	}
	int							m_iMissileIndex4			= CDefine.ANTI_CHEAT_I;
	public int					iMissileIndex4
	{
		get	{ return m_iMissileIndex4 - CDefine.ANTI_CHEAT_I; }
		set	{ m_iMissileIndex4	= CDefine.ANTI_CHEAT_I + value; }
	}
	int							m_iMissileIndex5			= CDefine.ANTI_CHEAT_I;
	public int					iMissileIndex5
	{
		get	{ return m_iMissileIndex5 - CDefine.ANTI_CHEAT_I; }
		set	{ m_iMissileIndex5	= CDefine.ANTI_CHEAT_I + value; }
	}
	int							m_iMissileIndex6			= CDefine.ANTI_CHEAT_I;
	public int					iMissileIndex6
	{
		get	{ return m_iMissileIndex6 - CDefine.ANTI_CHEAT_I; }
		set	{ m_iMissileIndex6	= CDefine.ANTI_CHEAT_I + value; }
	}
	int							m_iMissileIndex7			= CDefine.ANTI_CHEAT_I;
	public int					iMissileIndex7
	{
		get	{ return m_iMissileIndex7 - CDefine.ANTI_CHEAT_I; }
		set	{ m_iMissileIndex7	= CDefine.ANTI_CHEAT_I + value; }
	}
	int							m_iMissileIndex8			= CDefine.ANTI_CHEAT_I;
	public int					iMissileIndex8
	{
		get	{ return m_iMissileIndex8 - CDefine.ANTI_CHEAT_I; }
		set	{ m_iMissileIndex8	= CDefine.ANTI_CHEAT_I + value; }
	}
	float						m_fChargeFuryAttack			= CDefine.ANTI_CHEAT_F;
	public float				fChargeFuryAttack
	{
		get	{ return m_fChargeFuryAttack - CDefine.ANTI_CHEAT_F; }
		set	{ m_fChargeFuryAttack= CDefine.ANTI_CHEAT_F + value; }
	}
	float						m_fChargeFuryHit			= CDefine.ANTI_CHEAT_F;
	public float				fChargeFuryHit
	{
		get	{ return m_fChargeFuryHit - CDefine.ANTI_CHEAT_F; }
		set	{ m_fChargeFuryHit	= CDefine.ANTI_CHEAT_F + value; }
	}
	float						m_fChargeFurySkill			= CDefine.ANTI_CHEAT_F;
	public float				fChargeFurySkill
	{
		get	{ return m_fChargeFurySkill - CDefine.ANTI_CHEAT_F; }
		set	{ m_fChargeFurySkill= CDefine.ANTI_CHEAT_F + value; }
	}
	#endregion

	/// <summary>
	/// Both eGender and eGender2 use this enum.
	/// </summary>
	public enum					e_Gender
	{
		none = 0,
		male,
		female,
	}

	public enum					e_ChargeType
	{
		none	= 0,
		one,
		total,
	}

	/// <summary>
	/// Values before azit are implicit: lucy is 0, sparta 42 and tob 48. Inserting a member in the
	/// middle shifts the value of every later entry up to tob.
	/// </summary>
	public enum					e_Character
	{
		lucy		= 0,
		crow,
		freyja,
		jcob,
		slimemong,
		irene,
		huma,
		pica,
		xiao,
		shura,
		jin,
		dubhe,
		merak,
		fekda,
		alcarid,
		megrez,
		aliots,
		mizar,
		gang,
		dami,
		jaina,
		sera,
		slimemong_flower,
		slimemong_fun,
		slimemong_angry,
		slimemong_agent,
		irene_korea,
		mike,
		engi,
		mari,
		kayla,
		violet,
		candy,
		cherry,
		ginger,
		robot,
		keres,
		ashe,
		fighter,
		assasin,
		duel,
		hammer,
		sparta,
		// Hunters named by callers, counting on after sparta.
		senshi,
		mystic,
		griffon,
		silverWing,
		cali,
		tob,
		/// <summary>
		/// Pinned at 99, so entries added before it do not move it, and 49 to 98 stay unnamed.
		/// </summary>
		azit		= 99,
		/// <summary>
		/// Explicitly 101, so the guild entries take 101 to 104 regardless of earlier changes, and
		/// 100 has no name.
		/// </summary>
		guild_sword	= 101,
		guild_lancer,
		guild_archar,
		guild_wizard,
	}

						/// <summary>
						/// Returns the start time for a slot, or 0 when the list is null or iSlot
						/// is at or past its end. With three entries, slot 2 returns the third and
						/// slot 3 returns 0. A negative iSlot passes the bound check and makes the
						/// List indexer throw ArgumentOutOfRangeException.
						/// </summary>
						public					float					GetAttackStartDecisionTime				(int iSlot)
						{
							if(lstAttackStartDecisionTime == null)
								return 0;
							if(iSlot < lstAttackStartDecisionTime.Count)
							{
								return lstAttackStartDecisionTime[iSlot];
							}
							return 0;
						}

						/// <summary>
						/// This mirrors the start lookup on the end list. The two lists are checked
						/// independently, so a slot can have a start time yet get 0 for its end.
						/// </summary>
						public					float					GetAttackEndDecisionTime				(int iSlot)
						{
							if(lstAttackEndDecisionTime == null)
								return 0;
							if(iSlot < lstAttackEndDecisionTime.Count)
							{
								return lstAttackEndDecisionTime[iSlot];
							}
							return 0;
						}

						/// <summary>
						/// Returns true only for the listed skin ids of huma, dubhe, ashe and
						/// fighter; any other character, or an unlisted skin, gives false. Each id
						/// list belongs to one character, so huma with 1062 gives true, while dubhe
						/// with 1062 gives false.
						/// </summary>
						public static bool				Gender2(e_Character eCharacter, int iSkin)
						{
							if(eCharacter == e_Character.huma)
							{
								if(iSkin == 1061 || iSkin == 1062 || iSkin == 1063 || iSkin == 1064 || iSkin == 1065 || iSkin == 1066)
									return true;
							}
							else if(eCharacter == e_Character.dubhe)
							{
								if(iSkin == 1112 || iSkin == 1113)
									return true;
							}
							else if(eCharacter == e_Character.ashe)
							{
								if(iSkin == 1372)
									return true;
							}
							else if(eCharacter == e_Character.fighter)
							{
								if(iSkin == 1383)
									return true;
							}
							return false;
						}
}
