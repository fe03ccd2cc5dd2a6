/*
 * Loads each localization row into a LocalizationData keyed by its id column rather than the row
 * key, storing the four language texts unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationTable : TableBase
{
    public const string TABLE_NAME = "localization";

    private const string FIELD_ID = "id";
    private const string FIELD_CHINESE_TW = "chinese_tw";
    private const string FIELD_CHINESE_CN = "chinese_cn";
    private const string FIELD_JAPANESE = "japanese";
    private const string FIELD_ENGLISH = "english";

    public Dictionary<string, LocalizationData> dicTableData = new Dictionary<string, LocalizationData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        // Setup does not clear dicTableData, so a second call keeps entries whose ids are not
        // repeated.
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            LocalizationData data = new LocalizationData();
            data.id = p_dicRowObj[FIELD_ID];
            data.chinese_tw = p_dicRowObj[FIELD_CHINESE_TW];
            data.chinese_cn = p_dicRowObj[FIELD_CHINESE_CN];
            data.japanese = p_dicRowObj[FIELD_JAPANESE];
            data.english = p_dicRowObj[FIELD_ENGLISH];
            // A repeated id overwrites the earlier entry, and a missing column throws
            // KeyNotFoundException during Setup.
            dicTableData[data.id] = data;
        }

        Debug.LogFormat("Setup: LocalizationTable dicTableData.Count={0}", dicTableData.Count);
    }
}
