/*
 * Loads realm rows and keeps each one by id and in load order. For each row it builds a localized
 * boss title from a level prefix, the boss level and the localized boss name. Queries then filter
 * by star or test whether an area id belongs to any realm. LocalizationManager.instance must be
 * ready when Setup runs, because three strings per row go through it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public class RealmData
{
    public int id;
    public string realmName;
    public int bossLV;
    public string bossName;
    public string bossPrefab;
    public int star;
    public int starWeight;
    public int level;
    public double time;
    public int areaId;
    public int sp;
    /// <summary>
    /// types and ids are parallel reward slots; unlike the reward tables, there is no count array.
    /// </summary>
    public DropgroupType[] types;
    public int[] ids;
}
public class RealmTable : TableBase
{
    public const string TABLE_NAME = "realm";

    private const string FIELD_ID = "id";
    private const string FIELD_REALM_NAME = "realmName";
    private const string FIELD_BOSS_LV = "bossLV";
    private const string FIELD_BOSS_NAME = "bossName";
    private const string FIELD_BOSS_PREFAB = "bossPrefab";
    private const string FIELD_STAR = "star";
    private const string FIELD_STAR_WEIGHT = "starWeight";
    private const string FIELD_LEVEL = "level";
    private const string FIELD_TIME = "time";
    private const string FIELD_AREA_ID = "areaId";
    private const string FIELD_SP = "sp";
    private const string FIELD_TYPE_1 = "type1";
    private const string FIELD_ID_1 = "id1";
    private const string FIELD_TYPE_2 = "type2";
    private const string FIELD_ID_2 = "id2";
    private const string FIELD_TYPE_3 = "type3";
    private const string FIELD_ID_3 = "id3";

    /// <summary>
    /// Localization key for the text placed in front of the boss level in bossName.
    /// </summary>
    private const string L10N_REALM_LV = "REALM_LV";

    public Dictionary<int, RealmData> dicTableData = new Dictionary<int, RealmData>();
    public List<RealmData> listTableData = new List<RealmData>();

    // Load 시점에 테이블 리스트를 만든다.
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            RealmData data = new RealmData();
            data.types = new DropgroupType[(int)RewardIndex.COUNT];
            data.ids = new int[(int)RewardIndex.COUNT];
            data.id = int.Parse(p_dicRowObj[FIELD_ID]);
            // bossLV is parsed before bossName is built because the formatted name embeds it.
            data.bossLV = int.Parse(p_dicRowObj[FIELD_BOSS_LV]);
            data.realmName = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_REALM_NAME]);
            // The result is the localized prefix immediately followed by the level, a space, then
            // the localized boss name. With prefix P, bossLV 12 and boss name N, it yields P12 N.
            data.bossName = string.Format("{0}{1} {2}"
            , LocalizationManager.instance.GetString(L10N_REALM_LV)
            , data.bossLV
            , LocalizationManager.instance.GetString(p_dicRowObj[FIELD_BOSS_NAME]));
            data.bossPrefab = p_dicRowObj[FIELD_BOSS_PREFAB];
            data.star = int.Parse(p_dicRowObj[FIELD_STAR]);
            data.starWeight = int.Parse(p_dicRowObj[FIELD_STAR_WEIGHT]);
            data.level = int.Parse(p_dicRowObj[FIELD_LEVEL]);
            // Parsed with InvariantCulture, so the value uses a dot as the decimal separator
            // whatever the device locale.
            data.time = double.Parse(p_dicRowObj[FIELD_TIME], CultureInfo.InvariantCulture);
            data.areaId = int.Parse(p_dicRowObj[FIELD_AREA_ID]);
            data.sp = int.Parse(p_dicRowObj[FIELD_SP]);
            data.types[(int)RewardIndex.FIRST] = (DropgroupType)System.Enum.Parse(typeof(DropgroupType), p_dicRowObj[FIELD_TYPE_1]);
            data.types[(int)RewardIndex.SECOND] = (DropgroupType)System.Enum.Parse(typeof(DropgroupType), p_dicRowObj[FIELD_TYPE_2]);
            data.types[(int)RewardIndex.THIRD] = (DropgroupType)System.Enum.Parse(typeof(DropgroupType), p_dicRowObj[FIELD_TYPE_3]);
            data.ids[(int)RewardIndex.FIRST] = int.Parse(p_dicRowObj[FIELD_ID_1]);
            data.ids[(int)RewardIndex.SECOND] = int.Parse(p_dicRowObj[FIELD_ID_2]);
            data.ids[(int)RewardIndex.THIRD] = int.Parse(p_dicRowObj[FIELD_ID_3]);
            dicTableData[data.id] = data;
            listTableData.Add(data);
        }

        Debug.Log("Setup: RealmTable dicTableData.Count=" + dicTableData.Count);
    }

    public List<RealmData> GetRealmDataList(int p_star)
    {
        // Returns every row with the given star as a new list in list order, or an empty list when
        // none match.
        return listTableData.FindAll(x => x.star == p_star);
    }

    public bool IsRealmArea(int p_areaId)
    {
        RealmData realmData = listTableData.Find(x => x.areaId == p_areaId);
        // Returns true if any row's areaId equals p_areaId; Find returns the first match or null.
        return null == realmData ? false : true;
    }
}
