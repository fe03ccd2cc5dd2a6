/*
 * Builds ChapterData records from raw table rows, localizing title, name and unlock text, and
 * keeps them both by id and in row order. GetChapterDataList filters that list by visibility and
 * tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class ChapterTable : TableBase
{
    /// <summary>
    /// Values are parsed from the tab column by member name, so the text must match main or sub
    /// exactly.
    /// </summary>
    public enum Tab
    {
        main, //主線任務
        sub, //支線任務
    }

    const string FIELD_ID = "id";
    const string FIELD_TITLE = "title";
    const string FIELD_NAME = "name";
    const string FIELD_ORDER = "order";
    const string FIELD_VISIBLE = "visible";
    const string FIELD_TAB = "tab";
    const string FIELD_UNLOCK_TEXT = "unlockText";
    const string FIELD_BANNER = "banner";
    const string FIELD_CHARA = "chara";

    public const string TABLE_NAME = "chapter";
    public Dictionary<int, ChapterData> dicTableData = new Dictionary<int, ChapterData>();
    public List<ChapterData> listTableData = new List<ChapterData>();

    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var item in dicTableObj)
        {
            var obj = item.Value;
            ChapterData data = new ChapterData();
            data.id = int.Parse(obj[FIELD_ID]);
            data.title = LocalizationManager.instance.GetString(obj[FIELD_TITLE], false);
            data.name = LocalizationManager.instance.GetString(obj[FIELD_NAME], false);
            data.order = int.Parse(obj[FIELD_ORDER]);
            data.visible = int.Parse(obj[FIELD_VISIBLE]);
            data.tab = (Tab)Enum.Parse(typeof(Tab), obj[FIELD_TAB]);
            // An empty unlockText column leaves unlockText null instead of looking up an empty
            // key.
            if (obj[FIELD_UNLOCK_TEXT].Length != 0)
            {
                data.unlockText = LocalizationManager.instance.GetString(obj[FIELD_UNLOCK_TEXT], false);
            }
            data.banner = obj[FIELD_BANNER];
            data.chara = obj[FIELD_CHARA];
            // A repeated id replaces the dictionary entry, but both rows stay in the list.
            dicTableData[data.id] = data;
            listTableData.Add(data);
        }
        UnityEngine.Debug.LogFormat("Setup: Chapter dicTableData.Count={0}", dicTableData.Count);
    }

    public List<ChapterData> GetChapterDataList(Tab p_tab)
    {
        // Only rows with visible equal to 1 are returned, in row order; any other value hides the
        // chapter.
        return listTableData.FindAll(x => x.visible == 1 && x.tab == p_tab);
    }
}
