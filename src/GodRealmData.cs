/// <summary>
/// One parsed row of the god realm table; name and title hold localized text, not lookup keys.
/// </summary>
public class GodRealmData
{
    public int id;
    public string name;
    public string title;
    public GodRealmTab tab;
    public GodRealmTable.Difficulty difficulty;
    public GodRealmTable.ReqType reqType;
    // -1: 沒有請求條件
    public int reqId;
    public string bg;
    public string chara;
    public int bpCost;
    public int areaId;
}
