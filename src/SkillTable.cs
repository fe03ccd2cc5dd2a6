/*
 * Loads skill rows into SkillData records, indexed by id and also kept in a list in load order,
 * and answers lookups by character and skill slot. Each record carries table values plus
 * battle-time copies, battleCd and battleEffectTime, that Setup seeds from cd and rune_value and
 * that SetPartnerSkillCD and RevertSkillData later change. UpdateSkillUnlock ties the table to the
 * current character's save data: for each slot it records newly reached skill and rune unlocks and
 * opens the unlock UI. It therefore needs Setup to have run and ZalvanoPlayerData to hold a
 * current character.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

public class SkillData{
    public int id;
    public CharacterID character;
    public int skillid;
    public string skillname;
    public string skill_des;
    public string skill_icon;
    public string anim;
    public float power;
    public int cost;
    public float cd;
    public float gcd;
    public RuneType rune_type;
    public float rune_value;
    public string rune_name;
    public RuneEffectType rune_effect_type;
    public string rune_des;
    public string rune_icon;
    public int unlocklv;
    public int slot;
    public string bufficon;

    /// <summary>
    /// Runtime copies used in battle; the table values cd and rune_value are never changed by the
    /// methods below.
    /// </summary>
    public float battleEffectTime;
    public float battleCd;

    /// <summary>
    /// 設定夥伴被動技能的共鳴冷卻效果
    /// </summary>
    /// <param name="partnerSkillCd">夥伴的共鳴冷卻減少數值, 例如夥伴被動技能減少10%傳入0.1</param>
    public void SetPartnerSkillCD(float partnerSkillCd)
    {
        // Example: cd 10 with partnerSkillCd 0.1 gives tempCd 0.9 and battleCd 9. A reduction of 1
        // or more gives tempCd <= 0, so battleCd is clamped to 0 and an error is logged.
        float tempCd = 1.0f - partnerSkillCd;
        if (tempCd > 0)
        {
            // Always computed from the base cd, so a repeated call replaces the previous reduction
            // instead of stacking on it.
            battleCd = cd * tempCd;
        }
        else
        {
            battleCd = 0;
            Debug.LogError("夥伴被動技能冷卻時間降低, 數值總和超過1; partnerSkillCd="+partnerSkillCd);
        }
    }

    /// <summary>
    /// 讓戰鬥的技能數值回到初始
    /// </summary>
    public void RevertSkillData() 
    {
        // Resets only battleEffectTime; battleCd keeps whatever SetPartnerSkillCD last set.
        battleEffectTime = rune_value;
    }

}

public class SkillTable : TableBase{
	public const int MAX_SKILL_RUNE = 5;
	public const string TABLE_NAME = "skill";
	public const string FIELD_NO_VALUE = "-1";
    private const string FIELD_ID = "id";
    private const string FIELD_CHARACTER = "character";
    private const string FIELD_SKILLID = "skillid";
    private const string FIELD_SKILLNAME = "skillname";
    private const string FIELD_SKILL_DES = "skill_des";
    private const string FIELD_SKILL_ICON = "skill_icon";
    private const string FIELD_ANIM = "anim";
    private const string FIELD_POWER = "power";
    private const string FIELD_COST = "cost";
    private const string FIELD_CD = "cd";
    private const string FIELD_GCD = "gcd";
    private const string FIELD_RUNE_TYPE = "rune_type";
    private const string FIELD_RUNE_VALUE = "rune_value";
    private const string FIELD_RUNE_NAME = "rune_name";
    private const string FIELD_RUNE_EFFECT_TYPE = "rune_effect_type";
    private const string FIELD_RUNE_DES = "rune_des";
    private const string FIELD_UNLOCKLV = "unlocklv";
    private const string FIELD_SLOT = "slot";
    private const string FIELD_BUFFICON = "bufficon";

    public Dictionary<int, SkillData> dicTableData = new Dictionary<int, SkillData>();
	/// <summary>
	/// Holds the same objects as dicTableData, in row order; the Find-based lookups scan this list,
	/// so the first matching row in load order wins.
	/// </summary>
	public List<SkillData> listTableData = new List<SkillData>();

	public override void Setup(Dictionary<string,Dictionary<string,string>> dicTableObj){
        foreach(KeyValuePair<string, Dictionary<string, string>> entry in dicTableObj) {
            Dictionary<string, string> objData = entry.Value;
            SkillData data = new SkillData();
            data.id = int.Parse(objData[FIELD_ID]);
            data.character = (CharacterID)Enum.Parse(typeof(CharacterID), objData[FIELD_CHARACTER]);
            data.skillid = int.Parse(objData[FIELD_SKILLID]);
            data.skillname = LocalizationManager.instance.GetString(objData[FIELD_SKILLNAME]);
            data.skill_des = LocalizationManager.instance.GetString(objData[FIELD_SKILL_DES]);
            data.skill_icon = objData[FIELD_SKILL_ICON];
            data.anim = objData[FIELD_ANIM];
            // InvariantCulture keeps '.' as the decimal separator on any device locale; the int
            // columns are parsed with the current culture.
            data.power = float.Parse(objData[FIELD_POWER], CultureInfo.InvariantCulture);
            data.cost = int.Parse(objData[FIELD_COST]);
            data.cd = float.Parse(objData[FIELD_CD], CultureInfo.InvariantCulture);
            data.gcd = float.Parse(objData[FIELD_GCD], CultureInfo.InvariantCulture);
            data.rune_type = (RuneType)Enum.Parse(typeof(RuneType), objData[FIELD_RUNE_TYPE]);
            data.rune_value = float.Parse(objData[FIELD_RUNE_VALUE], CultureInfo.InvariantCulture);
            data.rune_name = LocalizationManager.instance.GetString(objData[FIELD_RUNE_NAME]);
            data.rune_effect_type = (RuneEffectType)Enum.Parse(typeof(RuneEffectType), objData[FIELD_RUNE_EFFECT_TYPE]);
            data.rune_des = LocalizationManager.instance.GetString(objData[FIELD_RUNE_DES]);
            data.unlocklv = int.Parse(objData[FIELD_UNLOCKLV]);
            data.slot = int.Parse(objData[FIELD_SLOT]);
            data.bufficon = objData[FIELD_BUFFICON];
            // The battle copies start equal to the table values, so battle code can read them
            // before any partner or rune adjustment.
            data.battleCd = data.cd;
            data.battleEffectTime = data.rune_value;
            dicTableData[data.id] = data;
			listTableData.Add(data);
        }
        Debug.Log("Setup: SkillTable dicTableData.Count="+dicTableData.Count);
	}

    public SkillData GetSkillData(int id){
        SkillData retData = null;
        dicTableData.TryGetValue(id, out retData);
        return retData;
    }

    public List<SkillData> GetSkillDataList(CharacterID characterID, int skillid) 
    {
		// Returns every row for that character and slot, the base skill and rune variants alike,
		// in load order, or an empty list if none match.
		return listTableData.FindAll(delegate(SkillData x) { return x.character == characterID && x.skillid == skillid; });
    }
	
    public SkillData GetUnlockSkillData(CharacterID characterID, int skillid){
		// The row whose rune_effect_type is none counts as the slot's base skill; Find returns
		// null if no row matches.
		return listTableData.Find(delegate(SkillData x) { return x.character == characterID && x.skillid == skillid && x.rune_effect_type == RuneEffectType.none; });
    }

    public void UpdateSkillUnlock()
    {
        ZalvanoCharacterData currentCharacterData = ZalvanoPlayerData.instance.GetCurrentCharacterData();
		// i is both the skillid looked up and the index into the character's per-slot lists.
		for (int i=0; i<ZalvanoCharacterData.MAX_SKILL_SOLT; i++) {
            SkillData skillData = GetUnlockSkillData(ZalvanoPlayerData.instance.CurrentCharacterID, i);
            // A slot holding 0 counts as empty, so a slot that already holds a skill id is never
            // reassigned.
            if (skillData.unlocklv <= currentCharacterData.Level && currentCharacterData.CurrentSkillRuneList[i] == 0)
            {
                //技能解鎖
                currentCharacterData.CurrentSkillRuneList[i] = skillData.id;
                Debug.Log("UpdateSkillUnlock: unlock new skill, skillData.id="+ skillData.id);
                // Level-1 skills are unlocked without a popup; for later unlocks the
                // UpdateSkillUnlock event is sent from the OpenUI callback after ui.Setup.
                if (skillData.unlocklv != 1)
                {
                    UIManager.instance.OpenUI<SkillUnlockUI>("UI/ui_skillunlock", ((ui) => {
                        ui.Setup(skillData);
                        EventManager.instance.SendEvent(EventManager.EventID.UpdateSkillUnlock);
                    }));
                }
            }
            //加入符文
            List<SkillData> runeSkillDateList = GetSkillDataList(ZalvanoPlayerData.instance.CurrentCharacterID, i);
            // Indexes the first MAX_SKILL_RUNE rows of the slot's list in load order.
            for (int j = 0; j < MAX_SKILL_RUNE; j++)
            {
                SkillData tempSkillData = runeSkillDateList[j];
                // Rows with no rune, and level-1 rows, never raise the rune unlock level or open a
                // popup.
                if (tempSkillData.rune_type == RuneType.none || tempSkillData.unlocklv == 1)
                {
                    continue;
                }
                // CurrentSkillRuneUnlockList[i] keeps the highest rune unlocklv reached for the
                // slot. Example at level 20 with 10 stored: rows at 15 and then 20 raise it to 15
                // and then 20, each opening its own popup, and a row at 12 after them does
                // nothing.
                if (tempSkillData.unlocklv <= currentCharacterData.Level && 
                    currentCharacterData.CurrentSkillRuneUnlockList[i] < tempSkillData.unlocklv)
                {
                    currentCharacterData.CurrentSkillRuneUnlockList[i] = tempSkillData.unlocklv;
                    // tempSkillData is declared inside the loop, so each callback captures its own
                    // row.
                    UIManager.instance.OpenUI<SkillUnlockUI>("UI/ui_skillunlock", ((ui) => {
                        ui.Setup(tempSkillData, tempSkillData.rune_type);
                        EventManager.instance.SendEvent(EventManager.EventID.UpdateSkillUnlock);
                    }));
                }
            }
		}
    }

}
