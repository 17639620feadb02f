// Stand-in for the AppLovin SDK as the game calls it: no interstitial is ever preloaded, so none shows.
// Events go, as the SDK sends them, to onAppLovinEventReceived on the listener object.
using UnityEngine;

public static class AppLovin
{
	// Test hook, set by tests only: a preload succeeds, and ShowInterstitial shows it to the end
	// ("DISPLAYEDINTER", then "HIDDENINTER").
	public static bool TestCompletes;

	public static string sdkKey;
	public static string hasUserConsent;
	private static string s_strListener;
	private static bool s_bPreloaded;

	public static void SetSdkKey(string strKey) { sdkKey = strKey; }
	public static void InitializeSdk() { }
	public static void SetHasUserConsent(string strConsent) { hasUserConsent = strConsent; }
	public static void SetUnityAdListener(string strGameObject) { s_strListener = strGameObject; }

	public static void PreloadInterstitial(string zoneId = null) { s_bPreloaded = TestCompletes; }
	public static bool HasPreloadedInterstitial(string zoneId) { return s_bPreloaded; }
	public static void LoadRewardedInterstitial(string zoneId) { }

	public static void ShowInterstitial()
	{
		if (!s_bPreloaded)
			return;
		s_bPreloaded = false;
		Send("DISPLAYEDINTER");
		Send("HIDDENINTER");
	}

	private static void Send(string strEvent)
	{
		GameObject go = s_strListener == null ? null : GameObject.Find(s_strListener);
		if (go != null)
			go.SendMessage("onAppLovinEventReceived", strEvent, SendMessageOptions.DontRequireReceiver);
	}
}
