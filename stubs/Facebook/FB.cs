// Stand-in for the Facebook SDK (Facebook.Unity.FB): never initialized here (nothing calls an init),
// and app events are taken and dropped.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized;

		public static class AppEvents
		{
			public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters) { }
		}
	}
}
