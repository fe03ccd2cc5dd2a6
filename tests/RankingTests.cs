/*
 * Drives the ranking screens, their server calls and the platinum trial through the engine host,
 * with RankingServer answering on a loopback port. The constructor points the game's functions
 * host at that port through GAME_HOST_MAP before starting the server, and Down swaps the mapping
 * to a port with no listener so that requests fail. Because the server answers in wall time, tests
 * wait with Until, which mixes frames and short sleeps for up to 30 seconds, instead of the
 * frame-counted waits of the base class. Results are read from UI objects, PlayerPrefs keys and
 * EngineHost.Log, whose order shows the order of requests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Ranking and the platinum trial, with the ranking functions stand-in running on loopback.
public class RankingTests : GameTestBase {
    private const string FUNCTIONS_HOST = "functions.example";
    private const string KEY_READ_FIRST_RULE = "zalvano_ranking_read_first_rule";
    private const string KEY_TREASURE_OFFSET = "zalvano_ranking_treasure_offset";
    private const string KEY_TIME_OF_GET = "zalvano_ranking_time_of_get";
    /// <summary>
    /// One port for the whole class, picked once when the type is initialized; each test starts and
    /// stops its own server on it.
    /// </summary>
    private static readonly int port = FreePort();
    /// <summary>
    /// A single shared client serves every direct call the tests make to the server, outside the
    /// game.
    /// </summary>
    private static readonly HttpClient http = new HttpClient();
    private readonly RankingServer server;

    public RankingTests() {
        // The mapping is set before the server starts and before any screen opens, so the game's
        // first request already goes to the loopback port.
        Up();
        server = RankingServer.Start(port);
    }

    public override void Dispose() {
        // The server is stopped before the engine reset, so each test's server ends with its test.
        server.Stop();
        base.Dispose();
    }

    #region helpers
    private static int FreePort() {
        // Port 0 lets the system pick any free port; the listener is stopped at once so only the
        // number is kept.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int freePort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return freePort;
    }

    // the game's functions host goes to the stand-in, or to a port where nothing listens
    private static void Up() {
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", FUNCTIONS_HOST + "=127.0.0.1:" + port);
    }

    private static void Down() {
        // A freshly picked free port has no listener, so the game's requests are refused and its
        // failure paths run.
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", FUNCTIONS_HOST + "=127.0.0.1:" + FreePort());
    }

    // runs frames (the server answers in wall time) until the condition holds
    private static void Until(Func<bool> until) {
        Stopwatch watch = Stopwatch.StartNew();
        // Each pass runs one frame and sleeps 1 ms to give the server thread time to answer; the
        // 30 s limit is wall time, not a frame count.
        while (!until() && watch.Elapsed.TotalSeconds < 30) {
            EngineHost.RunFrame(FRAME);
            Thread.Sleep(1);
        }
        // The condition is checked once more so the assertion reports the state at the end of the
        // wait.
        Assert.True(until(), "condition not reached");
    }

    private static int LogCount(string part) {
        // Counts log lines that contain part anywhere; the tests match fixed message texts and the
        // opening of logged JSON this way.
        return EngineHost.Log.Count(x => x.Contains(part));
    }

    private void PostUser(string userId, string name, string flagId, int score, int power = 10) {
        // Builds the same user record the game sends and posts it straight to the server, so other
        // players exist in the ranking without driving any UI for them.
        ZalvanoLoginManager.RankingUserData user = new ZalvanoLoginManager.RankingUserData { userId = userId, name = name, flagId = flagId, score = score, power = power };
        StringContent content = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
        // Result blocks until the post completes, and a non-success status throws, failing the
        // test there.
        http.PostAsync("http://127.0.0.1:" + port + "/prodUpdateUserInfo", content).Result.EnsureSuccessStatusCode();
    }

    private ZalvanoLoginManager.RankingData GetRanking(int dayOffset) {
        // Asks the server for the ranking as seen by this device's ranking id, for the day given
        // by dayOffset.
        string url = "http://127.0.0.1:" + port + "/prodGetRanking?userId=" + ZalvanoPlayerData.GetRankingUniqueID() + "&order=desc&dayOffset=" + dayOffset;
        return JsonConvert.DeserializeObject<ZalvanoLoginManager.RankingData>(http.GetStringAsync(url).Result);
    }

    // a player who has named himself and chosen a flag opens the ranking and waits until the tabs are built
    private static RankingTopUI OpenTop() {
        // Marking the first rule as read skips the rule screen, and a non-empty RankId skips the
        // name and flag screens, so the screen goes straight to its server checks.
        PlayerPrefs.SetInt(KEY_READ_FIRST_RULE, 1);
        if (ZalvanoPlayerData.instance.RankId == string.Empty) {
            ZalvanoPlayerData.instance.RankId = "Me";
            ZalvanoPlayerData.instance.RankFlag = "2";
        }
        RankingTopUI top = Open<RankingTopUI>("UI/ui_rankingTop", (ui) => ui.Setup(RankingTopUI.RankingCheckState.CreateID));
        // The five progress units exist only after the checks are done; the extra frames let their
        // texts and images settle before tests read them.
        Until(() => top.progressUnitParent.childCount == 5);
        Frames(5);
        return top;
    }

    private static void Close(RankingTopUI top) {
        top.OnClickCloseBtn();
        // A destroyed Unity object compares equal to null, so this waits until the screen is gone.
        Until(() => top == null);
    }

    private static RankingTopUI ShowRankingTab() {
        RankingTopUI top = OpenTop();
        // Tab 1 is the ranking tab; selecting it is what makes the game fetch the ranking.
        top.OnClickTagBtn(1);
        return top;
    }
    #endregion

    // first rule, name, flag, day check, registration, then the tabs (the ranking is fetched only for its tab); closing is refused until then
    [Fact]
    public void Entry_AsksRuleNameAndFlag_RegistersUser_ThenAllowsClosing() {
        // A stored score for trial index 2 that the registration must carry: the server later
        // reports 70 for this user.
        ZalvanoPlayerData.instance.RankingScores[2] = 70;

        RankingTopUI top = Open<RankingTopUI>("UI/ui_rankingTop", (ui) => ui.Setup(RankingTopUI.RankingCheckState.CreateID));
        RankingFirstUI first = Last<RankingFirstUI>();
        Assert.NotNull(first);
        // The rule screen comes first; the name input does not exist until the rule screen is
        // closed.
        Assert.Null(Last<RankingInputUI>());
        // Closing is asked for while the entry flow is unfinished, and 30 frames later the screen
        // still exists.
        top.OnClickCloseBtn();
        Frames(30);
        Assert.True(top != null);

        first.OnClickCloseBtn();
        Frames(1);
        // Closing the rule screen stores that it was read, which lets OpenTop skip it in later
        // tests.
        Assert.Equal(1, PlayerPrefs.GetInt(KEY_READ_FIRST_RULE, 0));
        RankingInputUI input = Last<RankingInputUI>();
        input.inputName.text = "Tester";
        input.OnClickConfirmBtn();
        Frames(1);
        Assert.Equal("Tester", ZalvanoPlayerData.instance.RankId);

        RankingFlagUI flag = Last<RankingFlagUI>();
        // The flag button at index 2 shows flag_2, tying the button index to the flag id "2"
        // chosen next.
        Assert.Equal("flag_2", flag.imgFlags[2].sprite.texture.name);
        flag.OnClickFlagBtn(2);
        Assert.Equal("2", ZalvanoPlayerData.instance.RankFlag);

        Until(() => top.progressUnitParent.childCount == 5);
        // The day check's reply, with isChange false, must be logged before the registration's
        // user JSON; the later comparison proves that order.
        int check = EngineHost.Log.FindIndex(x => x.Contains("\"isChange\":false"));
        int register = EngineHost.Log.FindIndex(x => x.StartsWith("{\"userId\""));
        Assert.True(check >= 0 && check < register);
        // No ranking JSON is logged yet: the entry flow alone does not fetch the ranking.
        Assert.Equal(0, LogCount("{\"rankGroup\""));
        // Single fails unless exactly one user is on the server, the one this entry flow
        // registered.
        ZalvanoLoginManager.RankingUserData me = GetRanking(0).list.Single();
        Assert.Equal("Tester", me.name);
        Assert.Equal("2", me.flagId);
        Assert.Equal(70, me.score);
        Assert.Equal(ZalvanoPlayerData.instance.GetPlayerPower(), me.power);
        Assert.Equal(ZalvanoPlayerData.instance.GetCurrentCharacterData().Level, me.lv);
        // The connecting overlay must be gone before closing is allowed.
        Until(() => Last<InterConectUI>() == null);

        Close(top);
        // A successful close stores a value under the time-of-get key.
        Assert.NotEqual(string.Empty, PlayerPrefs.GetString(KEY_TIME_OF_GET, string.Empty));
    }

    // one unit per user in the server's order, with its flag (flag 0 for a missing or unknown one) and trophy
    [Fact]
    public void RankingTab_ListsUsersByScoreWithFlagsTrophiesAndOwnRank() {
        // Bob's flag 99 and Carol's null flag both show flag_0 below, and the player's 150 places
        // them third, between 200 and 100.
        PostUser("a", "Alice", "1", 300, 40);
        PostUser("b", "Bob the blockhead", "99", 100, 20);
        PostUser("c", "Carol", null, 200, 30);
        ZalvanoPlayerData.instance.RankingScores[0] = 150;

        RankingTopUI top = ShowRankingTab();
        // Four units: the three posted users and the player, whom OpenTop registered.
        Until(() => top.topUnitParent.childCount == 4);
        // Exactly one ranking reply is logged, so opening the tab fetched once.
        Assert.Equal(1, LogCount("{\"rankGroup\""));

        RankingTopUnit[] units = Enumerable.Range(0, 4).Select(i => top.topUnitParent.GetChild(i).GetComponent<RankingTopUnit>()).ToArray();
        Assert.Equal(new[] { "Alice", "Carol", "Me", "Bob the blockhead" }, units.Select(x => x.textName.text));
        Assert.Equal(new[] { "300", "200", "150", "100" }, units.Select(x => x.textPoint.text));
        Assert.Equal("40", units[0].textPower.text);
        Assert.Equal(new[] { "flag_1", "flag_0", "flag_2", "flag_0" }, units.Select(x => x.imgFlag.sprite.texture.name));
        // The trophy is the unit's last child; rank 3 falls in the bracket that uses RankingIcon2.
        Transform trophy = units[2].transform.GetChild(units[2].transform.childCount - 1);
        Assert.StartsWith("RankingIcon2", trophy.name);
        Assert.Equal("3", trophy.GetComponent<Text>().text);
        // The group text ends with the player's own rank and contains group 1, formatted from the
        // localized template.
        Assert.EndsWith(L("UI_RANKIING_NOW_RANK") + "3", top.textGropup.text);
        Assert.Contains(string.Format(LocalizationManager.instance.GetString("UI_RANKING_GROUP", true), "1"), top.textGropup.text);
    }

    // the trophy of the bracket carries the rank
    [Fact]
    public void TopUnit_TrophyFollowsRankBrackets() {
        // Units are copies of the template held by the prefab's RankingTopUI, not parts of an open
        // screen.
        RankingTopUnit template = Resources.Load<GameObject>("UI/ui_rankingTop").GetComponent<RankingTopUI>().unit;
        ZalvanoLoginManager.RankingUserData user = new ZalvanoLoginManager.RankingUserData { name = "x" };
        // Pairs of rank and expected icon at each bracket edge: 1 alone, 2 to 10, 11 to 20, 21 to
        // 50, and 51 past the last bracket.
        var cases = new[] { (1, 1), (2, 2), (10, 2), (11, 3), (20, 3), (21, 4), (50, 4), (51, 5) };
        foreach (var (rank, icon) in cases) {
            RankingTopUnit unit = UnityEngine.Object.Instantiate(template);
            unit.gameObject.SetActive(true);
            unit.Setup(rank, user, "Flag/flag_0");
            // One frame lets the trophy that Setup adds appear as the unit's last child.
            Frames(1);
            Transform trophy = unit.transform.GetChild(unit.transform.childCount - 1);
            Assert.StartsWith("RankingIcon" + icon, trophy.name);
            Assert.Equal(rank.ToString(), trophy.GetComponent<Text>().text);
        }
    }

    // a blocked player sees the message and no list, and the yesterday offset is dropped
    [Fact]
    public void RankingTab_BlockedPlayer_ShowsMessageAndNoList() {
        PostUser("a", "Alice", "1", 300);
        // The cheater flag is what blocks the player; the stored treasure offset 2 must turn into
        // -1.
        ZalvanoPlayerData.instance.IsCheater = true;
        PlayerPrefs.SetInt(KEY_TREASURE_OFFSET, 2);

        RankingTopUI top = ShowRankingTab();
        Until(() => Last<CommonInfoUI>() != null);
        // The block message's title ends with the player's RankUid.
        Assert.Equal(L("RANKING_BLOCK_TITLE") + ZalvanoPlayerData.instance.RankUid, Last<CommonInfoUI>().textTitle.text);
        // Sixty more frames give a late list time to appear, so an empty parent means none was
        // built.
        Frames(60);
        Assert.Equal(0, top.topUnitParent.childCount);
        Assert.Equal(-1, PlayerPrefs.GetInt(KEY_TREASURE_OFFSET, 0));
    }

    // a failed fetch retries three times (5 s apart), then the tab stays empty and the screen can close
    [Fact]
    public void RankingTab_FailedFetch_RetriesThreeTimesThenGivesUp() {
        RankingTopUI top = OpenTop();
        // The screen opened with the server reachable; only the tab's fetch goes to the dead port.
        Down();
        top.OnClickTagBtn(1);
        // Four failures are the first try and three retries; at 5 s apart they need wall time,
        // which Until allows.
        Until(() => LogCount("GetRankData fail.") == 4);
        Assert.Equal(3, LogCount("retry to get rank data"));
        Frames(60);
        Assert.Equal(0, top.topUnitParent.childCount);
        Close(top);
    }

    // a day check that fails is asked again, and the screen goes on once it is answered
    [Fact]
    public void DayCheck_Failed_AskedAgainUntilAnswered() {
        // The mapping points nowhere before the screen opens, so the first day check fails.
        Down();
        PlayerPrefs.SetInt(KEY_READ_FIRST_RULE, 1);
        ZalvanoPlayerData.instance.RankId = "Me";
        ZalvanoPlayerData.instance.RankFlag = "1";
        RankingTopUI top = Open<RankingTopUI>("UI/ui_rankingTop", (ui) => ui.Setup(RankingTopUI.RankingCheckState.CreateID));
        // Two failures show the check was asked again; Up then lets a later attempt reach the
        // server.
        Until(() => LogCount("DayChangeCheck fail.") >= 2);
        Up();
        Until(() => top.progressUnitParent.childCount == 5);
        Until(() => Last<InterConectUI>() == null);
        Close(top);
    }

    // a registration sent with the network off fails and is sent again 5 s later
    [Fact]
    public void Registration_NetworkOff_RetriesAfterFiveSeconds() {
        bool stopped = false;
        // The log callback cuts the network the moment the registration JSON is logged, so that
        // request fails while earlier ones succeed.
        Application.LogCallback cut = (condition, stack, type) => {
            if (!stopped && condition.StartsWith("{\"userId\"")) {
                stopped = true;
                Environment.SetEnvironmentVariable("GAME_NETWORK", "off");
            }
        };
        Application.logMessageReceived += cut;
        try {
            PlayerPrefs.SetInt(KEY_READ_FIRST_RULE, 1);
            ZalvanoPlayerData.instance.RankId = "Me";
            ZalvanoPlayerData.instance.RankFlag = "1";
            RankingTopUI top = Open<RankingTopUI>("UI/ui_rankingTop", (ui) => ui.Setup(RankingTopUI.RankingCheckState.CreateID));
            Until(() => LogCount("UpdateUserInfo fail") == 1);
            // Time.time is engine time, the clock the retry wait is measured in.
            float failedAt = Time.time;
            Environment.SetEnvironmentVariable("GAME_NETWORK", null);
            // The server still has no user, which proves the first registration never arrived.
            Assert.Empty(GetRanking(0).list);
            Until(() => top.progressUnitParent.childCount == 5);
            // The retry came no sooner than 5 s of engine time after the failure.
            Assert.True(Time.time - failedAt >= 5f);
            Assert.Equal("Me", GetRanking(0).list.Single().name);
        } finally {
            Application.logMessageReceived -= cut;
            Environment.SetEnvironmentVariable("GAME_NETWORK", null);
        }
    }

    // the treasure of the score, its rewards, the five trial groups; opening it grants the rewards once a day
    [Fact]
    public void ProgressTab_OpenTreasure_GrantsRewardsOncePerDay() {
        // Scores 1200 and 800 sum to the 2000 shown; 2000 reaches treasure 2, and the next
        // threshold is 3000.
        ZalvanoPlayerData.instance.RankingScores = new[] { 1200, 800, 0, 0, 0 };
        RankingTopUI top = OpenTop();

        Assert.Equal("2000", top.textScore.text);
        Assert.Equal(L("TREASURE_NAME_2"), top.textTreasureName.text);
        Assert.Equal(string.Format(L("UI_RANKING_TRIAL_NEXT_UNLOCK"), 3000), top.textNextTreasure.text);
        Assert.Equal("x200", top.textRewradCounts[0].text);
        Assert.Equal("x3", top.textRewradCounts[1].text);
        Assert.Equal("treasure_2", top.imageTreasure.sprite.texture.name);
        RankingProgressUnit[] units = Enumerable.Range(0, 5).Select(i => top.progressUnitParent.GetChild(i).GetComponent<RankingProgressUnit>()).ToArray();
        Assert.Equal(new[] { "1200", "800", "0", "0", "0" }, units.Select(x => x.textScore.text));
        Assert.Equal(L("TRIAL_NAME_2"), units[1].textName.text);
        // The second level text shows for a score of 1200 but not for 800.
        Assert.True(units[0].textLevels[1].gameObject.activeSelf);
        Assert.False(units[1].textLevels[1].gameObject.activeSelf);
        Assert.True(top.btnOpenTreasure.interactable);

        long violet = ZalvanoPlayerData.instance.Violet;
        // Opening asks for confirmation; after Yes the reward screen's confirm button becomes
        // usable once the rewards are granted.
        top.OnClickOpenTreasureBtn();
        Until(() => Last<CommonInfoUI>() != null);
        Last<CommonInfoUI>().OnClickYesBtn();
        Until(() => Last<RankingRewardUI>() != null && Last<RankingRewardUI>().btnConfirm.interactable);
        Assert.Equal(violet + 200, (long)ZalvanoPlayerData.instance.Violet);
        // The x3 reward lands as 3 of item 302 and the x200 as 200 violet.
        Assert.Equal(3, ZalvanoPlayerData.instance.GetItemCount(302));
        Assert.True(ZalvanoPlayerData.instance.AlreadyOpenTodayTreasure);
        Assert.False(top.btnOpenTreasure.interactable);
        Last<RankingRewardUI>().OnClickCloseBtn();
        Close(top);

        // Reopening on the same day keeps the button disabled, because AlreadyOpenTodayTreasure
        // stays set.
        top = OpenTop();
        Assert.False(top.btnOpenTreasure.interactable);
    }

    // the treasure level: none below the lowest point, else the highest point the score reaches
    [Fact]
    public void ProgressTab_TreasureLevelFollowsTrialRewardPoints() {
        // Each case holds the score of trial 0, the expected name key, the next threshold (0 when
        // no next text shows) and whether opening is allowed: 999 is below the first point 1000,
        // 2999 still gives level 2, and 3000 is the top level with nothing next.
        var cases = new[] {
            (999, "UI_RANKING_TRIAL_UNLOCK", 1000, false),
            (1000, "TREASURE_NAME_1", 2000, true),
            (2999, "TREASURE_NAME_2", 3000, true),
            (3000, "TREASURE_NAME_3", 0, true),
        };
        foreach (var (score, name, next, canOpen) in cases) {
            ZalvanoPlayerData.instance.RankingScores[0] = score;
            RankingTopUI top = OpenTop();
            Assert.Equal(L(name), top.textTreasureName.text);
            // A null next text counts as empty.
            Assert.Equal(next == 0 ? string.Empty : string.Format(L("UI_RANKING_TRIAL_NEXT_UNLOCK"), next), top.textNextTreasure.text ?? string.Empty);
            Assert.Equal(canOpen, top.btnOpenTreasure.interactable);
            Close(top);
        }
    }

    // on a new day the scores reset, the treasure closes, and yesterday's rank reward is granted once;
    // the states run day check, registration, today's ranking, yesterday's ranking
    [Fact]
    public void NewDay_ResetsTrial_GrantsYesterdaysRankReward() {
        DateTime yesterday = new DateTime(2026, 12, 17, 12, 0, 0, DateTimeKind.Utc);
        // The server's clock is set a day back, so the posts below are stored for the earlier day.
        server.Clock = () => yesterday;
        string uid = ZalvanoPlayerData.GetRankingUniqueID();
        // A day check recorded at the earlier clock makes the game's later check report a change.
        http.GetStringAsync("http://127.0.0.1:" + port + "/prodCheckDateChange?userId=" + uid).Wait();
        PostUser("a", "Alice", "1", 500);
        PostUser(uid, "Me", "2", 100);
        // Moving the clock one day on makes the game see a new day when the screen opens.
        server.Clock = () => yesterday.AddDays(1);
        ZalvanoPlayerData.instance.RankingScores[0] = 100;
        ZalvanoPlayerData.instance.AlreadyOpenTodayTreasure = true;
        long violet = ZalvanoPlayerData.instance.Violet;

        RankingTopUI top = OpenTop();
        // The rank reward screen shows for the earlier day's rank 2, behind Alice's 500.
        Until(() => Last<RankingRankRewardUI>() != null && Last<RankingRankRewardUI>().btnConfirm.interactable);

        RankingRankRewardUI reward = Last<RankingRankRewardUI>();
        Assert.Equal(string.Format(L("RANKING_GET_REWARD_TITLE_RANK"), 2), reward.textTitle.text);
        // Rank 2 grants 300 violet and 3 of item 302 here.
        Assert.Equal(violet + 300, (long)ZalvanoPlayerData.instance.Violet);
        Assert.Equal(3, ZalvanoPlayerData.instance.GetItemCount(302));
        // The treasure offset is stored as -1 after the day change.
        Assert.Equal(-1, PlayerPrefs.GetInt(KEY_TREASURE_OFFSET, 0));
        // The new day zeroes every trial score and clears the opened-today flag.
        Assert.All(ZalvanoPlayerData.instance.RankingScores, x => Assert.Equal(0, x));
        Assert.False(ZalvanoPlayerData.instance.AlreadyOpenTodayTreasure);

        int check = EngineHost.Log.FindIndex(x => x.Contains("\"isChange\":true"));
        int register = EngineHost.Log.FindIndex(x => x.StartsWith("{\"userId\""));
        List<int> rankings = Enumerable.Range(0, EngineHost.Log.Count).Where(i => EngineHost.Log[i].StartsWith("{\"rankGroup\"")).ToList();
        // Log order: change check, registration, then two ranking replies, the current day's
        // first; the second contains Alice, so it is the earlier day's.
        Assert.True(check >= 0 && check < register && rankings.Count == 2 && register < rankings[0]);
        Assert.Contains("\"Alice\"", EngineHost.Log[rankings[1]]);
    }

    // the rank rewards and the trial rewards
    [Fact]
    public void Rules_ListRankRewardsAndTrialRewards() {
        RankingRuleUI rule = Open<RankingRuleUI>("UI/ui_rankingRule", (ui) => ui.Setup());
        // Five rule units are built, one per rank bracket.
        Until(() => rule.unitParent.childCount == 5);
        RankingRuleUnit first = rule.unitParent.GetChild(0).GetComponent<RankingRuleUnit>();
        RankingRuleUnit second = rule.unitParent.GetChild(1).GetComponent<RankingRuleUnit>();
        Assert.Equal(string.Format(L("UI_RANKING_FINAL_RANK"), "1"), first.textRank.text);
        // Bracket labels fill one template: a single rank as 1, a range as 2~10.
        Assert.Equal(string.Format(L("UI_RANKING_FINAL_RANK"), "2~10"), second.textRank.text);
        Assert.Equal("Platnum Trophy", first.textTrophyName.text);
        Assert.StartsWith("RankingIcon1", first.trophyPos.GetChild(0).name);
        Assert.Equal(new[] { "x 500", "x 10000", "x 5" }, first.textRewardCount.Select(x => x.text));
        // Only the first bracket has an image in its third reward slot.
        Assert.Equal(1, first.imgRewardPos[2].childCount);
        Assert.Equal(0, second.imgRewardPos[2].childCount);

        RankingTrialRuleUI trialRule = Open<RankingTrialRuleUI>("UI/ui_rankingTrialRule", (ui) => ui.Setup());
        // Three trial rule units; the first lists the top treasure, level 3.
        Until(() => trialRule.unitParent.childCount == 3);
        RankingTrialRuleUnit top = trialRule.unitParent.GetChild(0).GetComponent<RankingTrialRuleUnit>();
        Assert.Equal(L("TREASURE_NAME_3"), top.textTreasureName.text);
        Assert.Equal("treasure_3", top.imageTreasure.sprite.texture.name);
        Assert.Equal(new[] { "x 300", "x 2", "x 5000" }, top.textRewardCount.Select(x => x.text));
    }

    // a challenge starts the trial in its area; its quest clear opens the score, which keeps the new best
    [Fact]
    public void Trial_ChallengeThenQuestClear_ScoresKeepsBestAndCompletesClear() {
        // The last area is where the player is sent back after the trial, and the selected realm
        // is set so the challenge can be seen clearing it.
        ZalvanoPlayerData.instance.LastAreaID = 5;
        ZalvanoPlayerData.instance.SelectRealmIdx = 1;
        RankingTopUI top = OpenTop();
        // Challenging from unit 0 activates the trial and moves the current area to 302.
        top.progressUnitParent.GetChild(0).GetComponent<RankingProgressUnit>().OnClickChallengeBtn(1);
        Assert.True(RankingManager.instance.isActive);
        Assert.Equal(302, ZalvanoPlayerData.instance.CurrentAreaID);
        Assert.Equal(ZalvanoPlayerData.SELECT_NONE, ZalvanoPlayerData.instance.SelectRealmIdx);
        Until(() => SceneManager.instance.CurrentSceneName == "Battle" && top == null);

        QuestClearUI questClear = null;
        // The quest clear UI is loaded directly and given a frame to set up before the clear event
        // is sent.
        ResourceManager.instance.LoadGameObject<QuestClearUI>("UI/ui_questClear", (ui) => questClear = ui);
        Until(() => questClear != null);
        Frames(1);
        int completes = 0;
        // Completion events are counted; the count must be 1 once the score screen is closed.
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleShowQuestClearComplete, (args) => completes++);
        EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClear);
        Until(() => Last<RankingScoreUI>() != null);

        RankingScoreUI score = Last<RankingScoreUI>();
        Assert.Equal("1200", score.textScore.text);
        // A new best shows the new-score image, not the plain one.
        Assert.True(score.imageNewScore.activeSelf);
        Assert.False(score.imageScore.activeSelf);
        Assert.Equal(1200, ZalvanoPlayerData.instance.RankingScores[0]);
        Assert.Equal(1200, ZalvanoPlayerData.instance.score);
        Assert.False(RankingManager.instance.isActive);
        // The quest clear's animation history stays empty while the trial's score screen is shown.
        Assert.Empty(questClear.skeletonGraphic.AnimationState.History);

        score.OnClickCloseBtn();
        Assert.Equal(1, completes);
        // Closing sets the current area back to the last area, 5.
        Assert.Equal(5, ZalvanoPlayerData.instance.CurrentAreaID);
    }

    // a trial given up scores its waves, keeps the better stored best and returns to HomeTop
    [Fact]
    public void Trial_Retire_ScoresWavesKeepsBestReturnsHome() {
        // A stored best of 5000 for trial 1 is higher than the retire score and must stay.
        ZalvanoPlayerData.instance.RankingScores[1] = 5000;
        PlatinumTrialData trial = TableManager.instance.GetLoadedTable<PlatinumTrialTable>("platinumTrial").dicTableData[3];
        // Four waves counted in the trial's area give the retire score of 40 checked below.
        TableManager.instance.GetLoadedTable<AreaTable>("area").dicTableData[trial.areaId].currentWaveCount = 4;
        // The trial is registered directly, without the ranking screen.
        RankingManager.instance.RegisterEvent(trial);

        EventManager.instance.SendEvent(EventManager.EventID.RetireUiBossBtn);
        Until(() => Last<RankingScoreUI>() != null);
        RankingScoreUI score = Last<RankingScoreUI>();
        Assert.Equal("40", score.textScore.text);
        // Not a new best, so the plain score image shows.
        Assert.True(score.imageScore.activeSelf);
        Assert.Equal(5000, ZalvanoPlayerData.instance.RankingScores[1]);
        Assert.False(RankingManager.instance.isActive);

        score.OnClickCloseBtn();
        Until(() => SceneManager.instance.CurrentSceneName == "HomeTop");
    }
}
