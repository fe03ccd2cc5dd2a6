/*
 * Shows a message dialog with a title and a text, and runs the caller's yes or no callback after
 * the dialog closes. Setup decides which buttons appear: the no button shows only when a yes
 * callback is given. Closing through the close button counts as no.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 共用訊息視窗: 只有訊息時為確認鈕, 有yes的callback時為是/否
/// </summary>
public class CommonInfoUI : ZalvanoUIBase
{
    public delegate void CommonUICallback();

    #region Variable
    public Text textTitle;
    public Text textMsg;
    public GameObject goNoBtn;

    // 開啟時播放音效
    public bool playSound = true;

    private CommonUICallback yesCallback;
    private CommonUICallback noCallback;
    #endregion

    #region MonoBehaviour
    private void Start()
    {
        if (playSound)
        {
            SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);
        }
    }
    #endregion

    #region Method
    public void Setup(string title, string msg = null, CommonUICallback yes = null, CommonUICallback no = null)
    {
        textTitle.text = title;
        textMsg.text = msg ?? string.Empty;
        yesCallback = yes;
        noCallback = no;
        // With no yes callback only one button shows, but a supplied no callback still runs when
        // the dialog is closed.
        goNoBtn.SetActive(yes != null);
    }

    public void OnClickYesBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
        if (yesCallback != null)
        {
            yesCallback();
        }
    }

    public void OnClickNoBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        // The base close runs first and the callback runs after it, so the dialog is already
        // closing when the callback executes.
        base.OnClickCloseBtn();
        if (noCallback != null)
        {
            noCallback();
        }
    }

    /// <summary>
    /// 關閉(返回鍵)等同否
    /// </summary>
    public override void OnClickCloseBtn()
    {
        // This calls OnClickNoBtn, which closes through base.OnClickCloseBtn, so it never recurses
        // back into this override.
        OnClickNoBtn();
    }
    #endregion
}
