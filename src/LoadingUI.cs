using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 讀取畫面 (SceneManager開啟/關閉)
/// </summary>
public class LoadingUI : MonoBehaviour
{
    // 開機讀取的進度條
    public Slider sliderProgress;
}
