/*
 * Fills one rank rule row. Setup writes the trophy name and rank label, and LoadTrophy
 * instantiates the trophy prefab under trophyPos once the resource load calls back. LoadRewards
 * then builds an item icon for each filled reward slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingRuleUnit : MonoBehaviour {
    /// <summary>
    /// Assigned in Setup; LoadTrophy and LoadRewards read it, so they must run after Setup assigns
    /// it.
    /// </summary>
    RankRewardData rankRewardData;
    public Text textRank;
    public Text textTrophyName;
    public Transform trophyPos;
    private readonly string L10N_UI_RANKING_FINAL_RANK = "UI_RANKING_FINAL_RANK";

    /// <summary>
    /// Reward slots share their index with itemids, so itemids must not be longer than these
    /// arrays.
    /// </summary>
    public Transform[] imgRewardPos = new Transform[3];
    public Text[] textRewardCount = new Text[3];

    public void Setup(string trophyName, RankRewardData p_rankRewardData) {
        textTrophyName.text = trophyName;

        rankRewardData = p_rankRewardData;
        string rankStr = string.Empty;
        // Equal bounds show one number, so 1 and 1 gives "1"; otherwise 4 and 10 gives "4~10".
        if (rankRewardData.rankMin == rankRewardData.rankMax) {
            rankStr = rankRewardData.rankMax.ToString();
        } else {
            rankStr = string.Format("{0}~{1}", rankRewardData.rankMin, rankRewardData.rankMax);
        }
        textRank.text = string.Format(LocalizationManager.instance.GetString(L10N_UI_RANKING_FINAL_RANK, false), rankStr);
        LoadTrophy();
        LoadRewards();
    }
    public void LoadTrophy() {
        ResourceManager.instance.Load("RankingIcon/" + rankRewardData.icon, delegate (UnityEngine.Object obj) {
            GameObject resPrefabObj = (obj as GameObject);
            GameObject tmpGameObject = Instantiate(resPrefabObj);
            tmpGameObject.transform.SetParent(trophyPos.transform, false);
        });

    }
    public void LoadRewards() {
        int index = 0;
        Dictionary<int, ItemData> itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
        string formatCountStr = "x {0}";
        for (index = 0; index < rankRewardData.itemids.Length; index++) {
            // An id of -1 marks an empty slot, which is skipped and keeps its count text and
            // position untouched.
            if (rankRewardData.itemids[index] == -1) {
                continue;
            }
            Transform tempTarnsform = imgRewardPos[index];
            ItemData itemData = itemTable[rankRewardData.itemids[index]];
            textRewardCount[index].text = string.Format(formatCountStr, rankRewardData.counts[index].ToString());
            // Categories ordered before diamond in the enum get their icon scaled to 0.7.
            bool needResize = itemData.category < ItemCategory.diamond ? true : false;
            // The icon is a new empty object with DescriptionItemIconUI added, not a loaded
            // prefab.
            GameObject ItemIconUi = new GameObject("item" + index);
            ItemIconUi.transform.SetParent(tempTarnsform, false);
            DescriptionItemIconUI itemIconUI = ItemIconUi.AddComponent<DescriptionItemIconUI>();
            itemIconUI.Setup(itemData,-1, true, false);
            if(needResize) {
                ItemIconUi.transform.localScale = new Vector2(0.7f, 0.7f);
            }
        }
    }
}
