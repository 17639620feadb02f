using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestSetup;

// The battle modes, played from the start through the host as a player would.
public class BattleModesTests : IDisposable
{
	[Fact] // the best stage rises with play; `quit` saves as a phone's app end does; started again two minutes later, the field runs the battles missed, up to the best stage, and pays their gold
	public void OfflineProgress_QuitThenRestartTwoMinutesLater_PaysUpToTheBestStage()
	{
		Play();
		CMapManager pMap = Manager<CMapManager>(CManager.EManagerID.MI_MAP_MANAGER);
		Assert.True(Until(() => pMap.GetStage() >= 3, 3600), "stage " + pMap.GetStage());
		Assert.Equal(pMap.GetStage(), User.iTotalMaxStage);
		GameHost.Run("quit");
		int iStage = User.iNowStage, iBest = User.iTotalMaxStage;
		StandInServers.TestClockShift = TimeSpan.FromMinutes(2);
		Title();
		GameHost.Run("click Btt_play");
		Assert.True(Until(() => Shows("popup_item_num1_offline")), GameHost.Screen());
		Assert.NotEqual("0", Label("popup_item_num1_offline"));
		Assert.Equal(iBest, User.iTotalMaxStage);
		Assert.Equal(Math.Min(iStage + 2, iBest), Manager<CMapManager>(CManager.EManagerID.MI_MAP_MANAGER).GetStage());
	}

	[Fact] // its return: ProgressionTests.Return_ResetsTheRunAndPaysTears
	public void TeamLevelUpForGold_KillsPayGoldThatBuysLevelsForTheTeam()
	{
		Play();
		GameHost.Frames(10);
		// Each monster killed on the main field pays its stage gold.
		Assert.True(Until(() => User.biTotalGold > 0, 3600), GameHost.Screen());
		// The gold that play brings in buys levels for the whole team (a tap asks for one level each, 10 gold a hero at Lv.1).
		Assert.True(Until(() => User.biGold >= 20, 3600), GameHost.Screen());
		int iLevel = User.GetCharacter(0).iLevel;
		// Kills add to the gold and to the total earned alike; only spending opens a gap between them.
		ScottGarland.BigInteger biSpent = User.biTotalGold - User.biGold;
		GameHost.Run("press Btt_levelup_all_set");
		GameHost.Run("release Btt_levelup_all_set");
		Assert.Equal(iLevel + 1, User.GetCharacter(0).iLevel);
		Assert.Equal(iLevel + 1, User.GetCharacter(1).iLevel);
		Assert.True(User.biTotalGold - User.biGold > biSpent);
	}

	static string DateKey(DateTime dt) => dt.ToString("yyyyMMddHHmmss");
	static DateTime Now => CSingletonMono<CWebManager>.newInstance.GetRealTime();

	// Offline progress rules (CalcOffLineStage), on the running main map: one battle a minute,
	// three with the offline package (812), never past the best stage, nothing under a minute or
	// for the first-install key, and each grant reported once.
	[Fact]
	public void OfflineRules_BattlesPerMinute_PackageTriples_CappedAtBestStage()
	{
		Play();
		CSimulationManager pSim = Manager<CSimulationManager>(CManager.EManagerID.MI_SIMULATION_MANAGER);
		User.iTotalMaxStage = 1000;

		User.lSaveDateKey = 20160415123022;
		Assert.Equal(7, pSim.CalcOffLineStage(7));
		User.lSaveDateKey = long.Parse(DateKey(Now.AddSeconds(-50)));
		Assert.Equal(7, pSim.CalcOffLineStage(7));

		User.lSaveDateKey = long.Parse(DateKey(Now.AddHours(-2)));
		Assert.Equal(User.iNowStage + 120, pSim.CalcOffLineStage(User.iNowStage));
		User.dicBuyPackageDayItem[812] = long.Parse(DateKey(Now.AddDays(1)));
		Assert.Equal(User.iNowStage + 360, pSim.CalcOffLineStage(User.iNowStage));
		User.iTotalMaxStage = 300;
		Assert.Equal(300, pSim.CalcOffLineStage(User.iNowStage));
	}

