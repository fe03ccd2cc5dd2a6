/*
 * Loads platinum trial stage rows into PlatinumTrialData, indexed by id and listed in load order.
 * It also answers whether an area id belongs to any trial.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlatinumTrialData
{
    public int id;
    public int trialGroupId;
    public string name;
    public int rank;
    public int level;
    public int wavePoint;
    public int clearPoint;
    public int areaId;
    public string banner;
}
public class PlatinumTrialTable : TableBase
{
    public const string TABLE_NAME = "platinumTrial";

    private const string FIELD_ID = "id";
    private const string FIELD_TRIALGROUP_ID = "trialGroupId";
    private const string FIELD_NAME = "name";
    private const string FIELD_RANK = "rank";
    private const string FIELD_LEVEL = "level";
    private const string FIELD_WAVE_POINT = "wavePoint";
    private const string FIELD_CLEAR_POINT = "clearPoint";
    private const string FIELD_AREA_ID = "areaId";
    private const string FIELD_BANNER = "banner";

    /// <summary>
    /// A duplicate id replaces the dictionary entry while the list keeps both copies.
    /// </summary>
    public Dictionary<int, PlatinumTrialData> dicTableData = new Dictionary<int, PlatinumTrialData>();
    public List<PlatinumTrialData> listTableData = new List<PlatinumTrialData>();

    // Load 시점에 테이블 리스트를 만든다.
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        // The outer keys are ignored. Any parse failure throws and stops the load after the
        // earlier rows have been added.
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            PlatinumTrialData data = new PlatinumTrialData();
            data.id = int.Parse(p_dicRowObj[FIELD_ID]);
            data.trialGroupId = int.Parse(p_dicRowObj[FIELD_TRIALGROUP_ID]);
            // The name is kept as the raw cell text, not localized.
            data.name = p_dicRowObj[FIELD_NAME];
            data.rank = int.Parse(p_dicRowObj[FIELD_RANK]);
            data.level = int.Parse(p_dicRowObj[FIELD_LEVEL]);
            data.wavePoint = int.Parse(p_dicRowObj[FIELD_WAVE_POINT]);
            data.clearPoint = int.Parse(p_dicRowObj[FIELD_CLEAR_POINT]);
            data.areaId = int.Parse(p_dicRowObj[FIELD_AREA_ID]);
            data.banner = p_dicRowObj[FIELD_BANNER];
            dicTableData[data.id] = data;
            listTableData.Add(data);
        }

        Debug.Log("Setup: PlatinumTrialData dicTableData.Count=" + dicTableData.Count);
    }

    public bool IsPlatinumTrialArea(int p_areaId)
    {
        // A linear scan of listTableData that takes the first row whose areaId matches; Find
        // yields null when none does.
        PlatinumTrialData platinumTrialData = listTableData.Find(x => x.areaId == p_areaId);
        // Returns true if at least one row uses p_areaId, so several trials sharing one area still
        // give true. Example: rows with areaId 5 and 7 return true for 7 and false for 6.
        return null == platinumTrialData ? false : true;
    }
}
