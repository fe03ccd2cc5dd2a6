/*
 * Groups dialog table rows by dialog id. Each row is one line, holding a name and a text for each
 * language. Every group is sorted by step after all rows are read. GetDialogDataList returns the
 * stored sorted list for an id, or a new empty list when the id is unknown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 對話的一句: value0/value1 為繁中的名字與台詞, 其他語言各有一組
/// </summary>
public class DialogData
{
    public string dialogId;
    public int step;
    public string value0;
    public string value1;
    public string chinese_cn_value0;
    public string chinese_cn_value1;
    public string japanese_value0;
    public string japanese_value1;
    public string english_value0;
    public string english_value1;
}

public class DialogTable : TableBase
{
    public const string TABLE_NAME = "dialog";
    private const string FIELD_DIALOG_ID = "dialogId";
    private const string FIELD_STEP = "step";
    private const string FIELD_VALUE0 = "value0";
    private const string FIELD_VALUE1 = "value1";
    private const string FIELD_CHINESE_CN_VALUE0 = "chinese_cn_value0";
    private const string FIELD_CHINESE_CN_VALUE1 = "chinese_cn_value1";
    private const string FIELD_JAPANESE_VALUE0 = "japanese_value0";
    private const string FIELD_JAPANESE_VALUE1 = "japanese_value1";
    private const string FIELD_ENGLISH_VALUE0 = "english_value0";
    private const string FIELD_ENGLISH_VALUE1 = "english_value1";

    public Dictionary<string, List<DialogData>> dicTableData = new Dictionary<string, List<DialogData>>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (KeyValuePair<string, Dictionary<string, string>> entry in dicTableObj)
        {
            Dictionary<string, string> objData = entry.Value;

            DialogData data = new DialogData();
            data.dialogId = objData[FIELD_DIALOG_ID];
            // int.Parse throws on a blank or non-numeric step, which stops Setup.
            data.step = int.Parse(objData[FIELD_STEP]);
            data.value0 = objData[FIELD_VALUE0];
            data.value1 = objData[FIELD_VALUE1];
            data.chinese_cn_value0 = objData[FIELD_CHINESE_CN_VALUE0];
            data.chinese_cn_value1 = objData[FIELD_CHINESE_CN_VALUE1];
            data.japanese_value0 = objData[FIELD_JAPANESE_VALUE0];
            data.japanese_value1 = objData[FIELD_JAPANESE_VALUE1];
            data.english_value0 = objData[FIELD_ENGLISH_VALUE0];
            data.english_value1 = objData[FIELD_ENGLISH_VALUE1];

            // The first row seen for an id creates that id's list, and later rows append to it.
            if (!dicTableData.ContainsKey(data.dialogId))
            {
                dicTableData[data.dialogId] = new List<DialogData>();
            }
            dicTableData[data.dialogId].Add(data);
        }

        foreach (var list in dicTableData.Values)
        {
            // Sorting after all rows are read makes the final order independent of source row
            // order. Rows with an equal step have no guaranteed order, because List.Sort is not
            // stable.
            list.Sort((a, b) => a.step.CompareTo(b.step));
        }
        Debug.Log("Setup: DialogTable dicTableData.Count=" + dicTableData.Count);
    }

    /// <summary>
    /// 取得一段對話依步驟排序的每一句, 沒有這段對話時回傳空的列表
    /// </summary>
    public List<DialogData> GetDialogDataList(string dialogId)
    {
        List<DialogData> list = null;
        if (dicTableData.TryGetValue(dialogId, out list))
        {
            // Returns the table's own list, so a caller that changes it changes the table.
            return list;
        }
        // A missing id gives a fresh empty list, so DialogManager2 builds no items and finishes at
        // once.
        return new List<DialogData>();
    }
}
