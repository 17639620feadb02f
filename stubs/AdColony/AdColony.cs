// Stand-in for the AdColony SDK as the game calls it: no video is ever available, so none plays and
// OnVideoFinished is not raised.
public static class AdColony
{
	public delegate void VideoFinishedDelegate(bool ad_was_shown);

	public static VideoFinishedDelegate OnVideoFinished;

	public static void Configure(string appVersion, string appId, string[] zoneIds) { }

	public static bool IsVideoAvailable(string zoneId) { return false; }

	public static void ShowVideoAd(string zoneId) { }
}
