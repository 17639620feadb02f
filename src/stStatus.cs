/*
 * Holds one base stat row: index, level, base HP, attack and defence with their growth values,
 * attack percentage, speeds, critical values, dodge settings and ranges. Every value sits behind a
 * masking property that stores the value plus a CDefine offset and subtracts it on read. A new
 * instance therefore reads zero everywhere, and the raw fields never match the logical values. The
 * class has no logic beyond these round trips.
 */
using UnityEngine;
using LitJson;

public class	stStatus
{
	#region	ANTI_CHEAT
	/// <summary>
	/// The int offset round-trips any value, because the addition and subtraction wrap together in
	/// the default unchecked context.
	/// </summary>
	int					m_iIndex			= CDefine.ANTI_CHEAT_I;
	public int			iIndex
	{
		get	{ return m_iIndex - CDefine.ANTI_CHEAT_I; }
		set	{ m_iIndex		= CDefine.ANTI_CHEAT_I + value; }
	}
	/// <summary>
	/// The level is computed in int and cast to short, wrapping modulo 65536, so negative and large
	/// levels still come back unchanged.
	/// </summary>
	short				m_sLevel			= CDefine.ANTI_CHEAT_S;
	public short		sLevel
	{
		get	{ return (short)(m_sLevel - CDefine.ANTI_CHEAT_S); }
		set	{ m_sLevel		= (short)(CDefine.ANTI_CHEAT_S + value); }
	}
	/// <summary>
	/// All float fields share one offset, so each read returns the set value after the float
	/// rounding of one add and one subtract.
	/// </summary>
	float				m_fBaseHP			= CDefine.ANTI_CHEAT_F;
	public float	fBaseHP
	{
		get	{ return m_fBaseHP - CDefine.ANTI_CHEAT_F; }
		set	{ m_fBaseHP		= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fBaseHPUp			= CDefine.ANTI_CHEAT_F;
	public float	fBaseHPUp
	{
		get	{ return m_fBaseHPUp - CDefine.ANTI_CHEAT_F; }
		set	{ m_fBaseHPUp	= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fBaseAttack		= CDefine.ANTI_CHEAT_F;
	public float	fBaseAttack
	{
		get	{ return m_fBaseAttack - CDefine.ANTI_CHEAT_F; }
		set	{ m_fBaseAttack	= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fBaseAttackUp		= CDefine.ANTI_CHEAT_F;
	public float	fBaseAttackUp
	{
		get	{ return m_fBaseAttackUp - CDefine.ANTI_CHEAT_F; }
		set	{ m_fBaseAttackUp= CDefine.ANTI_CHEAT_F + value; }
	}
	/// <summary>
	/// Each property reads and writes the same private field. A getter paired with a different
	/// field than its setter would break the round trip, so keep the names matched when adding
	/// stats.
	/// </summary>
	float				m_fBaseDeffence		= CDefine.ANTI_CHEAT_F;
	public float	fBaseDeffence
	{
		get	{ return m_fBaseDeffence - CDefine.ANTI_CHEAT_F; }
		set	{ m_fBaseDeffence= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fBaseDeffenceUp	= CDefine.ANTI_CHEAT_F;
	public float	fBaseDeffenceUp
	{
		get	{ return m_fBaseDeffenceUp - CDefine.ANTI_CHEAT_F; }
		set	{ m_fBaseDeffenceUp= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fBaseAttackPer	= CDefine.ANTI_CHEAT_F;
	public float	fBaseAttackPer
	{
		get	{ return m_fBaseAttackPer - CDefine.ANTI_CHEAT_F; }
		set	{ m_fBaseAttackPer= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fAttackSpeed			= CDefine.ANTI_CHEAT_F;
	public float	fAttackSpeed
	{
		get	{ return m_fAttackSpeed - CDefine.ANTI_CHEAT_F; }
		set	{ m_fAttackSpeed= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fCritical				= CDefine.ANTI_CHEAT_F;
	public float	fCritical
	{
		get	{ return m_fCritical - CDefine.ANTI_CHEAT_F; }
		set	{ m_fCritical	= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fCriticalDamage		= CDefine.ANTI_CHEAT_F;
	public float	fCriticalDamage
	{
		get	{ return m_fCriticalDamage - CDefine.ANTI_CHEAT_F; }
		set	{ m_fCriticalDamage= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fMoveSpeed			= CDefine.ANTI_CHEAT_F;
	public float	fMoveSpeed
	{
		get	{ return m_fMoveSpeed - CDefine.ANTI_CHEAT_F; }
		set	{ m_fMoveSpeed	= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fAttackSpeedIncrease	= CDefine.ANTI_CHEAT_F;
	public float	fAttackSpeedIncrease
	{
		get	{ return m_fAttackSpeedIncrease - CDefine.ANTI_CHEAT_F; }
		set	{ m_fAttackSpeedIncrease= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fMoveSpeedIncrease	= CDefine.ANTI_CHEAT_F;
	public float	fMoveSpeedIncrease
	{
		get	{ return m_fMoveSpeedIncrease - CDefine.ANTI_CHEAT_F; }
		set	{ m_fMoveSpeedIncrease= CDefine.ANTI_CHEAT_F + value; }
	}
	/// <summary>
	/// The avoid percent, distance and cool time are independent values; nothing here ties them
	/// together or clamps their range.
	/// </summary>
	float				m_fAvoidPercent			= CDefine.ANTI_CHEAT_F;
	public float	fAvoidPercent
	{
		get	{ return m_fAvoidPercent - CDefine.ANTI_CHEAT_F; }
		set	{ m_fAvoidPercent= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fAvoidDistance		= CDefine.ANTI_CHEAT_F;
	public float	fAvoidDistance
	{
		get	{ return m_fAvoidDistance - CDefine.ANTI_CHEAT_F; }
		set	{ m_fAvoidDistance= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fAvoidCoolTime		= CDefine.ANTI_CHEAT_F;
	public float	fAvoidCoolTime
	{
		get	{ return m_fAvoidCoolTime - CDefine.ANTI_CHEAT_F; }
		set	{ m_fAvoidCoolTime= CDefine.ANTI_CHEAT_F + value; }
	}
	float				m_fSearchRange			= CDefine.ANTI_CHEAT_F;
	public float	fSearchRange
	{
		get	{ return m_fSearchRange - CDefine.ANTI_CHEAT_F; }
		set	{ m_fSearchRange= CDefine.ANTI_CHEAT_F + value; }
	}
	/// <summary>
	/// Like the other ranges, this value is stored with no bounds check, so a negative value
	/// round-trips as given.
	/// </summary>
	float				m_fAutoRange			= CDefine.ANTI_CHEAT_F;
	public float	fAutoRange
	{
		get	{ return m_fAutoRange - CDefine.ANTI_CHEAT_F; }
		set	{ m_fAutoRange= CDefine.ANTI_CHEAT_F + value; }
	}
	#endregion
}
