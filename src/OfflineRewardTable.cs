/*
 * Loads offline_reward rows, sorts them by partnerTotalAtk and looks up a level from a partner
 * attack total.
 */
using UnityEngine;
using System.Collections.Generic;

public class OfflineRewardTable : TableBase
{
    public const string TABLE_NAME = "offline_reward";

    private const string FIELD_OFFLINE_SP_LV = "offlineSpLv";
    private const string FIELD_PARTNER_TOTAL_ATK = "partnerTotalAtk";

    public List<OfflineRewardData> listTableData = new List<OfflineRewardData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            OfflineRewardData data = new OfflineRewardData();
            data.offlineSpLv = int.Parse(p_dicRowObj[FIELD_OFFLINE_SP_LV]);
            data.partnerTotalAtk = int.Parse(p_dicRowObj[FIELD_PARTNER_TOTAL_ATK]);
            listTableData.Add(data);
        }
        // The ascending order is what lets FindLast below return the highest threshold reached.
        listTableData.Sort((x, y) => x.partnerTotalAtk.CompareTo(y.partnerTotalAtk));

        Debug.LogFormat("Setup: OfflineRewardTable listTableData.Count={0}", listTableData.Count);
    }

    /// <summary>
    /// 取得夥伴總攻擊力達到的最高等級, 未達最低等級時為null
    /// </summary>
    public OfflineRewardData GetOfflineRewardDataByPartnerTotalAtk(int p_partnerTotalAtk)
    {
        // Example with thresholds 100, 500 and 2000: a total of 750 gives the 500 row, a total of
        // 500 also gives it, and a total of 50 gives null.
        return listTableData.FindLast(x => x.partnerTotalAtk <= p_partnerTotalAtk);
    }
}
