using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The Platform jobs (M1, M2, M26, M27) from a loaded game: each ends unpaid or unrewarded behind
// its check; only the tests that set a stand-in's test hook see a purchase or an ad complete.
public class PlatformTests : IDisposable
{
	static CClient Client => CSingleton<CClient>.Instance;
	static CUserInfo User => Client.pUser.pUserInfo;
	static CUI UI => Client.Control(CControl.EControlID.CI_OPTION_CONTROL).pUI;
	static string Text(int iCode) => ((CLanguageControl)Client.Control(CControl.EControlID.CI_LANG_CONTROL)).GetText(iCode);
	static stShopPrice Package => ((CShopControl)Client.Control(CControl.EControlID.CI_SHOP_CONTROL)).GetShopCash(705);
	static int Mails(int iItem) => User.GetMailList().Count(m => m.iItemIndex == iItem);
	static string Popup => GameHost.FindActive("txt_popup_set_ok_contents9999")?.GetComponent<UILabel>().text;
	const string PAID = "{\"orderId\":\"GPA.705-1\",\"packageName\":\"pkg\",\"productId\":\"package_705\",\"purchaseTime\":\"1\",\"purchaseState\":\"0\",\"purchaseToken\":\"t\"}|sig";

	public void Dispose()
	{
		AndroidPlatform.Activity.TestPurchaseResult = null;
		StandInServers.TestBillingPaid = false;
		GoogleMobileAds.Api.RewardBasedVideoAd.TestCompletes = false;
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Coupon.bDialogShown = false;
	}

	static bool Until(Func<bool> done, int iFrames = 600) => Wait.Until(done, iFrames, () => GameHost.Frames(1));

	// A loaded game whose login is through (the server's user info, diamonds included, is in).
	static void Lobby()
	{
		GameHost.Start(Path.Combine(Path.GetTempPath(), "platformtests", Guid.NewGuid().ToString("N")));
		Assert.True(Until(() => Client.IsFileLoadComplete() && GameHost.FindActive("Btt_play") != null), GameHost.Screen());
	}

	static void Click(string strName)
	{
		string s = GameHost.Run("click " + strName);
		Assert.True(s == string.Empty, s + GameHost.Screen());
	}

	// The lobby offers the returner package (705) to a player who returned twice.
	static void OfferPackage()
	{
		User.iReturnCount = 2;
		UI.EH_btn_GoPackageAdsUI(705);
		Assert.True(Until(() => GameHost.FindActive("Btt_event_package_ads") != null), GameHost.Screen());
	}

	// Buys the offered package; returns once the store/server answer shows its popup.
	static string Buy()
	{
		Click("Btt_event_package_ads");
		Assert.True(Until(() => Popup != null), GameHost.Screen());
		return Popup;
	}

	[Fact] // M1: the package's buy button goes to the store, which answers unpaid
	public void BuyPackage_StoreAnswersUnpaid_NothingGranted()
	{
		Lobby();
		OfferPackage();
		Assert.Equal(Text(10006029), Buy());
		Assert.Equal(0, Mails(899978));
		Assert.False(User.dicBuyPackageOnlyOneItem.ContainsKey(705));
	}

	[Fact] // M1 paid: the store and the server's receipt check both say paid; the package is mailed once
	public void BuyPackage_Paid_MailsTheContents()
	{
		Lobby();
		OfferPackage();
		AndroidPlatform.Activity.TestPurchaseResult = PAID;
		StandInServers.TestBillingPaid = true;
		Assert.StartsWith(Text(10006043) + "\n\n" + Text(Package.iCodeName), Buy());
		Assert.Equal(1, Mails(899978));
		Assert.True(User.dicBuyPackageOnlyOneItem.ContainsKey(705));
		Assert.True(User.ExistPurchaseInfo("GPA.705-1"));
	}

