using UnityEngine;

/// <summary>Guild raid panel (opened by the boss list's choice): the chosen boss, the members' raid teams, the raid team being edited, and the start of the fight.</summary>
public class CChildGuildRaidUI : CChildUI
{
	const string strIndex = "_guildraid";
	private cTeamInfo m_pTeamInfo = new cTeamInfo();

	public void Start()
	{
		if (m_CUI.GetUI("popup_guild_raid_panel(Clone)" + strIndex) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_raid_panel"));
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.guildRaid);
		}
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_play_guild_raid", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_play_guild_raid", strIndex), "EH_btn_GoPlay");
		stMapInfo sMapInfo = ((CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT)).GetMapInfo(CSingleton<CGlobalUI>.Instance.iSelectMap);
		m_CUI.EditUILabelText(m_CUI.SbString("label_boss_name", strIndex), sMapInfo.iCodeName);
		// A raid team not yet set is the team the player plays with, kept by the server before the members' teams are asked for.
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		bool bNewTeam = pUserInfo.GetTeamCharacterCount(e_TeamType.guild_raid) == 0;
		if (bNewTeam)
			pUserInfo.GetTeam(e_TeamType.guild_raid).Copy(pUserInfo.GetTeam(e_TeamType.pve));
		RecoverTeamInfo();
		if (bNewTeam)
			EH_btn_SaveTeam(null);
		else
			CSingletonMono<GuildManager>.newInstance.RequestRaidCharacter();
		ResetDisplay();
	}

	public override bool Escape()
	{
		return false;
	}

	/// <summary>Into the chosen boss's map with the raid team; the raid scene spawns the raid's players (friend type play), the player among them.</summary>
	void EH_btn_GoPlay(object data)
	{
		int iMapIndex = CSingleton<CGlobalUI>.Instance.iSelectMap;
		stMapInfo tMapInfo = ((CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT)).GetMapInfo(iMapIndex);
		CUser pUser = CSingleton<CClient>.Instance.pUser;
		if (tMapInfo.eType != stMapInfo.e_Type.guild_raid || pUser.pUserInfo.pGuild == null)
			return;

		pUser.eFriendType = CUser.e_FriendType.play;
		CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
		pUser.pUserInfo.SetLastSelectMap(tMapInfo);
		CSingleton<CClient>.Instance.pGameMode.iSelectMap = iMapIndex;
		CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		m_CUI.requestNetworkStateLoadScene();
	}

	/// <summary>The members whose raid team is known, one cell each (CReuseCellUIGuildRaidElement), in SortByOrder.</summary>
	public void ResetDisplay()
	{
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null)
			return;
		System.Collections.Generic.List<cFriend> lstFriend = pGuild.lstFriend.FindAll(f => !f.bGuildJoin && f.pRaid != null);
		lstFriend.Sort(SortByOrder);
		string strGrid = m_CUI.SbString("guild_raid_grid", strIndex);
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strGrid);
		m_CUI.UIReuseGridClearItem(strGrid, false);
		for (int i = 0; i < lstFriend.Count; i++)
		{
			m_CUI.UIReuseGridAddItem(strGrid, new CReuseCellData(i, lstFriend[i]), false);
			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("guild_raid_element(Clone)", i)) == null)
			{
				UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strGrid, i);
				m_CUI.AddDynamicUI(pCell, strGrid, i.ToString());
				pCell.SetIndex(i.ToString());
			}
		}
		m_CUI.UIReuseGridUpdateAllCellData(strGrid);
	}

	/// <summary>Takes the edited team back from the user's stored raid team.</summary>
	public void RecoverTeamInfo()
	{
		m_pTeamInfo.Copy(CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.guild_raid));
	}

	/// <summary>Stores the edited team as the user's raid team and sends it with its power to the server.</summary>
	public void EH_btn_SaveTeam(object data)
	{
		CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.guild_raid).Copy(m_pTeamInfo);
		CSingletonMono<GuildManager>.newInstance.RequestRaidTeamUpdate();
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
