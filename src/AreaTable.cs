/*
 * Turns raw table rows into AreaData records and answers lookups by map or area id. Setup fills
 * both the id dictionary and the row-ordered list that every query reads, so it must run first.
 * Map queries scan the list in row order. IsFirstAreaInMap compares an area with the one whose id
 * is one lower.
 */
using System;
using System.Collections.Generic;

public class AreaTable : TableBase
{
    private const string FIELD_AREAID = "areaid";
    private const string FIELD_MAPID = "mapid";
    private const string FIELD_MAPNAME = "mapname";
    private const string FIELD_AREANAME = "areaname";
    private const string FIELD_CATEGORY = "category";
    private const string FIELD_MINLV = "minLv";
    private const string FIELD_MAXLV = "maxLv";
    private const string FIELD_WAVE = "wave";
    private const string FIELD_MOBGROUP = "mobgroup";
    private const string FIELD_DIALOG_BEFORE = "dialog_category_before";
    private const string FIELD_DIALOG_AFTER = "dialog_category_after";
    private const string FIELD_BACKGROUND = "background";
    private const string FIELD_BGMNAME = "bgmName";

    public const string TABLE_NAME = "area";
    /// <summary>
    /// A repeated areaid overwrites the earlier entry here, while listTableData keeps both rows.
    /// </summary>
    public Dictionary<int, AreaData> dicTableData = new Dictionary<int, AreaData>();
    public List<AreaData> listTableData = new List<AreaData>();

    /// <summary>
    /// Each value is one row mapping column name to text; a missing column, a non-numeric number or
    /// an unknown category name throws.
    /// </summary>
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var item in dicTableObj)
        {
            var obj = item.Value;
            AreaData data = new AreaData();
            data.areaid = int.Parse(obj[FIELD_AREAID]);
            data.mapid = int.Parse(obj[FIELD_MAPID]);
            data.mapname = LocalizationManager.instance.GetString(obj[FIELD_MAPNAME], false);
            // Parsed by enum member name before areaname is set, because the category decides how
            // that name is built.
            data.category = (AreaCategory)Enum.Parse(typeof(AreaCategory), obj[FIELD_CATEGORY]);
            
            // These four categories use the localized area name as is; all others format it with
            // the map name as {0}, so "{0} 3" on map "Forest" becomes "Forest 3".
            if (data.category == AreaCategory.realm_changearea ||
                data.category == AreaCategory.boss_towertop ||
                data.category == AreaCategory.boss_bgm ||
                data.category == AreaCategory.debug)
            {
                data.areaname = LocalizationManager.instance.GetString(obj[FIELD_AREANAME], false);
            }
            else
            {
                data.areaname = string.Format(LocalizationManager.instance.GetString(obj[FIELD_AREANAME], false), data.mapname);
            }
            data.minLv = int.Parse(obj[FIELD_MINLV]);
            data.maxLv = int.Parse(obj[FIELD_MAXLV]);
            data.wave = int.Parse(obj[FIELD_WAVE]);
            data.mobgroup = int.Parse(obj[FIELD_MOBGROUP]);
            data.dialog_category_before = obj[FIELD_DIALOG_BEFORE];
            data.dialog_category_after = obj[FIELD_DIALOG_AFTER];
            data.background = obj[FIELD_BACKGROUND];
            data.bgmName = obj[FIELD_BGMNAME];
            dicTableData[data.areaid] = data;
            listTableData.Add(data);
        }
        // Counts distinct ids, which can be fewer than the rows read.
        UnityEngine.Debug.LogFormat("Setup: AreaTable dicTableData.Count={0}", dicTableData.Count);
    }

    /// <summary>
    /// Builds a new list on each call, empty when the map has no areas.
    /// </summary>
    public List<AreaData> GetAreaList(int mapid)
    {
        return listTableData.FindAll(x => x.mapid == mapid);
    }

    /// <summary>
    /// 判段是不是一個Map裡的第一個區域
    /// </summary>
    /// <param name="areaid"></param>
    /// <returns></returns>
    public bool IsFirstAreaInMap(int areaid)
    {
        if (areaid == 1)
        {
            return true;
        }
        AreaData areaData = null;
        dicTableData.TryGetValue(areaid, out areaData);
        AreaData prevAreaData = null;
        dicTableData.TryGetValue(areaid - 1, out prevAreaData);

        // Both areas must exist: area 5 on map 2 after area 4 on map 1 gives true, and a missing
        // neighbour gives false.
        if (areaData != null &&
            prevAreaData != null &&
            areaData.mapid != prevAreaData.mapid)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 取得地圖內有多少個區域群聚
    /// </summary>
    /// <param name="mapid"></param>
    /// <returns></returns>
    public int GetAreaGroupNum(int mapid)
    {
        List<AreaData> list = listTableData.FindAll(x => x.mapid == mapid );
        return list.Count;
    }

    /// <summary>
    /// 取得此地圖內第一個區域群聚的區域ID
    /// </summary>
    /// <param name="mapid"></param>
    /// <returns></returns>
    public int GetFirstAreaGroupAreaID(int mapid)
    {
        List<AreaData> list = listTableData.FindAll(x => x.mapid == mapid);
        // The first match in row order wins; with no match it logs an error and returns 0 instead
        // of throwing.
        if (list.Count > 0 && list[0] != null)
        {
            return list[0].areaid;
        }
        else
        {
            UnityEngine.Debug.LogError("GetFirstAreaGroupAreaID: can't find mapid=" + mapid);
            return 0;
        }
    }
}