	[Fact] // BillingManager.ResponseBillingGoogle / CUI.onPaymentCompleted: a store receipt the server refuses, or an order already granted, grants nothing
	public void Receipt_RefusedOrRepeated_GrantsNothing()
	{
		Lobby();
		OfferPackage();
		AndroidPlatform.Activity.TestPurchaseResult = PAID;
		Assert.Equal(Text(10010878), Buy());
		Assert.Equal(0, Mails(899978));

		User.AddPurchaseInfo("GPA.705-1");
		StandInServers.TestBillingPaid = true;
		GameHost.Run("click Btt_popup_set_ok9999");
		Assert.Equal(Text(10006029), Buy());
		Assert.Equal(0, Mails(899978));
		Assert.False(User.dicBuyPackageOnlyOneItem.ContainsKey(705));
	}

	// The diamond-priced package: the table loader reads no column for bDiamondItem, so the offer
	// is marked here as the shop would mark it.
	static void OfferDiamondPackage(int iDiamond)
	{
		Package.bDiamondItem = true;
		User.SetDiamond(iDiamond);
		OfferPackage();
		Click("Btt_event_package_ads");
		Assert.True(Until(() => GameHost.FindActive("Btt_buy_item_Q_ok_item") != null), GameHost.Screen());
	}

	[Fact] // M2: the diamond package's OK asks billing_diamond, which answers unpaid: the diamonds stay
	public void DiamondPackage_ServerAnswersUnpaid_DiamondsKept()
	{
		Lobby();
		OfferDiamondPackage(Package.iPriceKCoin);
		Click("Btt_buy_item_Q_ok_item");
		Assert.True(Until(() => Popup != null), GameHost.Screen());
		Assert.Equal(Text(10006028), Popup);
		Assert.Equal(Package.iPriceKCoin, User.GetDiamond());
		Assert.Equal(0, Mails(899978));
	}

	[Fact] // M2 paid: the server takes the diamonds; its balance is the one kept, and the package is mailed
	public void DiamondPackage_Paid_TakesTheServersBalance()
	{
		Lobby();
		OfferDiamondPackage(Package.iPriceKCoin + 5);
		StandInServers.TestBillingPaid = true;
		lock (StandInServers.State.Lock)
			StandInServers.State.GetUser(Client.pUser.lUserSeq).iDiamond = Package.iPriceKCoin + 42;	// the server's balance, whatever the local sum would be
		Click("Btt_buy_item_Q_ok_item");
		Assert.True(Until(() => Popup != null), GameHost.Screen());
		Assert.Equal(42, User.GetDiamond());
		Assert.Equal(1, Mails(899978));
	}

	[Fact] // CUI.EH_btn_Buy_Diamond_OK: too few diamonds sends no request and opens the need-diamond popup
	public void DiamondPackage_TooFewDiamonds_AsksNothing()
	{
		Lobby();
		OfferDiamondPackage(Package.iPriceKCoin - 1);
		StandInServers.TestBillingPaid = true;	// a request would be paid: none may go out
		Click("Btt_buy_item_Q_ok_item");
		Assert.True(Until(() => GameHost.FindActive("Btt_buy_cash_ok1") != null), GameHost.Screen());
		GameHost.Frames(60);
		Assert.Equal(Package.iPriceKCoin - 1, User.GetDiamond());
		Assert.Equal(0, Mails(899978));
	}

	static void OpenBuyCash()
	{
		UI.AddChildUI(CChildUI.EChildID.buyCash);
		Assert.True(Until(() => GameHost.FindActive("quick_btt_buy_special3") != null), GameHost.Screen());
	}

	[Fact] // M26: the ad button asks for the movie permission; on this desktop build no answer is wired, so no ad plays
	public void WatchAd_NoAdPlays_NoReward()
	{
		Lobby();
		OpenBuyCash();
		long lCash = (long)User.GetCash();
		string strAnswer = null;	// the permission answer reaches the game only through this event (CUI.3 wires it for Android)
		AndroidManager.Instance.onCheckPermissionMovieEvent = s => strAnswer = s;
		Click("quick_btt_buy_special3");
		GameHost.Frames(200);
		Assert.Equal("YES", strAnswer);
		Assert.Equal(lCash, (long)User.GetCash());
		Assert.False(CSingleton<CGlobalUI>.Instance.m_bStartMovieAd);
		AndroidManager.Instance.onCheckPermissionMovieEvent = null;
	}

