// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api) as AdMobManager uses it. There is no
// ad network here: a load request stays unanswered (no ad loads, none fails), nothing is loaded,
// so no banner or interstitial shows and no rewarded video plays or rewards.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	public enum Gender { Unknown }

	public enum AdPosition { Bottom }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public static readonly AdSize MediumRectangle = new AdSize(300, 250);

		public int Width;
		public int Height;

		public AdSize(int width, int height) { Width = width; Height = height; }
	}

	public class AdRequest
	{
		public List<string> Keywords = new List<string>();
		public Dictionary<string, string> Extras = new Dictionary<string, string>();
		public Gender Gender;
		public bool TagForChildDirectedTreatment;

		public class Builder
		{
			private readonly AdRequest m_request = new AdRequest();

			public Builder AddKeyword(string keyword) { m_request.Keywords.Add(keyword); return this; }
			public Builder SetGender(Gender gender) { m_request.Gender = gender; return this; }
			public Builder TagForChildDirectedTreatment(bool bTag) { m_request.TagForChildDirectedTreatment = bTag; return this; }
			public Builder AddExtra(string key, string value) { m_request.Extras[key] = value; return this; }
			public AdRequest Build() { return m_request; }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class Reward
	{
		public string Type;
		public double Amount;
	}

	public static class MobileAds
	{
		public static string AppId;
		public static bool biOSAppPauseOnBackground;

		public static void Initialize(string appId) { AppId = appId; }
		public static void SetiOSAppPauseOnBackground(bool bPause) { biOSAppPauseOnBackground = bPause; }
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public string AdUnitId;
		public AdSize Size;
		public AdPosition Position;
		public AdRequest Request;
		public bool bVisible;
		public bool bDestroyed;

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			AdUnitId = adUnitId;
			Size = size;
			Position = position;
		}

		public void LoadAd(AdRequest request) { Request = request; }
		public void Show() { bVisible = true; }
		public void Hide() { bVisible = false; }
		public void Destroy() { bVisible = false; bDestroyed = true; }
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public string AdUnitId;
		public AdRequest Request;
		public bool bDestroyed;

		public InterstitialAd(string adUnitId) { AdUnitId = adUnitId; }

		public void LoadAd(AdRequest request) { Request = request; }
		public bool IsLoaded() { return false; }
		public void Show() { }
		public void Destroy() { bDestroyed = true; }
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
