/*
 * Holds a player's level, experience, five equipment sets of five equipment uids each, and skill
 * rune slots, with helpers that turn stored uids into equipment records. Lookups search
 * ZalvanoPlayerData.instance.ListEquipData by uid. SetEquip and SwitchEquip change only the set
 * chosen by CurrentEquipListIndex. ZalvanoEquipData is the record type those uids point to.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 玩家角色資料
/// 避免暴力修改，封裝出Set... Get..
/// </summary>
[System.Serializable]
public class ZalvanoCharacterData
{
    // 盤面裡可使用配置數
    public const int MAX_EQUIP_SET = 5;
    // 裝備組裡有五個位置 
    public const int MAX_EQUIP_SOLT = 5;
    // 技能組裡符石的裝備數
    public const int MAX_SKILL_SOLT = 4;

    // 等級
    public int Level = 1;
    // 經驗
    public int Exp = 0;
    // 目前裝備列表
    public int CurrentEquipListIndex = 0;
    // 裝備列表(套裝)
    public long[][] equipListSet = new long[][]
    {
        new long[MAX_EQUIP_SOLT],
        new long[MAX_EQUIP_SOLT],
        new long[MAX_EQUIP_SOLT],
        new long[MAX_EQUIP_SOLT],
        new long[MAX_EQUIP_SOLT],
    };

    // 目前符石裝備列表
    public int[] CurrentSkillRuneList = new int[MAX_SKILL_SOLT];

    public int[] CurrentSkillRuneUnlockList = new int[MAX_SKILL_SOLT];

    /// <summary>
    /// Returns the inner array itself, so writes through it change equipListSet directly; an index
    /// outside 0..4 throws IndexOutOfRangeException.
    /// </summary>
    public long[] CurrentEquipList { get { return equipListSet[CurrentEquipListIndex]; } }


    /// <summary>
    /// Walks the current set in slot order and adds a blank ZalvanoEquipData wherever no record has
    /// that uid, so the list always has MAX_EQUIP_SOLT entries and index i matches slot i.
    /// </summary>
    public List<ZalvanoEquipData> GetEquipDataList()
    {
        List<ZalvanoEquipData> equipList = new List<ZalvanoEquipData>(); 
        for (int i = 0; i < CurrentEquipList.Length; i++)
        {
            long uid = CurrentEquipList[i];
            ZalvanoEquipData equipData = ZalvanoPlayerData.instance.ListEquipData.Find((item) => { return item.uid == uid; });
            if(equipData != null)
                equipList.Add(equipData);
            else
                equipList.Add(new ZalvanoEquipData());

        }
        return equipList;
    }
    /// <summary>
    /// Flattens all five sets into one list of 25 entries, with the same blank fill-in; set j, slot
    /// i lands at index j*5+i, for example set 2, slot 3 at index 13.
    /// </summary>
    public List<ZalvanoEquipData> GetAllSetEquipDataList()
    {
        List<ZalvanoEquipData> equipList = new List<ZalvanoEquipData>();
        for (int j = 0; j < equipListSet.Length; j++)
            for (int i = 0; i < equipListSet[j].Length; i++)
            {

                long uid = equipListSet[j][i];
                ZalvanoEquipData equipData = ZalvanoPlayerData.instance.ListEquipData.Find((item) => { return item.uid == uid; });
                if (equipData != null)
                    equipList.Add(equipData);
                else
                    equipList.Add(new ZalvanoEquipData());

            }


        return equipList;
    }

    public ZalvanoEquipData GetEquipData(int index)
    {

        // An out-of-range index gives null instead of throwing; a valid one rebuilds the whole
        // list just to pick one entry.
        if (index >= 0 && index < MAX_EQUIP_SOLT)
        {
            return GetEquipDataList()[index];
        }
        return null;
    }
    public void SetEquip(int slot, long uid)
    {
        // A uid may sit in only one slot of the current set. Moving a uid from slot 1 to slot 3
        // clears slot 1 to 0, then fills slot 3. The slot argument is not range-checked.
        int oldslot = System.Array.FindIndex(CurrentEquipList, (x) => { return x == uid; });

        if (oldslot != -1)
        {
            CurrentEquipList[oldslot] = 0;
        }

        CurrentEquipList[slot] = uid;

    }
    public void SwitchEquip(int oldslot, int slot, long uid)
    {

        // Puts uid in oldslot and oldslot's earlier uid in slot; whatever slot held before is
        // overwritten.
        long oldUid = CurrentEquipList[oldslot];

        CurrentEquipList[oldslot] = uid;
        CurrentEquipList[slot] = oldUid;


    }


}


[System.Serializable]
public class ZalvanoEquipData
{
    public long uid;
    public int id;
    public int level;
    public int exp;

    public ZalvanoEquipData() { }
    public ZalvanoEquipData(int id, int level)
    {
        // The uid is the current UTC tick count in 100-nanosecond units; the empty constructor
        // leaves uid at 0, the same value SetEquip writes into a cleared slot.
        uid = System.DateTime.UtcNow.Ticks;
        this.id = id;
        this.level = level;
    }
}
