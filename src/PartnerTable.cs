/*
 * Turns partner rows into PartnerData objects, resolving display text through LocalizationManager
 * and parsing enums and numbers. The rows are kept both by card id and in load order. The two
 * query methods scan the list and return only rows whose visible column is exactly 1, and one of
 * them also matches star. Setup must run, with LocalizationManager.instance available, before
 * either query or any dictionary lookup.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;

/// <summary>
/// One partner row: the fields down to tachie come from the table, and the last two are not filled
/// by Setup.
/// </summary>
public class PartnerData
{
    public int cardid;
    public string name;
    public string model;
    public string icon;
    public int star;
    /// <summary>
    /// Parsed by member name, so the cell must name a ZalvanoElement member exactly or Enum.Parse
    /// throws.
    /// </summary>
    public ZalvanoElement element;
    public float atkmod;
    public float atkpen;
    public string skill1name;
    public string skill1des;
    public string skill1icon;
    public PartnerSkillType skill1type;
    public float skill1value;
    public int skill1getrank;
    public string skill2name;
    public string skill2des;
    public string skill2icon;
    public PartnerSkillType skill2type;
    public float skill2value;
    public int skill2getrank;
    /// <summary>
    /// The query methods treat only the value 1 as visible; 0 or any other number hides the partner
    /// from them.
    /// </summary>
    public int visible;
    public int order;
    public string sourceDes;
    public string tachie;

    // Work Data
    public int battleRank;  // PartnerTable의 battleRank는 실제 배틀에 사용하는 변수이다. 실제 파트너 데이터의 rank 아님.
    /// <summary>
    /// Setup never assigns this field or battleRank, so both stay 0 after loading.
    /// </summary>
    public int sortOrder;   // 파트너 UI에서 표시 순서
}
public class PartnerTable : TableBase
{
    public const string TABLE_NAME = "partner";

    private const string FIELD_CARDID = "cardid";
    private const string FIELD_NAME = "name";
    private const string FIELD_MODEL = "model";
    private const string FIELD_ICON = "icon";
    private const string FIELD_STAR = "star";
    private const string FIELD_ELEMENT = "element";
    private const string FIELD_ATKMOD = "atkmod";
    private const string FIELD_ATKPEN = "atkpen";
    private const string FIELD_SKILLNAME_1 = "skill1name";
    private const string FIELD_SKILLDES_1 = "skill1des";
    private const string FIELD_SKILLICON_1 = "skill1icon";
    private const string FIELD_SKILLTYPE_1 = "skill1type";
    private const string FIELD_SKILLVALUE_1 = "skill1value";
    private const string FIELD_SKILLGETRANK_1 = "skill1getrank";
    private const string FIELD_SKILLNAME_2 = "skill2name";
    private const string FIELD_SKILLDES_2 = "skill2des";
    private const string FIELD_SKILLICON_2 = "skill2icon";
    private const string FIELD_SKILLTYPE_2 = "skill2type";
    private const string FIELD_SKILLVALUE_2 = "skill2value";
    private const string FIELD_SKILLGETRANK_2 = "skill2getrank";
    private const string FIELD_VISABLE = "visible";
    private const string FIELD_ORDER = "order";
    private const string FIELD_SOURCE_DES = "sourceDes";
    private const string FIELD_TACHIE = "tachie";

    /// <summary>
    /// A repeated cardid overwrites the entry here while listTableData keeps both rows, so the two
    /// collections can differ in size. The log after the loop reports the dictionary count.
    /// </summary>
    public Dictionary<int, PartnerData> dicTableData = new Dictionary<int, PartnerData>();
    public List<PartnerData> listTableData = new List<PartnerData>();

    // Load 시점에 테이블 리스트를 만든다.
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            PartnerData partnerData = new PartnerData();
            partnerData.cardid = int.Parse(p_dicRowObj[FIELD_CARDID]);
            // The name, skill names, skill descriptions and sourceDes store the localized result
            // for the key in the cell, not the key itself; model, icon and tachie stay as raw
            // strings.
            partnerData.name = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_NAME]);
            partnerData.model = p_dicRowObj[FIELD_MODEL];
            partnerData.icon = p_dicRowObj[FIELD_ICON];
            partnerData.star = int.Parse(p_dicRowObj[FIELD_STAR]);
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that
            // ZalvanoElement does not define, which ends the load.
            partnerData.element = (ZalvanoElement)Enum.Parse(typeof(ZalvanoElement), p_dicRowObj[FIELD_ELEMENT]);
            // InvariantCulture makes a dot the decimal separator on every device locale, so "1.5"
            // parses as 1.5 even where the local separator is a comma.
            partnerData.atkmod = float.Parse(p_dicRowObj[FIELD_ATKMOD], CultureInfo.InvariantCulture);
            partnerData.atkpen = float.Parse(p_dicRowObj[FIELD_ATKPEN], CultureInfo.InvariantCulture);
            partnerData.skill1name = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_SKILLNAME_1]);
            partnerData.skill1des = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_SKILLDES_1]);
            partnerData.skill1icon = p_dicRowObj[FIELD_SKILLICON_1];
            partnerData.skill1type = (PartnerSkillType)Enum.Parse(typeof(PartnerSkillType), p_dicRowObj[FIELD_SKILLTYPE_1]);
            partnerData.skill1value = float.Parse(p_dicRowObj[FIELD_SKILLVALUE_1], CultureInfo.InvariantCulture);
            partnerData.skill1getrank = int.Parse(p_dicRowObj[FIELD_SKILLGETRANK_1]);
            partnerData.skill2name = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_SKILLNAME_2]);
            partnerData.skill2des = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_SKILLDES_2]);
            partnerData.skill2icon = p_dicRowObj[FIELD_SKILLICON_2];
            partnerData.skill2type = (PartnerSkillType)Enum.Parse(typeof(PartnerSkillType), p_dicRowObj[FIELD_SKILLTYPE_2]);
            partnerData.skill2value = float.Parse(p_dicRowObj[FIELD_SKILLVALUE_2], CultureInfo.InvariantCulture);
            partnerData.skill2getrank = int.Parse(p_dicRowObj[FIELD_SKILLGETRANK_2]);
            partnerData.visible = int.Parse(p_dicRowObj[FIELD_VISABLE]);
            partnerData.order = int.Parse(p_dicRowObj[FIELD_ORDER]);
            partnerData.sourceDes = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_SOURCE_DES]);
            partnerData.tachie = p_dicRowObj[FIELD_TACHIE];
            dicTableData[partnerData.cardid] = partnerData;
            listTableData.Add(partnerData);
        }

        Debug.LogFormat("Setup: PartnerTable dicTableData.Count={0}", dicTableData.Count);
    }

    public List<PartnerData> GetVisablePartnerData()
    {
        // FindAll returns a new list in listTableData order, or an empty list rather than null
        // when nothing is visible.
        return listTableData.FindAll(x => x.visible == 1);
    }

    public List<PartnerData> GetPartberDataByRank(int p_star)
    {
        // Compares p_star against the star field, and like GetVisablePartnerData drops rows whose
        // visible is not 1.
        return listTableData.FindAll(x => x.visible == 1 && x.star == p_star);
    }
}
