using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The network and social jobs (N1-N16, S10), played from the start against the stand-in servers
// through the game's own managers and panels.
public class NetworkTests : IDisposable
{
	static CClient Client => CSingleton<CClient>.Instance;
	static CUserInfo User => Client.pUser.pUserInfo;
	static long Seq => Client.pUser.lUserSeq;
	static CUI UI => Client.Control(CControl.EControlID.CI_OPTION_CONTROL).pUI;
	static CWebManager Web => CSingletonMono<CWebManager>.newInstance;
	static GuildManager Guild => CSingletonMono<GuildManager>.newInstance;
	static ServerState Server => StandInServers.State;

	static bool Until(Func<bool> done, int iFrames = 900)
	{
		for (int i = 0; i < iFrames && !done(); ++i)
		{
			GameHost.Frames(1);
			s_peer?.Process();
		}
		return done();
	}

	// A fresh player at the title, logged in to the web server and to chat.
	static void Start()
	{
		GameHost.Start(Path.Combine(Path.GetTempPath(), "nettests", Guid.NewGuid().ToString("N")));
		// A device of its own, so that each test is its own account on the shared servers.
		CSingleton<CGlobalUI>.Instance.m_strDeviceID = Guid.NewGuid().ToString("N");
		Assert.True(Until(() => GameHost.FindActive("Btt_play") != null && StandInServers.IsOnline(Seq)), GameHost.Screen());
	}

	static T Open<T>(CChildUI.EChildID e) where T : CChildUI
	{
		UI.AddChildUI(e);
		GameHost.Frames(3);
		return (T)UI.GetChildUI(e);
	}

	// The game's chat client (an internal class): a send by name.
	static void Chat(string strSend, params object[] args)
	{
		object client = CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
		client.GetType().GetMethods().First(m => m.Name == strSend && m.GetParameters().Length == args.Length).Invoke(client, args);
	}

	public void Dispose()
	{
		s_peer?.m_connection.Disconnect();
		s_peer = null;
		CDefine.SetServers(GameHost.ServerHost, (ushort)GameHost.HttpPort, (ushort)GameHost.ChatPort);
	}

	[Fact] // N4: connect and login at the start; keep-alive answered; logout
	public void ChatSession_LogsInAnswersKeepAliveAndLogsOut()
	{
		Start();
		Assert.Equal(User.strName, Server.GetUser(Seq).strNick);
		int iAlive = StandInServers.Count("chat C_CS_KEEP_ALIVE " + Seq);
		StandInServers.SendKeepAlive();
		Assert.True(Until(() => StandInServers.Count("chat C_CS_KEEP_ALIVE " + Seq) > iAlive));
		Chat("SendC_CS_LOGOUT");
		Assert.True(Until(() => !StandInServers.IsOnline(Seq)), string.Join("\n", Server.lstLog.Where(l => l.StartsWith("chat"))));
	}

	[Fact] // N3: the time sources; the second one fails over from URL11 to URL12
	public void ServerTime_SyncsAndFailsOver()
	{
		Start();
		Assert.True(Until(() => Web.CompleteLoad()));
		Assert.True(Math.Abs((Web.GetRealServerTime() - DateTime.Now).TotalSeconds) < 5);
		Assert.Equal(4.0, Math.Round((Web.GetServerTime() - Web.GetRealServerTime()).TotalHours));
		CDefine.TIME_URL11 = "http://127.0.0.1:1/time1";
		int iTime2 = StandInServers.Count("GET time2");
		Web.TimeServer2();
		Assert.True(Until(() => StandInServers.Count("GET time2") > iTime2));
		GameHost.Frames(5);
		Assert.True(Math.Abs((Web.GetServerTime2() - DateTime.Now).TotalSeconds) < 5);
	}

