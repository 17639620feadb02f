using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestSetup;

// The Platform jobs, from the lobby's buttons of the Android build: each ends
// unpaid or unrewarded behind its check; only the tests that set a stand-in's test hook see a
// purchase, an ad or a campaign complete.
public class PlatformTests : IDisposable
{
	static string Text(int iCode) => ((CLanguageControl)Client.Control(CControl.EControlID.CI_LANG_CONTROL)).GetText(iCode);
	static stShopPrice Shop(int iIndex) => ((CShopControl)Client.Control(CControl.EControlID.CI_SHOP_CONTROL)).GetShopCash(iIndex);
	static int Mails(int iItem) => User.GetMailList().Count(m => m.iItemIndex == iItem);
	static long Cash => (long)User.GetCash();
	static string Popup => Label("txt_popup_set_ok_contents9999");
	const string PAID = "{\"orderId\":\"GPA.705-1\",\"packageName\":\"pkg\",\"productId\":\"package_705\",\"purchaseTime\":\"1\",\"purchaseState\":\"0\",\"purchaseToken\":\"t\"}|sig";

	public void Dispose()
	{
		AndroidPlatform.Activity.TestPurchaseResult = null;
		StandInServers.TestBillingPaid = false;
		GoogleMobileAds.Api.RewardBasedVideoAd.TestCompletes = false;
	}

	static void Open(string strButton, string strShows)
	{
		Click(strButton);
		Assert.True(Until(() => GameHost.FindActive(strShows) != null), GameHost.Screen());
	}

	// The shop's package tab: the store package 705 (order 0) and the diamond package 706 (order 1).
	static void PackageTab()
	{
		Lobby();
		Open("Btt_package_shop_set", "btt_buy_package_S0");
	}

	// Buys the store package 705 from its popup; returns once the store/server answer shows its popup.
	static string BuyPackage()
	{
		Open("btt_buy_package_S0", "btn_start_event_element_first");
		Click("btn_start_event_element_first");
		Assert.True(Until(() => Popup != null), GameHost.Screen());
		return Popup;
	}

	[Fact] // the package's buy button goes to the store, which answers unpaid
	public void BuyPackage_StoreAnswersUnpaid_NothingGranted()
	{
		PackageTab();
		Assert.Equal(Text(10006029), BuyPackage());
		Assert.Equal(0, Mails(899978));
		Assert.False(User.dicBuyPackageOnlyOneItem.ContainsKey(705));
	}

	[Fact] // paid: the store and the server's receipt check both say paid; the package is mailed once
	public void BuyPackage_Paid_MailsTheContents()
	{
		PackageTab();
		AndroidPlatform.Activity.TestPurchaseResult = PAID;
		StandInServers.TestBillingPaid = true;
		Assert.StartsWith(Text(10006043) + "\n\n" + Text(Shop(705).iCodeName), BuyPackage());
		Assert.Equal(1, Mails(899978));
		Assert.True(User.dicBuyPackageOnlyOneItem.ContainsKey(705));
		Assert.True(User.ExistPurchaseInfo("GPA.705-1"));
	}

	[Fact] // BillingManager.ResponseBillingGoogle / CUI.onPaymentCompleted: a store receipt the server refuses, or an order already granted, grants nothing
	public void Receipt_RefusedOrRepeated_GrantsNothing()
	{
		PackageTab();
		AndroidPlatform.Activity.TestPurchaseResult = PAID;
		Assert.Equal(Text(10010878), BuyPackage());
		Assert.Equal(0, Mails(899978));

		User.AddPurchaseInfo("GPA.705-1");
		StandInServers.TestBillingPaid = true;
		Click("Btt_popup_set_ok9999");
		Assert.Equal(Text(10006029), BuyPackage());
		Assert.Equal(0, Mails(899978));
		Assert.False(User.dicBuyPackageOnlyOneItem.ContainsKey(705));
	}

