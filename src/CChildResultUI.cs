using UnityEngine;

/// <summary>Battle result panel: won or lost, the stage's clear gold, and the way back to the main field.</summary>
public class CChildResultUI : CChildUI
{
	private bool m_bPVPPointSet = false;
	const string RESULT = "_result";

	/// <summary>Shows the panel; a won stage pays its clear gold (stage table 획득골드) once and saves.</summary>
	public void Start()
	{
		if (m_CUI.GetUI("popup_result_panel(Clone)" + RESULT) == null)
		{
			GameObject objUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_result_panel"));
			m_CUI.AddDynamicUI(objUI.transform, "Anchor", RESULT);
		}

		CGameMode pGameMode = CSingleton<CClient>.Instance.pGameMode;
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo sMapInfo = pMapControl.GetMapInfo(pGameMode.iSelectMap);
		bool bWin = pGameMode.bWin && pGameMode.bLose == false;

		m_CUI.EditUILabelText(m_CUI.SbString("txt_result_title", RESULT), sMapInfo.strName + (bWin ? " Clear" : " Fail"));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_result_gold", RESULT), bWin ? sMapInfo.iStageGold.ToString() : "0");
		if (bWin && sMapInfo.iStageGold > 0)
		{
			CSingleton<CClient>.Instance.pUser.pUserInfo.AddGold(sMapInfo.iStageGold);
			CSingleton<CFileControl>.Instance.SaveFile(false, false);
		}

		if (sMapInfo.eType == stMapInfo.e_Type.chaos)
			SendChaosResult(bWin);
		else if (sMapInfo.eType == stMapInfo.e_Type.guild_war)
			SendGuildWarResult(bWin);
		else if (sMapInfo.eType == stMapInfo.e_Type.guild_coop)
			SendCoopDamage();
		else if (sMapInfo.eType == stMapInfo.e_Type.guild_newraid)
			KeepNewRaidRestHP();

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_result_ok", RESULT), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_result_ok", RESULT), "EH_btn_ResultOK", UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>The chaos fight's result (cmd=chaosresult); the points then come back with the chaos info.</summary>
	void SendChaosResult(bool bWin)
	{
		WWWForm form = new WWWForm();
		form.AddField("cmd", "chaosresult");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("enemyseq", CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.lEnemySeq.ToString());
		form.AddField("pvpkey", CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.iPvpKey);
		form.AddField("win", bWin ? 1 : 0);
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data,
			data => CSingletonMono<ChaosRankManager>.newInstance.RequestChaosInfo(30005), false, 30004));
	}

	/// <summary>The guild war fight's result, to the guild and its opponent through the chat server (a point for a win).</summary>
	void SendGuildWarResult(bool bWin)
	{
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		cFriend pEnemy = CSingletonMono<GuildManager>.newInstance.GetGuildWarEnemyFriend();
		if (pGuild == null || pGuild.pGWar == null || pEnemy == null)
			return;
		byte btSlot = CSingleton<CGlobalUI>.Instance.btSelectGuildTeamSlot;
		cGuild.cTeamGWar pEnemyTeam = pGuild.pGWar.GetTeamGWar(pGuild.lGuildSeq, btSlot).pEnemyTeamGWar;
		cGuild.cRankGWar pRank = new cGuild.cRankGWar();
		pRank.lUserSeq = CSingleton<CClient>.Instance.pUser.lUserSeq;
		pRank.lEnemySeq = pEnemy.lUserSeq;
		pRank.iPvpKey = pGuild.pGWar.iPvpKey;
		pRank.btSlot = btSlot;
		pRank.bPvpResult = true;
		pRank.bPvpWin = bWin;
		pRank.iPoint = bWin ? 1 : 0;
		pRank.dtPvpDate = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		((ChatServer.CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT)).SendC_CS_GUILD_WAR_RESULT(pRank, pEnemyTeam == null ? 0 : pEnemyTeam.lGuildSeq);
	}

	/// <summary>
	/// The co-op fight's damage (all the player's heroes' hits) joins the player's, the guild's and
	/// all guilds' totals; the guild hears of it through the chat server.
	/// </summary>
	void SendCoopDamage()
	{
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null || pGuild.pGCoop == null)
			return;
		ScottGarland.BigInteger biDamage = 0;
		foreach (CUnit pUnit in ((CUnitManager)CManager.Manager(CManager.EManagerID.MI_UNIT_MANAGER)).lstUnit)
			if (pUnit != null && pUnit.eUnitType == CUnit.e_UnitType.user && pUnit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
				biDamage += pUnit.pPlayerInfo.biTotalAttackDamage;
		GuildManager pGuildManager = CSingletonMono<GuildManager>.newInstance;
		pGuildManager.GetCoopRankUser(COptionControl.e_CoopRank.solo).biDamage += biDamage;
		pGuildManager.GetCoopRankUser(COptionControl.e_CoopRank.guild).biDamage += biDamage;
		pGuild.pGCoop.biDamageAll += biDamage;
		((ChatServer.CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT)).SendC_CS_GUILD_COOP_DAMAGE();
	}

	/// <summary>
	/// The new raid boss keeps the HP it has left for the next entry (CUnitManager.2 starts it there);
	/// once it has fallen, the guild hears that the raid is closed (chat 408).
	/// </summary>
	void KeepNewRaidRestHP()
	{
		ScottGarland.BigInteger biRest = 0;
		foreach (CUnit pUnit in ((CUnitManager)CManager.Manager(CManager.EManagerID.MI_UNIT_MANAGER)).lstUnit)
			if (pUnit != null && pUnit.eUnitType == CUnit.e_UnitType.monster && pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss && !pUnit.pUnitInfo.bDied)
				biRest = pUnit.pUnitInfo.biHP;
		CSingleton<CGlobalUI>.Instance.m_biNewRaidMonsterRestHP = biRest;
		if (biRest <= 0)
			((ChatServer.CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT)).SendC_CS_GUILD_NEWRAID_ALARM(true);
	}

	void EH_btn_ResultOK()
	{
		Escape();
	}

	/// <summary>Back to the main field (as the OK button).</summary>
	public override bool Escape()
	{
		// A guild war opponent leaves with its fight, as a give-up removes it.
		((CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL)).RemoveUser(CSingleton<CClient>.Instance.pGameMode.lGuildWar3v3UserSeq);
		CSingleton<CClient>.Instance.pGameMode.lGuildWar3v3UserSeq = 0;
		m_CUI.EH_btn_PlayGoMain();
		return true;
	}

	/// <summary>Marks that the server's PvP points for this result have arrived.</summary>
	public void SetPVPPointSet()
	{
		m_bPVPPointSet = true;
	}

	/// <summary>In auto play, once the points are in, the result closes by itself (as Escape does).</summary>
	public void ResultAutoPopup()
	{
		if (m_bPVPPointSet)
			Escape();
	}
}
