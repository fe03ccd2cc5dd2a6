/// <summary>
/// 物件池裡的物件種類 (戰鬥掉落物)
/// </summary>
public enum GameObjectPoolData
{
}
