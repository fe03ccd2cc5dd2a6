/*
 * A plain record for one weapon, holding its stats, two skills, limit fields and drop group ids.
 * Nothing in this type fills in or checks these fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponData{
    public int id;
    public string name;
    public int limitLv;
    public int maxlevel;
    public int star;
    public WeaponCategory category;
    public ZalvanoElement element;
    public float atkMod;
    public float spMod;
    public string skill1name;
    public string skill1des;
    public string skill1icon;
    public WeaponSkillType skill1type;
    public float skill1value;
    public string skill2name;
    public string skill2des;
    public string skill2icon;
    public WeaponSkillType skill2type;
    public float skill2value;
    public string icon;
    public int limitWeaponId;
    public int limitItemId1;
    public int count1;
    public int limitItemId2;
    public int count2;
    public int limitItemId3;
    public int count3;
    /// <summary>
    /// A reference field, so it stays null until something assigns a list.
    /// </summary>
    public List<int> undoDropGroupId;
    public int bonusAtk;
}
