using System;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Loads and shows the ads for each placement: the rewarded video through UnlockAds, the result
/// interstitial and the result banner.
/// </summary>
public class AdsController : MonoBehaviour
{
    public enum Placement
    {
        None,
        RecoverBall,
        UnlockLevel,
        Result,
        ResultBanner,
    }

    private UnlockAds m_UnlockAds = new UnlockAds();
    private InterstitialAd m_Interstitial;
    private BannerView m_Banner;
    private bool m_bInterstitialClosed;

    public void Load(Placement placement)
    {
        // Ads are never loaded for users with the no-ads flag.
        if (UserDataUtil.IsNoAdsAndInfiniteBalls())
        {
            return;
        }

        switch (placement)
        {
            case Placement.RecoverBall:
            case Placement.UnlockLevel:
                m_UnlockAds.Prepare();
                break;

            case Placement.Result:
                if (m_Interstitial != null)
                {
                    m_Interstitial.Destroy();
                }
                m_Interstitial = new InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
                m_Interstitial.OnAdClosed += HandleInterstitialClosed;
                m_Interstitial.LoadAd(new AdRequest.Builder().AddTestDevice("SIMULATOR").Build());
                break;

            case Placement.ResultBanner:
                ClearBanner();
                m_Banner = new BannerView("YOUR_BANNER_AD_UNIT_ID", AdSize.Banner, AdPosition.Bottom);
                m_Banner.LoadAd(new AdRequest.Builder().AddTestDevice("SIMULATOR").Build());
                break;
        }
    }

    public bool IsReadyToShowReward()
    {
        return m_UnlockAds.IsLoaded();
    }

    public void ShowReward()
    {
        m_UnlockAds.Show();
    }

    /// <summary>
    /// Completed once the shown rewarded ad is no longer showing, watched to the end or not.
    /// </summary>
    public bool IsCompletedReward()
    {
        return !m_UnlockAds.IsShowing();
    }

    public bool IsRewarded()
    {
        return m_UnlockAds.IsRewarded();
    }

    public bool IsReadyToShowInterstitial()
    {
        return m_Interstitial != null && m_Interstitial.IsLoaded();
    }

    public void ShowInterstitial()
    {
        m_bInterstitialClosed = false;
        m_Interstitial.Show();
    }

    public bool IsCompletedInterstitial()
    {
        return m_bInterstitialClosed;
    }

    public void ClearBanner()
    {
        if (m_Banner != null)
        {
            m_Banner.Destroy();
            m_Banner = null;
        }
    }

    private void HandleInterstitialClosed(object sender, EventArgs args)
    {
        m_bInterstitialClosed = true;
    }
}
