/*
 * Keeps the player's whole save as one object that Newtonsoft.Json turns into JSON under a single
 * PlayerPrefs key. The static instance is loaded lazily from that key, or created fresh when
 * nothing is stored. SaveToPlayerPrefs writes the current instance back. SaveDataAndQuit and
 * ResetPlayerPrefs replace or erase the stored data and drop the cached instance, so the next
 * access reloads it. Instance methods read and change the save's collections, and several of them
 * look up tables through TableManager, which must already have loaded those tables.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 玩家存檔資料
/// 以JSON存在PlayerPrefs
/// </summary>
[Serializable]
public class ZalvanoPlayerData
{
    private const string PLAYERPREFS_KEY_PLAYER_DATA = "zalvano_player_data";
    // 未挑戰狀態
    public const int SELECT_NONE = -1;

    private static ZalvanoPlayerData m_instance = null;

    #region Static Variable
    public static ZalvanoPlayerData instance
    {
        get
        {
            if (m_instance == null)
            {
                // Loaded once; from then on every caller reads and changes this same object until
                // m_instance is set back to null.
                m_instance = LoadFromPlayerPrefs();
            }

            return m_instance;
        }
    }

    // 開機時表格讀取完成
    public static bool IsloadTableComplete = false;

    public static long GetUnixTimeNow
    {
        get { return ToUnixTime(DateTime.UtcNow); }
    }
    #endregion

    #region Variable
    // 貨幣
    public ObscuredLong Violet = 0;
    public ObscuredLong SP = 0;
    public ObscuredLong TotalOfflineRewardSP = 0;

    // 體力
    public int BP = BP_DEFAULT_MAX;
    public int BP_MAX = BP_DEFAULT_MAX;
    public long BpRecoverTime = 0;

    // 關卡
    public bool isClearPrologue = false;
    public int CurrentAreaID = -1;
    public int LastAreaID = -1;
    public int LastAreaProgress = 0;
    public bool CanJumpToBossArea = false;
    public int SelectRealmIdx = SELECT_NONE;
    public int SelectGodRealmIdx = SELECT_NONE;
    // bit n: 第n張地圖/神域已通關
    public long ClearMap = 0;
    /// <summary>
    /// Uses the same bit layout as ClearMap. For example, value 5 (bits 0 and 2) marks the realms
    /// at index 0 and 2 as cleared.
    /// </summary>
    public long ClearGodRealm = 0;

    // 角色
    public CharacterID CurrentCharacterID = CharacterID.Zalvano;
    public Dictionary<CharacterID, ZalvanoCharacterData> DicCharacterData = new Dictionary<CharacterID, ZalvanoCharacterData>();

    // 夥伴
    public int CurrentPartnerID = 0;
    public List<ZalvanoPartnerData> ListPartnerData = new List<ZalvanoPartnerData>();

    // 道具, 武器
    public Dictionary<int, int> DicItemCount = new Dictionary<int, int>();
    public List<ZalvanoEquipData> ListEquipData = new List<ZalvanoEquipData>();

    // 轉蛋次數(群組)
    public List<ChestCountData> ListChestCount = new List<ChestCountData>();

    // 購買
    public bool IsFirstPurchase = false;
    public List<string> FirstPurchasedViolet = new List<string>();
    public List<string> ListRestoration = new List<string>();
    public bool MoonMoon = false;
    public bool FairyMajicat = false;
    public bool DogePack = false;
    public bool Modea = false;
    public bool CanSkipAd = false;

    // 獎勵
    public ObscuredLong LastAdsRewardTime = 0;
    public bool IsRewardFBLike = false;
    public bool IsRewardFBLogin = false;
    public bool CompensationReward_201808 = false;

    // 帳號
    public string PlayerID = string.Empty;
    public bool IsCheater = false;
    public long LastLoadTime = 0;

    // 排名
    public string RankUid = string.Empty;
    public string RankId = string.Empty;
    public string RankFlag = string.Empty;
    public int[] RankingScores = new int[RANKING_TRIAL_COUNT];
    public int score = 0;
    public bool AlreadyOpenTodayTreasure = false;

    // 劇情
    public List<string> ListReadedStoryID = new List<string>();
    #endregion

    private const int BP_DEFAULT_MAX = 5;
    private const int BP_FAIRY_MAJICAT_BONUS = 5;
    private const int RANKING_TRIAL_COUNT = 5;

    #region Static Method
    private static ZalvanoPlayerData LoadFromPlayerPrefs()
    {
        // Gives an empty string when the key is absent, which skips deserialization.
        string json = PlayerPrefs.GetString(PLAYERPREFS_KEY_PLAYER_DATA, string.Empty);
        ZalvanoPlayerData data = null;
        if (!string.IsNullOrEmpty(json))
        {
            data = JsonConvert.DeserializeObject<ZalvanoPlayerData>(json);
        }
        // Covers the case of no stored JSON as well as JSON that deserializes to null; malformed
        // JSON makes DeserializeObject throw, and that exception leaves through instance.
        if (data == null)
        {
            data = new ZalvanoPlayerData();
        }

        return data;
    }

    /// <summary>
    /// 存檔到PlayerPrefs, 回傳存檔的JSON
    /// </summary>
    /// <param name="isSaveToDisk">true: 立即寫入</param>
    public static string SaveToPlayerPrefs(bool isSaveToDisk = false)
    {
        // Goes through the instance property, so calling this before any load first loads or
        // creates the save.
        string json = JsonConvert.SerializeObject(instance);
        PlayerPrefs.SetString(PLAYERPREFS_KEY_PLAYER_DATA, json);
        // Without Save, PlayerPrefs holds the value in memory and Unity writes it to disk later,
        // such as on a normal quit.
        if (isSaveToDisk)
        {
            PlayerPrefs.Save();
        }

        return json;
    }

    /// <summary>
    /// 存入指定的存檔(雲端讀取)後結束遊戲, 下次開啟時讀取
    /// </summary>
    public static void SaveDataAndQuit(string json)
    {
        // The JSON is stored as given, without parsing. m_instance is cleared because
        // Application.Quit does not stop the code at once, and any access before the quit then
        // reloads from this JSON.
        PlayerPrefs.SetString(PLAYERPREFS_KEY_PLAYER_DATA, json);
        PlayerPrefs.Save();
        m_instance = null;
        Application.Quit();
    }

    /// <summary>
    /// 清除所有存檔, 之後的instance為新的資料
    /// </summary>
    public static void ResetPlayerPrefs()
    {
        // DeleteAll erases every PlayerPrefs key of the game, not only the save key.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        m_instance = null;
    }

    public static long ToUnixTime(DateTime time)
    {
        // ToUniversalTime treats a time of Unspecified kind as local. The resulting offset is
        // zero, so ToUnixTimeSeconds gives whole seconds since the Unix epoch.
        return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeSeconds();
    }

    /// <summary>
    /// 排名用的唯一ID, 第一次取得時產生
    /// </summary>
    public static string GetRankingUniqueID()
    {
        // The "N" format gives 32 hex digits without dashes. The ID is saved at once, though
        // without forcing a disk write, so later calls return the same ID.
        if (string.IsNullOrEmpty(instance.RankUid))
        {
            instance.RankUid = Guid.NewGuid().ToString("N");
            SaveToPlayerPrefs();
        }

        return instance.RankUid;
    }
    #endregion

    #region Method
    public ZalvanoCharacterData GetCharacterData(CharacterID id)
    {
        ZalvanoCharacterData data = null;
        // A missing character gets a new ZalvanoCharacterData that is stored in the dictionary, so
        // later calls and the next save share that object.
        if (!DicCharacterData.TryGetValue(id, out data))
        {
            data = new ZalvanoCharacterData();
            DicCharacterData[id] = data;
        }

        return data;
    }

    public ZalvanoCharacterData GetCurrentCharacterData()
    {
        return GetCharacterData(CurrentCharacterID);
    }

    public int GetItemCount(int id)
    {
        int count = 0;
        // TryGetValue sets count to 0 when the id is absent, so an unknown item reads as 0.
        DicItemCount.TryGetValue(id, out count);
        return count;
    }

    public void AddItemCount(int id, int count)
    {
        // A negative count removes items; the sum is stored as it is, even when it falls below
        // zero.
        DicItemCount[id] = GetItemCount(id) + count;
    }

    /// <summary>
    /// 隨機道具: 從value指定的掉落群組依權重取出一個道具
    /// </summary>
    public ItemData GetRandomItemData(int groupId)
    {
        DropgroupTable dropgroupTable = TableManager.instance.GetLoadedTable<DropgroupTable>("dropgroup");
        ItemTable itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item");
        List<DropgroupData> listDropgroup = dropgroupTable.GetDropgroupDataList(groupId);

        // Weighted pick: with weights 3, 1 and 6 the total is 10 and randNum falls in 1..10. Then
        // 1-3 picks the first entry, 4 the second and 5-10 the third.
        int totalWeight = 0;
        for (int i = 0; i < listDropgroup.Count; i++)
        {
            totalWeight += listDropgroup[i].weight;
        }
        // The int overload of Random.Range excludes its max, hence the +1. For an empty group the
        // total is 0 and Range(1, 1) returns 1, so nothing matches and control reaches the error
        // log.
        int randNum = UnityEngine.Random.Range(1, totalWeight + 1);
        int nowWeight = 0;
        for (int i = 0; i < listDropgroup.Count; i++)
        {
            nowWeight += listDropgroup[i].weight;
            if (nowWeight >= randNum)
            {
                // The entry's itemId must be a key of the item table, or the indexer throws
                // KeyNotFoundException.
                return itemTable.dicTableData[listDropgroup[i].itemId];
            }
        }

        Debug.LogError("GetRandomItemData: empty drop group, groupId=" + groupId);
        return null;
    }

    public void AddWeapon(int id)
    {
        // The uid starts from whatever the constructor assigns and counts up until no owned weapon
        // has it, which keeps the uids in ListEquipData distinct.
        ZalvanoEquipData equipData = new ZalvanoEquipData(id, 1);
        while (ListEquipData.Exists(x => x.uid == equipData.uid))
        {
            equipData.uid++;
        }
        ListEquipData.Add(equipData);
    }

    public ZalvanoPartnerData GetUnlockPartnerData(int id)
    {
        return ListPartnerData.Find(x => x.id == id);
    }

    public void UnlockPartner(int id)
    {
        // A partner that is already unlocked is left unchanged; a new one is added with 1 as its
        // second constructor argument.
        if (GetUnlockPartnerData(id) == null)
        {
            ListPartnerData.Add(new ZalvanoPartnerData(id, 1));
        }
    }

    /// <summary>
    /// 體力上限: 擁有FairyMajicat時增加
    /// </summary>
    public void UpdateBpMax()
    {
        // Gives 5 normally and 10 with FairyMajicat. The current BP is not adjusted to the new
        // maximum.
        BP_MAX = BP_DEFAULT_MAX + (FairyMajicat ? BP_FAIRY_MAJICAT_BONUS : 0);
        EventManager.instance.SendEvent(EventManager.EventID.HomeTopUpdateBp);
    }

    public int GetChestConutByGroup(int groupId)
    {
        ChestCountData data = ListChestCount.Find(x => x.group == groupId);
        return null == data ? 0 : data.count;
    }

    /// <summary>
    /// 轉蛋次數增加, 保底後重新計算
    /// </summary>
    public void UpdateChestConutByGroup(int groupId, int addCount, bool isReset)
    {
        // Makes sure the group has a record first, so the Find below does not return null.
        UpdateToNewChestCount(groupId);
        ChestCountData data = ListChestCount.Find(x => x.group == groupId);
        // isReset takes priority over addCount: a count of 7 with addCount 1 becomes 8, or 0 when
        // isReset is true.
        data.count = isReset ? 0 : data.count + addCount;
    }

    /// <summary>
    /// 轉蛋表格的每個群組都有次數記錄
    /// </summary>
    public void UpdateToNewChestCount()
    {
        // Needs the chest table to be loaded; a group listed more than once in the table still
        // gets only one record.
        List<ChestData> listChestData = TableManager.instance.GetLoadedTable<ChestTable>(ChestTable.TABLE_NAME).listTableData;
        for (int i = 0; i < listChestData.Count; i++)
        {
            UpdateToNewChestCount(listChestData[i].group);
        }
    }

    private void UpdateToNewChestCount(int groupId)
    {
        if (!ListChestCount.Exists(x => x.group == groupId))
        {
            ListChestCount.Add(new ChestCountData(groupId, 0));
        }
    }

    /// <summary>
    /// 領取離線SP
    /// </summary>
    public long GetOfflineRewardSp()
    {
        // Reading and zeroing the total in one call keeps the same offline SP from being handed
        // out twice.
        long sp = TotalOfflineRewardSP;
        TotalOfflineRewardSP = 0;
        return sp;
    }

    /// <summary>
    /// 排名分數 = 各試煉最高分的總和
    /// </summary>
    public void UpdateScore()
    {
        int total = 0;
        for (int i = 0; i < RankingScores.Length; i++)
        {
            total += RankingScores[i];
        }
        // For example, trial scores 10, 0, 25, 5 and 0 give a score of 40.
        score = total;
    }

    /// <summary>
    /// 戰力: 夥伴攻擊力總和
    /// </summary>
    public int GetPlayerPower()
    {
        Dictionary<int, PartnerData> partnerDic = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData;
        PartnerRankupTable partnerRankupTable = TableManager.instance.GetLoadedTable<PartnerRankupTable>("partner_rankup");

        float atk = 0;
        for (int i = 0; i < ListPartnerData.Count; i++)
        {
            // Each owned partner id must exist in the partner table, or the indexer throws. The
            // attack is summed as a float and then truncated, so 12.7 + 30.6 = 43.3 gives 43.
            PartnerData partnerData = partnerDic[ListPartnerData[i].id];
            atk += partnerRankupTable.GetPartnerAtk(ListPartnerData[i].rank, partnerData.star) * partnerData.atkmod;
        }

        return (int)atk;
    }

    public DateTime GetLastLoadTime()
    {
        // LastLoadTime is read as DateTime ticks in UTC, not as the Unix seconds that ToUnixTime
        // returns; a value outside the tick range throws.
        return new DateTime(LastLoadTime, DateTimeKind.Utc);
    }
    #endregion
}
