// Stand-in for the game's chat server: speaks the packets of src/ChatServer/CChatPacket.cs in the
// NetworkLibrary replacement's frames over TCP. It answers connect, login, keep-alive, channels and
// messages, and carries friend and guild changes to ServerState and to the players they concern.
// The packet table is the game's own (ChatServer.CChatPacket, looked up at run time in the game
// assembly); fields are read and written by their place in each packet's fields array.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NetworkLibrary;

public partial class ChatStandIn
{
	/// <summary>One connected player.</summary>
	class Session
	{
		public Socket socket;
		public readonly object sendLock = new object();
		public long lUserSeq;
		public byte btShow;
		public int iChannel = -1;
	}

	readonly ServerState m_state;
	readonly TcpListener m_listener;
	readonly List<Session> m_lstSession = new List<Session>();
	readonly Dictionary<int, List<string[]>> m_dicChannelChat = new Dictionary<int, List<string[]>>();
	static readonly string[] s_channel = { "free", "trade", "guild" };
	Packet m_table;
	Timer m_keepAlive;

	public ChatStandIn(ServerState state, string strHost, int iPort)
	{
		m_state = state;
		m_listener = new TcpListener(IPAddress.Parse(strHost), iPort);
	}

	public void Start()
	{
		Type tTable = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("ChatServer.CChatPacket")).FirstOrDefault(t => t != null);
		if (tTable == null)
		{
			try { tTable = System.Reflection.Assembly.Load("Assembly-CSharp").GetType("ChatServer.CChatPacket"); }
			catch (Exception) { }
		}
		if (tTable == null)
		{
			Console.Error.WriteLine("chat stand-in: no ChatServer.CChatPacket loaded, chat server not started");
			return;
		}
		m_table = (Packet)Activator.CreateInstance(tTable);
		m_listener.Start();
		Thread thread = new Thread(Accept);
		thread.IsBackground = true;
		thread.Name = "chat stand-in";
		thread.Start();
		// The client drops a link that sends no keep-alive for 60 s.
		m_keepAlive = new Timer(_ => KeepAlive(), null, 20000, 20000);
	}

	public void KeepAlive()
	{
		foreach (Session s in Sessions())
			Send(s, New(Sub.CS_C_KEEP_ALIVE));
	}

	public bool IsOnline(long lUserSeq)
	{
		return Online(lUserSeq) != null;
	}

	public void Stop()
	{
		if (m_keepAlive != null)
			m_keepAlive.Dispose();
		try { m_listener.Stop(); } catch (Exception) { }
		foreach (Session s in Sessions())
			try { s.socket.Close(); } catch (Exception) { }
	}

	/// <summary>An empty server-to-client packet of that code, from the game's table.</summary>
	PKS_PACKET New(Sub sub, short sError = 0)
	{
		PKS_PACKET packet = (PKS_PACKET)m_table.GetLastObject(1, (int)sub);
		packet.sError = sError;
		return packet;
	}

	/// <summary>A list value for Set: an int32 count, then each row's values.</summary>
	class Rows
	{
		public List<object[]> lst;
	}

	static Rows Arr(IEnumerable<object[]> rows)
	{
		return new Rows { lst = rows.ToList() };
	}

	/// <summary>Fills field i from values written in the wire format (so packs and lists are filled too).</summary>
	static void Set(PKS_PACKET packet, int i, params object[] values)
	{
		List<byte> bytes = new List<byte>();
		Write(bytes, values);
		byte[] buff = bytes.ToArray();
		int pointer = 0;
		packet.fields[i].ToType(buff, ref pointer);
	}

	static void Write(List<byte> bytes, object[] values)
	{
		foreach (object value in values)
		{
			PrimitiveType field;
			if (value is Rows)
			{
				Rows rows = (Rows)value;
				bytes.AddRange(BitConverter.GetBytes(rows.lst.Count));
				foreach (object[] row in rows.lst)
					Write(bytes, row);
				continue;
			}
			if (value is long) field = new PLong((long)value);
			else if (value is int) field = new PInteger { n = (int)value };
			else if (value is short) field = new PShort { n = (short)value };
			else if (value is byte) field = new PByte { n = (byte)value };
			else if (value is bool) field = new PBool { b = (bool)value };
			else if (value is DateTime) field = new PDateTime { time = (DateTime)value };
			else field = new PString { str = (string)value ?? string.Empty };
			byte[] buff = new byte[field.GetSize()];
			int pointer = 0;
			field.ToBytes(buff, ref pointer);
			bytes.AddRange(buff);
		}
	}

	static long L(PKS_PACKET p, int i) { return ((PLong)p.fields[i]).n; }
	static int I(PKS_PACKET p, int i) { return ((PInteger)p.fields[i]).n; }
	static short Sh(PKS_PACKET p, int i) { return ((PShort)p.fields[i]).n; }
	static byte B(PKS_PACKET p, int i) { return ((PByte)p.fields[i]).n; }
	static bool Bo(PKS_PACKET p, int i) { return ((PBool)p.fields[i]).b; }
	static string Str(PKS_PACKET p, int i) { return ((PString)p.fields[i]).str; }
	static DateTime D(PKS_PACKET p, int i) { return ((PDateTime)p.fields[i]).time; }
	static long[] Seqs(PKS_PACKET p, int i) { return (((PArray<PLong>)p.fields[i]).array ?? new PLong[0]).Select(x => x.n).ToArray(); }

	/// <summary>Copies the fields of a request, from iFrom on, into a reply (same layout without the leading ones).</summary>
	static PKS_PACKET Relay(PKS_PACKET req, PKS_PACKET res, int iFrom, int iTo = 0)
	{
		for (int i = iFrom; i < req.fields.Length && i - iFrom + iTo < res.fields.Length; i++)
			res.fields[i - iFrom + iTo].Assign(req.fields[i]);
		return res;
	}

	List<Session> Sessions()
	{
		lock (m_lstSession)
			return m_lstSession.ToList();
	}

	Session Online(long lUserSeq)
	{
		return Sessions().FirstOrDefault(s => s.lUserSeq == lUserSeq && lUserSeq > 0);
	}

	void Accept()
	{
		while (true)
		{
			Socket socket;
			try { socket = m_listener.AcceptSocket(); }
			catch (Exception) { return; }
			Session session = new Session { socket = socket };
			lock (m_lstSession)
				m_lstSession.Add(session);
			Thread thread = new Thread(() => Receive(session));
			thread.IsBackground = true;
			thread.Start();
		}
	}

	void Receive(Session session)
	{
		try
		{
			using (NetworkStream stream = new NetworkStream(session.socket, false))
			{
				byte[] frame;
				while ((frame = PacketCodec.ReadFrame(stream)) != null)
				{
					PKS_PACKET packet = PacketCodec.Decode(m_table, frame);
					if (packet == null || packet.GetSUP() != 0)
						continue;
					lock (m_state.Lock)
					{
						m_state.Asked("chat " + (Sub)packet.GetSUB() + " " + session.lUserSeq);
						Handle(session, packet);
					}
				}
			}
		}
		catch (Exception e)
		{
			if (!(e is ObjectDisposedException || e is System.IO.IOException || e is SocketException))
				Console.Error.WriteLine("chat stand-in: " + e);
		}
		lock (m_state.Lock)
			Logout(session);
		try { session.socket.Close(); } catch (Exception) { }
	}

	void Send(Session session, PKS_PACKET packet)
	{
		if (session == null)
			return;
		byte[] frame = PacketCodec.Encode(packet);
		lock (session.sendLock)
		{
			try { session.socket.Send(frame); }
			catch (Exception) { }
		}
	}

	void Send(long lUserSeq, PKS_PACKET packet)
	{
		Send(Online(lUserSeq), packet);
	}

	IEnumerable<long> Friends(long lUserSeq)
	{
		return m_state.lstFriend.Where(f => f.bAccepted && (f.lFrom == lUserSeq || f.lTo == lUserSeq)).Select(f => f.lFrom == lUserSeq ? f.lTo : f.lFrom).ToList();
	}

	void ToFriends(long lUserSeq, PKS_PACKET packet)
	{
		foreach (long l in Friends(lUserSeq))
			Send(l, packet);
	}

	/// <summary>Sends to every member (and, with bJoin, every applicant) of the guild who is online.</summary>
	void ToGuild(ServerState.Guild guild, PKS_PACKET packet, bool bJoin = false, long lExcept = 0)
	{
		if (guild == null)
			return;
		foreach (ServerState.Member m in guild.lstMember.ToList())
			if ((bJoin || !m.bJoin) && m.lUserSeq != lExcept)
				Send(m.lUserSeq, packet);
	}

	/// <summary>PackInviteFriend values: seq, nick, country, emblem, connected, show, date, hunter rank.</summary>
	object[] Invite(long lUserSeq)
	{
		ServerState.User user = m_state.Touch(lUserSeq);
		Session session = Online(lUserSeq);
		return new object[] { lUserSeq, user.strNick, user.strCountry, user.iEmblem, session != null, session == null ? (byte)1 : session.btShow, user.dtLogin, user.sHunterRank };
	}

	/// <summary>PArray of PackResFriend values: seq, connected, show, date.</summary>
	Rows Res(IEnumerable<long> lstUserSeq)
	{
		return Arr(lstUserSeq.Select(l =>
		{
			Session session = Online(l);
			return new object[] { l, session != null, session == null ? (byte)1 : session.btShow, m_state.Touch(l).dtLogin };
		}));
	}

	/// <summary>A packet with one user seq and, optionally, more values in the next fields.</summary>
	PKS_PACKET Seq(Sub sub, long lUserSeq, params object[] more)
	{
		PKS_PACKET res = New(sub);
		Set(res, 0, lUserSeq);
		for (int i = 0; i < more.Length; i++)
			Set(res, i + 1, more[i]);
		return res;
	}

	void Logout(Session session)
	{
		lock (m_lstSession)
		{
			if (!m_lstSession.Remove(session))
				return;
		}
		if (session.lUserSeq <= 0 || Online(session.lUserSeq) != null)
			return;
		ToFriends(session.lUserSeq, Seq(Sub.CS_C_FRIEND_LOGOUT, session.lUserSeq));
		ServerState.User user = m_state.GetUser(session.lUserSeq);
		if (user != null)
			ToGuild(m_state.GetGuild(user.lGuildSeq), Seq(Sub.CS_C_GUILD_MEMBER_LOGOUT, session.lUserSeq), false, session.lUserSeq);
	}

	List<string[]> Channel(int iIndex)
	{
		List<string[]> lst;
		if (!m_dicChannelChat.TryGetValue(iIndex, out lst))
			m_dicChannelChat[iIndex] = lst = new List<string[]>();
		return lst;
	}

	void Handle(Session session, PKS_PACKET p)
	{
		switch ((Sub)p.GetSUB())
		{
			case Sub.C_CS_REQ_CONNECT:
				Send(session, New(Sub.CS_C_RES_CONNECT));
				break;
			case Sub.C_CS_KEEP_ALIVE:
				break;
			case Sub.C_CS_REQ_LOGIN:
				{
					// lUserSeq, strNick, strCountry, iEmblem, btShow, lstFriend, sHunterRank, iClientVersion
					if (L(p, 0) <= 0)
					{
						// No account yet (the web login gives the sequence).
						Send(session, New(Sub.CS_C_RES_LOGIN, 1));
						break;
					}
					session.lUserSeq = L(p, 0);
					session.btShow = B(p, 4);
					ServerState.User user = m_state.Touch(session.lUserSeq);
					if (!string.IsNullOrEmpty(Str(p, 1)))
						user.strNick = Str(p, 1);
					user.iEmblem = I(p, 3);
					user.sHunterRank = Sh(p, 6);
					PKS_PACKET res = New(Sub.CS_C_RES_LOGIN);
					Set(res, 0, Res(Seqs(p, 5)));
					Send(session, res);
					ToFriends(session.lUserSeq, Seq(Sub.CS_C_FRIEND_LOGIN, session.lUserSeq, session.btShow));
					ToGuild(m_state.GetGuild(user.lGuildSeq), Seq(Sub.CS_C_GUILD_MEMBER_LOGIN, session.lUserSeq, session.btShow), false, session.lUserSeq);
				}
				break;
			case Sub.C_CS_LOGOUT:
				// The server ends the connection after a logout: the client connects and logs in anew.
				Send(session, New(Sub.CS_C_LOGOUT));
				Logout(session);
				try { session.socket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
				break;
			case Sub.C_CS_CHAT_CHANNEL_LIST:
				{
					PKS_PACKET res = New(Sub.CS_C_CHAT_CHANNEL_LIST);
					Set(res, 0, Arr(s_channel.Select((s, i) => new object[] { i, s, s, Sessions().Count(x => x.iChannel == i) })));
					Send(session, res);
				}
				break;
			case Sub.C_CS_CHAT_CHANNEL_ENTER:
				{
					int iIndex = I(p, 0);
					bool bOk = iIndex >= 0 && iIndex < s_channel.Length;
					if (bOk)
						session.iChannel = iIndex;
					PKS_PACKET res = New(Sub.CS_C_CHAT_CHANNEL_ENTER, (short)(bOk ? 0 : 1));
					Set(res, 0, iIndex);
					Set(res, 1, 50);
					Set(res, 2, Arr(Channel(iIndex).Select(m => new object[] { (byte)0, m[0], m[1] })));
					Send(session, res);
				}
				break;
			case Sub.C_CS_CHAT_MESSAGE:
				{
					// To a friend (lUserSeq), or with lUserSeq 0 to the sender's channel.
					long lTo = L(p, 0);
					PKS_PACKET res = Seq(Sub.CS_C_CHAT_MESSAGE, session.lUserSeq, Str(p, 1));
					if (lTo > 0)
					{
						if (Online(lTo) == null)
						{
							res.sError = 1;
							Send(session, res);
						}
						else
							Send(lTo, res);
					}
					else if (session.iChannel >= 0)
					{
						List<string[]> lst = Channel(session.iChannel);
						lst.Add(new[] { m_state.Touch(session.lUserSeq).strNick, Str(p, 1) });
						if (lst.Count > 50)
							lst.RemoveAt(0);
						foreach (Session s in Sessions().Where(s => s.iChannel == session.iChannel))
							Send(s, res);
					}
				}
				break;
			case Sub.C_CS_CONVERT_SOLARLUNAR:
				{
					// Solar dates to the (Korean) lunar calendar's year, month and day.
					PKS_PACKET res = New(Sub.CS_C_CONVERT_SOLARLUNAR);
					Set(res, 0, ToLunar(D(p, 0)));
					Set(res, 1, ToLunar(D(p, 1)));
					Set(res, 2, I(p, 2));
					Send(session, res);
				}
				break;
			default:
				if (!HandleFriend(session, p) && !HandleGuild(session, p))
					HandleGuildPlay(session, p);
				break;
		}
	}

	static DateTime ToLunar(DateTime dt)
	{
		KoreanLunisolarCalendar cal = new KoreanLunisolarCalendar();
		if (dt < cal.MinSupportedDateTime || dt > cal.MaxSupportedDateTime)
			return dt;
		int iYear = cal.GetYear(dt);
		int iMonth = cal.GetMonth(dt);
		int iLeap = cal.GetLeapMonth(iYear);
		if (iLeap > 0 && iMonth >= iLeap)
			iMonth--;
		iMonth = Math.Max(1, iMonth);
		return new DateTime(iYear, iMonth, Math.Min(cal.GetDayOfMonth(dt), DateTime.DaysInMonth(iYear, iMonth)), dt.Hour, dt.Minute, dt.Second);
	}

	bool HandleFriend(Session session, PKS_PACKET p)
	{
		long lMe = session.lUserSeq;
		switch ((Sub)p.GetSUB())
		{
			case Sub.C_CS_FRIEND_INVITE:
				{
					long lTo = L(p, 0);
					if (lTo == lMe || m_state.GetUser(lTo) == null || m_state.GetFriendLink(lMe, lTo) != null)
						return true;
					m_state.lstFriend.Add(new ServerState.Friend { lFrom = lMe, lTo = lTo });
					PKS_PACKET res = New(Sub.CS_C_FRIEND_INVITE);
					Set(res, 0, Invite(lMe));
					Send(lTo, res);
				}
				return true;
			case Sub.C_CS_FRIEND_INVITE_OK:
				{
					long lFrom = L(p, 0);
					ServerState.Friend link = m_state.GetFriendLink(lMe, lFrom);
					if (link == null || link.lTo != lMe)
						return true;
					link.bAccepted = true;
					foreach (long[] pair in new[] { new[] { lMe, lFrom }, new[] { lFrom, lMe } })
					{
						PKS_PACKET res = New(Sub.CS_C_FRIEND_INVITE_OK);
						Set(res, 0, Invite(pair[1]));
						Send(pair[0], res);
					}
				}
				return true;
			case Sub.C_CS_FRIEND_INVITE_CANCEL:
			case Sub.C_CS_FRIEND_REMOVE:
				{
					Sub sub = (Sub)p.GetSUB() == Sub.C_CS_FRIEND_REMOVE ? Sub.CS_C_FRIEND_REMOVE : Sub.CS_C_FRIEND_INVITE_CANCEL;
					long lOther = L(p, 0);
					m_state.lstFriend.RemoveAll(f => (f.lFrom == lMe && f.lTo == lOther) || (f.lFrom == lOther && f.lTo == lMe));
					Send(lMe, Seq(sub, lOther));
					Send(lOther, Seq(sub, lMe));
				}
				return true;
			case Sub.C_CS_FRIEND_EMBLEM:
				ToFriends(lMe, Seq(Sub.CS_C_FRIEND_EMBLEM, lMe, m_state.Touch(lMe).iEmblem = I(p, 0)));
				return true;
			case Sub.C_CS_FRIEND_SHOW:
				ToFriends(lMe, Seq(Sub.CS_C_FRIEND_SHOW, lMe, session.btShow = B(p, 0)));
				return true;
			case Sub.C_CS_FRIEND_HUNTER_RANK:
				ToFriends(lMe, Seq(Sub.CS_C_FRIEND_HUNTER_RANK, lMe, m_state.Touch(lMe).sHunterRank = Sh(p, 0)));
				return true;
			case Sub.C_CS_FRIEND_RECOMMEND:
				{
					PKS_PACKET res = New(Sub.CS_C_FRIEND_RECOMMEND);
					Set(res, 0, Res(Seqs(p, 0)));
					Send(session, res);
				}
				return true;
		}
		return false;
	}
}
