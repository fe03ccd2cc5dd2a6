/*
 * Parses flag table rows, each holding an id and an icon name, into a map by id and into a list in
 * row order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FlagData
{
    public string id;
    public string icon;
}
public class FlagTable : TableBase
{
    public const string TABLE_NAME = "flag";

    private const string FIELD_ID = "id";
    private const string FIELD_ICON = "icon";

    public Dictionary<string, FlagData> dicTableData = new Dictionary<string, FlagData>();
    public List<FlagData> listTableData = new List<FlagData>();

    // Load 시점에 테이블 리스트를 만든다.
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            FlagData data = new FlagData();
            // Ids are kept as strings without parsing, so a row can fail here only when a column
            // is missing.
            data.id = p_dicRowObj[FIELD_ID];
            data.icon = p_dicRowObj[FIELD_ICON];
            // A repeated id replaces the map entry while the list keeps both rows, so the logged
            // count is the number of unique ids.
            dicTableData[data.id] = data;
            listTableData.Add(data);
        }

        Debug.Log("Setup: FlagData dicTableData.Count=" + dicTableData.Count);
    }
}
