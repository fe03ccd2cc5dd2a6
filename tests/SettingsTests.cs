/*
 * Drives the settings screen and its sub-screens through the engine host: stored switches and
 * volumes, sign-in with its first-time reward, cloud save and load with their 24-hour rule,
 * rewarded ads with their 6-hour cooldown, rewards, BP recovery, data deletion and language
 * change. The outcomes of sign-in, ads and the network are chosen by the GAME_SIGNIN,
 * GAME_AD_RESULT and GAME_NETWORK environment variables, set in the constructor and cleared in
 * Dispose so one test's choice does not reach the next. Handlers that may start database work run
 * through EngineHost.Call, and each test then waits on frames for the dialog or overlay that ends
 * its flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// Settings, cloud save, sign-in, rewarded ads and language.
public class SettingsTests : GameTestBase {
    /// <summary>
    /// Resource path the settings prefab is opened from.
    /// </summary>
    const string PATH_SETTINGS = "UI/ui_settings";

    public SettingsTests() {
        // Default outcomes: sign-in succeeds and an ad finishes; tests that need another outcome
        // overwrite these before opening any screen.
        Environment.SetEnvironmentVariable("GAME_SIGNIN", "ok");
        Environment.SetEnvironmentVariable("GAME_AD_RESULT", "finished");
        // A null value removes the variable, which leaves the network on.
        Environment.SetEnvironmentVariable("GAME_NETWORK", null);
    }

    public override void Dispose() {
        Environment.SetEnvironmentVariable("GAME_SIGNIN", null);
        Environment.SetEnvironmentVariable("GAME_AD_RESULT", null);
        Environment.SetEnvironmentVariable("GAME_NETWORK", null);
        base.Dispose();
    }

    #region helpers
    // runs frames until every connecting overlay has closed
    static void WaitOverlay() {
        // Returns only when no InterConectUI is left under the UI parent, within the base class's
        // 600-frame limit.
        Frames(() => Last<InterConectUI>() == null);
    }

    // an item of the settings list by name
    static GameObject Item(SettingsUI settings, string name) {
        // Matches the child's object name exactly, inactive children included; no match returns
        // null, so a wrong name fails at the first activeSelf read.
        for (int i = 0; i < settings.content.childCount; i++) {
            if (settings.content.GetChild(i).name == name) {
                return settings.content.GetChild(i).gameObject;
            }
        }
        return null;
    }

    // answers the newest message dialog (its handlers may start database tasks)
    static CommonInfoUI Answer(bool yes) {
        // The dialog is taken before the click, so the answered one is returned even if the answer
        // opens another.
        CommonInfoUI dialog = Last<CommonInfoUI>();
        // The click runs inside the engine host, where the database tasks its handler may start
        // belong.
        EngineHost.Call(() => {
            if (yes) {
                dialog.OnClickYesBtn();
            } else {
                dialog.OnClickNoBtn();
            }
        });
        return dialog;
    }

    // the settings item: sign-in prompt, then Google and Firebase sign-in and the cloud save check
    static void SignInFromSettings(SettingsUI settings) {
        // Item 1 opens the sign-in prompt when signed out; when signed in it asks to sign out
        // instead.
        EngineHost.Call(() => settings.OnClickItem_1());
        SettingsLoginUI login = Last<SettingsLoginUI>();
        EngineHost.Call(() => login.OnClickLoginBtn());
        // done when a dialog asks or tells something, or the overlay has closed
        Frames(() => Last<CommonInfoUI>() != null || Last<InterConectUI>() == null);
    }

    static void SignIn() {
        bool done = false;
        // Signs in through the login manager directly, without the settings screen.
        EngineHost.Call(() => ZalvanoLoginManager.instance.LoginFirebaseWithGoogle((ok, msg, code) => done = true));
        Frames(() => done);
        Assert.True(ZalvanoLoginManager.instance.IsLogined);
    }

    // stores the player's data with the given level and last load time as the cloud save
    static void PutCloudSave(int level, DateTime lastLoad) {
        // The cloud copy starts from the device's current save, so it differs from it only in the
        // level and the last load time set below.
        string json = ZalvanoPlayerData.SaveToPlayerPrefs();
        ZalvanoPlayerData data = JsonConvert.DeserializeObject<ZalvanoPlayerData>(json);
        data.GetCurrentCharacterData().Level = level;
        // A tick count of UTC time; tick 0 is a load far more than 24 hours in the past.
        data.LastLoadTime = lastLoad.Ticks;
        bool done = false;
        EngineHost.Call(() => ZalvanoLoginManager.instance.SaveData(JsonConvert.SerializeObject(data), (ok, msg) => done = ok));
        // done is set only by a successful save, so a failed save runs into the frame limit and
        // fails the test.
        Frames(() => done);
    }

    static string LoadCloudSave() {
        string cloud = null;
        bool done = false;
        // msg carries the cloud JSON and is returned whatever the outcome.
        EngineHost.Call(() => ZalvanoLoginManager.instance.LoadData((ok, msg) => { cloud = msg; done = true; }));
        Frames(() => done);
        return cloud;
    }

    SettingsUI OpenSettings() {
        SettingsUI settings = Open<SettingsUI>(PATH_SETTINGS);
        // Thirty frames let the screen's startup work finish before tests read it.
        Frames(30);
        return settings;
    }

    SettingsSaveUI OpenSaveScreen(SettingsUI settings) {
        // Item 2 opens the cloud save screen; two frames let it fill its last-save text.
        EngineHost.Call(() => settings.OnClickItem_2());
        SettingsSaveUI save = Last<SettingsSaveUI>();
        Frames(2);
        return save;
    }

    // the ad item: waits until the overlay has closed and returns the violet granted
    static long WatchAd(SettingsUI settings) {
        // The violet difference before and after the ad is the reward, 0 when nothing is granted.
        long before = Player.Violet;
        EngineHost.Call(() => settings.OnClickItem_Ads());
        WaitOverlay();
        return Player.Violet - before;
    }
    #endregion

    #region jobs
    [Fact]
    public void SettingsScreen_ShowsStoredSettingsAndPlayerState() {
        // A stored 0 turns this switch off; the other two have no stored value and show on, at 1.
        PlayerPrefs.SetInt(SettingsUI.KEY_SETTINGS_MOONMOON, 0);
        Player.IsCheater = true;
        Player.PlayerID = "player-42";
        // A last reward 6 h minus 30 s ago leaves 30 s of cooldown, so the countdown reads 0:00:30
        // or a little less.
        Player.LastAdsRewardTime = DateTime.UtcNow.Ticks - TimeSpan.FromHours(6).Ticks + TimeSpan.FromSeconds(30).Ticks;
        LocalizationManager.instance.SetLanguage(Language.Chinese_TW);

        SettingsUI settings = OpenSettings();

        Assert.Equal(0f, settings.toggleSliderMoonMoon.slider.value);
        Assert.Equal(1f, settings.toggleSliderNotification.slider.value);
        Assert.Equal(1f, settings.toggleSliderGesture.slider.value);
        Assert.True(settings.textCheater.activeSelf);
        Assert.StartsWith("ID : player-42   Ver : ", settings.textVersion.text);
        // level 1: the compensation needs level 20
        Assert.True(settings.textCompensationNotGet.gameObject.activeSelf);
        Assert.Equal(L("UI_HAPPY_NEW_YEAR_LV_MSG"), settings.textCompensationNotGet.text);
        // Traditional Chinese: the forum item shows, debug items don't
        Assert.True(Item(settings, "item_web_gamer").activeSelf);
        Assert.False(Item(settings, "item_debug").activeSelf);
        // Each list item is 97 units high, and childCount counts hidden items as well.
        Assert.Equal(97f * settings.content.childCount, settings.content.sizeDelta.y);

        // the ad item counts the 6 h cooldown down every second
        Assert.True(settings.goCooldown.activeSelf);
        Assert.False(settings.goWatchAds.activeSelf);
        Assert.Matches("0:00:[0-3][0-9]$", settings.textCooldown.text);
        // A last reward exactly 6 h ago ends the cooldown; the per-second refresh shows the watch
        // button within 1.1 s.
        Player.LastAdsRewardTime = DateTime.UtcNow.Ticks - TimeSpan.FromHours(6).Ticks;
        Seconds(1.1f);
        Assert.True(settings.goWatchAds.activeSelf);
        Assert.False(settings.goCooldown.activeSelf);
    }

    [Fact]
    public void Volume_SlidersStartStoredSendChangesAndStoreOnClose() {
        SoundManager sound = SoundManager.instance;
        var sent = Listen(EventManager.EventID.SettingsVolume);
        SettingsVolumeUI volume = Open<SettingsVolumeUI>("UI/ui_settings_volume");
        // With no stored values the sliders start at 1 for music and 0.5 for sounds.
        Assert.Equal(1f, volume.sliderBgmVolume.value);
        Assert.Equal(0.5f, volume.sliderSoundVolume.value);

        volume.sliderBgmVolume.value = 0.3f;
        // Each handler call sends one SettingsVolume event, two in all.
        volume.OnSliderChangeBgmVolume();
        volume.sliderSoundVolume.value = 0.8f;
        volume.OnSliderChangeSoundVolume();

        // The texts show 0.3 and 0.8 as 30 % and 80 %.
        Assert.EndsWith(" 30 % ", volume.textBgmVolume.text);
        Assert.EndsWith(" 80 % ", volume.textSoundVolume.text);
        Assert.Equal(2, sent.Count);
        // the sound manager applies both volumes
        Assert.Equal(0.3f, MasterAudio.PlaylistMasterVolume, 3);
        sound.PlaySound("btn_click");
        // The last played sound carries the new sound volume, 0.8.
        Assert.Equal(0.8f, MasterAudio.PlayedSounds.Last().Value, 3);

        volume.OnClickCloseBtn();
        // Half a second lets the close finish before the stored values are read.
        Seconds(0.5f);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat(SettingsUI.KEY_SETTINGS_VOLUME_BGM), 3);
        Assert.Equal(0.8f, PlayerPrefs.GetFloat(SettingsUI.KEY_SETTINGS_VOLUME_SOUND), 3);
    }

    [Fact]
    public void Toggles_ShowStoredValueFlipOnClickAndStoreIt() {
        PlayerPrefs.SetInt(SettingsUI.KEY_SETTINGS_GESTURE, 0);
        SettingsUI settings = OpenSettings();
        // the view's wiring of the three switches
        settings.toggleSliderMoonMoon.onSliderToggle.AddListener(settings.OnClickItem_4);
        settings.toggleSliderNotification.onSliderToggle.AddListener(settings.OnClickItem_5);
        settings.toggleSliderGesture.onSliderToggle.AddListener(settings.OnClickItem_6);
        var gesture = Listen(EventManager.EventID.SettingsGesture);
        var moonMoon = Listen(EventManager.EventID.SettingsEnableMoonMoon);
        Assert.Equal(0f, settings.toggleSliderGesture.slider.value);

        // Toggling from 0 stores 1 and sends true as the event's first argument at once, before
        // the slider moves.
        settings.toggleSliderGesture.OnClickToggleSilder();
        Assert.Equal(1, PlayerPrefs.GetInt(SettingsUI.KEY_SETTINGS_GESTURE));
        Assert.True((bool)gesture.Single()[0]);
        Frames(1);
        // One frame into the animation the slider sits between the ends, and by 0.2 s it reaches
        // 1.
        Assert.InRange(settings.toggleSliderGesture.slider.value, 0.01f, 0.99f);
        Seconds(0.2f);
        Assert.Equal(1f, settings.toggleSliderGesture.slider.value);

        settings.toggleSliderMoonMoon.OnClickToggleSilder();
        settings.toggleSliderNotification.OnClickToggleSilder();
        Seconds(0.2f);
        // Passing 1 as the default means a key never written would fail the check; both switches
        // started on, so one click each stores 0.
        Assert.Equal(0, PlayerPrefs.GetInt(SettingsUI.KEY_SETTINGS_MOONMOON, 1));
        Assert.Equal(0, PlayerPrefs.GetInt(SettingsUI.KEY_SETTINGS_NOTIFICATION, 1));
        Assert.False((bool)moonMoon.Single()[0]);
        Assert.Equal(0f, settings.toggleSliderMoonMoon.slider.value);
    }

    [Fact]
    public void SignIn_RewardsFirstTimeThenOffersHigherCloudSaveAndSignsOut() {
        SettingsUI settings = OpenSettings();
        // The first sign-in from settings grants the 100 violet reward and marks it taken.
        SignInFromSettings(settings);

        Assert.True(ZalvanoLoginManager.instance.IsLogined);
        Assert.False(string.IsNullOrEmpty(Player.PlayerID));
        Assert.True(Player.IsRewardFBLogin);
        Assert.Equal(100L, (long)Player.Violet);
        Assert.True(settings.uiGetReward.activeSelf);
        Assert.Equal("x 100", settings.textGetRewardViolet.text);
        Assert.Equal(L("SETTINGSUI_ALREADY_LOGIN"), settings.textFbLogin.text);

        // A level-30 cloud save whose load time is tick 0, far more than 24 h ago, so it will be
        // offered.
        PutCloudSave(30, new DateTime(0L, DateTimeKind.Utc));

        // signed in: a confirm signs out
        EngineHost.Call(() => settings.OnClickItem_1());
        Answer(true);
        Assert.False(ZalvanoLoginManager.instance.IsLogined);
        Assert.Equal(L("SETTINGSUI_RELOGIN"), settings.textFbLogin.text);
        // Half a second lets the sign-out dialog close before signing in again.
        Seconds(0.5f);

        // signing in again: no second reward; the level-30 cloud save is offered
        SignInFromSettings(settings);
        // Still 100: IsRewardFBLogin stays set, so no second reward is granted.
        Assert.Equal(100L, (long)Player.Violet);
        CommonInfoUI offer = Last<CommonInfoUI>();
        Assert.Equal(string.Format(L("SETTINGSUI_REVERT_SAVE", true), 30), offer.textTitle.text);
        // Accepting loads the cloud save, stores it and quits once.
        Answer(true);
        Frames(() => Application.QuitCount == 1);

        Assert.Equal(30, ZalvanoPlayerData.instance.GetCurrentCharacterData().Level);
        long loadTime = ZalvanoPlayerData.instance.LastLoadTime;
        // The load stamps the current UTC time as LastLoadTime, both on the device and in the
        // cloud copy.
        Assert.InRange(DateTime.UtcNow - new DateTime(loadTime, DateTimeKind.Utc), TimeSpan.Zero, TimeSpan.FromMinutes(1));
        Assert.Equal(loadTime, JsonConvert.DeserializeObject<ZalvanoPlayerData>(LoadCloudSave()).LastLoadTime);
    }

    [Fact]
    public void CloudSaveScreen_SavesThenLoadsAndQuits() {
        SettingsUI settings = OpenSettings();
        SignIn();
        SettingsSaveUI save = OpenSaveScreen(settings);
        // Before any save the screen shows the no-save text.
        Assert.Equal(L("SETTINGSUI_NO_SAVE"), save.textLastSaveTime.text);

        Player.Violet = 1234;
        EngineHost.Call(() => save.OnClickBtnSave());
        // The save is confirmed; once the overlay closes the write is done and the success dialog
        // shows.
        Answer(true);
        WaitOverlay();
        Assert.Equal(L("SETTINGSUI_SAVE_SUCCESS"), Last<CommonInfoUI>().textTitle.text);
        Assert.StartsWith(L("SETTINGSUI_LAST_SAVE", true), save.textLastSaveTime.text);
        // The cloud JSON holds the violet set just before saving.
        Assert.Equal(1234L, (long)JsonConvert.DeserializeObject<ZalvanoPlayerData>(LoadCloudSave()).Violet);
        Answer(true);
        Seconds(0.5f);

        // Changing violet on the device shows the load replacing it with the cloud's 1234.
        Player.Violet = 5;
        EngineHost.Call(() => save.OnClickBtnLoad());
        Answer(true);
        Frames(() => Application.QuitCount == 1);
        Assert.Equal(1234L, (long)ZalvanoPlayerData.instance.Violet);
        // The load also stamps the current time as the last load time.
        Assert.InRange(DateTime.UtcNow - ZalvanoPlayerData.instance.GetLastLoadTime(), TimeSpan.Zero, TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void RewardedAd_GrantsFiftyForEachWatchedAdUnityEveryFourthCall() {
        AdsManager ads = AdsManager.instance;     // a boot scene object
        // Level 10 lets the player watch ads; at level 1 the item refuses.
        Player.GetCurrentCharacterData().Level = 10;
        SettingsUI settings = OpenSettings();

        long total = 0;
        for (int i = 0; i < 8; i++) {
            // Clearing the last reward time removes the 6 h cooldown before every round.
            Player.LastAdsRewardTime = 0;
            long granted = WatchAd(settings);
            // Each call grants either 50 or nothing.
            Assert.True(granted == 0 || granted == 50);
            total += granted;
        }
        // of eight calls two are Unity ads: the first only initializes the SDK, the second shows
        Assert.Single(EngineHost.Log, l => l.StartsWith("Advertisement.Initialize"));
        Assert.Single(EngineHost.Log, l => l.StartsWith("Advertisement.Show"));
        // Six rewarded video loads and one Unity show make seven watched ads.
        Assert.Equal(6, EngineHost.Log.Count(l => l.StartsWith("RewardBasedVideoAd.LoadAd")));
        // Seven watched ads at 50 each give 350; the call that only initializes grants nothing.
        Assert.Equal(350L, total);
        Assert.Equal("x 50", settings.textGetRewardViolet.text);
        // The last grant stamped the current time.
        Assert.InRange(DateTime.UtcNow - new DateTime(Player.LastAdsRewardTime, DateTimeKind.Utc), TimeSpan.Zero, TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void RewardsAndTools_LikeCompensationBpDeleteAndLinks() {
        Player.GetCurrentCharacterData().Level = 20;
        Player.BP = 2;
        Player.Violet = 100;
        SettingsUI settings = OpenSettings();

        // the page like: the page opens, 50 violet once
        settings.OnClickItem_7();
        settings.OnClickItem_7();
        Assert.Equal(2, Application.OpenedUrls.Count(u => u.Contains("facebook.com")));
        Assert.Equal(150L, (long)Player.Violet);
        Assert.True(settings.textLike.activeSelf);

        // the compensation from level 20
        Assert.Equal(L("UI_HAPPY_NEW_YEAR_LV_MSG2"), settings.textCompensationNotGet.text);
        settings.OnClickItem_compensation_reward();
        // Level 20 reaches the compensation: 2000 more violet, 150 becomes 2150.
        Assert.Equal(2150L, (long)Player.Violet);
        Assert.True(settings.textCompensationGet.gameObject.activeSelf);
        Assert.Equal("x 2000", settings.textGetRewardViolet.text);

        // BP recovery: 3 missing BP at 10 violet each
        settings.onClickItem_recover_bp();
        CommonCostInfoUI cost = Last<CommonCostInfoUI>();
        Assert.True(cost.YesBtn.interactable);
        // The cost goes into the message as the string "30" and the count as the number 3.
        Assert.Equal(string.Format(L("UI_SETTING_RECOVER_BP_DESC", true), "30", 3), cost.textMsg.text);
        Answer(true);
        // 2150 minus the 30 paid leaves 2120.
        Assert.Equal(2120L, (long)Player.Violet);
        Assert.Equal(Player.BP_MAX, Player.BP);
        Assert.Equal(L("UI_SETTING_RECOVER_BP_DONE"), Last<CommonInfoUI>().textTitle.text);

        // the privacy and forum links
        settings.OnClickItem_8();
        settings.OnClickItem_web_gamer();
        Assert.Contains(Application.OpenedUrls, u => u.Contains("privacy-policy"));
        Assert.Contains(Application.OpenedUrls, u => u.Contains("forum.gamer.com.tw"));

        // delete data: reset, save, quit
        settings.OnClickItem_9();
        Answer(true);
        // After the quit the live instance is the reset one: 0 violet and level 1.
        Assert.Equal(1, Application.QuitCount);
        Assert.Equal(0L, (long)ZalvanoPlayerData.instance.Violet);
        Assert.Equal(1, ZalvanoPlayerData.instance.GetCurrentCharacterData().Level);
    }

    [Fact]
    public void Language_ChoosingOneSetsItAndSwitchesScene() {
        var updated = Listen(EventManager.EventID.UpdateLocalizationText);
        SettingsUI settings = OpenSettings();
        // Item 3 opens the language list when no realm, god realm or trial is in progress.
        settings.OnClickItem_3();
        LanguageUI language = Last<LanguageUI>();
        Assert.NotNull(language);

        language.OnClickJapanese();
        Assert.Equal(Language.Japanese, LocalizationManager.instance.CurrentLanguage);
        // The choice is stored under LocalizationManager.language as the enum's int value.
        Assert.Equal((int)Language.Japanese, PlayerPrefs.GetInt("LocalizationManager.language"));
        Assert.Single(updated);
        // localized texts follow the event
        Assert.Equal(L("SETTINGSUI_ALREADY_LOGIN"), settings.textFbLogin.text);
        // The text is the translated string, not the bare id.
        Assert.NotEqual("SETTINGSUI_ALREADY_LOGIN", settings.textFbLogin.text);

        // the engine's part: the SwitchScene scene holds its SwitchScene object
        Frames(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "SwitchScene");
        new GameObject("SwitchScene").AddComponent<SwitchScene>();
        Frames(() => SceneManager.instance.CurrentSceneName == "Battle");
    }
    #endregion

    #region rules and failure paths
    [Fact]
    public void ForumItem_HiddenOutsideTraditionalChinese() {
        // English hides the forum item, while ordinary items such as volume stay shown.
        LocalizationManager.instance.SetLanguage(Language.English);
        SettingsUI settings = OpenSettings();
        Assert.False(Item(settings, "item_web_gamer").activeSelf);
        Assert.True(Item(settings, "item_volume").activeSelf);
    }

    [Theory]
    [InlineData("cancel", "SETTINGSUI_USER_CANCEL", ZalvanoLoginManager.ReturnCode.User_Cancel)]
    [InlineData("fail", "SETTINGSUI_LOGIN_FAILDED", ZalvanoLoginManager.ReturnCode.Google_Error)]
    public void SignIn_CancelledOrFailed_ShowsMessageWithReturnCode(string outcome, string msgId, ZalvanoLoginManager.ReturnCode code) {
        // Overrides the constructor's ok, so the sign-in ends cancelled or failed.
        Environment.SetEnvironmentVariable("GAME_SIGNIN", outcome);
        SettingsUI settings = OpenSettings();
        SignInFromSettings(settings);

        Assert.False(ZalvanoLoginManager.instance.IsLogined);
        // The message is formatted with the return code's number; the failure text is read with
        // formatting on and the cancel text without.
        Assert.Equal(string.Format(L(msgId, code != ZalvanoLoginManager.ReturnCode.User_Cancel), (int)code), Last<CommonInfoUI>().textTitle.text);
        // No reward without a sign-in: the flag stays false and violet stays 0.
        Assert.False(Player.IsRewardFBLogin);
        Assert.Equal(0L, (long)Player.Violet);
    }

    [Fact]
    public void SignIn_CloudSaveLoadedWithin24Hours_ShowsCooldown() {
        SettingsUI settings = OpenSettings();
        SignIn();
        // A load time 23 h ago is inside the 24-hour window.
        PutCloudSave(30, DateTime.UtcNow.AddHours(-23));
        // Signing out directly lets the settings sign-in run its cloud save check afresh.
        EngineHost.Call(() => ZalvanoLoginManager.instance.Logout());

        SignInFromSettings(settings);
        Assert.Equal(L("SETTINGSUI_LOAD_COOLDOWN_TITLE"), Last<CommonInfoUI>().textTitle.text);
        Assert.Equal(0, Application.QuitCount);
        // Nothing was loaded: no quit, and the level is still 1.
        Assert.Equal(1, Player.GetCurrentCharacterData().Level);
    }

    [Fact]
    public void CloudLoad_Within24HoursRefused_LoadTimeNotStoredFails_After24HoursAllowed() {
        SettingsUI settings = OpenSettings();
        SignIn();
        PutCloudSave(30, DateTime.UtcNow.AddHours(-23));
        SettingsSaveUI save = OpenSaveScreen(settings);

        // Loading a save last loaded 23 h ago shows the cooldown dialog and does not quit.
        EngineHost.Call(() => save.OnClickBtnLoad());
        Answer(true);
        WaitOverlay();
        CommonInfoUI cooldown = Last<CommonInfoUI>();
        Assert.Equal(L("SETTINGSUI_LOAD_COOLDOWN_TITLE"), cooldown.textTitle.text);
        Assert.StartsWith(L("SETTINGSUI_LOAD_COOLDOWN", true), cooldown.textMsg.text);
        Assert.Equal(0, Application.QuitCount);
        Answer(true);
        Seconds(0.5f);

        // the load time can't be stored: the restore is dropped and the load fails
        PutCloudSave(30, DateTime.UtcNow.AddHours(-25));
        EngineHost.Call(() => save.OnClickBtnLoad());
        Answer(true);
        // the database answers the load during the next frame, and the load time a frame later
        Frames(1);
        // The network is cut after the load answer but before the load time is written, so only
        // that write fails.
        Environment.SetEnvironmentVariable("GAME_NETWORK", "off");
        WaitOverlay();
        // The failed write is logged, and the load then reports failure without quitting.
        Assert.Contains(EngineHost.Log, l => l.Contains("OnSaveLastLoadTimeResult: fail"));
        Assert.Equal(L("SETTINGSUI_LOAD_FAILED"), Last<CommonInfoUI>().textTitle.text);
        Assert.Equal(0, Application.QuitCount);
        Answer(true);
        Seconds(0.5f);
        Environment.SetEnvironmentVariable("GAME_NETWORK", null);

        // With the network back and the load time 25 h ago, the load goes through and quits.
        EngineHost.Call(() => save.OnClickBtnLoad());
        Answer(true);
        Frames(() => Application.QuitCount == 1);
        Assert.Equal(30, ZalvanoPlayerData.instance.GetCurrentCharacterData().Level);
    }

    [Fact]
    public void CloudSaveScreen_NotSignedIn_SigningInSaysSoDecliningClosesIt() {
        // Opening the save screen while signed out asks to sign in.
        SettingsSaveUI save = Open<SettingsSaveUI>("UI/ui_settings_save");
        Assert.Equal(L("SETTINGSUI_NO_SAVE"), save.textLastSaveTime.text);
        Assert.Equal(L("SETTINGSUI_NEED_LOGIN", true), Last<CommonInfoUI>().textTitle.text);
        // Accepting signs in and shows the already-signed-in message while the save screen stays
        // open.
        Answer(true);
        WaitOverlay();
        Assert.True(ZalvanoLoginManager.instance.IsLogined);
        Assert.Equal(L("SETTINGSUI_ALREADY_LOGIN"), Last<CommonInfoUI>().textTitle.text);
        Assert.True(save != null);
        Answer(true);
        Seconds(0.5f);

        EngineHost.Call(() => ZalvanoLoginManager.instance.Logout());
        save = Open<SettingsSaveUI>("UI/ui_settings_save");
        // Declining the sign-in closes the save screen.
        Answer(false);
        Seconds(0.5f);
        Assert.True(save == null);
    }

    [Fact]
    public void CloudLoad_NoCloudSave_ShowsNoSave() {
        SettingsUI settings = OpenSettings();
        SignIn();
        SettingsSaveUI save = OpenSaveScreen(settings);

        // No cloud save was put, so the load reports that there is none.
        EngineHost.Call(() => save.OnClickBtnLoad());
        Answer(true);
        WaitOverlay();
        Assert.Equal(L("SETTINGSUI_LOAD_NOSAVE"), Last<CommonInfoUI>().textTitle.text);
        Assert.Equal(0, Application.QuitCount);
    }

    [Fact]
    public void CloudSaveAndLoad_NoNetwork_ShowMessage() {
        SettingsUI settings = OpenSettings();
        SignIn();
        SettingsSaveUI save = OpenSaveScreen(settings);
        // The network is cut after the screen opened; both buttons then answer with the no-network
        // message.
        Environment.SetEnvironmentVariable("GAME_NETWORK", "off");

        EngineHost.Call(() => save.OnClickBtnSave());
        Answer(true);
        Assert.Equal(L("SETTINGSUI_NO_NETWORK"), Last<CommonInfoUI>().textTitle.text);
        // No connecting overlay remains open.
        Assert.Null(Last<InterConectUI>());
        Answer(true);
        Seconds(0.5f);

        EngineHost.Call(() => save.OnClickBtnLoad());
        Answer(true);
        Assert.Equal(L("SETTINGSUI_NO_NETWORK"), Last<CommonInfoUI>().textTitle.text);
        // The last-save text keeps its no-save value.
        Assert.Equal(L("SETTINGSUI_NO_SAVE"), save.textLastSaveTime.text);
    }

    [Fact]
    public void RewardedAd_UnderLevel10OrSkipAd() {
        AdsManager ads = AdsManager.instance;
        SettingsUI settings = OpenSettings();

        // At the starting level 1 the ad item refuses with the level message and opens no overlay.
        EngineHost.Call(() => settings.OnClickItem_Ads());
        Assert.Equal(L("UI_SETTING_ADS_LV_MSG2"), Last<CommonInfoUI>().textTitle.text);
        Assert.Null(Last<InterConectUI>());

        Player.GetCurrentCharacterData().Level = 10;
        // With CanSkipAd the reward is granted at once.
        Player.CanSkipAd = true;
        EngineHost.Call(() => settings.OnClickItem_Ads());
        // granted at once, no ad asked for
        Assert.Equal(50L, (long)Player.Violet);
        Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("RewardBasedVideoAd.LoadAd") || l.StartsWith("Advertisement."));
    }

    [Fact]
    public void RewardedAd_Within6Hours_GrantsNothing() {
        AdsManager ads = AdsManager.instance;
        Player.GetCurrentCharacterData().Level = 10;
        SettingsUI settings = OpenSettings();
        // A last reward 5.9 h ago is still inside the 6-hour cooldown.
        long lastReward = DateTime.UtcNow.Ticks - TimeSpan.FromHours(5.9).Ticks;

        // two calls: at most one of them is the Unity SDK initializing
        for (int i = 0; i < 2; i++) {
            Player.LastAdsRewardTime = lastReward;
            Assert.Equal(0L, WatchAd(settings));
        }
        Assert.Contains(EngineHost.Log, l => l.StartsWith("RewardBasedVideoAd.LoadAd"));
        // The stored time is unchanged, so no reward was recorded.
        Assert.Equal(lastReward, (long)Player.LastAdsRewardTime);
    }

    [Fact]
    public void RewardedAd_NoAnswerFor30Seconds_Fails() {
        // silent makes the ad never answer, leaving only the timeout.
        Environment.SetEnvironmentVariable("GAME_AD_RESULT", "silent");
        AdsManager ads = AdsManager.instance;
        Player.GetCurrentCharacterData().Level = 10;
        SettingsUI settings = OpenSettings();

        EngineHost.Call(() => settings.OnClickItem_Ads());
        if (EngineHost.Log.Any(l => l.StartsWith("Advertisement.Initialize"))) {
            // that call initialized the Unity SDK: the next one waits for AdMob
            WaitOverlay();
            EngineHost.Call(() => settings.OnClickItem_Ads());
        }
        // At 29 s the overlay still waits; by 31 s it has closed with nothing granted.
        Seconds(29f);
        Assert.NotNull(Last<InterConectUI>());
        Seconds(2f);
        Assert.Null(Last<InterConectUI>());
        Assert.Equal(0L, (long)Player.Violet);
    }

    [Fact]
    public void Compensation_UnderLevel20OrTwice_Refused() {
        // Level 19 is one short of the compensation.
        Player.GetCurrentCharacterData().Level = 19;
        SettingsUI settings = OpenSettings();
        settings.OnClickItem_compensation_reward();
        Assert.Equal(L("COMPENSATION_LV_LIMIT"), Last<CommonInfoUI>().textTitle.text);
        Assert.Equal(0L, (long)Player.Violet);

        Player.GetCurrentCharacterData().Level = 20;
        settings.OnClickItem_compensation_reward();
        // The second claim is refused with the already-got message, and violet stays at 2000.
        settings.OnClickItem_compensation_reward();
        Assert.Equal(2000L, (long)Player.Violet);
        Assert.Equal(L("COMPENSATION_LV_GOT"), Last<CommonInfoUI>().textTitle.text);
    }

    [Fact]
    public void RecoverBp_ShortOfVioletRefused_FullBpMessage() {
        // Recovery from 0 BP costs more than 49 violet here, so Yes is disabled and answering
        // changes nothing.
        Player.BP = 0;
        Player.Violet = 49;
        SettingsUI settings = OpenSettings();
        settings.onClickItem_recover_bp();
        CommonCostInfoUI cost = Last<CommonCostInfoUI>();
        Assert.False(cost.YesBtn.interactable);
        Answer(true);
        Assert.Equal(0, Player.BP);
        Assert.Equal(49L, (long)Player.Violet);
        Seconds(0.5f);

        Player.BP = Player.BP_MAX;
        // At full BP the item shows the max message instead of a cost.
        settings.onClickItem_recover_bp();
        Assert.Equal(L("UI_SETTING_RECOVER_BP_MAX"), Last<CommonInfoUI>().textTitle.text);
    }

    [Fact]
    public void Language_RefusedDuringRealmGodRealmOrTrial() {
        SettingsUI settings = OpenSettings();
        // Each action starts one kind of challenge: a realm, a god realm, or a trial registered
        // with an empty trial entry.
        Action[] challenges = {
            () => Player.SelectRealmIdx = 0,
            () => Player.SelectGodRealmIdx = 0,
            () => RankingManager.instance.RegisterEvent(new PlatinumTrialData()),
        };
        foreach (Action start in challenges) {
            // Both selections are cleared before each case, so only that case's challenge is
            // active.
            Player.SelectRealmIdx = ZalvanoPlayerData.SELECT_NONE;
            Player.SelectGodRealmIdx = ZalvanoPlayerData.SELECT_NONE;
            start();
            settings.OnClickItem_3();
            Assert.Equal(L("UI_LANGUAGE_CANT_CHANGE"), Last<CommonInfoUI>().textMsg.text);
            Assert.Null(Last<LanguageUI>());
            // Closing the refusal before the next case keeps Last pointing at that case's own
            // dialog.
            Answer(true);
            Seconds(0.5f);
        }
    }
    #endregion
}
