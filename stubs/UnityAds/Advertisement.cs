// Stand-in for Unity Ads (UnityEngine.Advertisements) as the game calls it: no ad is ever ready, and
// Show answers Failed.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		// Test hook, set by tests only: once initialized, every placement is ready and Show answers Finished.
		public static bool TestCompletes;

		public static string gameId;
		public static bool testMode;
		public static bool isInitialized;

		public static void Initialize(string strGameId, bool bTestMode)
		{
			gameId = strGameId;
			testMode = bTestMode;
			isInitialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return isInitialized && TestCompletes;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
			if (options != null && options.resultCallback != null)
				options.resultCallback(result);
		}
	}
}
