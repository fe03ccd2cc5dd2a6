/*
 * Shows and applies the rewards for dismantling a weapon. Setup stores the weapon and its equip
 * data, then a coroutine grants SP and items in one pass. It creates a result row for each reward,
 * raises the update events and finally enables the confirm button. All of the work happens before
 * the coroutine's single yield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class DismantlingUI : ZalvanoUIBase
{
	public const string PATH_ASSET = "UI/ui_dismantling";

	public DismantlingUiUnit unit;
    public Transform content; 

    public Button btnConfirm; 

	#region Private 變數宣告區

	WeaponData weaponData;
	ZalvanoEquipData zalvanoEquipData;

	#endregion

	public void Setup(WeaponData p_weaponData, ZalvanoEquipData p_zalvanoEquipData)
	{
		weaponData = p_weaponData;
		zalvanoEquipData = p_zalvanoEquipData;

		Timing.RunCoroutine(StartSetUI());
	}

	IEnumerator<float> StartSetUI()
	{
		DropgroupTable dropgroupTable = TableManager.instance.GetLoadedTable<DropgroupTable>("dropgroup");
		ItemTable itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item");
		WeaponStatTable weaponStatTable = TableManager.instance.GetLoadedTable<WeaponStatTable>("weapon_stat");

		int i = 0;
		//將基礎點數1~強化等級的基礎點數加總
		int addSp = 0;
		// Sums the per-level SP from level 1 up to the equip level. Level 0 adds nothing, and
		// every level in that range must exist in the table.
		for (i = 1; i <= zalvanoEquipData.level; i++)
		{
			addSp += weaponStatTable.dicTableData[i].sp;
		}
		// Keeps 60 percent, truncated, and grants SP only when that reaches 1000: for example 2100
		// becomes 1260 and is granted, while 1500 becomes 900 and nothing is given.
		addSp = (int)(addSp * 0.6f);
		if (addSp >= 1000)
		{
			ZalvanoPlayerData.instance.SP += addSp;
			DismantlingUiUnit spUnit = Instantiate(unit);
			// The SP row takes suffix 00, and item rows start at 01.
			spUnit.gameObject.name = unit.name + "00";
			spUnit.gameObject.SetActive(true);
			spUnit.transform.SetParent(content, false);
			spUnit.SetupSp(addSp);

			EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateSp);
			TipManager.instance.CheckCharacterLvTip();
		}

		for (i = 0; i < weaponData.undoDropGroupId.Count; i++)
		{
			DismantlingUiUnit tempUnit = Instantiate(unit);
			DropgroupData dropgroupData = dropgroupTable.GetDropgroupData(weaponData.undoDropGroupId[i]);
			ItemData dropItemData = itemTable.dicTableData[dropgroupData.itemId];
			tempUnit.gameObject.name = unit.name + (i + 1).ToString("00");
			tempUnit.gameObject.SetActive(true);
			tempUnit.transform.SetParent(content, false);
			tempUnit.Setup(dropItemData, dropgroupData.count);

			ZalvanoPlayerData.instance.AddItemCount(dropgroupData.itemId, dropgroupData.count);
		}

		EventManager.instance.SendEvent(EventManager.EventID.UpdateBag);

		btnConfirm.interactable = true;

		yield return Timing.WaitForOneFrame;
	}

	public override void OnClickCloseBtn()
	{
		SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
		base.OnClickCloseBtn();
	}
}
