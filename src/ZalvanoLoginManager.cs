/*
 * Signs a player in to Firebase through Google as a self-creating singleton MonoBehaviour, then
 * reads and writes that player's node in the Realtime Database and calls three HTTP functions for
 * day change, profile update and ranking. Login is a chain: LoginFirebaseWithGoogle or
 * CheckGoogleIsLogin starts Google sign-in, OnGoogleAuthenticationFinished keeps the ID token,
 * InitFirebaseAndLogin checks dependencies, and LoginFirebaseWithGoogleCredential signs in and
 * calls InitializeFirebaseDatabase. Login outcomes go through OnLoginResult and save outcomes
 * through OnSaveResult. Each one stops a 30-second timeout and fires a stored one-shot callback.
 * SaveData, SaveLastLoadTime and LoadData use references that exist only after a successful login.
 */
using Facebook.Unity;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Unity.Editor;
using Google;
using MovementEffects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 登入管理
/// </summary>
public partial class ZalvanoLoginManager : MonoBehaviour
{
    /// <summary>
    /// Passed as the third argument of the login callback. Success comes only from a finished
    /// Firebase credential sign-in. User_Cancel comes from a cancelled Google or Firebase task.
    /// </summary>
    public enum ReturnCode
    {
        Success,
        User_Cancel,
        Timeout,
        Facebook_Error,
        Google_Error,
        Firebase_Error,
    }

    /// <summary>
    /// 檢查換日
    /// </summary>
    private const string API_CHECKDDATECHANGE = "https://functions.example/prodCheckDateChange?userId={0}";
    /// <summary>
    /// 更新本機的基本資料
    /// </summary>
    private const string API_UPDATE_USER_INFO = "https://functions.example/prodUpdateUserInfo";
    /// <summary>
    /// 取得排名資料
    /// </summary>
    private const string API_GETRANKING = "https://functions.example/prodGetRanking?userId={0}&order={1}&dayOffset={2}";

    /// <summary>
    /// 最後存檔時間的KEY
    /// </summary>
    public const string KEY_LAST_SAVE_TIME = "zalvano_last_save_time";

    /// <summary>
    /// Shape of the day-change response read with Newtonsoft; the timestamp stays a string.
    /// </summary>
    public class CheckDateChangeData
    {
        public bool isChange;
        public string timestamp;
    }

    /// <summary>
    /// Parsed first from each ranking response; a non-null block field marks the answer as a block
    /// instead of ranking data.
    /// </summary>
    public class Block
    {
        public string block;
    }

    public class RankingData
    {
        public string rankGroup;
        public List<RankingUserData> list;
    }

    /// <summary>
    /// Sent by UpdateUserInfo through JsonUtility and received inside RankingData.list through
    /// Newtonsoft, so field names must match the server's JSON keys.
    /// </summary>
    public class RankingUserData
    {
        public string userId;
        public string name;
        public string flagId;
        public int power;
        public int score;
        public bool cheater;
        public string playerId;
        public int violet;
        public int lv;
    }

    private static ZalvanoLoginManager m_instance = null;
    /// <summary>
    /// When no instance is registered, builds a GameObject and adds the component; Awake runs
    /// inside AddComponent and registers it, then the getter assigns the same object.
    /// </summary>
    public static ZalvanoLoginManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject(nameof(ZalvanoLoginManager)).AddComponent<ZalvanoLoginManager>();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Kept so OnLoginResult and OnSaveResult can kill the matching timeout coroutine once a real
    /// result arrives.
    /// </summary>
    private MovementEffects.CoroutineHandle coroutineStartWaitLoginTimeout;
    private MovementEffects.CoroutineHandle coroutineStartWaitSaveTimeout;
    /// <summary>
    /// One pending callback per kind; a new login or save call replaces the stored one, and the
    /// earlier caller is never called.
    /// </summary>
    private Action<bool, string, ReturnCode> onLoginResultCallback = null;
    private Action<bool, string> onSaveResultCallback = null;

    private void Awake()
    {
        // A second instance destroys its own GameObject, so only the first survives scene loads.
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning($"{nameof(ZalvanoLoginManager)} has been instantiated.");
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = nameof(ZalvanoLoginManager);
    }

    private void Start()
    {
        FB.Init(OnFBInitComplete);
    }

