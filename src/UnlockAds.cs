/*
 * Wraps the shared RewardBasedVideoAd instance for stage unlocks. Prepare attaches the handlers
 * and requests an ad when none is loaded. Show clears the result flags and plays the ad, and the
 * handlers set isRewarded and clear isShowing, which callers poll through IsRewarded and
 * IsShowing. Prepare and Show do nothing when the user has the no-ads flag.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class UnlockAds {

    private bool isRewarded;
    private bool isShowing;
    private RewardBasedVideoAd rewardBasedVideo;

    public UnlockAds() {
    }

    public bool IsLoaded() {
        return (rewardBasedVideo == null) ? false : rewardBasedVideo.IsLoaded();
    }

    public void Prepare() {
        if (UserDataUtil.IsNoAdsAndInfiniteBalls()) {
            return;
        }
        // Attaches the handlers only on first use, so repeated Prepare calls do not make each
        // handler fire several times.
        if (rewardBasedVideo == null) {
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        }

        if (!rewardBasedVideo.IsLoaded()) {
            string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";

            AdRequest request = new AdRequest.Builder()
            .AddTestDevice("SIMULATOR")
            .Build();
            rewardBasedVideo.LoadAd(request, adUnitId);
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args) {
        // A reward also ends showing, so a poller sees both flags settled even before the close
        // event.
        isShowing = false;
        isRewarded = true;
        string type = args.Type;
        double amount = args.Amount;
        Debug.Log("User rewarded with: " + amount.ToString() + " " + type);
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args) {
        isShowing = false;
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args) {
        isShowing = false;
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
        MonoBehaviour.print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
    }

    /// <summary>
    /// Prepare must have run first; otherwise rewardBasedVideo is still null here.
    /// </summary>
    public void Show() {
        if (UserDataUtil.IsNoAdsAndInfiniteBalls()) {
            return;
        }
        // Set before Show is called, so a reward or close callback fired during Show is kept.
        isRewarded = false;
        isShowing = true;
        rewardBasedVideo.Show();
    }

    public bool IsRewarded() {
        return isRewarded;
    }

    public bool IsShowing() {
        return isShowing;
    }
}
