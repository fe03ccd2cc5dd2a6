/*
 * Loads ranking reward rows. Each row names a range through rankMin and rankMax and holds up to
 * three rewards as parallel type, item id and count arrays. Setup stores the rows by id and in
 * load order, and no method here looks up a row by rank.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RankRewardData
{
    public int id;
    public string icon;
    /// <summary>
    /// rankMin and rankMax are copied as read; Setup does not check that rankMin is at most
    /// rankMax.
    /// </summary>
    public int rankMin;
    public int rankMax;
    public DropgroupType[] types;
    public int[] itemids;
    public int[] counts;
}
public class RankRewardTable : TableBase
{
    public const string TABLE_NAME = "rankReward";

    private const string FIELD_ID = "id";
    private const string FIELD_ICON = "icon";
    private const string FIELD_RANK_MIN = "rankMin";
    private const string FIELD_RANK_MAX = "rankMax";
    private const string FIELD_TYPE_1 = "type1";
    /// <summary>
    /// The item id columns here are spelled itemid1 to itemid3 in lower case, unlike itemId1 to
    /// itemId3 in PlatinumTrialRewardTable, and the row lookup needs the spelling used here.
    /// </summary>
    private const string FIELD_ID_1 = "itemid1";
    private const string FIELD_COUNT_1 = "count1";
    private const string FIELD_TYPE_2 = "type2";
    private const string FIELD_ID_2 = "itemid2";
    private const string FIELD_COUNT_2 = "count2";
    private const string FIELD_TYPE_3 = "type3";
    private const string FIELD_ID_3 = "itemid3";
    private const string FIELD_COUNT_3 = "count3";

    /// <summary>
    /// A repeated id overwrites the dictionary entry but leaves both rows in listTableData.
    /// </summary>
    public Dictionary<int, RankRewardData> dicTableData = new Dictionary<int, RankRewardData>();
    public List<RankRewardData> listTableData = new List<RankRewardData>();

    // Load 시점에 테이블 리스트를 만든다.
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            RankRewardData rankRewardData = new RankRewardData();
            // Each row gets fresh arrays sized by RewardIndex.COUNT, so rows never share reward
            // arrays.
            rankRewardData.types = new DropgroupType[(int)RewardIndex.COUNT];
            rankRewardData.itemids = new int[(int)RewardIndex.COUNT];
            rankRewardData.counts = new int[(int)RewardIndex.COUNT];
            rankRewardData.id = int.Parse(p_dicRowObj[FIELD_ID]);
            rankRewardData.icon = p_dicRowObj[FIELD_ICON];
            rankRewardData.rankMin = int.Parse(p_dicRowObj[FIELD_RANK_MIN]);
            rankRewardData.rankMax = int.Parse(p_dicRowObj[FIELD_RANK_MAX]);
            // Slot FIRST takes type1, itemid1 and count1, SECOND takes the 2 columns and THIRD the
            // 3 columns. An unknown DropgroupType name throws and stops the load.
            rankRewardData.types[(int)RewardIndex.FIRST] = (DropgroupType)System.Enum.Parse(typeof(DropgroupType), p_dicRowObj[FIELD_TYPE_1]);
            rankRewardData.types[(int)RewardIndex.SECOND] = (DropgroupType)System.Enum.Parse(typeof(DropgroupType), p_dicRowObj[FIELD_TYPE_2]);
            rankRewardData.types[(int)RewardIndex.THIRD] = (DropgroupType)System.Enum.Parse(typeof(DropgroupType), p_dicRowObj[FIELD_TYPE_3]);
            rankRewardData.itemids[(int)RewardIndex.FIRST] = int.Parse(p_dicRowObj[FIELD_ID_1]);
            rankRewardData.itemids[(int)RewardIndex.SECOND] = int.Parse(p_dicRowObj[FIELD_ID_2]);
            rankRewardData.itemids[(int)RewardIndex.THIRD] = int.Parse(p_dicRowObj[FIELD_ID_3]);
            rankRewardData.counts[(int)RewardIndex.FIRST] = int.Parse(p_dicRowObj[FIELD_COUNT_1]);
            rankRewardData.counts[(int)RewardIndex.SECOND] = int.Parse(p_dicRowObj[FIELD_COUNT_2]);
            rankRewardData.counts[(int)RewardIndex.THIRD] = int.Parse(p_dicRowObj[FIELD_COUNT_3]);
            dicTableData[rankRewardData.id] = rankRewardData;
            listTableData.Add(rankRewardData);
        }

        Debug.Log("Setup: RankRewardData dicTableData.Count=" + dicTableData.Count);
    }
}
