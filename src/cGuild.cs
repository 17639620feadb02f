using System;
using System.Collections.Generic;
using ScottGarland;

/// <summary>
/// One guild: its settings, its member and applicant list (cFriend, bGuildJoin marks an
/// applicant), its chat lines, and the guild war, guild skill and co-op data the managers fill.
/// </summary>
public class cGuild
{
	public enum e_RecommendType
	{
		search,
		join,
	}

	public class stGuildChat
	{
		public DateTime dtDate;
		public string strMessage;
	}

	public class cSkill
	{
		public int iIndex;
		public int iLevel;
		public int iExperience;
	}

	/// <summary>
	/// One guild-skill reservation: a skill index started at hour:minute (12-hour clock plus
	/// bAfterNoon) on the weekdays set in bRepeat0..6 (0 = Sunday), or once on dtTime's day when
	/// no weekday is set.
	/// </summary>
	public class cReserve
	{
		public long lSeq;
		public int iIndex;
		public DateTime dtTime;
		public bool bAfterNoon;
		public byte btHour = 12;
		public byte btMinute;
		public bool bRepeat0, bRepeat1, bRepeat2, bRepeat3, bRepeat4, bRepeat5, bRepeat6;

		public void Init(int _iIndex)
		{
			lSeq = 0;
			iIndex = _iIndex;
			dtTime = DateTime.MinValue;
			bAfterNoon = false;
			btHour = 12;
			btMinute = 0;
			SetRepeat(new bool[7]);
		}

		public bool[] GetRepeat()
		{
			return new bool[] { bRepeat0, bRepeat1, bRepeat2, bRepeat3, bRepeat4, bRepeat5, bRepeat6 };
		}

		public void SetRepeat(bool[] r)
		{
			bRepeat0 = r[0]; bRepeat1 = r[1]; bRepeat2 = r[2]; bRepeat3 = r[3]; bRepeat4 = r[4]; bRepeat5 = r[5]; bRepeat6 = r[6];
		}

		public bool ExistRepeat()
		{
			return Array.IndexOf(GetRepeat(), true) >= 0;
		}

		public int GetHour24()
		{
			return btHour % 12 + (bAfterNoon ? 12 : 0);
		}

		public void SetHour24(int iHour)
		{
			bAfterNoon = iHour >= 12;
			btHour = (byte)(iHour % 12 == 0 ? 12 : iHour % 12);
		}

		/// <summary>Stamps dtTime with the first start at or after now.</summary>
		public void SetTime(DateTime now)
		{
			DateTime dt = now.Date.AddHours(GetHour24()).AddMinutes(btMinute);
			if (dt < now)
				dt = dt.AddDays(1);
			dtTime = dt;
		}

		/// <summary>Start times of the windows around now (from yesterday to a week ahead).</summary>
		List<DateTime> GetStarts(DateTime now)
		{
			List<DateTime> lst = new List<DateTime>();
			if (!ExistRepeat())
			{
				lst.Add(dtTime.Date.AddHours(GetHour24()).AddMinutes(btMinute));
				return lst;
			}
			bool[] r = GetRepeat();
			for (int d = -1; d <= 7; d++)
			{
				DateTime day = now.Date.AddDays(d);
				if (r[(int)day.DayOfWeek])
					lst.Add(day.AddHours(GetHour24()).AddMinutes(btMinute));
			}
			return lst;
		}

		/// <summary>
		/// Time from now to the end of the first window [start, start + fDurationSecond] that has
		/// not ended; zero when none is left. With a duration of 0 it is the time to the next start.
		/// </summary>
		public TimeSpan RestTime(DateTime now, double fDurationSecond)
		{
			foreach (DateTime start in GetStarts(now))
			{
				DateTime end = start.AddSeconds(fDurationSecond);
				if (end > now)
					return end - now;
			}
			return TimeSpan.Zero;
		}

		/// <summary>The start of the latest window that began at or before now.</summary>
		public DateTime GetUITime(DateTime now)
		{
			DateTime last = DateTime.MinValue;
			foreach (DateTime start in GetStarts(now))
			{
				if (start <= now)
					last = start;
			}
			return last;
		}

		public void Copy(cReserve src)
		{
			lSeq = src.lSeq;
			iIndex = src.iIndex;
			dtTime = src.dtTime;
			bAfterNoon = src.bAfterNoon;
			btHour = src.btHour;
			btMinute = src.btMinute;
			SetRepeat(src.GetRepeat());
		}

		/// <summary>Copies src moved by the clock offset; the weekdays move with the date.</summary>
		public void CopyShift(cReserve src, TimeSpan offset)
		{
			Copy(src);
			DateTime at = (src.dtTime == DateTime.MinValue ? DateTime.Today : src.dtTime.Date).AddHours(src.GetHour24()).AddMinutes(src.btMinute);
			DateTime moved = at + offset;
			moved = moved.AddSeconds(-moved.Second);
			if (src.dtTime != DateTime.MinValue)
				dtTime = moved;
			SetHour24(moved.Hour);
			btMinute = (byte)moved.Minute;
			int iDayShift = (moved.Date - at.Date).Days;
			bool[] r = src.GetRepeat();
			bool[] n = new bool[7];
			for (int i = 0; i < 7; i++)
				n[((i + iDayShift) % 7 + 7) % 7] = r[i];
			SetRepeat(n);
		}
	}

