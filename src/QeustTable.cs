/*
 * Loads quest rows into QuestData, keyed by questid and listed in load order, and returns the
 * quests of one group. Setup must run before GetQuestCompleteList. The group query returns null
 * rather than an empty list when a group has no quests.
 */
using System.Collections.Generic;

public class QuestData
{
    public int questid;
    public int questGroup;
    public string des;
    public QuestCategory category;
    public int target;
    public int count;
    /// <summary>
    /// SP and the three Item/count pairs are plain ints copied from their columns, with Item1
    /// paired with count1 and so on.
    /// </summary>
    public int SP;
    public int Item1;
    public int count1;
    public int Item2;
    public int count2;
    public int Item3;
    public int count3;

    /// <summary>
    /// Not read from the table, so Setup leaves it at 0.
    /// </summary>
    public int currentCount;
}
public class QuestTable : TableBase
{
    public const string TABLE_NAME = "quest";

    private const string FIELD_QUESTID = "questid";
    private const string FIELD_QUESTGROUP = "questGroup";
    private const string FIELD_DES = "des";
    private const string FIELD_CATEGORY = "category";
    private const string FIELD_TARGET = "target";
    private const string FIELD_COUNT = "count";
    private const string FIELD_SP = "SP";
    private const string FIELD_ITEM1 = "Item1";
    private const string FIELD_COUNT1 = "count1";
    private const string FIELD_ITEM2 = "Item2";
    private const string FIELD_COUNT2 = "count2";
    private const string FIELD_ITEM3 = "Item3";
    private const string FIELD_COUNT3 = "count3";

    public Dictionary<int, QuestData> dicTableData = new Dictionary<int, QuestData>();
    public List<QuestData> listTableData = new List<QuestData>();

    // Load 시점에 테이블 리스트를 만든다.
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            QuestData questData = new QuestData();
            questData.questid = int.Parse(p_dicRowObj[FIELD_QUESTID]);
            questData.questGroup = int.Parse(p_dicRowObj[FIELD_QUESTGROUP]);
            // des stays the raw cell string; no localization is applied here.
            questData.des = p_dicRowObj[FIELD_DES];
            // The category must match a QuestCategory member name exactly; otherwise Enum.Parse
            // throws and the load stops.
            questData.category = (QuestCategory)System.Enum.Parse(typeof(QuestCategory), p_dicRowObj[FIELD_CATEGORY]);
            questData.target = int.Parse(p_dicRowObj[FIELD_TARGET]);
            questData.count = int.Parse(p_dicRowObj[FIELD_COUNT]);
            questData.SP = int.Parse(p_dicRowObj[FIELD_SP]);
            questData.Item1 = int.Parse(p_dicRowObj[FIELD_ITEM1]);
            questData.count1 = int.Parse(p_dicRowObj[FIELD_COUNT1]);
            questData.Item2 = int.Parse(p_dicRowObj[FIELD_ITEM2]);
            questData.count2 = int.Parse(p_dicRowObj[FIELD_COUNT2]);
            questData.Item3 = int.Parse(p_dicRowObj[FIELD_ITEM3]);
            questData.count3 = int.Parse(p_dicRowObj[FIELD_COUNT3]);
            dicTableData[questData.questid] = questData;
            listTableData.Add(questData);
        }

        UnityEngine.Debug.LogFormat("Setup: QuestTable dicTableData.Count={0}", dicTableData.Count);
    }

    public List<QuestData> GetQuestCompleteList(int questGroup)
    {
        // Collects every quest whose questGroup equals the argument, in listTableData order.
        List<QuestData> listQuest = listTableData.FindAll(x => x.questGroup == questGroup);
        // An empty match becomes null, so callers have to null-check the result before iterating.
        // Example: a group with no rows returns null, and a group with two rows returns a list of
        // those two.
        if (listQuest.Count != 0)
            return listQuest;
        else
            return null;
    }
}
