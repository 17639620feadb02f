using System.Collections.Generic;

/// <summary>Table row of a mastery rank; lstSkillMax keeps each skill cap plus CDefine.ANTI_CHEAT_I.</summary>
public class stMastery
{
	public int iIndex;
	public byte btMastery;
	public byte btMasterRank;
	public int iCodeMastery;
	public byte btLimitGrade;
	public long lPrice;
	public List<int> lstSkillMax = new List<int>();

	/// <summary>The skill cap at position btIndex (0 when the row has none).</summary>
	public int GetSkillMax(byte btIndex)
	{
		if (btIndex >= lstSkillMax.Count)
			return 0;
		return lstSkillMax[btIndex] - CDefine.ANTI_CHEAT_I;
	}
}