    private void OnFBInitComplete()
    {
        string log = string.Format("OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'",
            FB.IsLoggedIn,
            FB.IsInitialized);
        Debug.Log(log);
        // Only logs and activates the app after init; nothing else in this class waits on the
        // Facebook SDK.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// Set true only in InitializeFirebaseDatabase, after Firebase sign-in succeeded; cleared at
    /// the start of each login attempt and by Logout.
    /// </summary>
    public bool IsLogined
    {
        get;
        private set;
    }

    /// <summary>
    /// 登入
    /// </summary>
    public void LoginFirebaseWithGoogle(Action<bool, string, ReturnCode> result)
    {
        // Reset before the chain starts, so a failed attempt leaves the manager logged out with no
        // earlier token.
        IsLogined = false;
        currentGoogleToken = null;
        onLoginResultCallback = result;
        // Started before sign-in and killed by OnLoginResult. If 30 seconds pass first, the caller
        // gets Timeout and the callback is cleared, so a late real result is only logged.
        coroutineStartWaitLoginTimeout = Timing.RunCoroutine(StartWaitLoginTimeout());
        InitGoogleSignIn();
        // The continuation runs on the synchronization context captured here, so the callbacks
        // after it run there and not on a task-pool thread.
        GoogleSignIn.DefaultInstance.SignIn().ContinueWith(OnGoogleAuthenticationFinished, TaskScheduler.FromCurrentSynchronizationContext());
    }

    public void CheckGoogleIsLogin()
    {
        // The key is written only after a successful Firebase login and deleted by Logout, so the
        // silent attempt runs only for a player who signed in before.
        if (PlayerPrefs.HasKey(KEY_AUTO_LOGIN))
        {
            Debug.Log("CheckGoogleIsLogin");
            IsLogined = false;
            currentGoogleToken = null;
            // No callback and no timeout here: the outcome only reaches the log through
            // OnLoginResult, while IsLogined and the database references still get set on success.
            onLoginResultCallback = null;
            InitGoogleSignIn();
            GoogleSignIn.DefaultInstance.SignInSilently().ContinueWith(OnGoogleAuthenticationFinished, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }

    private IEnumerator<float> StartWaitLoginTimeout()
    {
        yield return Timing.WaitForSeconds(30.0f);
        OnLoginResult(false, "Timeout", ReturnCode.Timeout);
    }

    private IEnumerator<float> StartWaitSaveTimeout()
    {
        yield return Timing.WaitForSeconds(30.0f);
        OnSaveResult(false, "Timeout");
    }

    /// <summary>
    /// 登出
    /// </summary>
    public void Logout()
    {
        // Does nothing while IsLogined is false, so an attempt still in progress is not signed
        // out.
        if (IsLogined)
        {
            IsLogined = false;
            if (auth != null)
            {
                auth.SignOut();
            }
            GoogleSignIn.DefaultInstance.SignOut();
            PlayerPrefs.DeleteKey(KEY_AUTO_LOGIN);
        }
    }

    public void CheckDateChange(string userId, Action<bool, CheckDateChangeData> callback = null)
    {
        Timing.RunCoroutine(StartCheckDateChange(userId, callback));
    }

    private IEnumerator<float> StartCheckDateChange(string userId, Action<bool, CheckDateChangeData> callback)
    {
        // For example userId "u1" gives the URL ending "?userId=u1".
        string url = string.Format(API_CHECKDDATECHANGE, userId);
        using UnityWebRequest www = UnityWebRequest.Get(url);
        yield return Timing.WaitUntilDone(www.SendWebRequest());
        if (!ZalvanoUtility.IsNullOrDestroyed(callback)) // 類似C#的 callback != null 但是Unity6.x版本以上如果callback已被Destroy but不等於null
        {
            // A transport failure or an HTTP error status both report (false, null) without
            // reading the body.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogErrorFormat("isNetworkError={0}, isHttpError={1}", www.isNetworkError, www.isHttpError);
                callback(false, null);
            }
            else
            {
                CheckDateChangeData jsonResponse;
                try
                {
                    // A body of "null" deserializes to null without throwing, so the callback can
                    // receive (true, null).
                    jsonResponse = JsonConvert.DeserializeObject<CheckDateChangeData>(www.downloadHandler.text);
                }
                catch
                {
                    Debug.LogError("parse failed");
                    callback(false, null);
                    yield break;
                }
                // outside the try, so that an exception of the callback is not taken for a parse failure
                callback(true, jsonResponse);
            }
        }
    }

    public void UpdateUserInfo(RankingUserData p_RankingUserData, Action<bool, string> callback = null)
    {
        Timing.RunCoroutine(StartUpdateUserInfo(p_RankingUserData, callback));
    }

    private IEnumerator<float> StartUpdateUserInfo(RankingUserData p_RankingUserData, Action<bool, string> callback = null)
    {
        string url = API_UPDATE_USER_INFO;
        using UnityWebRequest www = new UnityWebRequest(url, "POST");
        // JsonUtility writes the public fields of RankingUserData; the bytes go out as UTF-8 with
        // a JSON content type.
        string json = UnityEngine.JsonUtility.ToJson(p_RankingUserData);
        byte[] jsonRaw = System.Text.Encoding.UTF8.GetBytes(json);
        Debug.Log(json.ToString());
        www.uploadHandler = new UploadHandlerRaw(jsonRaw);
        www.downloadHandler = new DownloadHandlerBuffer();
        www.SetRequestHeader("Content-Type", "application/json");
        yield return Timing.WaitUntilDone(www.SendWebRequest());
        if (!ZalvanoUtility.IsNullOrDestroyed(callback)) // 類似C#的 callback != null 但是Unity6.x版本以上如果callback已被Destroy but不等於null
        {
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogErrorFormat("isNetworkError={0}, isHttpError={1}", www.isNetworkError, www.isHttpError);
                callback.Invoke(false, null);
            }
            else
            {
                // The body is handed back as raw text, not parsed; the try only guards reading
                // downloadHandler.text.
                string jsonResponse;
                try
                {
                    // 取得回傳資訊
                    jsonResponse = www.downloadHandler.text;
                }
                catch
                {
                    Debug.LogError("parse failed");
                    callback.Invoke(false, null);
                    yield break;
                }
                callback.Invoke(true, jsonResponse);
            }
        }
    }

    public void GetRankingData(string userId, bool order = false, int dayOffset = 0, int timeout = 30, Action<bool, RankingData, Block> callback = null)
    {
        // A null userId falls back to ZalvanoPlayerData.instance.RankUid; an empty string is sent
        // as is.
        userId = userId == null ? ZalvanoPlayerData.instance.RankUid : userId;
        Timing.RunCoroutine(StartGetRankingData(userId, order, dayOffset, timeout, callback));
    }

    private IEnumerator<float> StartGetRankingData(string userId, bool order, int dayOffset, int timeout, Action<bool, RankingData, Block> callback)
    {
        // false gives "desc" and true gives "asc"; userId "u1", order true and dayOffset -1 give
        // "...userId=u1&order=asc&dayOffset=-1".
        string orderStr = order ? "asc" : "desc";
        string url = string.Format(API_GETRANKING, userId, orderStr, dayOffset);
        using var www = UnityWebRequest.Get(url);
        // UnityWebRequest timeout in seconds, 30 by default here; 0 applies no timeout.
        www.timeout = timeout;
        yield return Timing.WaitUntilDone(www.SendWebRequest());
        if (!ZalvanoUtility.IsNullOrDestroyed(callback)) // 類似C#的 callback != null 但是Unity6.x版本以上如果callback已被Destroy but不等於null
        {
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogErrorFormat("isNetworkError={0}, isHttpError={1}", www.isNetworkError, www.isHttpError);
                callback.Invoke(false, null, null);
            }
            else
            {
                Block block;
                RankingData rankingData = null;
                try
                {
                    // a block answer is the one with a block field
                    block = JsonConvert.DeserializeObject<Block>(www.downloadHandler.text);
                    // Only when no block field is present is the same text parsed again as
                    // RankingData. A body of "null" leaves block null, the property read throws,
                    // and the catch reports a parse failure.
                    if (block.block == null)
                    {
                        block = null;
                        rankingData = JsonConvert.DeserializeObject<RankingData>(www.downloadHandler.text);
                    }
                }
                catch
                {
                    Debug.LogError("parse failed");
                    callback.Invoke(false, null, null);
                    yield break;
                }
                // On success exactly one of rankingData and block is normally non-null: (true,
                // ranking, null) or (true, null, block).
                callback.Invoke(true, rankingData, block);
            }
        }
    }

