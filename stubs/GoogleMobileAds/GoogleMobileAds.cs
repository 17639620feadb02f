// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api) as AdMobManager uses it. There is no
// ad network here: a load request stays unanswered (no ad loads, none fails), nothing is loaded,
// so no banner or interstitial shows and no rewarded video plays or rewards.
using System;

namespace GoogleMobileAds.Api
{
	public enum Gender { Unknown }

	public enum AdPosition { Bottom }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
		public static readonly AdSize MediumRectangle = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public Builder AddKeyword(string keyword) { return this; }
			public Builder SetGender(Gender gender) { return this; }
			public Builder TagForChildDirectedTreatment(bool bTag) { return this; }
			public Builder AddExtra(string key, string value) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class Reward
	{
		public string Type;
		public double Amount;
	}

	public static class MobileAds
	{
		public static void Initialize(string appId) { }
		public static void SetiOSAppPauseOnBackground(bool bPause) { }
	}

	// What BannerView and InterstitialAd share: their events (never raised, as nothing loads) and calls.
	public class AdView
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public void LoadAd(AdRequest request) { }
		public void Show() { }
		public void Destroy() { }
	}

	public class BannerView : AdView
	{
		public BannerView(string adUnitId, AdSize size, AdPosition position) { }

		public void Hide() { }
	}

	public class InterstitialAd : AdView
	{
		public InterstitialAd(string adUnitId) { }

		public bool IsLoaded() { return false; }
	}

	public class RewardBasedVideoAd
	{
		// Test hook, set by tests only: a requested video counts as loaded, and Show plays it to its
		// reward (OnAdOpening, OnAdStarted, OnAdRewarded, OnAdClosed).
		public static bool TestCompletes;

		public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		private string m_strAdUnitId;	// the pending request's ad unit, null when none

		public void LoadAd(AdRequest request, string adUnitId) { m_strAdUnitId = adUnitId; }

		public bool IsLoaded() { return m_strAdUnitId != null && TestCompletes; }

		public void Show()
		{
			if (!IsLoaded())
				return;
			m_strAdUnitId = null;
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdStarted?.Invoke(this, EventArgs.Empty);
			OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
