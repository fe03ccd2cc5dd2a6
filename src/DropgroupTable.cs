/*
 * Parses drop group rows and keeps each row both in a map by row id and in a list. Single rows are
 * found by id through the map, and a group's rows are found by scanning the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DropgroupTable : TableBase
{
    public const string TABLE_NAME = "dropgroup";

    private const string FIELD_ID = "id";
    private const string FIELD_GROUP_ID = "groupId";
    private const string FIELD_ITEM_ID = "itemId";
    private const string FIELD_COUNT = "count";
    private const string FIELD_WEIGHT = "weight";

    public Dictionary<int, DropgroupData> dicTableData = new Dictionary<int, DropgroupData>();
    public List<DropgroupData> listTableData = new List<DropgroupData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            DropgroupData data = new DropgroupData();
            data.id = int.Parse(p_dicRowObj[FIELD_ID]);
            data.groupId = int.Parse(p_dicRowObj[FIELD_GROUP_ID]);
            data.itemId = int.Parse(p_dicRowObj[FIELD_ITEM_ID]);
            data.count = int.Parse(p_dicRowObj[FIELD_COUNT]);
            data.weight = int.Parse(p_dicRowObj[FIELD_WEIGHT]);
            // A repeated id replaces the map entry while both rows stay in the list, so the logged
            // map count can be lower than the list count.
            dicTableData[data.id] = data;
            listTableData.Add(data);
        }

        Debug.LogFormat("Setup: DropgroupTable dicTableData.Count={0}", dicTableData.Count);
    }

    public DropgroupData GetDropgroupData(int p_id)
    {
        DropgroupData data = null;
        // TryGetValue leaves data null for an unknown id, so callers get null back.
        dicTableData.TryGetValue(p_id, out data);
        return data;
    }

    public List<DropgroupData> GetDropgroupDataList(int p_groupId)
    {
        // Returns a new list in row order, which is empty when no row has this group id.
        return listTableData.FindAll(x => x.groupId == p_groupId);
    }
}
