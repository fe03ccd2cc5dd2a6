/*
 * Setup prefills the saved RankId. Confirm stores the text and calls back with true, and closing
 * calls back with false without saving.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ランキングの名前を入力する
/// </summary>
public class RankingInputUI : ZalvanoUIBase
{
    public InputField inputName;

    private RankingTopUI.OnCloseRankingUICallback m_cb;

    public void Setup(RankingTopUI.OnCloseRankingUICallback p_cb)
    {
        m_cb = p_cb;
        inputName.text = ZalvanoPlayerData.instance.RankId;
    }

    /// <summary>
    /// 決定ボタン: 名前を保存して閉じる
    /// </summary>
    public void OnClickConfirmBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        ZalvanoPlayerData.instance.RankId = inputName.text;
        // The base close skips the override's sound and false callback.
        base.OnClickCloseBtn();
        m_cb(true);
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
        m_cb(false);
    }
}
