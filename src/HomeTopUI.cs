/// <summary>
/// 主畫面 (只有子畫面關閉時的callback型別)
/// </summary>
public class HomeTopUI : ZalvanoUIBase
{
    public delegate void OnCloseHomeUICallback();
}
