// Stand-in for the game's chat server: the guild packets (membership, settings, guild chat, war,
// skills, co-op, raid alarm), applied to ServerState and passed to the guild's members.
using System;
using System.Linq;
using NetworkLibrary;

public partial class ChatStandIn
{
	/// <summary>The message codes of src/ChatServer/CChatPacket.cs (CChatPacket.SUB) this server uses.</summary>
	enum Sub
	{
		C_CS_REQ_CONNECT = 1, CS_C_RES_CONNECT = 2, C_CS_REQ_LOGIN = 101, CS_C_RES_LOGIN = 102, C_CS_LOGOUT = 103, CS_C_LOGOUT = 104,
		C_CS_CHAT_CHANNEL_LIST = 105, CS_C_CHAT_CHANNEL_LIST = 106, C_CS_CHAT_CHANNEL_ENTER = 107, CS_C_CHAT_CHANNEL_ENTER = 108,
		C_CS_CHAT_MESSAGE = 109, CS_C_CHAT_MESSAGE = 110, CS_C_FRIEND_LOGIN = 111, CS_C_FRIEND_LOGOUT = 112,
		C_CS_FRIEND_INVITE = 113, CS_C_FRIEND_INVITE = 114, C_CS_FRIEND_INVITE_OK = 115, CS_C_FRIEND_INVITE_OK = 116,
		C_CS_FRIEND_INVITE_CANCEL = 117, CS_C_FRIEND_INVITE_CANCEL = 118, C_CS_FRIEND_REMOVE = 119, CS_C_FRIEND_REMOVE = 120,
		C_CS_FRIEND_EMBLEM = 121, CS_C_FRIEND_EMBLEM = 122, C_CS_FRIEND_SHOW = 123, CS_C_FRIEND_SHOW = 124,
		C_CS_FRIEND_RECOMMEND = 125, CS_C_FRIEND_RECOMMEND = 126, C_CS_FRIEND_HUNTER_RANK = 127, CS_C_FRIEND_HUNTER_RANK = 128,
		C_CS_GUILD_INFO = 201, CS_C_GUILD_INFO = 202, C_CS_GUILD_SETTING = 203, CS_C_GUILD_SETTING = 204, C_CS_GUILD_OUT = 205, CS_C_GUILD_OUT = 206,
		C_CS_GUILD_JOIN = 207, CS_C_GUILD_JOIN = 208, C_CS_GUILD_JOIN_CANCEL = 209, CS_C_GUILD_JOIN_CANCEL = 210,
		C_CS_GUILD_MEMBER_INVITE_OK = 211, CS_C_GUILD_MEMBER_INVITE_OK = 212, C_CS_GUILD_MEMBER_INVITE_CANCEL = 213, CS_C_GUILD_MEMBER_INVITE_CANCEL = 214,
		C_CS_GUILD_MEMBER_GRADE = 215, CS_C_GUILD_MEMBER_GRADE = 216, C_CS_GUILD_MEMBER_OUT = 217, CS_C_GUILD_MEMBER_OUT = 218,
		CS_C_GUILD_MEMBER_LOGIN = 219, CS_C_GUILD_MEMBER_LOGOUT = 220, C_CS_GUILD_CHAT_MESSAGE = 221, CS_C_GUILD_CHAT_MESSAGE = 222,
		C_CS_GUILD_SELECT_INFO = 223, CS_C_GUILD_SELECT_INFO = 224,
		CS_C_GUILD_WAR_PROCESS = 301, C_CS_GUILD_WAR_FORMATION = 302, CS_C_GUILD_WAR_FORMATION = 303, C_CS_GUILD_WAR_MEMBER = 304, CS_C_GUILD_WAR_MEMBER = 305,
		C_CS_GUILD_WAR_RESULT = 306, CS_C_GUILD_WAR_RESULT = 307, C_CS_GUILD_SKILL_CONTRIBUTE = 308, CS_C_GUILD_SKILL_CONTRIBUTE = 309,
		C_CS_GUILD_SKILL_SPIRIT = 310, CS_C_GUILD_SKILL_SPIRIT = 311, CS_C_GUILD_COOP_PROCESS = 401, C_CS_GUILD_COOP_DAMAGE = 402, CS_C_GUILD_COOP_DAMAGE = 403,
		C_CS_GUILD_SKILL_RESERVE_SET = 404, CS_C_GUILD_SKILL_RESERVE_SET = 405, C_CS_GUILD_SKILL_RESERVE_REMOVE = 406, CS_C_GUILD_SKILL_RESERVE_REMOVE = 407,
		C_CS_GUILD_NEWRAID_ALARM = 408, CS_C_GUILD_NEWRAID_ALARM = 409, C_CS_CONVERT_SOLARLUNAR = 410, CS_C_CONVERT_SOLARLUNAR = 411,
		C_CS_KEEP_ALIVE = 1001, CS_C_KEEP_ALIVE = 1002,
	}

