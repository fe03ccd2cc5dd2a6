/*
 * Checks that the player's state survives a save to PlayerPrefs and a reload, that a reset clears
 * both the stored key and the live instance, and how a character's equipment slots hold weapon
 * uids. Each test works on ZalvanoPlayerData.instance, which the base class has just reset, so
 * every list starts empty and the first added weapon is at index 0.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The player's saved state and a character's equipment.
public class PlayerDataTests : GameTestBase {
    /// <summary>
    /// The PlayerPrefs key the JSON is read back from; it must be the key SaveToPlayerPrefs writes,
    /// or the first equality check fails.
    /// </summary>
    private const string KEY_PLAYER_DATA = "zalvano_player_data";
    private const int WEAPON_ID = 101;
    private const int ITEM_ID = 200;
    private const int PARTNER_ID = 502;

    [Fact]
    public void SaveToPlayerPrefs_StoresJsonThatLoadsBackToTheSameState() {
        ZalvanoPlayerData data = ZalvanoPlayerData.instance;
        data.Violet = 1200;
        data.SP = 34567;
        data.BP = 2;
        data.isClearPrologue = true;
        data.CurrentAreaID = 5;
        // 1L << 40 sets only bit 40, a value past the 32-bit range, so the JSON comparison after
        // the reload also covers a value an int could not hold.
        data.ClearMap = 1L << 40;
        data.CurrentCharacterID = CharacterID.Hugo;
        data.GetCurrentCharacterData().Level = 12;
        data.AddWeapon(WEAPON_ID);
        // ListEquipData[0] is the weapon just added, because the reset save holds no other
        // equipment; its uid goes into slot 2, which the reloaded check reads back by slot.
        data.GetCurrentCharacterData().SetEquip(2, data.ListEquipData[0].uid);
        data.AddItemCount(ITEM_ID, 7);
        data.UnlockPartner(PARTNER_ID);
        data.FirstPurchasedViolet.Add("violet_1");
        data.ListReadedStoryID.Add("story_1");
        data.RankingScores[3] = 900;
        data.UpdateChestConutByGroup(1, 4, false);

        // The test relies on the returned string being exactly the JSON stored under the key.
        string json = ZalvanoPlayerData.SaveToPlayerPrefs(true);
        Assert.Equal(json, PlayerPrefs.GetString(KEY_PLAYER_DATA));

        // stored and quit: the next instance is the one loaded from PlayerPrefs
        ZalvanoPlayerData.SaveDataAndQuit(json);
        ZalvanoPlayerData loaded = ZalvanoPlayerData.instance;

        // One quit shows SaveDataAndQuit quit once, and the next instance access builds a new
        // object from the stored JSON.
        Assert.Equal(1, Application.QuitCount);
        Assert.NotSame(data, loaded);
        // Saving the loaded instance again must give the same JSON, so every field set above
        // survived the round trip, not only the few checked one by one below.
        Assert.Equal(json, ZalvanoPlayerData.SaveToPlayerPrefs());
        Assert.Equal(1200L, (long)loaded.Violet);
        Assert.Equal(12, loaded.GetCharacterData(CharacterID.Hugo).Level);
        Assert.Equal(WEAPON_ID, loaded.GetCurrentCharacterData().GetEquipData(2).id);
        Assert.Equal(7, loaded.GetItemCount(ITEM_ID));
        Assert.Equal(4, loaded.GetChestConutByGroup(1));
    }

    [Fact]
    public void ResetPlayerPrefs_ForgetsTheState() {
        ZalvanoPlayerData.instance.Violet = 500;
        ZalvanoPlayerData.instance.isClearPrologue = true;
        ZalvanoPlayerData.SaveToPlayerPrefs(true);

        // The reset must drop the stored key and replace the live instance; the checks show the
        // fields back at their defaults instead of the saved 500 and true.
        ZalvanoPlayerData.ResetPlayerPrefs();

        Assert.False(PlayerPrefs.HasKey(KEY_PLAYER_DATA));
        Assert.Equal(0L, (long)ZalvanoPlayerData.instance.Violet);
        Assert.False(ZalvanoPlayerData.instance.isClearPrologue);
    }

    [Fact]
    public void CharacterData_SetEquipMovesAndSwitchEquipSwaps() {
        ZalvanoPlayerData data = ZalvanoPlayerData.instance;
        data.AddWeapon(WEAPON_ID);
        // Two copies of one weapon id get distinct uids, which lets the slot checks tell them
        // apart.
        data.AddWeapon(WEAPON_ID);
        long first = data.ListEquipData[0].uid;
        long second = data.ListEquipData[1].uid;
        ZalvanoCharacterData chara = data.GetCurrentCharacterData();

        chara.SetEquip(0, first);
        // Equipping an already equipped uid into another slot moves it: slot 0 becomes 0 and only
        // slot 3 holds it.
        chara.SetEquip(3, first);
        Assert.Equal(new long[] { 0, 0, 0, first, 0 }, chara.CurrentEquipList);

        chara.SetEquip(1, second);
        // With first in slot 3 and second in slot 1, the call exchanges them, leaving first in
        // slot 1 and second in slot 3.
        chara.SwitchEquip(3, 1, second);
        Assert.Equal(new long[] { 0, first, 0, second, 0 }, chara.CurrentEquipList);

        // the lists resolve uids through ListEquipData; an empty slot is a blank entry
        List<ZalvanoEquipData> list = chara.GetEquipDataList();
        Assert.Same(data.ListEquipData[0], list[1]);
        Assert.Same(data.ListEquipData[1], list[3]);
        Assert.Equal(0L, list[0].uid);
        // Only the count of GetAllSetEquipDataList is checked here: 25 entries.
        Assert.Equal(25, chara.GetAllSetEquipDataList().Count);
        Assert.Same(data.ListEquipData[1], chara.GetEquipData(3));
        // Slot indexes outside 0 to 4 give null rather than an exception.
        Assert.Null(chara.GetEquipData(-1));
        Assert.Null(chara.GetEquipData(5));
    }
}
