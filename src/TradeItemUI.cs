/*
 * Shows one trade offer. Setup reads the weapon and item tables, shows the target weapon or item,
 * and fills up to three cost slots with held and needed counts. OnClickItem opens a cost popup. If
 * the player holds enough of every cost, it asks for confirmation; on confirm it grants the
 * target, deducts item costs, refreshes the labels, calls the owner's update callback, saves
 * player data and shows the reward popup. Otherwise it shows a not-enough message. The tables are
 * read in Setup, so Setup must run before a click or UpdateCount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TradeItemUI : MonoBehaviour
{
    public WeaponIconUI targetWeaponIconUI;

    public ItemIconUI targetItemIconUI;

    public DescriptionItemIconUI[] listItemIconUI;

    public Text[] listTextCount;

    /// <summary>
    /// FORMAT_COUNT is used when the held amount covers the cost, and FORMAT_COUNT_NO_ITEM when it
    /// falls short.
    /// </summary>
    private const string FORMAT_COUNT = "<color=#ffdd7f>{0}</color>/{1}";
    private const string FORMAT_COUNT_NO_ITEM = "<color=#FF96BAFF>{0}</color>/{1}";
    private const string FORMAT_ITEMNAME = "<color=#ffdd7f>{0}</color>";
    private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

    private Dictionary<int, WeaponData> weaponTable;
    /// <summary>
    /// itemTable is static, so it is shared by all instances and reassigned by every Setup.
    /// </summary>
    private static Dictionary<int, ItemData> itemTable;
    private ExchangeData exchangeData;
    private TradeUI.UpdateTrandeItemCount updateTrandeItem;

    public void Setup(ExchangeData data, TradeUI.UpdateTrandeItemCount updateTrandeItem)
    {
        weaponTable = TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData;
        itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
        exchangeData = data;
        this.updateTrandeItem = updateTrandeItem;

        switch(exchangeData.type)
        {
            case ExchangeType.weapon:
                targetWeaponIconUI.Setup(weaponTable[exchangeData.itemid],0, true, false, false, false);
                targetWeaponIconUI.gameObject.SetActive(true);
                break;
            case ExchangeType.item:
                targetItemIconUI.Setup(itemTable[exchangeData.itemid], -1, true, false);
                targetItemIconUI.gameObject.SetActive(true);
                break;
            default:
                // An unknown type logs an error and returns before the counts are filled and
                // before this object is activated.
                Debug.LogError("可交換道具類型錯誤: type=" + exchangeData.type);
                return;
        }

        UpdateCount();
        gameObject.SetActive(true);
    }

    private void SetupItemIcon(int index, ExchangeType type, int itemid, int count)
    {
        // A slot is skipped when its type is none, its id is -1 or its count is -1; its icon and
        // label are left unchanged.
        if (type == ExchangeType.none || itemid == -1 || count == -1) return;

        ItemData item = itemTable[itemid];
        int itemHas = ZalvanoPlayerData.instance.GetItemCount(itemid);
        listItemIconUI[index].Setup(item, -1, true, false);
        Text label = listTextCount[index];

        // Example: holding 7 with a cost of 5 uses FORMAT_COUNT, giving 7/5; holding 3 uses the
        // short format, giving 3/5.
        if (itemHas >= count)
        {
            label.text = string.Format (FORMAT_COUNT, itemHas, count);
        }
        else
        {
            label.text = string.Format(FORMAT_COUNT_NO_ITEM, itemHas, count);
        }

        label.gameObject.SetActive(true);
    }

    private bool CheckEnoughItem(ExchangeType type, int itemid, int count)
    {
        // An unused slot (type none) counts as satisfied. Any other type compares the held count
        // of itemid with the cost.
        if (type == ExchangeType.none) return true;

        return ZalvanoPlayerData.instance.GetItemCount(itemid) >= count;
    }

    private void SubItemCount(int index, ExchangeType type, int itemid, int count)
    {
        // Only item-type costs are deducted, by adding a negative count; the label then compares
        // what remains with the cost.
        if (type == ExchangeType.item)
        {
            ZalvanoPlayerData.instance.AddItemCount(itemid, -count);
            int itemHas = ZalvanoPlayerData.instance.GetItemCount(itemid);
            Text label = listTextCount[index];

            if (itemHas >= count)
            {
                label.text = string.Format(FORMAT_COUNT, itemHas, count);
            }
            else
            {
                label.text = string.Format(FORMAT_COUNT_NO_ITEM, itemHas, count);
            }
        }
    }

    public void OnClickItem()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        UIManager.instance.OpenUI<CommonCostInfoUI>("UI/ui_commonCostInfo", (ui) =>
        {
            // All three cost slots must pass before the confirm dialog is offered.
            if (CheckEnoughItem(exchangeData.type1, exchangeData.itemid1, exchangeData.count1)
                && CheckEnoughItem(exchangeData.type2, exchangeData.itemid2, exchangeData.count2)
                && CheckEnoughItem(exchangeData.type3, exchangeData.itemid3, exchangeData.count3))
            {
                string itemName = null;

                switch (exchangeData.type)
                {
                    case ExchangeType.weapon:
                        itemName = weaponTable[exchangeData.itemid].name;
                        break;
                    case ExchangeType.item:
                        itemName = itemTable[exchangeData.itemid].name;
                        break;
                    default:
                        Debug.LogError("可交換道具類型錯誤: type=" + exchangeData.type);
                        return;
                }

                string strItemName = string.Format(FORMAT_ITEMNAME, itemName);
                string msg = LocalizationManager.instance.GetString("UI_TRADE_CONFIRM", false);
                // The popup's own sound is turned off, since the click sound has already played.
                ui.playSound = false;

                ui.Setup(strItemName, msg, () =>
                {
                    List<WeaponData> listWeaponData = null;
                    List<RewardItemData> listItemData = null;

                    switch (exchangeData.type)
                    {
                        case ExchangeType.weapon:
                            // A weapon is added count times, but the reward list shows it once.
                            for (int i = 0; i < exchangeData.count; i++)
                                ZalvanoPlayerData.instance.AddWeapon(exchangeData.itemid);

                            listWeaponData = new List<WeaponData>();
                            listWeaponData.Add(weaponTable[exchangeData.itemid]);

                            break;
                        case ExchangeType.item:
                            ItemData item = itemTable[exchangeData.itemid];
                            // A random-category item is replaced by one drawn using its value, and
                            // that drawn item is both granted and listed as the reward.
                            if (item.category == ItemCategory.random)
                            {
                                item = ZalvanoPlayerData.instance.GetRandomItemData(item.value);
                            }

                            ZalvanoPlayerData.instance.AddItemCount(item.id, exchangeData.count);

                            listItemData = new List<RewardItemData>();
                            listItemData.Add(new RewardItemData(item, exchangeData.count));

                            break;
                        default:
                            Debug.LogError("可交換道具類型錯誤: type=" + exchangeData.type);
                            return;
                    }

                    // Costs are deducted after the target is granted. Slot indices 0–2 match the
                    // count labels.
                    SubItemCount(0, exchangeData.type1, exchangeData.itemid1, exchangeData.count1);
                    SubItemCount(1, exchangeData.type2, exchangeData.itemid2, exchangeData.count2);
                    SubItemCount(2, exchangeData.type3, exchangeData.itemid3, exchangeData.count3);
                    // The owner is notified so it can refresh other offers after counts have
                    // changed.
                    updateTrandeItem();

                    // save
                    ZalvanoPlayerData.SaveToPlayerPrefs(false);

                    UIManager.instance.OpenUI<GetRewardUI>("UI/ui_get_reward", (getRewardUI) =>
                    {
                        getRewardUI.Setup(listWeaponData, listItemData);
                    }, UIManager.TransferEffect.FADE, false);
                }, () => { });
            }
            else
            {
                // When a cost is short, the popup shows only the localized not-enough message,
                // with no callbacks.
                ui.Setup(LocalizationManager.instance.GetString("UI_TRADE_NO_ITEM", false), null, null, null);
            }
        }, UIManager.TransferEffect.FADE, false);
    }

    // 非交易後..重新計算顯示數量時，使用
    public void UpdateCount()
    {
        // Unlike SubItemCount, this resets each slot's icon and activates its label, using the
        // current held counts.
        SetupItemIcon(0, exchangeData.type1, exchangeData.itemid1, exchangeData.count1);
        SetupItemIcon(1, exchangeData.type2, exchangeData.itemid2, exchangeData.count2);
        SetupItemIcon(2, exchangeData.type3, exchangeData.itemid3, exchangeData.count3);
    }
}
