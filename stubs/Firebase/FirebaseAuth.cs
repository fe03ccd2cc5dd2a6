// Stand-in for Firebase Authentication (Firebase.Auth): signs in with a Google credential issued
// by the Google sign-in stand-in; the user is the Google account (same account, same user ID).
// Sign-in completes during the next frame; StateChanged is raised before the task completes.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using StandIns;

namespace Firebase.Auth
{
    public interface IUserInfo
    {
        string DisplayName { get; }
        string Email { get; }
        string ProviderId { get; }
        string UserId { get; }
    }

    public class Credential
    {
        internal readonly string idToken;

        internal Credential(string idToken)
        {
            this.idToken = idToken;
        }
    }

    public static class GoogleAuthProvider
    {
        /// <summary>
        /// The access token is ignored, and the credential carries only the ID token, whereas the
        /// Firebase SDK builds the credential from both tokens.
        /// </summary>
        public static Credential GetCredential(string idToken, string accessToken)
        {
            return new Credential(idToken);
        }
    }

    internal class ProviderUserInfo : IUserInfo
    {
        public string DisplayName { get; internal set; }
        public string Email { get; internal set; }
        public string ProviderId { get; internal set; }
        public string UserId { get; internal set; }
    }

    public class FirebaseUser : IUserInfo
    {
        public string DisplayName { get; internal set; }
        public string Email { get; internal set; }
        public string ProviderId { get { return "firebase"; } }
        public string UserId { get; internal set; }
        /// <summary>
        /// This stub fixes the value at false because it has no anonymous sign-in; in Firebase it
        /// is true for a user who signed in anonymously.
        /// </summary>
        public bool IsAnonymous { get { return false; } }
        public bool IsEmailVerified { get; internal set; }
        public IEnumerable<IUserInfo> ProviderData { get; internal set; }
    }

    public class FirebaseAuth : IDisposable
    {
        private static FirebaseAuth defaultInstance;
        /// <summary>The signed-in user, kept for the app as the real SDK keeps it on the device.</summary>
        private static FirebaseUser signedInUser;

        public static FirebaseAuth DefaultInstance
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new FirebaseAuth();
                }
                return defaultInstance;
            }
        }

        public event EventHandler StateChanged;

        public FirebaseUser CurrentUser { get { return signedInUser; } }

        /// <summary>Signs in the Google account the credential's ID token was issued for.</summary>
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            return PlugInFrames.NextFrameTask(() =>
            {
                // The token is only base64-decoded here, not verified, unlike Firebase, which
                // checks it with Google before signing in.
                string email = DecodeGoogleToken(credential.idToken);
                // The user ID is a hash of the email computed on the device, unlike Firebase,
                // where the server assigns it.
                string uid = UserIdOf(email);
                signedInUser = new FirebaseUser
                {
                    DisplayName = email.Split('@')[0],
                    Email = email,
                    UserId = uid,
                    IsEmailVerified = true,
                    ProviderData = new IUserInfo[] { new ProviderUserInfo { DisplayName = email.Split('@')[0], Email = email, ProviderId = "google.com", UserId = email } }
                };
                RaiseStateChanged();
                return signedInUser;
            });
        }

        public void SignOut()
        {
            if (signedInUser != null)
            {
                signedInUser = null;
                RaiseStateChanged();
            }
        }

        public void Dispose()
        {
            StateChanged = null;
            if (defaultInstance == this)
            {
                defaultInstance = null;
            }
        }

        private void RaiseStateChanged()
        {
            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>The account an ID token of the Google sign-in stand-in names (base64 of the email).</summary>
        private static string DecodeGoogleToken(string idToken)
        {
            byte[] raw = new byte[idToken == null ? 0 : idToken.Length];
            int length;
            if (idToken != null && Convert.TryFromBase64String(idToken, raw, out length))
            {
                string email = Encoding.UTF8.GetString(raw, 0, length);
                if (email.Contains("@"))
                {
                    return email;
                }
            }
            throw new InvalidOperationException("The supplied auth credential is malformed.");
        }

        /// <summary>A user ID of 28 characters derived from the account.</summary>
        private static string UserIdOf(string email)
        {
            using (SHA256 sha = SHA256.Create())
            {
                string hash = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(email)));
                return hash.Replace("+", "").Replace("/", "").Replace("=", "").Substring(0, 28);
            }
        }

        internal static void Reset()
        {
            if (defaultInstance != null)
            {
                defaultInstance.StateChanged = null;
            }
            defaultInstance = null;
            signedInUser = null;
            FirebaseApp.Reset();
        }
    }
}
