// Stand-in for the AdMob plug-in (GoogleMobileAds.Api): a rewarded video that loads during the
// next frame, and when shown rewards the viewer and closes during the next frame.
// Setting GAME_AD_RESULT (shared with the Unity Ads stand-in): finished (default) | skipped (closed
// without reward) | failed (fails to load) | silent (never answers).
using System;
using StandIns;
using UnityEngine;

namespace GoogleMobileAds.Api
{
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

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    /// <summary>The reward for a watched ad: the ad unit watched, once.</summary>
    public class Reward : EventArgs
    {
        public string Type { get; internal set; }
        public double Amount { get; internal set; }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private string loadedAdUnitId;

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            string result = UnityEngine.Advertisements.Advertisement.AdResult;
            Debug.Log("RewardBasedVideoAd.LoadAd: " + adUnitId + " " + result);
            if (result == "silent")
            {
                return;
            }
            PlugInFrames.NextFrame(() =>
            {
                if (result == "failed")
                {
                    loadedAdUnitId = null;
                    if (OnAdFailedToLoad != null)
                    {
                        OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill for " + adUnitId });
                    }
                    return;
                }
                loadedAdUnitId = adUnitId;
                if (OnAdLoaded != null)
                {
                    OnAdLoaded(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>Plays the loaded ad; a watched one rewards, then the ad closes.</summary>
        public void Show()
        {
            string adUnitId = loadedAdUnitId;
            if (adUnitId == null)
            {
                Debug.LogError("RewardBasedVideoAd.Show: no ad loaded");
                return;
            }
            loadedAdUnitId = null;
            bool watched = UnityEngine.Advertisements.Advertisement.AdResult == "finished";
            PlugInFrames.NextFrame(() =>
            {
                if (watched && OnAdRewarded != null)
                {
                    OnAdRewarded(this, new Reward { Type = adUnitId, Amount = 1 });
                }
                if (OnAdClosed != null)
                {
                    OnAdClosed(this, EventArgs.Empty);
                }
            });
        }

        internal static void Reset()
        {
            instance = null;
        }
    }
}
