// Stand-in for the IGAWorks plugin (IgaworksUnityAOS: Adpopcorn offerwall, coupons, user id) as
// IgaworksManager and the screens call it. The offerwall opens but no campaign is completed here,
// so nothing is rewarded; the coupon dialog takes no coupon. Reward results go, as the plugin sends
// them, to the IgaworksManager object's HandleOnRewardRequestResult / HandleOnRewardCompleteResult
// ("key=value" pairs joined by '&').
using System;
using System.Collections.Generic;

namespace IgaworksUnityAOS
{
	public static class IgaworksUnityPluginAOS
	{
		public delegate void SendCouponSucceedDelegate(string msg, int itemKey, string itemName, long quantity);

		public static SendCouponSucceedDelegate OnSendCouponSucceed;

		// A new start of the app: neither the offerwall nor the coupon dialog is open.
		public static void InitPlugin() { Coupon.bDialogShown = Adpopcorn.bOfferwallShown = false; }

		public static class Common
		{
			public static void setUserId(string strUserId) { }
		}

		public static class Coupon
		{
			internal static bool bDialogShown;

			public static void showCouponDialog(bool bShow) { bDialogShown = bShow; }

			// Test hook, called by tests only: the player enters a valid coupon in the open dialog;
			// the plugin then reports it to OnSendCouponSucceed. With no dialog open nothing happens.
			public static void TestEnterCoupon(int itemKey, string itemName, long quantity)
			{
				if (!bDialogShown || OnSendCouponSucceed == null)
					return;
				bDialogShown = false;
				OnSendCouponSucceed(string.Empty, itemKey, itemName, quantity);
			}
		}

		public static class Adpopcorn
		{
			public const string CALLBACK_OBJECT = "IgaworksManager";

			// Completed campaigns whose reward was not given yet: reward key -> request result text.
			private static readonly Dictionary<string, string> s_dicPending = new Dictionary<string, string>();

			internal static bool bOfferwallShown;

			public static void openOfferwall() { bOfferwallShown = true; UnityEngine.Debug.Log("Adpopcorn offerwall open"); }

			public static void getClientPendingRewardItems()
			{
				foreach (string strResult in new List<string>(s_dicPending.Values))
					AndroidPlatform.Activity.Send(CALLBACK_OBJECT, "HandleOnRewardRequestResult", strResult);
			}

			/// <summary>Confirms (success=1) a pending reward once; an unknown key answers success=0.</summary>
			public static void didGiveRewardItem(string cv, string rewardKey)
			{
				bool bSuccess = rewardKey != null && s_dicPending.Remove(rewardKey);
				AndroidPlatform.Activity.Send(CALLBACK_OBJECT, "HandleOnRewardCompleteResult", "success=" + (bSuccess ? 1 : 0) + "&code=&message=&reward_key=" + rewardKey);
			}

			// Test hook, called by tests only: the player completes a campaign in the open offerwall.
			public static void TestCompleteCampaign(string campaignKey, string campaignName, int quantity)
			{
				if (!bOfferwallShown)
					return;
				string strRewardKey = Guid.NewGuid().ToString("N");
				string strResult = "result=1&message=&quantity=" + quantity + "&item_key=&campaign_key=" + campaignKey +
					"&campaign_name=" + campaignName + "&reward_key=" + strRewardKey + "&cv=0";
				s_dicPending[strRewardKey] = strResult;
				AndroidPlatform.Activity.Send(CALLBACK_OBJECT, "HandleOnRewardRequestResult", strResult);
			}
		}
	}
}
