// Stand-in for the game's Android activity (com.unity3d.player.UnityPlayer.currentActivity), the
// Java side that AndroidManager and BillingManager call through AndroidJavaObject. It answers as
// the Java side does, by return value or by a UnitySendMessage-style callback to the
// "AndroidManager" / "BillingManager" objects, for this machine: the network is up (the game's
// servers are on loopback), every permission is granted, the device's one account signs in to
// Google Play Games when the game asks and its saved games are kept (for the process), no
// blocked app runs, and the store answers every purchase unpaid ("failed"; a restore finds
// nothing: "empty"); unlocked achievements are kept. Calls with no answer on this machine (alarms, vibration, sharing, FX) do nothing.
using UnityEngine;

namespace AndroidPlatform
{
	public static class Activity
	{
		public const string CLASS_NAME = "com.unity3d.player.UnityPlayer.currentActivity";
		const string BATTERY = "/sys/class/power_supply/BAT0/capacity";

		// Test hook, set by tests only: the purchase text ("purchaseJson|signature") that doPurchase
		// answers instead of "failed".
		public static string TestPurchaseResult;

		/// <summary>The device's Google Play Games saved games: slot -> data (savedGamesUpdate / savedGamesLoad).</summary>
		public static readonly System.Collections.Generic.Dictionary<int, string> SavedGames = new System.Collections.Generic.Dictionary<int, string>();

		// Signed in for the running game (its AndroidManager object): a new game asks again.
		static GameObject s_goSignedIn;
		static bool SignedIn => s_goSignedIn != null && s_goSignedIn == GameObject.Find("AndroidManager");
		static string Account => SystemInfo.deviceUniqueIdentifier.Substring(0, 12);

		/// <summary>The achievement IDs unlocked on the device's game service (SetGoogleApiClientAchievements).</summary>
		public static readonly System.Collections.Generic.List<string> Achievements = new System.Collections.Generic.List<string>();

		public static object Call(string className, string methodName, object[] args)
		{
			// The sticky battery intent that registerReceiver(null, BATTERY_CHANGED) returns: this
			// machine's battery level, full when it has none.
			if (className == "android.content.Intent" && methodName == "getIntExtra")
				return (string)args[0] == "scale" ? 100 : System.IO.File.Exists(BATTERY) ? int.Parse(System.IO.File.ReadAllText(BATTERY).Trim()) : 100;
			if (className != CLASS_NAME)
				return null;

			switch (methodName)
			{
				case "requestDirectCheckNetworkState":	return true;
				case "IsPermissionStorage":				return "YES";
				case "IsConnectedGoogleApiClient":		return SignedIn;
				case "getLinkEventParentUID":			return string.Empty;
				case "requestRunningApp":				return string.Empty;
				case "registerReceiver":				return new AndroidJavaObject("android.content.Intent");

				case "requestCheckNetworkState":	Send("AndroidManager", "onCheckNetworkState" + args[0], "TYPE_ETHERNET"); break;
				case "checkPermission":				Send("AndroidManager", "onCheckPermissionAll", "YES"); break;
				case "checkPermissionMovie":		Send("AndroidManager", "onCheckPermissionMovie", "YES"); break;
				case "checkPermissionAccount":		Send("AndroidManager", "onCheckPermissionAccount", "YES"); break;
				case "checkPermissionCloud":		Send("AndroidManager", "onCheckPermissionCloud", "YES"); break;
				case "checkPermissionStorage":		Send("AndroidManager", "onCheckPermissionStorage", "YES"); break;
				// Google Play Games: the device's one account ("email|game id") signs in when asked; the saved games keep each slot's data.
				case "SetGoogleApiClientLogin":		s_goSignedIn = GameObject.Find("AndroidManager"); Send("AndroidManager", "ResultSetGoogleApiClientLogin", Account + "@play.example|g" + Account); break;
				case "SetGoogleApiClientLogout":	s_goSignedIn = null; break;
				case "savedGamesLoad":				if (SignedIn) Send("AndroidManager", "ResultSetGoogleApiClientLoadSuccess", SavedGames.TryGetValue((int)args[0], out string strData) ? strData : string.Empty); else Send("AndroidManager", "ResultSetGoogleApiClientLoadFailed", "failed"); break;
				case "savedGamesUpdate":			if (SignedIn) SavedGames[(int)args[0]] = (string)args[1]; Send("AndroidManager", "ResultSetGoogleApiClientSave", SignedIn ? args[0].ToString() : "failed"); break;
				case "doPurchase":					Send("BillingManager", "PurchaseCallback_Google", TestPurchaseResult ?? "failed"); break;
				case "SetGoogleApiClientAchievements":	if (!Achievements.Contains((string)args[0])) Achievements.Add((string)args[0]); break;
				case "doCheckPurchase":				Send("BillingManager", "PurchaseCallback_Google", "empty"); break;
			}
			return null;
		}

		// UnitySendMessage: the plugins' Java side calls strMethod on the object named strObject.
		internal static void Send(string strObject, string strMethod, string strValue)
		{
			GameObject go = GameObject.Find(strObject);
			if (go != null)
				go.SendMessage(strMethod, strValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}
