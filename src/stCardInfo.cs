/*
 * Describes one card-table entry. Public fields and nested enums cover kind, combat role,
 * targeting, AI and visuals, and a block of numeric stats sits behind masking properties. Each
 * masked property stores the value plus a CDefine offset in a private field and subtracts that
 * offset on read. The raw field in memory therefore never holds the logical value, while callers
 * still see it unchanged. The private fields start at the offset, so every masked stat reads as
 * zero until set. There is no loading logic here; callers fill the fields and read them back.
 */
using UnityEngine;
using System.Collections.Generic;
using ScottGarland;

public class	stCardInfo
{
	public					int						iIndex;
	public					bool					bCharacter;
	public					int						iCharacterIndex;
	public					int						iSkinIndex;
	public					int						iEventIndex;
	public					int						iSkillSet;
	public					int						iMonster;
	public					e_Type					eType;
	public					e_AttackType			eAttackType;
	public					e_Grade					eGrade;
	public					e_TankDeal				eTankDeal;
	public					e_PreAttack				ePreAttack;
	/// <summary>
	/// Both target fields share e_ObType, so each takes none, monster, player, Object or all
	/// independently of the other.
	/// </summary>
	public					e_ObType				eObType;
	public					e_ObType				eObAttackType;
	public					bool					bRushSkillPass;
	public					bool					bBodyHit;
	public					string					strName;
	public					short					sLevel;
	public					string					strModelFile;
	public					byte					btDirectionCheck;
	/// <summary>
	/// Has no initializer, so it is null on a new instance until a dictionary is assigned.
	/// </summary>
	public					Dictionary<string, List<string>>	dicTexturePart;
	public					string					strDieEffect;
	public					int						iCodeName;
	public					bool					bRegistDestruct;
	public					bool					bClick;
	public					e_Color					eColor;
	public					e_Obstacle				eObstacle;
	public					e_AttackAI				eAttackAI;
	public					e_QTE					eQTE;
	public					float					fHittedMotionSpeed;
	public					ushort					usLink;
	public					float					fAttackStartDecisionTime;
	public					float					fAttackEndDecisionTime;

	/// <summary>
	/// Values are implicit, so monster is 0, mercenary 1 and Object 2; inserting a member shifts
	/// the ones after it.
	/// </summary>
	public enum				e_Type
	{
		monster = 0,
		mercenary,
		Object,
	}

	public enum				e_AttackType
	{
		none = 0,
		melee,
		range,
		mage,
	}

	public enum				e_Grade
	{
		normal = 0,
		boss,
		boss_hp,
	}

	/// <summary>
	/// Implicit values run from none at 0 to dealerMagic at 4, so max equals 5, one past the last
	/// role; inserting a role before max moves it.
	/// </summary>
	public enum				e_TankDeal
	{
		none = 0,
		tankPhysics,
		tankMagic,
		dealerPhysics,
		dealerMagic,
		max,
	}

	public enum				e_PreAttack
	{
		none = 0,
		tank,
		dealer,
	}

	public enum				e_ObType
	{
		none = 0,
		monster,
		player,
		Object,
		all,
	}


	public enum				e_Color
	{
		none = 0,
		gray,
		black,
		white,
	}

	public enum				e_Obstacle
	{
		byPass = 0,
		attack,
		jump,
		pass,
	}

	public enum				e_AttackAI
	{
		normal = 0,
		move,
		range,

	}

	/// <summary>
	/// Only 0 and 1001 are named, so casting any other int to this enum yields an unnamed value.
	/// </summary>
	public enum				e_QTE
	{
		none = 0,
		upCastleAttackPlayer	= 1001,

	}

