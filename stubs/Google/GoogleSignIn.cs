// Stand-in for the Google sign-in plug-in (Google.GoogleSignIn): signs in the device's account
// (the OS user name @localhost) and gives an ID token for it; the task completes during the next
// frame. Setting GAME_SIGNIN: ok (default) | cancel (the user cancels) | fail (an error).
using System;
using System.Threading.Tasks;
using StandIns;
using UnityEngine;

namespace Google
{
    public class GoogleSignInConfiguration
    {
        public string WebClientId;
        public bool RequestIdToken;
        public bool UseGameSignIn;
    }

    public enum GoogleSignInStatusCode
    {
        Error
    }

    public class GoogleSignInUser
    {
        public string IdToken { get; internal set; }
    }

    public class GoogleSignIn
    {
        public class SignInException : Exception
        {
            public GoogleSignInStatusCode Status { get; private set; }

            public SignInException(GoogleSignInStatusCode status, string message) : base(message)
            {
                Status = status;
            }
        }

        private static GoogleSignIn defaultInstance;

        public static GoogleSignInConfiguration Configuration { get; set; }

        public static GoogleSignIn DefaultInstance
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new GoogleSignIn();
                }
                return defaultInstance;
            }
        }

        /// <summary>Signs the device's account in (as the GAME_SIGNIN setting says).</summary>
        public Task<GoogleSignInUser> SignIn()
        {
            string mode = SignInSetting;
            return PlugInFrames.NextFrameTask(() => Authenticate(mode));
        }

        /// <summary>Signs in again without asking the user (as the GAME_SIGNIN setting says).</summary>
        public Task<GoogleSignInUser> SignInSilently()
        {
            string mode = SignInSetting;
            return PlugInFrames.NextFrameTask(() => Authenticate(mode));
        }

        public void SignOut()
        {
            Debug.Log("GoogleSignIn: signed out");
        }

        private static string SignInSetting
        {
            get
            {
                string mode = Environment.GetEnvironmentVariable("GAME_SIGNIN");
                return string.IsNullOrEmpty(mode) ? "ok" : mode.ToLowerInvariant();
            }
        }

        private static GoogleSignInUser Authenticate(string mode)
        {
            if (mode == "cancel")
            {
                throw new OperationCanceledException("The user canceled the sign-in.");
            }
            if (mode == "fail")
            {
                throw new SignInException(GoogleSignInStatusCode.Error, "Sign-in failed.");
            }
            string email = Environment.UserName + "@localhost";
            bool wantsToken = Configuration != null && Configuration.RequestIdToken;
            Debug.Log("GoogleSignIn: signed in " + email);
            return new GoogleSignInUser
            {
                IdToken = wantsToken ? Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(email)) : null
            };
        }

        internal static void Reset()
        {
            defaultInstance = null;
            Configuration = null;
        }
    }
}
