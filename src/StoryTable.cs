/*
 * Loads story rows into StoryData records and sorts them into kinds by id prefix alone: ids
 * starting with main are main story, all others are side stories, with one lowercase prefix per
 * character. The queries filter listTableData, which keeps load order. The "last" queries walk
 * that order against ZalvanoPlayerData.ListReadedStoryID to find the first unread story, then
 * check lock_type against character levels. Setup must run first, and the read list must already
 * be loaded from player data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoryData{
    public string id;
    public string name;
    public string description;
    public string lock_type;
    /// <summary>
    /// Level threshold, compared with the level of the character named in lock_type.
    /// </summary>
    public int lock_value;
    public string icon;
    public string reward;

    /// <summary>
    /// 故事排列條件用
    /// </summary>
    public bool isLock;
}

public class StoryTable : TableBase {
    public const string TABLE_NAME = "story";
    private const string FIELD_ID = "id";
    private const string FIELD_NAME = "name";
    private const string FIELD_DESCRIPTION = "description";
    private const string FIELD_LOCK_TYPE = "lock_type";
    private const string FIELD_LOCK_VALUE = "lock_value";
    private const string FIELD_ICON = "icon";
    private const string FIELD_REWARD = "reward";

    public Dictionary<string, StoryData> dicTableData = new Dictionary<string, StoryData>();
    /// <summary>
    /// Holds the same objects as dicTableData in load order; every query result, including which
    /// story counts as first unread, follows this order.
    /// </summary>
    public List<StoryData> listTableData = new List<StoryData>();

    public override void Setup(Dictionary<string,Dictionary<string,string>> dicTableObj){
        foreach(KeyValuePair<string, Dictionary<string, string>> entry in dicTableObj) {
            Dictionary<string, string> objData = entry.Value;

            StoryData data = new StoryData();
            data.id = objData[FIELD_ID];
            data.name = objData[FIELD_NAME];
            data.description = objData[FIELD_DESCRIPTION];
            data.lock_type = objData[FIELD_LOCK_TYPE];
            data.lock_value = int.Parse(objData[FIELD_LOCK_VALUE]);
            data.icon = objData[FIELD_ICON];
            data.reward = objData[FIELD_REWARD];
            dicTableData[data.id] = data;
			listTableData.Add(data);
        }
        Debug.Log("Setup: StoryTable dicTableData.Count="+dicTableData.Count);
    }

    /// <summary>
    /// 取得特定章節(chapter)的主線故事, 如果章節傳入-1則取得所有主線故事
    /// </summary>
    /// <param name="chapter">-1為所有主線故事, 其餘為章節數</param>
    public List<StoryData> GetMainStory(int chapter=-1) {
        if (chapter == -1) {
            return listTableData.FindAll(x => x.id.StartsWith("main"));
        }
        else {
            // The chapter is the second '_'-separated part of the id, e.g. main_3_1 gives 3; a
            // main id without a numeric second part makes this throw.
            return listTableData.FindAll(x => x.id.StartsWith("main") && int.Parse(x.id.Split('_')[1]) == chapter);
        }
    }

    /// <summary>
    /// 取得特定角色或全部的支線故事
    /// </summary>
    /// <param name="characterID">不傳入或是傳入CharacterID.NONE則是無特定角色，將取得所有支線故事</param>
    public List<StoryData> GetSubStory(CharacterID characterID = CharacterID.NONE) {
        // Each named character matches its own lowercase id prefix; NONE and any other value fall
        // through to every story whose id does not start with main.
        switch (characterID)
        {
            case CharacterID.Zalvano:
                return listTableData.FindAll(x => x.id.StartsWith("zalvano"));
            case CharacterID.Magaleta:
                return listTableData.FindAll(x => x.id.StartsWith("magaleta"));
            case CharacterID.Hugo:
                return listTableData.FindAll(x => x.id.StartsWith("hugo"));
            case CharacterID.Sophie:
                return listTableData.FindAll(x => x.id.StartsWith("sophie"));
            case CharacterID.William:
                return listTableData.FindAll(x => x.id.StartsWith("william"));
            case CharacterID.Polilou:
                return listTableData.FindAll(x => x.id.StartsWith("polilou"));
            default:
                return listTableData.FindAll(x => !x.id.StartsWith("main"));
        }
    }

    /// <summary>
    /// 取得最新尚未閱讀的主線故事，如果已閱讀完所有主線故事會回傳null
    /// </summary>
    public StoryData GetLastMainStory() {
        List<StoryData> listMain = GetMainStory();
        foreach (var item in listMain) {

            // Find returns null only when the id is not in the read list, so reaching the switch
            // means this story is unread.
            string readedStoryID = ZalvanoPlayerData.instance.ListReadedStoryID.Find(x => x == item.id);
            if (readedStoryID != null) {
                continue;
            }

            // Only zalvano_level is handled, and the first unread main story is returned locked or
            // not, with isLock set for display: Level 4 against lock_value 5 gives isLock true.
            // Any other lock type logs an error and the loop moves on to the next story.
            switch (item.lock_type)
            {
                case "zalvano_level":
                    item.isLock = ZalvanoPlayerData.instance.GetCharacterData(CharacterID.Zalvano).Level < item.lock_value;
                    return item;
                default:
                    Debug.LogError("GetLastMainStory: error lock_type=" + item.lock_type);
                    break;
            }
        }
        return null;
    }
    /// <summary>
    /// 取得有閱讀過的特定角色支線故事, 不傳入或是傳入CharacterID.NONE則取得所有角色
    /// </summary>
    public List<StoryData> GetReadedSubStory(CharacterID characterID = CharacterID.NONE)
    {
        // The result follows the order of ListReadedStoryID, not table order, and keeps only ids
        // that are side stories of the chosen character.
        List<StoryData> listSubStory = GetSubStory(characterID);

        List<StoryData> listReaded = new List<StoryData>();
        foreach (var storyID in ZalvanoPlayerData.instance.ListReadedStoryID)
        {
            // An id that appears twice in the read list is added twice.
            StoryData data = listSubStory.Find(x => x.id == storyID);
            if (data != null)
            {
                listReaded.Add(data);
            }
        }
        return listReaded;
    }

    /// <summary>
    /// 最新的支線故事，如果完成等級故事是最後一個，那這邊也會回傳null
    /// </summary>
    public StoryData GetLastSubStory(CharacterID characterID) {
        List<StoryData> listSubStory = GetSubStory(characterID);
        foreach (var item in listSubStory) {

            string readedStoryID = ZalvanoPlayerData.instance.ListReadedStoryID.Find(x => x == item.id);
            if (readedStoryID != null) {
                continue;
            }

            // Unlike GetLastMainStory, a locked story is skipped rather than returned, so the
            // result is the first unread story whose level condition is met, or null if there is
            // none.
            switch (item.lock_type)
            {
                case "zalvano_level":
                    // The level checked belongs to the character named in lock_type, which need
                    // not be characterID; a level equal to lock_value counts as met, e.g. Level 10
                    // with lock_value 10 returns the story.
                    if (ZalvanoPlayerData.instance.GetCharacterData(CharacterID.Zalvano).Level >= item.lock_value)
                    {
                        return item;
                    }
                    break;
                case "magaleta_level":
                    if (ZalvanoPlayerData.instance.GetCharacterData(CharacterID.Magaleta).Level >= item.lock_value)
                    {
                        return item;
                    }
                    break;
                case "hugo_level":
                    if (ZalvanoPlayerData.instance.GetCharacterData(CharacterID.Hugo).Level >= item.lock_value)
                    {
                        return item;
                    }
                    break;
                case "sophie_level":
                    if (ZalvanoPlayerData.instance.GetCharacterData(CharacterID.Sophie).Level >= item.lock_value)
                    {
                        return item;
                    }
                    break;
                case "william_level":
                    if (ZalvanoPlayerData.instance.GetCharacterData(CharacterID.William).Level >= item.lock_value)
                    {
                        return item;
                    }
                    break;
                case "polilou_level":
                    if (ZalvanoPlayerData.instance.GetCharacterData(CharacterID.Polilou).Level >= item.lock_value)
                    {
                        return item;
                    }
                    break;
                default:
                    Debug.LogError("GetLastSubStory: error lock_type=" + item.lock_type);
                    break;
            }
        }
        return null;
    }
}
