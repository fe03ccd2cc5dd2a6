/*
 * Holds partner_collect rows as raw field maps keyed by row key, sharing the map objects passed
 * in; Setup never clears, so repeated calls add or replace rows.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 戰鬥用的表格, 讀取時保留每一列的欄位
/// </summary>
public class PartnerCollectTable : TableBase
{
    public const string TABLE_NAME = "partner_collect";

    public Dictionary<string, Dictionary<string, string>> dicTableData = new Dictionary<string, Dictionary<string, string>>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            dicTableData[iter.Key] = iter.Value;
        }

        Debug.LogFormat("Setup: PartnerCollectTable dicTableData.Count={0}", dicTableData.Count);
    }
}
