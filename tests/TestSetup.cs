using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// The engine stand-in and the game's singletons are process-wide, as in a Unity player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The tests' waits: until the condition holds, giving up only after iFrames frames (the game's own
// time) and 20 s of real time both: the stand-in servers answer in real time, however slowly a
// loaded 2-core machine runs the frames.
static class Wait
{
	public static bool Until(Func<bool> done, int iFrames, Action frame)
	{
		var sw = Stopwatch.StartNew();
		for (int i = 0; (i < iFrames || sw.ElapsedMilliseconds < 20000) && !done(); ++i)
			frame();
		return done();
	}
}

// The lobby's once-a-session popups (the notice, the daily check-in and its reward's effect, a new
// player's event rewards, the day's offer), closed as a player closes them.
static class Popups
{
	static readonly string[] s_arrClose = { "Btt_attention_ok", "Btt_close_daily", "Btt_close_total", "Btt_close_event_package_set_ads" };

	/// <summary>One frame, after a click on each such popup that shows (and on each of arrMore that shows).</summary>
	public static void FrameClosing(params string[] arrMore)
	{
		foreach (string strButton in s_arrClose.Concat(arrMore))
			if (GameHost.FindActive(strButton) != null)
				GameHost.Run("click " + strButton);
		GameHost.Frames(1);
	}

	/// <summary>Until all of the day's first popups have shown and been closed; the check-in once its reward's effect (a second after it opens) has shown.</summary>
	public static void CloseAll()
	{
		bool bEffect = false;
		Assert.True(Wait.Until(() => CSingleton<CGlobalUI>.Instance.bPackageAdsToday && GameHost.FindActive("Btt_close_event_package_set_ads") == null, 3000, () =>
		{
			bEffect |= GameHost.FindActive("Btt_skip_core_mix") != null;
			foreach (string strButton in new[] { "Btt_attention_ok", "Btt_skip_core_mix", bEffect ? "Btt_close_daily" : "-", "Btt_close_total", "Btt_close_event_package_set_ads" })
				if (GameHost.FindActive(strButton) != null)
					GameHost.Run("click " + strButton);
			GameHost.Frames(1);
		}), GameHost.Screen());
	}
}

// The tests' set-up, one copy for every test file (`using static TestSetup;`): the game's objects as
// the tests read them, and a player's way from the start to the lobby.
static class TestSetup
{
	public static CClient Client => CSingleton<CClient>.Instance;
	public static CUserInfo User => Client.pUser.pUserInfo;
	public static long Seq => Client.pUser.lUserSeq;
	public static CState State => CSingleton<CState>.Instance;
	public static ServerState Server => StandInServers.State;
	public static T Control<T>(CControl.EControlID e) where T : CControl => (T)Client.Control(e);
	public static COptionControl Option => Control<COptionControl>(CControl.EControlID.CI_OPTION_CONTROL);
	public static CUI UI => Option.pUI;
	public static T Manager<T>(CManager.EManagerID e) where T : CManager => (T)CManager.Manager(e);
	public static CUnitManager Units => Manager<CUnitManager>(CManager.EManagerID.MI_UNIT_MANAGER);

	public static bool Shows(string strName) => GameHost.FindActive(strName) != null;
	public static string Label(string strName) => GameHost.FindActive(strName)?.GetComponent<UILabel>().text;

	public static bool Until(Func<bool> done, int iFrames = 1800) => Wait.Until(done, iFrames, () => GameHost.Frames(1));

	/// <summary>A tap on a widget that must show (the host then prints nothing).</summary>
	public static void Click(string strName)
	{
		string s = GameHost.Run("click " + strName);
		Assert.True(s == string.Empty, s + GameHost.Screen());
	}

	/// <summary>A new install started on SCENE (the title by default).</summary>
	public static void Start(string strScene = "Title") =>
		GameHost.Start(Path.Combine(Path.GetTempPath(), "gametests", Guid.NewGuid().ToString("N")), strScene);

	/// <summary>The same install started again (its save folder kept).</summary>
	public static void Restart(string strScene = "Title") => GameHost.Start(GameHost.RunDir, strScene);

	/// <summary>A new install at its title; bOwnAccount: a device of its own, so a new account on the shared servers (logged in to chat too).</summary>
	public static void Boot(bool bOwnAccount = false)
	{
		Start();
		if (bOwnAccount)
			CSingleton<CGlobalUI>.Instance.m_strDeviceID = Guid.NewGuid().ToString("N");
		Assert.True(Until(() => Shows("Btt_play") && (!bOwnAccount || StandInServers.IsOnline(Seq))), GameHost.Screen());
	}

	/// <summary>The same install started again, at its title.</summary>
	public static void Title()
	{
		Restart();
		Assert.True(Until(() => Shows("Btt_play")), GameHost.Screen());
	}

	/// <summary>What the next run of the game reads back from the save.</summary>
	public static T Saved<T>(Func<T> read)
	{
		Title();
		return read();
	}

	/// <summary>A new install from the start to the lobby (the battle tests' Play).</summary>
	public static void Lobby()
	{
		Boot();
		EnterField();
	}
	public static void Play() => Lobby();

	/// <summary>From the title (through the opening, the first time) to the lobby: the field (map 1010) under way, past the day's first popups.</summary>
	public static void EnterField()
	{
		GameHost.Run("click Btt_play");
		Assert.True(Until(() => Shows("Btt_opening_skip") || GameHost.Scene == "Loading" || GameHost.Scene == "GamePlay"), GameHost.Screen());
		GameHost.Run("click Btt_opening_skip");   // the first play only
		Assert.True(Until(() => GameHost.Scene == "GamePlay" && State.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING), GameHost.Screen());
		Popups.CloseAll();
		GameHost.Frames(60);   // the lobby's first round starts
	}
}
