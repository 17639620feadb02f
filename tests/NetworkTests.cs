using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestSetup;

// The network and social jobs, played from the start against the stand-in servers
// through the game's own managers and panels.
public class NetworkTests : IDisposable
{
	static CWebManager Web => CSingletonMono<CWebManager>.newInstance;
	static GuildManager Guild => CSingletonMono<GuildManager>.newInstance;

	static bool Until(Func<bool> done, int iFrames = 900) => Wait.Until(done, iFrames, () =>
	{
		GameHost.Frames(1);
		s_peer?.Process();
	});

	// A fresh player at the title, logged in to the web server and to chat.
	static void Start(string strDevice = null, string strDir = null)
	{
		GameHost.Start(strDir ?? Path.Combine(Path.GetTempPath(), "nettests", Guid.NewGuid().ToString("N")));
		// A device of its own, so that each test is its own account on the shared servers.
		CSingleton<CGlobalUI>.Instance.m_strDeviceID = strDevice ?? Guid.NewGuid().ToString("N");
		Assert.True(Until(() => GameHost.FindActive("Btt_play") != null && StandInServers.IsOnline(Seq)), GameHost.Screen());
	}

	// The same player in the lobby (the main field), with what a save would hold for the social
	// panels: hunter rank 3 (the guild) and three returns (the arena).
	static void Lobby()
	{
		User.sHunterRank = 3;
		User.iReturnCount = 3;
		EnterField();
	}