	#region	ANTI_CHEAT
	/// <summary>
	/// The same pattern holds for the whole region. The private field holds CDefine.ANTI_CHEAT_I
	/// plus the logical value, and the getter subtracts it back. With a hypothetical offset of
	/// 1000, setting iSet to 5 stores 1005 and reading returns 5. Int addition wraps in the default
	/// unchecked context, so even values near the int limits round-trip.
	/// </summary>
	int						m_iSet		= CDefine.ANTI_CHEAT_I;
	public int				iSet
	{
		get	{ return m_iSet - CDefine.ANTI_CHEAT_I; }
		set	{ m_iSet		= CDefine.ANTI_CHEAT_I + value; }
	}
	int						m_iSlot		= CDefine.ANTI_CHEAT_I;
	public int				iSlot
	{
		get	{ return m_iSlot - CDefine.ANTI_CHEAT_I; }
		set	{ m_iSlot		= CDefine.ANTI_CHEAT_I + value; }
	}
	/// <summary>
	/// The float variants apply the offset with float arithmetic. The value read back has passed
	/// through one addition and one subtraction, so float rounding applies and exact equality tests
	/// on it can fail.
	/// </summary>
	float					m_fGoldUp	= CDefine.ANTI_CHEAT_F;
	public float			fGoldUp
	{
		get	{ return m_fGoldUp - CDefine.ANTI_CHEAT_F; }
		set	{ m_fGoldUp		= CDefine.ANTI_CHEAT_F + value; }
	}
	int						m_iExperience = CDefine.ANTI_CHEAT_I;
	public int				iExperience
	{
		get	{ return m_iExperience - CDefine.ANTI_CHEAT_I; }
		set	{ m_iExperience	= CDefine.ANTI_CHEAT_I + value; }
	}
	int						m_iPoint	= CDefine.ANTI_CHEAT_I;
	public int				iPoint
	{
		get	{ return m_iPoint - CDefine.ANTI_CHEAT_I; }
		set	{ m_iPoint		= CDefine.ANTI_CHEAT_I + value; }
	}
	float					m_fModelSize	= CDefine.ANTI_CHEAT_F;
	public float			fModelSize
	{
		get	{ return m_fModelSize - CDefine.ANTI_CHEAT_F; }
		set	{ m_fModelSize	= CDefine.ANTI_CHEAT_F + value; }
	}
	float					m_fShadowScale	= CDefine.ANTI_CHEAT_F;
	public float			fShadowScale
	{
		get	{ return m_fShadowScale - CDefine.ANTI_CHEAT_F; }
		set	{ m_fShadowScale	= CDefine.ANTI_CHEAT_F + value; }
	}
	int						m_iAniNo		= CDefine.ANTI_CHEAT_I;
	public int				iAniNo
	{
		get	{ return m_iAniNo - CDefine.ANTI_CHEAT_I; }
		set	{ m_iAniNo		= CDefine.ANTI_CHEAT_I + value; }
	}
	float					m_fWeekUISize	= CDefine.ANTI_CHEAT_F;
	public float			fWeekUISize
	{
		get	{ return m_fWeekUISize - CDefine.ANTI_CHEAT_F; }
		set	{ m_fWeekUISize		= CDefine.ANTI_CHEAT_F + value; }
	}
	/// <summary>
	/// Byte math runs in int and is cast back, wrapping modulo 256. With a hypothetical offset of
	/// 200, setting 100 stores 44, and 44 - 200 = -156 casts back to 100, so every byte value
	/// round-trips.
	/// </summary>
	byte					m_btRank	= CDefine.ANTI_CHEAT_BT;
	public byte				btRank
	{
		get	{ return (byte)(m_btRank - CDefine.ANTI_CHEAT_BT); }
		set	{ m_btRank		= (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}
	float					m_fSpeedMS	= CDefine.ANTI_CHEAT_F;
	public float			fSpeedMS
	{
		get	{ return m_fSpeedMS - CDefine.ANTI_CHEAT_F; }
		set	{ m_fSpeedMS		= CDefine.ANTI_CHEAT_F + value; }
	}
	float					m_fRunSpeedMS	= CDefine.ANTI_CHEAT_F;
	public float			fRunSpeedMS
	{
		get	{ return m_fRunSpeedMS - CDefine.ANTI_CHEAT_F; }
		set	{ m_fRunSpeedMS	= CDefine.ANTI_CHEAT_F + value; }
	}
	/// <summary>
	/// These fields use ScottGarland BigInteger operators, so the offset is added and removed
	/// exactly, with no wrap or rounding.
	/// </summary>
	BigInteger				m_biDefence		= CDefine.ANTI_CHEAT_BI;
	public BigInteger		biDefence
	{
		get	{ return m_biDefence - CDefine.ANTI_CHEAT_BI; }
		set	{ m_biDefence	= CDefine.ANTI_CHEAT_BI + value; }
	}
	BigInteger				m_biHP			= CDefine.ANTI_CHEAT_BI;
	public BigInteger		biHP
	{
		get	{ return m_biHP - CDefine.ANTI_CHEAT_BI; }
		set	{ m_biHP	= CDefine.ANTI_CHEAT_BI + value; }
	}
	BigInteger				m_biAttack		= CDefine.ANTI_CHEAT_BI;
	public BigInteger		biAttack
	{
		get	{ return m_biAttack - CDefine.ANTI_CHEAT_BI; }
		set	{ m_biAttack	= CDefine.ANTI_CHEAT_BI + value; }
	}
	float					m_fDefenceUp	= CDefine.ANTI_CHEAT_F;
	public float			fDefenceUp
	{
		get	{ return m_fDefenceUp - CDefine.ANTI_CHEAT_F; }
		set	{ m_fDefenceUp	= CDefine.ANTI_CHEAT_F + value; }
	}
	float					m_fHPUp			= CDefine.ANTI_CHEAT_F;
	public float			fHPUp
	{
		get	{ return m_fHPUp - CDefine.ANTI_CHEAT_F; }
		set	{ m_fHPUp	= CDefine.ANTI_CHEAT_F + value; }
	}
	float					m_fAttackUp		= CDefine.ANTI_CHEAT_F;
	public float			fAttackUp
	{
		get	{ return m_fAttackUp - CDefine.ANTI_CHEAT_F; }
		set	{ m_fAttackUp	= CDefine.ANTI_CHEAT_F + value; }
	}
	float					m_fAttackSpeed	= CDefine.ANTI_CHEAT_F;
	public float			fAttackSpeed
	{
		get	{ return m_fAttackSpeed - CDefine.ANTI_CHEAT_F; }
		set	{ m_fAttackSpeed	= CDefine.ANTI_CHEAT_F + value; }
	}
	float					m_fAICheckTime	= CDefine.ANTI_CHEAT_F;
	public float			fAICheckTime
	{
		get	{ return m_fAICheckTime - CDefine.ANTI_CHEAT_F; }
		set	{ m_fAICheckTime	= CDefine.ANTI_CHEAT_F + value; }
	}
	int						m_iMissileIndex	= CDefine.ANTI_CHEAT_I;
	public int				iMissileIndex
	{
		get	{ return m_iMissileIndex - CDefine.ANTI_CHEAT_I; }
		set	{ m_iMissileIndex	= CDefine.ANTI_CHEAT_I + value; }
	}
	float					m_fAttackRange	= CDefine.ANTI_CHEAT_F;
	public float			fAttackRange
	{
		get	{ return m_fAttackRange - CDefine.ANTI_CHEAT_F; }
		set	{ m_fAttackRange	= CDefine.ANTI_CHEAT_F + value; }
	}
	float					m_fSearchRange	= CDefine.ANTI_CHEAT_F;
	public float			fSearchRange
	{
		get	{ return m_fSearchRange - CDefine.ANTI_CHEAT_F; }
		set	{ m_fSearchRange	= CDefine.ANTI_CHEAT_F + value; }
	}
	byte					m_btGoldPer	= CDefine.ANTI_CHEAT_BT;
	public byte				btGoldPer
	{
		get	{ return (byte)(m_btGoldPer - CDefine.ANTI_CHEAT_BT); }
		set	{ m_btGoldPer = (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}
	/// <summary>
	/// Short variants wrap modulo 65536 the same way the byte ones wrap modulo 256, so any short
	/// value round-trips.
	/// </summary>
	short					m_sGoldMin	= CDefine.ANTI_CHEAT_S;
	public short			sGoldMin
	{
		get	{ return (short)(m_sGoldMin - CDefine.ANTI_CHEAT_S); }
		set	{ m_sGoldMin = (short)(CDefine.ANTI_CHEAT_S + value); }
	}
	short					m_sGoldMax	= CDefine.ANTI_CHEAT_S;
	public short			sGoldMax
	{
		get	{ return (short)(m_sGoldMax - CDefine.ANTI_CHEAT_S); }
		set	{ m_sGoldMax = (short)(CDefine.ANTI_CHEAT_S + value); }
	}
	#endregion

	/// <summary>
	/// Both bodies are empty, so calling either leaves every field as it was.
	/// </summary>
	public					void			OnDestroy	()	{}
	public					void			Init		()	{}
}
