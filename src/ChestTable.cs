/*
 * Parses each chest table row into a ChestData and keeps all of them in one list, then answers
 * queries by group. Each query scans the whole list and returns a new list of matches, which can
 * be narrowed further by the protect flag, by rank or by the preview flag. A group with no
 * matching rows yields an empty list. IsLimitChestGroup reports whether any row of a group carries
 * the limit flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ChestTable : TableBase
{
    public const string TABLE_NAME = "chest";

    private const string FIELD_ID = "id";
    private const string FIELD_GROUP = "group";
    private const string FIELD_ITEM_ID = "itemId";
    private const string FIELD_COUNT = "count";
    private const string FIELD_WEIGHT = "weight";
    private const string FIELD_RANK = "rank";
    private const string FIELD_PREFAB = "prefab";
    private const string FIELD_PROTECT = "protect";
    private const string FIELD_SHOW_PREVIEW = "showPreview";
    private const string FIELD_LIMIT = "limit";

    public List<ChestData> listTableData = new List<ChestData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            ChestData data = new ChestData();
            data.id = int.Parse(p_dicRowObj[FIELD_ID]);
            data.group = int.Parse(p_dicRowObj[FIELD_GROUP]);
            data.itemId = int.Parse(p_dicRowObj[FIELD_ITEM_ID]);
            data.count = int.Parse(p_dicRowObj[FIELD_COUNT]);
            data.weight = int.Parse(p_dicRowObj[FIELD_WEIGHT]);
            data.rank = int.Parse(p_dicRowObj[FIELD_RANK]);
            data.prefab = p_dicRowObj[FIELD_PREFAB];
            // bool.Parse accepts only "True" or "False", ignoring case and surrounding spaces, so
            // a cell such as "1" throws and stops Setup.
            data.protect = bool.Parse(p_dicRowObj[FIELD_PROTECT]);
            data.showPreview = bool.Parse(p_dicRowObj[FIELD_SHOW_PREVIEW]);
            data.limit = bool.Parse(p_dicRowObj[FIELD_LIMIT]);
            // Rows are appended in dictionary enumeration order and are not deduplicated by id, so
            // calling Setup a second time adds every row again.
            listTableData.Add(data);
        }

        Debug.LogFormat("Setup: ChestTable listTableData.Count={0}", listTableData.Count);
    }

    public List<ChestData> GetChestGroupList(int p_group)
    {
        return listTableData.FindAll(x => x.group == p_group);
    }

    public List<ChestData> GetChestGroupProtectList(int p_group)
    {
        return listTableData.FindAll(x => x.group == p_group && x.protect);
    }

    public List<ChestData> GetChestListByRank(int p_group, int p_rank)
    {
        return listTableData.FindAll(x => x.group == p_group && x.rank == p_rank);
    }

    public List<ChestData> GetChestListByShowPreview(int p_group)
    {
        return listTableData.FindAll(x => x.group == p_group && x.showPreview);
    }

    public bool IsLimitChestGroup(int p_group)
    {
        // Returns true as soon as one row of the group has limit set, even if the group's other
        // rows do not.
        return listTableData.Exists(x => x.group == p_group && x.limit);
    }
}
