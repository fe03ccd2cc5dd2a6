/*
 * Turns raw shop rows, each a map of column name to text, into ShopData records keyed by id, and
 * serves them back sorted by order. Setup must run before any query, because GetShopData,
 * GetAllShopData and GetAllVisableShopData all read dicTableData, which only Setup fills. Numeric,
 * boolean and enum columns are parsed strictly, so a missing column or a malformed value throws
 * during Setup rather than at lookup time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing;

/// <summary>
/// One shop row; sp, violet and the three reward ids use anti-cheat obscured types, so their values
/// are not held as plain numbers or text in memory.
/// </summary>
public class ShopData{
    public string id;
    public int order;
    public bool visable;
    public string banner;
    public ProductType productType;
    public ObscuredInt sp;
    public ObscuredInt violet;
    //道具
    public ObscuredString item_0;
    //夥伴
    public ObscuredString partner_0;
    //武器
    public ObscuredString weapon_0;
}

public class ShopTable : TableBase{
    public const string TABLE_NAME = "shop";
    private const string FIELD_ID = "id";
    private const string FIELD_ORDER = "order";
    private const string FIELD_VISABLE = "visable";
    private const string FIELD_BANNER = "banner";
    private const string FIELD_PRODUCTTYPE = "productType";
    private const string FIELD_SP = "sp";
    private const string FIELD_VIOLET = "violet";
    private const string FIELD_ITEM_0 = "item_0";
    private const string FIELD_PARTNER_0 = "partner_0";
    private const string FIELD_WEAPON_0 = "weapon_0";

	public const string ID_VIOLET = "violet";
	public const string ID_COST_VIOLET = "costViolet";
	public const string ID_COST_VIOLET_LIMIT = "costViolet_limit";
	/// <summary>
	/// GetAllVisableShopData returns only ids that start with this prefix; rows without it can
	/// still be reached through GetShopData and GetAllShopData.
	/// </summary>
	public const string PREFIX_SHOPID = "com.pridefen.eternalsenia2";

    /// <summary>
    /// Keyed by ShopData.id, so a later row with the same id replaces an earlier one.
    /// </summary>
    public Dictionary<string, ShopData> dicTableData = new Dictionary<string, ShopData>();

    public override void Setup(Dictionary<string,Dictionary<string,string>> dicTableObj){
        foreach(KeyValuePair<string, Dictionary<string, string>> entry in dicTableObj) {
            Dictionary<string, string> objData = entry.Value;

            ShopData data = new ShopData();
            data.id = objData[FIELD_ID];
            data.order = int.Parse(objData[FIELD_ORDER]);
            data.visable = bool.Parse(objData[FIELD_VISABLE]);
            data.banner = objData[FIELD_BANNER];
            // Enum.Parse is case-sensitive here and throws on any name that is not a ProductType
            // member.
            data.productType = (ProductType)Enum.Parse(typeof(ProductType), objData[FIELD_PRODUCTTYPE]);
            data.sp = int.Parse(objData[FIELD_SP]);
			data.violet = int.Parse(objData[FIELD_VIOLET]);
            data.item_0 = objData[FIELD_ITEM_0];
            data.partner_0 = objData[FIELD_PARTNER_0];
            data.weapon_0 = objData[FIELD_WEAPON_0];

            dicTableData[data.id] = data;
        }
        Debug.LogFormat("Setup: ShopTable dicTableData.Count={0}", dicTableData.Count);
    }
		
    public List<ShopData> GetAllShopData(){
        List<ShopData> listShopData = new List<ShopData>();
        foreach(KeyValuePair<string, ShopData> pair in dicTableData){
            listShopData.Add(pair.Value);
        }
        // Dictionary enumeration has no defined order, so the list is sorted by ascending order;
        // List.Sort is unstable, so rows with equal order may come back in either relative order.
        listShopData.Sort((x, y) => x.order.CompareTo(y.order));
        return listShopData;
    }

    public ShopData GetShopData(string shopID){
        ShopData retDate = null;
        // Returns null when shopID is not in the table.
        dicTableData.TryGetValue(shopID, out retDate);
        return retDate;
    }

    public List<ShopData> GetAllVisableShopData()
    {
        List<ShopData> listShopData = new List<ShopData>();
        foreach (KeyValuePair<string, ShopData> pair in dicTableData){
            // Both conditions must hold, so a row marked visable whose id lacks PREFIX_SHOPID is
            // still left out.
            if (pair.Value.visable && pair.Value.id.StartsWith(PREFIX_SHOPID))
            {
                listShopData.Add(pair.Value);
            }
        }
        listShopData.Sort((x, y) => x.order.CompareTo(y.order));
        return listShopData;
    }
}
