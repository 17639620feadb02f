/*
 * Builds the chaos match popup once, then wires its buttons and fills its labels from the player's
 * pChaosInfo, while the ChaosRankManager fetches state and ranking for ResetDisplay and
 * ResetPvpRank. A start runs in a fixed chain: EH_btn_GoPlay checks tickets and team, CreateBot
 * replaces any earlier bot, a server clock refresh follows, then ResponseGoChaos sends
 * cmd=chaosstart and ResponseChaosStart applies the reply and loads the fight scene.
 * pGameMode.lChaos3v3UserSeq carries the bot across these steps: CreateBot writes it, and
 * EH_btn_GoPlay and ResponseChaosStart read it.
 */
using UnityEngine;
using SimpleJSON;

/// <summary>Chaos (cave of desire) match popup: the player's chaos state, tickets, opponent and ranking.</summary>
public class CChildChaosMatchUI : CChildUI
{
	const string strIndex = "_chaos";
	const int CHAOS_MAP = 1070002;	// beside the arena's 1070001 and the guild war's 1070000

	public void Start()
	{
		// The name check keeps a second opening from making another copy of the panel; the button
		// links are set again on every Start.
		if (m_CUI.GetUI("popup_chaos_match_Panel(Clone)" + strIndex) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_chaos_match_Panel"));
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.chaosmatch);
		}
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_PvP_start", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_PvP_start", strIndex), "EH_btn_GoPlay");
		CSingletonMono<ChaosRankManager>.newInstance.RequestChaosInfo();
		CSingletonMono<ChaosRankManager>.newInstance.Init();	// the ranking, which the manager hands back to ResetPvpRank
		ResetDisplay();
	}

	public override bool Escape()
	{
		return false;
	}

	public void ResetDisplay()
	{
		cPVPInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo;
		m_CUI.EditUILabelText(m_CUI.SbString("txt_chaos_point", strIndex), pInfo.iPoint.ToString());
		// Shows "rank/users", e.g. rank 12 of 300 players reads "12/300".
		m_CUI.EditUILabelText(m_CUI.SbString("txt_chaos_rank", strIndex), m_CUI.SbString(pInfo.iRank, "/", pInfo.iUserCount));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_chaos_win", strIndex), m_CUI.SbString(pInfo.iPvpWin, "/", pInfo.iPvpLose));
		ResetDisplayTicket();
	}

	public void ResetDisplayTicket()
	{
		cPVPInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo;
		// Shows "left/max" tickets, e.g. 3 of 5 reads "3/5".
		m_CUI.EditUILabelText(m_CUI.SbString("txt_chaos_ticket", strIndex), m_CUI.SbString(pInfo.iPvpCount, "/", pInfo.iPvpMaxCount));
	}

	/// <summary>The ranking by rank, one CReuseCellUIChaosRankElement cell per ranker (redrawn as their details come).</summary>
	public void ResetPvpRank()
	{
		ResetDisplay();
		System.Collections.Generic.Dictionary<int, cPvpRank> dicRank = CSingletonMono<ChaosRankManager>.newInstance.GetPvpRank();
		string strGrid = m_CUI.SbString("chaos_rank_grid", strIndex);
		// The cell count is read before clearing; only that many pooled cells exist, so only they
		// can need a dynamic UI entry.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strGrid);
		m_CUI.UIReuseGridClearItem(strGrid, false);
		// Item i holds rank i + 1, and the walk stops at the first missing rank, so ranks 1, 2 and
		// 4 show only 1 and 2; with no ranks nothing is added.
		for (int i = 0; dicRank.ContainsKey(i + 1); i++)
		{
			m_CUI.UIReuseGridAddItem(strGrid, new CReuseCellData(i, dicRank[i + 1], null, null), false);
			// Registers a pooled cell only when its element, named by index i, is not found yet.
			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("chaos_rank_element(Clone)", i)) == null)
			{
				UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strGrid, i);
				m_CUI.AddDynamicUI(pCell, strGrid, i.ToString());
				pCell.SetIndex(i.ToString());
			}
		}
		m_CUI.UIReuseGridUpdateAllCellData(strGrid);
	}

	public void ResetRewardUI()
	{
		ResetDisplayTicket();
	}

	/// <summary>
	/// Start: a ticket and a team are needed, and an opponent: the one matched, or with none (btBotCount under 5,
	/// as the arena's) a bot; the fight starts after the clock refresh (ResponseGoChaos).
	/// </summary>
	void EH_btn_GoPlay()
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// With no tickets the ticket screen opens instead; with tickets but an empty chaos team
		// the button does nothing.
		if (pUserInfo.pChaosInfo.iPvpCount <= 0)
			m_CUI.EH_btn_GoChaosTicketUI();
		else if (pUserInfo.GetTeamCharacterCount(e_TeamType.chaos) > 0)
		{
			// CreateBot always removes the previous bot, and builds a new one only when true is
			// passed.
			CreateBot(pUserInfo.pChaosInfo.btBotCount < 5);
			// The clock refresh is requested only when there is an opponent, the new bot or a
			// matched enemy; with neither the start ends here.
			if (CSingleton<CClient>.Instance.pGameMode.lChaos3v3UserSeq > 0 || pUserInfo.pChaosInfo.lEnemySeq > 0)
				CSingletonMono<CWebManager>.newInstance.ReTimeServerForChaos();
		}
	}

	/// <summary>The fight's bot (pGameMode.lChaos3v3UserSeq, read before the matched opponent): the player's own chaos heroes at their own attack, defence and HP.</summary>
	void CreateBot(bool bBot)
	{
		CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
		CGameMode pGameMode = CSingleton<CClient>.Instance.pGameMode;
		// Clearing the old bot first keeps repeated starts from leaving several bots in the user
		// list.
		pUserControl.RemoveUser(pGameMode.lChaos3v3UserSeq);
		pGameMode.lChaos3v3UserSeq = 0;
		if (!bBot)
			return;
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CUser pBot = new CUser();
		pBot.lUserSeq = long.MaxValue - 2;	// beside the arena's bot (long.MaxValue - 1)
		pBot.pUserInfo.strName = CSingleton<Table.CTableForbiddenNames>.Instance.GetPVPName();
		pBot.pUserInfo.btPVPTeam = 1;
		pUserControl.AddUser(pBot);
		cTeamInfo pTeam = pUserInfo.GetTeam(e_TeamType.chaos);
		// The stats read in the loop below come from this recomputation for the chaos team; the
		// call after the loop recomputes with other arguments.
		pUserInfo.ResetStatsPoint(false, false, e_TeamType.chaos, false, false);
		foreach (byte btSlot in pTeam.dicTeamCharacter.Keys)
		{
			CCharacter pMine = pUserInfo.GetCharacter(pTeam.dicTeamCharacter[btSlot].iCharacterIndex);
			// A team slot whose hero the player does not own is skipped, so the bot can field
			// fewer heroes.
			if (pMine == null)
				continue;
			CCharacter pChar = new CCharacter();
			pChar.iCharacterIndex = pMine.iCharacterIndex;
			pChar.iSkin = pMine.iSkin;
			pChar.btGrade = pMine.btGrade;
			pChar.btMastery = pMine.btMastery;
			pChar.btMasterRank = pMine.btMasterRank;
			pChar.pPlayerInfo.bBot = true;
			pChar.pPlayerInfo.biBotAttack = pMine.pPlayerInfo.biAttack;
			pChar.pPlayerInfo.biBotDefence = pMine.pPlayerInfo.biDeffence;
			pChar.pPlayerInfo.biBotMaxHP = pMine.pPlayerInfo.biMaxHP;
			// Only these six skill slots are copied to the bot.
			foreach (int iSlot in new[] { 1, 2, 5, 11, 21, 25 })
				pChar.SetSkillPowerAtSlot(iSlot, pMine.GetSkillPowerAtSlot(iSlot));
			pBot.pUserInfo.AddCharacter(pChar);
			// Each bot hero takes the same slot as in the player's team, so both sides line up
			// alike.
			pBot.pUserInfo.GetTeam(e_TeamType.chaos).AddTeamCharacter(new cTeamCharacter(btSlot, pChar.iCharacterIndex, 0));
		}
		pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
		// The sequence is stored only once the bot is complete, so it is either this bot or 0.
		pGameMode.lChaos3v3UserSeq = pBot.lUserSeq;
	}

	/// <summary>After the clock refresh: spends a ticket on the opponent (cmd=chaosstart) and loads the fight.</summary>
	public void ResponseGoChaos()
	{
		cPVPInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo;
		CSingleton<CClient>.Instance.pUser.pUserInfo.RequestPvpChar(CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.chaos));	// the heroes' stats, for the players matched against this one
		WWWForm form = new WWWForm();
		form.AddField("cmd", "chaosstart");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("enemyseq", pInfo.lEnemySeq.ToString());
		form.AddField("pvpkey", pInfo.iPvpKey);
		// The reply goes to ResponseChaosStart, which closes the waiting popup opened on the next
		// line.
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseChaosStart, false, 30010));
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	void ResponseChaosStart(string data)
	{
		m_CUI.EH_btn_popup_empty();
		cPVPInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo;
		JSONNode node = JSON.Parse(data);
		int iResultCode = 0;
		// Each entry with code 1 updates the tickets, but iResultCode keeps the last entry's code,
		// so that entry alone decides below; an empty reply leaves 0.
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				iResultCode = int.Parse((string)node[i][j]["iResultCode"]);
				if (iResultCode != 1)
					continue;
				pInfo.iPvpCount = int.Parse((string)node[i][j]["iPvpCount"]);
				pInfo.lPvpCountDateKey = long.Parse((string)node[i][j]["lPvpCountDateKey"]);
			}
		}
		// Any result other than 1 stops here, with the teams, map and scene left as they were.
		if (iResultCode != 1)
			return;
		// The fight's sides: both chaos teams as the map's team (chaosBuffer), the opponent playing.
		CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
		// The bot is taken first; the matched enemy only when there is no bot.
		CUser pEnemy = pUserControl.GetUser(CSingleton<CClient>.Instance.pGameMode.lChaos3v3UserSeq) ?? pUserControl.GetUser(pInfo.lEnemySeq);
		pEnemy.eFriendType = CUser.e_FriendType.play;
		pEnemy.pUserInfo.GetTeam(e_TeamType.chaosBuffer).Copy(pEnemy.pUserInfo.GetTeam(e_TeamType.chaos));
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		pUserInfo.GetTeam(e_TeamType.chaosBuffer).Copy(pUserInfo.GetTeam(e_TeamType.chaos));
		// The map is set on both the global UI and the game mode.
		CSingleton<CGlobalUI>.Instance.iSelectMap = CSingleton<CClient>.Instance.pGameMode.iSelectMap = CHAOS_MAP;
		CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
		// Saves the new ticket count and teams before the scene load.
		CSingleton<CFileControl>.Instance.SaveFile(false);
		m_CUI.requestNetworkStateLoadScene();
	}
}