	// Game speed rules (the speed button and COptionControl.GetGameSpeed): without a speed
	// package or ad time the button opens the shop and changes nothing; a running 1.5x package
	// speeds the game while the toggle is on; an expired one does not.
	[Fact]
	public void SpeedRules_ShopWithoutAllowance_PackageOnlyWhileRunning()
	{
		Play();
		GameHost.Frames(10);
		COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		// A player whose starter speed days (809) and ad times are over.
		User.dicBuyPackageDayItem.Remove(809);
		User.dAdTime2 = User.dAdTime3 = User.dAdTime4 = User.dAdTime5 = 0;
		pOption.bGameSpeed = false;
		GameHost.Run("click gamespeed_set");
		Assert.False(pOption.bGameSpeed);
		Assert.NotNull(CGamePlayUI.Instance.GetChildUI(CChildUI.EChildID.buyPoint));

		User.dicBuyPackageDayItem[803] = long.Parse(DateKey(Now.AddDays(1)));
		GameHost.Run("click gamespeed_set");
		Assert.True(pOption.bGameSpeed);
		Assert.Equal(1.5f, Time.timeScale);
		User.dicBuyPackageDayItem[803] = long.Parse(DateKey(Now.AddDays(-1)));
		Assert.Equal(1f, pOption.GetGameSpeed());
	}

	[Fact] // the arena from the lobby's arena button (open from the third return): its panel, the ready screen, the fight against the matched opponent; the time limit decides by HP
	public void Arena_FromTheArenaButton_EnemyTeamSpawnsAndTheTimeLimitDecidesByHp()
	{
		ReturnedSave.Play();
		Assert.True(Until(() => User.pPVPInfo.iPvpKey != 0 && Shows("Btt_arena")), GameHost.Screen());
		GameHost.Run("click Btt_arena");
		GameHost.Run("click Btt_PvP_ready_pvpmatch");
		Assert.True(Until(() => Shows("Btt_PvP_startpvp_ready"), 60), GameHost.Screen());
		GameHost.Run("click Btt_PvP_startpvp_ready");
		PlayAgain();
		Assert.Equal(stMapInfo.e_Type.pvp, Manager<CMapManager>(CManager.EManagerID.MI_MAP_MANAGER).sMapInfo.eType);
		CUnit pMine = Units.GetUserUnit();
		CUnit pTheirs = Units.GetOtherUserUnit(CSingleton<CClient>.Instance.pUser.lUserSeq);
		Assert.Equal(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq, pTheirs.lUserSeq);
		Assert.True(Until(() => CSingleton<CClient>.Instance.pGameMode.bEnd, 2400));
		float fMine = CDefine.CalPercent(pMine.pUnitInfo.biMaxHP, pMine.pUnitInfo.biHP);
		float fTheirs = CDefine.CalPercent(pTheirs.pUnitInfo.biMaxHP, pTheirs.pUnitInfo.biHP);
		Assert.Equal(fMine > fTheirs, CSingleton<CClient>.Instance.pGameMode.bWin);
		Assert.Equal(fMine < fTheirs, CSingleton<CClient>.Instance.pGameMode.bLose);
		Assert.True(Until(() => State.EventState == CState.E_EVENT_STATES.ESTATE_RESULT || State.EventState == CState.E_EVENT_STATES.ESTATE_END_GAME, 120));
	}

