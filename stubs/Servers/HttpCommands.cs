// Stand-in for the game's HTTP server: the answer of each `cmd`, computed from the request and
// ServerState (accounts, cash spent, server-side items, arena and chaos state, guilds, rankings,
// mails, cloud saves). Field names and sections are the ones the client's Response* parsers read.
using System;
using System.Collections.Generic;
using System.Linq;
using F = System.Collections.Generic.Dictionary<string, string>;

public partial class HttpStandIn
{
	readonly Dictionary<string, Func<F, Reply>> m_dicCommand = new Dictionary<string, Func<F, Reply>>();
	readonly Dictionary<long, Dictionary<int, long>> m_dicItem = new Dictionary<long, Dictionary<int, long>>();

	static Reply Result(int iResultCode, params object[] pairs)
	{
		List<object> lst = new List<object> { "strSection", "RESULT", "iResultCode", iResultCode };
		lst.AddRange(pairs);
		return new Reply().Row(lst.ToArray());
	}

	ServerState.User U(F form)
	{
		return m_state.Touch(L(form, "userseq"));
	}

	Dictionary<int, long> Items(long lUserSeq)
	{
		Dictionary<int, long> dic;
		if (!m_dicItem.TryGetValue(lUserSeq, out dic))
			m_dicItem[lUserSeq] = dic = new Dictionary<int, long>();
		return dic;
	}

	long AddItem(long lUserSeq, int iItemIndex, long lCount)
	{
		Dictionary<int, long> dic = Items(lUserSeq);
		long lHave;
		dic.TryGetValue(iItemIndex, out lHave);
		dic[iItemIndex] = lHave + lCount;
		return dic[iItemIndex];
	}

	static string DateKey(DateTime dt) { return dt.ToString("yyyyMMddHHmmss"); }

	/// <summary>The server's clock for the arena and war weeks (the time replies' clock).</summary>
	static DateTime Now { get { return DateTime.Now + StandInServers.TestClockShift; } }

	/// <summary>The clock of the ticket date keys: the server's 4 hours on, as the client counts them (CWebManager.GetServerTime).</summary>
	static DateTime TicketNow { get { return Now.AddHours(4); } }

	/// <summary>The weekly arena key (days since 2000-01-03, a Monday, over 7) and its start.</summary>
	static int WeekKey(out DateTime dtStart)
	{
		int iWeek = (int)((Now.Date - new DateTime(2000, 1, 3)).TotalDays / 7);
		dtStart = new DateTime(2000, 1, 3).AddDays(iWeek * 7);
		return iWeek;
	}

