public class ItemData
{
    public int id;
    public string name;
    public int star;
    public ItemCategory category;
    public string icon;
    // random: the dropgroup group that the item turns into
    public int value;
    public string des;
}
