using UnityEngine;

/// <summary>Guild raid panel: the raid team being edited.</summary>
public class CChildGuildRaidUI : CChildUI
{
	private cTeamInfo m_pTeamInfo = new cTeamInfo();

	/// <summary>Redraws the raid lists.</summary>
	public void ResetDisplay()
	{
		UIReuseGrid[] pGrids = GetComponentsInChildren<UIReuseGrid>(true);
		for (int i = 0; i < pGrids.Length; i++)
			pGrids[i].UpdateAllCellData();
	}

	/// <summary>Takes the edited team back from the user's stored raid team.</summary>
	public void RecoverTeamInfo()
	{
		m_pTeamInfo.Copy(CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.guild_raid));
	}

	/// <summary>Stores the edited team as the user's raid team and recomputes its stats.</summary>
	public void EH_btn_SaveTeam(object data)
	{
		CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		pInfo.GetTeam(e_TeamType.guild_raid).Copy(m_pTeamInfo);
		pInfo.ResetStatsPoint(false, false, e_TeamType.guild_raid);
		ResetDisplay();
	}

	/// <summary>Guild members by grade (master first), then by raid team power.</summary>
	public static int SortByOrder(cFriend a, cFriend b)
	{
		if (a.eGuildGrade != b.eGuildGrade)
			return b.eGuildGrade.CompareTo(a.eGuildGrade);
		ScottGarland.BigInteger biA = a.pRaid != null ? a.pRaid.biTeamPower : 0;
		ScottGarland.BigInteger biB = b.pRaid != null ? b.pRaid.biTeamPower : 0;
		return biB.CompareTo(biA);
	}
}
