/*
 * Runs one paid chest draw and its reveal sequence. Setup closes at once when a non-tutorial
 * player lacks gachaCost Violet; otherwise OnStartSetupChestData picks a weighted random entry,
 * charges the cost, grants the item and an extra item, saves, and shows the first layout with the
 * chest at rank 0. Taps are counted in groups of chestHitCountMax, and each group either levels
 * the chest up or ends it. Animation events from ShopChestMob and ShopChestUIAnimEvent call
 * ChestLevelUP, ShowLayout2, ActiveReward and HideLayout2AnimDone to advance. canTouch gates taps,
 * the again button and closing.
 */
using System.Collections;
using System.Collections.Generic;

using MovementEffects;

using UnityEngine;
using UnityEngine.UI;

public class ShopChestUI : ZalvanoUIBase {
    private UIManager.CloseComplete closeCb;

    /// <summary>
    /// Taps needed per rank stage before the chest levels up or opens.
    /// </summary>
    private const int chestHitCountMax = 3;

    private const string UI_BATTLE_PARTNER = "BattlePartner/";

    private const int extraItemId = 200; //randombox key
    private const int extraItemIdAmount = 1;

    public Animator chestMobAnimator;

    public Animator chest_layout1;
    public Animator chest_layout2;
    public Animator animatorImageLvup;

    public Sprite[] auras;
    public GameObject[] stars;
    public GameObject touch;
    public Image aura1;
    public Image aura2;


    public Image RewardCopyBg_weapon;
    public Text rewardName;
    public Button gharaAgainBtn;
    public SpriteRenderer RewardCopyBg_partner;
    public Transform rewardPos;
    public Button btnSkip;
    public Text extraItemMsg;

    private int chestHitCountNow = 0;
    private int groupId;
    private int chestNowRank;
    private ChestData targetChestData;
    private bool canTouch = false;
    
    private ChestTable chestTable;
    private ItemTable itemTable;

    private bool isTutorial;
    /// <summary>
    /// Set after the tutorial draw; it disables the again button and starts the rating tutorial
    /// when the UI closes.
    /// </summary>
    private bool OpenRating;

    private GameObject reward;

    private readonly int HASH_IS_HIT = Animator.StringToHash("isHit");
    private readonly int HASH_IS_DIE = Animator.StringToHash("isDie");
    private readonly int HASH_IS_HIDE = Animator.StringToHash("isHide");

    private readonly int HASH_UI_CHEST_LAYOUT1 = Animator.StringToHash("anim_ui_chest_layout1");
    private readonly int HASH_UI_CHEST_LAYOUT2 = Animator.StringToHash("anim_ui_chest_layout2");

    private readonly int HASH_ANIM_PT_IDLE = Animator.StringToHash("anim_pt_idle");
    private readonly int HASH_TRIGGER_IMAGE_LVUP = Animator.StringToHash("triggerImageLvup");

    /// <summary>
    /// Indexed by chestNowRank; with five entries, chestNowRank must stay below 5.
    /// </summary>
    private readonly int[] HASH_CHEST_MOB_SHOW = new int[] { 
        Animator.StringToHash("anim_chestShop_LV1_show"),
        Animator.StringToHash("anim_chestShop_LV2_show"),
        Animator.StringToHash("anim_chestShop_LV3_show"),
        Animator.StringToHash("anim_chestShop_LV4_show"),
        Animator.StringToHash("anim_chestShop_LV5_show")
    };

    private readonly int[] HASH_CHEST_MOB_LV_UP = new int[] {
        Animator.StringToHash("anim_chestShop_LV1_lvup"),
        Animator.StringToHash("anim_chestShop_LV2_lvup"),
        Animator.StringToHash("anim_chestShop_LV3_lvup"),
        Animator.StringToHash("anim_chestShop_LV4_lvup"),
        Animator.StringToHash("anim_chestShop_LV5_lvup")
    };

    public int ChestHitCountNow {
        get { return chestHitCountNow; }
    }

    public bool CanTouch {
        set { canTouch = value; }
    }

