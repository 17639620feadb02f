// Stand-in for the game's HTTP server: guild war, co-op raid and raid commands. Guilds are paired
// by their order of creation (1st with 2nd, 3rd with 4th, ...); the war week runs from Monday:
// day 0 matching, day 1 ready, days 2-5 war, day 6 totals (each dtTimeDay* time ends its phase).
// Teams and fights come from the members' updates and the chat server's war packets.
using System;
using System.Collections.Generic;
using System.Linq;
using F = System.Collections.Generic.Dictionary<string, string>;

public partial class HttpStandIn
{
	ServerState.Guild Enemy(ServerState.Guild guild)
	{
		List<ServerState.Guild> lst = m_state.dicGuild.Values.OrderBy(g => g.lGuildSeq).ToList();
		int i = lst.IndexOf(guild);
		int iOther = i % 2 == 0 ? i + 1 : i - 1;
		return iOther >= 0 && iOther < lst.Count ? lst[iOther] : null;
	}

	/// <summary>Points, wins and losses of a guild's team from the recorded fights of this war.</summary>
	int[] WarScore(ServerState.Guild guild, int iPvpKey)
	{
		List<ServerState.WarResult> lst = guild.lstWarResult.Where(r => r.iPvpKey == iPvpKey).ToList();
		return new[] { lst.Where(r => r.bPvpWin).Sum(r => r.iPoint), lst.Count(r => r.bPvpWin), lst.Count(r => !r.bPvpWin) };
	}

	void AddWarGuild(Reply reply, ServerState.Guild guild, byte btTeamSlot, int iPvpKey)
	{
		reply.Row(GuildRow("GUILD", guild, "btTeamSlot", btTeamSlot));
		long[] team;
		guild.dicWarTeam.TryGetValue(btTeamSlot, out team);
		team = team ?? new long[5];
		reply.Row("strSection", "MASTER_TEAM", "lGuildSeq", guild.lGuildSeq, "btTeamSlot", btTeamSlot,
			"lUserSeq1", team[0], "lUserSeq2", team[1], "lUserSeq3", team[2], "lUserSeq4", team[3], "lUserSeq5", team[4]);
		foreach (ServerState.Member m in guild.lstMember.Where(m => !m.bJoin))
		{
			ServerState.User u = m_state.GetUser(m.lUserSeq);
			reply.Row("strSection", "MEMBER", "lGuildSeq", guild.lGuildSeq, "lUserSeq", u.lUserSeq, "strNick", u.strNick, "strCountry", u.strCountry, "iEmblem", u.iEmblem);
		}
		foreach (ServerState.WarResult r in guild.lstWarResult.Where(r => r.iPvpKey == iPvpKey))
			reply.Row("strSection", "RANK", "lGuildSeq", guild.lGuildSeq, "lUserSeq", r.lUserSeq, "lEnemySeq", r.lEnemySeq, "iPvpKey", r.iPvpKey, "btSlot", r.btSlot,
				"bPvpResult", r.bPvpResult, "bPvpWin", r.bPvpWin, "iPoint", r.iPoint, "dtPvpDate", r.dtPvpDate);
	}

