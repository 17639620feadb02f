// Stand-in for the game's two servers (the HTTP account server behind ACCOUNT_URL and the time
// URLs, and the chat server): both on loopback, sharing the little state of ServerState.
using System;

public static class StandInServers
{
	static HttpStandIn s_http;

	/// <summary>Test hook, set by tests only (and reset after): billing_* answer paid instead of unpaid.</summary>
	public static bool TestBillingPaid;
	/// <summary>Test hook: added to the clock that the time replies (the Date header, servertime, time) report.</summary>
	public static TimeSpan TestClockShift;
	static ChatStandIn s_chat;

	/// <summary>The shared state (users, guilds, rankings) the servers answer from.</summary>
	public static ServerState State { get; private set; }

	/// <summary>Where the servers keep their state between starts: GAME_DATA_DIR/servers.json when that setting is given.</summary>
	static string StateFile()
	{
		string strDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		return string.IsNullOrEmpty(strDir) ? null : System.IO.Path.Combine(strDir, "servers.json");
	}

	public static void Start(string strHost, int iHttpPort, int iChatPort)
	{
		Stop();
		State = ServerState.Load(StateFile());
		s_http = new HttpStandIn(State, strHost, iHttpPort);
		s_chat = new ChatStandIn(State, strHost, iChatPort);
		s_http.Start();
		s_chat.Start();
	}

	/// <summary>A server keep-alive to every chat session now (the server's own timer sends one every 20 s).</summary>
	public static void SendKeepAlive() { s_chat.KeepAlive(); }

	public static bool IsOnline(long lUserSeq) { return s_chat.IsOnline(lUserSeq); }

	/// <summary>How often the servers were asked that (see ServerState.dicAsked).</summary>
	public static int Count(string strWhat)
	{
		int iCount;
		lock (State.Lock)
			State.dicAsked.TryGetValue(strWhat, out iCount);
		return iCount;
	}

	public static void Stop()
	{
		if (s_http != null)
			s_http.Stop();
		if (s_chat != null)
			s_chat.Stop();
		s_http = null;
		s_chat = null;
		if (State != null && StateFile() != null)
			State.Save(StateFile());
	}
}