	// What CUI.goPlayAdsVideo does for AdMob: marks the ad as started (here 6 s ago: a video plays
	// longer than the 5 s MovieSuccess asks for), then shows it.
	static void PlayAdMob(double fStartedSecondsAgo)
	{
		CSingletonMono<AdMobManager>.newInstance.Init();	// up since start-up (BillingManager.Initialize); its Start requests a video
		GameHost.Frames(1);
		CSingleton<CGlobalUI>.Instance.m_bStartMovieAd = true;
		CSingleton<CGlobalUI>.Instance.m_dtStartMovieAd = DateTime.Now.AddSeconds(-fStartedSecondsAgo);
		CSingletonMono<AdMobManager>.newInstance.UserOptToWatchAd();
		GameHost.Frames(30);
	}

	[Fact] // M26 rewarded: a completed AdMob video pays the cash ad's 10 ruby, once
	public void WatchAd_Completed_PaysOnce()
	{
		Lobby();
		OpenBuyCash();
		Click("quick_btt_buy_special3");
		long lCash = (long)User.GetCash();
		GoogleMobileAds.Api.RewardBasedVideoAd.TestCompletes = true;
		PlayAdMob(6);
		Assert.Equal(lCash + 10, (long)User.GetCash());
		Assert.Equal("10 " + Text(10008566), GameHost.FindActive("ruby_numadpop").GetComponent<UILabel>().text);
		UI.MovieSuccess(COptionControl.e_SelectVideoAds.admob);
		GameHost.Frames(30);
		Assert.Equal(lCash + 10, (long)User.GetCash());
	}

	[Fact] // CUI.MovieSuccess: a reward reported within 5 s of the ad's start pays nothing
	public void AdReward_TooSoon_PaysNothing()
	{
		Lobby();
		OpenBuyCash();
		Click("quick_btt_buy_special3");
		long lCash = (long)User.GetCash();
		GoogleMobileAds.Api.RewardBasedVideoAd.TestCompletes = true;
		PlayAdMob(1);
		Assert.Equal(lCash, (long)User.GetCash());
	}

	[Fact] // M27: the offerwall opens and the coupon dialog shows; no campaign is done and no coupon entered: nothing is granted
	public void OfferwallAndCoupon_NothingDone_NothingGranted()
	{
		Lobby();
		long lCash = (long)User.GetCash();
		CSingletonMono<IgaworksManager>.newInstance.OpenOfferWall();
		UI.AddChildUI(CChildUI.EChildID.option);
		Assert.True(Until(() => GameHost.FindActive("Btt_coupon") != null), GameHost.Screen());
		Click("Btt_coupon");
		Assert.True(IgaworksUnityAOS.IgaworksUnityPluginAOS.Coupon.bDialogShown);
		GameHost.Frames(60);
		Assert.Equal(lCash, (long)User.GetCash());
		Assert.Equal(0, Mails(899978));
		Assert.Empty(User.lstAdpopcornInfo);
	}

	[Fact] // M27 rewarded: a completed campaign pays its ruby once, also when reported again; a coupon entered in the dialog mails its items
	public void OfferwallCampaignAndCoupon_Completed_GrantOnce()
	{
		Lobby();
		long lCash = (long)User.GetCash();
		CSingletonMono<IgaworksManager>.newInstance.OpenOfferWall();
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adpopcorn.TestCompleteCampaign("c1", "Campaign", 30);
		Assert.True(Until(() => (long)User.GetCash() == lCash + 30), GameHost.Screen());
		cAdpopcornInfo info = User.lstAdpopcornInfo.Single();
		GameObject.Find("IgaworksManager").SendMessage("HandleOnRewardRequestResult", "result=1&message=&quantity=30&item_key=&campaign_key=c1&campaign_name=Campaign&reward_key=" + info.strRTID + "&cv=0");
		GameHost.Frames(60);
		Assert.Equal(lCash + 30, (long)User.GetCash());
		Assert.Single(User.lstAdpopcornInfo);

		UI.AddChildUI(CChildUI.EChildID.option);
		Assert.True(Until(() => GameHost.FindActive("Btt_coupon") != null), GameHost.Screen());
		Click("Btt_coupon");
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Coupon.TestEnterCoupon(0, string.Empty, 1);
		Assert.True(Until(() => Mails(899978) == 1), GameHost.Screen());
	}
}
