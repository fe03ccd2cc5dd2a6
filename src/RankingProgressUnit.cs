/*
 * Fills one trial group row. The first trial supplies the shared name and banner, each trial gets
 * a level button, and a tap hands that trial to the callback given to Setup.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 試練グループ一つ: 最高スコアと挑戦ボタン
/// </summary>
public class RankingProgressUnit : MonoBehaviour
{
    public delegate void OnChallengeCallback(PlatinumTrialData p_platinumTrialData);

    private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";
    private const string UI_RANKING_TRIAL_LEVEL = "UI_RANKING_TRIAL_LEVEL";
    private readonly string PATH_BANNER_TITLE = "RankingBanner/";

    public Text textName;
    public Text textScore;
    public Image imageBanner;
    public Text[] textLevels; // 挑戦ボタン i は OnClickChallengeBtn(i) を呼ぶ

    private PlatinumTrialData[] platinumTrialDataArray;
    private OnChallengeCallback m_cb;

    public void Setup(PlatinumTrialData[] p_platinumTrialDataArray, int p_bestScore, Color p_color, OnChallengeCallback p_cb)
    {
        platinumTrialDataArray = p_platinumTrialDataArray;
        m_cb = p_cb;

        // Element 0 is read here, so the array must hold at least one trial.
        textName.text = LocalizationManager.instance.GetString(platinumTrialDataArray[0].name);
        textName.GetComponent<Outline>().effectColor = p_color;
        textScore.text = p_bestScore.ToString();

        ResourceManager.instance.Load(PATH_BANNER_TITLE + platinumTrialDataArray[0].banner, (obj) =>
        {
            // Load passes null when the texture is missing, and the banner then keeps its current
            // sprite.
            if (obj != null)
            {
                Texture2D tex = obj as Texture2D;
                imageBanner.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            }
        });

        for (int i = 0; i < textLevels.Length; i++)
        {
            // With three trials and five level texts, texts 0 to 2 show and texts 3 and 4 hide, so
            // every visible button has a trial.
            bool isActive = i < platinumTrialDataArray.Length;
            textLevels[i].gameObject.SetActive(isActive);
            if (isActive)
            {
                // The localized text is a format string that receives the trial level as its only
                // argument.
                textLevels[i].text = string.Format(LocalizationManager.instance.GetString(UI_RANKING_TRIAL_LEVEL), platinumTrialDataArray[i].level);
            }
        }
    }

    /// <summary>
    /// 挑戦ボタン
    /// </summary>
    public void OnClickChallengeBtn(int index)
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        m_cb(platinumTrialDataArray[index]);
    }
}