	[Fact] // the time dungeon from the lobby's hell gate button (best stage 500) on its day (zone 6: Saturday on the servers' clock): its panel lists the gate, whose ready panel starts it; the team stands on the map's regen points and surviving the time wins
	public void TimeDungeon_FromTheHellGateButton_TeamStandsOnItsRegenPointsAndSurvivingTheTimeWins()
	{
		DateTime dtNow = DateTime.Now;
		StandInServers.TestClockShift = dtNow.Date.AddDays((6 - (int)dtNow.DayOfWeek + 7) % 7).AddHours(12) - dtNow;
		ReturnedSave.Play();
		Assert.True(Until(() => Shows("Btt_select_hellgate")), GameHost.Screen());
		GameHost.Run("click Btt_select_hellgate");
		Assert.True(Until(() => Shows("Btt_dungeon_hellgate0"), 60), GameHost.Screen());
		GameHost.Run("click Btt_dungeon_hellgate0");
		// The gate's ready panel shows the gate (map 6010, its name's text); its start goes in with the time team (the player's team at first).
		Assert.Equal(6010, CSingleton<CGlobalUI>.Instance.iSelectMap);
		Assert.Equal("Dungeon 1", GameHost.FindActive("txt_map_name_challengeready").GetComponent<UILabel>().text);
		GameHost.Run("click Btt_start_challengeready");
		PlayAgain();
		cTeamInfo pTeam = User.GetTeam(e_TeamType.time);
		Assert.Equal(2, pTeam.CharacterCount());
		CMapManager pMap = Manager<CMapManager>(CManager.EManagerID.MI_MAP_MANAGER);
		Assert.Equal(stMapInfo.e_Type.time, pMap.sMapInfo.eType);
		for (byte i = 0; i < 2; ++i)
		{
			Vector3 v3Regen = pMap.GetMapRegen((10 + i).ToString()).v3Position;
			Assert.Equal(v3Regen.x, Units.GetUnit(pTeam.GetUnitIndex(i)).pMove.v3StartPosition.x, 1);
		}
		Assert.True(Until(() => CSingleton<CClient>.Instance.pGameMode.bWin, 900));
		Assert.True(Until(() => Shows("Btt_result_ok_result"), 300), GameHost.Screen());
	}

	[Fact] // the guild raid from the guild panel's raid button (its boss list): the chosen boss's raid panel starts the fight; the player's row shows the player's raid team and each of its heroes fights beside a guild mate, the mate under the player; the boss's bar falls as it is hit, and its fall clears the raid
	public void GuildRaid_FromTheBossList_MatesFightUnderThePlayerAndTheBossBarFallsToAClear()
	{
		BattleTests.MakeGuild();
		// A guild mate of the raid (a player with a raid team, of friend type play): nothing in the game marks the raid's other players yet.
		CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
		CUser pMate = new CUser();
		pMate.lUserSeq = 900002;
		pMate.eFriendType = CUser.e_FriendType.play;
		pUserControl.AddUser(pMate);
		pMate.pUserInfo.NewCharacter(1);
		pMate.pUserInfo.GetTeam(e_TeamType.guild_raid).AddTeamCharacter(new cTeamCharacter(0, 1, 0));
		GameHost.Run("click Btt_guild_raid_guild");
		Assert.True(Until(() => Shows("Btt_select_boss0"), 60), GameHost.Screen());
		GameHost.Frames(6);
		GameHost.Run("click Btt_select_boss0");
		Assert.True(Until(() => Shows("Btt_play_guild_raid_guildraid"), 60), GameHost.Screen());
		// The player's own row (the first: the master) shows the raid team, the team the player plays with (Lucy, Crow), and no other hero.
		string Icon(string strName) => GameHost.FindActive(strName)?.GetComponent<UISprite>().spriteName;
		Assert.True(Until(() => Icon("slot2_guild_raid0") == "icon_crow", 300), GameHost.Screen());
		Assert.Equal(("icon_lucy", false), (Icon("slot1_guild_raid0"), Shows("slot3_guild_raid0")));
		GameHost.Run("click Btt_play_guild_raid_guildraid");
		PlayAgain();
		Assert.Equal("GuildRaid", GameHost.Scene);
		Assert.All(new[] { "uilabel_hp0", "uilabel_hp1" }, s => Assert.NotEqual(string.Empty, Label(s)));   // both of the player's heroes fight
		Assert.Equal(7010, CSingleton<CClient>.Instance.pGameMode.iSelectMap);
		CUnit pMateUnit = Assert.Single(Units.GetGuildRaidUnit());
		Assert.Equal(pMate.lUserSeq, pMateUnit.lUserSeq);
		Assert.Equal(CSingleton<CClient>.Instance.pUser.lUserSeq, pMateUnit.lParentUserSeq);
		Vector3 v3Regen = Manager<CMapManager>(CManager.EManagerID.MI_MAP_MANAGER).GetMapRegen("10").v3Position;
		Assert.Equal(v3Regen.x, Units.GetUserUnit().pMove.v3StartPosition.x, 1);
		float Fill() => GameHost.FindActive("hp_bar_fillboss")?.GetComponent<UISprite>().fillAmount ?? 0f;
		Assert.True(Until(() => Fill() > 0f && Fill() < 1f, 300), GameHost.Screen());
		float fFill = Fill();
		Assert.True(Until(() => Fill() < fFill, 300), GameHost.Screen());
		Assert.True(Until(() => Shows("txt_result_title_result"), 900), GameHost.Screen());
		Assert.Equal("Guild Raid 1 Clear", GameHost.FindActive("txt_result_title_result").GetComponent<UILabel>().text);
	}

