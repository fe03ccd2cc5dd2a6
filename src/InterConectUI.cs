/// <summary>
/// 連線中畫面: 連線結束時由呼叫端關閉
/// </summary>
public class InterConectUI : ZalvanoUIBase
{
    #region MonoBehaviour
    private void Awake()
    {
        // 連線中不能用返回鍵關閉
        CanReturnBtnClose = false;
    }
    #endregion
}
