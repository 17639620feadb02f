// Stand-in for the AppLovin SDK as the game calls it: no interstitial is ever preloaded, so none shows
// and no event goes to the listener object.
public static class AppLovin
{
	public static void SetSdkKey(string strKey) { }
	public static void InitializeSdk() { }
	public static void SetHasUserConsent(string strConsent) { }
	public static void SetUnityAdListener(string strGameObject) { }

	public static void PreloadInterstitial(string zoneId = null) { }
	public static bool HasPreloadedInterstitial(string zoneId) { return false; }
	public static void LoadRewardedInterstitial(string zoneId) { }
	public static void ShowInterstitial() { }
}
