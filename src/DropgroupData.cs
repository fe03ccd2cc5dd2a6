/// <summary>
/// One parsed row of the drop group table, as filled by DropgroupTable.Setup.
/// </summary>
public class DropgroupData
{
    public int id;
    public int groupId;
    public int itemId;
    public int count;
    public int weight;
}
