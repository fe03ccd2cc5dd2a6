// Stand-in for the Facebook SDK (Facebook.Unity): Init completes during the next frame and calls
// back; ActivateApp is logged. The game never logs in through it, so no user is ever logged in.
using StandIns;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>False: the stand-in has no log-in call, as the game makes none.</summary>
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete)
        {
            PlugInFrames.NextFrame(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        public static void ActivateApp()
        {
            Debug.Log("FB.ActivateApp");
        }

        internal static void Reset()
        {
            IsInitialized = false;
        }
    }
}
