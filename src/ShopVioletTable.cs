/*
 * Builds ShopVioletData records from rows of the shop_violet table, keyed by id, and resolves name
 * and description through LocalizationManager while loading. Because the text is localized during
 * Setup, the stored strings are in whatever language was active when Setup ran.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Values are parsed from the tag column by exact, case-sensitive name, so that column must hold
/// Best, Pop or NONE, or Setup throws.
/// </summary>
public enum ShopVioletDataTag{
    Best,
    Pop,
    NONE
}

public class ShopVioletData{
    public string id;
    public ObscuredString name;
    public ObscuredString description;
    public ObscuredInt violet;
    public ObscuredBool skipAds;
    public ShopVioletDataTag tag;
}

public class ShopVioletTable : TableBase{
    public const string TABLE_NAME = "shop_violet";
    private const string FIELD_ID = "id";
    private const string FIELD_NAME = "name";
    private const string FIELD_DESCRIPTION = "description";
    private const string FIELD_VIOLET = "violet";
    private const string FIELD_SKIP_ADS = "skipAds";
    private const string FIELD_TAG = "tag";

    public Dictionary<string, ShopVioletData> dicTableData = new Dictionary<string, ShopVioletData>();

    public override void Setup(Dictionary<string,Dictionary<string,string>> dicTableObj){
        foreach(KeyValuePair<string, Dictionary<string, string>> entry in dicTableObj) {
            Dictionary<string, string> objData = entry.Value;

            ShopVioletData data = new ShopVioletData();
            data.id = objData[FIELD_ID];
            // The column holds a localization key, and the looked-up text is stored in place of
            // the key.
            data.name = LocalizationManager.instance.GetString(objData[FIELD_NAME]);
            data.description = LocalizationManager.instance.GetString(objData[FIELD_DESCRIPTION]);
            data.violet = int.Parse(objData[FIELD_VIOLET]);
            data.skipAds = bool.Parse(objData[FIELD_SKIP_ADS]);
            data.tag = (ShopVioletDataTag)Enum.Parse(typeof(ShopVioletDataTag), objData[FIELD_TAG]);
            // A repeated id overwrites the earlier record, so the last row wins.
            dicTableData[data.id] = data;
        }
        Debug.LogFormat("Setup: ShopVioletTable dicTableData.Count={0}", dicTableData.Count);
    }
}
