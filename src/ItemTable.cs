/*
 * Builds ItemData from each item row and indexes it by the parsed id. Every column is parsed
 * during Setup, so a bad value throws there. Name and des are localized once, at load.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ItemTable : TableBase
{
    public const string TABLE_NAME = "item";

    private const string FIELD_ID = "id";
    private const string FIELD_NAME = "name";
    private const string FIELD_STAR = "star";
    private const string FIELD_CATEGORY = "category";
    private const string FIELD_ICON = "icon";
    private const string FIELD_VALUE = "value";
    private const string FIELD_DES = "des";

    public Dictionary<int, ItemData> dicTableData = new Dictionary<int, ItemData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            ItemData data = new ItemData();
            data.id = int.Parse(p_dicRowObj[FIELD_ID]);
            data.name = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_NAME]);
            data.star = int.Parse(p_dicRowObj[FIELD_STAR]);
            data.category = (ItemCategory)Enum.Parse(typeof(ItemCategory), p_dicRowObj[FIELD_CATEGORY]);
            data.icon = p_dicRowObj[FIELD_ICON];
            // This is parsed for every row, so the value column must hold a number even when
            // category is not random.
            data.value = int.Parse(p_dicRowObj[FIELD_VALUE]);
            data.des = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_DES]);
            // Indexer assignment means a repeated id replaces the earlier row instead of throwing.
            dicTableData[data.id] = data;
        }

        Debug.LogFormat("Setup: ItemTable dicTableData.Count={0}", dicTableData.Count);
    }
}
