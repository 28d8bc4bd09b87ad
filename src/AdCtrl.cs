/*
 * Wraps AdMob banner, interstitial and rewarded-video ads behind a scene singleton and reports ad
 * outcomes as EventCtrl events. Awake publishes the instance. Start initializes the SDK and,
 * unless ad removal was bought, loads a bottom banner and an interstitial, then subscribes to the
 * shared rewarded-video object. A closed interstitial triggers a reload, and its close time is
 * saved in PlayerPrefs for GetTimeFromLastShowInterstitial. A successful purchase hides the
 * banner, and rewarded videos are loaded with LoadRewarded before ShowRewardVideo can show one.
 */
using UnityEngine;
using System;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using UnityEngine.Events;
using UnityEngine.UI;

public class AdCtrl : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so each new AdCtrl replaces the previous reference.
    /// </summary>
    public static AdCtrl Instance { get; private set; }

    private const string App_Id = "YOUR_ADMOB_APP_ID";
    private const string Id_Banner = "YOUR_ADMOB_BANNER_UNIT_ID";
    private const string Id_Interstitial = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    private const string Id_Reward = "YOUR_ADMOB_REWARDED_UNIT_ID";
    private InterstitialAd interstitial;
    private BannerView bannerView;
    /// <summary>
    /// Reflects only the last ShowBanner or HideBanner call that reached an existing banner.
    /// </summary>
    public bool bannerShowing { get; private set; }

    RewardBasedVideoAd rewardBasedVideo;

    /// <summary>
    /// This PlayerPrefs key holds DateTime.Now.Ticks as a string and is written when an
    /// interstitial closes.
    /// </summary>
    private const string KeyLastShowInterstitialTimeTicks = "AdCtrl_KeyLastShowInterstitialTimeTicks";

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Init();
    }

    private void OnEnable()
    {
        // The listener is subscribed only while enabled, mirrored by OnDisable, so a disabled
        // controller ignores purchases.
        EventCtrl.Instance.AddListener("PurchaseFinish", OnPurchaseFinish);
    }

    private void OnDisable()
    {
        EventCtrl.Instance.RemoveListener("PurchaseFinish", OnPurchaseFinish);
    }

    private void OnDestroy()
    {
        // The rewarded video is shared by every load of the scene, so its handlers leave with this
        // instance.
        RewardBasedVideoAd.Instance.OnAdRewarded -= this.HandleVideoRewarded;
        RewardBasedVideoAd.Instance.OnAdClosed -= HandleRewardVideoClosed;
    }

    private void OnPurchaseFinish(object sender, object data)
    {
        // The payload must be a Purchaser.PurchaseFinishEventData; any other type throws
        // InvalidCastException here.
        var eventData = (Purchaser.PurchaseFinishEventData) data;
        if (eventData.success)
        {
            HideBanner();
        }
    }

    private void Init()
    {
        #region AdMod 
        // Initialize the Google Mobile Ads SDK.  
        MobileAds.SetiOSAppPauseOnBackground(true);
        MobileAds.Initialize(App_Id);
        // For players who removed ads, the banner and interstitial are skipped, leaving bannerView
        // and interstitial null so the show methods return without effect.
        if (!Purchaser.Instance.IsBoughtRemoveAds())
        {
            LoadBanner();
            LoadInterstitial();
        }

        //reward
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;
        // The rewarded-section members rely on this assignment, so they work only after Start has
        // run Init.
        this.rewardBasedVideo.OnAdRewarded += this.HandleVideoRewarded;
        this.rewardBasedVideo.OnAdClosed += HandleRewardVideoClosed;
      
        #endregion
    }

    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder()
                .Build();
    }

    #region Banner

    private void LoadBanner()
    {
        // Any earlier banner is destroyed before a replacement is created, so only one BannerView
        // is held.
        if (bannerView != null)
        {
            bannerView.Destroy();
            bannerView = null;
        }

        bannerView = new BannerView(Id_Banner, AdSize.SmartBanner, AdPosition.Bottom);
        bannerView.LoadAd(CreateAdRequest());
    }

    public void ShowBanner()
    {
        if (bannerView == null)
            return;

        if (Purchaser.Instance.IsBoughtRemoveAds())
        {
            return;
        }
        bannerView.Show();
        bannerShowing = true;
    }

    public void HideBanner()
    {
        if (bannerView == null)
            return;
        bannerView.Hide();
        bannerShowing = false;

    }
    #endregion

    #region Interstitial

    public bool IsInterstitialLoaded()
    {
        if (interstitial != null && interstitial.IsLoaded())
            return true;
        return false;
    }

    public void ShowInterstitial()
    {
        if (Purchaser.Instance.IsBoughtRemoveAds())
        {
            return;
        }
        if (interstitial != null && interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }

    public double GetTimeFromLastShowInterstitial()
    {
        long ticksLong = 0;
        // A missing or unparseable value leaves ticksLong at 0, so the result is the whole span
        // since DateTime's origin. Example: an interstitial closed 90 s ago gives 90.
        long.TryParse(PlayerPrefs.GetString(KeyLastShowInterstitialTimeTicks, "0"), out ticksLong);

        var ticksDiff = DateTime.Now.Ticks - ticksLong;
        var secondsDiff = TimeSpan.FromTicks(ticksDiff).TotalSeconds;

        return secondsDiff;
    }

    public void ShowInterstitialDelay(float delayTime)
    {
        ActionUtil.RunAction(this, delayTime, () =>
        {
            ShowInterstitial();
        });
    }

    public void LoadInterstitial()
    {
        if (Purchaser.Instance.IsBoughtRemoveAds())
        {
            return;
        }
        // Each load builds a new interstitial and attaches the closed handler to that instance, so
        // the handler follows the current ad.
        if (interstitial != null)
        {
            interstitial.Destroy();
            interstitial = null;
        }
        interstitial = new InterstitialAd(Id_Interstitial);
        interstitial.OnAdClosed += HandleOnInterstitialAdClosed;
        interstitial.LoadAd(CreateAdRequest());
    }

    void HandleOnInterstitialAdClosed(object sender, System.EventArgs args)
    {

        // The next ad starts loading first. The time saved is the close time, not the time the ad
        // was shown.
        LoadInterstitial();
        PlayerPrefs.SetString(KeyLastShowInterstitialTimeTicks, DateTime.Now.Ticks.ToString());
        EventCtrl.Instance.TriggerEvent("InterstitialAdClosed", null, null);
    }
    #endregion

    #region RewardVideo
    public void LoadRewarded()
    {
        // Create empty ad request
        this.rewardBasedVideo.LoadAd(CreateAdRequest(), Id_Reward);
        Debug.Log("load Admob Reward");
    }

    public bool IsRewardedVideoAvaiable()
    {
        // This uses rewardBasedVideo, which is assigned only in Init.
        return this.rewardBasedVideo.IsLoaded();
    }


    public void ShowRewardVideo()
    {
        if (this.rewardBasedVideo.IsLoaded())
        {
            this.rewardBasedVideo.Show();
        }
    }

    private void HandleVideoRewarded(object sender, Reward args)
    {
        // Subscribers receive only the event name, with null sender and data.
        EventCtrl.Instance.TriggerEvent("VideoAdsRewarded", null, null);
    }

    private void HandleRewardVideoClosed(object sender, EventArgs e)
    {
    }
    #endregion
}
