// Stand-in for the Facebook SDK (Facebook.Unity.FB): app events are taken and dropped; a login
// signs in the device's one Facebook account (its user id made from the device id) and answers
// through the callback, and a logout signs it out.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result);

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
	}

	public interface ILoginResult
	{
		AccessToken AccessToken { get; }
	}

	public static class FB
	{
		public static bool IsInitialized;
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		sealed class LoginResult : ILoginResult
		{
			public AccessToken AccessToken { get; set; }
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			AccessToken.CurrentAccessToken = new AccessToken { UserId = "fb" + UnityEngine.SystemInfo.deviceUniqueIdentifier.Substring(0, 12) };
			callback?.Invoke(new LoginResult { AccessToken = AccessToken.CurrentAccessToken });
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static class AppEvents
		{
			public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters) { }
		}
	}
}
