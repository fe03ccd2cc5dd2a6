/*
 * Loads the character table rows into a map from level to the SP needed to reach the next level.
 * GetLevelUpSp answers a lookup by level and returns 0 when the level has no row.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterTable : TableBase
{
    public const string TABLE_NAME = "character";

    private const string FIELD_LEVEL = "level";
    private const string FIELD_SP = "sp";

    // 等級 -> 升到下一級需要的SP
    public Dictionary<int, long> dicTableData = new Dictionary<int, long>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            // A repeated level overwrites the earlier row. A missing field or a non-numeric value
            // throws and stops Setup.
            dicTableData[int.Parse(p_dicRowObj[FIELD_LEVEL])] = long.Parse(p_dicRowObj[FIELD_SP]);
        }

        Debug.LogFormat("Setup: CharacterTable dicTableData.Count={0}", dicTableData.Count);
    }

    /// <summary>
    /// 取得從此等級升級需要的SP, 已是最高等級時為0
    /// </summary>
    public long GetLevelUpSp(int p_level)
    {
        long sp = 0;
        dicTableData.TryGetValue(p_level, out sp);
        return sp;
    }
}