    public void Setup(bool p_isTutorial, int p_groupId, UIManager.CloseComplete p_cb) {
        transferEffect = UIManager.TransferEffect.FADE;

        isTutorial = p_isTutorial;
        btnSkip.gameObject.SetActive(!isTutorial);
        groupId = p_groupId;
        closeCb = p_cb;

        if (!isTutorial) {
            if (ZalvanoPlayerData.instance.Violet < ZalvanoDefineScriptableObject.instance.gachaCost) {
                // canTouch is set first because OnClickCloseBtn returns without acting while it is
                // false; no draw starts.
                canTouch = true;
                OnClickCloseBtn();
                return;
            }
        }

        Timing.RunCoroutine(OnStartSetupChestData());
    }

    /// <summary>
    /// <para> 아레아 데이터 및 확률 가져옴. </para>
    /// <para> Chest_id => Chest_group에 으로 연결됨 1:n. </para>
    /// <para> 1일시 유니크, 2이상일 시 리스트. </para>
    /// </summary>
    IEnumerator<float> OnStartSetupChestData() {
        animatorImageLvup.gameObject.SetActive(false);
        // Table 로딩.
        if (chestTable == null) {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ChestTable>("chest")));
            chestTable = TableManager.instance.GetLoadedTable<ChestTable>("chest");
        }
        if (itemTable == null) {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ItemTable>("item")));
            itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item");
        }

        List<ChestData> chestList = null;
        bool protectReset = false;
        // 튜토리얼 일 시 보호 리스트에서 가져옴. || 보호 횟수 이상일 시 보호 리스트에서 가져옴.
        if (isTutorial) {
            chestList = chestTable.GetChestGroupProtectList(groupId);
        } else if ((ZalvanoPlayerData.instance.GetChestConutByGroup(groupId) + 1) >= ZalvanoDefineScriptableObject.instance.chestCountProtect) {
            // Reached when count + 1 >= chestCountProtect, the +1 being the draw in progress: with
            // chestCountProtect 10 and 9 earlier draws, 10 >= 10 picks the protect list and passes
            // protectReset as true to UpdateChestConutByGroup.
            chestList = chestTable.GetChestGroupProtectList(groupId);
            protectReset = true;
        } else {
            chestList = chestTable.GetChestGroupList(groupId);
            protectReset = false;
        }

        // 확률 계산.
        int i = 0;
        int nowWeight = 0;
        int totalWeight = 0;
        for (i = 0; i < chestList.Count; ++i) {
            totalWeight += chestList[i].weight;
        }
        // Random.Range with int arguments excludes the upper bound, so randNum lies in
        // 1..totalWeight and the first entry whose running weight reaches it wins: weights 10, 30,
        // 60 with randNum 35 pick the second, since 10 < 35 <= 40.
        int randNum = Random.Range(1, totalWeight + 1);
        for (i = 0; i < chestList.Count; ++i) {
            nowWeight += chestList[i].weight;
            if (nowWeight >= randNum) {
                targetChestData = chestList[i];
                break;
            }
        }
        ZalvanoAnalyticsManager.LogGetChest(targetChestData.itemId.ToString());

        // 기존 저장된 데이터에 적용 및 PlayerPrefs 저장.
        if (isTutorial) {
            // Clearing isTutorial makes any later draw from this UI charge the cost.
            isTutorial = false;
            OpenRating = true;
            // 1회 튜토리얼.
        } else {
            ZalvanoPlayerData.instance.Violet -= ZalvanoDefineScriptableObject.instance.gachaCost;
        }
        ZalvanoPlayerData.instance.AddItemCount(targetChestData.itemId, targetChestData.count);
        // Every draw also grants extraItemIdAmount of extraItemId, shown by extraItemMsg.
        ZalvanoPlayerData.instance.AddItemCount(extraItemId, extraItemIdAmount);
        TipManager.instance.CheckPartnerCardState();
        // The group counter and inventory are saved before any animation plays, so the reward is
        // already stored while the reveal runs.
        ZalvanoPlayerData.instance.UpdateChestConutByGroup(groupId, 1, protectReset);
        ZalvanoPlayerData.SaveToPlayerPrefs(true);

        ActiveUI();
        yield return Timing.WaitForSeconds(0.1f); // 튜토리얼 보상UI 대기시간

        Timing.RunCoroutine(OnStartLoadRewardLayout());
    }

    private void ActiveUI() {
        canTouch = true;
        aura1.sprite = auras[chestNowRank];
        aura2.sprite = auras[chestNowRank];
        if (targetChestData.count > 1) {
            rewardName.text = string.Format("{0} X {1}", itemTable.dicTableData[targetChestData.itemId].name, targetChestData.count);
        } else {
            rewardName.text = itemTable.dicTableData[targetChestData.itemId].name;
        }
        extraItemMsg.text = string.Format("+{0}x{1}", itemTable.dicTableData[extraItemId].name, extraItemIdAmount.ToString()); // randombox key
        for (int i = 0; i < stars.Length; ++i) {
            // Star i is shown when i <= rank - 1, so a rank 3 entry lights stars 0, 1 and 2.
            if (targetChestData.rank - 1 < i) {
                stars[i].SetActive(false);
            } else {
                stars[i].SetActive(true);
            }
        }

        // The again button is disabled after the tutorial draw or when Violet no longer covers
        // another draw.
        if (OpenRating || ZalvanoPlayerData.instance.Violet < ZalvanoDefineScriptableObject.instance.gachaCost) {
            gharaAgainBtn.interactable = false;
        }

        chest_layout1.gameObject.SetActive(true);
        chestMobAnimator.Play(HASH_CHEST_MOB_SHOW[chestNowRank]);
        touch.SetActive(true);
    }

    /// <summary>
    /// Called by the level-up animation event; moves to the next rank's aura and show animation and
    /// re-enables tapping for the next stage.
    /// </summary>
    public void ChestLevelUP() {
        chestNowRank++;
        aura1.sprite = auras[chestNowRank];
        aura2.sprite = auras[chestNowRank];
        chestMobAnimator.Play(HASH_CHEST_MOB_SHOW[chestNowRank]);

        if (chestNowRank > 0) {
            animatorImageLvup.gameObject.SetActive(true);
            animatorImageLvup.SetTrigger(HASH_TRIGGER_IMAGE_LVUP);
        }

        touch.SetActive(true);
        canTouch = true;
    }

    /// <summary>
    /// 보상아이콘 로드
    /// </summary>
    IEnumerator<float> OnStartLoadRewardLayout() {
        RewardCopyBg_partner.sprite = null;
        RewardCopyBg_weapon.sprite = null;
        string loadPath = string.Empty;

        // Destroys the icon from the previous draw so only one reward instance sits under
        // rewardPos.
        if (reward != null) {
            Destroy(reward);
        }
        loadPath = UI_BATTLE_PARTNER;
        
        LoadGameObject<Transform>(loadPath + targetChestData.prefab, (Transform icon) => {
            SpriteRenderer iconSprite = icon.GetComponent<SpriteRenderer>();
            // The icon starts at sorting order -1, below sprites with higher order;
            // StartActiveReward raises it to 2 on reveal.
            iconSprite.sortingOrder = -1;
            icon.SetParent(rewardPos, false);
            ZalvanoUtility.SetAllGameObjectLayer(icon.gameObject, rewardPos.gameObject.layer);
            PartnerAnimController ac = icon.GetComponent<PartnerAnimController>();
            float[] scaleValue = new float[]{
                    1f / icon.localScale.x,
                    1f / icon.localScale.y
            };
            // rewardPos is scaled by the inverse of the icon's scale so the two cancel out: an
            // icon at scale 2 puts rewardPos at 0.5, for a net scale of 1. The position then
            // offsets the icon's own local position at that scale and adds the controller's
            // shopChestUiOffset.
            rewardPos.localScale = new Vector3(scaleValue[0], scaleValue[1], 1f);
            rewardPos.localPosition = new Vector3(ac.transform.localPosition.x * -scaleValue[0], ac.transform.localPosition.y * -scaleValue[1], 1f) + ac.shopChestUiOffset;

            RewardCopyBg_weapon.enabled = false;
            RewardCopyBg_partner.enabled = true;
            // RewardCopyBg_partner mirrors the icon's sprite, flip and transform as a second copy
            // of the reward.
            RewardCopyBg_partner.transform.localScale = iconSprite.transform.localScale;
            RewardCopyBg_partner.transform.localPosition = icon.localPosition;
            RewardCopyBg_partner.transform.localRotation = icon.localRotation;
            RewardCopyBg_partner.sprite = iconSprite.sprite;
            RewardCopyBg_partner.flipX = iconSprite.flipX;
            reward = icon.gameObject;
            reward.SetActive(true);
        });
        yield return Timing.WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Reached from the death animation event or the skip button; tapping stays blocked until the
    /// layout2 animation ends and ShopChestUIAnimEvent sets CanTouch again.
    /// </summary>
    public void ShowLayout2() {
        canTouch = false;
        chest_layout1.gameObject.SetActive(false);
        chest_layout2.gameObject.SetActive(true);
        chest_layout2.Play(HASH_UI_CHEST_LAYOUT2);
    }

    /// <summary>
    /// <para> 이벤트 : 2. 최종 오픈 결과 연출 </para>
    /// </summary>
    public void ActiveReward() {
        if (null != reward) {
            Timing.RunCoroutine(StartActiveReward());
        }
    }

    private IEnumerator<float> StartActiveReward() {
        SpriteRenderer iconSprite = reward.GetComponent<SpriteRenderer>();
        if (iconSprite != null) {
            if (reward.GetComponent<Animator>()) {
                reward.GetComponent<Animator>().Play(HASH_ANIM_PT_IDLE);
            }
            yield return Timing.WaitForSeconds(0.2f);
            iconSprite.sortingOrder = 2;
        }

        RewardCopyBg_partner.gameObject.SetActive(true);
        yield return Timing.WaitForOneFrame;
    }

    public void OnClickTouch() {
        if (!canTouch)
            return;
        // Clearing canTouch stops further taps from counting until CheckHitCount has run 0.2
        // seconds later.
        canTouch = false;
        chestHitCountNow++;
        chestMobAnimator.SetTrigger(HASH_IS_HIT);

        Timing.RunCoroutine(CheckHitCount());
    }

    IEnumerator<float> CheckHitCount() {
        yield return Timing.WaitForSeconds(0.2f);
        if (chestHitCountNow >= chestHitCountMax) {
            canTouch = false;
            chestHitCountNow = 0;

            // For a rank 3 entry: at chestNowRank 0 and 1, 2 > rank so the level-up animation
            // plays; at rank 2 the chest dies, so the reveal takes 9 taps. A rank 1 entry dies
            // after the first 3 taps.
            if (targetChestData.rank - 1 > chestNowRank) {
                chestMobAnimator.Play(HASH_CHEST_MOB_LV_UP[chestNowRank]);
            } else {
                chestMobAnimator.SetTrigger(HASH_IS_DIE);
            }
            touch.SetActive(false);
        } else {
            canTouch = true;
        }
    }

    public void OnClickGharaAgainBtn() {
        if (!canTouch)
            return;
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        // Resets the chest to rank 0 for the next draw; the hide animation then calls
        // HideLayout2AnimDone, which starts it.
        chestNowRank = 0;

        extraItemMsg.gameObject.SetActive(false);
        chest_layout2.SetTrigger(HASH_IS_HIDE);
    }

    public void OnClickSkipBtn() {
        chestHitCountNow = 0;
        aura1.sprite = auras[targetChestData.rank - 1];
        aura2.sprite = auras[targetChestData.rank - 1];

        ShowLayout2();
    }

    public void HideLayout2AnimDone() {
        // Checks Violet again before the next draw; if it falls short, canTouch is set so the
        // close call passes its guard.
        if (ZalvanoPlayerData.instance.Violet < ZalvanoDefineScriptableObject.instance.gachaCost) {
            canTouch = true;
            OnClickCloseBtn();
            return;
        }

        chest_layout2.gameObject.SetActive(false);
        Timing.RunCoroutine(OnStartSetupChestData());
    }

    public override void OnClickCloseBtn() {
        // Closing is ignored while canTouch is false, such as between taps and during reveal
        // animations.
        if (canTouch) {
            EventManager.instance.SendEvent(EventManager.EventID.BattlePauseEvent, true);
            SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
            if (null != reward) {
                reward.SetActive(false);
            }
            if (closeCb != null) {
                closeCb();

                // The rating tutorial starts only when a close callback is set.
                if (OpenRating) {
                    Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.RATING));
                }
            }

            base.OnClickCloseBtn();
        }
    }

    /// <summary>
    /// True when idx does not exceed the drawn rank: with rank 3, idx 3 plays the star sound and
    /// idx 4 does not.
    /// </summary>
    public bool CanPlayStarSound(int idx) {
        if (targetChestData.rank >= idx) {
            return true;
        }
        return false;
    }
}

public class ChestCountData {
    public int group;
    public int count;

    public ChestCountData(int group, int count) {
        this.group = group;
        this.count = count;
    }
}