	/// <summary>The guild when the sender is one of its members (a sub-master or the master when bLeader).</summary>
	ServerState.Guild MyGuild(Session session, long lGuildSeq, bool bLeader = false)
	{
		ServerState.Guild guild = m_state.GetGuild(lGuildSeq);
		ServerState.Member me = guild == null ? null : guild.Get(session.lUserSeq);
		if (me == null || me.bJoin || (bLeader && me.btGrade < 2))
			return null;
		return guild;
	}

	/// <summary>Member accepted: bConnected, PackInviteFriend. To the member himself it means "read your guild back".</summary>
	PKS_PACKET InviteOk(long lUserSeq)
	{
		PKS_PACKET res = New(Sub.CS_C_GUILD_MEMBER_INVITE_OK);
		Set(res, 0, true);
		Set(res, 1, Invite(lUserSeq));
		return res;
	}

	bool HandleGuild(Session session, PKS_PACKET p)
	{
		long lMe = session.lUserSeq;
		switch ((Sub)p.GetSUB())
		{
			case Sub.C_CS_GUILD_INFO:
				{
					// btInfoType, lGuildSeq, ...: the members' connection states back to the sender.
					ServerState.Guild guild = MyGuild(session, L(p, 1));
					PKS_PACKET res = New(Sub.CS_C_GUILD_INFO, (short)(guild == null ? 1 : 0));
					if (guild != null)
						Set(res, 0, Res(guild.lstMember.Select(m => m.lUserSeq)));
					Send(session, res);
				}
				return true;
			case Sub.C_CS_GUILD_SETTING:
				{
					// lGuildSeq, strName, btType, strMessage, strMark
					ServerState.Guild guild = MyGuild(session, L(p, 0), true);
					if (guild == null)
						return true;
					guild.strName = Str(p, 1);
					guild.btType = B(p, 2);
					guild.strMessage = Str(p, 3);
					guild.strMark = Str(p, 4);
					ToGuild(guild, Relay(p, New(Sub.CS_C_GUILD_SETTING), 1));
				}
				return true;
			case Sub.C_CS_GUILD_OUT:
			case Sub.C_CS_GUILD_MEMBER_OUT:
				{
					// The sender leaves (GUILD_OUT, or MEMBER_OUT naming himself), or a leader dismisses a lower grade.
					bool bOut = (Sub)p.GetSUB() == Sub.C_CS_GUILD_OUT;
					long lUserSeq = bOut ? lMe : L(p, 0);
					bool bSelf = lUserSeq == lMe;
					ServerState.Guild guild = MyGuild(session, bOut ? L(p, 0) : L(p, 1), !bSelf);
					ServerState.Member m = guild == null ? null : guild.Get(lUserSeq);
					if (m == null || m.bJoin || (!bSelf && m.btGrade >= guild.Get(lMe).btGrade))
						return true;
					ToGuild(guild, Seq(Sub.CS_C_GUILD_MEMBER_OUT, lUserSeq));
					m_state.LeaveGuild(lUserSeq, guild);
				}
				return true;
			case Sub.C_CS_GUILD_JOIN:
				{
					// lGuildSeq, btType: an open guild takes the player at once, any other keeps the application.
					ServerState.Guild guild = m_state.GetGuild(L(p, 0));
					ServerState.User user = m_state.Touch(lMe);
					if (guild == null || user.lGuildSeq != 0 || guild.Get(lMe) != null)
						return true;
					bool bMember = m_state.JoinGuild(user, guild);
					PKS_PACKET res = New(Sub.CS_C_GUILD_JOIN);
					Set(res, 0, bMember ? (byte)0 : guild.btType);
					Set(res, 1, Invite(lMe));
					ToGuild(guild, res, false, lMe);
					if (bMember)
						Send(session, InviteOk(lMe));
				}
				return true;
			case Sub.C_CS_GUILD_JOIN_CANCEL:
				{
					ServerState.Guild guild = m_state.GetGuild(L(p, 0));
					ServerState.Member m = guild == null ? null : guild.Get(lMe);
					if (m == null || !m.bJoin)
						return true;
					m_state.LeaveGuild(lMe, guild);
					ToGuild(guild, Seq(Sub.CS_C_GUILD_JOIN_CANCEL, lMe));
				}
				return true;
			case Sub.C_CS_GUILD_MEMBER_INVITE_OK:
				{
					// lUserSeq, lGuildSeq: a leader accepts an applicant.
					ServerState.Guild guild = MyGuild(session, L(p, 1), true);
					ServerState.Member m = guild == null ? null : guild.Get(L(p, 0));
					ServerState.User user = m_state.GetUser(L(p, 0));
					if (m == null || !m.bJoin || user == null || user.lGuildSeq != 0 || guild.Count() >= guild.btMaxCount)
						return true;
					m_state.AcceptMember(user, guild);
					ToGuild(guild, InviteOk(user.lUserSeq));
				}
				return true;
			case Sub.C_CS_GUILD_MEMBER_INVITE_CANCEL:
				{
					// lUserSeq, lGuildSeq: a leader refuses an applicant (who is told too).
					ServerState.Guild guild = MyGuild(session, L(p, 1), true);
					ServerState.Member m = guild == null ? null : guild.Get(L(p, 0));
					if (m == null || !m.bJoin)
						return true;
					ToGuild(guild, Relay(p, New(Sub.CS_C_GUILD_MEMBER_INVITE_CANCEL), 0), true);
					m_state.LeaveGuild(L(p, 0), guild);
				}
				return true;
			case Sub.C_CS_GUILD_MEMBER_GRADE:
				{
					// lUserSeq, lGuildSeq, btGrade. Only the master names a master, and then steps down to sub-master.
					ServerState.Guild guild = MyGuild(session, L(p, 1), true);
					ServerState.Member m = guild == null ? null : guild.Get(L(p, 0));
					byte btGrade = B(p, 2);
					if (m == null || m.bJoin || btGrade > 3 || (btGrade == 3 && guild.Get(lMe).btGrade < 3) || m.btGrade >= guild.Get(lMe).btGrade)
						return true;
					if (btGrade == 3)
						guild.Get(lMe).btGrade = 2;
					m.btGrade = btGrade;
					foreach (ServerState.Member x in new[] { m, guild.Get(lMe) })
						ToGuild(guild, Seq(Sub.CS_C_GUILD_MEMBER_GRADE, x.lUserSeq, x.btGrade));
				}
				return true;
			case Sub.C_CS_GUILD_CHAT_MESSAGE:
				{
					// lGuildSeq, btType, strNick, strChat, dtDate (version 2 packets carry the date).
					ServerState.Guild guild = MyGuild(session, L(p, 0));
					if (guild == null)
						return true;
					PKS_PACKET res = Relay(p, New(Sub.CS_C_GUILD_CHAT_MESSAGE), 1);
					res.SetPacketVersion(2);
					if (p.GetPacketVersion() < 2)
						Set(res, 3, DateTime.Now);
					ToGuild(guild, res);
				}
				return true;
			case Sub.C_CS_GUILD_SELECT_INFO:
				{
					// Another guild's members' connection states.
					ServerState.Guild guild = m_state.GetGuild(L(p, 0));
					PKS_PACKET res = New(Sub.CS_C_GUILD_SELECT_INFO, (short)(guild == null ? 1 : 0));
					Set(res, 0, L(p, 0));
					if (guild != null)
						Set(res, 1, Res(guild.lstMember.Where(m => !m.bJoin).Select(m => m.lUserSeq)));
					Send(session, res);
				}
				return true;
		}
		return false;
	}

