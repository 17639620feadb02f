/*
 * Holds one level of a skill's tuning values. Every numeric field is stored shifted by the
 * CDefine.ANTI_CHEAT_* constant of its type. Each public property adds that constant on set and
 * subtracts it on get, so callers only see the unshifted value. GetIncrease reads two of these
 * properties to turn a skill power into a bonus.
 */
using System.Collections.Generic;


public class stSkillLevel
{
	/// <summary>
	/// Declares the two modes stored in eOptionInvoke; nothing in this class branches on the value.
	/// </summary>
	public enum e_OptionInvoke
	{
		always,
		special,
	}

	/// <summary>
	/// Each field starts equal to its offset constant, so its property reads 0 until a value is
	/// set.
	/// </summary>
	private int			m_iIndex		= CDefine.ANTI_CHEAT_I;

	private byte		m_btLevel		= CDefine.ANTI_CHEAT_BT;
	private float		m_fAnimSpeed	= CDefine.ANTI_CHEAT_F;

	private int			m_iMissileIndex		= CDefine.ANTI_CHEAT_I;
	private int			m_iMissileIndex2	= CDefine.ANTI_CHEAT_I;
	private int			m_iMissileIndex3	= CDefine.ANTI_CHEAT_I;
	private int			m_iMissileIndex4	= CDefine.ANTI_CHEAT_I;
	private int			m_iMissileIndex5	= CDefine.ANTI_CHEAT_I;
	private int			m_iMissileIndex6	= CDefine.ANTI_CHEAT_I;
	private int			m_iMissileIndex7	= CDefine.ANTI_CHEAT_I;
	private int			m_iMissileIndex8	= CDefine.ANTI_CHEAT_I;

	private int			m_iAfterMissile		= CDefine.ANTI_CHEAT_I;

	private byte		m_btMissileCount	= CDefine.ANTI_CHEAT_BT;
	private float		m_fMissileDelay		= CDefine.ANTI_CHEAT_F;

	private float		m_fMissileDistance	= CDefine.ANTI_CHEAT_F;
	private float		m_fSearchDistance	= CDefine.ANTI_CHEAT_F;

	private float		m_fMotionDelay		= CDefine.ANTI_CHEAT_F;
	private byte		m_btMotionCount		= CDefine.ANTI_CHEAT_BT;

	private float		m_fAttackInterval	= CDefine.ANTI_CHEAT_F;

	private float		m_fAttackDistance	= CDefine.ANTI_CHEAT_F;
	private byte		m_btAttackCount		= CDefine.ANTI_CHEAT_BT;
	private float		m_fAttackDelay		= CDefine.ANTI_CHEAT_F;
	private float		m_fAttackAngle		= CDefine.ANTI_CHEAT_F;

	private float		m_fAttackAddDamage	= CDefine.ANTI_CHEAT_F;

	private float		m_fEffectScale		= CDefine.ANTI_CHEAT_F;

	private byte		m_btChargeMax		= CDefine.ANTI_CHEAT_BT;

	private byte		m_btMotionLevel		= CDefine.ANTI_CHEAT_BT;

	// Level Information
	public List<float> lstAttackTime;

	/// <summary>
	/// These strings and the public lists around them carry no offset and stay null until assigned.
	/// </summary>
	public string strEffect1;
	public string strEffect2;
	public string strEffect3;

	public string strSound1;

	public int iIndex
	{
		// For example, setting 5 stores ANTI_CHEAT_I + 5, and the getter subtracts the same
		// constant to return 5.
		get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
		set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
	}

