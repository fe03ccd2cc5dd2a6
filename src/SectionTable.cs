/*
 * Loads story section rows into SectionData, localizing most display text, and lists them so the
 * sections of one chapter can be fetched. Each row also carries an unlock requirement made of a
 * ReqType, an id and a value.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SectionData
{
    public int id;
    public string dialog;
    public int chapterId;
    public string title;
    public string name;
    public SectionTable.ReqType reqType;
    public int reqId;
    public int reqValue;
    public string unlockText;
}
public class SectionTable : TableBase
{
    /// <summary>
    /// Row values must match these member names exactly, because Setup parses reqType by name.
    /// </summary>
    public enum ReqType
    {
        read,
        partnerId
    }

    public const string TABLE_NAME = "section";

    private const string FIELD_ID = "id";
    private const string FIELD_DIALOG = "dialog";
    private const string FIELD_CHAPTER_ID = "chapterId";
    private const string FIELD_TITLE = "title";
    private const string FIELD_NAME = "name";
    private const string FIELD_REQ_TYPE = "reqType";
    private const string FIELD_REQ_ID = "reqId";
    private const string FIELD_REQ_VALUE = "reqValue";
    private const string FIELD_UNLOCK_TEXT = "unlockText";

    /// <summary>
    /// A repeated id replaces the dictionary entry but appears twice in listTableData.
    /// </summary>
    public Dictionary<int, SectionData> dicTableData = new Dictionary<int, SectionData>();
    public List<SectionData> listTableData = new List<SectionData>();

    // Load 시점에 테이블 리스트를 만든다.
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            SectionData sectionData = new SectionData();
            sectionData.id = int.Parse(p_dicRowObj[FIELD_ID]);
            // dialog is stored as the raw cell text.
            sectionData.dialog = p_dicRowObj[FIELD_DIALOG];
            sectionData.chapterId = int.Parse(p_dicRowObj[FIELD_CHAPTER_ID]);
            sectionData.name = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_NAME]);
            // reqType is parsed before title because the title handling depends on it.
            sectionData.reqType = (ReqType)Enum.Parse(typeof(ReqType), p_dicRowObj[FIELD_REQ_TYPE]);
            // Only partnerId rows localize the title; read rows keep the raw cell text as the
            // title.
            if (sectionData.reqType == ReqType.partnerId)
            {
                sectionData.title = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_TITLE]);
            }
            else
            {
                sectionData.title = p_dicRowObj[FIELD_TITLE];
            }
            sectionData.reqId = int.Parse(p_dicRowObj[FIELD_REQ_ID]);
            sectionData.reqValue = int.Parse(p_dicRowObj[FIELD_REQ_VALUE]);
            // unlockText is localized for every row, whatever its reqType.
            sectionData.unlockText = LocalizationManager.instance.GetString(p_dicRowObj[FIELD_UNLOCK_TEXT]);
            dicTableData[sectionData.id] = sectionData;
            listTableData.Add(sectionData);
        }

        Debug.LogFormat("Setup: Section dicTableData.Count={0}", dicTableData.Count);
    }

    public List<SectionData> GetSectionDataList(int p_chapterId)
    {
        // A linear filter in listTableData order; a chapter with no sections yields an empty list.
        return listTableData.FindAll(x => x.chapterId == p_chapterId);
    }
}