	/// <summary>
	/// A reservation as the player set it (client clock) and as the server keeps it (server
	/// clock).
	/// </summary>
	public class cReservePair
	{
		public cReserve client = new cReserve();
		public cReserve server = new cReserve();

		public void Copy(cReservePair src)
		{
			client.Copy(src.client);
			server.Copy(src.server);
		}

		public void ClientToServer()
		{
			CWebManager web = CSingletonMono<CWebManager>.newInstance;
			server.CopyShift(client, web.GetRealServerTime() - web.GetServerTime2());
		}

		public void ServerToClient()
		{
			CWebManager web = CSingletonMono<CWebManager>.newInstance;
			client.CopyShift(server, web.GetServerTime2() - web.GetRealServerTime());
		}
	}

	public class cGSkill
	{
		public DateTime dtResetDate;
		public int iDateKey;
		public int iUserDateKey;
		public List<cSkill> lstSkill = new List<cSkill>();
		public List<cReservePair> lstReservePair = new List<cReservePair>();

		public cSkill GetGuildSkill(int iIndex)
		{
			return lstSkill.Find(s => s.iIndex == iIndex);
		}

		/// <summary>The skill of the first table entry of that type.</summary>
		public cSkill GetGuildSkill(cGuildSkillInfo.e_Type eType)
		{
			CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
			cGuildSkillInfo pInfo = pSkillControl.lstGuildSkillInfo.Find(s => s != null && s.eType == eType);
			return pInfo == null ? null : GetGuildSkill(pInfo.iIndex);
		}

		public cReservePair GetReservePair(long lSeq)
		{
			return lstReservePair.Find(p => p.server.lSeq == lSeq);
		}

		public void RemoveReservePair(long lSeq)
		{
			lstReservePair.RemoveAll(p => p.server.lSeq == lSeq);
		}
	}

	public class cRankGWar
	{
		public long lUserSeq;
		public long lEnemySeq;
		public int iPvpKey;
		public byte btSlot;
		public bool bPvpResult;
		public bool bPvpWin;
		public int iPoint;
		public DateTime dtPvpDate;
	}

	/// <summary>One team (slot) of a guild in the guild war, with its opponent and its fights.</summary>
	public class cTeamGWar
	{
		public long lGuildSeq;
		public byte btTeamSlot;
		public cGuild pGuild;
		public cTeamGWar pEnemyTeamGWar;
		public bool bMasterMatch;
		public bool bPvpWin;
		public bool bResult;
		public int iPoint;
		public int iPvpWin;
		public int iPvpLose;
		public List<long> lstGuildWarUserSeq = new List<long>();
		public List<cRankGWar> lstRankGWar = new List<cRankGWar>();

		public void GuildWarUserSeqAdd(long lUserSeq)
		{
			if (!lstGuildWarUserSeq.Contains(lUserSeq))
				lstGuildWarUserSeq.Add(lUserSeq);
		}

		public int GuildWarUserSeqGetCount()
		{
			return lstGuildWarUserSeq.Count;
		}

		public cRankGWar GetRankGWar(long lUserSeq, long lEnemySeq, int iPvpKey, byte btSlot)
		{
			return lstRankGWar.Find(r => r.lUserSeq == lUserSeq && r.lEnemySeq == lEnemySeq && r.iPvpKey == iPvpKey && r.btSlot == btSlot);
		}
	}

	public class cGWar
	{
		public enum e_Process
		{
			match,
			LimitWar,
			ready,
			war,
			total,
		}

		public int iPvpKey;
		public int iRewardPvpKey;
		public int iTimeKey;
		public int iLimitWarSecond;
		public DateTime dtStartDate;
		public byte btDayMatch;
		public byte btDayReady;
		public byte btDayWar;
		public byte btDayTotal;
		public DateTime dtTimeDayMatch;
		public DateTime dtTimeDayReady;
		public DateTime dtTimeDayWar;
		public DateTime dtTimeDayTotal;
		public e_Process eProcess;
		public List<cTeamGWar> lstTeamGWar = new List<cTeamGWar>();

		public void Clear()
		{
			lstTeamGWar.Clear();
		}

		/// <summary>The guild's team in that slot, made when it is not there yet.</summary>
		public cTeamGWar GetTeamGWar(long lGuildSeq, byte btTeamSlot)
		{
			cTeamGWar pTeam = lstTeamGWar.Find(t => t.lGuildSeq == lGuildSeq && t.btTeamSlot == btTeamSlot);
			if (pTeam == null)
			{
				pTeam = new cTeamGWar();
				pTeam.lGuildSeq = lGuildSeq;
				pTeam.btTeamSlot = btTeamSlot;
				lstTeamGWar.Add(pTeam);
			}
			return pTeam;
		}

