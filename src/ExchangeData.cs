/// <summary>
/// One parsed row of the exchange table: the weapon or item given, then up to three required
/// entries.
/// </summary>
public class ExchangeData
{
    public int id;
    // 交換得到的武器或道具
    public ExchangeType type;
    public int itemid;
    public int count;
    // 需要的道具, 沒有時type為none, id與數量為-1
    public ExchangeType type1;
    public int itemid1;
    public int count1;
    public ExchangeType type2;
    public int itemid2;
    public int count2;
    public ExchangeType type3;
    public int itemid3;
    public int count3;
}