	// The index of the grid cell whose label strLabel<i> reads strText.
	static int Cell(string strLabel, string strText) =>
		Enumerable.Range(0, 10).FirstOrDefault(i => GameHost.FindActive(strLabel + i)?.GetComponent<UILabel>().text == strText, -1);

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_TIME_URL11", null);
		StandInServers.TestClockShift = TimeSpan.Zero;
		s_peer?.m_connection.Disconnect();
		s_peer = null;
		CDefine.SetServers(GameHost.ServerHost, (ushort)GameHost.HttpPort, (ushort)GameHost.ChatPort);
	}

	// Another player of the servers (offline), as a second device would have made.
	static ServerState.User Other(string strNick)
	{
		bool bNew;
		lock (Server.Lock)
		{
			ServerState.User user = Server.Login(Guid.NewGuid().ToString("N"), "US", out bNew);
			user.strNick = strNick;
			return user;
		}
	}

	// The player's own guild, made through the lobby's guild panel (Lobby first).
	static cGuild CreateGuild(string strName)
	{
		Click("Btt_guild_set");
		GameHost.Run("type input_guild_name_guild " + strName);
		Click("Btt_guild_create_guild");
		Assert.True(Until(() => User.pGuild != null), GameHost.Screen());
		return User.pGuild;
	}

	// A second player's chat client (another device), logged in as that user.
	class Peer : NetworkLibrary.Server.Client
	{
		public readonly System.Collections.Generic.List<PKS_PACKET> lstGot = new System.Collections.Generic.List<PKS_PACKET>();
		public Peer(long lUserSeq) : base(new ChatServer.CChatPacket(), GameHost.ServerHost, GameHost.ChatPort, "peer")
		{
			s_peer = this;
			var login = new ChatServer.CChatPacket.C_CS_REQ_LOGIN();
			login.lUserSeq.n = lUserSeq;
			login.lstFriend.array = new NetworkLibrary.PLong[0];
			Assert.True(Until(() => m_connection != null && Got(ChatServer.CChatPacket.SUB.CS_C_RES_CONNECT)));
			Send(login);
			Assert.True(Until(() => StandInServers.IsOnline(lUserSeq)));
		}
		public override void OnInitCryptCallBack() { Send(new ChatServer.CChatPacket.C_CS_REQ_CONNECT()); }
		public override void ProcessPacket(PKS_PACKET p) { lock (lstGot) lstGot.Add(p); }
		public void Send(PKS_PACKET p) { m_connection.SendPacket(p, true); }
		public bool Got(ChatServer.CChatPacket.SUB sub) { lock (lstGot) return lstGot.Any(p => p.GetSUB() == (int)sub); }
	}
	static Peer s_peer;

	[Fact] // connect and login at the start; the server's keep-alive answered (the logout: SelectServer_OkSwitchesAddressesAndChatLogsInAgain)
	public void ChatSession_LogsInAndAnswersKeepAlive()
	{
		Start();
		Assert.Equal(User.strName, Server.GetUser(Seq).strNick);
		int iAlive = StandInServers.Count("chat C_CS_KEEP_ALIVE " + Seq);
		StandInServers.SendKeepAlive();
		Assert.True(Until(() => StandInServers.Count("chat C_CS_KEEP_ALIVE " + Seq) > iAlive));
	}

	[Fact] // the time sources; the second one, its first address set to a closed port, fails over from URL11 to URL12
	public void ServerTime_SyncsAndFailsOver()
	{
		Environment.SetEnvironmentVariable("GAME_TIME_URL11", "http://127.0.0.1:1/time1");
		Start();
		Assert.Equal("http://127.0.0.1:1/time1", CDefine.TIME_URL11);
		Assert.True(Until(() => Web.CompleteLoad()));
		Assert.True(Math.Abs((Web.GetRealServerTime() - DateTime.Now).TotalSeconds) < 5);
		Assert.Equal(4.0, Math.Round((Web.GetServerTime() - Web.GetRealServerTime()).TotalHours));
		int iTime2 = StandInServers.Count("/time2");
		Web.TimeServer2();
		Assert.True(Until(() => StandInServers.Count("/time2") > iTime2));
		GameHost.Frames(5);
		Assert.True(Math.Abs((Web.GetServerTime2() - DateTime.Now).TotalSeconds) < 5);
	}

	[Fact] // from the lobby's guild button: create, settings, an applicant accepted, graded and kicked, then leave
	public void GuildMembership_CreateAcceptGradeKickLeave()
	{
		Start();
		Lobby();
		cGuild pGuild = CreateGuild("Wolves");
		Assert.Contains("txt_guild_name_guild label \"Wolves\"", GameHost.Screen());
		Assert.Equal((byte)3, Server.GetGuild(pGuild.lGuildSeq).Get(Seq).btGrade);
		Click("Btt_guild_info_guild");
		GameHost.Run("type input_guild_message_guildinfo Hunt at nine");
		Click("Btt_guild_setting_guildinfo");
		Click("Btt_guild_setting_join_guildinfo");	// by approval
		Assert.True(Until(() => Server.GetGuild(pGuild.lGuildSeq).strMessage == "Hunt at nine" && Server.GetGuild(pGuild.lGuildSeq).btType == 1));
		// Another player applies; the leader sees the applicant, accepts, raises and then kicks.
		ServerState.User other = Other("Robin");
		var peer = new Peer(other.lUserSeq);
		var join = new ChatServer.CChatPacket.C_CS_GUILD_JOIN();
		join.lGuildSeq.n = pGuild.lGuildSeq;
		join.btType.n = 1;
		peer.Send(join);
		Assert.True(Until(() => Cell("txt_guild_member_join_name", "Robin") >= 0), GameHost.Screen());
		Click("Btt_guild_invite_ok" + Cell("txt_guild_member_join_name", "Robin"));
		Assert.True(Until(() => !Server.GetGuild(pGuild.lGuildSeq).Get(other.lUserSeq).bJoin && Cell("txt_guild_member_name", "Robin") >= 0), GameHost.Screen());
		Click("Btt_guild_member_info" + Cell("txt_guild_member_name", "Robin"));
		Click("Btt_member_grade_guildmember");
		Assert.True(Until(() => User.pGuild.GetFriend(other.lUserSeq).eGuildGrade == cFriend.e_GuildGrade.elite));
		Click("Btt_member_out_guildmember");
		Assert.True(Until(() => User.pGuild.GetFriend(other.lUserSeq) == null && Server.GetGuild(pGuild.lGuildSeq).Get(other.lUserSeq) == null));
		Click("Btt_guild_out_guildinfo");
		Assert.True(Until(() => User.pGuild == null));
		Assert.Equal(0L, Server.GetUser(Seq).lGuildSeq);
	}

	[Fact] // from the guild button: search and join an open guild of another player
	public void GuildMembership_SearchAndJoinOpenGuild()
	{
		Start();
		ServerState.Guild guild;
		lock (Server.Lock)
			guild = Server.CreateGuild(Other("Lead"), "Falcons", "03");
		Lobby();
		Click("Btt_guild_set");
		GameHost.Run("type input_guild_search_guild Falc");
		Click("Btt_guild_search_guild");
		Assert.True(Until(() => GameHost.Screen().Contains("Falcons")));
		GameHost.Run("type input_guild_join_guild " + guild.lGuildSeq);
		Click("Btt_guild_join_guild");
		Assert.True(Until(() => User.pGuild != null && User.pGuild.lGuildSeq == guild.lGuildSeq), GameHost.Screen());
		Assert.False(guild.Get(Seq).bJoin);
	}

	[Fact] // from the lobby's friend button: another player's invite accepted, a message from them read, their hunter for summons, then removed
	public void Friends_AcceptMessageRemove()
	{
		Start();
		Lobby();
		ServerState.User other = Other("Robin");
		var peer = new Peer(other.lUserSeq);
		var invite = new ChatServer.CChatPacket.C_CS_FRIEND_INVITE();
		invite.lUserSeq.n = Seq;
		peer.Send(invite);
		Assert.True(Until(() => User.GetFriend(other.lUserSeq) != null));
		Click("Btt_friend_set");
		Click("Btt_friend_invite_ok" + Cell("txt_friend_name", "Robin"));
		Assert.True(Until(() => User.GetFriend(other.lUserSeq).eType == cFriend.e_Type.friend && peer.Got(ChatServer.CChatPacket.SUB.CS_C_FRIEND_INVITE_OK)));
		cFriend pFriend = User.GetFriend(other.lUserSeq);
		Assert.True(pFriend.bConnectFlag);
		var msg = new ChatServer.CChatPacket.C_CS_CHAT_MESSAGE();
		msg.lUserSeq.n = Seq;
		msg.strMessage.str = "hi there";
		peer.Send(msg);
		Assert.True(Until(() => GameHost.FindActive("new_mark_friend_talk" + Cell("txt_friend_name", "Robin")) != null), GameHost.Screen());
		Click("Btt_friend_message" + Cell("txt_friend_name", "Robin"));
		Assert.Equal(0, pFriend.iNewChat);
		// Summons: the friend's arena hunter, as their last arena fight left it on the server, which the next start reads.
		lock (Server.Lock)
		{
			other.dicTeam[1] = new[] { "0", "3", "99", "99", "99", "99" };
			other.dicChar[3] = new System.Collections.Generic.Dictionary<string, string> { { "character", "3" }, { "skin", "0" }, { "grade", "2" }, { "mastery", "1" },
				{ "attack", "1500" }, { "defence", "700" }, { "maxhp", "3000" } };
		}
		Start(CSingleton<CGlobalUI>.Instance.m_strDeviceID, GameHost.RunDir);
		Assert.True(Until(() => User.GetFriendSummonInfo(other.lUserSeq) != null));
		Assert.Equal(3, User.GetFriendSummonInfo(other.lUserSeq).iCharacterIndex);
		Assert.Equal("1500", User.GetFriendSummonInfo(other.lUserSeq).biAttack.ToString());
		Lobby();
		Click("Btt_friend_set");
		Click("Btt_friend_remove_mode_friend");
		Click("Btt_friend_remove_ok" + Cell("txt_friend_name", "Robin"));
		Assert.True(Until(() => User.GetFriend(other.lUserSeq) == null && peer.Got(ChatServer.CChatPacket.SUB.CS_C_FRIEND_REMOVE)));
	}

	[Fact] // the recommend list fills from other players the servers know, online state included; one is invited from its row
	public void Friends_RecommendThenInvite()
	{
		Start();
		Lobby();
		ServerState.User old = Other("Olaf");
		lock (Server.Lock)
			old.dtLogin = DateTime.Now.AddDays(-3);
		ServerState.User other = Other("Marian");
		var peer = new Peer(other.lUserSeq);
		Click("Btt_friend_set");
		Click("Btt_friend_recommend_friend");
		Assert.True(Until(() => User.GetRecommend(other.lUserSeq) != null && User.GetRecommend(other.lUserSeq).bConnectFlag), GameHost.Screen());
		Assert.Null(User.GetRecommend(Seq));
		Assert.Contains("txt_friend_recommend_name0 label \"Marian\"", GameHost.Screen());
		Assert.Contains("txt_friend_recommend_num1 label \"Offline (3 days ago)\"", GameHost.Screen());	// Olaf's last login
		Click("Btt_friend_recommend_search_ok0");
		Assert.True(Until(() => peer.Got(ChatServer.CChatPacket.SUB.CS_C_FRIEND_INVITE)));
		Assert.Equal(cFriend.e_Type.invite, User.GetFriend(other.lUserSeq).eType);
		Assert.Null(User.GetRecommend(other.lUserSeq));
		Assert.Contains("txt_friend_name0 label \"Marian\"", GameHost.Screen());
	}

	[Fact] // the lobby's chat window: closed, a guild line counted unread, opened on the guild tab to show it, then the notice tab
	public void ChatWindow_CloseOpenAndTabs()
	{
		Start();
		Lobby();
		Assert.NotNull(GameHost.FindActive("txt_No_Guild"));
		cGuild pGuild = CreateGuild("Ravens");
		Click("Btt_Chat_close");
		Assert.Null(GameHost.FindActive("Guild_Chat_Window"));
		Click("Btt_guild_info_guild");
		GameHost.Run("type input_guild_chat_guildinfo hello lobby");
		Click("Btt_guild_chat_guildinfo");
		Assert.True(Until(() => User.pGuild.iNewChat == 1));
		Click("Btt_Chat_close");
		Assert.Contains("hello lobby", GameHost.FindActive("Label_guild_chat").GetComponent<UILabel>().text);
		Assert.Equal(0, User.pGuild.iNewChat);
		User.AddNoticeChat(9, "RED", "GM", "Maintenance at six", DateTime.Now);
		Click("Tab_Chat_notice");
		Assert.Null(GameHost.FindActive("Guild_Chat_Window"));
		Assert.Contains("[GM] Maintenance at six", GameHost.FindActive("ChatArea_window").GetComponent<UILabel>().text);
	}

	[Fact] // from the lobby's options, another server of the list picked and confirmed; the chat logs out, and in again after the restart
	public void SelectServer_OkSwitchesAddressesAndChatLogsInAgain()
	{
		Start();
		Lobby();
		long lSeq = Seq;
		string strAddress = CDefine.SERVER_URL + "index.php";
		Assert.Equal(1, SelectServerManager.newInstance.iServerIndex);
		CDefine.ACCOUNT_URL = CDefine.TIME_URL1 = null;
		Click("Btt_option");
		Assert.Contains("Label_current_server label \"Current server\n(Hunters 1)\"", GameHost.Screen());
		Click("Btt_server");
		Assert.Contains("txt_select_server2_server label \"Hunters 2\"", GameHost.Screen());
		Assert.True(GameHost.Screen().Contains("checkmark_select_server1_server"), GameHost.Screen());
		Click("element_select_server(Clone)2_server");
		Click("Btt_set_server_server");
		Assert.Equal(2, SelectServerManager.newInstance.iServerIndex);
		Assert.Equal(strAddress, CDefine.ACCOUNT_URL);
		Assert.Equal(CDefine.SERVER_URL + "servertime.php", CDefine.TIME_URL1);
		Assert.Contains("txt_popup_set_ok_contents9999 label \"Moved to Hunters 2. The game starts again.\"", GameHost.Screen());
		Assert.True(Until(() => !StandInServers.IsOnline(lSeq)));
		Click("Btt_popup_set_ok9999");
		Assert.True(Until(() => StandInServers.IsOnline(lSeq)), GameHost.Screen());
	}

	[Fact] // from the lobby's team info, a flag picked and confirmed: setnation, free the first time
	public void SelectNation_FirstChangeIsFree()
	{
		Start();
		Lobby();
		Click("Btt_team_name_back");
		Click("Btt_nations_change_teamInfo");
		string strFlag = ((CLanguageControl)Client.Control(CControl.EControlID.CI_LANG_CONTROL)).GetFlag().First(f => f != CSingleton<CGlobalUI>.Instance.m_strCountry);
		Click("demong_nation_element(Clone)" + strFlag);
		Click("Btt_nation_oknationok");
		Assert.True(Until(() => CSingleton<CGlobalUI>.Instance.m_strCountry == strFlag), GameHost.Screen());
		Assert.Equal(strFlag, Server.GetUser(Seq).strCountry);
		Assert.Equal(1, User.iCountryCount);
		Assert.False(GameHost.FindActive("Btt_nation_oknationok") != null);
		Assert.Contains("image_nations_flag_teamInfo sprite flag_" + strFlag, GameHost.Screen());
		// Kept at the next start (the chat login there sends the country the title starts with).
		Start(CSingleton<CGlobalUI>.Instance.m_strDeviceID, GameHost.RunDir);
		Lobby();
		Click("Btt_team_name_back");
		Assert.Contains("image_nations_flag_teamInfo sprite flag_" + strFlag, GameHost.Screen());
	}

	[Fact] // the arena from the lobby's button: the team the server keeps, a bot opponent, a free refresh, then the start spends a ticket and the fight begins
	public void PvpArena_ReadyRefreshStart()
	{
		Start();
		Lobby();
		Click("Btt_arena");
		Assert.True(Until(() => User.pPVPInfo.iPvpKey != 0 && GameHost.Screen().Contains("txt_pvp_ticket_pvpmatch label \"5/5\"")), GameHost.Screen());
		Click("Btt_PvP_ready_pvpmatch");
		// A new player's arena team is the starting pair; the opponent is a bot of five.
		Assert.Contains("slot_image2pvp_ready sprite icon_crow", GameHost.Screen());
		Assert.Equal(5, ((CUserControl)Client.Control(CControl.EControlID.CI_USER_CONTROL)).GetUser(Client.pGameMode.l3v3UserSeq).pUserInfo.GetTeam(e_TeamType.pvp).CharacterCount());
		Click("Btt_refresh_pvppvp_ready");
		Assert.True(Until(() => User.pPVPInfo.btRefresh == 1 && !GameHost.Screen().Contains("label_refresh_pvp_free")), GameHost.Screen());
		int iCount = User.pPVPInfo.iPvpCount;
		Click("Btt_PvP_startpvp_ready");
		Assert.True(Until(() => GameHost.Scene == "Loading"), GameHost.Screen());
		Assert.Equal(iCount - 1, User.pPVPInfo.iPvpCount);
		Assert.Equal(new[] { "0", "0", "1", "99", "99", "99" }, Server.GetUser(Seq).dicTeam[1]);
		// On the arena map both sides stand: the player's two heroes and the bot.
		Func<CUnitManager> units = () => (CUnitManager)CManager.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		Assert.True(Until(() => GameHost.Scene == "GamePlay" && units() != null && units().GetOtherUserUnit(Seq) != null, 1800), GameHost.Screen());
		Assert.Equal(stMapInfo.e_Type.pvp, ((CMapControl)Client.Control(CControl.EControlID.CI_START_INIT)).GetMapInfo(Client.pGameMode.iSelectMap).eType);
		Assert.NotNull(units().GetUserUnit());
		CUnit pBot = units().GetOtherUserUnit(Seq);
		Assert.Equal(pBot.pPlayerInfo.biBotMaxHP, pBot.pPlayerInfo.biMaxHP);	// the bot fights with the stats it was built with
	}

	[Fact] // a player attacked in the arena is offered a rematch at the lobby; declining answers it on the server
	public void PvpRematch_OfferedAfterAnAttack_DeclineAnswersIt()
	{
		Start();
		Lobby();	// the opening seen: the next start offers what the server holds
		ServerState.User rival = Other("Rival");
		lock (Server.Lock)
			Server.GetUser(Seq).strOtherNickStart = rival.strNick;	// as Rival's pvpstart against this player left it
		Start(CSingleton<CGlobalUI>.Instance.m_strDeviceID, GameHost.RunDir);
		Click("Btt_play");
		Assert.True(Until(() => GameHost.Screen().Contains("txt_popup_set_ok_no_contents9999 label \"A hunter attacked you in the arena. Fight back?\""), 3000), GameHost.Screen());
		Click("Btt_popup_set_ok_no_no9999");
		Assert.True(Until(() => Server.GetUser(Seq).strOtherNickResult == "Rival"), GameHost.Screen());
	}

	[Fact] // from the lobby's chaos button: the ranking lists the players by points; out of tickets, the start offers one for ruby
	public void ChaosRank_RankingAndATicketForRuby()
	{
		Start();
		ServerState.User top = Other("Top");
		lock (Server.Lock)
		{
			top.chaos.iPoint = 5000;
			Server.GetUser(Seq).chaos.iCount = 0;
		}
		User.iTotalMaxStage = 1000;	// chaos opens at stage 1000
		Lobby();
		User.AddCash(1000 - User.GetCash());
		Click("Btt_chaos");
		Assert.True(Until(() => Cell("name_chaos_ranker", "Top") == 0 && User.pChaosInfo.iPvpKey != 0), GameHost.Screen());
		Assert.Contains("point_chaos_ranker0 label \"5,000\"", GameHost.Screen());
		Click("Btt_PvP_start_chaos");
		Click("Btt_charge_pvp_pvpCharge");
		Assert.True(Until(() => User.pChaosInfo.iPvpCount == 1), GameHost.Screen());
		Assert.Contains("energy_count_pvpCharge label \"1/5\"", GameHost.Screen());
		Assert.Equal(Server.GetUser(Seq).iUseCash, User.iUseCash);
	}

	[Fact] // a return sends the best stage as the player's record; the stage ranking from the lobby's trophy button shows it
	public void StageRank_RecordThenRanking()
	{
		Start();
		Lobby();
		User.iTotalMaxStage = 321;   // the best of earlier runs
		User.iNowMaxStage = User.iNowStage = 60;
		Click("Btt_tears");
		Click("Btt_return_return");
		Assert.True(Until(() => User.iReturnCount == 4), GameHost.Screen());
		Click("Btt_trophy_set");
		// The player's own line (-1) under the list.
		Assert.True(Until(() => GameHost.Screen().Contains("txt_stage_no-1 label \"321\"")), GameHost.Screen());
		Assert.True(Cell("txt_stage_no", "321") >= 0);
	}

	[Fact] // a new mark for the own guild from its info panel (the first one free), kept by the server
	public void GuildMark_ChangesOnServerAndGuild()
	{
		Start();
		Lobby();
		cGuild pGuild = CreateGuild("Larks");
		Click("Btt_guild_info_guild");
		Click("guild_mark_guildinfo");
		Click("Btt_guild_mark_temp_set_07_guildmark");
		Click("Btt_guild_confirm_setting_mark_guildmark");
		Assert.True(Until(() => User.pGuild.strMarkFront == "07"), GameHost.Screen());
		Assert.Equal("07", Server.GetGuild(pGuild.lGuildSeq).strMark);
		Assert.Contains("guild_mark_guildinfo sprite guild_mark_07", GameHost.Screen());
		Assert.Contains("guild_mark_guild sprite guild_mark_07", GameHost.Screen());
		// The guild has its mark now: the next change takes 10000 ruby, and with less its confirm is refused.
		User.AddCash(10000 - User.GetCash());
		Click("guild_mark_guildinfo");
		Click("Btt_guild_mark_temp_set_03_guildmark");
		Click("Btt_guild_confirm_setting_mark_guildmark");
		Assert.True(Until(() => User.pGuild.strMarkFront == "03"), GameHost.Screen());
		Assert.Equal(0, User.GetCash());
		Click("guild_mark_guildinfo");
		Click("Btt_guild_mark_temp_set_05_guildmark");
		Click("Btt_guild_confirm_setting_mark_guildmark");
		GameHost.Frames(30);
		Assert.Equal("03", Server.GetGuild(pGuild.lGuildSeq).strMark);
		Assert.Equal(10000, Server.GetUser(Seq).iUseCash);
	}

	[Fact] // from the guild's skill button: a day's contribution raises a skill, which is turned on and reserved; then the contribution and spirit rankings
	public void GuildSkills_ContributeActivateReserveRankings()
	{
		Start();
		Lobby();
		cGuild pGuild = CreateGuild("Crows");
		lock (Server.Lock)
			Server.GetGuild(pGuild.lGuildSeq).dicSkill[1] = new[] { 0, 950 };	// 50 short of level 1
		User.AddCash(1000 - User.GetCash());
		Click("Btt_guild_skill_guild");
		Assert.True(Until(() => User.pGuild.pGSkill != null && GameHost.FindActive("Btt_guild_skill_select0") != null), GameHost.Screen());
		Click("Btt_guild_skill_select0");
		Assert.True(Until(() => Server.GetGuild(pGuild.lGuildSeq).dicSkill[1][0] == 1 && GameHost.FindActive("Btt_guild_skill_active0") != null), GameHost.Screen());
		Assert.Equal(950, User.GetCash());
		Assert.Equal(Server.GetUser(Seq).iUseCash, User.iUseCash);
		// The leader turns on the guild's buff; the skill can now be reserved.
		Click("Btt_guild_skill_active0");
		Assert.True(Until(() => User.GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_normal, false) != null), GameHost.Screen());
		Click("Btt_guild_skill_reserve_skill");
		Click("btt_guild_skill_reserve_add_reserve");
		Click("btt_guild_skill_type_1_setting");	// the type buttons pick the buff
		Assert.True(Shows("background_guild_skill_type_select_1_setting"));
		Click("btt_guild_skill_type_0_setting");
		Click("btt_guild_skill_reserve_ok_setting");
		Assert.True(Until(() => Server.GetGuild(pGuild.lGuildSeq).lstReserve.Count == 1), GameHost.Screen());
		Assert.Equal("1", Server.GetGuild(pGuild.lGuildSeq).lstReserve[0].values[0]);
		Click("btt_guild_skill_reserve_edit0");	// its row opens it again, to edit
		Assert.Equal("Edit reservation", Label("txt_guild_skill_reserve_setting_setting"));
		Click("Btt_close_setting");
		Click("Btt_close_reserve");
		Click("Btt_guild_skill_help0");
		Click("tab_guild_skill_contribute_help");
		Assert.True(Until(() => Cell("txt_guild_skill_contribute_no", "50") >= 0), GameHost.Screen());
		Click("tab_guild_skill_spirit_contribute");
		Assert.True(Until(() => GameHost.FindActive("Label_tab_guild_skill_level_empty_spirit") != null), GameHost.Screen());
	}

	[Fact] // a member's next start reads the guild back, and a reservation running now turns its buff on
	public void GuildMember_NextStart_ActivatesRunningReservation()
	{
		Start();
		string strDevice = CSingleton<CGlobalUI>.Instance.m_strDeviceID;
		Lobby();
		cGuild pGuild = CreateGuild("Owls");
		// Skill 1 (normal, level 1) reserved for five minutes ago, inside the 30-minute window of buff time level 0.
		DateTime dt = DateTime.Now.AddMinutes(-5);
		lock (Server.Lock)
		{
			Server.GetGuild(pGuild.lGuildSeq).dicSkill[1] = new[] { 1, 0 };
			Server.GetGuild(pGuild.lGuildSeq).lstReserve.Add(new ServerState.Reserve { lSeq = 1, values = new[] { "1", HttpStandIn.Str(dt),
				dt.Hour >= 12 ? "1" : "0", (dt.Hour % 12 == 0 ? 12 : dt.Hour % 12).ToString(), dt.Minute.ToString(), "0", "0", "0", "0", "0", "0", "0" } });
		}
		Start(strDevice);
		Assert.True(Until(() => User.pGuild != null && User.GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_normal, false) != null), GameHost.Screen());
	}

	[Fact] // the guild war from the guild's war button: the match, then an opposing member picked for the ready panel
	public void GuildWar_InfoThenOpponentPicked()
	{
		// A war day (Thursday noon of this week) on the servers' clock.
		DateTime dtNow = DateTime.Now;
		StandInServers.TestClockShift = dtNow.Date.AddDays(-(((int)dtNow.DayOfWeek + 6) % 7)).AddDays(3.5) - dtNow;
		Start();
		Lobby();
		lock (Server.Lock)
			if (Server.dicGuild.Count % 2 == 1)	// guilds are paired by creation order: ours, then the rival's
				Server.CreateGuild(Other("Filler"), "Filler", "00");
		cGuild pGuild = CreateGuild("Hawks");
		ServerState.User rival = Other("Rival");
		lock (Server.Lock)
		{
			rival.dicTeam[3] = new[] { "0", "0", "1", "99", "99", "99", "100", "0" };	// their war team
			ServerState.Guild pTheirs = Server.CreateGuild(rival, "Bears", "01");
			Server.GetGuild(pGuild.lGuildSeq).dicWarTeam[0] = new[] { Seq, 0L, 0L, 0L, 0L };
			pTheirs.dicWarTeam[0] = new[] { rival.lUserSeq, 0L, 0L, 0L, 0L };
		}
		Click("Btt_guild_war_guild");
		Assert.True(Until(() => User.pGuild.pGWar != null && Cell("name_guild_war_character", "Rival") >= 0), GameHost.Screen());
		Click("guild_war_element(Clone)" + Cell("name_guild_war_character", "Rival"));
		Assert.True(Until(() => GameHost.FindActive("Btt_PvP_start_ready") != null), GameHost.Screen());
		Assert.Equal(rival.lUserSeq, Guild.GetGuildWarEnemyFriend().lUserSeq);
	}

	[Fact] // the co-op raid's state from the guild's co-op button, then a ticket bought with ruby
	public void GuildCoop_InfoThenTicketForRuby()
	{
		Start();
		Lobby();
		CreateGuild("Doves");
		lock (Server.Lock)
			Server.GetUser(Seq).coop.iCount = 1;	// two raids played today
		User.AddCash(1000 - User.GetCash());
		Click("Btt_guild_coop_guild");
		Assert.True(Until(() => User.pGuild.pGCoop != null && User.pGuild.pGCoop.iPvpCount == 1), GameHost.Screen());
		Click("Btt_point_upgrade_coop");
		Assert.Contains("coop_ticket_count_ticket label \"1/3\"", GameHost.Screen());
		Click("btt_buy_coop_cash_ticket");
		Assert.True(Until(() => User.pGuild.pGCoop.iPvpCount == 2), GameHost.Screen());
		Assert.Equal(Server.GetUser(Seq).iUseCash, User.iUseCash);
		Assert.Contains("coop_ticket_count_ticket label \"2/3\"", GameHost.Screen());
	}

	[Fact] // the raid panel's first opening gives the server the team the player plays with, and the player's row shows it as the members' raid teams answer it
	public void GuildRaid_MembersTeams()
	{
		Start();
		Lobby();
		CreateGuild("Swans");
		Click("Btt_guild_raid_guild");
		Assert.True(Until(() => GameHost.FindActive("Btt_select_boss0") != null), GameHost.Screen());
		Click("Btt_select_boss0");
		string[] team = null;
		Assert.True(Until(() => Server.GetUser(Seq).dicTeam.TryGetValue(4, out team) && Label("point_guild_raid0") == team[6]), GameHost.Screen());
		Assert.Equal("0,0,1,99,99,99", string.Join(",", team.Take(6)));   // formation, Lucy, Crow, three empty slots
	}

	[Fact] // CWebManager.Send: no rows is a silent stop; a lost link asks the player, and OK sends the request again
	public void WebSend_NoRowsStopsSilently_FailureOffersARetry()
	{
		Start();
		bool bCalled = false;
		var form = new WWWForm();
		form.AddField("cmd", "nosuchcmd");
		Web.StartCoroutine(Web.Send(CDefine.ACCOUNT_URL, form.data, s => bCalled = true, false, 12345));
		int iAsked = StandInServers.Count("/index.php");
		Assert.True(Until(() => StandInServers.Count("/index.php") > iAsked));
		GameHost.Frames(30);
		Assert.False(bCalled);
		Web.StartCoroutine(Web.Send("http://127.0.0.1:1/index.php", form.data, s => bCalled = true, false, 12345));
		Assert.True(Until(() => GameHost.Screen().Contains("[12345]")), GameHost.Screen());
		Assert.False(bCalled);
		Click("Btt_popup_set_ok99995555");
		Assert.False(GameHost.Screen().Contains("[12345]"));
		Assert.True(Until(() => GameHost.Screen().Contains("[12345]")), GameHost.Screen());
	}

	// A save made here on a phone of its own (setting GAME_DEVICE_ID, as another host reads it), moved on as play
	// would to that best stage; it ends as a phone's app does. Returns the player's number.
	static long SaveOnPhone(string strPhone, string strDir, int iTotalMaxStage)
	{
		Environment.SetEnvironmentVariable("GAME_DEVICE_ID", strPhone);
		GameHost.Start(strDir);
		Assert.True(Until(() => GameHost.FindActive("Btt_play") != null && StandInServers.IsOnline(Seq)), GameHost.Screen());
		long lSeq = Seq;
		User.iTotalMaxStage = iTotalMaxStage;
		Lobby();
		GameHost.Run("quit");
		Environment.SetEnvironmentVariable("GAME_DEVICE_ID", null);
		return lSeq;
	}

	// Another host program (its own process) on a folder and phone of its own; with bJoin, on this host's ports.
	class OtherHost : IDisposable
	{
		readonly System.Diagnostics.Process m_process;
		readonly System.Text.StringBuilder m_sbOut = new System.Text.StringBuilder();
		int m_iFrom;
		public OtherHost(string strDir, string strPhone, bool bJoin)
		{
			var start = new System.Diagnostics.ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			start.Environment["GAME_DATA_DIR"] = strDir;
			start.Environment["GAME_DEVICE_ID"] = strPhone;
			if (bJoin)
			{
				start.Environment["GAME_HTTP_PORT"] = GameHost.HttpPort.ToString();
				start.Environment["GAME_CHAT_PORT"] = GameHost.ChatPort.ToString();
			}
			m_process = System.Diagnostics.Process.Start(start);
			m_process.OutputDataReceived += (o, e) => { lock (m_sbOut) m_sbOut.AppendLine(e.Data); };
			m_process.ErrorDataReceived += (o, e) => { lock (m_sbOut) m_sbOut.AppendLine(e.Data); };
			m_process.BeginOutputReadLine();
			m_process.BeginErrorReadLine();
		}
		public void Type(params string[] arrLine) { foreach (string strLine in arrLine) m_process.StandardInput.WriteLine(strLine); }
		/// <summary>What it printed since the last Forget.</summary>
		public string Out { get { lock (m_sbOut) return m_sbOut.ToString(m_iFrom, m_sbOut.Length - m_iFrom); } }
		public void Forget() { lock (m_sbOut) m_iFrom = m_sbOut.Length; }
		/// <summary>Runs it on (30 frames, then `ui`) until what it printed shows strText.</summary>
		public bool Shows(string strText)
		{
			for (var sw = System.Diagnostics.Stopwatch.StartNew(); sw.ElapsedMilliseconds < 40000; System.Threading.Thread.Sleep(200))
			{
				if (Out.Contains(strText))
					return true;
				Type("frames 30", "ui");
			}
			return false;
		}
		public void Dispose() { m_process.Kill(); m_process.Dispose(); }
	}

	[Fact] // host B (its own process, folder and phone) started on this host's ports joins its servers: B's guild line shows in this player's chat, this player's message reaches B
	public void SecondHost_JoinsTheServers_GuildLineAndMessagePass()
	{
		string strPhoneB = "phone-" + Guid.NewGuid().ToString("N"), strDirB = Path.Combine(Path.GetTempPath(), "nettests", strPhoneB);
		long lSeqB = SaveOnPhone(strPhoneB, strDirB, 300);	// hunter rank 3 opens the guild
		Start();
		Lobby();
		cGuild pGuild = CreateGuild("Herons");
		using var b = new OtherHost(strDirB, strPhoneB, true);
		Assert.True(b.Shows("Btt_play"), b.Out);
		Assert.Contains("joining the servers", b.Out);
		b.Type("click Btt_play");
		Assert.True(b.Shows("Btt_guild_set") && Until(() => StandInServers.IsOnline(lSeqB)), b.Out);
		b.Type("click Btt_guild_set", "type input_guild_search_guild Herons", "click Btt_guild_search_guild");
		Assert.True(b.Shows(" Herons 1/30"), b.Out);
		b.Type("type input_guild_join_guild " + pGuild.lGuildSeq, "click Btt_guild_join_guild");
		Assert.True(b.Shows("Btt_guild_info_guild"), b.Out);
		b.Type("click Btt_guild_info_guild", "type input_guild_chat_guildinfo hello from B", "click Btt_guild_chat_guildinfo");
		Assert.True(Until(() => GameHost.FindActive("Label_guild_chat").GetComponent<UILabel>().text.Contains("hello from B"), 3000), b.Out);
		// Friends: this player invites B from the recommend list, B accepts; then a message to B.
		Click("Btt_friend_set");
		Click("Btt_friend_recommend_friend");
		Assert.True(Until(() => User.GetRecommend(lSeqB) != null), GameHost.Screen());
		Click("Btt_friend_recommend_search_ok" + User.lstRecommend.IndexOf(User.GetRecommend(lSeqB)));
		b.Type("click Btt_friend_set");
		Assert.True(b.Shows("Btt_friend_invite_ok0"), b.Out);
		b.Type("click Btt_friend_invite_ok0");
		Assert.True(Until(() => User.GetFriend(lSeqB).eType == cFriend.e_Type.friend, 3000), GameHost.Screen());
		Click("Btt_friend_message" + User.lstFriend.IndexOf(User.GetFriend(lSeqB)));
		GameHost.Run("type input_friend_chat_friendchat hi B");
		Click("Btt_friend_chat_send_friendchat");
		Assert.True(b.Shows("new_mark_friend_talk0"), b.Out);
		b.Type("click Btt_friend_message0");
		Assert.True(b.Shows(": hi B\""), b.Out);
	}

	[Fact] // a lone player (a host of its own, whose servers know no other): the chaos start fights a bot of the player's own heroes to its result, each fight moving points and spending a ticket; out of tickets the start offers one
	public void Chaos_LonePlayer_FightsABotUntilTheTicketsAreSpent()
	{
		string strPhone = "phone-" + Guid.NewGuid().ToString("N"), strDir = Path.Combine(Path.GetTempPath(), "nettests", strPhone);
		SaveOnPhone(strPhone, strDir, 1000);	// chaos opens at stage 1000
		using var host = new OtherHost(strDir, strPhone, false);
		Assert.True(host.Shows("Btt_play"), host.Out);
		host.Type("click Btt_play");
		Assert.True(host.Shows("Btt_chaos"), host.Out);
		for (int i = 0; i <= 5; i++)
		{
			host.Forget();
			host.Type("click Btt_chaos");
			Assert.True(host.Shows("txt_chaos_ticket_chaos label \"" + (5 - i) + "/5\""), host.Out);
			var win = System.Text.RegularExpressions.Regex.Matches(host.Out, "txt_chaos_win_chaos label \"(\\d+)/(\\d+)\"").Last().Groups;
			int iWin = int.Parse(win[1].Value), iLose = int.Parse(win[2].Value);
			Assert.Equal(i, iWin + iLose);
			Assert.Contains("txt_chaos_point_chaos label \"" + (1000 + 10 * (iWin - iLose)) + "\"", host.Out);
			host.Type("click Btt_PvP_start_chaos");
			if (i == 5)
				break;
			Assert.True(host.Shows("scene Chaos"), host.Out);
			host.Forget();
			Assert.True(host.Shows("scene GamePlay"), host.Out);
		}
		Assert.True(host.Shows("Btt_charge_pvp_pvpCharge"), host.Out);
	}
}
