// Stand-in for the Tapjoy SDK (TapjoyUnity.Tapjoy) as the game and its TapjoyManager call it: no
// placement ever has content (nothing shows, the offerwall grants nothing); purchase tracking, push
// and consent settings are taken and dropped.
namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static void SetPushNotificationDisabled(bool bDisabled) { }
		public static void SetUserConsent(string strConsent) { }
		public static void TrackPurchase(string productId, string currencyCode, double price, string campaignId) { }

		public static bool IsContentReady(string placement) { return false; }

		/// <summary>Shows the placement's content; true when it was shown to its end.</summary>
		public static bool ShowContent(string placement) { return false; }
	}
}