	// Another player of the servers with a team of that kind (2 chaos: formation, slot1..10; 3 guild
	// war: formation, slot1..5, power, arena rank), its heroes' stats as its device uploaded them.
	static ServerState.User Rival(int iTeamKind, params string[] team)
	{
		ServerState.User rival = Server.Login(Guid.NewGuid().ToString("N"), "US", out bool bNew);
		rival.strNick = "Rival";
		if (team.Length > 0)
			rival.dicTeam[iTeamKind] = team;
		foreach (string strHero in new[] { "0", "1" })
			rival.dicChar[int.Parse(strHero)] = new System.Collections.Generic.Dictionary<string, string> { ["character"] = strHero, ["skin"] = "0", ["grade"] = "1",
				["mastery"] = "1", ["masterrank"] = "0", ["attack"] = "50", ["defence"] = "10", ["maxhp"] = "3000", ["cri_percent"] = "0", ["cri_attack"] = "0",
				["attack_speed"] = "0", ["move_speed"] = "0", ["defence_penetrate"] = "0", ["defence_mastery"] = "0", ["skill1"] = "1", ["skill2"] = "1",
				["skill5"] = "0", ["skill11"] = "0", ["skill21"] = "0", ["skill25"] = "0" };
		return rival;
	}

	[Fact]
	public void Chaos_FromTheLobby_RivalTeamSpawnsAndTheResultGoesToTheServer()
	{
		Boot(true);
		User.iTotalMaxStage = 1000; // chaos opens at stage 1000
		ServerState.User rival;
		lock (Server.Lock)
		{
			rival = Rival(2, "0", "0", "1", "99", "99", "99", "99", "99", "99", "99", "99");
			rival.chaos.iPoint = Server.GetUser(Seq).chaos.iPoint = 1234;   // the nearest in points of the players the other tests made
		}
		EnterField();
		Assert.Empty(GameHost.Run("click Btt_chaos"));
		Assert.True(Until(() => User.pChaosInfo.lEnemySeq == rival.lUserSeq, 300), GameHost.Screen());
		int iTickets = User.pChaosInfo.iPvpCount;
		Assert.Empty(GameHost.Run("click Btt_PvP_start_chaos"));
		PlayAgain();
		Assert.Equal("Chaos", GameHost.Scene);
		// One ticket spent (the server's count: the client's clock runs 4 h ahead of the stand-in's date keys, see report).
		lock (Server.Lock)
			Assert.Equal(iTickets - 1, Server.GetUser(Seq).chaos.iCount);
		Assert.Equal(2, Units.lstUnit.Count(u => u != null && u.lUserSeq == rival.lUserSeq));
		Assert.Equal(2, Units.lstUnit.Count(u => u != null && u.lUserSeq == Seq));
		Assert.True(Until(() => CSingleton<CClient>.Instance.pGameMode.bEnd, 2400));
		bool bWin = CSingleton<CClient>.Instance.pGameMode.bWin;
		Assert.True(Until(() => User.pChaosInfo.iPvpWin + User.pChaosInfo.iPvpLose == 1, 600), GameHost.Screen());
		lock (Server.Lock)
			Assert.Equal(bWin ? 1 : 0, Server.GetUser(Seq).chaos.iWin);
		Assert.Equal(bWin ? 1 : 0, User.pChaosInfo.iPvpWin);
		Assert.Equal(bWin ? 1244 : 1224, User.pChaosInfo.iPoint);
	}