	void InitCommands()
	{
		Func<F, Reply> nothing = f => Result(0);
		foreach (string strCmd in new[] { "oldspecial", "oldstarterpack", "userapp", "chaosreward", "pvpreward", "recordoffline", "userrecord",
			"shopartifactrecord", "shopequiprecord", "cloudsave" })
			m_dicCommand[strCmd] = nothing;

		// A hero's stats as the device uploads them for the arenas: the opponents' side reads them back.
		m_dicCommand["setchar"] = f =>
		{
			U(f).dicChar[(int)L(f, "character")] = f;
			return Result(1);
		};
		m_dicCommand["login"] = f =>
		{
			bool bNew;
			ServerState.User user = m_state.Login(S(f, "id"), S(f, "country"), out bNew);
			user.dtLogin = Now;
			return new Reply().Row("strSection", "ACCOUNT", "iResultCode", 1, "lUserSeq", user.lUserSeq, "bUserBlock", 0, "bNewAccount", bNew, "iAdmin", 0);
		};
		m_dicCommand["userinfo"] = f =>
		{
			ServerState.User user = U(f);
			if (string.IsNullOrEmpty(user.strCountry))
				user.strCountry = S(f, "country");
			return new Reply().Row("iResultCode", 1).Row("strSection", "USER_INFO", "strNick", user.strNick, "strCountry", user.strCountry,
				"iEmblem", user.iEmblem, "iPrevEmblem", user.iEmblem, "iUseCash", user.iUseCash, "iCountryCount", user.iCountryCount,
				"iGuildCreateCount", user.iGuildCreateCount, "iDiamond", user.iDiamond, "btFriendMax", 30, "btMaxTrainingExpand", 1, "bRestoreBlock", 0,
				"bUserBlock", 0, "btItemSell", m_state.btItemSell, "iPriceCash", 480, "iPriceUp", 60, "iPriceTicket", 50, "iAutoCloudTime", 30,
				"strOtherNickStart", user.strOtherNickStart, "strOtherNickResult", user.strOtherNickResult, "iLeaderIndex", user.iLeaderIndex, "dtMagoReset", user.dtMagoReset);
		};
		// Login log: the count of the account's logins, which the client sends back as "count".
		m_dicCommand["logger"] = f => Result(1, "lLogger", ++U(f).iLoginCount);
		m_dicCommand["setreport"] = f =>
		{
			U(f).iReportCount++;
			m_state.lstReport.Add(new[] { S(f, "userseq"), S(f, "code"), S(f, "value") });
			return Result(1);
		};
		m_dicCommand["skuinfo"] = f => Result(1);

		// Cloud save: the last upload is kept with the progress (total max stage) the device
		// last reported; a device that reports less progress than that gets it back (dataforceload:
		// the title reports the device's, the options' cloud load none).
		m_dicCommand["datacloudsave"] = f =>
		{
			ServerState.User user = U(f);
			user.strSave = S(f, "data");
			user.dtSave = Now;
			// The save's own progress counts when it is ahead of what the device last reported.
			System.Text.RegularExpressions.Match stage = System.Text.RegularExpressions.Regex.Match(user.strSave ?? string.Empty, "iTotalMaxStage=\"(\\d+)\"");
			user.lSaveStage = Math.Max(user.lReportStage, stage.Success ? long.Parse(stage.Groups[1].Value) : 0);
			return new Reply().Row("iResultCode", 1, "btAuto", S(f, "auto") == "1").Row("strSection", "DATA_INFO", "strSaveTime", S(f, "time"));
		};
		// The return save (kept apart from the cloud save).
		m_dicCommand["datareturnsave"] = f =>
		{
			U(f).strReturnSave = S(f, "data");
			return Result(1);
		};
		m_dicCommand["dataforceload"] = f =>
		{
			ServerState.User user = U(f);
			user.lReportStage = L(f, "totalmaxstage");
			bool bLoad = user.strSave != null && user.strSave.Contains("<?xml") && user.strSave.Contains("</root>") && user.lReportStage < user.lSaveStage;
			Reply reply = new Reply().Row("strSection", "RESULT", "iResultCode", bLoad);
			if (bLoad)
				reply.Row("strSection", "DATA", "strData", user.strSave);
			return reply;
		};

		m_dicCommand["setnation"] = f =>
		{
			ServerState.User user = U(f);
			// The first change is free, every later one costs 3000 cash.
			if (user.iCountryCount > 0)
				user.iUseCash += 3000;
			user.iCountryCount++;
			user.strCountry = S(f, "country");
			return Result(1, "iUseCash", user.iUseCash, "iCountryCount", user.iCountryCount);
		};
		m_dicCommand["checkname"] = f => Result(NameFree(S(f, "name"), 0) ? 1 : 0);
		m_dicCommand["nickname"] = f =>
		{
			ServerState.User user = U(f);
			if (!NameFree(S(f, "nick"), user.lUserSeq))
				return Result(0);
			user.strNick = S(f, "nick");
			return Result(1);
		};
		// The hero shown to others as the player's leader, read back at login.
		m_dicCommand["setleader"] = f =>
		{
			U(f).iLeaderIndex = (int)L(f, "leader");
			return Result(0);
		};
		m_dicCommand["setemblem"] = f =>
		{
			ServerState.User user = U(f);
			int iPrev = user.iEmblem;
			user.iEmblem = (int)L(f, "emblem");
			return Result(1, "iEmblem", user.iEmblem, "iPrevEmblem", iPrev);
		};
		m_dicCommand["itemadd"] = f => Result(1, "iItemIndex", L(f, "itemindex"), "iItemCount", AddItem(L(f, "userseq"), (int)L(f, "itemindex"), L(f, "count")));
		m_dicCommand["itemremove"] = f =>
		{
			long lUserSeq = L(f, "userseq");
			int iItem = (int)L(f, "itemindex");
			long lHave;
			Items(lUserSeq).TryGetValue(iItem, out lHave);
			if (lHave < L(f, "count"))
				return Result(0, "iItemIndex", iItem, "iItemCount", lHave);
			return Result(1, "iItemIndex", iItem, "iItemCount", AddItem(lUserSeq, iItem, -L(f, "count")));
		};
		// The mago reset: allowed once a day; dtTime is the time of the next allowed reset.
		m_dicCommand["usermagoresettime"] = f => Result(1, "dtTime", U(f).dtMagoReset);
		m_dicCommand["usermagoreset"] = f =>
		{
			ServerState.User user = U(f);
			if (user.dtMagoReset > Now)
				return Result(4, "dtTime", user.dtMagoReset);
			user.dtMagoReset = Now.AddDays(1);
			return Result(1, "dtTime", user.dtMagoReset);
		};
		m_dicCommand["mailinfo"] = f =>
		{
			ServerState.User user = U(f);
			Reply reply = Result(1);
			foreach (ServerState.Mail mail in user.lstMail)
				reply.Row("strSection", "MAIL", "lMailSeq", mail.lMailSeq, "strTitle", mail.strTitle, "iItemIndex", mail.iItemIndex, "iItemCount", mail.lItemCount,
					"dtEndDate", mail.dtEnd, "iCodeMessage", mail.iCodeMessage);
			return reply;
		};
		m_dicCommand["mailitemok"] = f =>
		{
			U(f).lstMail.RemoveAll(m => m.lMailSeq == L(f, "mailseq"));
			return Result(1);
		};

		InitArenaCommands();
		InitGuildCommands();
		InitRankCommands();
	}