	/// <summary>War, skill, co-op and raid packets: kept where a later request reads them, and passed to the members.</summary>
	void HandleGuildPlay(Session session, PKS_PACKET p)
	{
		long lMe = session.lUserSeq;
		if (p.fields.Length == 0 || !(p.fields[0] is PLong))
			return;
		ServerState.Guild guild = MyGuild(session, L(p, 0));
		if (guild == null)
			return;
		switch ((Sub)p.GetSUB())
		{
			case Sub.C_CS_GUILD_WAR_FORMATION:
				ToGuild(guild, Relay(p, New(Sub.CS_C_GUILD_WAR_FORMATION), 1));
				break;
			case Sub.C_CS_GUILD_WAR_MEMBER:
				{
					// lGuildSeq, lUserSeq1..5, btTeamSlot: the leaders choose a war team.
					if (MyGuild(session, guild.lGuildSeq, true) == null)
						break;
					guild.dicWarTeam[B(p, 6)] = new[] { L(p, 1), L(p, 2), L(p, 3), L(p, 4), L(p, 5) };
					ToGuild(guild, Relay(p, New(Sub.CS_C_GUILD_WAR_MEMBER), 1));
				}
				break;
			case Sub.C_CS_GUILD_WAR_RESULT:
				{
					// lGuildSeq, lEnemyGuildSeq, lUserSeq, lEnemySeq, iPvpKey, btSlot, bPvpResult, bPvpWin, iPoint, dtPvpDate
					if (L(p, 2) != lMe)
						break;
					guild.lstWarResult.Add(new ServerState.WarResult { lGuildSeq = guild.lGuildSeq, lUserSeq = lMe, lEnemySeq = L(p, 3), iPvpKey = I(p, 4),
						btSlot = B(p, 5), bPvpResult = Bo(p, 6), bPvpWin = Bo(p, 7), iPoint = I(p, 8), dtPvpDate = D(p, 9) });
					PKS_PACKET res = Relay(p, New(Sub.CS_C_GUILD_WAR_RESULT), 2, 1);
					Set(res, 0, guild.lGuildSeq);
					ToGuild(guild, res);
					ToGuild(m_state.GetGuild(L(p, 1)), res);
				}
				break;
			case Sub.C_CS_GUILD_SKILL_CONTRIBUTE:
				// lGuildSeq, iIndex, iLevel, iExperience, iGuildLevel
				m_state.Contribute(guild.lGuildSeq, lMe, I(p, 1), I(p, 2), I(p, 3), I(p, 4));
				ToGuild(guild, Relay(p, New(Sub.CS_C_GUILD_SKILL_CONTRIBUTE), 1));
				break;
			case Sub.C_CS_GUILD_SKILL_SPIRIT:
				{
					// lGuildSeq, bRequestMail, iPoint: the guild's points as the server keeps them.
					PKS_PACKET res = New(Sub.CS_C_GUILD_SKILL_SPIRIT);
					Set(res, 0, Bo(p, 1));
					Set(res, 1, guild.iPoint);
					ToGuild(guild, res);
				}
				break;
			case Sub.C_CS_GUILD_COOP_DAMAGE:
				{
					// lGuildSeq, strGuildDamage (the guild's total with the sender's fight), strAllDamage: the rise is the sender's.
					long lDamage;
					if (!long.TryParse(Str(p, 1), out lDamage))
						break;
					long lOld;
					guild.dicCoopDamage.TryGetValue(lMe, out lOld);
					guild.dicCoopDamage[lMe] = lOld + Math.Max(0, lDamage - guild.dicCoopDamage.Values.Sum());
					PKS_PACKET own = New(Sub.CS_C_GUILD_COOP_DAMAGE);
					Set(own, 0, (byte)0);
					Set(own, 1, guild.dicCoopDamage.Values.Sum().ToString());
					ToGuild(guild, own);
					PKS_PACKET all = New(Sub.CS_C_GUILD_COOP_DAMAGE);
					Set(all, 0, (byte)1);
					Set(all, 1, m_state.dicGuild.Values.Sum(g => g.dicCoopDamage.Values.Sum()).ToString());
					foreach (Session s in Sessions())
						Send(s, all);
				}
				break;
			case Sub.C_CS_GUILD_SKILL_RESERVE_SET:
				ToGuild(guild, Relay(p, New(Sub.CS_C_GUILD_SKILL_RESERVE_SET), 1));
				break;
			case Sub.C_CS_GUILD_SKILL_RESERVE_REMOVE:
				ToGuild(guild, Relay(p, New(Sub.CS_C_GUILD_SKILL_RESERVE_REMOVE), 1));
				break;
			case Sub.C_CS_GUILD_NEWRAID_ALARM:
				ToGuild(guild, Relay(p, New(Sub.CS_C_GUILD_NEWRAID_ALARM), 1));
				break;
		}
	}
}
