/*
 * Shows one reward tier. Setup sets the localized tier name, starts an asynchronous load of the
 * tier icon, and then LoadRewards builds an item icon and a count label for each reward slot. Item
 * ids, counts, icon positions and count labels are all read at the same slot index.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingTrialRuleUnit : MonoBehaviour
{
    private PlatinumTrialRewardData trialRewardData;

    public Text textTreasureName;

    public Image imageTreasure;

    public Transform[] imgRewardPos = new Transform[3];

    public Text[] textRewardCount = new Text[3];

    private readonly string PATH_TREASURE_TITLE = "RankingTreasure/";

    public void Setup(PlatinumTrialRewardData p_trialRewardData)
    {
        trialRewardData = p_trialRewardData;

        textTreasureName.text = LocalizationManager.instance.GetString(trialRewardData.name, false);

        // The icon path is the folder prefix plus the table's icon name. A null result leaves the
        // image unchanged.
        ResourceManager.instance.Load(PATH_TREASURE_TITLE + trialRewardData.icon, (obj) =>
        {
            if (obj != null)
            {
                Texture2D tex = obj as Texture2D;
                imageTreasure.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                imageTreasure.color = Color.white;
            }
        });

        LoadRewards();
    }

    public void LoadRewards()
    {
        int idx = 0;
        var itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;

        string count = "x {0}";

        // Slot idx reads itemids[idx], counts[idx], imgRewardPos[idx] and textRewardCount[idx], so
        // all four must be at least as long as itemids.
        for (idx = 0; idx < trialRewardData.itemids.Length; idx++)
        {
            // An id of -1 marks an empty slot; its position and count label are left untouched.
            if (trialRewardData.itemids[idx] == -1)
            {
                continue;
            }

            Transform parent = imgRewardPos[idx];
            ItemData itemData = itemTable[trialRewardData.itemids[idx]];

            textRewardCount[idx].text = string.Format(count, trialRewardData.counts[idx]);

            // Items whose category comes before diamond in the enum are shown at 70% scale; the
            // rest keep their full size.
            bool needResize = itemData.category < ItemCategory.diamond;

            // An empty object is created under the slot position, and the DescriptionItemIconUI
            // added to it draws the item icon.
            GameObject item = new GameObject("item" + idx);
            item.transform.SetParent(parent, false);
            var ui = item.AddComponent<DescriptionItemIconUI>();
            ui.Setup(itemData, -1, true, false);

            if (needResize )
            {
                item.transform.localScale = new Vector2(0.7f, 0.7f);
            }
        }
    }
}
