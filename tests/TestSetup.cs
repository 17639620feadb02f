using System;
using System.Diagnostics;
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
