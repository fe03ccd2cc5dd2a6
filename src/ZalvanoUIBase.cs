/*
 * Base class for screen MonoBehaviours that UIManager opens. It carries the close effect and
 * back-key flag that UIManager uses, closes itself through UIManager, and unregisters from
 * UIManager when destroyed.
 */
using System;
using UnityEngine;

/// <summary>
/// 畫面的基底, 由UIManager.OpenUI開啟
/// </summary>
public class ZalvanoUIBase : MonoBehaviour
{
    protected const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";
    protected const string SOUNDFX_BTN_SOUND_OPEN = "btn_open";

    #region Variable
    // 關閉時的效果(開啟時由UIManager設定)
    public UIManager.TransferEffect transferEffect = UIManager.TransferEffect.FADE;
    // 可以用返回鍵關閉
    public bool CanReturnBtnClose = true;
    #endregion

    #region MonoBehaviour
    protected virtual void OnDestroy()
    {
        UIManager.RemoveUI(this);
    }
    #endregion

    #region Method
    public virtual void OnClickCloseBtn()
    {
        UIManager.instance.CloseUI(gameObject);
    }

    /// <summary>
    /// 讀取物件, 畫面已關閉時不回傳
    /// </summary>
    protected void LoadGameObject<T>(string path, Action<T> cb) where T : Component
    {
        // Passing gameObject ties the load to this screen, so the callback is dropped once the
        // screen is gone.
        ResourceManager.instance.LoadGameObject<T>(path, cb, gameObject);
    }
    #endregion
}
