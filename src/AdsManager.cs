/*
 * Shows a rewarded video ad from one of two providers and reports the outcome through a bool
 * callback. ShowAd advances a counter that Start seeds at random. When the counter is a multiple
 * of four, Unity Ads is used; otherwise an AdMob rewarded video is requested and then shown once
 * it has loaded. A 30-second coroutine reports failure if no ad starts in time, and it is killed
 * as soon as an ad is shown. Outcomes are reported through OnAdFinish, which clears isAdShown so
 * the next request is accepted. When the caller asks for it, success also needs six hours to have
 * passed since the last granted reward, as stored in player data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;
using GoogleMobileAds.Api;

public class AdsManager : MonoBehaviour {

    /// <summary>
    /// AdMob rewarded video unit requested on the AdMob path of ShowAd.
    /// </summary>
    private const string adUnitId =
   "YOUR_ADMOB_REWARDED_AD_UNIT_ID";
    private RewardBasedVideoAd rewardBasedVideo;

    /*
     * ADS - placement ID
     */
    private const string ADS_PLACEMENID_REWARDVIDEO = "rewardedVideo";

    /*
     * private
     */
    private Action<bool> onFinish;
    /// <summary>
    /// Rotation counter: Start seeds it with 0 to 3, and each ShowAd increments it before testing %
    /// 4. With seed 2, successive calls give 3, 4, 5, 6, 7, 8, so the second and sixth calls go to
    /// Unity Ads.
    /// </summary>
    private int unityOrAdmob;
    /// <summary>
    /// True from an accepted ShowAd until OnAdFinish. It rejects overlapping requests and makes
    /// HandleAdmobLoaded ignore a load that arrives after the request has ended.
    /// </summary>
    private bool isAdShown;
    /// <summary>
    /// Stored on each ShowAd and read by CheckAdsRewardTime when a show completes.
    /// </summary>
    private bool enableCheckAdsRewardTime;
    /// <summary>
    /// Handle to the running timeout, kept so the timeout can be killed once an ad starts or the
    /// request ends.
    /// </summary>
    private CoroutineHandle coroutineStartWaitTimeout;

    /*
     * const
     */
    public const int ADS_COOLDOWN_HOUR = 6;

    /// <summary>
    /// On first access, creates a host GameObject with this component. AddComponent runs Awake,
    /// which marks the object persistent and records it.
    /// </summary>
    public static AdsManager instance {
        get {
            if (m_instance == null) {
                GameObject go = new GameObject("AdsManager");
                m_instance = go.AddComponent<AdsManager>();
            }
            return m_instance;
        }
    }

    private static AdsManager m_instance = null;

    /// <summary>
    /// Keeps the first instance. A later one logs an error and destroys its whole GameObject before
    /// it can replace m_instance.
    /// </summary>
    private void Awake() {
        if (m_instance != null && m_instance != this) {
            Debug.LogError("AdsManager has been instantiated.");
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "AdsManager";
    }

    /// <summary>
    /// Subscribes to the shared AdMob rewarded video events; OnDestroy removes these same four
    /// handlers.
    /// </summary>
    private void Start() {
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        rewardBasedVideo.OnAdLoaded += HandleAdmobLoaded;
        // Called when an ad request failed to load.
        rewardBasedVideo.OnAdFailedToLoad += HandleAdmobFailedToLoad;
        // Called when the user should be rewarded for watching a video.
        rewardBasedVideo.OnAdRewarded += HandleAdmobResult;
        // Called when the ad is closed.
        rewardBasedVideo.OnAdClosed += HandleAdmobClosed;

        // The integer Range excludes its maximum, so the seed is 0, 1, 2 or 3.
        unityOrAdmob = UnityEngine.Random.Range(0, 4);
    }

    private void OnDestroy() {
        if (rewardBasedVideo != null) {
            rewardBasedVideo.OnAdLoaded -= HandleAdmobLoaded;
            rewardBasedVideo.OnAdFailedToLoad -= HandleAdmobFailedToLoad;
            rewardBasedVideo.OnAdRewarded -= HandleAdmobResult;
            rewardBasedVideo.OnAdClosed -= HandleAdmobClosed;
        }
    }

    public void ShowAd(Action<bool> onFinish, bool enableCheckAdsRewardTime) {
        // A call made while an ad is in progress is dropped, and its callback is never invoked.
        if (isAdShown) {
            Debug.LogError("isAdShown");
            return;
        }
        this.isAdShown = true;
        this.enableCheckAdsRewardTime = enableCheckAdsRewardTime;
        this.onFinish = onFinish;
        ++unityOrAdmob;
        // Started before the provider branch, so the wait on either provider is covered.
        coroutineStartWaitTimeout = Timing.RunCoroutine(StartWaitTimeout());
        if (unityOrAdmob % 4 == 0) {
            Debug.LogFormat("{0}={1}", "Advertisement.isInitialized", Advertisement.isInitialized);
            // An uninitialized Unity Ads is initialized now and this request fails at once; a
            // later Unity turn can then succeed.
            if (!Advertisement.isInitialized) {
                Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
                OnAdFinish(false);
            } else if (Advertisement.IsReady(ADS_PLACEMENID_REWARDVIDEO)) {
                var options = new ShowOptions {
                    resultCallback = HandleUnityAdsResult
                };
                // the timeout covers the wait for an ad, not the ad itself
                Timing.KillCoroutines(coroutineStartWaitTimeout);
                Advertisement.Show(ADS_PLACEMENID_REWARDVIDEO, options);
            } else {
                Debug.LogErrorFormat("unity ads IsReady=false");
                OnAdFinish(false);
            }
        } else {
            // The ad is loaded on demand. HandleAdmobLoaded then shows it, or
            // HandleAdmobFailedToLoad reports failure.
            var request = new AdRequest.Builder().Build();
            rewardBasedVideo.LoadAd(request, adUnitId);
        }
    }

    /// <summary>
    /// Reports failure after 30 seconds unless it is killed first.
    /// </summary>
    private IEnumerator<float> StartWaitTimeout() {
        yield return Timing.WaitForSeconds(30f);
        OnAdFinish(false);
    }

    /// <summary>
    /// Only Finished can succeed, and only if the cooldown check passes; any other result reports
    /// false.
    /// </summary>
    private void HandleUnityAdsResult(ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                OnAdFinish(CheckAdsRewardTime());
                break;
            default:
                Debug.LogError("unity ads: result=" + result);
                OnAdFinish(false);
                break;
        }
    }

    private void HandleAdmobLoaded(object sender, EventArgs args) {
        MonoBehaviour.print("HandleAdmobLoaded");
        // an ad loaded after the timeout has reported failure is not shown
        if (!isAdShown) {
            return;
        }
        Timing.KillCoroutines(coroutineStartWaitTimeout);
        rewardBasedVideo.Show();
    }

    private void HandleAdmobFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
        Debug.LogError("HandleAdmobFailedToLoad: " + args.Message);
        OnAdFinish(false);
    }


    /// <summary>
    /// Set by the reward event, then read and reset when the ad closes, so closing without a reward
    /// reports false.
    /// </summary>
    private bool isAdmobSuccess;
    private void HandleAdmobResult(object sender, Reward args) {
        string type = args.Type;
        double amount = args.Amount;
        MonoBehaviour.print("HandleAdmobResult event received for " + amount.ToString() + " " + type);
        isAdmobSuccess = CheckAdsRewardTime();
    }

    private void HandleAdmobClosed(object sender, EventArgs args) {
        MonoBehaviour.print("HandleAdmobClosed event received");
        OnAdFinish(isAdmobSuccess);
        // Reset after reporting so the next AdMob show starts at false.
        isAdmobSuccess = false;
    }

    /// <summary>
    /// Measures the ticks elapsed since the stored reward time. For example, 7 hours elapsed gives
    /// 7 &gt;= 6, so the time is stamped now and true is returned; 5 hours returns false and leaves
    /// the stamp alone. With the check disabled, true is returned without stamping.
    /// </summary>
    private bool CheckAdsRewardTime() {
        if (enableCheckAdsRewardTime) {
            TimeSpan ts = new TimeSpan(DateTime.UtcNow.Ticks - ZalvanoPlayerData.instance.LastAdsRewardTime);
            if (ts.TotalHours >= ADS_COOLDOWN_HOUR) {
                // Stamped only on success, so the cooldown counts from the last reward actually
                // granted.
                ZalvanoPlayerData.instance.LastAdsRewardTime = (ObscuredLong)DateTime.UtcNow.Ticks;
                return true;
            } else {
                Debug.LogError("CheckAdsRewardTime: 可領取時間錯誤 ts.Hours=" + ts.Hours);
                return false;
            }
        } else {
            return true;
        }
    }

    /// <summary>
    /// Clears the busy flag and the timeout, then invokes the callback and drops it, provided its
    /// target still exists.
    /// </summary>
    private void OnAdFinish(bool isSuccess) {
        isAdShown = false;
        Timing.KillCoroutines(coroutineStartWaitTimeout);
        if (ZalvanoUtility.IsNullOrDestroyed(onFinish)) {
            Debug.LogError("OnAdFinish: callback target has destroy");
        } else {
            onFinish(isSuccess);
            onFinish = null;
        }
    }
}
