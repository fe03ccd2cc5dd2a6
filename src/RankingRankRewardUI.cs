/*
 * Grants the previous day's rank reward and lists it. StartSetUI walks the reward entries, applies
 * each normal one to the player data by item category, and adds a row with its icon before moving
 * on. After the last row it sends UpdateBag, enables the confirm button and checks the character
 * level tip.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 前日ランキング順位の報酬をもらう
/// </summary>
public class RankingRankRewardUI : RankingRewardUI {
    private const string RANKING_GET_REWARD_TITLE_RANK = "RANKING_GET_REWARD_TITLE_RANK";

    private RankRewardData rankRewardData;

    public void Setup(int p_rank, RankRewardData p_rankRewardData) {
        textTitle.text = string.Format(LocalizationManager.instance.GetString(RANKING_GET_REWARD_TITLE_RANK, false), p_rank);
        rankRewardData = p_rankRewardData;
        Timing.RunCoroutine(StartSetUI());
    }

    protected override IEnumerator<float> StartSetUI() {
        Dictionary<int, ItemData> itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
        for (int i = 0; i < rankRewardData.itemids.Length; i++) {
            // Only normal entries are granted or shown; entries of other types are skipped
            // entirely.
            if (rankRewardData.types[i] != DropgroupType.normal) {
                continue;
            }
            bool goNext = false;
            ItemData itemData = itemTable[rankRewardData.itemids[i]];
            switch (itemData.category) {
                // Any category without its own case, such as material or diamond, is added as an
                // item count.
                default:
                    ZalvanoPlayerData.instance.AddItemCount(itemData.id, rankRewardData.counts[i]);
                    break;
                case ItemCategory.random:
                    // value holds a dropgroup group id, so the row and icon then show the item
                    // that was rolled, not the random item.
                    itemData = ZalvanoPlayerData.instance.GetRandomItemData(itemData.value);
                    ZalvanoPlayerData.instance.AddItemCount(itemData.id, rankRewardData.counts[i]);
                    break;
                case ItemCategory.sp:
                    updateSp += rankRewardData.counts[i];
                    // The ObscuredLong is unwrapped to long, increased, and wrapped again.
                    ZalvanoPlayerData.instance.SP = (ObscuredLong)((long)ZalvanoPlayerData.instance.SP + rankRewardData.counts[i]);
                    break;
                case ItemCategory.violet:
                    ZalvanoPlayerData.instance.Violet = (ObscuredLong)((long)ZalvanoPlayerData.instance.Violet + rankRewardData.counts[i]);
                    break;
            }
            RankingRewardUnit tempUnit = Instantiate(unit);
            // The suffix is the 1-based index in two digits; for example, index 0 becomes 01.
            tempUnit.name = unit.name + (i + 1).ToString("00");
            tempUnit.gameObject.SetActive(true);
            tempUnit.transform.SetParent(content, false);
            tempUnit.textItemName.text = itemData.name;
            tempUnit.textItemCount.text = string.Format(formatCountStr, rankRewardData.counts[i]);
            ResourceManager.instance.LoadGameObject<ItemIconUI>(UI_ITEMICON, delegate (ItemIconUI icon) {
                icon.transform.SetParent(tempUnit.itemPos, false);
                icon.Setup(itemData, -1, false, true);
                goNext = true;
            });
            // This waits one frame at a time until the icon callback sets goNext, so the rows are
            // added one after another.
            while (goNext == false) {
                yield return Timing.WaitForOneFrame;
            }
        }
        EventManager.instance.SendEvent(EventManager.EventID.UpdateBag);
        yield return Timing.WaitForOneFrame;
        btnConfirm.interactable = true;
        yield return Timing.WaitForOneFrame;

        TipManager.instance.CheckCharacterLvTip();
    }
}
