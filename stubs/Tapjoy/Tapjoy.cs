// Stand-in for the Tapjoy SDK (TapjoyUnity.Tapjoy) as the game and its TapjoyManager call it: no
// placement ever has content (nothing shows, the offerwall grants nothing); purchase tracking is
// taken and dropped; push and consent settings are kept.
namespace TapjoyUnity
{
	public static class Tapjoy
	{
		// Test hook, set by tests only: every placement has content, and content shown plays to its end.
		public static bool TestCompletes;

		public static bool bPushNotificationDisabled;
		public static string userConsent;

		public static void SetPushNotificationDisabled(bool bDisabled) { bPushNotificationDisabled = bDisabled; }
		public static void SetUserConsent(string strConsent) { userConsent = strConsent; }
		public static void TrackPurchase(string productId, string currencyCode, double price, string campaignId) { }

		public static bool IsContentReady(string placement) { return TestCompletes; }

		/// <summary>Shows the placement's content; true when it was shown to its end.</summary>
		public static bool ShowContent(string placement) { return TestCompletes; }
	}
}