    public void SaveData(string jsonData, Action<bool, string> result = null)
    {
        onSaveResultCallback = result;
        // The timeout starts before the write; because userDatabaseRef exists only after login, a
        // call before then throws here with the timeout already running.
        coroutineStartWaitSaveTimeout = Timing.RunCoroutine(StartWaitSaveTimeout());
        // SetRawJsonValueAsync replaces the whole users/<UserId> node with jsonData, so the
        // LastLoadTime child is overwritten unless jsonData carries it.
        userDatabaseRef.SetRawJsonValueAsync(jsonData).ContinueWith(task =>
        {
            if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
            {
                // The save moment in UTC ticks is stored locally for GetLastSaveTime and returned
                // as the success message.
                string nowTimeStr = DateTime.UtcNow.Ticks.ToString();
                PlayerPrefs.SetString(KEY_LAST_SAVE_TIME, nowTimeStr);
                OnSaveResult(true, nowTimeStr);
            }
            else
            {
                OnSaveResult(false, null);
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    public void SaveLastLoadTime(long tick, Action<bool> result)
    {
        // Writes only users/<UserId>/LastLoadTime, with no timeout of its own; result must not be
        // null, as it is called directly.
        lastLoadTimeDatabaseRef.SetValueAsync(tick).ContinueWith(task =>
        {
            if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
            {
                result(true);
            }
            else
            {
                result(false);
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    public void LoadData(Action<bool, string> result)
    {
        // Reads the whole user node: a missing node gives (false, null), and a failed task gives
        // (false, task.ToString()), not the exception text.
        userDatabaseRef.GetValueAsync().ContinueWith(task =>
        {
            if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
            {
                DataSnapshot data = task.Result;
                if (data.Exists)
                {
                    result(true, data.GetRawJsonValue());
                }
                else
                {
                    result(false, null);
                }
            }
            else
            {
                result(false, task.ToString());
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    public static DateTime GetLastSaveTime()
    {
        long tick = 0;
        // A missing key reads as an empty string, TryParse fails, and the default DateTime with
        // zero ticks is returned; a stored 638000000000000000 becomes that tick count in UTC.
        if (long.TryParse(PlayerPrefs.GetString(KEY_LAST_SAVE_TIME), out tick))
        {
            return new DateTime(tick, DateTimeKind.Utc);
        }
        return new DateTime();
    }

    private void OnLoginResult(bool isSuccess, string msg, ReturnCode returnCode)
    {
        // Killed first, so the timeout cannot report a second outcome after this one.
        Timing.KillCoroutines(coroutineStartWaitLoginTimeout);
        if (isSuccess)
        {
            Debug.Log(msg);
        }
        else
        {
            Debug.LogError(msg);
        }

        if (ZalvanoUtility.IsNullOrDestroyed(onLoginResultCallback))
        {
            Debug.LogWarning("OnLoginResult: 沒有註冊onLoginResultCallback");
        }
        else
        {
            onLoginResultCallback.Invoke(isSuccess, msg, returnCode);
            // Cleared after one call, so a later outcome, such as a late success after Timeout,
            // only logs a warning.
            onLoginResultCallback = null;
        }
    }

    private void OnSaveResult(bool isSuccess, string msg)
    {
        // Like OnLoginResult, but a missing callback is silently skipped.
        Timing.KillCoroutines(coroutineStartWaitSaveTimeout);

        if (!ZalvanoUtility.IsNullOrDestroyed(onSaveResultCallback))
        {
            onSaveResultCallback.Invoke(isSuccess, msg);
            onSaveResultCallback = null;
        }
    }
}

public partial class ZalvanoLoginManager : MonoBehaviour
{
    #region Members

    /// <summary>
    /// Web Client Id
    /// 此證書需要先到Firebase底下設定並將資訊投遞程式
    /// </summary>
    private const string WEB_CLIENT_ID = "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com";
    
    /// <summary>
    /// 現在玩家認證的Google服務所發下來的Token(同一個本機換不同的Google登入也會不同)
    /// </summary>
    private string currentGoogleToken;

    /// <summary>
    /// 是否初始化過Google的登入服務
    /// </summary>
    private bool isGoogleIsInitialized;

    /// <summary>
    /// 自動登入的KEY
    /// </summary>
    private const string KEY_AUTO_LOGIN = "zalvano_enable_auto_login";

    #endregion

    /// <summary>
    /// 初始化Google登入
    /// </summary>
    private void InitGoogleSignIn()
    {
        // Configures GoogleSignIn once per manager instance; later logins reuse that
        // configuration.
        if (!isGoogleIsInitialized)
        {
            isGoogleIsInitialized = true;
            GoogleSignIn.Configuration = new GoogleSignInConfiguration
            {
                WebClientId = WEB_CLIENT_ID,
                RequestIdToken = true
            };
            // RequestIdToken is needed because the ID token, not an access token, becomes the
            // Firebase credential.
            GoogleSignIn.Configuration.UseGameSignIn = false;
            GoogleSignIn.Configuration.RequestIdToken = true;
        }
    }

    /// <summary>
    /// Google認證結果
    /// </summary>
    private void OnGoogleAuthenticationFinished(Task<GoogleSignInUser> task)
    {
        if (task.IsCanceled)
        {
            OnLoginResult(false, "OnGoogleAuthenticationFinished: Canceled", ReturnCode.User_Cancel);
        }
        else if (task.IsFaulted)
        {
            // Only the first inner exception is reported, read as a SignInException for its
            // Status; with no inner exceptions the whole aggregate is logged.
            using (System.Collections.Generic.IEnumerator<System.Exception> enumerator = task.Exception.InnerExceptions.GetEnumerator())
            {
                string result = null;
                if (enumerator.MoveNext())
                {
                    GoogleSignIn.SignInException error = (GoogleSignIn.SignInException)enumerator.Current;
                    result = "OnGoogleAuthenticationFinished: " + error.Status + " " + error.Message;
                }
                else
                {
                    result = "OnGoogleAuthenticationFinished: Exception=" + task.Exception;
                }
                OnLoginResult(false, result, ReturnCode.Google_Error);
            }
        }
        else
        {
            // The token is kept in a field because LoginFirebaseWithGoogleCredential reads it
            // later, after the dependency check, which may be asynchronous.
            currentGoogleToken = task.Result.IdToken;
            InitFirebaseAndLogin();
        }
    }
}

public partial class ZalvanoLoginManager : MonoBehaviour
{
    #region Members 

    /// <summary>
    /// Set as the editor database URL before the app's own configured URL overrides it.
    /// </summary>
    private const string FIREBASE_DATABASE_URL = "https://game-database.example/";

    /// <summary>
    /// 登入認證
    /// </summary>
    private FirebaseAuth auth;

    /// <summary>
    /// Last user seen by OnFirebaseAuthStateChanged; InitializeFirebaseDatabase builds paths from
    /// its UserId.
    /// </summary>
    private FirebaseUser user;

    /// <summary>
    /// 存讀檔DataBase操作
    /// </summary>
    private DatabaseReference userDatabaseRef;

    /// <summary>
    /// 最後讀取時間
    /// </summary>
    private DatabaseReference lastLoadTimeDatabaseRef;

    /// <summary>
    /// 檢查依賴(firebase基礎服務)
    /// </summary>
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    #endregion

    /// <summary>
    /// 初始化firebase登入並進行登入
    /// </summary>
    private void InitFirebaseAndLogin()
    {
        //檢查firebase基礎服務依賴是否正常(本身就是android & ios)
        dependencyStatus = FirebaseApp.CheckDependencies();
        Debug.Log("InitFirebaseAndLogin: dependencyStatus=" + dependencyStatus);
        // When dependencies are not Available, FixDependenciesAsync runs and the status is checked
        // again; only a second Available continues the login.
        if (dependencyStatus != DependencyStatus.Available)
        {
            //修復缺少的依賴
            FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
                {
                    dependencyStatus = FirebaseApp.CheckDependencies();
                    if (dependencyStatus == DependencyStatus.Available)
                    {
                        InitializeFirebaseAuth();
                        LoginFirebaseWithGoogleCredential();
                    }
                    else
                    {
                        OnLoginResult(false, "Could not resolve all Firebase dependencies: " + dependencyStatus, ReturnCode.Firebase_Error);
                    }
                }
                else
                {
                    OnLoginResult(false, 
                        string.Format("FixDependenciesAsync failed: IsCanceled={0}, IsFaulted={1}, Exception={2}",
                            task.IsCanceled, task.IsFaulted, task.Exception), 
                        ReturnCode.Firebase_Error);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        else
        {
            //依賴完整，則初始化Firebase Auth
            InitializeFirebaseAuth();
            LoginFirebaseWithGoogleCredential();
        }
    }

    /// <summary>
    /// 初始化Firebase Auth
    /// </summary>
    private void InitializeFirebaseAuth()
    {
        if (auth == null)
        {
            //初始化Firebase Auth的實例
            auth = FirebaseAuth.DefaultInstance;
            auth.StateChanged += OnFirebaseAuthStateChanged;
        }
        else
        {
            Debug.LogWarning("re InitializeFirebaseAuth");
            // On re-init the handler is detached and the old auth disposed before DefaultInstance
            // is fetched and subscribed again, so the handler is not attached twice.
            auth.StateChanged -= OnFirebaseAuthStateChanged;
            auth.Dispose();
            auth = FirebaseAuth.DefaultInstance;
            auth.StateChanged += OnFirebaseAuthStateChanged;
        }
        // Called by hand once so a user already signed in is picked up at once; the handler
        // ignores its arguments, so null is fine.
        OnFirebaseAuthStateChanged(this, null);
    }

    /// <summary>
    /// 初始化Firebase Database
    /// </summary>
    private void InitializeFirebaseDatabase()
    {
        Debug.Log("InitializeFirebaseDatabase: user.UserId=" + user.UserId);
        FirebaseApp app = FirebaseApp.DefaultInstance;
        // In the editor the constant URL is set first, then replaced by the app options URL when
        // one is configured.
        FirebaseEditorExtensions.SetEditorDatabaseUrl(app, FIREBASE_DATABASE_URL);
        if (app.Options.DatabaseUrl != null)
        {
            FirebaseEditorExtensions.SetEditorDatabaseUrl(app, app.Options.DatabaseUrl);
        }
        // Both references sit under users/<UserId>; LastLoadTime is a child of the node SaveData
        // replaces.
        userDatabaseRef = FirebaseDatabase.DefaultInstance
            .RootReference
            .Child("users")
            .Child(user.UserId);

        lastLoadTimeDatabaseRef = FirebaseDatabase.DefaultInstance
            .RootReference
            .Child("users")
            .Child(user.UserId)
            .Child("LastLoadTime");

        // The only place IsLogined becomes true, after both references exist.
        IsLogined = true;

    }

    void OnDestroy()
    {
        if (auth != null)
        {
            // Detaches the handler so the auth instance no longer calls into a destroyed
            // component.
            auth.StateChanged -= OnFirebaseAuthStateChanged;
            auth = null;
        }
    }

    private void OnFirebaseAuthStateChanged(object sender, EventArgs eventArgs)
    {
        // Users are compared by reference. A change to a non-null user counts as a sign-in, and a
        // change to null logs the earlier user's id before user is replaced.
        if (auth.CurrentUser != user)
        {
            bool signedIn = user != auth.CurrentUser && auth.CurrentUser != null;
            if (!signedIn && user != null)
            {
                Debug.Log("Signed out " + user.UserId);
            }
            user = auth.CurrentUser;
            if (signedIn)
            {
                // The Firebase uid becomes the player id as soon as the auth state reports a new
                // user.
                ZalvanoPlayerData.instance.PlayerID = user.UserId;
                DisplayFirebaseUserInfo(user);
                Debug.Log("  Anonymous: " + user.IsAnonymous);
                Debug.Log("  Email Verified: " + user.IsEmailVerified);
                foreach (Firebase.Auth.IUserInfo userInfo in user.ProviderData)
                {
                    DisplayFirebaseUserInfo(userInfo);
                }
            }
        }
        else
        {
            Debug.LogWarning("OnFirebaseAuthStateChanged: repeat auth");
        }
    }

    private void DisplayFirebaseUserInfo(Firebase.Auth.IUserInfo userInfo)
    {
        Debug.Log("\nDisplay Name: " + userInfo.DisplayName +
                    "\nEmail: " + userInfo.Email +
                    "\nProvider ID: " + userInfo.ProviderId +
                    "\nUser ID: " + userInfo.UserId);
    }

    private void LoginFirebaseWithGoogleCredential()
    {
        // Built from the Google ID token alone; the access token argument is null.
        Credential credential = GoogleAuthProvider.GetCredential(currentGoogleToken, null);

        auth.SignInWithCredentialAsync(credential).ContinueWith(task =>
        {
            if (task.IsCanceled)
            {
                OnLoginResult(false, "SignInWithCredentialAsync was canceled.", ReturnCode.User_Cancel);
                return;
            }

            if (task.IsFaulted)
            {
                OnLoginResult(false, "SignInWithCredentialAsync encountered an error: " + task.Exception, ReturnCode.Firebase_Error);
                return;
            }
            // Runs before the callback so references and IsLogined are ready when the caller
            // reacts; it reads the user field set by the auth state handler.
            InitializeFirebaseDatabase();
            FirebaseUser newUser = task.Result;
            OnLoginResult(true, "Google signed in successfully: UserId=" + newUser.UserId, ReturnCode.Success);
            // Written only after success, which lets CheckGoogleIsLogin try a silent sign-in on
            // the next run.
            PlayerPrefs.SetInt(KEY_AUTO_LOGIN, 1);
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }
}