	// The diamond package 706 (diamonditem in the shop table), the wallet holding its price and iMoreThanThePrice: its
	// buy button asks to pay in diamonds.
	static void OfferDiamondPackage(int iMoreThanThePrice)
	{
		PackageTab();
		User.SetDiamond(Shop(706).iPriceKCoin + iMoreThanThePrice);
		Open("btt_buy_package_S1", "btn_first_event_element_first");
		Open("btn_first_event_element_first", "Btt_buy_item_Q_ok_item");
	}

	[Fact] // the diamond package's OK asks billing_diamond, which answers unpaid: the diamonds stay
	public void DiamondPackage_ServerAnswersUnpaid_DiamondsKept()
	{
		OfferDiamondPackage(0);
		Click("Btt_buy_item_Q_ok_item");
		Assert.True(Until(() => Popup != null), GameHost.Screen());
		Assert.Equal(Text(10006028), Popup);
		Assert.Equal(Shop(706).iPriceKCoin, User.GetDiamond());
		Assert.Equal(0, Mails(899978));
	}

	[Fact] // paid: the server takes the diamonds; its balance is the one kept, and the package is mailed
	public void DiamondPackage_Paid_TakesTheServersBalance()
	{
		OfferDiamondPackage(5);
		StandInServers.TestBillingPaid = true;
		lock (StandInServers.State.Lock)
			StandInServers.State.GetUser(Client.pUser.lUserSeq).iDiamond = Shop(706).iPriceKCoin + 42;	// the server's balance, whatever the local sum would be
		Click("Btt_buy_item_Q_ok_item");
		Assert.True(Until(() => Popup != null), GameHost.Screen());
		Assert.Equal(42, User.GetDiamond());
		Assert.Equal(1, Mails(899978));
	}

	[Fact] // CUI.EH_btn_Buy_Diamond_OK: too few diamonds sends no request and offers the diamond shop, whose diamonds the store answers unpaid
	public void DiamondPackage_TooFewDiamonds_AsksNothing_DiamondShopUnpaid()
	{
		OfferDiamondPackage(-1);
		StandInServers.TestBillingPaid = true;	// a request would be paid: none may go out
		Open("Btt_buy_item_Q_ok_item", "Btt_buy_cash_ok2");
		GameHost.Frames(60);
		Assert.Equal(Shop(706).iPriceKCoin - 1, User.GetDiamond());
		Assert.Equal(0, Mails(899978));

		Open("Btt_buy_cash_ok2", "btt_buy_diamond0");
		Assert.Equal("100", Label("txt_diamond_num0"));
		Click("btt_buy_diamond0");
		Assert.True(Until(() => Popup != null), GameHost.Screen());
		Assert.Equal(Text(10006029), Popup);
		Assert.Equal(Shop(706).iPriceKCoin - 1, User.GetDiamond());
	}

	// The lobby's ruby button opens the ruby panel, whose cash ad button plays an ad: not within the
	// game's first second (CGlobalUI.m_dtStartMovieAd starts at the start-up's time).
	static void OpenBuyCash()
	{
		Lobby();
		Open("Btt_ruby", "quick_btt_buy_special3");
		System.Threading.Thread.Sleep(1000);
	}

	static bool NoAdSaid() => GameHost.Screen().Contains("\"" + Text(10010920) + "\"");

