// Stand-in for the game's HTTP server: the guild, friend and co-op commands. A guild created here
// can be searched, joined (through the chat server) and read back by its members.
using System;
using System.Collections.Generic;
using System.Linq;
using F = System.Collections.Generic.Dictionary<string, string>;

public partial class HttpStandIn
{
	ServerState.Guild G(F form)
	{
		ServerState.User user = m_state.GetUser(L(form, "userseq"));
		ServerState.Guild guild = m_state.GetGuild(L(form, "guildseq"));
		return guild ?? (user == null ? null : m_state.GetGuild(user.lGuildSeq));
	}

	object[] GuildRow(string strSection, ServerState.Guild guild, params object[] extra)
	{
		List<object> row = new List<object> { "strSection", strSection, "lGuildSeq", guild.lGuildSeq, "strName", guild.strName, "strMark", guild.strMark, "strMarkBack", guild.strMarkBack,
			"strMessage", guild.strMessage, "iLevel", guild.iLevel, "iPoint", guild.iPoint, "btCount", guild.Count(), "btMaxCount", guild.btMaxCount,
			"btType", guild.btType, "dtCreateDate", guild.dtCreate };
		row.AddRange(extra);
		return row.ToArray();
	}

	/// <summary>The guild war week: day 0 matching, day 1 ready, days 2-5 war, day 6 totals.</summary>
	static byte WarProcess(DateTime dtStart)
	{
		int iDay = (int)(Now - dtStart).TotalDays;
		return (byte)(iDay < 1 ? 0 : iDay < 2 ? 2 : iDay < 6 ? 3 : 4);
	}

