/*
 * Runs the ranking screen as a chain of RankingCheckState steps: name entry, flag choice, a server
 * day-change check, registering the player's data, fetching the group ranking and, when days have
 * passed, an earlier day's ranking for a rank reward. CheckRankingState either starts an async
 * request, whose callback later moves rankingCheckState and calls CheckRankingState again, or
 * advances the state itself and recurses. At Done it draws the selected tab through the StartSetUI
 * coroutine. The Progress tab shows the treasure tier earned by score and five trial groups. The
 * Ranking tab lists the group's players. PlayerPrefs carry the read-rules flag, the last close
 * timestamp and the pending reward offset between sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using MovementEffects;
using Spine.Unity;

public class RankingTopUI : ZalvanoUIBase
{
    //--------------------------------------------------------------------------
    public delegate void OnCloseRankingUICallback(bool needUpdate);
    //--------------------------------------------------------------------------
    private RankingCheckState rankingCheckState;
    /// <summary>
    /// Selects which tab UpdateTagInfo and StartSetUI draw; its int value is also the index into
    /// tags_active, tags_name and group.
    /// </summary>
    private RankingTag rankingTag;
    //--------------------------------------------------------------------------
    private const string KEY_RANKING_READ_FIRST_Rule                = "zalvano_ranking_read_first_rule";
    /// <summary>
    /// Holds the server timestamp, as a string of Unix seconds, saved by OnClickCloseBtn;
    /// GetDayChangeData reads it to count the days since the last visit.
    /// </summary>
    private const string KEY_RANKING_TIME_OF_GET                    = "zalvano_ranking_time_of_get";
    /// <summary>
    /// Number of days back (1 to 3) to ask for a ranking reward, or -1 when none is pending;
    /// GetRankData clears it on a block and GetYesterdayRankReward clears it once the reward is
    /// shown.
    /// </summary>
    private const string KEY_RANKING_TREASURE_OFFSET                = "zalvano_ranking_treasure_offset";
    //--------------------------------------------------------------------------
    private const string SPINE_ANIM_KEY_GLOW = "Glow";//常にGlow
    private const string SPINE_ANIM_KEY_OPEN = "Open";//Openさせて最後Glow
    //--------------------------------------------------------------------------
    private const string UI_RANKING_TRIAL_UNLOCK                    = "UI_RANKING_TRIAL_UNLOCK";
    private const string UI_RANKING_TRIAL_NEXT_UNLOCK               = "UI_RANKING_TRIAL_NEXT_UNLOCK";
    private const string RANKING_GET_REWARD_INFO                    = "RANKING_GET_REWARD_INFO";
    private const string UI_RANKING_GROUP                           = "UI_RANKING_GROUP";
    private const string UI_RANKIING_NOW_RANK                       = "UI_RANKIING_NOW_RANK";
    //--------------------------------------------------------------------------
    private const int fontSize_big = 32;
    /// <summary>
    /// Besides sizing inactive tab labels, this value (30) is passed as the fourth argument of the
    /// GetRankingData call in GetRankData.
    /// </summary>
    private const int fontSize_small = 30;
    //--------------------------------------------------------------------------
    private const long onedaySec = 86400; // 1日の秒数
    //--------------------------------------------------------------------------
    private const string SOUNDFX_TREASURE_OPEN = "lvup_general";
    //--------------------------------------------------------------------------
    private string[] spineSkinName = { "Platinum", "Gold", "Silver", "Bronze", "Wood" };
    /// <summary>
    /// Prefixed to a reward row's icon name to form the resource path loaded in LoadTreasureIcon.
    /// </summary>
    private readonly string PATH_TREASURE_TITLE = "RankingTreasure/";
    private readonly string PATH_FLAG_TITLE = "Flag/";
    /// <summary>
    /// One color per trial group, indexed by group id minus one in StartSetUI, so five groups need
    /// exactly these five entries.
    /// </summary>
    private Color[] trialColors = new Color[]
    { new Color(0.43529f, 0.07058f, 0.00000f, 1f),
      new Color(0.00000f, 0.21960f, 0.43529f, 1f),
      new Color(0.00000f, 0.43529f, 0.11372f, 1f) ,
      new Color(0.43529f, 0.34509f, 0.00000f, 1f) ,
      new Color(0.34901f, 0.01176f, 0.43921f, 1f) };
    //--------------------------------------------------------------------------
    public Transform topUnitParent;
    public RankingTopUnit unit;
    public Text textGropup;
    public Text textEndTime;
    public GameObject[] tags_active;  // タグを有効無効
    public Text[] tags_name;
    public GameObject[] group;
    public Text textDay;
    private readonly Color fontColor_big_outline = new Color(0.03137f, 0.06274f, 0.36862f, 1f);
    private readonly Color fontColor_small = new Color(0.62352f, 0.68627f, 0.75294f, 1f);
    private readonly Color fontColor_small_outline = new Color(0.03921f, 0.13333f, 0.33333f, 1f);
    /// <summary>
    /// Rank set by GetRankingRewardData: one-based position in the earlier day's list, or 0 when
    /// the player's id is not in that list.
    /// </summary>
    private int yesterdayRank = -1;
    private RankRewardData yesterdayRankReward;
    /// <summary>
    /// Set when the server reports a block; the Ranking tab then draws nothing.
    /// </summary>
    private bool isBlock = false;
    //--------------------------------------------------------------------------
    public Transform progressUnitParent;
    public RankingProgressUnit progressUnit;
    public Text textTreasureName;
    public Text textScore;
    public Text textNextTreasure;
    public Transform[] rewradsParent;
    public Text[] textRewradCounts;
    public Button btnOpenTreasure; // トレジャーを開くボタン
    public SkeletonGraphic skeletonGraphic;
    public Image imageTreasure;
    /// <summary>
    /// Index into the reward table of the tier reached by the score, or -1 when the score reaches
    /// no tier; OnSpineComplete uses it to pick the reward.
    /// </summary>
    public int nowTreasure = -1;
    private CoroutineHandle coroutineUpdateEndTime;
    private InterConectUI interConectUI;
    private List<PlatinumTrialData> platinumTrialDataList;
    private List<PlatinumTrialRewardData> platinumTrialRewardDataList;
    private List<RankingTopUnit> RankingTopUnitList = new List<RankingTopUnit>();
    private List<RankingProgressUnit> RankingProgressUnitList = new List<RankingProgressUnit>();
    private CoroutineHandle coroutineStartSetUI;
    private ZalvanoLoginManager.RankingData rankingData;
    private ZalvanoLoginManager.CheckDateChangeData checkDateChangeData;
    private string RankUid;
    /// <summary>
    /// Counts failed GetRankData attempts; it goes back to zero once the data is accepted.
    /// </summary>
    private int retryCount;
    private readonly int retryCountMAX = 3;
    /// <summary>
    /// Highest day offset GetRankDataYesterday may try after failures, loaded from the saved
    /// offset.
    /// </summary>
    private int offsetMax = -1;
    /// <summary>
    /// Records that a GetRankData attempt finished, even with null data, so StartSetUI does not
    /// start another fetch; OnClickTagBtn resets it.
    /// </summary>
    private bool isLoadedRanking = false;
    private long nowOpenTime;
    private long lastOpenTime;
    /// <summary>
    /// True while StartSetUI is building a tab; OnClickTagBtn ignores taps meanwhile.
    /// </summary>
    private bool isSetting;
    /// <summary>
    /// Blocks a second confirm dialog for the treasure; it is cleared only on cancel.
    /// </summary>
    private bool isClickTreasure;
    /// <summary>
    /// Set once a trial is chosen, so later taps cannot start a second scene change.
    /// </summary>
    private bool isSwitch;
    //--------------------------------------------------------------------------
    private void OnDisable()
    {
        // Both coroutines touch this UI's widgets, so they are stopped when it is disabled rather
        // than left running.
        Timing.KillCoroutines(coroutineStartSetUI);
        Timing.KillCoroutines(coroutineUpdateEndTime);
    }
    //--------------------------------------------------------------------------
    public void Setup(RankingCheckState p_rankingCheckState)
    {
        RankUid = ZalvanoPlayerData.GetRankingUniqueID();
        rankingCheckState = p_rankingCheckState;

        // The first time, the rules screen is shown and the state chain starts only after it is
        // closed; later visits start the chain at once.
        if (PlayerPrefs.GetInt(KEY_RANKING_READ_FIRST_Rule, 0) == 0)
        {
            UIManager.instance.OpenUI<RankingFirstUI>("UI/ui_rankingFirst",
            (ui) =>
            {
                ui.Setup(() =>
                {
                    PlayerPrefs.SetInt(KEY_RANKING_READ_FIRST_Rule, 1);
                    CheckRankingState();
                });
            });
        }
        else
        {
            CheckRankingState();
        }
    }
    //--------------------------------------------------------------------------
    private void CheckRankingState()
    {
        // Stays false when the current step has nothing to do, which makes the method advance the
        // state and recurse into the next step. It is set true when an async step was started,
        // because that step's callback moves the chain on itself.
        bool isNext = false;
        switch (rankingCheckState)
        {
            case RankingCheckState.CreateID:
                // With no name yet, the input UI opens; RankingUICallback then either restarts the
                // chain from CreateID or marks it Done.
                if (ZalvanoPlayerData.instance.RankId == string.Empty)
                {
                    OnClickOpenInputUIBtn();
                    isNext = true;
                }
                break;
            case RankingCheckState.SelectFlag:
                if (ZalvanoPlayerData.instance.RankFlag == string.Empty)
                {
                    OnClckOpenChangeFlagUIBtn();
                    isNext = true;
                }
                break;
            case RankingCheckState.DayChangeCheck:
                // The day-change result is fetched only once per chain; RankingUICallback clears
                // it to force a new check.
                if (checkDateChangeData == null)
                {
                    isNext = true;
                    GetDayChangeData();
                }
                break;
            case RankingCheckState.RankingRegistered:
                // Registration always talks to the server, so this step never falls through.
                isNext = true;
                RankingRegistered();
                break;
            case RankingCheckState.GetRankData:
                if (rankingData == null)
                {
                    isNext = true;
                    GetRankData();
                }
                break;
            case RankingCheckState.GetRankDataYesterday:
                // With no pending offset the step is skipped and the chain reaches Done. Otherwise
                // the search starts at one day back and may go up to the saved offset.
                int lastSavedOffset = PlayerPrefs.GetInt(KEY_RANKING_TREASURE_OFFSET, -1);
                if (lastSavedOffset != -1)
                {
                    offsetMax = lastSavedOffset;
                    isNext = true;
                    GetRankDataYesterday(1);
                }
                break;
            case RankingCheckState.Done:
                isNext = true;
                // Closes the connecting overlay opened by GetDayChangeData or by StartSetUI before
                // the tab is drawn.
                if (null != interConectUI)
                {
                    interConectUI.OnClickCloseBtn();
                }
                UpdateTagInfo();
                break;
        }
        if (!isNext)
        {
            // Works only because the enum values follow the order of the steps; reordering
            // RankingCheckState changes the flow.
            rankingCheckState++;
            CheckRankingState();
        }
    }
    //--------------------------------------------------------------------------
    private void GetDayChangeData()
    {
        // An open overlay means a day-change request is already in flight, so a second call does
        // nothing.
        if (null != interConectUI)
        {
            return;
        }

        UIManager.instance.OpenUI<InterConectUI>("UI/ui_inter_conect", (ui) =>
        {
            interConectUI = ui;

            ZalvanoLoginManager.instance.CheckDateChange(RankUid, (isSuccess, data) =>
            {
                if (!isSuccess)
                {
                    Debug.LogError("DayChangeCheck fail.");
                    // the overlay goes, so that the check below opens a new one and asks again
                    interConectUI.OnClickCloseBtn();
                    interConectUI = null;
                }
                else
                {
                    Debug.Log(JsonConvert.SerializeObject(data));
                    checkDateChangeData = data;
                    // The server timestamp is Unix seconds; it is shown as a UTC calendar date.
                    nowOpenTime = long.Parse(checkDateChangeData.timestamp);
                    textDay.text = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(nowOpenTime).ToString("yyyy-MM-dd");
                    if (checkDateChangeData.isChange)
                    {
                        ZalvanoPlayerData.instance.AlreadyOpenTodayTreasure = false;
                        for (int i = 0; i < ZalvanoPlayerData.instance.RankingScores.Length; i++)
                        {
                            ZalvanoPlayerData.instance.RankingScores[i] = 0;
                        }
                        // With no saved time, the current timestamp is used, so the difference is
                        // 0 and the offset becomes 1.
                        string timeToString = PlayerPrefs.GetString(KEY_RANKING_TIME_OF_GET, checkDateChangeData.timestamp);
                        lastOpenTime = long.Parse(timeToString);
                        float diffSec = nowOpenTime - lastOpenTime;

                        // Whole days, rounded up and kept between 1 and 3. For example, 90000 s
                        // gives 1.04, rounded up to 2; 0 s gives 0, which becomes 1; 400000 s
                        // gives 4.6, which becomes 5 and is capped at 3.
                        int diffDay = Mathf.CeilToInt(diffSec / onedaySec);
                        if (diffDay == 0)
                        {
                            diffDay = 1;
                        }
                        else if (diffDay > 3)
                        {
                            diffDay = 3;
                        }
                        PlayerPrefs.SetInt(KEY_RANKING_TREASURE_OFFSET, diffDay);
                    }
                    ZalvanoPlayerData.instance.UpdateScore();

                    // The state advances only on success. On failure the call below re-enters
                    // DayChangeCheck with no overlay and sends the request again at once.
                    rankingCheckState++;
                }
                CheckRankingState();
            });
        });
    }
    //--------------------------------------------------------------------------
    private void RankingRegistered()
    {
        // Depends on checkDateChangeData having been set by the DayChangeCheck step that runs
        // before this one.
        ZalvanoPlayerData sPlayerData = ZalvanoPlayerData.instance;

        ZalvanoLoginManager.RankingUserData sendData = new ZalvanoLoginManager.RankingUserData();
        sendData.userId = RankUid;
        sendData.name = sPlayerData.RankId;
        sendData.flagId = sPlayerData.RankFlag;
        sendData.power = sPlayerData.GetPlayerPower();
        sendData.score = sPlayerData.score;
        sendData.cheater = sPlayerData.IsCheater;
        sendData.playerId = sPlayerData.PlayerID;
        sendData.violet = (int)sPlayerData.Violet;
        sendData.lv = sPlayerData.GetCurrentCharacterData().Level;

        ZalvanoLoginManager.instance.UpdateUserInfo(sendData, (isSuccess, data) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("UpdateUserInfo fail...retry count:" + retryCount);
                // Calls itself again by name after 5 seconds until the update succeeds; retryCount
                // is only logged here, never changed.
                Invoke("RankingRegistered", 5f);
            }
            else
            {
                // When the day changed, the next step fetches the group list. Otherwise it goes
                // straight to the earlier-day reward check and keeps any group list already
                // loaded.
                if (checkDateChangeData.isChange)
                {
                    rankingCheckState++;
                }
                else
                {
                    rankingCheckState = RankingCheckState.GetRankDataYesterday;
                }
                CheckRankingState();
            }
        });
    }
    //--------------------------------------------------------------------------
    /// <summary>
    /// 終了までの時間を更新する
    /// </summary>
    private IEnumerator<float> OnStartUpdateEndTime()
    {
        // 21時なのだが、、、
        long countTime = ZalvanoPlayerData.ToUnixTime(DateTime.Today.AddHours(DateTime.Now.Hour < 21 ? 21 : 45));
        // Target is today 21:00 local time, or 45 hours after today's midnight (tomorrow 21:00)
        // once 21:00 has passed; for example, at 22:00 the countdown starts near 23:00:00.
        while (true)
        {
            // The label is first filled after one second and then refreshed every second until the
            // coroutine is killed.
            yield return Timing.WaitForSeconds(1f);
            textEndTime.text = GetCountTime(countTime);
        }
    }
    //--------------------------------------------------------------------------
    private string GetCountTime(long currentUnixTime)
    {
        // Seconds left until the target. For 3725 s: hour 1, min 3725/60 - 60 = 2, sec 5, giving
        // "01:02:05". Hours of 24 or more are shown minus 24.
        long diff = currentUnixTime - ZalvanoPlayerData.GetUnixTimeNow;
        if (diff > 0)
        {
            int hour = (int)(diff / 3600);
            int min = (int)(diff / 60 - hour * 60);
            int sec = (int)(diff % 60);
            return string.Format("{0:00}:{1:00}:{2:00}", hour >= 24 ? hour - 24 : hour, min, sec);
        }
        else
        {
            return string.Empty;
        }
    }
    //--------------------------------------------------------------------------
    private void GetRankData()
    {
        // Offset 0 asks for the current group ranking; the last argument of the callback carries
        // block information.
        ZalvanoLoginManager.instance.GetRankingData(RankUid, false, 0, fontSize_small, (isSuccess, data, block) =>
        {
            bool isDataError = !isSuccess;
            if (!isSuccess)
            {
                Debug.LogError("GetRankData fail.");
            }
            else
            {
                Debug.Log(JsonConvert.SerializeObject(data));

                // ブロックされている
                if (block != null)
                {
                    UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo",
                    (ui) =>
                    {
                        ui.Setup(LocalizationManager.instance.GetString("RANKING_BLOCK_TITLE") + block.block);
                    });
                    isBlock = true;
                    // A blocked player gets no earlier-day reward, so the pending offset is
                    // cleared and the chain jumps to Done without loading a list.
                    PlayerPrefs.SetInt(KEY_RANKING_TREASURE_OFFSET, -1);
                    rankingCheckState = RankingCheckState.Done;
                    CheckRankingState();
                    return;
                }

                if (data.list == null)
                {
                    isDataError = true;
                }
            }

            // A missing list counts as a failure. Attempts are made with retryCount 0, 1 and 2,
            // each 5 seconds apart, so at most four requests are sent. After that the last result
            // is kept even if it is null.
            if (isDataError && retryCount < retryCountMAX)
            {
                Debug.Log("retry to get rank data... count:" + retryCount);
                Invoke("GetRankData", 5f);
                retryCount++;
            }
            else
            {
                // Marks the fetch as finished so StartSetUI shows an empty tab instead of fetching
                // again when rankingData is null.
                isLoadedRanking = true;

                rankingData = data;
                retryCount = 0;
                rankingCheckState = RankingCheckState.GetRankDataYesterday;
                CheckRankingState();
            }
        });
    }
    //--------------------------------------------------------------------------
    private void GetRankDataYesterday(int p_offset)
    {
        int offset = p_offset;
        // Each attempt asks for the ranking the given number of days back; 60 is passed as the
        // fourth argument.
        ZalvanoLoginManager.instance.GetRankingData(RankUid, false, p_offset, 60, (isSuccess, data, block) =>
        {
            if (!isSuccess)
            {
                Debug.LogError("GetRankData fail.");
                // Failures walk further back one day at a time. With offsetMax 3, days 1, 2 and 3
                // are tried before the chain moves on with no reward.
                if (offset < offsetMax)
                {
                    offset++;
                    GetRankDataYesterday(offset);
                }
                else
                {
                    rankingCheckState++;
                    CheckRankingState();
                }
            }
            else
            {
                if (block == null && data != null)
                {
                    Debug.Log(JsonConvert.SerializeObject(data));

                    // A missing player id makes FindIndex return -1, so the rank becomes 0 and
                    // only a reward row that covers rank 0 can match.
                    yesterdayRankReward = GetRankingRewardData(1 + data.list.FindIndex(x => x.userId == RankUid));
                }
                rankingCheckState++;
                CheckRankingState();
            }
        });
    }
    //--------------------------------------------------------------------------
    /// <summary>
    /// 画面を作る
    /// </summary>
    private IEnumerator<float> StartSetUI()
    {
        isSetting = true;

        int i = 0;
        // Tables are loaded on the first draw and kept in fields for later tab switches.
        if (null == platinumTrialDataList)
        {
            platinumTrialDataList = TableManager.instance.GetLoadedTable<PlatinumTrialTable>("platinumTrial").listTableData;
        }
        if (null == platinumTrialRewardDataList)
        {
            platinumTrialRewardDataList = TableManager.instance.GetLoadedTable<PlatinumTrialRewardTable>("platinumTrial_reward").listTableData;
        }
        switch (rankingTag)
        {
            case RankingTag.Ranking:
                if (isBlock)
                {
                    // A blocked player sees an empty Ranking tab; the code after the switch still
                    // runs.
                    break;
                }
                if (rankingData == null)
                {
                    if (!isLoadedRanking)
                    {
                        // Nothing was loaded yet, so an overlay opens and the chain restarts at
                        // GetRankData. The coroutine exits with isSetting still true; the
                        // restarted chain ends in Done and runs StartSetUI again.
                        UIManager.instance.OpenUI<InterConectUI>("UI/ui_inter_conect",
                            (ui) =>
                            {
                                interConectUI = ui;
                                rankingCheckState = RankingCheckState.GetRankData;
                                CheckRankingState();
                            });
                        yield break;
                    }
                }
                else
                {
                    // Flag情報Load
                    var flagTable = TableManager.instance.GetLoadedTable<FlagTable>("flag").dicTableData;

                    List<ZalvanoLoginManager.RankingUserData> groupList = rankingData.list;

                    // Rows are built only once; RankingUICallback destroys them when the data is
                    // reloaded.
                    if (RankingTopUnitList.Count <= 0 && groupList != null)
                    {
                        for (i = 0; i < groupList.Count; i++)
                        {
                            // Creation is spread out: a half-second pause every ten rows plus one
                            // frame per row. For example, 30 rows take three pauses and 30 frames.
                            if (i % 10 == 0)
                            {
                                yield return Timing.WaitForSeconds(0.5f);
                            }
                            yield return Timing.WaitForOneFrame;

                            ZalvanoLoginManager.RankingUserData tempUser = groupList[i];
                            FlagData data = null;
                            // A missing flag id, or one not found in the table, falls back to the
                            // "0" entry, so that entry must exist.
                            if (tempUser.flagId == null)
                            {
                                data = flagTable["0"];
                            }
                            else
                            {
                                if (!flagTable.TryGetValue(tempUser.flagId, out data))
                                {
                                    data = flagTable["0"];
                                }
                            }

                            var tempTopUnit = Instantiate(unit);
                            tempTopUnit.transform.SetParent(topUnitParent, false);
                            tempTopUnit.gameObject.SetActive(true);
                            tempTopUnit.Setup(i + 1, groupList[i], PATH_FLAG_TITLE + data.icon);
                            RankingTopUnitList.Add(tempTopUnit);
                        }

                        textGropup.text = string.Format(LocalizationManager.instance.GetString(UI_RANKING_GROUP, true), rankingData.rankGroup);

                        // The player's one-based position in the list is appended; 0 means the
                        // player is not in the list.
                        int playRank = 1 + groupList.FindIndex(x => x.userId == RankUid);
                        string compText = textGropup.text + " " + LocalizationManager.instance.GetString(UI_RANKIING_NOW_RANK) + playRank.ToString();
                        textGropup.text = compText;
                    }
                }
                break;
            case RankingTag.Progress:
                // The Progress tab is built once per instance; later switches back to it reuse the
                // units already created.
                if (RankingProgressUnitList.Count <= 0)
                {
                    nowTreasure = GetTreasureLevel(ZalvanoPlayerData.instance.score);
                    bool alreadyOpenTodayTreasure = ZalvanoPlayerData.instance.AlreadyOpenTodayTreasure;
                    if (nowTreasure != -1)
                    {
                        // The reward index also picks the skin, so the reward table rows line up
                        // with Platinum, Gold, Silver, Bronze and Wood in that order.
                        skeletonGraphic.initialSkinName = spineSkinName[nowTreasure];
                        PlatinumTrialRewardData platinumTrialRewardData = platinumTrialRewardDataList[nowTreasure];
                        LoadTreasureIcon(platinumTrialRewardData, Color.white);
                        LoadRewards(platinumTrialRewardData);
                        // 開けてなかったらボタン押せる
                        SetpTreasureBtnActive(!alreadyOpenTodayTreasure);
                        // Row 0 has no higher tier. For any other tier, the points of the row
                        // before it are shown as the next goal.
                        if (nowTreasure != 0)
                        {
                            textNextTreasure.text = string.Format(LocalizationManager.instance.GetString(UI_RANKING_TRIAL_NEXT_UNLOCK), platinumTrialRewardDataList[nowTreasure - 1].point);
                        }
                    }
                    else
                    {
                        // Below every tier, the last table row is shown faded at 0.8 alpha as the
                        // first goal, and the open button is disabled.
                        textTreasureName.text = LocalizationManager.instance.GetString(UI_RANKING_TRIAL_UNLOCK);
                        LoadTreasureIcon(platinumTrialRewardDataList[platinumTrialRewardDataList.Count - 1], new Color(1f, 1f, 1f, 0.8f));
                        textNextTreasure.text = string.Format(LocalizationManager.instance.GetString(UI_RANKING_TRIAL_NEXT_UNLOCK), platinumTrialRewardDataList[platinumTrialRewardDataList.Count - 1].point);
                        SetpTreasureBtnActive(false);

                    }
                    // Rebuilds the skeleton so the initialSkinName set above takes effect.
                    skeletonGraphic.Initialize(true);
                    if (!alreadyOpenTodayTreasure)
                    {
                        // While unopened, no animation is started. The handler waits for the Open
                        // animation, started by OnClickOpenTreasureBtn, to finish.
                        skeletonGraphic.AnimationState.Complete += OnSpineComplete;
                    }
                    else
                    {
                        skeletonGraphic.AnimationState.SetAnimation(0, SPINE_ANIM_KEY_GLOW, true);
                    }

                    // Trial groups run from 1 to 5. Group i uses RankingScores[i - 1] and
                    // trialColors[i - 1].
                    for (i = 1; i < 6; i++)
                    {
                        // ToArray evaluates the FindAll result at once, so the captured loop
                        // variable i holds this iteration's value.
                        PlatinumTrialData[] trialDataArray = platinumTrialDataList.FindAll(x => x.trialGroupId == i).ToArray();

                        var tempProgressUnit = Instantiate(progressUnit);
                        tempProgressUnit.transform.SetParent(progressUnitParent, false);
                        tempProgressUnit.gameObject.SetActive(true);
                        tempProgressUnit.Setup(trialDataArray, ZalvanoPlayerData.instance.RankingScores[i - 1], trialColors[i - 1], RankingChallengeCallback);
                        RankingProgressUnitList.Add(tempProgressUnit);

                        yield return Timing.WaitForOneFrame;
                    }

                }
                break;
        }

        yield return Timing.WaitForOneFrame;
        // Any earned earlier-day reward pops up after the tab is drawn.
        GetYesterdayRankReward();

        // The previous countdown is stopped first so only one coroutine updates textEndTime.
        Timing.KillCoroutines(coroutineUpdateEndTime);
        coroutineUpdateEndTime = Timing.RunCoroutine(OnStartUpdateEndTime());

        isSetting = false;
        // The trial tutorial starts only on the Progress tab and only while no rank reward is
        // pending at this point.
        if ((rankingTag == RankingTag.Progress) && (null == yesterdayRankReward))
        {
            Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PLATINUM_TRIAL_RANK));
        }

        // The back button is allowed again here after RankingChallengeCallback had disabled it.
        CanReturnBtnClose = true;
    }
    //--------------------------------------------------------------------------
    /// <summary>
    /// 自分のスコアを見て開放可能なトレジャーを取得する
    /// </summary>
    private int GetTreasureLevel(int score)
    {
        textScore.text = score.ToString();

        // たまに-1が来る
        int treasureLevel = -1;
        // The first row whose points the score reaches wins, so rows must be ordered from highest
        // to lowest points. With points 1000, 500 and 200 and a score of 600, the loop stops at
        // index 1.
        for (int i = 0; i < platinumTrialRewardDataList.Count; i++)
        {
            if (score >= platinumTrialRewardDataList[i].point)
            {
                treasureLevel = i;
                break;
            }
        }
        return treasureLevel;
    }
    //--------------------------------------------------------------------------
    private RankRewardData GetRankingRewardData(int rank)
    {
        yesterdayRank = rank;

        List<RankRewardData> rankRewardList = TableManager.instance.GetLoadedTable<RankRewardTable>("rankReward").listTableData;
        RankRewardData selectReward = null;
        // Every row is checked and the last one whose rankMin to rankMax range contains the rank
        // wins; null comes back when none matches.
        for (int i = 0; i < rankRewardList.Count; i++)
        {
            if (rank >= rankRewardList[i].rankMin &&
                rank <= rankRewardList[i].rankMax)
            {
                selectReward = rankRewardList[i];
            }
        }
        return selectReward;
    }
    //--------------------------------------------------------------------------
    private void LoadTreasureIcon(PlatinumTrialRewardData trialRewardData, Color color)
    {
        ResourceManager.instance.Load(PATH_TREASURE_TITLE + trialRewardData.icon,
        (obj) =>
        {
            if (obj != null)
            {
                Texture2D tex = obj as Texture2D;
                // The sprite is made from the whole texture with a bottom-left pivot.
                imageTreasure.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.zero);

                // 開けてなかったら指定の色にする
                if (!ZalvanoPlayerData.instance.AlreadyOpenTodayTreasure)
                {
                    imageTreasure.color = color;
                }
            }
        });
    }
    //--------------------------------------------------------------------------
    private void LoadRewards(PlatinumTrialRewardData trialRewardData)
    {
        // Reward slots match itemids by index, so rewradsParent and textRewradCounts need as many
        // entries as itemids; a -1 id leaves its slot empty.
        textTreasureName.text = LocalizationManager.instance.GetString(trialRewardData.name);

        var itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
        string path = "ItemIcon/";
        string countTemp = "x{0}";
        for (int i = 0; i < trialRewardData.itemids.Length; i++)
        {
            if (trialRewardData.itemids[i] == -1)
            {
                continue;
            }
            // Copied into a local so each async load callback parents its icon to its own slot.
            var _transform = rewradsParent[i];

            ItemData data = itemTable[trialRewardData.itemids[i]];
            textRewradCounts[i].text = string.Format(countTemp, trialRewardData.counts[i].ToString());

            // Item categories ordered below diamond are scaled to 0.7.
            bool needResize = data.category < ItemCategory.diamond;

            // 雑にアイコンだけロード
            ResourceManager.instance.Load(path + data.icon,
            (obj) =>
            {
                GameObject icon = Instantiate(obj) as GameObject;
                icon.transform.SetParent(_transform, false);
                if (needResize)
                {
                    icon.transform.localScale = new Vector2(0.7f, 0.7f);
                }
            });
        }

    }
    /// <summary>
    /// タグを有効/無効にする
    /// </summary>
    private void UpdateTagInfo()
    {
        int tag = (int)rankingTag;
        int i = 0;
        // Only the button, label style and content group whose index equals the tag are shown
        // active; the rest are dimmed and hidden.
        for (i = 0; i < tags_active.Length; i++)
        {
            bool isActive = (tag == i);
            tags_active[i].SetActive(isActive);
            tags_name[i].fontSize = isActive ? fontSize_big : fontSize_small;
            tags_name[i].color = isActive ? Color.white : fontColor_small;
            tags_name[i].GetComponent<Outline>().effectColor = isActive ? fontColor_big_outline : fontColor_small_outline;

            group[i].SetActive(isActive);
        }
        // The handle is kept so OnDisable can stop the draw.
        coroutineStartSetUI = Timing.RunCoroutine(StartSetUI());
    }
    /// <summary>
    /// タグボタンをタップ
    /// </summary>
    public void OnClickTagBtn(int index)
    {
        if (isSetting)
        {
            return;
        }
        rankingTag = (RankingTag)index;
        // Clearing the flag lets the Ranking tab fetch again when it still has no data.
        isLoadedRanking = false;
        UpdateTagInfo();
    }
    //--------------------------------------------------------------------------
    public void OnClickOpenInputUIBtn()
    {
        UIManager.instance.OpenUI<RankingInputUI>("UI/ui_rankingInput", (ui) =>
        {
            ui.Setup(RankingUICallback);
        });
    }
    //--------------------------------------------------------------------------
    public void OnClckOpenChangeFlagUIBtn()
    {
        UIManager.instance.OpenUI<RankingFlagUI>("UI/ui_rankingFlag", (ui) =>
        {
            ui.Setup(RankingUICallback);
        });
    }
    //--------------------------------------------------------------------------
    public void OnClckOpenRuleUIBtn()
    {
        UIManager.instance.OpenUI<RankingRuleUI>("UI/ui_rankingRule", (ui) =>
        {
            ui.Setup();
        });
    }
    //--------------------------------------------------------------------------
    public void OnClckOpenTrialRuleUIBtn()
    {
        UIManager.instance.OpenUI<RankingTrialRuleUI>("UI/ui_rankingTrialRule", (ui) =>
        {
            ui.Setup();
        });
    }
    //--------------------------------------------------------------------------
    public void OnClickOpenTreasureBtn()
    {
        // The flag stays set after a confirm, so the treasure can be opened at most once per
        // screen.
        if (isClickTreasure)
        {
            return;
        }

        isClickTreasure = true;

        UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo",
        (ui) =>
        {
            ui.playSound = false;
            ui.Setup(LocalizationManager.instance.GetString(RANKING_GET_REWARD_INFO, true),
            null,
            () => //開けるコール バック
            {
                PlayClickSound();
                // The static image is hidden so only the Spine Open animation shows. Its
                // completion reaches OnSpineComplete, which was subscribed in StartSetUI.
                imageTreasure.color = Color.clear;//画像を消す
                skeletonGraphic.AnimationState.SetAnimation(0, SPINE_ANIM_KEY_OPEN, false);
            },
            () => //キャンセル
            {
                PlayClickSound();
                isClickTreasure = false;
            }
            );
        });
    }
    //--------------------------------------------------------------------------
    private void SetpTreasureBtnActive(bool active)
    {
        // The enabled path does not restore the text color dimmed by the disabled path.
        if (active)
        {
            //ボタン押せるます
            btnOpenTreasure.interactable = true;
        }
        else
        {
            //ボタン押せない
            btnOpenTreasure.interactable = false;
            btnOpenTreasure.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 0.75f);
        }
    }
    //--------------------------------------------------------------------------
    /// <summary>
    /// 開ける完了時スパインイベント
    /// </summary>
    private void OnSpineComplete(Spine.TrackEntry trackEntry)
    {
        // Unsubscribing first makes the reward handling run once, even though the Glow animation
        // that follows loops.
        skeletonGraphic.AnimationState.Complete -= OnSpineComplete;
        skeletonGraphic.AnimationState.SetAnimation(0, SPINE_ANIM_KEY_GLOW, true);
        SetpTreasureBtnActive(false);
        Debug.Log("open treasure complete");
        
        // The reward shown is the table row of the tier computed when the Progress tab was built.
        UIManager.instance.OpenUI<RankingRewardUI>("UI/ui_rankingReward", (ui) =>
        {
            SoundManager.instance.PlaySound(SOUNDFX_TREASURE_OPEN);
            ui.Setup(platinumTrialRewardDataList[nowTreasure]);
        });

    }
    //--------------------------------------------------------------------------
    /// <summary>
    /// 前日ランキング順位でもらえる報酬を取得メソッド
    /// </summary>
    private void GetYesterdayRankReward()
    {
        if (yesterdayRankReward != null)
        {
            UIManager.instance.OpenUI<RankingRankRewardUI>("UI/ui_rankingRankReward", (ui) =>
            {
                SoundManager.instance.PlaySound(SOUNDFX_TREASURE_OPEN);
                ui.Setup(yesterdayRank, yesterdayRankReward);
                yesterdayRankReward = null;
                // Clearing the offset stops the same earlier-day reward from being fetched on the
                // next visit.
                PlayerPrefs.SetInt(KEY_RANKING_TREASURE_OFFSET, -1);
            });
        }
    }

    //--------------------------------------------------------------------------
    private void RankingUICallback(bool needUpdate)
    {
        // After a name or flag change, the rows and cached day and rank data are dropped and the
        // whole chain runs again from CreateID.
        if (needUpdate)
        {
            if (RankingTopUnitList.Count != 0)
            {
                foreach (var item in RankingTopUnitList)
                {
                    Destroy(item.gameObject);
                }
                RankingTopUnitList.Clear();
            }
            checkDateChangeData = null;
            rankingData = null;
            rankingCheckState = RankingCheckState.CreateID;
            CheckRankingState();
        }
        else
        {
            // Only records Done, which allows OnClickCloseBtn; it does not call CheckRankingState.
            rankingCheckState = RankingCheckState.Done;
        }
    }
    //--------------------------------------------------------------------------
    /// <summary>
    /// ランキングの試練ゲームスタート
    /// </summary>
    private void RankingChallengeCallback(PlatinumTrialData platinumTrialData)
    {
        // A null trial is ignored, and after one trial is chosen later taps do nothing.
        if (isSwitch)
        {
            return;
        }
        if (null != platinumTrialData)
        {
            isSwitch = true;
            // Disables the back button while the scene loads.
            CanReturnBtnClose = false;
            RankingManager.instance.RegisterEvent(platinumTrialData);
            // プレイヤーデータの更新
            ZalvanoPlayerData.instance.CurrentAreaID = platinumTrialData.areaId;
            ZalvanoPlayerData.instance.SelectRealmIdx = -1;
            ZalvanoPlayerData.instance.SelectGodRealmIdx = -1;
            ZalvanoPlayerData.instance.CanJumpToBossArea = false;
            Timing.RunCoroutine(StartChangeScene());
        }
    }
    //--------------------------------------------------------------------------
    private IEnumerator<float> StartChangeScene()
    {
        // The loading screen is fully open before the Battle scene is requested, and the UI closes
        // after that.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI()));
        SceneManager.instance.ChangeScene("Battle");
        OnClickCloseBtn();
    }
    //--------------------------------------------------------------------------
    /// <summary>
    /// 閉じるを完了するのみを押せます
    /// </summary>
    public override void OnClickCloseBtn()
    {
        // Closing is refused until the chain reaches Done, so a close cannot cut a server step
        // short.
        if (rankingCheckState != RankingCheckState.Done)
        {
            return;
        }
        if (checkDateChangeData != null)
        {
            // The timestamp saved here is what GetDayChangeData later subtracts to count the days
            // away.
            PlayerPrefs.SetString(KEY_RANKING_TIME_OF_GET, checkDateChangeData.timestamp);
        }
        base.OnClickCloseBtn();
    }
    public void PlayClickSound()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
    }
    public void PlayOpenSound()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);
    }
    /// <summary>
    /// The order of these values is the order of the steps, because CheckRankingState and the
    /// callbacks move to the next step with ++.
    /// </summary>
    public enum RankingCheckState
    {
        CreateID,
        SelectFlag,
        DayChangeCheck,
        RankingRegistered,
        GetRankData,
        GetRankDataYesterday,
        Done
    }
    /// <summary>
    /// Progress is 0 and Ranking is 1; these are the indices passed to OnClickTagBtn and used for
    /// the tag arrays.
    /// </summary>
    enum RankingTag
    {
        Progress,
        Ranking
    }
}
