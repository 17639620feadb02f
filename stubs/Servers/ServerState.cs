// Stand-in for the game server's database: the users, guilds, friend links and rankings that a
// later request reads back. Every access takes the state's lock. It can be kept in a file between
// starts (Load, Save).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

public class ServerState
{
	[JsonIgnore]
	public readonly object Lock = new object();

	public class User
	{
		public long lUserSeq;
		public string strDeviceID = string.Empty;
		public string strNick = string.Empty;
		public string strCountry = string.Empty;
		public int iEmblem = 200000;
		public int iLeaderIndex = 99;		// no leader chosen
		public short sHunterRank;
		public int iUseCash;
		public int iDiamond;				// bought diamonds, spent by billing_diamond
		public string strOtherNickStart = string.Empty;		// the last player who attacked this one in the arena
		public string strOtherNickResult = string.Empty;	// ... whose rematch offer this one answered (the same once answered)
		public int iCountryCount;
		public int iGuildCreateCount;
		public string strSave;				// cloud save (XML)
		public string strReturnSave;
		public DateTime dtSave;
		public long lReportStage;			// total max stage the device last reported
		public long lSaveStage;				// ... when the cloud save was made
		public long lGuildSeq;
		public readonly HashSet<long> setJoinGuild = new HashSet<long>();	// guilds applied to
		public readonly Arena pvp = new Arena();
		public readonly Arena chaos = new Arena();
		public readonly Arena coop = new Arena { iCount = 3, iMaxCount = 3 };
		public int iCoopChargeCount;
		public readonly Dictionary<int, string[]> dicTeam = new Dictionary<int, string[]>();	// team kind -> formation, slot1..5, power, arena rank (chaos: formation, slot1..10)
		public readonly Dictionary<int, Dictionary<string, string>> dicChar = new Dictionary<int, Dictionary<string, string>>();	// hero -> its uploaded stats (setchar)
		public readonly List<Mail> lstMail = new List<Mail>();
		public int iReportCount;
		public int iLoginCount;
		public DateTime dtLogin = DateTime.Now;	// the last login
		public DateTime dtMagoReset = DateTime.Now.Date;
		public int iSkillDateKey;			// the day (yyyyMMdd) of the last guild skill contribution
	}

	public class Arena
	{
		public int iPoint = 1000;
		public int iWin;
		public int iLose;
		public int iCount = 5;
		public int iMaxCount = 5;
		public long lCountDateKey;
		public byte btRefresh;
		public long lEnemySeq;
		public readonly List<long> lstFought = new List<long>();
	}

	public class Mail
	{
		public long lMailSeq;
		public string strTitle;
		public int iItemIndex;
		public long lItemCount;
		public DateTime dtEnd;
		public int iCodeMessage;
	}

	public class Member
	{
		public long lUserSeq;
		public byte btGrade;		// cFriend.e_GuildGrade: 0 normal, 1 elite, 2 subMaster, 3 master
		public bool bJoin;			// applicant, not yet a member
		public DateTime dtDate;
	}

	public class Reserve
	{
		public long lSeq;
		public string[] values;		// iIndex, dtTime, bAfterNoon, btHour, btMinute, bRepeat0..6
	}

	public class Guild
	{
		public long lGuildSeq;
		public string strName;
		public string strMark = "00";
		public string strMarkBack = string.Empty;	// the mark last set with guildmark (none yet: the next change is free)
		public string strMessage = string.Empty;
		public int iLevel = 1;
		public int iPoint;
		public byte btMaxCount = 30;
		public byte btType;			// 0 open, else by approval
		public DateTime dtCreate;
		public readonly List<Member> lstMember = new List<Member>();
		public readonly Dictionary<int, int[]> dicSkill = new Dictionary<int, int[]>();	// index -> level, experience
		public readonly List<Reserve> lstReserve = new List<Reserve>();
		public long lNextReserve = 1;
		public readonly Dictionary<long, long> dicCoopDamage = new Dictionary<long, long>();	// user -> co-op raid damage
		public readonly Dictionary<byte, long[]> dicWarTeam = new Dictionary<byte, long[]>();	// war team slot -> its five members
		public readonly List<WarResult> lstWarResult = new List<WarResult>();

