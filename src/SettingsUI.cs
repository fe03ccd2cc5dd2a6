/*
 * Runs the settings screen. Start restores three switches from PlayerPrefs, fills the reward,
 * login and version labels, and starts two Timing coroutines: one refreshes the ad cooldown every
 * second, the other reveals the list rows and sizes the scroll content. Click handlers open other
 * panels through UIManager, write PlayerPrefs keys and broadcast EventManager events. Login, cloud
 * load and rewards run as callback chains (OnLoginResult, then OnLoadResult, then
 * OnSaveLastLoadTimeResult), and ad and social rewards end in OnRewardFinish. The interConectUI
 * field holds the waiting panel opened before an async call, and most ending paths close it and
 * clear the field.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using Facebook.Unity;
using CodeStage.AntiCheat.ObscuredTypes;
using MovementEffects;
using Newtonsoft.Json;

/// <summary>
/// Settings panel built on ZalvanoUIBase; its row buttons and switches call the public OnClick
/// handlers below.
/// </summary>
public class SettingsUI : ZalvanoUIBase
{
    /// <summary>
    /// Public PlayerPrefs keys. The MOONMOON, NOTIFICATION and GESTURE keys hold 1 for on and 0 for
    /// off, and Start reads them with a default of 1.
    /// </summary>
    public const string KEY_SETTINGS_VOLUME_BGM = "zalvano_settings_volume_bgm";
    public const string KEY_SETTINGS_VOLUME_SOUND = "zalvano_settings_volume_sound";
    public const string KEY_SETTINGS_MOONMOON = "zalvano_settings_moonmoon";
    public const string KEY_SETTINGS_NOTIFICATION = "zalvano_settings_notification";
    public const string KEY_SETTINGS_GESTURE = "zalvano_settings_gesture";

    /// <summary>
    /// Localization keys resolved through LocalizationManager when the delete dialog opens and when
    /// Start caches the cooldown format.
    /// </summary>
    const string SETTINGSUI_DELETE_DATA = "SETTINGSUI_DELETE_DATA";
    const string SETTINGSUI_DELETE_DATA_CONFIRM = "SETTINGSUI_DELETE_DATA_CONFIRM";
    const string SETTINGSUI_ADS_WATCH = "SETTINGSUI_ADS_WATCH";
    const string SETTINGSUI_ADS_COOLDOWN = "SETTINGSUI_ADS_COOLDOWN";

    /// <summary>
    /// Sound clip played when the reward popup is dismissed in OnClickGetReward.
    /// </summary>
    const string SOUNDFX_BTN_SOUND_GET_REWARD = "lvup_general";

    /// <summary>
    /// Full-panel button that EnableBlocker moves to the top or bottom of its siblings.
    /// </summary>
    public Button imageBg;

    public RectTransform content;

    /// <summary>
    /// Reward popup. textGetRewardViolet shows the amount as "x N".
    /// </summary>
    public GameObject uiGetReward;
    public Text textGetRewardViolet;

    public SettingsToggleSlider toggleSliderMoonMoon;
    public SettingsToggleSlider toggleSliderNotification;
    public SettingsToggleSlider toggleSliderGesture;

    public Image itemAds;
    public GameObject goWatchAds;
    public GameObject goCooldown;
    public Text textCooldown;

    public LocalizationText textFbLogin;
    public GameObject textFbNotLogin;
    public GameObject textLike;
    public GameObject textNotLike;

    public GameObject textCheater;

    public Text textVersion;

    public GameObject imageTip;

    /// <summary>
    /// Waiting panel opened before a login, load or ad call. It is kept here so the callback that
    /// finishes the call can close it, and it is null when none is open.
    /// </summary>
    private InterConectUI interConectUI;

    /// <summary>
    /// Cooldown format string with hour, minute and second slots, looked up once in Start so the
    /// per-second coroutine does not query LocalizationManager on every tick.
    /// </summary>
    private string tmpAdsCooldown;

    /// <summary>
    /// Handles that OnDestroy uses to stop both coroutines started in Start.
    /// </summary>
    private MovementEffects.CoroutineHandle coroutineHandleSetup;
    private MovementEffects.CoroutineHandle coroutineHandleSetCooldown;

    public Text textCompensationGet;
    public Text textCompensationNotGet;

    void Start()
    {
        // With the default of 1, all three switches start on before the player has ever changed
        // them.
        toggleSliderMoonMoon.Setup(PlayerPrefs.GetInt(KEY_SETTINGS_MOONMOON, 1));
        toggleSliderNotification.Setup(PlayerPrefs.GetInt(KEY_SETTINGS_NOTIFICATION, 1));
        toggleSliderGesture.Setup(PlayerPrefs.GetInt(KEY_SETTINGS_GESTURE, 1));

        tmpAdsCooldown = LocalizationManager.instance.GetString(SETTINGSUI_ADS_COOLDOWN);
        SetupRewardFBLogin();
        SetupRewardFBLike();

        if (ZalvanoPlayerData.instance.IsCheater)
        {
            textCheater.SetActive(true);
        }

        // The player ID is added to the version line only when one exists.
        if (string.IsNullOrEmpty(ZalvanoPlayerData.instance.PlayerID))
        {
            textVersion.text = string.Format("Ver : {0}", Application.version);
        }
        else
        {
            textVersion.text = string.Format("ID : {0}   Ver : {1}", ZalvanoPlayerData.instance.PlayerID, Application.version);
        }

        this.coroutineHandleSetCooldown = Timing.RunCoroutine(this.StartSetCooldown());
        this.coroutineHandleSetup = Timing.RunCoroutine(this.StartSetup());
        // The tip badge shows only when TipManager reports that an ad reward is available.
        imageTip.SetActive(TipManager.instance.CheckAdsRewardTime());


        // Same three-way test as OnClickItem_compensation_reward: already claimed, then below
        // level 20, then eligible but unclaimed. Keep the two in step so the label matches what a
        // click does.
        if (ZalvanoPlayerData.instance.CompensationReward_201808)
        {
            textCompensationGet.gameObject.SetActive(true);
            textCompensationNotGet.gameObject.SetActive(false);
        }
        else if (ZalvanoPlayerData.instance.GetCurrentCharacterData().Level < 20)
        {
            textCompensationGet.gameObject.SetActive(false);
            textCompensationNotGet.gameObject.SetActive(true);
            textCompensationNotGet.text = LocalizationManager.instance.GetString("UI_HAPPY_NEW_YEAR_LV_MSG");
        }
        else
        {
            textCompensationGet.gameObject.SetActive(false);
            textCompensationNotGet.gameObject.SetActive(true);
            textCompensationNotGet.text = LocalizationManager.instance.GetString("UI_HAPPY_NEW_YEAR_LV_MSG2");
        }
    }

    /// <summary>
    /// Timing coroutines run apart from this component's lifetime. Without these kills, the endless
    /// cooldown loop would keep writing to destroyed UI objects.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        Timing.KillCoroutines(this.coroutineHandleSetup);
        Timing.KillCoroutines(this.coroutineHandleSetCooldown);
    }

    /// <summary>
    /// Endless loop that switches the ad row between its "watch" and "cooldown" states once per
    /// second.
    /// </summary>
    IEnumerator<float> StartSetCooldown()
    {
        while (true)
        {
            // Remaining time equals the cooldown hours minus the ticks elapsed since
            // LastAdsRewardTime, both in UTC. For example, if the cooldown were 4 hours and the
            // last reward came 1h30m ago, ts would be 2:30:00 and the row would show the
            // countdown.
            TimeSpan ts = new TimeSpan(AdsManager.ADS_COOLDOWN_HOUR, 0, 0) - new TimeSpan(DateTime.UtcNow.Ticks - ZalvanoPlayerData.instance.LastAdsRewardTime);

            if (ts.Ticks > 0)
            {
                goWatchAds.SetActive(false);
                goCooldown.SetActive(true);
                // Turning off raycasts makes the ad item ignore taps while the cooldown runs.
                itemAds.raycastTarget = false;

                // Only the Hours, Minutes and Seconds parts are shown, so any whole days in ts do
                // not appear.
                textCooldown.text = string.Format(tmpAdsCooldown, ts.Hours, ts.Minutes, ts.Seconds);
            }
            else
            {
                goWatchAds.SetActive(true);
                goCooldown.SetActive(false);
                itemAds.raycastTarget = true;
            }

            yield return Timing.WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Activates the content rows one per frame, counts the ones it shows, then sets the scroll
    /// content height.
    /// </summary>
    IEnumerator<float> StartSetup()
    {
        int childCount = content.childCount;
        int enabledChildCount = 1;      // 最後一個padding佔了一個
        for (int i = 0; i < childCount; ++i)
        {
            GameObject go = content.GetChild(i).gameObject;

            // The "item_web_gamer" row appears only when the language is Chinese_TW.
            bool isHiddenWebGamer = LocalizationManager.instance.CurrentLanguage != Language.Chinese_TW
                && go.name == "item_web_gamer";

            // Rows whose name contains "debug", and the web gamer row outside Chinese_TW, are not
            // activated and are not counted toward the height.
            if (!isHiddenWebGamer && !go.name.Contains("debug"))
            {
                go.SetActive(true);
                enabledChildCount++;
            }

            yield return Timing.WaitForOneFrame;
        }

        // Each counted row, padding included, takes 97 units of height at a fixed width of 570.
        // For example, ten shown rows give a count of 11 and a height of 1067.
        content.sizeDelta = new Vector2(570f, 97f * enabledChildCount);
    }

    public void OnClickItem_0()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        UIManager.instance.OpenUI<SettingsVolumeUI>("UI/ui_settings_volume");
    }

    /// <summary>
    /// When logged in, asks for confirmation before logging out. Otherwise it opens the login
    /// panel, whose callback opens the waiting panel and starts the login with OnLoginResult as its
    /// callback.
    /// </summary>
    public void OnClickItem_1()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        if (ZalvanoLoginManager.instance.IsLogined)
        {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui) {
                ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_FB_LOGOUT", true), null, delegate () {
                    ZalvanoLoginManager.instance.Logout();
                    // Refresh the login labels so they show the logged-out state.
                    SetupRewardFBLogin();
                }, delegate () { });
            });
        }
        else {
            UIManager.instance.OpenUI<SettingsLoginUI>("UI/ui_settings_login", delegate (SettingsLoginUI ui) {
                ui.Setup(delegate () {
                    UIManager.instance.OpenUI<InterConectUI>("UI/ui_inter_conect", delegate (InterConectUI ui2) {
                        this.interConectUI = ui2;
                        ZalvanoLoginManager.instance.LoginFirebaseWithGoogle(OnLoginResult);
                    });
                });
            });
        }
    }

    /// <summary>
    /// On success it pays the first-login reward once, then opens a new waiting panel and loads
    /// cloud data into OnLoadResult. On failure it shows a cancel or failure message that includes
    /// the numeric return code.
    /// </summary>
    private void OnLoginResult(bool isSuccess, string msg, ZalvanoLoginManager.ReturnCode returnCode)
    {
        if (isSuccess)
        {
            if (ZalvanoPlayerData.instance.IsRewardFBLogin == false)
            {
                // The flag is set before the reward is paid, so later logins take the else branch
                // and pay nothing.
                ZalvanoPlayerData.instance.IsRewardFBLogin = true;
                // 100 violet, saved locally only, because isNeedCloudSave is false. OnRewardFinish
                // also closes the current waiting panel before the next one opens.
                OnRewardFinish(true, 100, false);
            }
            else
            {
                OnRewardFinish(false, 0, false);
            }
            SetupRewardFBLogin();
            // A fresh waiting panel covers the cloud load, and OnLoadResult is responsible for
            // closing it.
            UIManager.instance.OpenUI<InterConectUI>("UI/ui_inter_conect", delegate (InterConectUI ui2) {
                this.interConectUI = ui2;
                ZalvanoLoginManager.instance.LoadData(this.OnLoadResult);
            });
        }
        else
        {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui) {
                Debug.LogError(msg);

                string msgFormat;
                if (returnCode == ZalvanoLoginManager.ReturnCode.User_Cancel)
                {
                    msgFormat = LocalizationManager.instance.GetString("SETTINGSUI_USER_CANCEL");
                }
                else
                {
                    msgFormat = LocalizationManager.instance.GetString("SETTINGSUI_LOGIN_FAILDED", true);
                }
                ui.Setup(string.Format(msgFormat, (int)returnCode), null, null, null);

                // A failed reward only logs "0" to analytics and closes the waiting panel.
                OnRewardFinish(false, 0, false);
            });
        }
    }

    /// <summary>
    /// msg carries the cloud save JSON when isSuccess is true. The method rejects loads within 24
    /// hours of the last one, ignores cloud data whose level is not above the local one, and
    /// otherwise asks before replacing local data.
    /// </summary>
    private void OnLoadResult(bool isSuccess, string msg)
    {
        if (isSuccess)
        {
            ZalvanoPlayerData tmpData = null;
            try
            {
                tmpData = JsonConvert.DeserializeObject<ZalvanoPlayerData>(msg);
            }
            catch
            {
                Debug.LogError("SaveDataAndQuit: Parse save text failed");
                // A parse failure is routed through the failure branch, which closes the waiting
                // panel.
                OnLoadResult(false, msg);
                return;
            }
            TimeSpan ts = DateTime.UtcNow - tmpData.GetLastLoadTime();
            // Example: a last load at 10:00 UTC and a current time of 20:00 give TotalHours 10, so
            // the load is blocked until 10:00 the next day, shown in local time.
            if (ts.TotalHours < 24)
            {
                Debug.LogError("進行雲端讀檔後24小時內無法再次讀檔: TotalHours=" + ts.TotalHours);
                UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui) {
                    DateTime loadTime = tmpData.GetLastLoadTime();
                    DateTime cooldownTime = loadTime + new TimeSpan(24, 0, 0);
                    ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_LOAD_COOLDOWN_TITLE"), LocalizationManager.instance.GetString("SETTINGSUI_LOAD_COOLDOWN", true) + cooldownTime.ToLocalTime().ToString());
                    if (this.interConectUI != null)
                    {
                        this.interConectUI.OnClickCloseBtn();
                        this.interConectUI = null;
                    }
                });
                return;
            }

            // Cloud data at the same or a lower level is discarded without a message, and only the
            // waiting panel is closed.
            if (tmpData.GetCurrentCharacterData().Level <= ZalvanoPlayerData.instance.GetCurrentCharacterData().Level)
            {
                if (this.interConectUI != null)
                {
                    this.interConectUI.OnClickCloseBtn();
                    this.interConectUI = null;
                }
            }
            else
            {
                UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui) {
                    string tmpTitle = string.Format(LocalizationManager.instance.GetString("SETTINGSUI_REVERT_SAVE", true), tmpData.GetCurrentCharacterData().Level);
                    string tmpDes = LocalizationManager.instance.GetString("SETTINGSUI_REVERT_SAVE_DES");

                    // Yes stamps the load time into the cloud copy and sends it to the server. No
                    // closes the waiting panel and keeps local data.
                    ui.Setup(tmpTitle, tmpDes, delegate () {
                        // 記錄雲端讀檔時間
                        tmpData.LastLoadTime = DateTime.UtcNow.Ticks;

                        // The serialized data is kept in a field because the SaveLastLoadTime
                        // callback returns only a bool.
                        this.loadResultMsg = JsonConvert.SerializeObject(tmpData);
                        ZalvanoLoginManager.instance.SaveLastLoadTime(tmpData.LastLoadTime, OnSaveLastLoadTimeResult);
                    }, delegate () {
                        if (this.interConectUI != null)
                        {
                            this.interConectUI.OnClickCloseBtn();
                            this.interConectUI = null;
                        }
                    });
                });
            }
        }
        else
        {
            if (this.interConectUI != null)
            {
                this.interConectUI.OnClickCloseBtn();
                this.interConectUI = null;
            }
        }
    }
    /// <summary>
    /// Stamped cloud data held between the confirmation and OnSaveLastLoadTimeResult.
    /// </summary>
    private string loadResultMsg;
    /// <summary>
    /// On success, hands the stamped data to SaveDataAndQuit. On failure, clears the held data and
    /// reuses OnLoadResult's failure branch to close the waiting panel.
    /// </summary>
    private void OnSaveLastLoadTimeResult(bool isSuccess)
    {
        if (isSuccess)
        {
            ZalvanoPlayerData.SaveDataAndQuit(this.loadResultMsg);
        }
        else
        {
            Debug.LogError("OnSaveLastLoadTimeResult: fail");
            this.loadResultMsg = null;
            OnLoadResult(false, null);
        }
    }

    /// <summary>
    /// The save panel needs a login. If the player is not logged in, a Yes on the prompt starts the
    /// same login flow as OnClickItem_1.
    /// </summary>
    public void OnClickItem_2()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        if (ZalvanoLoginManager.instance.IsLogined)
        {
            UIManager.instance.OpenUI<SettingsSaveUI>("UI/ui_settings_save");
        }
        else {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui) {
                ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_NEED_LOGIN", true), null, delegate() { // yes
                    OnClickItem_1();
                }, delegate () { // no
                });
            });
        }
    }

    /// <summary>
    /// Language change is refused while either realm index is anything other than -1 or ranking is
    /// active. No click sound plays in that case.
    /// </summary>
    public void OnClickItem_3()
    {
        // 選角或魂境, 離開榜單後可以修改
        if (ZalvanoPlayerData.instance.SelectRealmIdx != -1 || ZalvanoPlayerData.instance.SelectGodRealmIdx != -1 || RankingManager.instance.isActive)
        {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui) {
                ui.Setup(string.Empty, LocalizationManager.instance.GetString("UI_LANGUAGE_CANT_CHANGE"));
            });
            return;
        }

        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        UIManager.instance.OpenUI<LanguageUI>("UI/ui_language");
    }

    /// <summary>
    /// Switch handlers receive the switch and its new state. The switch argument is not used, and
    /// the state is stored as 1 or 0.
    /// </summary>
    public void OnClickItem_4(SettingsToggleSlider toggleSilder, bool enable)
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        int enableValue = 0;
        if (enable)
        {
            enableValue = 1;
        }

        PlayerPrefs.SetInt(KEY_SETTINGS_MOONMOON, enableValue);
        // Broadcasts the new state, with false as the second argument, to listeners of
        // SettingsEnableMoonMoon.
        EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, new object[] { enable, false });
    }

    public void OnClickItem_5(SettingsToggleSlider toggleSilder, bool enable)
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        int enableValue = 0;
        if (enable)
        {
            enableValue = 1;
        }

        // The notification switch is only persisted, and no event is sent.
        PlayerPrefs.SetInt(KEY_SETTINGS_NOTIFICATION, enableValue);
    }

    public void OnClickItem_6(SettingsToggleSlider toggleSilder, bool enable)
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        int enableValue = 0;
        if (enable)
        {
            enableValue = 1;
        }

        PlayerPrefs.SetInt(KEY_SETTINGS_GESTURE, enableValue);
        EventManager.instance.SendEvent(EventManager.EventID.SettingsGesture, new object[] { enable } );
    }

    /// <summary>
    /// Opens the external page and pays 50 violet the first time only. The flag is set before
    /// payment, and the like labels are refreshed.
    /// </summary>
    public void OnClickItem_7()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        Application.OpenURL("https://www.facebook.com/EternalZalvano/");

        if (ZalvanoPlayerData.instance.IsRewardFBLike == false)
        {
            ZalvanoPlayerData.instance.IsRewardFBLike = true;
            SetupRewardFBLike();
            OnRewardFinish(true, 50, false);
        }
    }

    /// <summary>
    /// Players below level 10 get a message instead. Otherwise a waiting panel opens, and either
    /// the ad is skipped or it is shown with OnAdFinish as its callback.
    /// </summary>
    public void OnClickItem_Ads()
    {
        if (ZalvanoPlayerData.instance.GetCurrentCharacterData().Level < 10)
        {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui) {
                ui.Setup(LocalizationManager.instance.GetString("UI_SETTING_ADS_LV_MSG2"));
            });
        }
        else
        {
            UIManager.instance.OpenUI<InterConectUI>("UI/ui_inter_conect", delegate (InterConectUI ui) {
                this.interConectUI = ui;

                if (ZalvanoPlayerData.instance.CanSkipAd)
                {
                    // In the skip path this method stamps the reward time itself, which restarts
                    // the countdown shown by StartSetCooldown.
                    ZalvanoPlayerData.instance.LastAdsRewardTime = DateTime.UtcNow.Ticks;
                    OnRewardFinish(true, 50, true);
                }
                else
                {
                    AdsManager.instance.ShowAd(OnAdFinish, true);
                }

                // The tip badge and the settings-button tip are cleared whichever path runs.
                imageTip.SetActive(false);
                EventManager.instance.SendEvent(EventManager.EventID.TipAds, TipManager.TipLocation.BTN_SETTING, TipManager.TipType.red, false);
            });
        }
    }

    private void OnAdFinish(bool isSuccess)
    {
        OnRewardFinish(isSuccess, 50, true);
    }

    /// <summary>
    /// On success it adds violet, saves to PlayerPrefs, and saves to the cloud only when logged in
    /// and isNeedCloudSave is true. It then shows the popup and logs the amount. On failure it logs
    /// "0". Both cases close the waiting panel.
    /// </summary>
    private void OnRewardFinish(bool isSuccess, ObscuredInt violet, bool isNeedCloudSave)
    {
        Debug.Log("OnRewardFinish: isSuccess=" + isSuccess);

        if (isSuccess)
        {
            ZalvanoPlayerData.instance.Violet += violet;
            // SaveToPlayerPrefs(true) returns the full save string that the cloud save sends.
            string fullString = ZalvanoPlayerData.SaveToPlayerPrefs(true);
            if (ZalvanoLoginManager.instance.IsLogined && isNeedCloudSave)
            {
                ZalvanoLoginManager.instance.SaveData(fullString);
            }

            textGetRewardViolet.text = "x " + violet;
            uiGetReward.SetActive(true);
            // Moving the popup to the last sibling draws it above the other rows.
            uiGetReward.transform.SetAsLastSibling();

            ZalvanoAnalyticsManager.LogAdsReward(violet.ToString());
        }
        else
        {
            ZalvanoAnalyticsManager.LogAdsReward("0");
        }

        if (this.interConectUI != null)
        {
            this.interConectUI.OnClickCloseBtn();
            this.interConectUI = null;
        }
    }

    public void OnClickGetReward()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_GET_REWARD);

        uiGetReward.SetActive(false);
    }

    public void OnClickItem_8()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        Application.OpenURL("http://studio-site.example/privacy-policy");
    }

    public void OnClickItem_web_gamer()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        Application.OpenURL("https://forum.gamer.com.tw/A.php?bsn=31094");
    }

    /// <summary>
    /// One-time grant of 2000 violet for level 20 and above. The flag is set first, the data is
    /// saved locally only, and the labels are flipped to the claimed state that Start would show.
    /// </summary>
    public void OnClickItem_compensation_reward()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        if (ZalvanoPlayerData.instance.CompensationReward_201808)
        {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui) {
                ui.Setup(LocalizationManager.instance.GetString("COMPENSATION_LV_GOT"));
            });
        }
        else if(ZalvanoPlayerData.instance.GetCurrentCharacterData().Level < 20)
        {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui) {
                ui.Setup(LocalizationManager.instance.GetString("COMPENSATION_LV_LIMIT"));
            });
        }
        else
        {
            ZalvanoPlayerData.instance.CompensationReward_201808 = true;
            ObscuredUInt reward = 2000;
            ZalvanoPlayerData.instance.Violet += reward;
            ZalvanoPlayerData.SaveToPlayerPrefs(false);

            textCompensationGet.gameObject.SetActive(true);
            textCompensationNotGet.gameObject.SetActive(false);

            textGetRewardViolet.text = "x 2000";
            uiGetReward.SetActive(true);
            uiGetReward.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Four label states: logged in and rewarded shows the "already" text; logged in and not
    /// rewarded hides both; logged out and rewarded shows the re-login text; logged out and not
    /// rewarded shows the not-logged-in label.
    /// </summary>
    private void SetupRewardFBLogin()
    {
        if (ZalvanoLoginManager.instance.IsLogined)
        {
            if (ZalvanoPlayerData.instance.IsRewardFBLogin)
            {
                textFbLogin.text = LocalizationManager.instance.GetString("SETTINGSUI_ALREADY_LOGIN");
                textFbLogin.gameObject.SetActive(true);
                textFbNotLogin.SetActive(false);
            }
            else
            {
                textFbLogin.gameObject.SetActive(false);
                textFbNotLogin.SetActive(false);
            }
        }
        else
        {
            if (ZalvanoPlayerData.instance.IsRewardFBLogin)
            {
                textFbLogin.text = LocalizationManager.instance.GetString("SETTINGSUI_RELOGIN");
                textFbLogin.gameObject.SetActive(true);
                textFbNotLogin.SetActive(false);
            }
            else
            {
                textFbLogin.gameObject.SetActive(false);
                textFbNotLogin.SetActive(true);
            }
        }
    }

    private void SetupRewardFBLike()
    {
        if (ZalvanoPlayerData.instance.IsRewardFBLike)
        {
            textLike.SetActive(true);
            textNotLike.SetActive(false);
        }
        else {
            textLike.SetActive(false);
            textNotLike.SetActive(true);
        }
    }

    /// <summary>
    /// When enabled, the background button is made non-interactable and moved to the last sibling
    /// so it draws over the rows. When disabled, it returns to the first sibling.
    /// </summary>
    void EnableBlocker(bool enable)
    {
        if (enable)
        {
            imageBg.interactable = false;
            imageBg.transform.SetAsLastSibling();
        }
        else
        {
            imageBg.interactable = true;
            imageBg.transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Refills BP to BP_MAX for violet. The cost is the missing BP times bpRecovberCost.y,
    /// truncated to an int. For example, BP 3 of 10 with y of 5 gives needBp 7 and a cost of 35.
    /// </summary>
    public void onClickItem_recover_bp()
    {
        if (ZalvanoPlayerData.instance.BP < ZalvanoPlayerData.instance.BP_MAX)
        {
            int needBp = ZalvanoPlayerData.instance.BP_MAX - ZalvanoPlayerData.instance.BP;
            // The violet amount window is shown while the cost panel is open and hidden again on
            // purchase or cancel.
            EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, new object[] { true });
            UIManager.instance.OpenUI<CommonCostInfoUI>("UI/ui_commonCostInfo", delegate (CommonCostInfoUI ui)
            {
                Vector2 BpRecovberCost = ZalvanoDefineScriptableObject.instance.bpRecovberCost;
                // canBuy is computed once when the panel opens, and the Yes button is disabled
                // when the player cannot afford the cost.
                bool canBuy = false;
                if ((long)ZalvanoPlayerData.instance.Violet >= (int)(needBp * ZalvanoDefineScriptableObject.instance.bpRecovberCost.y)) 
                {
                    canBuy = true;
                }
                string des = string.Format(LocalizationManager.instance.GetString("UI_SETTING_RECOVER_BP_DESC", true), (needBp * BpRecovberCost.y).ToString(), needBp);
                ui.YesBtn.interactable = canBuy;
                ui.Setup(string.Empty, des, delegate () {
                    if (canBuy)
                    {
                        ZalvanoPlayerData.instance.Violet -= (int)(needBp * ZalvanoDefineScriptableObject.instance.bpRecovberCost.y);
                        // The recovery time is reset to now along with the refill.
                        ZalvanoPlayerData.instance.BpRecoverTime = ZalvanoPlayerData.GetUnixTimeNow;
                        ZalvanoPlayerData.instance.BP = ZalvanoPlayerData.instance.BP_MAX;
                        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, new object[] { false });
                        EventManager.instance.SendEvent(EventManager.EventID.HomeTopUpdateBp);
                        UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui2) {
                            ui2.Setup(LocalizationManager.instance.GetString("UI_SETTING_RECOVER_BP_DONE"));
                        });
                    }
                    else
                    {
                        ui.YesBtn.interactable = false;
                    }
                }, delegate () {
                    EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, new object[] { false });
                });
            });
        }
        else
        {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui) {
                ui.Setup(LocalizationManager.instance.GetString("UI_SETTING_RECOVER_BP_MAX"));
            });
        }
    }

    /// <summary>
    /// After confirmation, resets all PlayerPrefs data, saves the reset state and quits the
    /// application.
    /// </summary>
    public void OnClickItem_9()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui) {
            ui.Setup(LocalizationManager.instance.GetString(SETTINGSUI_DELETE_DATA), LocalizationManager.instance.GetString(SETTINGSUI_DELETE_DATA_CONFIRM), delegate () { // yes
                ZalvanoPlayerData.ResetPlayerPrefs();
                ZalvanoPlayerData.SaveToPlayerPrefs(false);
                Application.Quit();
            }, delegate () { // no
                Debug.Log("delete data: cancel");
            });
        });
    }

    /// <summary>
    /// Grants the contents of every pending shop ID in ListRestoration. If the partner ID parses as
    /// an int and that partner has a PartnerAuto skill, it also turns the MoonMoon feature on,
    /// selects that partner and marks the matching tutorials done.
    /// </summary>
    public void OnClickItem_10()
    {
        ShopTable tableShop = TableManager.instance.GetLoadedTable<ShopTable>("shop");
        Dictionary<int, PartnerData> dicTablePartner = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData;

        foreach(string s in ZalvanoPlayerData.instance.ListRestoration)
        {
            Debug.LogError(s);
            ShopData sd = tableShop.GetShopData(s);
            if (sd != null)
            {
                IAPManager.instance.AddItem(sd.item_0);
                IAPManager.instance.AddPartner(sd.partner_0);
                IAPManager.instance.AddWeapon(sd.weapon_0);
                int tmpID = 0;
                // A partner_0 that is not an integer skips the partner lookup, and the item,
                // partner and weapon grants above still apply.
                if (int.TryParse(sd.partner_0, out tmpID))
                {
                    PartnerData tmpPartnerData = null;
                    if (dicTablePartner.TryGetValue(tmpID, out tmpPartnerData))
                    {
                        if (tmpPartnerData.skill1type == PartnerSkillType.PartnerAuto || tmpPartnerData.skill2type == PartnerSkillType.PartnerAuto)
                        {
                            ZalvanoPlayerData.instance.MoonMoon = true;
                            ZalvanoPlayerData.instance.CurrentPartnerID = tmpID;
                            // The same PlayerPrefs key the MoonMoon switch writes is set here, so
                            // the switch reads as on the next time the panel opens.
                            PlayerPrefs.SetInt(KEY_SETTINGS_MOONMOON, 1);
                            EventManager.instance.SendEvent(EventManager.EventID.SetCurrentPartner);
                            EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, new object[] { true, false });
                            EventManager.instance.SendEvent(EventManager.EventID.UpdatePartnerSkillBuff);
                            UIManager.instance.OpenUI<SkillUnlockUI>("UI/ui_skillunlock", delegate (SkillUnlockUI ui)
                            {
                                ui.Setup(tmpPartnerData, true);
                            }, UIManager.TransferEffect.NONE);
                            TutorialManager.instance.SaveTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON);
                            TutorialManager.instance.SaveTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON2);
                        }
                    }
                    else
                    {
                        Debug.LogError("PartnerTable找不到partner_0資料");
                    }
                }
            }
            else
            {
                Debug.LogError("OnClickItem_10: shopid=" + s);
            }
        }
        // The list is cleared and saved after the loop, so each pending entry is granted only
        // once.
        ZalvanoPlayerData.instance.ListRestoration.Clear();

        ZalvanoPlayerData.SaveToPlayerPrefs(false);
    }

    /// <summary>
    /// Plays the click sound, then lets the base class close the panel.
    /// </summary>
    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        base.OnClickCloseBtn();
    }
}
