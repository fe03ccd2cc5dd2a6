/*
 * Main story map list for one difficulty. Setup stores the difficulty, and a coroutine rebuilds
 * one MainStoryUiUnit per map, passing each its prerequisite map, the map id of the player's area
 * and whether the player is in a realm. It then works out which difficulty tabs are unlocked from
 * the cleared-map bitmask and restyles the tabs. Banner clicks come back through OnClickBannerCb,
 * which updates the player's area fields, shows a loading screen and changes to the Battle scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class MainStoryUI : ZalvanoUIBase
{
    [SerializeField] public MainStoryUiUnit  unit;

    [SerializeField] public Transform        content;

    /// <summary>
    /// Indexed by difficulty value, like isUnLock; the code assumes the arrays have the same
    /// length.
    /// </summary>
    [SerializeField] public GameObject[]     tags_active;
    [SerializeField] public Text[]           tags_name;

    private GameDifficulty                   difficulty;
    const int fontSize_big    = 32;
    const int fontSize_small  = 30;

    List<MainStoryUiUnit> units = new List<MainStoryUiUnit>();

    //0    = 普通, 1    = 困難, 2    = 噩夢
    bool[] isUnLock = new bool[3];

    /// <summary>
    /// PlayerPrefs key that stores the last chosen difficulty tab.
    /// </summary>
    const string KEY_MAIN_STORY_UI_TAG = "zalvano_main_story_ui_tag";

    // Font color
    private Color fontColor_big_outline     = new Color(0.03137255f, 0.0627451f, 0.36862746f);
    private Color fontColor_small           = new Color(0.62352943f, 0.6862745f, 0.7529412f);
    private Color fontColor_small_outline   = new Color(0.039215688f, 0.13333334f, 0.33333334f);

    const string L10N_UI_MAIN_STORY_LOCK_MSG    = "UI_MAIN_STORY_LOCK_MSG";

    const string L10N_UI_MAIN_STORY_TEXT_NORMAL = "UI_MAIN_STORY_TEXT_NORMAL";
    const string L10N_UI_MAIN_STORY_TEXT_HARD   = "UI_MAIN_STORY_TEXT_HARD";

    public void Setup(GameDifficulty p_difficulty = GameDifficulty.normal)
    {
        difficulty = p_difficulty;
        Timing.RunCoroutine(StartSetMapUI());
    }

    IEnumerator<float> StartSetMapUI()
    {
        int i       = 0;
        // 刪除舊的設定按鈕
        if (units.Count > 0)
        {
            // Destroy units from an earlier Setup so changing difficulty does not stack lists.
            for (i = 0; i < units.Count; i++)
            {
                Destroy(units[i].gameObject);
            }

            units.Clear();
        }

        MapTable mapTable = TableManager.instance.GetLoadedTable<MapTable>("map");
        AreaTable areaTable = TableManager.instance.GetLoadedTable<AreaTable>("area");
        Dictionary<int, AreaData> areaDicTable  = areaTable.dicTableData;
        List<MapData> tempMapDataList = mapTable.GetMapDataList(difficulty);

        // 設定地圖	
        for (i = 0; i < tempMapDataList.Count; i++)
        {
            MainStoryUiUnit  mainStoryUiUnit = GameObject.Instantiate(unit);
            // Adds a two-digit index to the name, so the eighth map gets the unit name plus 07.
            mainStoryUiUnit.gameObject.name  = unit.name + i.ToString("00");
            mainStoryUiUnit.gameObject.SetActive(true);
            mainStoryUiUnit.transform.SetParent(content, false);

            units.Add(mainStoryUiUnit);

            // 取得對應資料
            MapData tempData = tempMapDataList[i];
            MapData reqMap = null;
            // -1 marks a map with no prerequisite; reqMap then stays null and the unit treats the
            // map as unlocked.
            if (tempData.reqMapId != -1)
            {
                reqMap = mapTable.dicTableData[tempData.reqMapId];
            }

            int currentMap = 0;
            bool inRealm = false;
            // In a realm or god realm, the area shown as in progress is the last main-story area
            // rather than the current one.
            if (ZalvanoPlayerData.instance.SelectRealmIdx != -1 || ZalvanoPlayerData.instance.SelectGodRealmIdx != -1)
            {
                currentMap = ZalvanoPlayerData.instance.LastAreaID;
                inRealm = true;
            }
            else
            {
                currentMap = ZalvanoPlayerData.instance.CurrentAreaID;
            }

            int currentMapId = -1;
            // An area missing from the table leaves currentMapId at -1, so no unit shows as in
            // progress.
            if (areaDicTable.ContainsKey(currentMap))
            {
                currentMapId = areaDicTable[currentMap].mapid;
            }

            // 將UI Prefab初始化
            mainStoryUiUnit.setup(tempData, reqMap, currentMapId, new MainStoryUiUnit.OnClickBannerCallback(OnClickBannerCb), inRealm);
        }

        // 區分未解鎖難度
        for (i = 0; i < isUnLock.Length; i++)
        {
            // Normal is always open. Every other difficulty needs the last map of the previous
            // difficulty cleared; hard, for example, checks the bit for the last normal map's id
            // in ClearMap.
            if (i == (int)GameDifficulty.normal)
            {
                // Entries are only ever set to true, so a difficulty unlocked once stays unlocked
                // for this instance.
                isUnLock[i] = true;
            }
            else
            {
                long clearMap = ZalvanoPlayerData.instance.ClearMap;
                MapData tempMapData = mapTable.GetLastMapDataByDifficulty((GameDifficulty)(i - 1));    
                int reqMapId        = tempMapData.mapid;
                long targetMapId    = 1;
                targetMapId <<= reqMapId;
                if ((clearMap & targetMapId) == targetMapId)
                {
                    isUnLock[i] = true;
                }
            }
        }

        // 更新Tag標籤選擇狀態
        UpdateTag((int)difficulty);
        
        // The tutorial is flagged only after the units exist and a frame has passed.
        yield return Timing.WaitForOneFrame;
        TutorialManager.instance.TargetUIloadingComplete = true;
    }

    public void OnClickTagBtn(int p_difficulty)
    {
        // Locked tab: show a notice naming the difficulty to clear first (normal for hard, hard
        // for nightmare) and keep the current list.
        if (isUnLock[p_difficulty] == false)
        {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (commonInfoUI) =>
            {
                string msg = string.Empty;

                switch ((GameDifficulty)p_difficulty)
                {
                    case GameDifficulty.hard:
                        msg = string.Format(LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_LOCK_MSG, true), LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_NORMAL));
                        break;

                    case GameDifficulty.nightmare:
                        msg = string.Format(LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_LOCK_MSG, true), LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_HARD));
                        break;

                    default:
                        break;
                }

                commonInfoUI.Setup(string.Empty, msg, null, null);
            }, UIManager.TransferEffect.FADE);

            return;
        }

        // Store the tab, then restyle at once; Setup rebuilds the list and restyles again when it
        // finishes.
        PlayerPrefs.SetInt(KEY_MAIN_STORY_UI_TAG, p_difficulty);
        UpdateTag(p_difficulty);
        
        Setup((GameDifficulty)p_difficulty);
    }

    /// <summary>
    /// Shows the active marker and big font only on the chosen tab. Unlocked tags stay white with
    /// the strong outline; locked tags look grey unless chosen.
    /// </summary>
    private void UpdateTag(int p_difficulty)
    {
        for (int i = 0; i < tags_active.Length; i++)
        {
            bool active = (p_difficulty == i) ? true : false;
            tags_active[i].SetActive(active);

            tags_name[i].fontSize = (active) ? fontSize_big : fontSize_small;

            if (isUnLock[i] == true)
            {
                tags_name[i].color = Color.white;
                tags_name[i].GetComponent<Outline>().effectColor = fontColor_big_outline;
            }
            else
            {
                tags_name[i].color = (active) ? Color.white : fontColor_small;
                tags_name[i].GetComponent<Outline>().effectColor = (active) ? fontColor_big_outline : fontColor_small_outline;
            }
        }
    }

    public override void OnClickCloseBtn()
    {
        base.OnClickCloseBtn();
    }

    /// <summary>
    /// Handles three cases. The current area simply reloads. The remembered last area becomes
    /// current again, with realm selections cleared. Any other area becomes both current and last,
    /// with progress reset to 0 and boss jumping turned off.
    /// </summary>
    public void OnClickBannerCb(int areaId)
    {
        if (areaId == ZalvanoPlayerData.instance.CurrentAreaID)
        {
            Timing.RunCoroutine(StartChangeScene());
            return;
        }

        if (areaId == ZalvanoPlayerData.instance.LastAreaID)
        {
            ZalvanoPlayerData.instance.CurrentAreaID      = ZalvanoPlayerData.instance.LastAreaID;
            ZalvanoPlayerData.instance.SelectRealmIdx     = -1;
            ZalvanoPlayerData.instance.SelectGodRealmIdx  = -1;
            Timing.RunCoroutine(StartChangeScene());

            return;
        }

        ZalvanoPlayerData.instance.CurrentAreaID      = areaId;
        ZalvanoPlayerData.instance.LastAreaID         = areaId;
        ZalvanoPlayerData.instance.LastAreaProgress   = 0;
        ZalvanoPlayerData.instance.SelectRealmIdx     = -1;
        ZalvanoPlayerData.instance.SelectGodRealmIdx  = -1;
        ZalvanoPlayerData.instance.CanJumpToBossArea  = false;
        Timing.RunCoroutine(StartChangeScene());
    }

    /// <summary>
    /// Waits for the loading-screen coroutine to finish before changing scene, then closes this UI.
    /// </summary>
    IEnumerator<float> StartChangeScene()
    {
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI(false)));
        SceneManager.instance.ChangeScene("Battle");
        OnClickCloseBtn();
    }
}
