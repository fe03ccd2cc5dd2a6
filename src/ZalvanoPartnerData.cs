/// <summary>
/// 玩家的助戰資料
/// </summary>
[System.Serializable]
public class ZalvanoPartnerData
{
    public int id;
    public int rank; // 星數

    public ZalvanoPartnerData()
    {
    }

    /// <summary>
    /// Copies both arguments into the fields; the empty constructor above leaves them at zero.
    /// </summary>
    public ZalvanoPartnerData(int id, int rank)
    {
        this.id = id;
        this.rank = rank;
    }
}