	public byte btLevel
	{
		// The byte arithmetic runs in int and is cast back. Under the default unchecked arithmetic
		// the stored value wraps modulo 256, and the getter still returns the byte that was set.
		get { return (byte)(m_btLevel - CDefine.ANTI_CHEAT_BT); }
		set { m_btLevel = (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}
	public float fAnimSpeed
	{
		get { return m_fAnimSpeed - CDefine.ANTI_CHEAT_F; }
		set { m_fAnimSpeed = CDefine.ANTI_CHEAT_F + value; }
	}

	public int iMissileIndex
	{
		get { return m_iMissileIndex - CDefine.ANTI_CHEAT_I; }
		set { m_iMissileIndex = CDefine.ANTI_CHEAT_I + value; }
	}
	public int iMissileIndex2
	{
		get { return m_iMissileIndex2 - CDefine.ANTI_CHEAT_I; }
		set { m_iMissileIndex2 = CDefine.ANTI_CHEAT_I + value; }
	}
	public int iMissileIndex3
	{
		get { return m_iMissileIndex3 - CDefine.ANTI_CHEAT_I; }
		set { m_iMissileIndex3 = CDefine.ANTI_CHEAT_I + value; }
	}
	public int iMissileIndex4
	{
		get { return m_iMissileIndex4 - CDefine.ANTI_CHEAT_I; }
		set { m_iMissileIndex4 = CDefine.ANTI_CHEAT_I + value; }
	}
	public int iMissileIndex5
	{
		get { return m_iMissileIndex5 - CDefine.ANTI_CHEAT_I; }
		set { m_iMissileIndex5 = CDefine.ANTI_CHEAT_I + value; }
	}
	public int iMissileIndex6
	{
		get { return m_iMissileIndex6 - CDefine.ANTI_CHEAT_I; }
		set { m_iMissileIndex6 = CDefine.ANTI_CHEAT_I + value; }
	}
	public int iMissileIndex7
	{
		get { return m_iMissileIndex7 - CDefine.ANTI_CHEAT_I; }
		set { m_iMissileIndex7 = CDefine.ANTI_CHEAT_I + value; }
	}
	public int iMissileIndex8
	{
		get { return m_iMissileIndex8 - CDefine.ANTI_CHEAT_I; }
		set { m_iMissileIndex8 = CDefine.ANTI_CHEAT_I + value; }
	}

	public int iAfterMissile
	{
		get { return m_iAfterMissile - CDefine.ANTI_CHEAT_I; }
		set { m_iAfterMissile = CDefine.ANTI_CHEAT_I + value; }
	}

	public byte btMissileCount
	{
		get { return (byte)(m_btMissileCount - CDefine.ANTI_CHEAT_BT); }
		set { m_btMissileCount = (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}
	public float fMissileDelay
	{
		get { return m_fMissileDelay - CDefine.ANTI_CHEAT_F; }
		set { m_fMissileDelay = CDefine.ANTI_CHEAT_F + value; }
	}
	public float fMissileDistance
	{
		get { return m_fMissileDistance - CDefine.ANTI_CHEAT_F; }
		set { m_fMissileDistance = CDefine.ANTI_CHEAT_F + value; }
	}
	public float fSearchDistance
	{
		get { return m_fSearchDistance - CDefine.ANTI_CHEAT_F; }
		set { m_fSearchDistance = CDefine.ANTI_CHEAT_F + value; }
	}

	public float fMotionDelay
	{
		get { return m_fMotionDelay - CDefine.ANTI_CHEAT_F; }
		set { m_fMotionDelay = CDefine.ANTI_CHEAT_F + value; }
	}
	public byte btMotionCount
	{
		get { return (byte)(m_btMotionCount - CDefine.ANTI_CHEAT_BT); }
		set { m_btMotionCount = (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}

	public float fAttackInterval
	{
		get { return m_fAttackInterval - CDefine.ANTI_CHEAT_F; }
		set { m_fAttackInterval = CDefine.ANTI_CHEAT_F + value; }
	}
	public float fAttackDistance
	{
		get { return m_fAttackDistance - CDefine.ANTI_CHEAT_F; }
		set { m_fAttackDistance = CDefine.ANTI_CHEAT_F + value; }
	}
	public byte btAttackCount
	{
		get { return (byte)(m_btAttackCount - CDefine.ANTI_CHEAT_BT); }
		set { m_btAttackCount = (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}
	public float fAttackDelay
	{
		get { return m_fAttackDelay - CDefine.ANTI_CHEAT_F; }
		set { m_fAttackDelay = CDefine.ANTI_CHEAT_F + value; }
	}
	public float fAttackAngle
	{
		get { return m_fAttackAngle - CDefine.ANTI_CHEAT_F; }
		set { m_fAttackAngle = CDefine.ANTI_CHEAT_F + value; }
	}

	public float fAttackAddDamage
	{
		get { return m_fAttackAddDamage - CDefine.ANTI_CHEAT_F; }
		set { m_fAttackAddDamage = CDefine.ANTI_CHEAT_F + value; }
	}

	public float fEffectScale
	{
		get { return m_fEffectScale - CDefine.ANTI_CHEAT_F; }
		set { m_fEffectScale = CDefine.ANTI_CHEAT_F + value; }
	}
	public byte btChargeMax
	{
		get { return (byte)(m_btChargeMax - CDefine.ANTI_CHEAT_BT); }
		set { m_btChargeMax = (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}

	public byte btMotionLevel
	{
		get { return (byte)(m_btMotionLevel - CDefine.ANTI_CHEAT_BT); }
		set { m_btMotionLevel = (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}

	public List<stMonsterSkill.e_Option> lstOption;
	public List<float> lstOptionTime;
	public List<float> lstOptionValue;
	public e_OptionInvoke	eOptionInvoke;

	/// <summary>
	/// Splits iSkillPower into a base part and a mastery part. The base part is capped at 19 for
	/// azit and at 9 for every other character, and the mastery part holds the rest. The base part
	/// is weighted by fAttackDistance and the mastery part by fMotionDelay.
	/// </summary>
	public float GetIncrease(stCharacterInfo.e_Character eCharacter, int iSkillPower)
	{
		// A power of zero returns 0 at once, without reading any property.
		if(iSkillPower == 0)
			return 0f;

		int iBasePower = iSkillPower;
		int	iMasteryPower = 0;

		if(eCharacter == stCharacterInfo.e_Character.azit)
		{
			// Negative powers never pass these caps, so they go wholly into the base term.
			if(iSkillPower > 19)
			{
				iBasePower = 19;
				iMasteryPower = iSkillPower - 19;
			}
		}
		else
		{
			// For example, power 12 for a non-azit character gives base 9 and mastery 3, so the
			// result is 9*fAttackDistance + 3*fMotionDelay. Power 5 gives 5*fAttackDistance with
			// no mastery term.
			if(iSkillPower > 9)
			{
				iBasePower = 9;
				iMasteryPower = iSkillPower - 9;
			}
		}

		return iBasePower * fAttackDistance + iMasteryPower * fMotionDelay;
	}
}