	[Fact]
	public void GuildWar_FromTheWarPanel_RivalTeamSpawnsAndTheResultGoesToBothGuilds()
	{
		// A war day (Thursday noon of this week) on the servers' clock.
		DateTime dtNow = DateTime.Now;
		StandInServers.TestClockShift = dtNow.Date.AddDays(-(((int)dtNow.DayOfWeek + 6) % 7)).AddDays(3.5) - dtNow;
		Boot(true);
		EnterField();
		lock (Server.Lock)
			if (Server.dicGuild.Count % 2 == 1) // guilds are paired by creation order: ours, then the rival's
				Server.CreateGuild(Rival(3), "Filler", "00");
		User.sHunterRank = 3;	// (a new account of its own: the rank the guild needs, as a save would give it)
		GameHost.Run("click Btt_guild_set");
		GameHost.Run("type input_guild_name_guild Warband");
		GameHost.Run("click Btt_guild_create_guild");
		Assert.True(Until(() => User.pGuild?.pGWar != null), GameHost.Screen());   // the guild's first war state (the lobby asks for it once the guild is made)
		ServerState.User rival;
		ServerState.Guild pMine, pTheirs;
		lock (Server.Lock)
		{
			rival = Rival(3, "0", "0", "1", "99", "99", "99", "0", "0");
			pMine = Server.GetGuild(User.pGuild.lGuildSeq);
			pTheirs = Server.CreateGuild(rival, "Bears", "01");
			// The leaders' war teams of slot 0, as their chat packets leave them.
			pMine.dicWarTeam[0] = new[] { Seq, 0L, 0L, 0L, 0L };
			pTheirs.dicWarTeam[0] = new[] { rival.lUserSeq, 0L, 0L, 0L, 0L };
		}
		GameHost.Run("click Btt_guild_war_guild");
		cFriend pFoe = null;
		Assert.True(Until(() => (pFoe = User.pGuild.pGWar?.GetTeamGWar(User.pGuild.lGuildSeq, (byte)0).pEnemyTeamGWar?.pGuild?.GetFriend(rival.lUserSeq)) != null
			&& pFoe.pWar.biTeamPower > 0, 600), GameHost.Screen());
		Assert.Empty(GameHost.Run("click guild_war_element(Clone)0"));	// the rival, the one member of their war team
		Assert.Empty(GameHost.Run("click Btt_PvP_start_ready"));
		PlayAgain();
		Assert.Equal(stMapInfo.e_Type.guild_war, Manager<CMapManager>(CManager.EManagerID.MI_MAP_MANAGER).sMapInfo.eType);
		Assert.Equal(2, Units.lstUnit.Count(u => u != null && u.lUserSeq == rival.lUserSeq));
		Assert.True(Until(() => CSingleton<CClient>.Instance.pGameMode.bEnd, 2400));
		bool bWin = CSingleton<CClient>.Instance.pGameMode.bWin;
		Assert.True(Until(() => { lock (Server.Lock) return pMine.lstWarResult.Count == 1; }, 600), GameHost.Screen());
		Assert.Equal(rival.lUserSeq, pMine.lstWarResult[0].lEnemySeq);
		Assert.Equal(bWin, pMine.lstWarResult[0].bPvpWin);
		// The chat server passes it back: the attack is counted on the player's war team.
		Assert.True(Until(() => User.pGuild.pGWar.GetTeamGWar(User.pGuild.lGuildSeq, Seq).lstRankGWar.Count == 1, 300));
	}

	[Fact]
	public void Pause_Speed_GiveUp()
	{
		Play();
		GameHost.Frames(10);
		float fSpeed = Time.timeScale;
		GameHost.Run("click Btt_stop");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Shows("Btt_stop_closestop"));
		GameHost.Run("click Btt_stop_closestop");
		Assert.Equal(fSpeed, Time.timeScale);
		Assert.False(Shows("Btt_stop_closestop"));

		COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		bool bSpeed = pOption.bGameSpeed;
		GameHost.Run("click gamespeed_set");
		Assert.Equal(!bSpeed, pOption.bGameSpeed);
		Assert.Equal(pOption.GetGameSpeed(), Time.timeScale);

		GameHost.Run("click Btt_exit");
		Assert.Equal(0f, Time.timeScale);
		GameHost.Run("click Btt_giveup_okOpenGiveUp");
		Assert.Equal(1f, Time.timeScale);
		PlayAgain();
	}

	[Fact]
	public void Sound_IntroVoiceAndStageBgmPlay()
	{
		Play();
		GameHost.Frames(30);
		AudioSource pBgm = GameObject.Find("bgm_stage1").GetComponent<AudioSource>();
		Assert.True(pBgm.isPlaying && pBgm.loop);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.name == "bgm_stage1");
		// The leader's intro line (sound table column 시작대사) was loaded to be played.
		Assert.Equal("AudioSource", GameObject.Find("lucy_start").transform.parent.name);
	}

	[Fact] // a pad plugged in at the title points at a button, its stick moves the point to Play and its A button plays; in the field its stick runs the leader, Start pauses and Back opens the give-up
	public void Gamepad_PicksAndPressesTheTitleMenu_StartPausesAndBackOpensGiveUp()
	{
		Boot();
		GameHost.Run("pad Controller");
		Assert.True(Until(() => Shows("demong_joypad_point(Clone)"), 60), GameHost.Screen());
		Assert.Equal("Btt_cloud", GameHost.FindActive("demong_joypad_point(Clone)").transform.parent.name);   // the top right-most
		GameHost.Run("tilt 1 0");
		Assert.Equal("Btt_play", GameHost.FindActive("demong_joypad_point(Clone)").transform.parent.name);
		GameHost.Run("tilt 0 0");
		GameHost.Run("button 0");
		Assert.True(Until(() => Shows("Btt_opening_skip")), GameHost.Screen());
		GameHost.Run("click Btt_opening_skip");
		Assert.True(Until(() => GameHost.Scene == "GamePlay" && State.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING), GameHost.Screen());
		Popups.CloseAll();
		// The left stick runs the leader (the heroes' own fight off).
		foreach (CUnit u in Units.lstUnit.Where(u => u.eUnitType == CUnit.e_UnitType.user))
			u.bUseAuto = false;
		GameHost.Frames(60);
		Vector3 v3Start = Units.GetUserUnit().pMove.vPosition;
		GameHost.Run("tilt 1 0");
		GameHost.Frames(30);
		Assert.True(Units.GetUserUnit().pMove.vPosition.x > v3Start.x + 1f, v3Start + " -> " + Units.GetUserUnit().pMove.vPosition);
		GameHost.Run("tilt 0 0");
		GameHost.Run("button 6");
		Assert.True(Shows("Btt_stop_closestop"));
		Assert.Equal(0f, Time.timeScale);
		GameHost.Run("click Btt_stop_closestop");
		GameHost.Run("button 4");
		Assert.True(Shows("Btt_giveup_okOpenGiveUp"));
		Assert.Equal(0f, Time.timeScale);
	}

	// Through Loading into a new play scene, until its round plays.
	static void PlayAgain()
	{
		CGamePlay pOld = CSingletonMono<CGamePlay>.Instance;
		Assert.True(Until(() => GameHost.Scene == "Loading"), GameHost.Screen());
		Assert.True(Until(() => GameHost.Scene != "Loading" && CSingletonMono<CGamePlay>.Instance != pOld
			&& CManager.Manager(CManager.EManagerID.MI_GAME_MAIN) != null && State.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING), GameHost.Screen());
	}

	public void Dispose()
	{
		Time.timeScale = 1f;
		StandInServers.TestClockShift = TimeSpan.Zero;
		GameHost.IdleFrames = 5;
	}

}
