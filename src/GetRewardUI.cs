/*
 * A reward popup that lists weapons first and then items, one row per entry, each row cloned from
 * a template unit with its icon loaded into the row. RewardItemData copies an ItemData and adds a
 * count. Setup plays a sound and starts a coroutine that builds rows one at a time. The coroutine
 * waits for each icon's load callback before creating the next row, so rows keep list order.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class RewardItemData : ItemData {

    public int count;

    /// <summary>
    /// Only the fields listed here are copied from the source item.
    /// </summary>
    public RewardItemData(ItemData itemData, int count) {
        this.id = itemData.id;
        this.name = itemData.name;
        this.star = itemData.star;
        this.category = itemData.category;
        this.icon = itemData.icon;
        this.value = itemData.value;
        this.des = itemData.des;
        this.count = count;
    }

}

public class GetRewardUI : ZalvanoUIBase {

    public const string PATH_ASSET = "UI/ui_get_reward";

    /*
     * params
     */
    private const string UI_WEAPONICON = "WeaponIcon_S/ui_weaponicon_S";
    private const string UI_ITEMICON = "ItemIcon/ui_itemicon";
    /// <summary>
    /// Weapon rows always show "x 1"; an item row with count 3 shows "x 3".
    /// </summary>
    private const string formatCountStr = "x {0}";

    private const string SOUNDFX_GET_REWARD = "lvup_general2";

    /*
     * UI
     */
    public Text textTitle;			// 獲得
    /// <summary>
    /// Template row. Clones are activated explicitly, so the template itself may be left inactive.
    /// </summary>
    public RankingRewardUnit unit;
    public Transform content;

    /*
     * private
     */
    private List<WeaponData> listWeaponData;
    private List<RewardItemData> listItemData;

    public void Setup(List<WeaponData> listWeaponData, List<RewardItemData> listItemData) {
        SoundManager.instance.PlaySound(SOUNDFX_GET_REWARD);
        this.listWeaponData = listWeaponData;
        this.listItemData = listItemData;
        Timing.RunCoroutine(StartSetup());
    }

    /// <summary>
    /// A null list is skipped, so either list may be omitted.
    /// </summary>
    private IEnumerator<float> StartSetup() {
        // Shared completion flag: reset before each load and set by that load's callback.
        bool isDone = false;
        if (listWeaponData != null) {
            foreach (WeaponData weaponData in listWeaponData) {
                RankingRewardUnit tempUnit = MonoBehaviour.Instantiate(unit);
                tempUnit.gameObject.SetActive(true);
                tempUnit.transform.SetParent(content, false);
                tempUnit.textItemName.text = weaponData.name;
                tempUnit.textItemCount.text = string.Format(formatCountStr, 1);
                isDone = false;
                ResourceManager.instance.LoadGameObject<WeaponIconUI>(UI_WEAPONICON, (icon) => {
                    icon.transform.SetParent(tempUnit.itemPos, false);
                    // Level -1 hides the level badge; stars and element are shown.
                    icon.Setup(weaponData, -1, false, false, false, true);
                    isDone = true;
                });
                // Waits one frame at a time until the callback sets isDone; the next row is not
                // created before that.
                while (!isDone) {
                    yield return Timing.WaitForOneFrame;
                }
            }
        }

        if (listItemData != null) {
            foreach (RewardItemData itemData in listItemData) {
                RankingRewardUnit tempUnit = MonoBehaviour.Instantiate(unit);
                tempUnit.gameObject.SetActive(true);
                tempUnit.transform.SetParent(content, false);
                tempUnit.textItemName.text = itemData.name;
                tempUnit.textItemCount.text = string.Format(formatCountStr, itemData.count);
                isDone = false;
                ResourceManager.instance.LoadGameObject<ItemIconUI>(UI_ITEMICON, (icon) => {
                    icon.transform.SetParent(tempUnit.itemPos, false);
                    // Count -1 hides the icon's own count text, because the row shows the count.
                    icon.Setup(itemData, -1, false, true);
                    isDone = true;
                });
                while (!isDone) {
                    yield return Timing.WaitForOneFrame;
                }
            }
        }
    }

    /// <summary>
    /// Plays the click sound before the base close.
    /// </summary>
    public override void OnClickCloseBtn() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }
}