		/// <summary>The guild's team that lists the user, or null.</summary>
		public cTeamGWar GetTeamGWar(long lGuildSeq, long lUserSeq)
		{
			return lstTeamGWar.Find(t => t.lGuildSeq == lGuildSeq && t.lstGuildWarUserSeq.Contains(lUserSeq));
		}

		/// <summary>Any team that lists the user, or null.</summary>
		public cTeamGWar GetTeamGWar(long lUserSeq)
		{
			return lstTeamGWar.Find(t => t.lstGuildWarUserSeq.Contains(lUserSeq));
		}
	}

	public class cGCoop
	{
		public enum e_Process
		{
			ready,
			war,
			result,
			total,
		}

		public e_Process eProcess;
		public int iPvpCount;
		public int iPvpMaxCount;
		public long lPvpCountDateKey;
		public int iChargeTime = 1800;
		public int iChargeCount;
		public DateTime dtResetDate;
		public int iDateKey;
		public int iUserDateKey;
		public BigInteger biDamageAll = 0;
		public BigInteger biMaxHP = 0;
		public DateTime dtTimeDayReady;
		public DateTime dtTimeDayWar;
		public DateTime dtTimeDayTotal;
		public DateTime dtTimeMinuteResult;

		/// <summary>Cash for one ticket: the ticket price times the charges bought so far plus one.</summary>
		public int GetChargePrice()
		{
			return CSingleton<CClient>.Instance.pUser.pUserInfo.iPriceTicket * (iChargeCount + 1);
		}
	}

	public long lGuildSeq;
	public string strName = string.Empty;
	public string strMarkFront = "00";
	public string strMarkBack = string.Empty;
	public string strMessage = string.Empty;
	public int iLevel = 1;
	public int iPoint;
	public byte btCount;
	public byte btMaxCount;
	public byte btType;
	public byte btJoinCount;
	public DateTime dtCreateDate;
	public e_RecommendType eRecommendType = e_RecommendType.search;
	public int iNewChat;
	public List<cFriend> lstFriend = new List<cFriend>();
	public List<stGuildChat> lstChat = new List<stGuildChat>();
	public cGWar pGWar;
	public cGSkill pGSkill;
	public cGCoop pGCoop;

	public cFriend GetFriend(long lUserSeq)
	{
		return lstFriend.Find(f => f.lUserSeq == lUserSeq);
	}

	/// <summary>Adds a member or applicant; bFirst puts it at the top of the list.</summary>
	public void AddFriend(cFriend pFriend, bool bFirst = false)
	{
		if (bFirst)
			lstFriend.Insert(0, pFriend);
		else
			lstFriend.Add(pFriend);
	}

	public void RemoveFriend(long lUserSeq)
	{
		lstFriend.RemoveAll(f => f.lUserSeq == lUserSeq);
		Recount();
	}

	/// <summary>btCount = members, btJoinCount = applicants, once the member list is loaded.</summary>
	public void Recount()
	{
		if (lstFriend.Count == 0)
			return;
		int iJoin = lstFriend.FindAll(f => f.bGuildJoin).Count;
		btJoinCount = (byte)iJoin;
		btCount = (byte)(lstFriend.Count - iJoin);
	}

	/// <summary>Members: counted from the list once it is loaded, else the count the server sent.</summary>
	public int GetCount()
	{
		int iCount = lstFriend.FindAll(f => !f.bGuildJoin).Count;
		return iCount > 0 ? iCount : btCount;
	}

	public void Clear()
	{
		lstFriend.Clear();
		lstChat.Clear();
		pGWar = null;
		pGSkill = null;
		pGCoop = null;
		iNewChat = 0;
	}

	/// <summary>Keeps the last 50 lines; returns the line as shown ("[HH:mm] nick : text").</summary>
	public string AddChat(byte btType, string strNick, string strChat, DateTime dtDate)
	{
		stGuildChat chat = new stGuildChat();
		chat.dtDate = dtDate;
		chat.strMessage = btType == 0 ? string.Format("[{0:HH:mm}] {1} : {2}", dtDate, strNick, strChat) : string.Format("[{0:HH:mm}] {1}", dtDate, strChat);
		if (lstChat.Count >= 50)
			lstChat.RemoveAt(0);
		lstChat.Add(chat);
		ShowGuildChat();
		return chat.strMessage;
	}

	/// <summary>Writes the chat into the lobby's guild chat window; false when it is not shown.</summary>
	public bool ShowGuildChat()
	{
		CGamePlayUI pUI = CSingletonMono<CGamePlayUI>.Instance;
		if (pUI == null || !pUI.GetActiveUI("Guild_Chat_Window"))
			return false;
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for (int i = 0; i < lstChat.Count; i++)
			sb.Append(lstChat[i].strMessage).Append('\n');
		pUI.EditUILabelText("Label_guild_chat", sb.ToString().TrimEnd('\n'));
		return true;
	}
}
