using UnityEngine.UI;

/// <summary>
/// 花費確認視窗: 呼叫端依持有數量設定YesBtn是否可按
/// </summary>
public class CommonCostInfoUI : CommonInfoUI
{
    public Button YesBtn;
}
