/*
 * Draws one god-realm banner and opens the realm's detail panel when it is clicked. Setup stores
 * the sprites, the stage data, the lock text and the callback. A coroutine then fills the name,
 * title and difficulty texts, loads the banner and character art asynchronously, and greys them if
 * the stage is locked. An unlocked banner shows one cost icon per BP; a locked one shows its lock
 * objects and lock text and never opens the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class FieldOfGodUiUnit : MonoBehaviour
{

    /// <summary>
    /// Passed on to GodRealmUI on click; this class never invokes it.
    /// </summary>
    private FieldOfGodUI.OnClickBannerCallback m_cb;
    private const string L10N_UI_MAIN_STORY_TEXT_EASY = "UI_MAIN_STORY_TEXT_EASY";
    private const string L10N_UI_MAIN_STORY_TEXT_NORMAL = "UI_MAIN_STORY_TEXT_NORMAL";
    private const string L10N_UI_MAIN_STORY_TEXT_HARD = "UI_MAIN_STORY_TEXT_HARD";
    private const string L10N_UI_MAIN_STORY_TEXT_NIGHTMARE = "UI_MAIN_STORY_TEXT_NIGHTMARE";
    private const string L10N_UI_FIELD_OF_GOD_VERY_DIFFICULTE = "UI_FIELD_OF_GOD_VERY_DIFFICULTE";

	const string BANNER_PATH = "MainStoryBanner/";
    const string CHARA_PATH = "CharaCut/";

    private Color bossLockBgColor = new Color(1f, 1f, 1f, 0.54f);
    private Color FairyLockBgColor = new Color(1f, 1f, 1f, 0.21f);
    private Color CharaCutLockColor = new Color(21/255.0f, 21/255.0f, 21/255.0f);
    private Color fontColor_grey = new Color(25/255.0f, 25/255.0f, 25/255.0f);

    /// <summary>
    /// Size of the cost icon array; a stage's bpCost must not exceed the length of cost.
    /// </summary>
    private const int BP_COST_MAX = 5;
    private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";
    public Transform bannerPos;
    public Transform CharaPos;
    public Text textBossName;
    public Text textTag;
    public Text textLocker;
    public Text textDifficulty;
    public GameObject[] cost = new GameObject[BP_COST_MAX];
	/// <summary>
	/// Slot 0 takes the banner background sprite and slot 1 the tag sprite.
	/// </summary>
	public Image[] bgAndTag;
    public GameObject[] objLock;
    public GameObject[] objunLock;

    public Image bannerGrey;
    public Material greyMaterial;

    bool isLock;

    GodRealmTab godRealmTab;

    GodRealmData godRealmData;
    string reqGodRealmBossName;

    /// <summary>
    /// Blocks OnClickBanner while the detail panel is opening, and permanently once the banner is
    /// set up as locked.
    /// </summary>
    bool isClick = false;

    // Use this for initialization
    public void Setup(bool p_isLock, Sprite p_spriteBg, Sprite p_spriteTag, GodRealmData p_godRealmData, string p_reqGodRealmBossName, FieldOfGodUI.OnClickBannerCallback p_cb)
    {
        isLock = p_isLock;
        bgAndTag[0].sprite = p_spriteBg;
        bgAndTag[1].sprite = p_spriteTag;
        godRealmData = p_godRealmData;
        reqGodRealmBossName = p_reqGodRealmBossName;
        godRealmTab = godRealmData.tab;
        m_cb = p_cb;

        Timing.RunCoroutine(StartSetUnit());
    }

    IEnumerator<float> StartSetUnit()
    {
        int i = 0;
        textBossName.text = godRealmData.name;
        textTag.text = godRealmData.title;

        // A difficulty that is not listed leaves the text as it was.
        switch (godRealmData.difficulty)
        {
            case GodRealmTable.Difficulty.easy:
                textDifficulty.text = LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_EASY, false);
                break;
            case GodRealmTable.Difficulty.normal:
                textDifficulty.text = LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_NORMAL, false); ;
                break;
            case GodRealmTable.Difficulty.hard:
                textDifficulty.text = LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_HARD, false); ;
                break;
            case GodRealmTable.Difficulty.nightmare:
                textDifficulty.text = LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_NIGHTMARE, false); ;
                break;

            case GodRealmTable.Difficulty.fairyqueen:
                textDifficulty.text = LocalizationManager.instance.GetString(L10N_UI_FIELD_OF_GOD_VERY_DIFFICULTE, false); ;
                break;

        }

		ResourceManager.instance.LoadGameObject<Transform>(
			BANNER_PATH + godRealmData.bg, (Transform banner) => {
				// The load may finish later and may hand back null. Setup has already set isLock,
				// so the callbacks read the right state.
				if (null != banner)
                {
                    banner.SetParent(bannerPos, false);
                    if (isLock)
                    {
                        // Locked look: grey material on the banner, grey outlines on both texts,
                        // and an overlay whose alpha depends on the tab.
                        banner.GetComponent<Image>().material = greyMaterial;
                        textTag.GetComponent<Outline>().effectColor = fontColor_grey;
                        textBossName.GetComponent<Outline>().effectColor = fontColor_grey;
                        bannerGrey.gameObject.SetActive(true);
                        switch (godRealmData.tab)
                        {
                            case GodRealmTab.areaboss:
                                bannerGrey.color = bossLockBgColor;
                                break;
                            case GodRealmTab.fairy:
                                bannerGrey.color = FairyLockBgColor;
                                break;
                            default:

                                break;
                        }
                    }
                }
		});

        ResourceManager.instance.LoadGameObject<Transform>(
            CHARA_PATH + godRealmData.chara, (Transform chara) => {
                if (null != chara)
                {
                    chara.SetParent(CharaPos, false);
                    if (isLock)
                    {
                        chara.GetComponent<Image>().color = CharaCutLockColor;
                    }
                }
            });

		// Turns on the first bpCost icons, for example bpCost 3 activates cost[0] to cost[2]; the
		// rest keep their prefab state.
		if (!isLock){
            for (i = 0; i < godRealmData.bpCost; i++)
            {
                cost[i].SetActive(true);
            }
        }
        else{
            // Marking the banner as clicked makes every later OnClickBanner call return at once.
            isClick = true;
            textLocker.text = reqGodRealmBossName;
            for (i = 0; i < objLock.Length; i++)
            {
                objLock[i].SetActive(isLock);
            }
            for (i = 0; i < objunLock.Length; i++)
            {
                objunLock[i].SetActive(!isLock);
            }
		}

		yield return Timing.WaitForOneFrame;
	}

    public void OnClickBanner()
    {
        if (isClick)
        {
            return;
        }

        isClick = true;
		SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
		// isClick clears only when the panel's load callback runs, so a second click before then
		// is ignored.
		UIManager.instance.OpenUI<GodRealmUI>(
            "UI/ui_god_realm",
            (GodRealmUI ui) => {
                ui.Setup(godRealmData, m_cb);
                isClick = false;
            },
            UIManager.TransferEffect.FADE, false
        );
    }
}
