/*
 * Parses each map row into MapData and stores it both by mapid, for direct lookup, and in a list,
 * for difficulty queries. The list keeps the order in which dicTableObj yields rows and is never
 * sorted, so the difficulty queries return maps in that order. Names are localized once during
 * Setup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MapTable : TableBase
{
    public const string TABLE_NAME = "map";

    private const string FIELD_MAPID = "mapid";
    private const string FIELD_NAME = "name";
    private const string FIELD_DIFFICULTY = "difficulty";
    private const string FIELD_LEVEL_MIN = "levelMin";
    private const string FIELD_LEVEL_MAX = "levelMax";
    private const string FIELD_BANNER = "banner";
    private const string FIELD_AREAID = "areaid";
    private const string FIELD_REQ_MAPID = "reqMapId";
    private const string FIELD_ITEM_1 = "item1";
    private const string FIELD_ITEM_2 = "item2";
    private const string FIELD_ITEM_3 = "item3";

    public Dictionary<int, MapData> dicTableData = new Dictionary<int, MapData>();
    public List<MapData> listTableData = new List<MapData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            MapData data = new MapData();
            data.mapid = int.Parse(p_dicRowObj[FIELD_MAPID]);
            data.name = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_NAME]);
            data.difficulty = (GameDifficulty)Enum.Parse(typeof(GameDifficulty), p_dicRowObj[FIELD_DIFFICULTY]);
            data.levelMin = int.Parse(p_dicRowObj[FIELD_LEVEL_MIN]);
            data.levelMax = int.Parse(p_dicRowObj[FIELD_LEVEL_MAX]);
            data.banner = p_dicRowObj[FIELD_BANNER];
            data.areaid = int.Parse(p_dicRowObj[FIELD_AREAID]);
            data.reqMapId = int.Parse(p_dicRowObj[FIELD_REQ_MAPID]);
            // There are always three ids, item1 to item3 in order, and a -1 is kept as-is for an
            // empty slot.
            data.itemids = new int[] {
                int.Parse(p_dicRowObj[FIELD_ITEM_1]),
                int.Parse(p_dicRowObj[FIELD_ITEM_2]),
                int.Parse(p_dicRowObj[FIELD_ITEM_3])
            };
            // A repeated mapid replaces the dictionary entry but still adds a second list entry.
            dicTableData[data.mapid] = data;
            listTableData.Add(data);
        }

        Debug.LogFormat("Setup: MapTable dicTableData.Count={0}", dicTableData.Count);
    }

    public List<MapData> GetMapDataList(GameDifficulty p_difficulty)
    {
        return listTableData.FindAll(x => x.difficulty == p_difficulty);
    }

    /// <summary>
    /// 取得該難度的最後一張地圖 (通關後開放下一個難度)
    /// </summary>
    public MapData GetLastMapDataByDifficulty(GameDifficulty p_difficulty)
    {
        // FindLast picks the last matching map in list order, or null when the difficulty has no
        // maps. For example, list order 101, 102, 103, all on one difficulty, gives 103.
        return listTableData.FindLast(x => x.difficulty == p_difficulty);
    }
}
