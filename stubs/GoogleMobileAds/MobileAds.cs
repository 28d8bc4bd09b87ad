// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds, GoogleMobileAds.Api): there is no ad
// network here. Loading succeeds; showing prints what it shows, and with nobody to watch, the ad
// closes at once.
using System;

namespace GoogleMobileAds
{
    public static class AdLog
    {
        public static void Print(string what)
        {
            Console.WriteLine("[Ads] " + what);
        }
    }
}

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void SetiOSAppPauseOnBackground(bool pause)
        {
        }

        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class BannerView
    {
        private bool shown;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
        }

        public void Show()
        {
            shown = true;
            AdLog.Print("banner shown");
        }

        public void Hide()
        {
            if (shown)
                AdLog.Print("banner hidden");
            shown = false;
        }

        public void Destroy()
        {
            shown = false;
        }
    }

    /// <summary>
    /// An ad is shown once per load.
    /// </summary>
    public abstract class ShownOnceAd
    {
        protected bool loaded;

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// False when nothing is loaded; else prints the ad and uses up the load.
        /// </summary>
        protected bool Show(string what)
        {
            if (!loaded)
                return false;
            loaded = false;
            AdLog.Print(what + " shown");
            return true;
        }
    }

    /// <summary>
    /// It closes as soon as it shows.
    /// </summary>
    public class InterstitialAd : ShownOnceAd
    {
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public void Show()
        {
            if (Show("interstitial") && OnAdClosed != null)
                OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
        }
    }

    public class Reward : EventArgs
    {
    }

    /// <summary>
    /// One video for the whole game; it is watched to the end, rewarded, closed, and no longer
    /// loaded until loaded again.
    /// </summary>
    public class RewardBasedVideoAd : ShownOnceAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
        }

        public void Show()
        {
            if (!Show("rewarded video"))
                return;
            if (OnAdRewarded != null)
                OnAdRewarded(this, new Reward());
            if (OnAdClosed != null)
                OnAdClosed(this, EventArgs.Empty);
        }
    }
}
