/*
 * Builds a list of rows that shows the drop rates of one chest group. Setup stores the group id
 * and starts a coroutine that loads the chest and item tables once per instance. The coroutine
 * then appends rows to grid in display order: per-rank percentages, the player's record count with
 * the protect-list item names, and every item of each rank with its exact share. Each row is a
 * fresh copy of the uiItem or uiItemline template made by AddUnitText or AddUnitLine. Rows are
 * only added, never removed, here.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using MovementEffects;

public class ChestProportionUI : ZalvanoUIBase {
    /// <summary>
    /// Selects which ChestProportionUIItem setter AddUnitText uses; the two DOUBLE kinds need a
    /// second string in the array.
    /// </summary>
    private enum TextType {
        TITLE,
        SMALL,
        DOUBLE_TYPE_A,
        DOUBLE_TYPE_B
    }

    private const string L10N_PROPORTION_CHEST_RATE_TITLE = "PROPORTION_CHEST_RATE_TITLE";
    private const string L10N_PROPORTION_LIMIT_CHEST_RATE_TITLE = "PROPORTION_LIMIT_CHEST_RATE_TITLE";
    private const string L10N_PROPORTION_CARD_TITLE = "PROPORTION_CARD_TITLE";
    private const string L10N_PROPORTION_RECORD_TITLE = "PROPORTION_RECORD_TITLE";
    private const string L10N_PROPORTION_RECORD_COUNT = "PROPORTION_RECORD_COUNT";
    // 레어도별 획득할 수 있는 아레아
    private const string L10N_PROPORTION_RARE_LIST_TITLE = "PROPORTION_RARE_LIST_TITLE";

    private ChestTable chestTable;
    private ItemTable itemTable;
    private int groupId;

    public GameObject grid;
    public ChestProportionUIItem uiItem;
    public GameObject uiItemline;

    Language nowLanguage;

    public void Setup(int p_groupId) {
        groupId = p_groupId;
        Timing.RunCoroutine(OnStartSetupUI());
    }
    
    IEnumerator<float> OnStartSetupUI() {
        // Table 로딩.
        if (chestTable == null) {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ChestTable>("chest")));
            chestTable = TableManager.instance.GetLoadedTable<ChestTable>("chest");
        }
        if (itemTable == null) {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ItemTable>("item")));
            itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item");
        }

        nowLanguage = LocalizationManager.instance.CurrentLanguage;

        #region 초기 세팅
        int i = 0;

        // Sum of weights over the whole group; every percentage below divides by it, so rank
        // totals and single items are shares of the same total.
        int WeightMAX = 0;
        List<ChestData> ListChestData = chestTable.GetChestGroupList(groupId);

        for(i = 0; i < ListChestData.Count; ++i) {
            WeightMAX += ListChestData[i].weight;
        }

        // Ranks shown, highest first; rateWeightArray[i] holds the rounded percentage for
        // rateArray[i].
        int[] rateArray = new int[]{5,4,3,2};
        int[] rateWeightArray = new int[rateArray.Length];

        for (i = 0; i < rateArray.Length; ++i) {
            List<ChestData> tempListChestData = new List<ChestData>();
            tempListChestData = chestTable.GetChestListByRank(groupId, rateArray[i]);
            int tWeight = 0;
            int j = 0;
            for (j = 0; j < tempListChestData.Count; ++j) {
                tWeight += tempListChestData[j].weight;
            }
            // Adding 0.005 before scaling by 100 and truncating rounds to the nearest whole
            // percent: tWeight 123 of WeightMAX 1000 gives 12.3 + 0.5 = 12.8, stored as 12, while
            // 127 gives 13.2, stored as 13.
            rateWeightArray[i] = (int)(((float)tWeight / (float)WeightMAX + 0.005f) * 100f);
        }
        #endregion
        #region 유닛셋팅 : 확률정보
        // The header text differs for limit chest groups; the glow flag draws the highlighted
        // background behind it.
        if (chestTable.IsLimitChestGroup(groupId) == true) {
            AddUnitText(TextType.TITLE, new string[] { LocalizationManager.instance.GetString(L10N_PROPORTION_LIMIT_CHEST_RATE_TITLE) }, true);
        } else {
            AddUnitText(TextType.TITLE, new string[] { LocalizationManager.instance.GetString(L10N_PROPORTION_CHEST_RATE_TITLE) }, true);
        }
        AddUnitLine();
        for (i = 0; i < rateArray.Length; ++i) {
            // Korean and Chinese_CN get a two-column row with name and percentage apart; other
            // languages get one title row with the percentage appended after a space.
            if (nowLanguage == Language.Korean || LocalizationManager.instance.CurrentLanguage == Language.Chinese_CN) {
                AddUnitText(TextType.DOUBLE_TYPE_A, new string[] { string.Format(LocalizationManager.instance.GetString(L10N_PROPORTION_CARD_TITLE), rateArray[i]), string.Format("{0}％", rateWeightArray[i]) });
            } else {
                AddUnitText(TextType.TITLE, new string[] { string.Format(LocalizationManager.instance.GetString(L10N_PROPORTION_CARD_TITLE), rateArray[i]) + string.Format(" {0}％", rateWeightArray[i]) });
            }
            
        }
        #endregion
        #region 기록
        AddUnitText(TextType.TITLE, new string[] { string.Empty });
        AddUnitText(TextType.TITLE, new string[] { string.Empty });

        yield return Timing.WaitForOneFrame;

        AddUnitText(TextType.TITLE, new string[] { LocalizationManager.instance.GetString(L10N_PROPORTION_RECORD_TITLE) }, true);
        // The record line formats the per-group chest count kept in player data, which ShopChestUI
        // raises after each draw.
        AddUnitText(TextType.SMALL, new string[] { string.Format(LocalizationManager.instance.GetString(L10N_PROPORTION_RECORD_COUNT), ZalvanoPlayerData.instance.GetChestConutByGroup(groupId)) });
        AddUnitLine();
        // Lists the name of each protect-list entry, looked up by itemId in the item table.
        List<ChestData> protectList = chestTable.GetChestGroupProtectList(groupId);
        for (i = 0; i < protectList.Count; ++i) {
            AddUnitText(TextType.TITLE, new string[] { itemTable.dicTableData[protectList[i].itemId].name });
        }
        #endregion
        #region 유닛셋팅 : 아이템
        AddUnitText(TextType.TITLE, new string[] { string.Empty });
        AddUnitText(TextType.TITLE, new string[] { string.Empty });

        yield return Timing.WaitForOneFrame;

        AddUnitText(TextType.TITLE, new string[] { LocalizationManager.instance.GetString(L10N_PROPORTION_RARE_LIST_TITLE) }, true);
        AddUnitLine();
        // Each rank's header row is added only with its first entry, so a rank with no entries
        // gets no header, only the blank spacer row after it.
        for (i = 0; i < rateArray.Length; ++i) {
            List<ChestData> tempListChestData = new List<ChestData>();
            tempListChestData = chestTable.GetChestListByRank(groupId, rateArray[i]);
            for (int j = 0; j < tempListChestData.Count; ++j) {
                if (j == 0) {
                    AddUnitText(TextType.DOUBLE_TYPE_B, new string[] { string.Format(LocalizationManager.instance.GetString(L10N_PROPORTION_CARD_TITLE), rateArray[i]), string.Empty });
                }
                // Unlike the rounded rank totals, each item shows its raw share with three
                // decimals: weight 5 of WeightMAX 400 gives 1.25, shown as 1.250.
                string data = (((float)tempListChestData[j].weight / (float)WeightMAX) * 100).ToString("#0.000");
                AddUnitText(TextType.DOUBLE_TYPE_B, new string[] { itemTable.dicTableData[tempListChestData[j].itemId].name, string.Format("{0}％", data) });
            }

            AddUnitText(TextType.TITLE, new string[] { string.Empty });

            yield return Timing.WaitForOneFrame;
        }

        #endregion
    }

    /// <summary>
    /// Adds a divider row by copying the uiItemline template; SetParent with false keeps the copy's
    /// local layout values instead of preserving its world position.
    /// </summary>
    private void AddUnitLine() {
        GameObject tempGO = Instantiate(uiItemline);
        tempGO.gameObject.SetActive(true);
        tempGO.transform.SetParent(grid.transform, false);
    }

    /// <summary>
    /// Appends one row copied from the uiItem template and fills it by kind; activeGlow only takes
    /// effect for TITLE rows, and the DOUBLE kinds read p_strs[1], so they need two strings.
    /// </summary>
    private void AddUnitText(TextType p_type, string[] p_strs, bool activeGlow = false) {
        ChestProportionUIItem tempGO = Instantiate(uiItem);
        tempGO.gameObject.SetActive(true);
        tempGO.transform.SetParent(grid.transform, false);
        switch(p_type) {
            case TextType.TITLE:
                tempGO.SetTitleText(p_strs[0], activeGlow);
                break;
            case TextType.SMALL:
                if(nowLanguage == Language.Korean || LocalizationManager.instance.CurrentLanguage == Language.Chinese_CN) {
                    tempGO.SetTitleTextSmall(p_strs[0], 22);
                } else {
                    tempGO.SetTitleTextSmall(p_strs[0], 18);
                }
                break;
            case TextType.DOUBLE_TYPE_A:
                tempGO.SetupDoubleText(p_strs[0], p_strs[1]);
                break;
            case TextType.DOUBLE_TYPE_B:
                tempGO.SetupDoubleText2(p_strs[0], p_strs[1]);
                break;
        }
    }
}
