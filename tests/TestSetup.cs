using System;
using System.Diagnostics;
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
