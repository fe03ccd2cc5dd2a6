/*
 * Turns each indexSet row into an IndexSetData, keeps them in one list and serves per-tab lists by
 * type. Setup parses every field up front, so a missing column or a bad number or enum name throws
 * there. Names are localized once at that time. GetDataList filters that list for each tab.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class IndexSetTable : TableBase
{
    /// <summary>
    /// 主畫面設定的種類: 導師(預設/一般), 背景(預設/一般)
    /// </summary>
    public enum IndexSetType
    {
        defaultChara,
        chara,
        defaultBg,
        background,
    }

    public enum ReqType
    {
        mapId,
        partnerId,
    }

    public const string TABLE_NAME = "indexSet";

    private const string FIELD_ID = "id";
    private const string FIELD_TYPE = "type";
    private const string FIELD_NAME = "name";
    private const string FIELD_ICON = "icon";
    private const string FIELD_REQ_TYPE = "reqType";
    private const string FIELD_REQ_ID = "reqId";

    public List<IndexSetData> listTableData = new List<IndexSetData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            IndexSetData data = new IndexSetData();
            data.id = int.Parse(p_dicRowObj[FIELD_ID]);
            data.type = (IndexSetType)Enum.Parse(typeof(IndexSetType), p_dicRowObj[FIELD_TYPE]);
            data.name = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_NAME]);
            data.icon = p_dicRowObj[FIELD_ICON];
            // Enum.Parse runs for every row, so the reqType column needs a ReqType name even when
            // reqId is -1.
            data.reqType = (ReqType)Enum.Parse(typeof(ReqType), p_dicRowObj[FIELD_REQ_TYPE]);
            data.reqId = int.Parse(p_dicRowObj[FIELD_REQ_ID]);
            listTableData.Add(data);
        }

        Debug.LogFormat("Setup: IndexSetTable listTableData.Count={0}", listTableData.Count);
    }

    /// <summary>
    /// 取得分頁的清單, 導師分頁含預設導師, 背景分頁含預設背景
    /// </summary>
    public List<IndexSetData> GetDataList(IndexSetType p_type)
    {
        // Either character type returns both character kinds. Every other type, including
        // defaultBg, returns both background kinds. FindAll gives a new list in table order.
        switch (p_type)
        {
            case IndexSetType.defaultChara:
            case IndexSetType.chara:
                return listTableData.FindAll(x => x.type == IndexSetType.defaultChara || x.type == IndexSetType.chara);
            default:
                return listTableData.FindAll(x => x.type == IndexSetType.defaultBg || x.type == IndexSetType.background);
        }
    }
}