		public Member Get(long lUserSeq) { return lstMember.Find(m => m.lUserSeq == lUserSeq); }
		public int Count() { return lstMember.Count(m => !m.bJoin); }
	}

	public class WarResult
	{
		public long lGuildSeq, lUserSeq, lEnemySeq;
		public int iPvpKey, iPoint;
		public byte btSlot;
		public bool bPvpResult, bPvpWin;
		public DateTime dtPvpDate;
	}

	public class Friend
	{
		public long lFrom;			// who invited
		public long lTo;
		public bool bAccepted;
	}

	public readonly Dictionary<long, User> dicUser = new Dictionary<long, User>();
	public readonly Dictionary<long, Guild> dicGuild = new Dictionary<long, Guild>();
	public readonly List<Friend> lstFriend = new List<Friend>();
	/// <summary>Stage rankings: rank type -> user -> (value, difficulty).</summary>
	public readonly Dictionary<int, Dictionary<long, long[]>> dicStageRank = new Dictionary<int, Dictionary<long, long[]>>();
	public readonly List<string[]> lstReport = new List<string[]>();
	/// <summary>How often each server was asked each thing: "/path" of an HTTP request, its `cmd`, "chat SUB from-user" of a chat packet.</summary>
	public readonly Dictionary<string, int> dicAsked = new Dictionary<string, int>();

	public void Asked(string strWhat)
	{
		int iCount;
		dicAsked.TryGetValue(strWhat, out iCount);
		dicAsked[strWhat] = iCount + 1;
	}
	[JsonInclude] long m_lNextUser = 1000;
	[JsonInclude] long m_lNextGuild = 1;
	[JsonInclude] long m_lNextMail = 1;

