// Stand-in for the AdColony SDK as the game calls it: no video is ever available, so none plays and
// OnVideoFinished is not raised.
public static class AdColony
{
	public delegate void VideoFinishedDelegate(bool ad_was_shown);

	public static VideoFinishedDelegate OnVideoFinished;

	// Test hook, set by tests only: the configured zones have a video, and ShowVideoAd plays it to the end.
	public static bool TestCompletes;

	private static string[] s_zoneIds = new string[0];

	public static void Configure(string appVersion, string appId, string[] zoneIds)
	{
		s_zoneIds = zoneIds;
	}

	public static bool IsVideoAvailable(string zoneId)
	{
		return TestCompletes && System.Array.IndexOf(s_zoneIds, zoneId) >= 0;
	}

	public static void ShowVideoAd(string zoneId)
	{
		if (IsVideoAvailable(zoneId) && OnVideoFinished != null)
			OnVideoFinished(true);
	}
}
