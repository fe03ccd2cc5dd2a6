/*
 * Parses each exchange table row into an ExchangeData and appends it to one list in the
 * dictionary's enumeration order. The class offers no lookups of its own.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ExchangeTable : TableBase
{
    public const string TABLE_NAME = "exchange";

    private const string FIELD_ID = "id";
    private const string FIELD_TYPE = "type";
    private const string FIELD_ITEMID = "itemid";
    private const string FIELD_COUNT = "count";
    private const string FIELD_TYPE_1 = "type1";
    private const string FIELD_ITEMID_1 = "itemid1";
    private const string FIELD_COUNT_1 = "count1";
    private const string FIELD_TYPE_2 = "type2";
    private const string FIELD_ITEMID_2 = "itemid2";
    private const string FIELD_COUNT_2 = "count2";
    private const string FIELD_TYPE_3 = "type3";
    private const string FIELD_ITEMID_3 = "itemid3";
    private const string FIELD_COUNT_3 = "count3";

    public List<ExchangeData> listTableData = new List<ExchangeData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            ExchangeData data = new ExchangeData();
            // A missing column makes the dictionary indexer throw KeyNotFoundException, which
            // stops Setup.
            data.id = int.Parse(p_dicRowObj[FIELD_ID]);
            // Enum.Parse matches member names case-sensitively, so a type cell must read none,
            // weapon or item exactly, or be a number. Anything else throws.
            data.type = (ExchangeType)Enum.Parse(typeof(ExchangeType), p_dicRowObj[FIELD_TYPE]);
            data.itemid = int.Parse(p_dicRowObj[FIELD_ITEMID]);
            data.count = int.Parse(p_dicRowObj[FIELD_COUNT]);
            // Unused requirement slots still need a parseable type and numbers, for example none
            // with -1, because every slot is parsed.
            data.type1 = (ExchangeType)Enum.Parse(typeof(ExchangeType), p_dicRowObj[FIELD_TYPE_1]);
            data.itemid1 = int.Parse(p_dicRowObj[FIELD_ITEMID_1]);
            data.count1 = int.Parse(p_dicRowObj[FIELD_COUNT_1]);
            data.type2 = (ExchangeType)Enum.Parse(typeof(ExchangeType), p_dicRowObj[FIELD_TYPE_2]);
            data.itemid2 = int.Parse(p_dicRowObj[FIELD_ITEMID_2]);
            data.count2 = int.Parse(p_dicRowObj[FIELD_COUNT_2]);
            data.type3 = (ExchangeType)Enum.Parse(typeof(ExchangeType), p_dicRowObj[FIELD_TYPE_3]);
            data.itemid3 = int.Parse(p_dicRowObj[FIELD_ITEMID_3]);
            data.count3 = int.Parse(p_dicRowObj[FIELD_COUNT_3]);
            // Rows are not deduplicated by id, so calling Setup again appends every row a second
            // time.
            listTableData.Add(data);
        }

        Debug.LogFormat("Setup: ExchangeTable listTableData.Count={0}", listTableData.Count);
    }
}
