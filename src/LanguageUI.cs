/*
 * Each language button calls ChangeLanguage, which plays the click sound, stores the language,
 * closes this window and loads the switch scene.
 */
using UnityEngine;

/// <summary>
/// 語言選擇: 設定語言後進入切換場景(SwitchScene重新讀取文字表後回到遊戲)
/// </summary>
public class LanguageUI : ZalvanoUIBase
{
    private const string SCENE_SWITCH = "SwitchScene";

    #region Method
    public void OnClickChineseTW()
    {
        ChangeLanguage(Language.Chinese_TW);
    }

    public void OnClickChineseCN()
    {
        ChangeLanguage(Language.Chinese_CN);
    }

    public void OnClickJapanese()
    {
        ChangeLanguage(Language.Japanese);
    }

    public void OnClickEnglish()
    {
        ChangeLanguage(Language.English);
    }

    private void ChangeLanguage(Language lang)
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        // This is set before the scene change so that the reload already sees the new language.
        LocalizationManager.instance.SetLanguage(lang);
        base.OnClickCloseBtn();
        SceneManager.instance.ChangeScene(SCENE_SWITCH);
    }
    #endregion
}
