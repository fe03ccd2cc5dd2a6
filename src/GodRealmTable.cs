/*
 * Parses god realm rows into GodRealmData, storing each row by id and in a list, and answers
 * lookups by tab, by id and by area. Name and title are resolved through LocalizationManager while
 * parsing. The stored text is therefore whatever GetString returned at setup time, and a later
 * language change does not update it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GodRealmTable : TableBase
{
    public enum Difficulty
    {
        easy,
        normal,
        hard,
        nightmare,
        fairyqueen,
    }

    public enum ReqType
    {
        godRealmId,
        mapId,
    }

    public const string TABLE_NAME = "godRealm";

    private const string FIELD_ID = "id";
    private const string FIELD_NAME = "name";
    private const string FIELD_TITLE = "title";
    private const string FIELD_TAB = "tab";
    private const string FIELD_DIFFICULTY = "difficulty";
    private const string FIELD_REQ_TYPE = "reqType";
    private const string FIELD_REQ_ID = "reqId";
    private const string FIELD_BG = "bg";
    private const string FIELD_CHARA = "chara";
    private const string FIELD_BP_COST = "bpCost";
    private const string FIELD_AREA_ID = "areaId";

    public Dictionary<int, GodRealmData> dicTableData = new Dictionary<int, GodRealmData>();
    public List<GodRealmData> listTableData = new List<GodRealmData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            GodRealmData data = new GodRealmData();
            data.id = int.Parse(p_dicRowObj[FIELD_ID]);
            data.name = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_NAME]);
            data.title = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_TITLE]);
            data.tab = (GodRealmTab)Enum.Parse(typeof(GodRealmTab), p_dicRowObj[FIELD_TAB]);
            // Difficulty and ReqType are this class's nested enums. Cell names must match them
            // case-sensitively, or Setup throws.
            data.difficulty = (Difficulty)Enum.Parse(typeof(Difficulty), p_dicRowObj[FIELD_DIFFICULTY]);
            data.reqType = (ReqType)Enum.Parse(typeof(ReqType), p_dicRowObj[FIELD_REQ_TYPE]);
            data.reqId = int.Parse(p_dicRowObj[FIELD_REQ_ID]);
            data.bg = p_dicRowObj[FIELD_BG];
            data.chara = p_dicRowObj[FIELD_CHARA];
            data.bpCost = int.Parse(p_dicRowObj[FIELD_BP_COST]);
            data.areaId = int.Parse(p_dicRowObj[FIELD_AREA_ID]);
            // A repeated id keeps only the last row in the map, while the list keeps all rows.
            dicTableData[data.id] = data;
            listTableData.Add(data);
        }

        Debug.LogFormat("Setup: GodRealmTable dicTableData.Count={0}", dicTableData.Count);
    }

    public List<GodRealmData> GetGodRealmDataList(GodRealmTab p_tab)
    {
        // Returns a new list in row order filtered by tab, which is empty when nothing matches.
        return listTableData.FindAll(x => x.tab == p_tab);
    }

    /// <summary>
    /// 取得需要先通關的神域
    /// </summary>
    public GodRealmData GetRequestData(int p_id)
    {
        // This is a plain id lookup that returns null for an unknown id. A reqId of -1 therefore
        // gives null unless some row has id -1.
        GodRealmData data = null;
        dicTableData.TryGetValue(p_id, out data);
        return data;
    }

    public bool IsGodRealmArea(int p_areaId)
    {
        // Find stops at the first row whose areaId matches; only whether such a row exists matters
        // here.
        GodRealmData godRealmData = listTableData.Find(x => x.areaId == p_areaId);
        return null == godRealmData ? false : true;
    }
}
