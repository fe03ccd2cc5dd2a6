/*
 * Turns the weapon JSON table into WeaponData objects keyed by id. Setup receives the rows from
 * TableManager already split into field-name-to-string maps and reads each column by its constant
 * name. Integers go through int.Parse, decimals are parsed with the invariant culture, enum
 * columns are matched by member name, text columns are localized through LocalizationManager while
 * loading, and the drop-group column is read as a comma list. Because names and descriptions are
 * resolved at load time, the table must be reloaded to pick up a language change.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public class WeaponTable : TableBase
{
    public const string TABLE_NAME = "weapon";

    private const string FIELD_ID = "id";
    private const string FIELD_NAME = "name";
    private const string FIELD_LIMIT_LV = "limitLv";
    private const string FIELD_MAX_LEVEL = "maxlevel";
    private const string FIELD_STAR = "star";
    private const string FIELD_CATEGORY = "category";
    private const string FIELD_ELEMENT = "element";
    private const string FIELD_ATK_MOD = "atkMod";
    private const string FIELD_SP_MOD = "spMod";
    private const string FIELD_SKILLNAME_1 = "skill1name";
    private const string FIELD_SKILLDES_1 = "skill1des";
    private const string FIELD_SKILLICON_1 = "skill1icon";
    private const string FIELD_SKILLTYPE_1 = "skill1type";
    private const string FIELD_SKILLVALUE_1 = "skill1value";
    private const string FIELD_SKILLNAME_2 = "skill2name";
    private const string FIELD_SKILLDES_2 = "skill2des";
    private const string FIELD_SKILLICON_2 = "skill2icon";
    private const string FIELD_SKILLTYPE_2 = "skill2type";
    private const string FIELD_SKILLVALUE_2 = "skill2value";
    private const string FIELD_ICON = "icon";
    private const string FIELD_LIMIT_WEAPON_ID = "limitWeaponId";
    private const string FIELD_LIMIT_ITEM_ID_1 = "limitItemId1";
    private const string FIELD_COUNT_1 = "count1";
    private const string FIELD_LIMIT_ITEM_ID_2 = "limitItemId2";
    private const string FIELD_COUNT_2 = "count2";
    private const string FIELD_LIMIT_ITEM_ID_3 = "limitItemId3";
    private const string FIELD_COUNT_3 = "count3";
    // 分解時的掉落群組, 以逗號分隔, 例如 "1,2"
    private const string FIELD_UNDO_DROPGROUP_ID = "undoDropGroupId";
    private const string FIELD_BONUS_ATK = "bonusAtk";

    public Dictionary<int, WeaponData> dicTableData = new Dictionary<int, WeaponData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        // The outer JSON keys are ignored; each row's own id column becomes the dictionary key.
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            WeaponData data = new WeaponData();
            // A missing column throws KeyNotFoundException and a malformed number throws
            // FormatException, which stops the setup with the earlier rows already added.
            data.id = int.Parse(p_dicRowObj[FIELD_ID]);
            // Stores the localized text, not the key, so it reflects the language that is current
            // at load.
            data.name = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_NAME]);
            data.limitLv = int.Parse(p_dicRowObj[FIELD_LIMIT_LV]);
            data.maxlevel = int.Parse(p_dicRowObj[FIELD_MAX_LEVEL]);
            data.star = int.Parse(p_dicRowObj[FIELD_STAR]);
            // Enum.Parse is case-sensitive here and also accepts numeric strings, so "spear" and
            // "1" both give spear.
            data.category = (WeaponCategory)Enum.Parse(typeof(WeaponCategory), p_dicRowObj[FIELD_CATEGORY]);
            data.element = (ZalvanoElement)Enum.Parse(typeof(ZalvanoElement), p_dicRowObj[FIELD_ELEMENT]);
            // The invariant culture keeps the dot as decimal separator, so "1.5" parses as 1.5
            // even where the device locale uses a comma.
            data.atkMod = float.Parse(p_dicRowObj[FIELD_ATK_MOD], CultureInfo.InvariantCulture);
            data.spMod = float.Parse(p_dicRowObj[FIELD_SP_MOD], CultureInfo.InvariantCulture);
            data.skill1name = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_SKILLNAME_1]);
            data.skill1des = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_SKILLDES_1]);
            data.skill1icon = p_dicRowObj[FIELD_SKILLICON_1];
            data.skill1type = (WeaponSkillType)Enum.Parse(typeof(WeaponSkillType), p_dicRowObj[FIELD_SKILLTYPE_1]);
            data.skill1value = float.Parse(p_dicRowObj[FIELD_SKILLVALUE_1], CultureInfo.InvariantCulture);
            data.skill2name = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_SKILLNAME_2]);
            data.skill2des = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_SKILLDES_2]);
            data.skill2icon = p_dicRowObj[FIELD_SKILLICON_2];
            data.skill2type = (WeaponSkillType)Enum.Parse(typeof(WeaponSkillType), p_dicRowObj[FIELD_SKILLTYPE_2]);
            data.skill2value = float.Parse(p_dicRowObj[FIELD_SKILLVALUE_2], CultureInfo.InvariantCulture);
            data.icon = p_dicRowObj[FIELD_ICON];
            data.limitWeaponId = int.Parse(p_dicRowObj[FIELD_LIMIT_WEAPON_ID]);
            data.limitItemId1 = int.Parse(p_dicRowObj[FIELD_LIMIT_ITEM_ID_1]);
            data.count1 = int.Parse(p_dicRowObj[FIELD_COUNT_1]);
            data.limitItemId2 = int.Parse(p_dicRowObj[FIELD_LIMIT_ITEM_ID_2]);
            data.count2 = int.Parse(p_dicRowObj[FIELD_COUNT_2]);
            data.limitItemId3 = int.Parse(p_dicRowObj[FIELD_LIMIT_ITEM_ID_3]);
            data.count3 = int.Parse(p_dicRowObj[FIELD_COUNT_3]);
            data.undoDropGroupId = new List<int>();
            // RemoveEmptyEntries makes an empty cell give an empty list and skips doubled commas,
            // so "1,,2" gives [1, 2]; int.Parse accepts spaces around each number.
            foreach (string id in p_dicRowObj[FIELD_UNDO_DROPGROUP_ID].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                data.undoDropGroupId.Add(int.Parse(id));
            }
            data.bonusAtk = int.Parse(p_dicRowObj[FIELD_BONUS_ATK]);
            // A duplicate id overwrites the earlier row instead of throwing.
            dicTableData[data.id] = data;
        }

        // Counts distinct ids, which can be fewer than the rows when ids repeat.
        Debug.LogFormat("Setup: WeaponTable dicTableData.Count={0}", dicTableData.Count);
    }
}
