/*
 * Holds one parsed area row, filled field by field by AreaTable.Setup, plus a runtime wave
 * counter.
 */
using UnityEngine;
using System;
[Serializable]
public class AreaData
{
    public int areaid;
    public int mapid;
    public string mapname;
    public string areaname;
    public AreaCategory category;
    public int minLv;
    public int maxLv;
    public int wave;
    public int mobgroup;
    public string dialog_category_before;
    public string dialog_category_after;
    public string background;
    public string bgmName;

    /// <summary>
    /// Kept out of serialization, unlike the table fields.
    /// </summary>
    [NonSerialized]
    public int currentWaveCount;
}