	bool NameFree(string strName, long lUserSeq)
	{
		return strName.Trim().Length >= 2 && !m_state.dicUser.Values.Any(u => u.lUserSeq != lUserSeq && string.Equals(u.strNick, strName, StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>Tickets refill one per 1800 s up to the maximum, from the date key of the last count.</summary>
	static void Refill(ServerState.Arena arena)
	{
		DateTime dtNow = TicketNow;
		if (arena.lCountDateKey == 0)
			arena.lCountDateKey = long.Parse(DateKey(dtNow));
		if (arena.iCount >= arena.iMaxCount)
		{
			arena.lCountDateKey = long.Parse(DateKey(dtNow));
			return;
		}
		DateTime dtKey = DateTime.ParseExact(arena.lCountDateKey.ToString(), "yyyyMMddHHmmss", null);
		int iAdd = (int)((dtNow - dtKey).TotalSeconds / 1800);
		if (iAdd <= 0)
			return;
		arena.iCount = Math.Min(arena.iMaxCount, arena.iCount + iAdd);
		arena.lCountDateKey = long.Parse(DateKey(dtKey.AddSeconds(iAdd * 1800)));
	}

	/// <summary>Rank of a user among the users with an arena state (by point).</summary>
	int ArenaRank(ServerState.User user, bool bChaos, out int iTotal)
	{
		List<ServerState.User> lst = m_state.dicUser.Values.OrderByDescending(u => (bChaos ? u.chaos : u.pvp).iPoint).ThenBy(u => u.lUserSeq).ToList();
		iTotal = lst.Count;
		return lst.IndexOf(user) + 1;
	}

	string[] Team(ServerState.User user, int iKind)
	{
		string[] team;
		return user.dicTeam.TryGetValue(iKind, out team) ? team : null;
	}

	void InitArenaCommands()
	{
		m_dicCommand["pvpmatch"] = f =>
		{
			ServerState.User user = U(f);
			Refill(user.pvp);
			DateTime dtStart;
			int iKey = WeekKey(out dtStart);
			int iTotal;
			int iRank = ArenaRank(user, false, out iTotal);
			// The team of the last fight; before any, the starting heroes 0 and 1 (as CUserInfo.ResetTeam sets them).
			string[] team = Team(user, 1) ?? new[] { "0", "0", "1", "99", "99", "99" };
			// The opponent: the player nearest in points, not yet fought this week, with a name.
			ServerState.User enemy = m_state.dicUser.Values.Where(u => u != user && !string.IsNullOrEmpty(u.strNick) && !user.pvp.lstFought.Contains(u.lUserSeq))
				.OrderBy(u => Math.Abs(u.pvp.iPoint - user.pvp.iPoint)).FirstOrDefault();
			Reply reply = new Reply()
				.Row("strSection", "PVPDATE", "iPvpKey", iKey, "dtPvpDate", dtStart)
				.Row("strSection", "PVPINFO", "iPoint", user.pvp.iPoint, "iPvpWin", user.pvp.iWin, "iPvpLose", user.pvp.iLose, "iRank", iRank, "iTotalUser", iTotal, "btBotCount", enemy == null ? 0 : 5)
				.Row("strSection", "PVPTEAM", "iPvpCount", user.pvp.iCount, "iPvpMaxCount", user.pvp.iMaxCount, "lPvpCountDateKey", user.pvp.lCountDateKey, "btRefresh", user.pvp.btRefresh,
					"btTeamFormation", team[0], "btSlot1", team[1], "btSlot2", team[2], "btSlot3", team[3], "btSlot4", team[4], "btSlot5", team[5]);
			if (enemy != null)
			{
				user.pvp.lEnemySeq = enemy.lUserSeq;
				reply.Row("strSection", "ENEMYINFO", "lUserSeq", enemy.lUserSeq, "strNick", enemy.strNick, "iEmblem", enemy.iEmblem, "iPoint", enemy.pvp.iPoint);
			}
			foreach (long lFought in user.pvp.lstFought)
				reply.Row("strSection", "MATCH", "lEnemySeq", lFought);
			Dictionary<int, long> items = Items(user.lUserSeq);
			foreach (KeyValuePair<int, long> kv in items)
				reply.Row("strSection", "ITEMINFO", "iItemIndex", kv.Key, "iItemCount", kv.Value);
			return reply;
		};
		// A fight's start spends a ticket and tells the opponent who attacked them (their user info offers a
		// rematch until they answer it); rematch 1 answers the player's own offer, for no ticket.
		m_dicCommand["pvpstart"] = f =>
		{
			ServerState.User user = U(f);
			Refill(user.pvp);
			if (L(f, "rematch") == 1)
			{
				user.strOtherNickResult = user.strOtherNickStart;
				return Result(1, "iPvpCount", user.pvp.iCount, "lPvpCountDateKey", user.pvp.lCountDateKey, "iPoint", user.pvp.iPoint);
			}
			if (user.pvp.iCount <= 0)
				return Result(0);
			if (user.pvp.iCount-- >= user.pvp.iMaxCount)
				user.pvp.lCountDateKey = long.Parse(DateKey(TicketNow));
			long lEnemy = L(f, "enemyseq");
			ServerState.User enemy = m_state.GetUser(lEnemy);
			if (enemy != null)
				enemy.strOtherNickStart = string.IsNullOrEmpty(user.strNick) ? "player" + user.lUserSeq : user.strNick;
			if (lEnemy > 0 && !user.pvp.lstFought.Contains(lEnemy))
				user.pvp.lstFought.Add(lEnemy);
			user.dicTeam[1] = new[] { S(f, "formation"), S(f, "slot1"), S(f, "slot2"), S(f, "slot3"), S(f, "slot4"), S(f, "slot5") };
			return Result(1, "iPvpCount", user.pvp.iCount, "lPvpCountDateKey", user.pvp.lCountDateKey, "iPoint", user.pvp.iPoint);
		};
		m_dicCommand["pvpcountreset"] = f =>
		{
			ServerState.User user = U(f);
			Refill(user.pvp);
			return Result(1, "iPvpCount", user.pvp.iCount, "iPvpMaxCount", user.pvp.iMaxCount, "lPvpCountDateKey", user.pvp.lCountDateKey);
		};
		// A ticket for 100 of item 899993 (kept on the server).
		m_dicCommand["pvpcharge"] = f =>
		{
			ServerState.User user = U(f);
			long lHave;
			Items(user.lUserSeq).TryGetValue(899993, out lHave);
			if (lHave < 100 || user.pvp.iCount >= user.pvp.iMaxCount)
				return Result(0, "iPvpCount", user.pvp.iCount, "lPvpCountDateKey", user.pvp.lCountDateKey, "iItemIndex", 899993, "iItemCount", lHave);
			user.pvp.iCount++;
			return Result(1, "iPvpCount", user.pvp.iCount, "lPvpCountDateKey", user.pvp.lCountDateKey, "iItemIndex", 899993, "iItemCount", AddItem(user.lUserSeq, 899993, -100));
		};
		// A new opponent: free while btRefresh is 0, then 10 of item 899993.
		m_dicCommand["pvprefresh"] = f =>
		{
			ServerState.User user = U(f);
			long lHave;
			Items(user.lUserSeq).TryGetValue(899993, out lHave);
			if (user.pvp.btRefresh > 0 && lHave < 10)
				return Result(0, "btRefresh", user.pvp.btRefresh, "iItemIndex", 899993, "iItemCount", lHave);
			if (user.pvp.btRefresh > 0)
				lHave = AddItem(user.lUserSeq, 899993, -10);
			user.pvp.btRefresh++;
			if (user.pvp.lEnemySeq > 0 && !user.pvp.lstFought.Contains(user.pvp.lEnemySeq))
				user.pvp.lstFought.Add(user.pvp.lEnemySeq);
			return Result(1, "btRefresh", user.pvp.btRefresh, "iItemIndex", 899993, "iItemCount", lHave);
		};
		// One more ticket slot (shop item 20012), for 480 cash plus 60 per slot bought before.
		Func<F, bool, Reply> ticketMax = (f, bChaos) =>
		{
			ServerState.User user = U(f);
			ServerState.Arena arena = bChaos ? user.chaos : user.pvp;
			user.iUseCash += 480 + 60 * (arena.iMaxCount - 5);
			arena.iMaxCount++;
			arena.iCount++;
			long lHave;
			Items(user.lUserSeq).TryGetValue(899993, out lHave);
			return Result(1, "iPvpCount", arena.iCount, "iPvpMaxCount", arena.iMaxCount, "lPvpCountDateKey", arena.lCountDateKey, "iItemIndex", 899993, "iItemCount", lHave, "iUseCash", user.iUseCash);
		};
		m_dicCommand["pvpticketmax"] = f => ticketMax(f, false);
		m_dicCommand["chaosticketmax"] = f => ticketMax(f, true);
		// A full set of chaos tickets (shop package 773).
		m_dicCommand["chaosticketfull"] = f =>
		{
			ServerState.User user = U(f);
			user.chaos.iCount = Math.Max(user.chaos.iCount, user.chaos.iMaxCount);
			long lHave;
			Items(user.lUserSeq).TryGetValue(899993, out lHave);
			return Result(1, "iPvpCount", user.chaos.iCount, "iPvpMaxCount", user.chaos.iMaxCount, "lPvpCountDateKey", user.chaos.lCountDateKey,
				"iItemIndex", 899993, "iItemCount", lHave, "iUseCash", user.iUseCash);
		};

		m_dicCommand["chaosmatch"] = f =>
		{
			ServerState.User user = U(f);
			Refill(user.chaos);
			DateTime dtStart;
			int iKey = WeekKey(out dtStart);
			int iTotal;
			int iRank = ArenaRank(user, true, out iTotal);
			// The chaos team kept, else the heroes of the last arena fight (before any, the starting pair) in its first slots.
			string[] team = user.dicTeam[2] = Team(user, 2) ?? (Team(user, 1) ?? new[] { "0", "0", "1", "99", "99", "99" }).Concat(Enumerable.Repeat("99", 5)).ToArray();
			// The opponent: nearest in points among the players whose chaos heroes' stats their device uploaded; with none,
			// the client's bot (btBotCount 0, as the arena answers).
			ServerState.User enemy = m_state.dicUser.Values.Where(u => u != user && !string.IsNullOrEmpty(u.strNick) && Team(u, 2) != null
				&& Team(u, 2).Skip(1).All(x => x == "99" || u.dicChar.ContainsKey(int.Parse(x))))
				.OrderBy(u => Math.Abs(u.chaos.iPoint - user.chaos.iPoint)).FirstOrDefault();
			Reply reply = new Reply()
				.Row("strSection", "PVPDATE", "iPvpKey", iKey, "dtPvpDate", dtStart)
				.Row("strSection", "PVPINFO", "iPoint", user.chaos.iPoint, "iPvpWin", user.chaos.iWin, "iPvpLose", user.chaos.iLose, "iWinStreak", 0,
					"iRank", iRank, "iTotalUser", iTotal, "btBotCount", enemy == null ? 0 : 5, "btBotLevel", 2)
				.Row("strSection", "PVPTEAM", "iPvpCount", user.chaos.iCount, "iPvpMaxCount", user.chaos.iMaxCount, "lPvpCountDateKey", user.chaos.lCountDateKey,
					"iPvpBattle", user.chaos.iWin + user.chaos.iLose, "btRefresh", user.chaos.btRefresh, "dtResetDate", Now.Date.AddDays(1),
					"btSlot1", team[1], "btSlot2", team[2], "btSlot3", team[3], "btSlot4", team[4], "btSlot5", team[5],
					"btSlot6", team[6], "btSlot7", team[7], "btSlot8", team[8], "btSlot9", team[9], "btSlot10", team[10]);
			if (enemy == null)
				return reply;
			// The opponent's team, with its heroes' uploaded stats.
			user.chaos.lEnemySeq = enemy.lUserSeq;
			string[] et = Team(enemy, 2);
			reply.Row("strSection", "ENEMYINFO", "lUserSeq", enemy.lUserSeq, "strNick", enemy.strNick, "iEmblem", enemy.iEmblem)
				.Row("strSection", "ENEMYTEAM", "lUserSeq", enemy.lUserSeq, "iEnemyPoint", enemy.chaos.iPoint, "btArenaRank", 0, "btSlot1", et[1], "btSlot2", et[2],
					"btSlot3", et[3], "btSlot4", et[4], "btSlot5", et[5], "btSlot6", et[6], "btSlot7", et[7], "btSlot8", et[8], "btSlot9", et[9], "btSlot10", et[10]);
			foreach (F c in et.Skip(1).Select(x => { F h; enemy.dicChar.TryGetValue(int.Parse(x), out h); return h; }).Where(h => h != null))
				reply.Row("strSection", "ENEMYCHARACTER", "lUserSeq", enemy.lUserSeq, "iCharacterIndex", S(c, "character"), "iSkinIndex", S(c, "skin"),
					"btGrade", S(c, "grade"), "btMastery", S(c, "mastery"), "btMasterRank", S(c, "masterrank"), "biAttack", S(c, "attack"), "biDefence", S(c, "defence"),
					"biMaxHP", S(c, "maxhp"), "iCriticalPercent", S(c, "cri_percent"), "iCriticalAttack", S(c, "cri_attack"), "iAttackSpeed", S(c, "attack_speed"),
					"iMoveSpeed", S(c, "move_speed"), "iDefencePenetrate", S(c, "defence_penetrate"), "iDefenceMastery", S(c, "defence_mastery"),
					"btSkill1", S(c, "skill1"), "btSkill2", S(c, "skill2"), "btSkill5", S(c, "skill5"), "btSkill11", S(c, "skill11"), "btSkill21", S(c, "skill21"), "btSkill25", S(c, "skill25"));
			return reply;
		};
		m_dicCommand["chaoscountreset"] = f =>
		{
			ServerState.User user = U(f);
			Refill(user.chaos);
			return Result(1, "iPvpCount", user.chaos.iCount, "iPvpMaxCount", user.chaos.iMaxCount, "lPvpCountDateKey", user.chaos.lCountDateKey,
				"iPvpBattle", user.chaos.iWin + user.chaos.iLose, "btRefresh", user.chaos.btRefresh, "dtResetDate", Now.Date.AddDays(1));
		};
		// A chaos ticket for iPriceTicket (50) cash.
		m_dicCommand["chaosticket"] = f =>
		{
			ServerState.User user = U(f);
			if (user.chaos.iCount >= user.chaos.iMaxCount)
				return Result(0, "iPvpCount", user.chaos.iCount, "iPvpMaxCount", user.chaos.iMaxCount, "lPvpCountDateKey", user.chaos.lCountDateKey, "iUseCash", user.iUseCash);
			user.chaos.iCount++;
			user.iUseCash += 50;
			return Result(1, "iPvpCount", user.chaos.iCount, "iPvpMaxCount", user.chaos.iMaxCount, "lPvpCountDateKey", user.chaos.lCountDateKey, "iUseCash", user.iUseCash);
		};
		m_dicCommand["chaosstart"] = f =>
		{
			ServerState.User user = U(f);
			Refill(user.chaos);
			if (user.chaos.iCount <= 0)
				return Result(0);
			if (user.chaos.iCount-- >= user.chaos.iMaxCount)
				user.chaos.lCountDateKey = long.Parse(DateKey(TicketNow));
			return Result(1, "iPvpCount", user.chaos.iCount, "lPvpCountDateKey", user.chaos.lCountDateKey);
		};
		// A chaos fight's result: 10 points won or lost (never below 0).
		m_dicCommand["chaosresult"] = f =>
		{
			ServerState.User user = U(f);
			bool bWin = S(f, "win") == "1";
			if (bWin) user.chaos.iWin++; else user.chaos.iLose++;
			user.chaos.iPoint = Math.Max(0, user.chaos.iPoint + (bWin ? 10 : -10));
			return Result(1, "iPoint", user.chaos.iPoint);
		};
		m_dicCommand["chaosrank"] = f =>
		{
			ServerState.User user = U(f);
			int iTotal;
			int iRank = ArenaRank(user, true, out iTotal);
			Reply reply = new Reply();
			foreach (ServerState.User u in m_state.dicUser.Values.OrderByDescending(u => u.chaos.iPoint).ThenBy(u => u.lUserSeq).Take(100))
				reply.Row("strSection", "RANK", "lUserSeq", u.lUserSeq, "iPoint", u.chaos.iPoint);
			return reply.Row("strSection", "USER", "iPoint", user.chaos.iPoint, "iRank", iRank, "iTotalUser", iTotal);
		};
		m_dicCommand["chaosrankerinfo"] = f =>
		{
			Reply reply = new Reply();
			for (int i = 1; i <= 10; i++)
			{
				ServerState.User u = m_state.GetUser(L(f, "userseq" + i));
				if (u == null)
					continue;
				reply.Row("strSection", "RANKER", "lUserSeq", u.lUserSeq, "strNick", u.strNick, "strCountry", u.strCountry, "iEmblem", u.iEmblem, "btArenaRank", 0);
				// The chaos team (formation, slot1..10), each slot the player has not filled empty (99).
				string[] team = Team(u, 2) ?? new string[0];
				List<object> row = new List<object> { "strSection", "TEAM", "lUserSeq", u.lUserSeq, "btArenaRank", 0 };
				for (int iSlot = 1; iSlot <= 10; iSlot++)
					row.AddRange(new object[] { "btSlot" + iSlot, iSlot < team.Length ? team[iSlot] : "99" });
				reply.Row(row.ToArray());
			}
			return reply.Count > 0 ? reply : Result(0);
		};
		m_dicCommand["chaosrewardinfo"] = f =>
		{
			ServerState.User user = U(f);
			int iTotal;
			int iRank = ArenaRank(user, true, out iTotal);
			return new Reply().Row("strSection", "TOTAL", "iPoint", user.chaos.iPoint, "iRank", iRank, "iTotalUser", iTotal);
		};
	}

	void InitRankCommands()
	{
		// Stage rankings: each player's best value per rank type; the list is the best 100 (of the
		// player's country when world is 1), the USER row is the player's own line.
		m_dicCommand["stagerankset"] = f =>
		{
			ServerState.User user = U(f);
			if (!string.IsNullOrEmpty(S(f, "nick")))
				user.strNick = S(f, "nick");
			if (!string.IsNullOrEmpty(S(f, "country")))
				user.strCountry = S(f, "country");
			int iType = (int)L(f, "type");
			Dictionary<long, long[]> dic;
			if (!m_state.dicStageRank.TryGetValue(iType, out dic))
				m_state.dicStageRank[iType] = dic = new Dictionary<long, long[]>();
			long[] best;
			if (!dic.TryGetValue(user.lUserSeq, out best) || best[0] < L(f, "value"))
				dic[user.lUserSeq] = new[] { L(f, "value"), L(f, "difficult") };
			return Result(1);
		};
		m_dicCommand["stagerank"] = f =>
		{
			ServerState.User me = U(f);
			Dictionary<long, long[]> dic;
			m_state.dicStageRank.TryGetValue((int)L(f, "type"), out dic);
			dic = dic ?? new Dictionary<long, long[]>();
			bool bNation = L(f, "world") == 1;
			List<KeyValuePair<long, long[]>> lst = dic.Where(kv => !bNation || m_state.GetUser(kv.Key).strCountry == me.strCountry)
				.OrderByDescending(kv => kv.Value[0]).ThenBy(kv => kv.Key).ToList();
			Reply reply = Result(1);
			for (int i = 0; i < lst.Count; i++)
			{
				object[] row = RankRow("RANK", i + 1, m_state.GetUser(lst[i].Key), lst[i].Value);
				if (i < 100)
					reply.Row(row);
				if (lst[i].Key == me.lUserSeq)
					reply.Row(RankRow("USER", i + 1, me, lst[i].Value));
			}
			if (!lst.Any(kv => kv.Key == me.lUserSeq))
				reply.Row(RankRow("USER", 0, me, new long[] { 0, 0 }));
			return reply;
		};
	}

	object[] RankRow(string strSection, int iRank, ServerState.User user, long[] value)
	{
		ServerState.Guild guild = m_state.GetGuild(user.lGuildSeq);
		return new object[] { "strSection", strSection, "iRank", iRank, "lUserSeq", user.lUserSeq, "strNick", user.strNick, "strCountry", user.strCountry,
			"iEmblem", user.iEmblem, "lValue", value[0], "btDifficult", value[1], "lGuildSeq", user.lGuildSeq,
			"strName", guild == null ? string.Empty : guild.strName, "strGuildMark", guild == null ? "00" : guild.strMark };
	}
}
