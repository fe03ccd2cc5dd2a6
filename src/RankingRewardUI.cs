/*
 * Grants a trial ranking reward and shows it. Setup stores the reward data and starts a coroutine.
 * The coroutine walks the reward's parallel arrays, credits each normal entry to the player data,
 * and builds one list row with an icon for each such entry. The confirm button is enabled only
 * after the loop ends, and closing reports any SP gained.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingRewardUI : ZalvanoUIBase {
    private const string RANKING_GET_REWARD_TITLE_TRIAL = "RANKING_GET_REWARD_TITLE_TRIAL";
    protected const string UI_ITEMICON = "ItemIcon/ui_itemicon";
    public Text textTitle;

    public RankingRewardUnit unit;
    public Transform content;
    public Button btnConfirm;

    /// <summary>
    /// itemids, types and counts are read at the same index, so types and counts must be at least
    /// as long as itemids.
    /// </summary>
    private PlatinumTrialRewardData trialRewardData;
    /// <summary>
    /// Running total of SP granted by this popup; it is sent with the close event only when above
    /// zero.
    /// </summary>
    protected int updateSp;
    /// <summary>
    /// Count label format; a count of 5 shows "x 5".
    /// </summary>
    protected string formatCountStr = "x {0}";

    public void Setup(PlatinumTrialRewardData p_trialRewardData) {
        textTitle.text = LocalizationManager.instance.GetString(RANKING_GET_REWARD_TITLE_TRIAL, false);
        trialRewardData = p_trialRewardData;
        Timing.RunCoroutine(StartSetUI());
    }

    protected virtual IEnumerator<float> StartSetUI() {
        Dictionary<int, ItemData> itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
        for (int i = 0; i < trialRewardData.itemids.Length; i++) {
            // A row clone is made for every entry before its type is checked, so a none entry's
            // clone is destroyed at once.
            RankingRewardUnit tempUnit = Instantiate(unit);
            switch (trialRewardData.types[i]) {
                case DropgroupType.none:
                    Destroy(tempUnit.gameObject);
                    break;
                case DropgroupType.normal: {
                        bool goNext = false;
                        // The dictionary indexer throws if the reward's item id is not in the item
                        // table.
                        ItemData itemData = itemTable[trialRewardData.itemids[i]];
                        // A random item is resolved to a concrete item from the pool in
                        // itemData.value, and that item is both credited and shown. SP and violet
                        // are added to currency totals instead of item counts.
                        switch (itemData.category) {
                            default:
                                ZalvanoPlayerData.instance.AddItemCount(itemData.id, trialRewardData.counts[i]);
                                break;
                            case ItemCategory.random:
                                itemData = ZalvanoPlayerData.instance.GetRandomItemData(itemData.value);
                                ZalvanoPlayerData.instance.AddItemCount(itemData.id, trialRewardData.counts[i]);
                                break;
                            case ItemCategory.sp:
                                updateSp += trialRewardData.counts[i];
                                // SP is an obscured value, so it is read as long, incremented and
                                // wrapped back.
                                ZalvanoPlayerData.instance.SP = (ObscuredLong)((long)ZalvanoPlayerData.instance.SP + trialRewardData.counts[i]);
                                break;
                            case ItemCategory.violet:
                                ZalvanoPlayerData.instance.Violet = (ObscuredLong)((long)ZalvanoPlayerData.instance.Violet + trialRewardData.counts[i]);
                                break;
                        }
                        // The suffix is one-based and zero-padded, so index 0 gives "01".
                        tempUnit.name = unit.name + (i + 1).ToString("00");
                        tempUnit.gameObject.SetActive(true);
                        tempUnit.transform.SetParent(content, false);
                        tempUnit.textItemName.text = itemData.name;
                        tempUnit.textItemCount.text = string.Format(formatCountStr, trialRewardData.counts[i]);
                        // The icon loads asynchronously; the callback parents it into this row,
                        // sets it up and raises goNext.
                        ResourceManager.instance.LoadGameObject<ItemIconUI>(UI_ITEMICON, delegate (ItemIconUI icon) {
                            icon.transform.SetParent(tempUnit.itemPos, false);
                            icon.Setup(itemData, -1, false, true);
                            goNext = true;
                        });
                        // Waiting here loads the icons one at a time in row order, and each row is
                        // finished before the next reward is granted.
                        while (goNext == false) {
                            yield return Timing.WaitForOneFrame;
                        }
                        break;
                    }
            }
        }
        // Runs once after all entries are processed: marks today's treasure as opened and
        // refreshes the bag.
        ZalvanoPlayerData.instance.AlreadyOpenTodayTreasure = true;
        EventManager.instance.SendEvent(EventManager.EventID.UpdateBag);
        yield return Timing.WaitForOneFrame;
        // Enabled only after every entry has been granted and shown.
        btnConfirm.interactable = true;
        yield return Timing.WaitForOneFrame;

        TipManager.instance.CheckCharacterLvTip();
    }

    public override void OnClickCloseBtn() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();

        // Only SP rewards trigger the home top refresh, which carries the total gained.
        if (updateSp > 0) {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiHomeTopOfflineRewardUpdateSp, updateSp);
        }
    }
}
