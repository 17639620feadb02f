// Stand-in for the game's two servers (the HTTP account server behind ACCOUNT_URL and the time
// URLs, and the chat server): both on loopback, sharing the little state of ServerState.
using System;
using System.Linq;

public static class StandInServers
{
	static HttpStandIn s_http;
	static ChatStandIn s_chat;

	/// <summary>The shared state (users, guilds, rankings) the servers answer from.</summary>
	public static ServerState State { get; private set; }

	public static void Start(string strHost, int iHttpPort, int iChatPort)
	{
		Stop();
		State = new ServerState();
		s_http = new HttpStandIn(State, strHost, iHttpPort);
		s_chat = new ChatStandIn(State, strHost, iChatPort);
		s_http.Start();
		s_chat.Start();
	}

	/// <summary>A server keep-alive to every chat session now (the server's own timer sends one every 20 s).</summary>
	public static void SendKeepAlive() { s_chat.KeepAlive(); }

	public static bool IsOnline(long lUserSeq) { return s_chat.IsOnline(lUserSeq); }

	/// <summary>How many of the server log's lines (see ServerState.lstLog) start with the text.</summary>
	public static int Count(string strStart)
	{
		lock (State.Lock)
			return State.lstLog.Count(s => s.StartsWith(strStart));
	}

	public static void Stop()
	{
		if (s_http != null)
			s_http.Stop();
		if (s_chat != null)
			s_chat.Stop();
		s_http = null;
		s_chat = null;
	}
}
