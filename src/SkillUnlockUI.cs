/*
 * Fills a popup that announces an unlock. Each Setup overload picks a localized title key and
 * takes name and description text from a skill or partner row, then calls Show. Show plays the
 * unlock sound, writes the three text fields and hides the rune icon. The rune overload turns the
 * icon back on with the sprite for its rune type, so it must set the icon after Show. Closing
 * plays the click sound before the base close.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 解鎖通知: 技能, 符文, 夥伴技能
/// </summary>
public class SkillUnlockUI : ZalvanoUIBase
{
    private const string L10N_SKILL_UNLOCK = "UI_SKILL_UNLOCK";
    private const string L10N_RUNE_UNLOCK = "UI_RUNE_UNLOCK";
    private const string L10N_PARTNER_SKILL_UNLOCK = "UI_PARTNER_SKILL_UNLOCK";
    private const string SOUNDFX_UNLOCK = "lvup_general";

    #region Variable
    public Text textTitle;
    public Text textName;
    public Text textDesc;
    public Image imageRune;
    // 符文圖示, 以RuneType為index
    public Sprite[] spriteRune = new Sprite[5];
    #endregion

    #region Method
    /// <summary>
    /// 技能解鎖
    /// </summary>
    public void Setup(SkillData skillData)
    {
        Show(L10N_SKILL_UNLOCK, skillData.skillname, skillData.skill_des);
    }

    /// <summary>
    /// 符文解鎖
    /// </summary>
    public void Setup(SkillData skillData, RuneType runeType)
    {
        Show(L10N_RUNE_UNLOCK, skillData.rune_name, skillData.rune_des);
        // The RuneType integer value indexes spriteRune directly, so a value at or past the array
        // length throws.
        imageRune.sprite = spriteRune[(int)runeType];
        imageRune.gameObject.SetActive(true);
    }

    /// <summary>
    /// 夥伴技能解鎖
    /// </summary>
    /// <param name="isSkill1">true: 第一技能, false: 第二技能</param>
    public void Setup(PartnerData partnerData, bool isSkill1)
    {
        if (isSkill1)
        {
            Show(L10N_PARTNER_SKILL_UNLOCK, partnerData.skill1name, partnerData.skill1des);
        }
        else
        {
            Show(L10N_PARTNER_SKILL_UNLOCK, partnerData.skill2name, partnerData.skill2des);
        }
    }

    private void Show(string titleId, string name, string desc)
    {
        SoundManager.instance.PlaySound(SOUNDFX_UNLOCK);
        textTitle.text = LocalizationManager.instance.GetString(titleId);
        textName.text = name;
        textDesc.text = desc;
        // Hidden on every Show so a rune icon from an earlier setup does not stay on skill and
        // partner popups.
        imageRune.gameObject.SetActive(false);
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }
    #endregion
}