	static void Click(string strName)
	{
		string s = GameHost.Run("click " + strName);
		Assert.True(s == string.Empty, s + GameHost.Screen());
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

	// The player's own guild, made through the guild panel (rank 3 opens it).
	static cGuild CreateGuild(string strName)
	{
		User.sHunterRank = 3;
		UI.EH_btn_GoGuild();
		GameHost.Frames(3);
		GameHost.Run("type input_guild_name_guild " + strName);
		Click("Btt_guild_create_guild");
		Assert.True(Until(() => User.pGuild != null), GameHost.Screen());
		return User.pGuild;
	}

	[Fact] // N5: create, settings, an applicant accepted, graded and kicked, then leave
	public void GuildMembership_CreateAcceptGradeKickLeave()
	{
		Start();
		cGuild pGuild = CreateGuild("Wolves");
		Assert.Contains("Wolves", GameHost.Screen());
		Assert.Equal((byte)3, Server.GetGuild(pGuild.lGuildSeq).Get(Seq).btGrade);
		ServerState.User other = Other("Robin");
		lock (Server.Lock)
			Server.JoinGuild(other, Server.GetGuild(pGuild.lGuildSeq));
		var pInfo = Open<CChildGuildInfoUI>(CChildUI.EChildID.guildInfo);
		GameHost.Run("type input_guild_message_guildinfo Hunt at nine");
		Click("Btt_guild_setting_guildinfo");
		Assert.True(Until(() => Server.GetGuild(pGuild.lGuildSeq).strMessage == "Hunt at nine"));
		// The applicant comes with the guild's info; the leader accepts, raises and then kicks.
		Guild.RequestGuildMyInfo(GuildManager.e_InfoType.detail);
		Assert.True(Until(() => pGuild.GetFriend(other.lUserSeq) != null || User.pGuild.GetFriend(other.lUserSeq) != null));
		pGuild = User.pGuild;
		cFriend pOther = pGuild.GetFriend(other.lUserSeq);
		pInfo.DisplayGuildMemberInfo(pOther, pGuild);
		GameHost.Frames(2);
		pInfo.SendMessage("EH_btn_guild_member_invite_ok", GameHost.FindActive("Btt_member_grade_guildmember"));
		Assert.True(Until(() => !Server.GetGuild(pGuild.lGuildSeq).Get(other.lUserSeq).bJoin && !pOther.bGuildJoin));
		Click("Btt_member_grade_guildmember");
		Assert.True(Until(() => pOther.eGuildGrade == cFriend.e_GuildGrade.elite));
		Click("Btt_member_out_guildmember");
		Assert.True(Until(() => User.pGuild.GetFriend(other.lUserSeq) == null && Server.GetGuild(pGuild.lGuildSeq).Get(other.lUserSeq) == null));
		pInfo.PopupGuild(User.pGuild);
		Click("Btt_guild_out_guildinfo");
		Assert.True(Until(() => User.pGuild == null));
		Assert.Equal(0L, Server.GetUser(Seq).lGuildSeq);
	}

	[Fact] // N5: search and join an open guild of another player
	public void GuildMembership_SearchAndJoinOpenGuild()
	{
		Start();
		ServerState.Guild guild;
		lock (Server.Lock)
			guild = Server.CreateGuild(Other("Lead"), "Falcons", "03");
		User.sHunterRank = 3;
		UI.EH_btn_GoGuild();
		GameHost.Frames(3);
		GameHost.Run("type input_guild_search_guild Falc");
		Click("Btt_guild_search_guild");
		Assert.True(Until(() => GameHost.Screen().Contains("Falcons")));
		GameHost.Run("type input_guild_join_guild " + guild.lGuildSeq);
		Click("Btt_guild_join_guild");
		Assert.True(Until(() => User.pGuild != null && User.pGuild.lGuildSeq == guild.lGuildSeq), GameHost.Screen());
		Assert.False(guild.Get(Seq).bJoin);
	}

	[Fact] // N7: a guild chat line goes round through the chat server
	public void GuildChat_LineComesBack()
	{
		Start();
		cGuild pGuild = CreateGuild("Owls");
		Open<CChildGuildInfoUI>(CChildUI.EChildID.guildInfo);
		GameHost.Run("type input_guild_chat_guildinfo hello guild");
		Click("Btt_guild_chat_guildinfo");
		Assert.True(Until(() => User.pGuild.lstChat.Any(c => c.strChat == "hello guild")));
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
			login.lstFriend.array = new PLong[0];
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

	[Fact] // N14: an invite accepted by the other player, a message from them, then remove
	public void Friends_InviteAcceptMessageRemove()
	{
		Start();
		ServerState.User other = Other("Robin");
		var peer = new Peer(other.lUserSeq);
		Chat("SendC_CS_FRIEND_INVITE", new cFriend { lUserSeq = other.lUserSeq });
		Assert.True(Until(() => peer.Got(ChatServer.CChatPacket.SUB.CS_C_FRIEND_INVITE)));
		var ok = new ChatServer.CChatPacket.C_CS_FRIEND_INVITE_OK();
		ok.lUserSeq.n = Seq;
		peer.Send(ok);
		Assert.True(Until(() => User.GetFriend(other.lUserSeq) != null && User.GetFriend(other.lUserSeq).eType == cFriend.e_Type.friend));
		cFriend pFriend = User.GetFriend(other.lUserSeq);
		Assert.Equal("Robin", pFriend.strNick);
		Assert.True(pFriend.bConnectFlag);
		var msg = new ChatServer.CChatPacket.C_CS_CHAT_MESSAGE();
		msg.lUserSeq.n = Seq;
		msg.strMessage.str = "hi there";
		peer.Send(msg);
		Assert.True(Until(() => pFriend.iNewChat == 1));
		Chat("SendC_CS_FRIEND_REMOVE", pFriend);
		Assert.True(Until(() => User.GetFriend(other.lUserSeq) == null && peer.Got(ChatServer.CChatPacket.SUB.CS_C_FRIEND_REMOVE)));
	}
}
