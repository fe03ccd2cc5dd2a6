// Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements). Initialize makes the SDK ready
// during the next frame; Show plays an ad and reports its result during the next frame.
// Setting GAME_AD_RESULT: finished (default) | skipped | failed (no ad is ready) | silent (no answer).
using System;
using StandIns;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        private static bool initializing;

        public static bool isInitialized { get; private set; }

        /// <summary>The ad result the GAME_AD_RESULT setting asks for (finished by default).</summary>
        internal static string AdResult
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("GAME_AD_RESULT");
                return string.IsNullOrEmpty(value) ? "finished" : value.ToLowerInvariant();
            }
        }

        public static void Initialize(string gameId)
        {
            if (isInitialized || initializing)
            {
                return;
            }
            initializing = true;
            Debug.Log("Advertisement.Initialize: " + gameId);
            PlugInFrames.NextFrame(() =>
            {
                initializing = false;
                isInitialized = true;
            });
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && AdResult != "failed";
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            string result = AdResult;
            Debug.Log("Advertisement.Show: " + placementId + " " + result);
            if (result == "silent")
            {
                return;
            }
            PlugInFrames.NextFrame(() =>
            {
                if (showOptions != null && showOptions.resultCallback != null)
                {
                    showOptions.resultCallback(result == "finished" ? ShowResult.Finished : result == "skipped" ? ShowResult.Skipped : ShowResult.Failed);
                }
            });
        }

        internal static void Reset()
        {
            initializing = false;
            isInitialized = false;
        }
    }
}