	void InitGuildCommands()
	{
		m_dicCommand["friendinfo"] = f =>
		{
			ServerState.User user = U(f);
			Reply reply = Result(1);
			foreach (ServerState.Friend link in m_state.lstFriend.Where(l => l.lFrom == user.lUserSeq || l.lTo == user.lUserSeq))
			{
				ServerState.User other = m_state.GetUser(link.lFrom == user.lUserSeq ? link.lTo : link.lFrom);
				if (other == null)
					continue;
				// cFriend.e_Type: 0 friend, 1 invite (sent), 2 response (received).
				int iType = link.bAccepted ? 0 : link.lFrom == user.lUserSeq ? 1 : 2;
				reply.Row("strSection", "FRIEND", "lUserSeq", other.lUserSeq, "btType", iType, "strNick", other.strNick, "strCountry", other.strCountry,
					"iEmblem", other.iEmblem, "sHunterRank", other.sHunterRank);
			}
			// One comic episode per hundred stages (index 0 is the title page).
			for (int i = 0; i <= 10; i++)
				reply.Row("strSection", "COMIC", "iIndex", i, "iStage", i * 100, "KOR", "kor/" + i + ".png", "ENG", "eng/" + i + ".png",
					"JPN", string.Empty, "CHI", string.Empty, "TAI", string.Empty, "THA", string.Empty);
			return reply;
		};
		// Up to 10 other players not linked to the asker, the newest first (the client names a nameless one by its number).
		m_dicCommand["friendrecommend"] = f =>
		{
			ServerState.User user = U(f);
			Reply reply = Result(1);
			foreach (ServerState.User other in m_state.dicUser.Values.Where(u => u != user
				&& !m_state.lstFriend.Any(l => l.lFrom == user.lUserSeq && l.lTo == u.lUserSeq || l.lTo == user.lUserSeq && l.lFrom == u.lUserSeq))
				.OrderByDescending(u => u.lUserSeq).Take(10))
				reply.Row("strSection", "RECOMMEND", "lUserSeq", other.lUserSeq, "strNick", other.strNick, "strCountry", other.strCountry,
					"iEmblem", other.iEmblem, "sHunterRank", other.sHunterRank, "dtDate", other.dtLogin);
			return reply;
		};
		m_dicCommand["friendsummonall"] = f =>
		{
			ServerState.User user = U(f);
			Reply reply = Result(1);
			foreach (ServerState.Friend link in m_state.lstFriend.Where(l => l.bAccepted && (l.lFrom == user.lUserSeq || l.lTo == user.lUserSeq)))
			{
				ServerState.User other = m_state.GetUser(link.lFrom == user.lUserSeq ? link.lTo : link.lFrom);
				// The leader of the friend's arena team, with the stats their device uploaded for it.
				string[] team = other == null ? null : Team(other, 1);
				F c;
				if (team == null || !other.dicChar.TryGetValue(int.Parse(team[1]), out c))
					continue;
				reply.Row("strSection", "SUMMON", "lUserSeq", other.lUserSeq, "iCharacterIndex", team[1], "iSkinIndex", S(c, "skin"), "btGrade", S(c, "grade"),
					"btMastery", S(c, "mastery"), "biAttack", S(c, "attack"), "biDefence", S(c, "defence"), "biMaxHP", S(c, "maxhp"));
			}
			return reply;
		};

		m_dicCommand["guildcreate"] = f =>
		{
			ServerState.User user = U(f);
			string strName = S(f, "name").Trim();
			if (user.lGuildSeq != 0 || strName.Length < 2 || m_state.dicGuild.Values.Any(g => string.Equals(g.strName, strName, StringComparison.OrdinalIgnoreCase)))
				return Result(0);
			if (!string.IsNullOrEmpty(S(f, "nick")))
				user.strNick = S(f, "nick");
			ServerState.Guild guild = m_state.CreateGuild(user, strName, S(f, "mark").Length > 0 ? S(f, "mark") : "00");
			return Result(1, "lGuildSeq", guild.lGuildSeq);
		};
		m_dicCommand["guildsearch"] = f =>
		{
			string strName = S(f, "name").Trim();
			Reply reply = Result(1);
			foreach (ServerState.Guild guild in m_state.dicGuild.Values.Where(g => strName.Length == 0 || g.strName.IndexOf(strName, StringComparison.OrdinalIgnoreCase) >= 0).Take(20))
				reply.Row(GuildRow("GUILD", guild));
			return reply;
		};
		m_dicCommand["guildmyinfo"] = f =>
		{
			ServerState.User user = U(f);
			Reply reply = Result(1);
			ServerState.Guild guild = m_state.GetGuild(user.lGuildSeq);
			if (guild != null)
			{
				reply.Row(GuildRow("GUILD", guild));
				foreach (ServerState.Member m in guild.lstMember)
				{
					ServerState.User u = m_state.GetUser(m.lUserSeq);
					reply.Row("strSection", "MEMBER", "lUserSeq", m.lUserSeq, "strNick", u.strNick, "strCountry", u.strCountry, "iEmblem", u.iEmblem,
						"sHunterRank", u.sHunterRank, "btGrade", m.btGrade, "bGuildJoin", m.bJoin, "dtDate", m.dtDate);
				}
			}
			foreach (long lJoin in user.setJoinGuild)
			{
				ServerState.Guild join = m_state.GetGuild(lJoin);
				if (join != null)
					reply.Row(GuildRow("JOIN", join));
			}
			return reply;
		};
		// A new mark: free the first time, then 10000 cash.
		m_dicCommand["guildmark"] = f =>
		{
			ServerState.User user = U(f);
			ServerState.Guild guild = G(f);
			if (guild == null || guild.Get(user.lUserSeq) == null || guild.Get(user.lUserSeq).btGrade < 2)
				return Result(0, "strMark", string.Empty, "iUseCash", user.iUseCash);
			if (guild.strMarkBack.Length > 0)
				user.iUseCash += 10000;
			guild.strMark = guild.strMarkBack = S(f, "mark");
			return Result(1, "strMark", guild.strMark, "strMarkBack", guild.strMarkBack, "iUseCash", user.iUseCash);
		};

		m_dicCommand["guildskillget"] = f =>
		{
			ServerState.Guild guild = G(f);
			Reply reply = new Reply().Row("strSection", "DATE", "dtResetDate", Now.Date.AddDays(1), "iDateKey", Now.ToString("yyyyMMdd"), "iUserDateKey", U(f).iSkillDateKey);
			if (guild != null)
				foreach (KeyValuePair<int, int[]> kv in guild.dicSkill)
					reply.Row("strSection", "GUILD_SKILL", "iIndex", kv.Key, "iLevel", kv.Value[0], "iExperience", kv.Value[1]);
			return reply;
		};
		m_dicCommand["guildskillreserveget"] = f =>
		{
			ServerState.Guild guild = G(f);
			Reply reply = Result(1);
			if (guild != null)
				foreach (ServerState.Reserve r in guild.lstReserve)
					reply.Row(ReserveRow(r));
			return reply;
		};
		m_dicCommand["guildskillreserveset"] = f =>
		{
			ServerState.Guild guild = G(f);
			if (guild == null)
				return Result(0);
			long lSeq = L(f, "seq");
			ServerState.Reserve r = guild.lstReserve.Find(x => x.lSeq == lSeq && lSeq > 0);
			if (r == null)
			{
				if (guild.lstReserve.Count >= 5)
					return Result(0);
				r = new ServerState.Reserve { lSeq = guild.lNextReserve++ };
				guild.lstReserve.Add(r);
			}
			r.values = new[] { S(f, "index"), S(f, "time"), S(f, "afternoon"), S(f, "hour"), S(f, "minute"),
				S(f, "repeat0"), S(f, "repeat1"), S(f, "repeat2"), S(f, "repeat3"), S(f, "repeat4"), S(f, "repeat5"), S(f, "repeat6") };
			return Result(1).Row(ReserveRow(r));
		};
		m_dicCommand["guildskillreserveremove"] = f =>
		{
			ServerState.Guild guild = G(f);
			long lSeq = L(f, "seq");
			int iRemoved = guild == null ? 0 : guild.lstReserve.RemoveAll(r => r.lSeq == lSeq);
			return Result(iRemoved > 0 ? 1 : 0, "lSeq", lSeq);
		};
		// A learned skill's buff from the given time (type 1 the guild's, 0 the member's).
		m_dicCommand["guildskillactive"] = f =>
		{
			ServerState.Guild guild = G(f);
			int[] skill;
			bool bOk = guild != null && guild.dicSkill.TryGetValue((int)L(f, "index"), out skill) && skill[0] > 0;
			return Result(bOk ? 1 : 0, "iIndex", L(f, "index"), "btType", L(f, "type"), "dtTime", S(f, "time"));
		};
		// A member's contribution, once a day: 50 cash gives the skill 50 experience (the client raises the level and tells the guild by chat).
		m_dicCommand["guildskilldonate"] = f =>
		{
			ServerState.User user = U(f);
			ServerState.Guild guild = G(f);
			int iToday = int.Parse(Now.ToString("yyyyMMdd"));
			if (guild == null || guild.Get(user.lUserSeq) == null || user.iSkillDateKey == iToday)
				return Result(0, "iIndex", L(f, "index"), "iExperience", 0, "iUserDateKey", user.iSkillDateKey, "iUseCash", user.iUseCash);
			user.iSkillDateKey = iToday;
			user.iUseCash += 50;
			string strKey = guild.lGuildSeq + ":" + L(f, "index") + ":" + user.lUserSeq;
			long lCount;
			m_state.dicDonate.TryGetValue(strKey, out lCount);
			m_state.dicDonate[strKey] = lCount + 1;
			return Result(1, "iIndex", L(f, "index"), "iExperience", 50, "iUserDateKey", iToday, "iUseCash", user.iUseCash);
		};
		m_dicCommand["guildskillcontributeget"] = f =>
		{
			ServerState.Guild guild = G(f);
			Reply reply = Result(guild == null ? 0 : 1);
			if (guild == null)
				return reply;
			int iIndex = (int)L(f, "index");
			foreach (ServerState.Member m in guild.lstMember.Where(m => !m.bJoin))
			{
				long lExp;
				if (!m_state.dicContribute.TryGetValue(guild.lGuildSeq + ":" + iIndex + ":" + m.lUserSeq, out lExp))
					continue;
				ServerState.User u = m_state.GetUser(m.lUserSeq);
				long lCount;
				m_state.dicDonate.TryGetValue(guild.lGuildSeq + ":" + iIndex + ":" + m.lUserSeq, out lCount);
				reply.Row("strSection", "RANK", "lUserSeq", u.lUserSeq, "strNick", u.strNick, "iEmblem", u.iEmblem, "iCountTypeA", lCount, "iCountTypeB", 0,
					"iCountTypeC", 0, "iExperience", lExp, "dtDate", Now);
			}
			return reply;
		};
		// Guild spirit: points per play for the guild and, per day, per member.
		m_dicCommand["guildspirit"] = f =>
		{
			ServerState.User user = U(f);
			ServerState.Guild guild = G(f);
			if (guild == null || guild.Get(user.lUserSeq) == null)
				return Result(0, "iPoint", 0, "bRequestMail", 0);
			int iAdd = (int)Math.Max(1, L(f, "count"));
			guild.iPoint += iAdd;
			string strKey = guild.lGuildSeq + ":" + (int)Now.DayOfWeek + ":" + user.lUserSeq;
			long lHave;
			m_state.dicSpirit.TryGetValue(strKey, out lHave);
			m_state.dicSpirit[strKey] = lHave + iAdd;
			return Result(1, "iPoint", guild.iPoint, "bRequestMail", S(f, "mail") == "1");
		};
		m_dicCommand["guildskillspiritget"] = f =>
		{
			ServerState.Guild guild = G(f);
			Reply reply = Result(guild == null ? 0 : 1);
			if (guild == null)
				return reply;
			foreach (ServerState.Member m in guild.lstMember.Where(m => !m.bJoin))
			{
				long lExp;
				if (!m_state.dicSpirit.TryGetValue(guild.lGuildSeq + ":" + L(f, "level") + ":" + m.lUserSeq, out lExp))
					continue;
				ServerState.User u = m_state.GetUser(m.lUserSeq);
				reply.Row("strSection", "RANK", "lUserSeq", u.lUserSeq, "strNick", u.strNick, "iEmblem", u.iEmblem, "iExperience", lExp, "dtDate", Now);
			}
			return reply;
		};
		m_dicCommand["guildrelicunlock"] = f =>
		{
			ServerState.Guild guild = G(f);
			if (guild == null)
				return Result(0, "iItemIndex", L(f, "itemindex"), "iItemCount", 0);
			return Result(1, "iItemIndex", L(f, "itemindex"), "iItemCount", AddItem(L(f, "userseq"), (int)L(f, "itemindex"), L(f, "count")));
		};

		InitGuildWarCommands();
	}

	static object[] ReserveRow(ServerState.Reserve r)
	{
		string[] v = r.values;
		return new object[] { "strSection", "RESERVE", "lSeq", r.lSeq, "iIndex", v[0], "dtTime", v[1], "bAfterNoon", v[2], "btHour", v[3], "btMinute", v[4],
			"bRepeat0", v[5], "bRepeat1", v[6], "bRepeat2", v[7], "bRepeat3", v[8], "bRepeat4", v[9], "bRepeat5", v[10], "bRepeat6", v[11] };
	}
}
