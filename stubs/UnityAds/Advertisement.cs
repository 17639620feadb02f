// Stand-in for Unity Ads (UnityEngine.Advertisements) as the game calls it: no ad is ever ready, and
// Show answers Failed.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static void Initialize(string strGameId, bool bTestMode) { }

		public static bool IsReady(string placementId) { return false; }

		public static void Show(string placementId, ShowOptions options)
		{
			if (options != null && options.resultCallback != null)
				options.resultCallback(ShowResult.Failed);
		}
	}
}