	void InitGuildWarCommands()
	{
		m_dicCommand["guildwarmatch"] = f =>
		{
			ServerState.Guild guild = G(f);
			DateTime dtStart;
			int iKey = WeekKey(out dtStart);
			Reply reply = new Reply().Row("strSection", "PVPDATE", "iPvpKey", iKey, "dtStartDate", dtStart, "btDayMatch", 1, "btDayReady", 2, "btDayWar", 6,
				"btDayTotal", 7, "iLimitWarSecond", 3600, "btProcess", WarProcess(dtStart), "iTimeKey", iKey, "dtTimeDayMatch", dtStart.AddDays(1),
				"dtTimeDayReady", dtStart.AddDays(2), "dtTimeDayWar", dtStart.AddDays(6), "dtTimeDayTotal", dtStart.AddDays(7));
			if (guild == null)
				return reply;
			byte btSlot = (byte)L(f, "teamslot");
			ServerState.Guild enemy = Enemy(guild);
			reply.Row("strSection", "MASTER_MATCH", "btTeamSlot", btSlot, "iExist", enemy == null ? 0 : 1);
			AddWarGuild(reply, guild, btSlot, iKey);
			if (enemy != null)
			{
				AddWarGuild(reply, enemy, btSlot, iKey);
				int[] a = WarScore(guild, iKey);
				int[] b = WarScore(enemy, iKey);
				bool bResult = WarProcess(dtStart) >= 4;
				reply.Row("strSection", "MASTER_RANK", "lGuildSeq1", guild.lGuildSeq, "lGuildSeq2", enemy.lGuildSeq, "btTeamSlot1", btSlot, "btTeamSlot2", btSlot,
					"bPvpWin1", bResult && a[0] > b[0], "iPoint1", a[0], "iPvpWin1", a[1], "iPvpLose1", a[2],
					"bPvpWin2", bResult && b[0] > a[0], "iPoint2", b[0], "iPvpWin2", b[1], "iPvpLose2", b[2], "bResult", bResult);
			}
			return reply;
		};
		m_dicCommand["guildwarteamupdate"] = f =>
		{
			ServerState.User user = U(f);
			string[] team = { S(f, "formation"), S(f, "slot1"), S(f, "slot2"), S(f, "slot3"), S(f, "slot4"), S(f, "slot5"), S(f, "teampower"), S(f, "arenarank") };
			user.dicTeam[3] = team;
			return new Reply().Row("iResultCode", 1, "btArenaRank", team[7], "btTeamFormation", team[0], "btSlot1", team[1], "btSlot2", team[2],
				"btSlot3", team[3], "btSlot4", team[4], "btSlot5", team[5], "biTeamPower", team[6]);
		};
		m_dicCommand["guildwarcharacterget"] = f =>
		{
			ServerState.Guild guild = G(f);
			Reply reply = Result(1);
			for (int i = 1; i <= 5; i++)
			{
				ServerState.User u = m_state.GetUser(L(f, "userseq" + i));
				string[] team = u == null ? null : Team(u, 3);
				if (team == null)
					continue;
				reply.Row("strSection", "TEAM", "lGuildSeq", u.lGuildSeq, "lUserSeq", u.lUserSeq, "btArenaRank", team[7], "btTeamFormation", team[0],
					"biTeamPower", team[6], "btSlot1", team[1], "btSlot2", team[2], "btSlot3", team[3], "btSlot4", team[4], "btSlot5", team[5]);
			}
			return reply;
		};
		// Two attacks a day during the war days.
		m_dicCommand["guildwarstart"] = f =>
		{
			ServerState.User user = U(f);
			ServerState.Guild guild = G(f);
			DateTime dtStart;
			int iKey = WeekKey(out dtStart);
			bool bOk = guild != null && WarProcess(dtStart) == 3 && guild.lstWarResult.Count(r => r.iPvpKey == iKey && r.lUserSeq == user.lUserSeq && r.dtPvpDate.Date == Now.Date) < 2;
			return Result(bOk ? 1 : 0, "iPvpKey", iKey);
		};
		m_dicCommand["guildwarreward"] = f =>
		{
			DateTime dtStart;
			int iKey = WeekKey(out dtStart);
			ServerState.Guild guild = G(f);
			return Result(guild != null && WarProcess(dtStart) >= 4 ? 1 : 0, "iPvpKey", iKey);
		};

		m_dicCommand["guildcoopinfo"] = f =>
		{
			ServerState.User user = U(f);
			ServerState.Guild guild = G(f);
			if (guild == null)
				return Result(0);
			Refill(user.coop);
			DateTime dtStart;
			WeekKey(out dtStart);
			double dDay = (Now - dtStart).TotalDays;
			long lAll = m_state.dicGuild.Values.Sum(g => g.dicCoopDamage.Values.Sum());
			long lMine;
			guild.dicCoopDamage.TryGetValue(user.lUserSeq, out lMine);
			// Each dtTime is the end of its phase: ready day 0, war days 1-5, result the first 10 minutes of day 6, then totals.
			return new Reply().Row("strSection", "COOP", "btProcess", dDay < 1 ? 0 : dDay < 6 ? 1 : dDay < 6 + 10 / 1440.0 ? 2 : 3, "iPvpCount", user.coop.iCount, "iPvpMaxCount", user.coop.iMaxCount,
				"lPvpCountDateKey", user.coop.lCountDateKey, "iChargeTime", 1800, "iChargeCount", user.iCoopChargeCount, "dtResetDate", Now.Date.AddDays(1),
				"iDateKey", Now.ToString("yyyyMMdd"), "iUserDateKey", Now.ToString("yyyyMMdd"), "biDamageAll", lAll, "biMaxHP", 100000000,
				"dtTimeDayReady", dtStart.AddDays(1), "dtTimeDayWar", dtStart.AddDays(6), "dtTimeDayTotal", dtStart.AddDays(7), "dtTimeMinuteResult", dtStart.AddDays(6).AddMinutes(10))
				.Row("strSection", "USER", "btType", 0, "iRank", CoopRank(user.lUserSeq, false), "biDamage", lMine)
				.Row("strSection", "USER", "btType", 1, "iRank", CoopRank(guild.lGuildSeq, true), "biDamage", guild.dicCoopDamage.Values.Sum());
		};
		m_dicCommand["guildcooprank"] = f =>
		{
			ServerState.User user = U(f);
			bool bGuild = L(f, "type") == 1;
			Reply reply = Result(1);
			int iRank = 0;
			if (bGuild)
			{
				foreach (ServerState.Guild g in m_state.dicGuild.Values.OrderByDescending(g => g.dicCoopDamage.Values.Sum()).Take(100))
					reply.Row(CoopRow("RANK", ++iRank, 0, g));
				ServerState.Guild mine = m_state.GetGuild(user.lGuildSeq);
				if (mine != null)
					reply.Row(CoopRow("USER", CoopRank(mine.lGuildSeq, true), 0, mine));
			}
			else
			{
				foreach (ServerState.User u in m_state.dicUser.Values.Where(u => CoopDamage(u) > 0).OrderByDescending(CoopDamage).Take(100))
					reply.Row(CoopRow("RANK", ++iRank, u.lUserSeq, m_state.GetGuild(u.lGuildSeq)));
				reply.Row(CoopRow("USER", CoopRank(user.lUserSeq, false), user.lUserSeq, m_state.GetGuild(user.lGuildSeq)));
			}
			return reply;
		};
		// Co-op tickets: by ad (type 0) once a day, or by cash (iPriceTicket times the charges made + 1).
		m_dicCommand["guildcoopcharge"] = f =>
		{
			ServerState.User user = U(f);
			if (user.coop.iCount >= user.coop.iMaxCount)
				return Result(0, "iPvpCount", user.coop.iCount, "lPvpCountDateKey", user.coop.lCountDateKey, "iChargeCount", user.iCoopChargeCount,
					"dtResetDate", Now.Date.AddDays(1), "iDateKey", Now.ToString("yyyyMMdd"), "iUserDateKey", Now.ToString("yyyyMMdd"), "iUseCash", user.iUseCash);
			user.coop.iCount++;
			if (S(f, "type") != "0")
				user.iUseCash += 50 * ++user.iCoopChargeCount;
			return Result(1, "iPvpCount", user.coop.iCount, "lPvpCountDateKey", user.coop.lCountDateKey, "iChargeCount", user.iCoopChargeCount,
				"dtResetDate", Now.Date.AddDays(1), "iDateKey", Now.ToString("yyyyMMdd"), "iUserDateKey", Now.ToString("yyyyMMdd"), "iUseCash", user.iUseCash);
		};
		// The player's raid team (kind 4: formation, slot1..5, power), which the members' raid teams answer.
		m_dicCommand["guildraidteamupdate"] = f =>
		{
			string[] team = U(f).dicTeam[4] = new[] { S(f, "formation"), S(f, "slot1"), S(f, "slot2"), S(f, "slot3"), S(f, "slot4"), S(f, "slot5"), S(f, "teampower") };
			return new Reply().Row("iResultCode", 1, "btSlot1", team[1], "btSlot2", team[2], "btSlot3", team[3], "btSlot4", team[4], "btSlot5", team[5], "biTeamPower", team[6]);
		};
		m_dicCommand["guildraidcharacterget"] = f =>
		{
			Reply reply = Result(1);
			for (int i = 1; i <= 5; i++)
			{
				ServerState.User u = m_state.GetUser(L(f, "userseq" + i));
				string[] team = u == null ? null : Team(u, 4);
				if (team != null)
					reply.Row("strSection", "TEAM", "lUserSeq", u.lUserSeq, "biTeamPower", team[6], "btSlot1", team[1], "btSlot2", team[2], "btSlot3", team[3], "btSlot4", team[4], "btSlot5", team[5]);
			}
			return reply;
		};
		m_dicCommand["guildnewraidrank"] = f => Result(G(f) == null ? 0 : 1);
	}

