/// <summary>
/// Holds one chapter row as filled by ChapterTable.Setup, with localized title and name.
/// </summary>
public class ChapterData
{
    public int id;
    public string title;
    public string name;
    public int order;
    public int visible;
    public ChapterTable.Tab tab;
    public string unlockText;
    public string banner;
    public string chara;
}
