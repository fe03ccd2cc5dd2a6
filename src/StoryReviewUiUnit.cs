/*
 * Shows one chapter banner in the story review list and works out which of its sections are
 * unlocked. setup stores the chapter, partner and sections, resets the lock mask and starts a
 * coroutine. For main chapters, a section is unlocked once its dialog id is in the player's
 * read-story list. For sub chapters, a section is unlocked once the player's partner for the first
 * section's reqId has a rank of at least the section's reqValue. Each locked section sets a bit in
 * lockState. If no section is unlocked, the whole unit is greyed and its clicks are blocked.
 * Clicking an open unit opens the section sub-UI with the title, sections and mask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryReviewUiUnit : MonoBehaviour
{
    private const string L10N_UI_STORY_REVIEW_UNLOCK_AMOUNT = "UI_STORY_REVIEW_UNLOCK_AMOUNT";
    private const string BANNER_PATH = "MainStoryBanner/";
    private const string CHARA_PATH = "CharaCut/";

    /// <summary>
    /// Width added to the title background for each character beyond two.
    /// </summary>
    private const float sizeOneWord = 25f;

    public UnityEngine.UI.Image Bg;

    public Transform bannerPos;
    public Text textTagName;
    public Text textTitleName;
    public RectTransform imgTitleBg;
    public Image imgStoryTop;
    public Image bannerGrey;
    public Text textNickname;
    public Text textName;
    public Text textUnlockAmount;
    public Image imgCharaTop;
    public Transform CharaPos;
    public Text textLocker;
    public GameObject[] objLock;
    public GameObject[] objunLock;

    private ChapterData chapterData;
    private List<SectionData> listSectionData = new List<SectionData>();
    private PartnerData partnerData;
    private long lockState;
    private int currentMap;
    private bool isClick;

    public Material greyMaterial;

    private Color fontColor_grey = new Color(0.09803922f, 0.09803922f, 0.09803922f);

    private Color CharaCutLockColor = new Color(0.39215687f, 0.39215687f, 0.39215687f);

    /// <summary>
    /// Base title background size, which the width formula matches to a two-character title.
    /// </summary>
    private Vector2 titleBgDefaultSize = new Vector2(220, 81);

    public GameObject[] objUnitType = new GameObject[2];

    protected const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

    public void setup(ChapterData p_chapterData, PartnerData p_partnerData, List<SectionData> p_listSectionData)
    {
        chapterData = p_chapterData;
        partnerData = p_partnerData;
        listSectionData = p_listSectionData;
        // The mask is cleared because SaveLockState only ORs bits in, so bits from an earlier
        // setup would otherwise remain.
        lockState = 0;
        MovementEffects.Timing.RunCoroutine(StartSetUnit());
    }

    private IEnumerator<float> StartSetUnit()
    {
        // The tab's integer value indexes objUnitType, so every tab that can appear needs a slot
        // there.
        objUnitType[(int)chapterData.tab].SetActive(true);
        textTagName.text = chapterData.title;
        // isLock starts true and is cleared as soon as any one section is unlocked, so the unit
        // shows as locked only when every section is locked.
        bool isLock = true;
        int unlocklevel = 0;
        int i = 0;

        switch (chapterData.tab)
        {
            case ChapterTable.Tab.main:
                {
                    for (i = 0; i < listSectionData.Count; i++)
                    {
                        SectionData tempSectionData = listSectionData[i];
                        // A main-chapter section counts as unlocked once its dialog id appears
                        // among the stories the player has read.
                        if (ZalvanoPlayerData.instance.ListReadedStoryID.Contains(tempSectionData.dialog))
                        {
                            isLock = false;
                        }
                        else
                        {
                            SaveLockState(i);
                        }
                    }

                    if (isLock)
                    {
                        textLocker.text = chapterData.unlockText;
                        imgStoryTop.material = greyMaterial;
                        bannerGrey.gameObject.SetActive(true);
                    }
                    else
                    {
                        textTitleName.text = chapterData.name;
                        // Example: a 5-character name gives a width of 220 + (5 − 2) × 25 = 295,
                        // with the height kept at 81; a 1-character name gives 195.
                        imgTitleBg.sizeDelta = new Vector2(titleBgDefaultSize.x + (textTitleName.text.Length - 2) * sizeOneWord, titleBgDefaultSize.y);
                    }
                }
                break;
            case ChapterTable.Tab.sub:
                {
                    if (listSectionData.Count > 0)
                    {
                        int count = 0;
                        // The partner is looked up once, from the first section's reqId. A null
                        // result locks every section.
                        ZalvanoPartnerData zalvanoPartnerData = ZalvanoPlayerData.instance.GetUnlockPartnerData(listSectionData[0].reqId);

                        for (i = 0; i < listSectionData.Count; i++)
                        {
                            if (zalvanoPartnerData == null)
                            {
                                SaveLockState(i);
                                continue;
                            }

                            var tempSectionData = listSectionData[i];
                            // Example: partner rank 3 with reqValues 1, 3 and 5 unlocks sections 0
                            // and 1, so count is 2; bit 2 is set, giving lockState 4.
                            if (zalvanoPartnerData.rank >= tempSectionData.reqValue)
                            {
                                isLock = false;
                                count++;
                            }
                            else
                            {
                                SaveLockState(i);
                            }
                        }

                        if (isLock)
                        {
                            textLocker.text = chapterData.unlockText;
                            imgCharaTop.material = greyMaterial;
                        }
                        else
                        {
                            // The localized format receives the unlocked count and the total
                            // section count.
                            textUnlockAmount.text = string.Format(LocalizationManager.instance.GetString(L10N_UI_STORY_REVIEW_UNLOCK_AMOUNT, true), count, listSectionData.Count);
                            textName.text = partnerData.name;
                            textNickname.text = partnerData.skill1name;
                        }
                    }

                    // The character cut is loaded for sub chapters even when the section list is
                    // empty. When locked, it gets the grey material and a dimmed color.
                    ResourceManager.instance.LoadGameObject<Transform>(CHARA_PATH + chapterData.chara, (chara) =>
                    {
                        if (null != chara)
                        {
                            chara.SetParent(CharaPos, false);
                            // isLock is not changed after the switch, so these load callbacks
                            // always see its final value.
                            if (isLock)
                            {
                                chara.GetComponent<Image>().material = greyMaterial;
                                chara.GetComponent<Image>().color = CharaCutLockColor;
                            }
                        }
                    }, null);
                }
                break;
            default:
                break;
        }

        // The banner is loaded for every tab. A locked unit greys the banner and sets textName's
        // outline to the grey color.
        ResourceManager.instance.LoadGameObject<Transform>(BANNER_PATH + chapterData.banner, (banner) =>
        {
            if (null != banner)
            {
                banner.SetParent(bannerPos, false);
                if (isLock)
                {
                    banner.GetComponent<Image>().material = greyMaterial;
                    textName.GetComponent<Outline>().effectColor = fontColor_grey;
                }
            }
        }, null);

        if (isLock)
        {
            // isClick stays true for a locked unit, so OnClickBanner ignores every click on it.
            isClick = true;
            Bg.material = greyMaterial;
            textLocker.text = chapterData.unlockText;
            // In the locked state, every object in objLock is hidden and every object in objunLock
            // is shown.
            for (i = 0; i < objLock.Length; i++)
            {
                objLock[i].SetActive(!isLock);
            }

            for (i = 0; i < objunLock.Length; i++)
            {
                objunLock[i].SetActive(isLock);
            }
        }

        yield return MovementEffects.Timing.WaitForOneFrame;
    }

    private void SaveLockState(int p_lockIdx)
    {
        long flag = 1L;
        // Example: index 3 gives flag 1 << 3 = 8, which is ORed into the mask.
        flag <<= p_lockIdx;
        lockState = lockState | flag;
    }

    public void OnClickBanner()
    {
        // isClick blocks repeat clicks while the sub-UI is opening.
        if (isClick)
        {
            return;
        }

        isClick = true;
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        UIManager.instance.OpenUI<StoryReviewSubUI>("UI/ui_story_review_sub", (ui) =>
        {
            // Clicks are re-enabled only once the sub-UI has opened and received the chapter
            // title, sections and lock mask.
            isClick = false;
            ui.Setup(chapterData.title, listSectionData, lockState);
        }, UIManager.TransferEffect.FADE, false);
    }
}
