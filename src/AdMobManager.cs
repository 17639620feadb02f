/*
 * Manages Google Mobile Ads for a small bottom banner, a medium-rectangle banner, an interstitial
 * and a reward-based video, and lives across scene loads. Start initializes the SDK, subscribes to
 * the video events, loads the first video and loads the small banner hidden. Video event handlers
 * only set bool flags. Update polls those flags and forwards them to the option control's UI.
 * Every load reuses one cached AdRequest, and the banner show, hide and destroy calls act only
 * after that banner's load callback has set its handle flag.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class AdMobManager : MonoBehaviour
{
    /// <summary>
    /// Set by the rewarded callback and cleared by Update just before it notifies the UI. Several
    /// rewards between two frames therefore produce one notification.
    /// </summary>
    private bool m_bRewardComplate = false;
    /// <summary>
    /// Set when a video opens, starts or closes. Update turns any number of these events within one
    /// frame into a single popup-empty call.
    /// </summary>
    private bool m_bVideoPopupEmpty = false;
    /// <summary>
    /// Set when a video load fails. IsReadyVideo and UserOptToWatchAd clear it and issue a new
    /// load.
    /// </summary>
    private bool m_bRewardVideoFailed = false;

    /// <summary>
    /// Becomes true after the first successful load of bannerView and gates ShowBanner1,
    /// HideBanner1 and DestroyBanner1.
    /// </summary>
    private bool m_bBannerViewHandle = false;
    private bool m_bBannerViewHandle2 = false;
    /// <summary>
    /// Whether the banner is hidden as soon as its load completes; the latest RequestBanner call
    /// decides.
    /// </summary>
    private bool m_bHide = false;
    private bool m_bHide2 = false;

    private BannerView bannerView;
    private BannerView bannerView2;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// Built lazily by createAdRequest and then shared by every banner, interstitial and video
    /// load.
    /// </summary>
    private AdRequest adRequest;

    /// <summary>
    /// Counts RequestBanner calls, including retries after failed loads. For example, Start's call
    /// plus four failed-load retries reach 5, and later calls return without loading.
    /// </summary>
    private int m_iRequestBannerCount;

    void OnDestroy()
    {
        // Each banner is destroyed only if it has loaded at least once.
        DestroyBanner1();
        DestroyBanner2();
    }

    void Awake()
    {
        // Keeps the ad objects and their event subscriptions alive across scene changes.
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        string _appId = CDefine.ADMOB_APP_ID;

        MobileAds.SetiOSAppPauseOnBackground(true);

        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(_appId);
        // Get singleton reward based video ad reference.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
        // Called when the ad starts to play.
        rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
        // Called when the user should be rewarded for watching a video.
        rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
        // Called when the ad click caused the user to leave the application.
        rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;

        // Starting the video load here gives it time to be ready before IsReadyVideo is first
        // asked.
        this.RequestRewardBasedVideo();

        // The banner loads hidden; HandleOnAdLoaded hides it, and ShowBanner1 shows it later.
        RequestBanner(true);
    }

    public void Init()
    {
    }

    void Update()
    {
        // The handlers only raise flags, so the UI work runs here in Unity's update loop at most a
        // frame later.
        if (m_bVideoPopupEmpty)
        {
            m_bVideoPopupEmpty = false;

            COptionControl pPopupControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            pPopupControl.pUI.EH_btn_popup_empty();
        }

        if (m_bRewardComplate)
        {
            m_bRewardComplate = false;

            COptionControl pPlayerControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            pPlayerControl.pUI.MovieSuccess(COptionControl.e_SelectVideoAds.admob);
        }
    }

    public void RequestBanner(bool bHide = false)
    {
        if(m_iRequestBannerCount >= 5)
        {
            return;
        }

        string _bannerId = CDefine.ADMOB_BANNER_ID;
        // The view is created and subscribed only once. Later calls just load again, so the
        // handlers are never attached twice.
        if (bannerView == null)
        {
            bannerView = new BannerView(_bannerId, AdSize.Banner, AdPosition.Bottom);
            bannerView.OnAdLoaded += this.HandleOnAdLoaded;
            bannerView.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
            bannerView.OnAdOpening += this.HandleOnAdOpened;
            bannerView.OnAdClosed += this.HandleOnAdClosed;
            bannerView.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;
        }

        bannerView.LoadAd(createAdRequest());

        m_iRequestBannerCount++;
        // Stored after LoadAd starts and read when the load completes, so the value from the
        // latest call applies.
        m_bHide = bHide;
    }

    /// <summary>
    /// Uses the same unit ID in the medium-rectangle size. Unlike RequestBanner it keeps no count,
    /// so HandleOnAdFailedToLoad2 reissues it after every failure.
    /// </summary>
    public void RequestBanner2(bool bHide = false)
    {
        string _bannerId = CDefine.ADMOB_BANNER_ID;
        if (bannerView2 == null)
        {
            bannerView2 = new BannerView(_bannerId, AdSize.MediumRectangle, AdPosition.Bottom);
            bannerView2.OnAdLoaded += this.HandleOnAdLoaded2;
            bannerView2.OnAdFailedToLoad += this.HandleOnAdFailedToLoad2;
            bannerView2.OnAdOpening += this.HandleOnAdOpened2;
            bannerView2.OnAdClosed += this.HandleOnAdClosed2;
            bannerView2.OnAdLeavingApplication += this.HandleOnAdLeavingApplication2;
        }

        bannerView2.LoadAd(createAdRequest());

        m_bHide2 = bHide;
    }

    public void ShowBanner1()
    {
        // Before the first load callback this does nothing, even if a load is in progress.
        if (bannerView != null && m_bBannerViewHandle == true)
        {
            bannerView.Show();
        }
    }

    public void ShowBanner2()
    {
        if (bannerView2 != null && m_bBannerViewHandle2 == true)
        {
            bannerView2.Show();
        }
    }

    public void DestroyBanner1()
    {
        if (bannerView != null && m_bBannerViewHandle == true)
        {
            bannerView.Destroy();
        }
    }

    public void DestroyBanner2()
    {
        if (bannerView2 != null && m_bBannerViewHandle2 == true)
        {
            bannerView2.Destroy();
        }
    }

    public void DestroyInterstitial()
    {
        if (interstitial != null)
        {
            interstitial.Destroy();
        }
    }

    public void HideBanner1()
    {
        if (bannerView != null && m_bBannerViewHandle == true)
        {
            bannerView.Hide();
        }
    }

    public void HideBanner2()
    {
        if (bannerView2 != null && m_bBannerViewHandle2 == true)
        {
            bannerView2.Hide();
        }
    }

    public void HideInterstitial()
    {
        // Destroys the current interstitial and immediately loads a new one, so a later
        // ShowInterstitial can show a fresh ad. Does nothing if no interstitial was ever
        // requested.
        if (interstitial != null)
        {
            interstitial.Destroy();
            interstitial = null;

            this.RequestInterstitial();
        }
    }

    public void RequestInterstitial()
    {
        string _interstitialId = CDefine.ADMOB_INTERSTITIAL_ID;
        // Each call builds a new ad object with its own subscriptions, and the field then refers
        // only to that object.
        interstitial = new InterstitialAd(_interstitialId);

        // Called when an ad request has successfully loaded.
        interstitial.OnAdLoaded += this.InterstitialAdHandleOnAdLoaded;
        // Called when an ad request failed to load.
        interstitial.OnAdFailedToLoad += this.InterstitialAdHandleOnAdFailedToLoad;
        // Called when an ad is shown.
        interstitial.OnAdOpening += this.InterstitialAdHandleOnAdOpened;
        // Called when the ad is closed.
        interstitial.OnAdClosed += this.InterstitialAdHandleOnAdClosed;
        // Called when the ad click caused the user to leave the application.
        interstitial.OnAdLeavingApplication += this.InterstitialAdHandleOnAdLeavingApplication;

        interstitial.LoadAd(createAdRequest());
    }

    AdRequest createAdRequest()
    {
        // On first use the request is built with fixed keywords, an unknown gender, not
        // child-directed, and a background colour extra.
        if (adRequest == null)
        {
            adRequest = new AdRequest.Builder()
                .AddKeyword("game")
                .AddKeyword("action")
                .AddKeyword("demong")
                .AddKeyword("hunter")
                .AddKeyword("dungeonbreakers")
                .AddKeyword("idle")
                .AddKeyword("dungeon")
                .AddKeyword("breakers")
                .SetGender(Gender.Unknown)
                .TagForChildDirectedTreatment(false)
                .AddExtra("color_bg", "9B30FF")
                .Build();
        }

        return adRequest;
    }

    public void ShowInterstitial()
    {
        // If the ad is not loaded yet, nothing is shown and the caller gets no signal.
        if (interstitial != null && interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }

    #region banner callback handlers

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        m_bBannerViewHandle = true;

        // A load with m_bHide true keeps the banner ready but invisible. For example, Start passes
        // true, so the first banner loads hidden.
        if (m_bHide == true)
        {
            bannerView.Hide();
        }
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // The retry loads hidden and counts toward the limit of five in RequestBanner.
        RequestBanner(true);
    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
    }

    public void HandleOnAdLoaded2(object sender, EventArgs args)
    {
        // The handle flag is set before hiding, so ShowBanner2 works from this point.
        m_bBannerViewHandle2 = true;

        if (m_bHide2 == true)
        {
            bannerView2.Hide();
        }
    }

    public void HandleOnAdFailedToLoad2(object sender, AdFailedToLoadEventArgs args)
    {
        RequestBanner2(true);
    }

    public void HandleOnAdOpened2(object sender, EventArgs args)
    {
    }

    public void HandleOnAdClosed2(object sender, EventArgs args)
    {
    }

    public void HandleOnAdLeavingApplication2(object sender, EventArgs args)
    {
    }
    #endregion

    #region interstitial callback handlers

    public void InterstitialAdHandleOnAdLoaded(object sender, EventArgs args)
    {
    }

    public void InterstitialAdHandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
    }

    public void InterstitialAdHandleOnAdOpened(object sender, EventArgs args)
    {
    }

    public void InterstitialAdHandleOnAdClosed(object sender, EventArgs args)
    {
    }

    public void InterstitialAdHandleOnAdLeavingApplication(object sender, EventArgs args)
    {
    }

    #endregion

    #region RewardBasedVideo callback handlers

    private void RequestRewardBasedVideo()
    {
        string _id = CDefine.ADMOB_VIDEO_ID;
        rewardBasedVideo.LoadAd(createAdRequest(), _id);
    }

    public bool IsReadyVideo()
    {
        // A failed earlier load is retried here, but loading is asynchronous. This call therefore
        // still returns false, and a later call may return true.
        if (rewardBasedVideo != null && m_bRewardVideoFailed)
        {
            m_bRewardVideoFailed = false;
            this.RequestRewardBasedVideo();
        }

        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
        {
            return true;
        }

        return false;
    }

    public void UserOptToWatchAd()
    {
        // Same retry as IsReadyVideo. If no video is loaded, this call shows nothing.
        if (rewardBasedVideo != null && m_bRewardVideoFailed)
        {
            m_bRewardVideoFailed = false;
            this.RequestRewardBasedVideo();
        }

        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoFailedToLoad(
        object sender, AdFailedToLoadEventArgs args)
    {
        // No retry happens here; the reload waits until the next IsReadyVideo or UserOptToWatchAd
        // call.
        m_bRewardVideoFailed = true;
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        m_bVideoPopupEmpty = true;
    }

    /// <summary>
    /// Opening and starting both raise the same flag, and Update merges them into one popup-empty
    /// call.
    /// </summary>
    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        m_bVideoPopupEmpty = true;
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        m_bVideoPopupEmpty = true;

        // Loads the next video as soon as one closes; after a failed load, the next IsReadyVideo or UserOptToWatchAd call reloads.
        this.RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;

        // The UI is told only that the AdMob source paid out; the reward type and amount are not
        // passed on.
        m_bRewardComplate = true;
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
    }
    #endregion
}
