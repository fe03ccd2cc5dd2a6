using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing;

public class ShopData
{
    public string id;
    public int order;
    public bool visable;
    public string banner;
    public ProductType productType;
    public ObscuredInt sp;
    public ObscuredInt violet;
    public ObscuredString item_0;
    public ObscuredString partner_0;
    public ObscuredString weapon_0;
}
