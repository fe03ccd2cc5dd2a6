/// <summary>
/// One indexSet row built by IndexSetTable.Setup, with name already localized.
/// </summary>
public class IndexSetData
{
    public int id;
    public IndexSetTable.IndexSetType type;
    public string name;
    public string icon;
    public IndexSetTable.ReqType reqType;
    // -1: 沒有請求條件
    public int reqId;
}
