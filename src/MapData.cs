/// <summary>
/// One map row built by MapTable.Setup; itemids always holds three entries, one per item column.
/// </summary>
public class MapData
{
    public int mapid;
    public string name;
    public GameDifficulty difficulty;
    public int levelMin;
    public int levelMax;
    public string banner;
    // 地圖的第一個區域
    public int areaid;
    // -1: 不需要先通關其他地圖
    public int reqMapId;
    // 獎勵道具, -1為空
    public int[] itemids;
}
