/// <summary>
/// Holds one parsed row of the chest table, as filled by ChestTable.Setup.
/// </summary>
public class ChestData
{
    public int id;
    public int group;
    public int itemId;
    public int count;
    public int weight;
    public int rank;
    public string prefab;
    // 保底清單
    public bool protect;
    // 商店預告顯示
    public bool showPreview;
    // 限定卡池
    public bool limit;
}
