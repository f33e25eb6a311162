// Stand-in for the mobile ads plug-in (GoogleMobileAds.Api): the ad service is not rebuilt.
// LoadAd makes an ad ready; Show plays it and, on the next frame, fires OnAdRewarded (rewarded
// ads, unless Host.NextRewardUnwatched was set) and then OnAdClosed; a shown ad is used up.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// Ignores the device id, which the plug-in uses to serve test ads.
            /// </summary>
            public Builder AddTestDevice(string deviceId) { return this; }

            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top,
        Bottom,
    }

    public class RewardBasedVideoAd
    {
        internal static RewardBasedVideoAd s_Instance;
        private bool m_Loaded;

        public static RewardBasedVideoAd Instance { get { return s_Instance ?? (s_Instance = new RewardBasedVideoAd()); } }

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Always loads; the plug-in can fail and raise OnAdFailedToLoad, never raised here.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId) { m_Loaded = true; }

        public bool IsLoaded() { return m_Loaded; }

        public void Show()
        {
            if (!m_Loaded) return;
            m_Loaded = false;
            bool watched = !Host.NextRewardUnwatched;
            Host.NextRewardUnwatched = false;
            Console.WriteLine("Ad: rewarded video shown");
            Host.Later(() =>
            {
                if (watched) OnAdRewarded?.Invoke(this, new Reward { Type = "unlock", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class InterstitialAd
    {
        private bool m_Loaded;

        public InterstitialAd(string adUnitId) { }

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request) { m_Loaded = true; }

        public bool IsLoaded() { return m_Loaded; }

        public void Show()
        {
            if (!m_Loaded) return;
            m_Loaded = false;
            Console.WriteLine("Ad: interstitial shown");
            Host.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        public void Destroy() { m_Loaded = false; }
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request) { Console.WriteLine("Ad: banner shown"); }

        public void Destroy() { Console.WriteLine("Ad: banner removed"); }
    }
}
