/// <summary>
/// Holds a passive skill's display data and numbers. Its numeric fields are stored shifted by the
/// CDefine.ANTI_CHEAT_* constants, as in stSkillLevel, and the properties undo the shift.
/// GetIncrease splits a skill power the same way as stSkillLevel does, but weights the parts by
/// fIncreaseValue and fIncreaseValueMastery.
/// </summary>
public class stSkillPassive
{
	public enum e_Party
	{
		none,
		party,
		team,
		innerTeam
	};

	/// <summary>
	/// Each field starts at its offset, so every property, fBaseValue included, reads 0 until it is
	/// set.
	/// </summary>
	private int			m_iIndex		= CDefine.ANTI_CHEAT_I;
	private float		m_fBaseValue		= CDefine.ANTI_CHEAT_F;
	private float		m_fIncreaseValue	= CDefine.ANTI_CHEAT_F;
	private float		m_fIncreaseValueMastery	= CDefine.ANTI_CHEAT_F;
	private byte		m_btMaxLevel		= CDefine.ANTI_CHEAT_BT;


	public string strName;
	public string strCaption;
	public CItem.e_OptionType eOptionType;
	public e_Party			eParty;
	public string strLinkCost;
	public string strIcon;
	public int iCodeName;
	public int iCodeComment;
	public int iCodeOption;
	public int iCodeOption2;
	public int iCodeOption3;

	public int iIndex
	{
		get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
		set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
	}

	public float fBaseValue
	{
		get { return m_fBaseValue - CDefine.ANTI_CHEAT_F; }
		set { m_fBaseValue = CDefine.ANTI_CHEAT_F + value; }
	}

	public float fIncreaseValue
	{
		get { return m_fIncreaseValue - CDefine.ANTI_CHEAT_F; }
		set { m_fIncreaseValue = CDefine.ANTI_CHEAT_F + value; }
	}

	public float fIncreaseValueMastery
	{
		get { return m_fIncreaseValueMastery - CDefine.ANTI_CHEAT_F; }
		set { m_fIncreaseValueMastery = CDefine.ANTI_CHEAT_F + value; }
	}

	public byte btMaxLevel
	{
		get { return (byte)(m_btMaxLevel - CDefine.ANTI_CHEAT_BT); }
		set { m_btMaxLevel = (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}

	/// <summary>
	/// For example, azit at power 25 gives base 19 and mastery 6, so the result is
	/// 19*fIncreaseValue + 6*fIncreaseValueMastery. fBaseValue and btMaxLevel play no part in this
	/// result.
	/// </summary>
	public float GetIncrease(stCharacterInfo.e_Character eCharacter, int iSkillPower)
	{
		if(iSkillPower == 0)
			return 0f;

		int iBasePower = iSkillPower;
		int	iMasteryPower = 0;

		if(eCharacter == stCharacterInfo.e_Character.azit)
		{
			if(iSkillPower > 19)
			{
				iBasePower = 19;
				iMasteryPower = iSkillPower - 19;
			}
		}
		else
		{
			if(iSkillPower > 9)
			{
				iBasePower = 9;
				iMasteryPower = iSkillPower - 9;
			}
		}

		return iBasePower * fIncreaseValue + iMasteryPower * fIncreaseValueMastery;
	}
}
