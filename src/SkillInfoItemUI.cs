/*
 * Fills one skill card for the current character and lets the player pick a rune for it. Setup
 * reads the character's rune choice for the card's skill index: 0 builds a locked view, and
 * anything else builds a full view with clickable rune buttons. The five skill rows of an index
 * map onto four buttons: rows without a rune are skipped, and row i goes to button i - 1.
 * OnClickRuneBtn toggles the selection, writes the chosen id back into the character data and
 * sends UpdateSkillRune.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillInfoItemUI : MonoBehaviour
{

    private const string L10N_UI_SKILL_INFO_UNLOCK_TEXT = "UI_SKILL_INFO_UNLOCK_TEXT";

    public Image imageRuneGroup;
    public Image imageRune;
    public Text textLocked;
    public GameObject itemDesGroup;
    public Text textSkillName;
    public Text textSkillDes;
    public Text textRuneDes;

    private ZalvanoCharacterData zalvanoCharacterData;
    private SkillTable skillTable;

    /// <summary>
    /// -1 means no rune button is selected.
    /// </summary>
    private int currentBtnIndex = -1;
    private int currentSkillID;
    /// <summary>
    /// Id of the skill row without a rune, applied when the selected button is clicked again.
    /// </summary>
    private int currentNoRuneID;

    public SkillInfoUIRuneButton[] listBtnRune = new SkillInfoUIRuneButton[4];
    public Text[] listTextRuneName = new Text[4];
    /// <summary>
    /// The rune sprite arrays are indexed by the RuneType value, which is why they have five
    /// entries for four buttons.
    /// </summary>
    public Sprite[] spriteRuneImageMini = new Sprite[5];
    public Sprite[] spriteRuneImageNormal = new Sprite[5];
    public Sprite[] spriteRuneImageSelected = new Sprite[5];

    public void Setup(int skillIndex)
    {
        gameObject.SetActive(true);

        zalvanoCharacterData = ZalvanoPlayerData.instance.GetCurrentCharacterData();
        skillTable = TableManager.instance.GetLoadedTable<SkillTable>("skill");

        // The character's rune choice for this card, which decides which view is built.
        int currentSkillRuneID = zalvanoCharacterData.CurrentSkillRuneList[skillIndex];
        var zalvanoCharacterSkillDataList = skillTable.GetSkillDataList(ZalvanoPlayerData.instance.CurrentCharacterID, skillIndex);
        // A zero choice takes the locked path, where buttons get only sprites and are locked, so
        // they are not clickable.
        if (currentSkillRuneID == 0)
        {
            SkillData skillData = skillTable.GetUnlockSkillData(ZalvanoPlayerData.instance.CurrentCharacterID, skillIndex);
            //技能解鎖提示
            if (zalvanoCharacterData.Level < skillData.unlocklv)
            {
                // Below the unlock level, the description group is hidden and the unlock level is
                // shown instead.
                itemDesGroup.SetActive(false);
                textLocked.gameObject.SetActive(true);
                textLocked.text = string.Format(LocalizationManager.instance.GetString(L10N_UI_SKILL_INFO_UNLOCK_TEXT, false), skillData.unlocklv);
            }

            for (int i = 0; i < 5; ++i)
            {
                SkillData zalvanoCharacterSkillData = zalvanoCharacterSkillDataList[i];
                if (zalvanoCharacterSkillData.rune_type == RuneType.none)
                {
                    continue;
                }
                else
                {
                    int index = (int)zalvanoCharacterSkillData.rune_type;
                    // Row i fills button i - 1, so rows 1 to 4 fill buttons 0 to 3.
                    listBtnRune[i - 1].Setup(spriteRuneImageNormal[index], spriteRuneImageSelected[index]);
                    listBtnRune[i - 1].SetLock(true);
                    listTextRuneName[i - 1].text = string.Format(LocalizationManager.instance.GetString(L10N_UI_SKILL_INFO_UNLOCK_TEXT, false), zalvanoCharacterSkillData.unlocklv);
                }
            }
        }
        else
        {
            SkillData currentZalvanoCharacterSkillData = skillTable.GetSkillData(currentSkillRuneID);

            currentSkillID = currentZalvanoCharacterSkillData.skillid;
            // slot is used directly as a button index, so it has to match the i - 1 positions set
            // below.
            currentBtnIndex = currentZalvanoCharacterSkillData.slot;
            for (int i = 0; i < 5; ++i)
            {
                SkillData zalvanoCharacterSkillData = zalvanoCharacterSkillDataList[i];

                if (zalvanoCharacterSkillData.rune_type == RuneType.none)
                {
                    currentNoRuneID = zalvanoCharacterSkillData.id;
                }
                else
                {
                    SkillInfoUIRuneButton button = listBtnRune[i - 1];
                    int index = (int)zalvanoCharacterSkillData.rune_type;
                    button.Setup(i - 1, zalvanoCharacterSkillData.id, OnClickRuneBtn, spriteRuneImageNormal[index], spriteRuneImageSelected[index]);
                    // Runes above the character's level stay locked and show their unlock level
                    // instead of their name.
                    if (zalvanoCharacterData.Level < zalvanoCharacterSkillData.unlocklv)
                    {
                        button.SetLock(true);
                        listTextRuneName[i - 1].text = string.Format(LocalizationManager.instance.GetString(L10N_UI_SKILL_INFO_UNLOCK_TEXT, false), zalvanoCharacterSkillData.unlocklv);
                    }
                    else
                    {
                        listTextRuneName[i - 1].text = zalvanoCharacterSkillData.rune_name;
                    }
                }
            }
            textSkillName.text = currentZalvanoCharacterSkillData.skillname;
            textSkillDes.text = currentZalvanoCharacterSkillData.skill_des;

            SetupSkillInfo(currentSkillRuneID);
            if (currentZalvanoCharacterSkillData.rune_type != RuneType.none)
            {
                // Highlights the equipped rune's button; a rune-less choice leaves all buttons
                // plain.
                listBtnRune[currentBtnIndex].SetSelect(true);
            }
        }
    }

    private void SetupSkillInfo(int id)
    {
        // Id 0 hides both rune images and clears the text; a rune-less skill hides the images but
        // still shows its rune_des.
        if (id == 0)
        {
            imageRuneGroup.color = Color.clear;
            imageRune.color = Color.clear;
            textRuneDes.text = null;
        }
        else
        {
            SkillData zalvanoCharacterSkillData = skillTable.GetSkillData(id);
            if (zalvanoCharacterSkillData.rune_type == RuneType.none)
            {
                imageRuneGroup.color = Color.clear;
                imageRune.color = Color.clear;
            }
            else
            {
                imageRune.sprite = spriteRuneImageMini[(int)zalvanoCharacterSkillData.rune_type];
                imageRuneGroup.color = Color.white;
                imageRune.color = Color.white;
            }
            textRuneDes.text = zalvanoCharacterSkillData.rune_des;
        }
    }

    public void OnClickRuneBtn(int btnIndex, int id)
    {
        // Clicking the selected button again deselects it and falls back to the rune-less skill
        // id.
        if (currentBtnIndex == btnIndex)
        {
            currentBtnIndex = -1;
            listBtnRune[btnIndex].SetSelect(false);
            SetupSkillInfo(currentNoRuneID);
            zalvanoCharacterData.CurrentSkillRuneList[currentSkillID] = currentNoRuneID;
            ZalvanoAnalyticsManager.LogSetSkill(currentNoRuneID.ToString());
        }
        else
        {
            currentBtnIndex = btnIndex;
            // Every button is cleared before the clicked one is highlighted.
            for (int i = 0; i < listBtnRune.Length; ++i)
            {
                listBtnRune[i].SetSelect(false);
            }
            listBtnRune[btnIndex].SetSelect(true);
            SetupSkillInfo(id);
            zalvanoCharacterData.CurrentSkillRuneList[currentSkillID] = id;
            ZalvanoAnalyticsManager.LogSetSkill(id.ToString());
        }

        //設定當前技能
        SkillData currentZalvanoCharacterSkillData = skillTable.GetSkillData(zalvanoCharacterData.CurrentSkillRuneList[currentSkillID]);

        //現在已裝備技能編號(符文)
        EventManager.instance.SendEvent(EventManager.EventID.UpdateSkillRune, currentZalvanoCharacterSkillData);
        // Records the skill rune tutorial state after any choice.
        TutorialManager.instance.SaveTutorial(TutorialManager.TUTORIAL_STATE.SKILL_RUNE);
    }
}