	long CoopDamage(ServerState.User u)
	{
		ServerState.Guild g = m_state.GetGuild(u.lGuildSeq);
		long l = 0;
		if (g != null)
			g.dicCoopDamage.TryGetValue(u.lUserSeq, out l);
		return l;
	}

	int CoopRank(long lSeq, bool bGuild)
	{
		List<long> lst = bGuild ? m_state.dicGuild.Values.OrderByDescending(g => g.dicCoopDamage.Values.Sum()).Select(g => g.lGuildSeq).ToList()
			: m_state.dicUser.Values.OrderByDescending(CoopDamage).Select(u => u.lUserSeq).ToList();
		return lst.IndexOf(lSeq) + 1;
	}

	object[] CoopRow(string strSection, int iRank, long lUserSeq, ServerState.Guild guild)
	{
		ServerState.User u = m_state.GetUser(lUserSeq);
		long lDamage = u != null ? CoopDamage(u) : guild == null ? 0 : guild.dicCoopDamage.Values.Sum();
		return new object[] { "strSection", strSection, "iRank", iRank, "lUserSeq", lUserSeq, "lGuildSeq", guild == null ? 0 : guild.lGuildSeq,
			"strNick", u != null ? u.strNick : guild == null ? string.Empty : guild.strName, "strMark", guild == null ? "00" : guild.strMark,
			"strCountry", u == null ? string.Empty : u.strCountry, "iEmblem", u == null ? 0 : u.iEmblem, "biDamage", lDamage };
	}
}