	static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate };

	/// <summary>The state kept in strFile (none: a new one).</summary>
	public static ServerState Load(string strFile)
	{
		return strFile != null && File.Exists(strFile) ? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(strFile), s_json) : new ServerState();
	}

	public void Save(string strFile)
	{
		lock (Lock)
			File.WriteAllText(strFile, JsonSerializer.Serialize(this, s_json));
	}

	public User GetUser(long lUserSeq)
	{
		User user;
		return dicUser.TryGetValue(lUserSeq, out user) ? user : null;
	}

	/// <summary>The account of a device; made on first login.</summary>
	public User Login(string strDeviceID, string strCountry, out bool bNew)
	{
		User user = dicUser.Values.FirstOrDefault(u => u.strDeviceID == strDeviceID);
		bNew = user == null;
		if (bNew)
		{
			user = new User();
			user.lUserSeq = ++m_lNextUser;
			user.strDeviceID = strDeviceID;
			user.strCountry = strCountry ?? string.Empty;
			dicUser.Add(user.lUserSeq, user);
		}
		return user;
	}

	public User Touch(long lUserSeq)
	{
		User user = GetUser(lUserSeq);
		if (user == null && lUserSeq > 0)
		{
			user = new User();
			user.lUserSeq = lUserSeq;
			dicUser.Add(lUserSeq, user);
		}
		return user;
	}

	public Guild GetGuild(long lGuildSeq)
	{
		Guild guild;
		return dicGuild.TryGetValue(lGuildSeq, out guild) ? guild : null;
	}

	public Guild CreateGuild(User master, string strName, string strMark)
	{
		Guild guild = new Guild();
		guild.lGuildSeq = m_lNextGuild++;
		guild.strName = strName;
		guild.strMark = strMark;
		guild.dtCreate = DateTime.Now;
		guild.lstMember.Add(new Member { lUserSeq = master.lUserSeq, btGrade = 3, dtDate = DateTime.Now });
		dicGuild.Add(guild.lGuildSeq, guild);
		master.lGuildSeq = guild.lGuildSeq;
		master.iGuildCreateCount++;
		master.setJoinGuild.Clear();
		return guild;
	}

	/// <summary>Applies to a guild: an open guild takes the user at once. True when the user became a member.</summary>
	public bool JoinGuild(User user, Guild guild)
	{
		if (user.lGuildSeq != 0 || guild.Get(user.lUserSeq) != null)
			return false;
		bool bMember = guild.btType == 0 && guild.Count() < guild.btMaxCount;
		guild.lstMember.Add(new Member { lUserSeq = user.lUserSeq, bJoin = !bMember, dtDate = DateTime.Now });
		if (bMember)
			AcceptMember(user, guild);
		else
			user.setJoinGuild.Add(guild.lGuildSeq);
		return bMember;
	}

	public void AcceptMember(User user, Guild guild)
	{
		Member member = guild.Get(user.lUserSeq);
		member.bJoin = false;
		user.lGuildSeq = guild.lGuildSeq;
		// A member of one guild is no applicant of any other.
		foreach (long lOther in user.setJoinGuild)
		{
			Guild other = GetGuild(lOther);
			if (other != null && other != guild)
				other.lstMember.RemoveAll(m => m.lUserSeq == user.lUserSeq);
		}
		user.setJoinGuild.Clear();
	}

	/// <summary>Removes a member or applicant; the guild ends when its last member leaves.</summary>
	public void LeaveGuild(long lUserSeq, Guild guild)
	{
		guild.lstMember.RemoveAll(m => m.lUserSeq == lUserSeq);
		User user = GetUser(lUserSeq);
		if (user != null)
		{
			user.setJoinGuild.Remove(guild.lGuildSeq);
			if (user.lGuildSeq == guild.lGuildSeq)
				user.lGuildSeq = 0;
		}
		if (guild.Count() == 0)
		{
			foreach (Member m in guild.lstMember)
			{
				User applicant = GetUser(m.lUserSeq);
				if (applicant != null)
					applicant.setJoinGuild.Remove(guild.lGuildSeq);
			}
			dicGuild.Remove(guild.lGuildSeq);
		}
		else if (!guild.lstMember.Any(m => !m.bJoin && m.btGrade == 3))
		{
			guild.lstMember.First(m => !m.bJoin).btGrade = 3;
		}
	}

	public void AddMail(User user, string strTitle, int iItemIndex, long lItemCount, int iCodeMessage)
	{
		user.lstMail.Add(new Mail { lMailSeq = m_lNextMail++, strTitle = strTitle, iItemIndex = iItemIndex, lItemCount = lItemCount, dtEnd = DateTime.Now.AddDays(7), iCodeMessage = iCodeMessage });
	}

	public Friend GetFriendLink(long a, long b)
	{
		return lstFriend.Find(f => (f.lFrom == a && f.lTo == b) || (f.lFrom == b && f.lTo == a));
	}

	public readonly Dictionary<string, long> dicContribute = new Dictionary<string, long>();	// guild:index:user -> experience
	public readonly Dictionary<string, long> dicSpirit = new Dictionary<string, long>();		// guild:weekday:user -> points
	public byte btItemSell = 1;		// items on sale (the chaos tickets, shop items 20012 and 20017), as userinfo tells the client
	public readonly Dictionary<string, long> dicDonate = new Dictionary<string, long>();		// guild:index:user -> contributions made

	/// <summary>Skill contribution through the chat server: the guild's skill and the member's share.</summary>
	public void Contribute(long lGuildSeq, long lUserSeq, int iIndex, int iLevel, int iExperience, int iGuildLevel)
	{
		ServerState.Guild guild = GetGuild(lGuildSeq);
		if (guild == null)
			return;
		int[] old;
		int iOldExp = guild.dicSkill.TryGetValue(iIndex, out old) ? old[1] : 0;
		guild.dicSkill[iIndex] = new[] { iLevel, iExperience };
		guild.iLevel = Math.Max(guild.iLevel, iGuildLevel);
		string strKey = lGuildSeq + ":" + iIndex + ":" + lUserSeq;
		long lHave;
		dicContribute.TryGetValue(strKey, out lHave);
		dicContribute[strKey] = lHave + Math.Max(0, iExperience - iOldExp);
	}

}
