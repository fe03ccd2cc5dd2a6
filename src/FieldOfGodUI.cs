/*
 * Lists the god-realm stages of the selected tab as banners and starts a stage when a banner
 * reports a choice. Each rebuild destroys the previous banners, then locks or unlocks each stage
 * by testing one bit of the player's cleared-realm or cleared-map mask. The banner receives its
 * sprites, its lock text and OnClickBannerCb. That callback spends BP, moves the BP recovery time,
 * records the chosen area and realm, and loads the Battle scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class FieldOfGodUI : ZalvanoUIBase
{

    private const string L10N_UI_MAIN_STORY_TEXT_UNLOCK = "UI_MAIN_STORY_TEXT_UNLOCK";
    private const string L10N_UI_FIELD_OF_GOD_TAG_BOSS = "UI_FIELD_OF_GOD_TAG_BOSS";
    private const string L10N_UI_FIELD_OF_GOD_TAG_FAIRY = "UI_FIELD_OF_GOD_TAG_FAIRY";
    private const string L10N_UI_MAIN_STORY_LOCK_MSG = "UI_MAIN_STORY_LOCK_MSG";
    private const string L10N_UI_MAIN_STORY_TEXT_NORMAL = "UI_MAIN_STORY_TEXT_NORMAL";

    /// <summary>
    /// Signature that banner units pass along and that OnClickBannerCb matches.
    /// </summary>
    public delegate void OnClickBannerCallback(int godRealmId, int areaId, int costBp);

    GodRealmTab godRealmTab;

    public FieldOfGodUiUnit unit;

    public Transform content;

    public GameObject[] tags_active;
    public Text[] tags_name;

    public Sprite[] img_tagOutline = new Sprite[3];
    public Sprite[] img_bannerOutline = new Sprite[3];
    
    public Sprite img_tagOutlineLock;
    public Sprite img_bannerOutlineLock;

    /// <summary>
    /// Banners from the last build; they are destroyed and cleared on every rebuild so that
    /// switching tabs does not stack them.
    /// </summary>
    private List<FieldOfGodUiUnit> units = new List<FieldOfGodUiUnit>();
    private const int fontSize_big = 32;
    private const int fontSize_small = 30;
    private Color fontColor_big = new Color(8 / 255.0f, 16 / 255.0f, 94 / 255.0f);
    private Color fontColor_small = new Color(8 / 255.0f, 36 / 255.0f, 96 / 255.0f);

    /// <summary>
    /// Set by the first accepted banner callback and not reset here, so later callbacks on this
    /// panel return at once.
    /// </summary>
    private bool isGoing = false;

    public void Setup()
    {
        Timing.RunCoroutine(StartSetMapUI());
    }

    IEnumerator<float> StartSetMapUI()
    {
        int i = 0;
        if (units.Count > 0)
        {
            for (i = 0; i < units.Count; i++)
            {
                Destroy(units[i].gameObject);
            }

            units.Clear();
        }

        var tableManager = TableManager.instance;
        var godRealmTable = tableManager.GetLoadedTable<GodRealmTable>("godRealm");

        var tempGodRealmDataList = godRealmTable.GetGodRealmDataList(godRealmTab);

        long clearGodRealm = ZalvanoPlayerData.instance.ClearGodRealm;

        long clearMap = ZalvanoPlayerData.instance.ClearMap;

        for (i = 0; i < tempGodRealmDataList.Count; i++)
        {
            FieldOfGodUiUnit tempUnit = Instantiate(unit);
            tempUnit.gameObject.SetActive(true);
            tempUnit.transform.SetParent(content, false);
            tempUnit.gameObject.name = unit.name + i.ToString("00");
            units.Add(tempUnit);

            var tempData = tempGodRealmDataList[i];
            bool isLock = true;
            string reqGodRealmBossName = string.Empty;
            switch (tempData.reqType)
            {
                case GodRealmTable.ReqType.godRealmId:
                    // Bit reqId of the mask marks the required realm as cleared; for example reqId
                    // 3 gives flag 8, so the stage unlocks when ClearGodRealm has bit 3 set.
                    long godRealmFlag = 0x1;
                    godRealmFlag <<= tempData.reqId;
                    // id為-1，代表沒有其請求條件
                    if (tempData.reqId == -1)
                    {
                        isLock = false;
                    }
                    // 如果已經通關
                    else if ((clearGodRealm & godRealmFlag) == godRealmFlag)
                    {
                        isLock = false;
                    }
                    // 沒通關找需要通關的王
                    else
                    {
                        // Still locked: the lock text names the realm that must be cleared first.
                        var reqData = godRealmTable.GetRequestData(tempData.reqId);
                        reqGodRealmBossName = string.Format(LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_UNLOCK, true), reqData.name);
                    }
                    break;
                case GodRealmTable.ReqType.mapId:
                    long mapFlag = 0x1;
                    mapFlag <<= tempData.reqId;
                    if (tempData.reqId == -1)
                    {
                        isLock = false;
                    }
                    else if ((clearMap & mapFlag) == mapFlag)
                    {
                        isLock = false;
                    }
                    else
                    {
                        // Map requirement unmet: the lock text uses a fixed message filled with
                        // the normal-difficulty label rather than a specific map.
                        reqGodRealmBossName = string.Format(LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_LOCK_MSG, true), LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_NORMAL, false));
                    }
                    break;
            }

			if (isLock)
            {
                tempUnit.Setup(isLock, img_bannerOutlineLock, img_tagOutlineLock, tempData, reqGodRealmBossName, OnClickBannerCb);
            }
            else
            {
                // Maps difficulty to one of three sprite slots: easy and normal use 0, hard uses
                // 1, and nightmare and fairyqueen use 2; any other difficulty stays at 0.
                int bgAndTagIdx = 0;
                switch (tempData.difficulty)
                {
                    case GodRealmTable.Difficulty.easy:
                    case GodRealmTable.Difficulty.normal:
                        bgAndTagIdx = 0;
                        break;
                    case GodRealmTable.Difficulty.hard:
                        bgAndTagIdx = 1;
                        break;
                    case GodRealmTable.Difficulty.nightmare:
                    case GodRealmTable.Difficulty.fairyqueen:
                        bgAndTagIdx = 2;
                        break;
                }

                tempUnit.Setup(isLock, img_bannerOutline[bgAndTagIdx], img_tagOutline[bgAndTagIdx], tempData, reqGodRealmBossName, OnClickBannerCb);
            }
        }

        // The tutorial is told the UI is ready only after one frame, once all banners exist.
        yield return Timing.WaitForOneFrame;
		TutorialManager.instance.TargetUIloadingComplete = true;
    }

    /// <summary>
    /// The tag index doubles as the GodRealmTab value. tags_active and tags_name must have the same
    /// length, and the chosen tag is enlarged and recoloured before the list is rebuilt.
    /// </summary>
    public void OnClickTagBtn(int p_tag)
    {
        int i = 0;
        for (i = 0; i < tags_active.Length; i++)
        {
            bool isActive = p_tag == i ? true : false;

            tags_active[i].SetActive(isActive);
            tags_name[i].fontSize = (isActive ? fontSize_big : fontSize_small);
            tags_name[i].GetComponent<Outline>().effectColor = (isActive ? fontColor_big : fontColor_small);
        }

        godRealmTab = (GodRealmTab)p_tag;

        Setup();
    }

    public void OnClickBannerCb(int godRealmId, int areaId, int costBp)
    {
        if (isGoing)
        {
            return;
        }

        isGoing = true;

        // BP is spent before the recovery time is worked out, so the missing amount includes this
        // cost.
        ZalvanoPlayerData.instance.BP -= costBp;

        int lackBp = ZalvanoPlayerData.instance.BP_MAX - ZalvanoPlayerData.instance.BP;
        // If the recovery time has passed, a full refill is scheduled from now at one interval per
        // missing point. Otherwise the partial progress on the current point is kept: with a
        // 300-second interval, 4 points missing and 500 seconds left, 500 % 300 = 200, so the new
        // time is 3 × 300 + 200 = 1100 seconds away.
        if (ZalvanoPlayerData.GetUnixTimeNow > ZalvanoPlayerData.instance.BpRecoverTime)
        {
            ZalvanoPlayerData.instance.BpRecoverTime = ZalvanoPlayerData.ToUnixTime(System.DateTime.UtcNow.AddSeconds(lackBp * ZalvanoDefineScriptableObject.instance.bpRecoverTime));
        }
        else
        {
            long remainTime = (ZalvanoPlayerData.instance.BpRecoverTime - ZalvanoPlayerData.GetUnixTimeNow) % ZalvanoDefineScriptableObject.instance.bpRecoverTime;
            ZalvanoPlayerData.instance.BpRecoverTime = ZalvanoPlayerData.ToUnixTime(System.DateTime.UtcNow.AddSeconds((lackBp - 1) * ZalvanoDefineScriptableObject.instance.bpRecoverTime + remainTime));
        }

        // Clamps BP at zero, with a warning, if the cost exceeded it.
        if (ZalvanoPlayerData.instance.BP < 0)
        {
			Debug.LogWarning("BP Not Enough!");
            ZalvanoPlayerData.instance.BP = 0;
        }

        // The current area is saved as the last area only when no realm or god realm is selected,
        // so moving between realms keeps the earlier value.
        if (ZalvanoPlayerData.instance.SelectRealmIdx == -1 && ZalvanoPlayerData.instance.SelectGodRealmIdx == -1)
        {
            ZalvanoPlayerData.instance.LastAreaID = ZalvanoPlayerData.instance.CurrentAreaID;
        }

        ZalvanoPlayerData.instance.CurrentAreaID = areaId;
		ZalvanoPlayerData.instance.SelectRealmIdx = -1;
        ZalvanoPlayerData.instance.SelectGodRealmIdx = godRealmId;

        ZalvanoAnalyticsManager.LogGodRealm("enter", godRealmId.ToString());

		TutorialManager.instance.SaveTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM);
        Timing.RunCoroutine(StartChangeScene());
    }

    /// <summary>
    /// Waits until the loading UI has fully opened before switching to Battle, then closes this
    /// panel.
    /// </summary>
    IEnumerator<float> StartChangeScene()
    {
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI(false)));
        SceneManager.instance.ChangeScene("Battle", null);
        OnClickCloseBtn();
    }
    public override void OnClickCloseBtn()
    {
        base.OnClickCloseBtn();
    }
}
