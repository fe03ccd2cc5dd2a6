/*
 * Maps each weapon level to its atk and sp values, parsed from weapon_stat rows and keyed by
 * level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponStatData{
    public int level;
    public int atk;
    public int sp;
}

public class WeaponStatTable : TableBase{
    public const string TABLE_NAME = "weapon_stat";
    private const string FIELD_LEVEL = "level";
    private const string FIELD_ATK = "atk";
    private const string FIELD_SP = "sp";

    public Dictionary<int, WeaponStatData> dicTableData = new Dictionary<int, WeaponStatData>();

    public override void Setup(Dictionary<string,Dictionary<string,string>> dicTableObj){
        foreach(KeyValuePair<string, Dictionary<string, string>> entry in dicTableObj) {
            Dictionary<string, string> objData = entry.Value;

            WeaponStatData data = new WeaponStatData();
            data.level = int.Parse(objData[FIELD_LEVEL]);
            data.atk = int.Parse(objData[FIELD_ATK]);
            data.sp = int.Parse(objData[FIELD_SP]);
            // Keyed by level, so a repeated level keeps the last row read; a level missing from
            // the rows has no entry.
            dicTableData[data.level] = data;
        }
        Debug.Log("Setup: WeaponStatTable dicTableData.Count="+dicTableData.Count);
    }
}