	[Fact] // the cash ad (lobby Btt_ruby) and the offline panel's X2 ask the ad networks, which have no video: none plays, nothing is paid
	public void WatchAd_NoAdPlays_NoReward()
	{
		OpenBuyCash();
		long lCash = Cash;
		Click("quick_btt_buy_special3");
		Assert.True(Until(NoAdSaid), GameHost.Screen());
		Assert.True(Until(() => !NoAdSaid()), GameHost.Screen());
		Assert.Equal(lCash, Cash);
		Assert.False(CSingleton<CGlobalUI>.Instance.m_bStartMovieAd);
		Click("Btt_buy_point_close");

		// Back after two hours away: the offline panel offers its gold twice over for an ad.
		EngineLoop.ApplicationPause(true);
		GameHost.Frames(2);
		User.lSaveDateKey = long.Parse(DateTime.ParseExact(User.lSaveDateKey.ToString(), "yyyyMMddHHmmss", null).AddHours(-2).ToString("yyyyMMddHHmmss"));
		User.iTotalMaxStage = 50;
		EngineLoop.ApplicationPause(false);
		Assert.True(Until(() => GameHost.FindActive("Btt_get_X2_offline") != null), GameHost.Screen());
		Click("Btt_get_X2_offline");
		Assert.True(Until(NoAdSaid), GameHost.Screen());
		Assert.NotNull(UI.GetChildUI(CChildUI.EChildID.offline));	// its gold not taken
		Assert.False(CSingleton<CGlobalUI>.Instance.m_bStartMovieAd);
	}

	// What CUI.goPlayAdsVideo does for AdMob, for a video that started fStartedSecondsAgo: marks the
	// ad as started, then shows it.
	static void PlayAdMob(double fStartedSecondsAgo)
	{
		CSingleton<CGlobalUI>.Instance.m_bStartMovieAd = true;
		CSingleton<CGlobalUI>.Instance.m_dtStartMovieAd = DateTime.Now.AddSeconds(-fStartedSecondsAgo);
		CSingletonMono<AdMobManager>.newInstance.UserOptToWatchAd();
		GameHost.Frames(30);
	}

	[Fact] // rewarded (CUI.MovieSuccess): a completed AdMob video pays the cash ad's 10 ruby once, and nothing when it is reported within 5 s of its start
	public void WatchAd_Completed_PaysOnceAfterFiveSeconds()
	{
		OpenBuyCash();
		long lCash = Cash;
		GoogleMobileAds.Api.RewardBasedVideoAd.TestCompletes = true;
		Click("quick_btt_buy_special3");	// the stand-in's video ends as soon as it shows: too soon
		GameHost.Frames(30);
		Assert.Equal(lCash, Cash);

		PlayAdMob(6);
		Assert.Equal(lCash + 10, Cash);
		Assert.Equal("10 " + Text(10008566), Label("ruby_numadpop"));
		UI.MovieSuccess(COptionControl.e_SelectVideoAds.admob);
		GameHost.Frames(30);
		Assert.Equal(lCash + 10, Cash);
	}

	[Fact] // the free shop opens the offerwall and the options' coupon button its dialog; nothing done grants nothing; a campaign completed there pays its ruby once, also when reported again; a coupon entered in the dialog mails its items
	public void OfferwallCampaignAndCoupon_GrantOnceWhenDone()
	{
		Lobby();
		long lCash = Cash;
		Click("Btt_free_shop_set");
		GameHost.Frames(60);
		Assert.Equal(lCash, Cash);
		Assert.Empty(User.lstAdpopcornInfo);
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adpopcorn.TestCompleteCampaign("c1", "Campaign", 30);
		Assert.True(Until(() => Cash == lCash + 30), GameHost.Screen());
		cAdpopcornInfo info = User.lstAdpopcornInfo.Single();
		GameObject.Find("IgaworksManager").SendMessage("HandleOnRewardRequestResult", "result=1&message=&quantity=30&item_key=&campaign_key=c1&campaign_name=Campaign&reward_key=" + info.strRTID + "&cv=0");
		GameHost.Frames(60);
		Assert.Equal(lCash + 30, Cash);
		Assert.Single(User.lstAdpopcornInfo);

		Open("Btt_option", "Btt_coupon");
		Click("Btt_coupon");
		GameHost.Frames(60);
		Assert.Equal(0, Mails(899978));
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Coupon.TestEnterCoupon(0, string.Empty, 1);
		Assert.True(Until(() => Mails(899978) == 1), GameHost.Screen());
	}
}
