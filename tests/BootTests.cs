/*
 * Drives the boot scene on a fresh engine and checks where it leads, plus the localization lookups
 * it sets up. Boot resets EngineHost and runs the caller's setup. It then builds the boot scene
 * object inactive, writes Config's private language field by reflection, adds BootupScene and
 * activates it. Next it grabs the loading screen's slider and waits until the active scene has
 * left Bootup and agrees with SceneManager. Prologue state picks Battle or HomeTop, and challenge
 * areas fall back to the last story area. The localization tests compare LocalizationManager's
 * answers with rows read straight from the JSON tables in streaming assets.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The boot scene, and localization.
public class BootTests : GameTestBase {
    private const string BOOT_SCENE = "Bootup";
    /// <summary>
    /// PlayerPrefs key whose value 1 turns on sign-in during boot; the auto-login test sets it
    /// before booting.
    /// </summary>
    private const string KEY_AUTO_LOGIN = "zalvano_enable_auto_login";
    /// <summary>
    /// PlayerPrefs key holding the chosen language as the enum's int; boot reads it and SetLanguage
    /// writes it.
    /// </summary>
    private const string KEY_LANGUAGE = "LocalizationManager.language";
    // areas of the area table: a realm's, a platinum trial's, a god realm's, and two story areas
    private const int AREA_REALM = 101;
    private const int AREA_PLATINUM_TRIAL = 301;
    private const int AREA_GOD_REALM = 201;
    private const int AREA_STORY = 3;
    /// <summary>
    /// Written into LastAreaID before boot; every reset case expects CurrentAreaID to come back as
    /// this value.
    /// </summary>
    private const int AREA_LAST_STORY = 1;
    // a text with a line break
    private const string TEXT_ID = "SETTINGSUI_LOAD_CONFIRM";

    // the engine's part for the boot scene, as examples/Host does; prepare runs on the fresh engine
    // before the scene's objects; answers the boot loading screen's progress bar
    private static Slider Boot(Action prepare = null, Language configLanguage = Language.Default) {
        EngineHost.Reset();
        // Clearing the flag means a true value afterwards was set by this boot, not left over from
        // an earlier test.
        ZalvanoPlayerData.IsloadTableComplete = false;
        if (prepare != null) {
            prepare();
        }
        EngineHost.Call(() => {
            UnityEngine.SceneManagement.SceneManager.LoadScene(BOOT_SCENE);
            GameObject scene = new GameObject("BootupScene");
            // Unity wakes components as soon as they are added to an active object, so the object
            // stays inactive until Config's language is written and BootupScene is attached.
            scene.SetActive(false);
            Config config = scene.AddComponent<Config>();
            // Config.language is private, hence reflection; Language.Default here means no
            // override, so the stored or system language decides.
            typeof(Config).GetField("language", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(config, configLanguage);
            scene.AddComponent<BootupScene>();
            scene.SetActive(true);
        });

        LoadingUI loadingUI = null;
        // The condition assigns loadingUI as it searches, so once it holds the variable has the
        // found screen; its slider is kept so the test can read the final progress later.
        Frames(() => (loadingUI = UIManager.instance.UIParent.GetComponentInChildren<LoadingUI>()) != null);
        Slider slider = loadingUI.sliderProgress;
        // Boot counts as finished only when Unity's active scene is no longer Bootup and
        // SceneManager names that same scene.
        Frames(() => ActiveScene() != BOOT_SCENE && SceneManager.instance.CurrentSceneName == ActiveScene());
        return slider;
    }

    private static string ActiveScene() {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void Boot_WithoutSave_SetsUpTablesAndGoesToBattle() {
        Slider slider = Boot();

        Assert.Equal("Battle", ActiveScene());
        Assert.True(ZalvanoPlayerData.IsloadTableComplete);
        Assert.True(LocalizationManager.instance.IsInitialized);
        // Compared to three decimals, so the bar must end at full.
        Assert.Equal(1f, slider.value, 3);
        // 21 boot tables and the localization table
        Assert.True(EngineHost.Log.Count(l => Regex.IsMatch(l, @"^Setup: .*Count=\d+")) >= 22);
    }

    // a realm, platinum trial or god realm area goes back to the last story area; a story area stays
    [Theory]
    [InlineData(AREA_REALM, true)]
    [InlineData(AREA_PLATINUM_TRIAL, true)]
    [InlineData(AREA_GOD_REALM, true)]
    [InlineData(AREA_STORY, false)]
    public void Boot_ClearedPrologue_GoesHomeAndLeavesChallengeAreas(int areaId, bool isReset) {
        // Runs before boot on the fresh save: e.g. area 101 must come back as area 1 with progress
        // 0 and both select indexes SELECT_NONE, while area 3 keeps progress 3 and indexes 1 and
        // 2.
        Boot(() => {
            ZalvanoPlayerData data = ZalvanoPlayerData.instance;
            data.isClearPrologue = true;
            data.CurrentAreaID = areaId;
            data.LastAreaID = AREA_LAST_STORY;
            data.LastAreaProgress = 3;
            data.SelectRealmIdx = 1;
            data.SelectGodRealmIdx = 2;
        });

        ZalvanoPlayerData player = ZalvanoPlayerData.instance;
        Assert.Equal("HomeTop", ActiveScene());
        Assert.Equal(isReset ? AREA_LAST_STORY : areaId, player.CurrentAreaID);
        Assert.Equal(isReset ? 0 : 3, player.LastAreaProgress);
        Assert.Equal(isReset ? ZalvanoPlayerData.SELECT_NONE : 1, player.SelectRealmIdx);
        Assert.Equal(isReset ? ZalvanoPlayerData.SELECT_NONE : 2, player.SelectGodRealmIdx);
    }

    [Fact]
    public void Boot_WithAutoLoginKey_SignsIn() {
        Boot(() => PlayerPrefs.SetInt(KEY_AUTO_LOGIN, 1));
        // Sign-in can finish after the scene change, so the test waits for IsLogined before
        // reading PlayerID.
        Frames(() => ZalvanoLoginManager.instance.IsLogined);

        Assert.False(string.IsNullOrEmpty(ZalvanoPlayerData.instance.PlayerID));
    }

    // the start language: the Config component's, else the stored choice, else the system language
    [Theory]
    [InlineData(Language.Japanese, Language.Chinese_CN, "ChineseTraditional", Language.Japanese)]
    [InlineData(Language.Default, Language.Chinese_CN, "ChineseTraditional", Language.Chinese_CN)]
    [InlineData(Language.Default, Language.Default, "ChineseTraditional", Language.Chinese_TW)]
    [InlineData(Language.Default, Language.Default, "Japanese", Language.Japanese)]
    [InlineData(Language.Default, Language.Default, "French", Language.English)]
    public void Boot_StartLanguage_ConfigThenStoredThenSystem(Language config, Language stored, string system, Language expected) {
        // The system language comes from GAME_SYSTEM_LANGUAGE; the old value is put back in
        // finally so later tests see it even if Boot throws. E.g. nothing set and "French" gives
        // English, and "ChineseTraditional" gives Chinese_TW.
        string oldSystem = Environment.GetEnvironmentVariable("GAME_SYSTEM_LANGUAGE");
        Environment.SetEnvironmentVariable("GAME_SYSTEM_LANGUAGE", system);
        try {
            Boot(() => {
                // Default stands for no stored choice, so the key stays unset and the stored step
                // is skipped.
                if (stored != Language.Default) {
                    PlayerPrefs.SetInt(KEY_LANGUAGE, (int)stored);
                }
            }, config);
        } finally {
            Environment.SetEnvironmentVariable("GAME_SYSTEM_LANGUAGE", oldSystem);
        }

        Assert.Equal(expected, LocalizationManager.instance.CurrentLanguage);
    }

    [Fact]
    public void GetString_AnswersCurrentLanguageAndFormatsOnlyWhenAsked() {
        LocalizationManager manager = LocalizationManager.instance;
        var row = TableRow("localization", TEXT_ID);

        manager.CurrentLanguage = Language.Japanese;
        Assert.Equal(row["japanese"], manager.GetString(TEXT_ID));
        // Default answers the english column.
        manager.CurrentLanguage = Language.Default;
        Assert.Equal(row["english"], manager.GetString(TEXT_ID));
        // Without the format flag the text keeps the table's two-character backslash-n; with it,
        // that becomes a real line break.
        Assert.Contains(@"\n", manager.GetString(TEXT_ID));
        Assert.Equal(row["english"].Replace(@"\n", "\n"), manager.GetString(TEXT_ID, true));
        // An unknown id comes back unchanged, even with formatting on.
        Assert.Equal("NO_SUCH_TEXT_ID", manager.GetString("NO_SUCH_TEXT_ID", true));
    }

    [Fact]
    public void GetString_BeforeInitialization_AnswersId() {
        // A reset without booting leaves localization uninitialized, and GetString then returns
        // the id itself.
        EngineHost.Reset();

        Assert.False(LocalizationManager.instance.IsInitialized);
        Assert.Equal(TEXT_ID, LocalizationManager.instance.GetString(TEXT_ID));
    }

    [Fact]
    public void SetLanguage_StoresChoiceAndSendsUpdate() {
        int updates = 0;
        // Registered before SetLanguage, so the count shows exactly one UpdateLocalizationText
        // event per call.
        EventManager.EventCallback onUpdate = (args) => updates++;
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateLocalizationText, onUpdate);

        LocalizationManager.instance.SetLanguage(Language.Chinese_CN);

        Assert.Equal((int)Language.Chinese_CN, PlayerPrefs.GetInt(KEY_LANGUAGE));
        Assert.Equal(1, updates);
        Assert.Equal(TableRow("localization", TEXT_ID)["chinese_cn"], LocalizationManager.instance.GetString(TEXT_ID));
    }

    // SwitchScene reloads the localized tables in the new language, then goes to Battle or HomeTop
    [Theory]
    [InlineData(false, "Battle")]
    [InlineData(true, "HomeTop")]
    public void SwitchScene_ReloadsTablesAndChangesScene(bool isClearPrologue, string expectedScene) {
        // The table loaded in English is kept so the test can prove the scene switch built a new
        // instance rather than reusing it.
        TutorialTable englishTable = TableManager.instance.GetLoadedTable<TutorialTable>(TutorialTable.TABLE_NAME);
        ZalvanoPlayerData.instance.isClearPrologue = isClearPrologue;
        LocalizationManager.instance.SetLanguage(Language.Japanese);

        SwitchScene switchScene = null;
        EngineHost.Call(() => switchScene = new GameObject("SwitchScene").AddComponent<SwitchScene>());
        // the scene's objects go when the next scene is loaded
        Frames(() => switchScene == null);
        Frames(1);

        Assert.Equal(expectedScene, ActiveScene());
        Assert.Equal(expectedScene, SceneManager.instance.CurrentSceneName);
        TutorialTable table = TableManager.instance.GetLoadedTable<TutorialTable>(TutorialTable.TABLE_NAME);
        Assert.NotSame(englishTable, table);
        // The table's text column holds a text id; the reloaded row must carry that id's Japanese
        // text and differ from the English row loaded before.
        string textId = TableRow(TutorialTable.TABLE_NAME, table.listTableData[0].id.ToString())["text"];
        Assert.Equal(LocalizationManager.instance.GetString(textId), table.listTableData[0].text);
        Assert.NotEqual(englishTable.listTableData[0].text, table.listTableData[0].text);
    }

    /// <summary>
    /// Reads streamingAssets/&lt;tableName&gt;.json as id-keyed rows, each a column-to-string map,
    /// and returns the first row whose "id" column equals key. Ids are compared as text, hence the
    /// ToString calls, and First throws if no row matches.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, string> TableRow(string tableName, string key) {
        string json = System.IO.File.ReadAllText(System.IO.Path.Combine(Application.streamingAssetsPath, tableName + ".json"));
        var rows = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>>(json);
        return rows.Values.First(x => x["id"] == key);
    }
}
