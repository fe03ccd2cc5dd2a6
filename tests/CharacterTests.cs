/*
 * Opens character screens with a setup callback and reads their UI fields after a few frames:
 * skill runes, trade, the reward list, dismantling, offline reward, retire and continue, and
 * press-and-hold descriptions. Item, Weapon and Skill fetch rows from the loaded tables, so
 * expected names and texts follow the tables rather than literals. Where events matter, Listen is
 * called before the action and the recorded argument arrays are checked afterwards. Closed screens
 * are checked by waiting half a second and comparing the Unity object to null, which a destroyed
 * object equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Skills, trade, rewards, dismantling, offline reward, retire, descriptions.
public class CharacterTests : GameTestBase {
    // rows of the tables (see src/StreamingAssets)
    private const int WEAPON_TRADE = 2;      // fire, 3 stars, dismantles into drop groups 4 and 5
    private const int ITEM_1 = 1;            // trade materials
    private const int ITEM_2 = 2;
    private const int ITEM_3 = 3;
    private const int ITEM_RANDOM = 100;     // random item of drop group 1

    /// <summary>
    /// These lookups are made at test time, so expected names, descriptions and icons come from
    /// whatever the tables hold.
    /// </summary>
    private static ItemData Item(int id) {
        return TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData[id];
    }

    private static WeaponData Weapon(int id) {
        return TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData[id];
    }

    private static SkillData Skill(int id) {
        // Runes are rows of the skill table: skill 1's rune slot 0 shows row 2's rune name, and
        // choosing a rune swaps the skill id in the character's rune list.
        return TableManager.instance.GetLoadedTable<SkillTable>("skill").GetSkillData(id);
    }

    #region skills

    /// <summary>
    /// Sets the level, then puts id 1 in the first entry so the first skill starts with no rune
    /// chosen; the screen is read only after five frames.
    /// </summary>
    private static SkillInfoUIv2 OpenSkills(int level) {
        ZalvanoCharacterData chara = ZalvanoPlayerData.instance.GetCurrentCharacterData();
        chara.Level = level;
        chara.CurrentSkillRuneList[0] = 1;
        SkillInfoUIv2 ui = Open<SkillInfoUIv2>("UI/ui_skill_info", (s) => s.Setup());
        Frames(5);
        return ui;
    }

    [Fact]
    public void Skills_OpenSkillShowsItsRunesAndALockedSkillItsLevel() {
        SkillInfoUIv2 ui = OpenSkills(5);

        SkillInfoItemUI open = ui.listSkillInfoItemUI[0];
        Assert.Equal(Skill(1).skillname, open.textSkillName.text);
        Assert.Equal(Skill(1).skill_des, open.textSkillDes.text);
        Assert.Equal(Skill(2).rune_name, open.listTextRuneName[0].text);
        // the third rune needs level 7: locked with its level
        Assert.Equal(string.Format(LocalizationManager.instance.GetString("UI_SKILL_INFO_UNLOCK_TEXT"), 7), open.listTextRuneName[2].text);
        Assert.True(open.listBtnRune[2].imageLock.activeSelf);
        Assert.False(open.listBtnRune[2].button.interactable);
        // new open runes show a tip, locked ones none
        Assert.True(open.listBtnRune[0].imageTip.activeSelf);
        Assert.False(open.listBtnRune[2].imageTip.activeSelf);

        // the last skill opens at level 20
        SkillInfoItemUI locked = ui.listSkillInfoItemUI[3];
        Assert.False(locked.itemDesGroup.activeSelf);
        Assert.Equal(string.Format(LocalizationManager.instance.GetString("UI_SKILL_INFO_UNLOCK_TEXT"), 20), locked.textLocked.text);

        // closing checks the rune tips
        List<object[]> tips = Listen(EventManager.EventID.TipAds);
        ui.OnClickCloseBtn();
        // Exactly one TipAds event is sent, for the skill button's red tip, because the open runes
        // are still new.
        Assert.Equal(new object[] { TipManager.TipLocation.BTN_SKILL, TipManager.TipType.red, true }, tips.Single());

        SkillIconUI icon = null;
        // The next line uses icon, so the load callback must already have run when LoadGameObject
        // returns.
        ResourceManager.instance.LoadGameObject<SkillIconUI>("SkillIcon/ui_skillicon", (comp) => icon = comp);
        icon.Setup(RuneType.red);
        Assert.True(icon.imageRuneFrame.activeSelf);
        icon.OnHighlight();
        Assert.True(icon.imageRuneFrameHighlight.activeSelf);
        // Setup without a rune type hides the rune frame, and highlighting then shows the plain
        // highlight image.
        icon.Setup();
        Assert.False(icon.imageRuneFrame.activeSelf);
        icon.OnHighlight();
        Assert.True(icon.imageHighlight.activeSelf);
    }

    [Fact]
    public void Skills_RuneButtonSelectsTheRuneAndPressedAgainGoesBack() {
        List<object[]> runes = Listen(EventManager.EventID.UpdateSkillRune);
        ZalvanoCharacterData chara = ZalvanoPlayerData.instance.GetCurrentCharacterData();
        chara.Level = 14;
        // Each entry is a skill-table id. 3 is the first skill with its slot-1 blue rune, since
        // pressing that rune again gives 1. 7 is the second skill's slot-0 red rune, and pressing
        // its slot 1 gives 8. 11 shows no rune.
        chara.CurrentSkillRuneList = new[] { 3, 7, 11, 0 };
        SkillInfoUIv2 ui = Open<SkillInfoUIv2>("UI/ui_skill_info", (s) => s.Setup());
        Frames(5);
        SkillInfoItemUI item = ui.listSkillInfoItemUI[0];
        SkillInfoItemUI second = ui.listSkillInfoItemUI[1];

        // the saved runes are highlighted: blue on the first skill, red on the second; the third has none and no rune text
        Assert.Same(item.spriteRuneImageSelected[(int)RuneType.blue], item.listBtnRune[1].button.image.sprite);
        Assert.Same(item.spriteRuneImageNormal[(int)RuneType.red], item.listBtnRune[0].button.image.sprite);
        Assert.Same(second.spriteRuneImageSelected[(int)RuneType.red], second.listBtnRune[0].button.image.sprite);
        // The third skill's entry carries no rune, so its rune text is empty.
        Assert.Equal(string.Empty, ui.listSkillInfoItemUI[2].textRuneDes.text);

        // the chosen rune pressed again: the skill without a rune
        item.listBtnRune[1].OnClickBtn();
        Assert.Equal(1, chara.CurrentSkillRuneList[0]);
        // UpdateSkillRune carries the skill row now in force, here the bare skill 1.
        Assert.Same(Skill(1), runes.Last()[0]);
        // A clear color hides the rune image when no rune is chosen.
        Assert.Equal(Color.clear, item.imageRune.color);
        Assert.Equal(string.Empty, item.textRuneDes.text);
        Assert.Same(item.spriteRuneImageNormal[(int)RuneType.blue], item.listBtnRune[1].button.image.sprite);

        // another rune replaces the chosen one
        second.listBtnRune[1].OnClickBtn();
        Assert.Equal(8, chara.CurrentSkillRuneList[1]);
        Assert.Same(Skill(8), runes.Last()[0]);
        Assert.Equal(Skill(8).rune_des, second.textRuneDes.text);
        Assert.Equal(Color.white, second.imageRune.color);
        Assert.Same(second.spriteRuneImageSelected[(int)RuneType.blue], second.listBtnRune[1].button.image.sprite);
        Assert.Same(second.spriteRuneImageNormal[(int)RuneType.red], second.listBtnRune[0].button.image.sprite);
        Assert.False(second.listBtnRune[1].imageTip.activeSelf);
        // Choosing rune 8 stores 1 under its new-rune tip key, which is why its tip goes off, and
        // it also completes the rune tutorial.
        Assert.Equal(1, PlayerPrefs.GetInt(string.Format(TipManager.instance.KEY_TIP_RUNE_NEW, 8)));
        Assert.True(TutorialManager.instance.IsTutorialComplete(TutorialManager.TUTORIAL_STATE.SKILL_RUNE));
    }

    #endregion

    #region trade

    [Fact]
    public void Trade_EnoughItemsGrantTheWeaponAndTakeTheRequirements() {
        // Exactly what row one needs, so the trade leaves both counts at zero.
        ZalvanoPlayerData.instance.AddItemCount(ITEM_1, 5);
        ZalvanoPlayerData.instance.AddItemCount(ITEM_2, 2);
        TradeUI ui = Open<TradeUI>("UI/ui_trade", (s) => s.Setup());

        // row 1: weapon 2 for 5 x item 1 and 2 x item 2; row 3 also needs 2 x item 1
        TradeItemUI[] rows = ui.content.GetComponentsInChildren<TradeItemUI>();
        Assert.Equal(3, rows.Length);
        Assert.True(rows[0].targetWeaponIconUI.gameObject.activeSelf);
        // Count texts are the owned count in a color, then "/required"; this color marks enough
        // and the other one, seen after the trade, marks a shortage.
        Assert.Equal("<color=#ffdd7f>5</color>/5", rows[0].listTextCount[0].text);
        Assert.Equal("<color=#ffdd7f>2</color>/2", rows[0].listTextCount[1].text);
        // Row one has two requirements, so its third count slot stays hidden.
        Assert.False(rows[0].listTextCount[2].gameObject.activeSelf);
        Assert.True(rows[1].targetItemIconUI.gameObject.activeSelf);
        // Row three's 2 of item 1 is covered by the 5 owned.
        Assert.Equal("<color=#ffdd7f>5</color>/2", rows[2].listTextCount[1].text);

        // Pressing the row opens a CommonCostInfoUI titled with the weapon's name; only Yes
        // performs the trade.
        rows[0].OnClickItem();
        Frames(2);
        CommonCostInfoUI ask = Screens<CommonCostInfoUI>().Single();
        Assert.Equal("<color=#ffdd7f>" + Weapon(WEAPON_TRADE).name + "</color>", ask.textTitle.text);
        ask.OnClickYesBtn();
        Frames(3);

        // Single requires exactly one equip, the traded weapon.
        Assert.Equal(WEAPON_TRADE, ZalvanoPlayerData.instance.ListEquipData.Single().id);
        Assert.Equal(0, ZalvanoPlayerData.instance.GetItemCount(ITEM_1));
        Assert.Equal(0, ZalvanoPlayerData.instance.GetItemCount(ITEM_2));
        // the other rows' counts are refreshed too
        Assert.Equal("<color=#FF96BAFF>0</color>/5", rows[0].listTextCount[0].text);
        Assert.Equal("<color=#FF96BAFF>0</color>/2", rows[2].listTextCount[1].text);
        // The saved player JSON in PlayerPrefs now holds a non-empty equip list, so the trade is
        // stored and not just kept in memory.
        Assert.Contains("\"ListEquipData\":[{", PlayerPrefs.GetString("zalvano_player_data"));
        GetRewardUI reward = Screens<GetRewardUI>().Single();
        Assert.Equal(Weapon(WEAPON_TRADE).name, reward.content.GetComponentsInChildren<RankingRewardUnit>().Single().textItemName.text);
    }

    [Fact]
    public void Trade_EveryRequirementMustBeEnough() {
        // item 1 is enough for the weapon, item 2 is missing
        ZalvanoPlayerData.instance.AddItemCount(ITEM_1, 5);
        ZalvanoPlayerData.instance.AddItemCount(ITEM_3, 1);
        TradeUI ui = Open<TradeUI>("UI/ui_trade", (s) => s.Setup());
        TradeItemUI[] rows = ui.content.GetComponentsInChildren<TradeItemUI>();
        // With no item 2, row one shows the shortage color.
        Assert.Equal("<color=#FF96BAFF>0</color>/2", rows[0].listTextCount[1].text);

        rows[0].OnClickItem();
        Frames(2);
        CommonCostInfoUI msg = Screens<CommonCostInfoUI>().Single();
        // With a requirement short, the dialog's title is the no-item text, and Yes only closes
        // it: nothing is granted or taken.
        Assert.Equal(LocalizationManager.instance.GetString("UI_TRADE_NO_ITEM"), msg.textTitle.text);
        msg.OnClickYesBtn();
        Frames(2);
        Assert.Empty(ZalvanoPlayerData.instance.ListEquipData);
        Assert.Equal(5, ZalvanoPlayerData.instance.GetItemCount(ITEM_1));
        Assert.Empty(Screens<GetRewardUI>());

        // row 2 needs only item 3 (its other requirements are none); its random item turns into one of its group
        Seconds(0.5f);
        rows[1].OnClickItem();
        Frames(2);
        Screens<CommonCostInfoUI>().Single().OnClickYesBtn();
        Frames(3);
        // The random item is not kept; it is swapped for an item of the drop group named by its
        // value.
        Assert.Equal(0, ZalvanoPlayerData.instance.GetItemCount(ITEM_RANDOM));
        List<string> group = TableManager.instance.GetLoadedTable<DropgroupTable>("dropgroup").GetDropgroupDataList(Item(ITEM_RANDOM).value).Select(x => Item(x.itemId).name).ToList();
        string got = Screens<GetRewardUI>().Single().content.GetComponentsInChildren<RankingRewardUnit>().Single().textItemName.text;
        Assert.Contains(got, group);
        // The sum over items 1 to 3 starts at 5 + 0 + 1, loses the spent item 3 and gains the one
        // drawn item, giving 6, so the draw must be one of these three items.
        Assert.Equal(5 + 0 + 1 + 1 - 1, new[] { ITEM_1, ITEM_2, ITEM_3 }.Sum(x => ZalvanoPlayerData.instance.GetItemCount(x)));
    }

    #endregion

    [Fact]
    public void GetReward_ShowsARowPerRewardWithNameCountAndIcon() {
        // Setup takes the weapons and the item rewards separately; the rows list weapons first,
        // then items.
        GetRewardUI ui = Open<GetRewardUI>(GetRewardUI.PATH_ASSET, (s) => s.Setup(
            new List<WeaponData> { Weapon(WEAPON_TRADE) },
            new List<RewardItemData> { new RewardItemData(Item(ITEM_2), 4) }));
        Frames(3);

        RankingRewardUnit[] rows = ui.content.GetComponentsInChildren<RankingRewardUnit>();
        Assert.Equal(2, rows.Length);
        Assert.Equal(Weapon(WEAPON_TRADE).name, rows[0].textItemName.text);
        // A weapon row always counts one.
        Assert.Equal("x 1", rows[0].textItemCount.text);
        WeaponIconUI weaponIcon = rows[0].itemPos.GetComponentInChildren<WeaponIconUI>();
        // Weapon 2 has three stars, so its icon shows the third star.
        Assert.True(weaponIcon.imageStar3.activeSelf);
        Assert.Equal(Item(ITEM_2).name, rows[1].textItemName.text);
        Assert.Equal("x 4", rows[1].textItemCount.text);
        ItemIconUI itemIcon = rows[1].itemPos.GetComponentInChildren<ItemIconUI>();
        Assert.Equal(Item(ITEM_2).icon, itemIcon.imageIcon.name);
    }

    #region dismantling

    /// <summary>
    /// Dismantling happens during Setup: SP and items are granted before any button is pressed,
    /// which is why the tests read them right after opening.
    /// </summary>
    private static DismantlingUI Dismantle(int level) {
        ZalvanoEquipData equip = new ZalvanoEquipData(WEAPON_TRADE, level);
        DismantlingUI ui = Open<DismantlingUI>(DismantlingUI.PATH_ASSET, (s) => s.Setup(Weapon(WEAPON_TRADE), equip));
        Frames(2);
        return ui;
    }

    [Fact]
    public void Dismantling_GrantsSpAndTheUndoDropGroups() {
        List<object[]> bag = Listen(EventManager.EventID.UpdateBag);
        // weapon_stat sp of levels 1..2: 800 + 1000 = 1800, 60 % = 1080
        DismantlingUI ui = Dismantle(2);

        Assert.Equal(1080, (long)ZalvanoPlayerData.instance.SP);
        DismantlingUiUnit[] rows = ui.content.GetComponentsInChildren<DismantlingUiUnit>();
        // One SP row plus one row per undo drop group (groups 4 and 5).
        Assert.Equal(3, rows.Length);
        // The SP row writes "x" with no space and puts the amount in its name text, unlike item
        // rows.
        Assert.Equal("x1080", rows[0].textItemName.text);
        DropgroupTable dropgroup = TableManager.instance.GetLoadedTable<DropgroupTable>("dropgroup");
        DropgroupData drop = dropgroup.GetDropgroupData(Weapon(WEAPON_TRADE).undoDropGroupId[0]);
        Assert.Equal(Item(drop.itemId).name, rows[1].textItemName.text);
        Assert.Equal("x" + drop.count, rows[1].textItemCount.text);
        Assert.Equal(drop.count, ZalvanoPlayerData.instance.GetItemCount(drop.itemId));
        // Exactly one UpdateBag event for the whole dismantle.
        Assert.Single(bag);
        Assert.True(ui.btnConfirm.interactable);
    }

    [Fact]
    public void Dismantling_LessThan1000SpGrantsNoSp() {
        // level 1: 800, 60 % = 480
        DismantlingUI ui = Dismantle(1);
        // 480 is under 1000, so no SP is granted and the SP row is left out, leaving the two drop
        // rows.
        Assert.Equal(0, (long)ZalvanoPlayerData.instance.SP);
        Assert.Equal(2, ui.content.GetComponentsInChildren<DismantlingUiUnit>().Length);
        Assert.True(ui.btnConfirm.interactable);
    }

    #endregion

    [Fact]
    public void OfflineReward_ShowsSpAndLevelAndYesHandsTheSpOut() {
        List<object[]> sent = Listen(EventManager.EventID.BattleDropOutAdsSp);
        ZalvanoPlayerData.instance.TotalOfflineRewardSP = 1234;
        // 220 * 1.2 + 400 * 1.3 = 784: offline level 2
        ZalvanoPlayerData.instance.ListPartnerData.Add(new ZalvanoPartnerData(101, 2));
        ZalvanoPlayerData.instance.ListPartnerData.Add(new ZalvanoPartnerData(102, 3));
        // Level 2 is the offline level the screen shows for a total partner attack of 784.
        int atk = 784, level = 2;

        OfflineRewardUI ui = Open<OfflineRewardUI>("UI/ui_offline_reward");
        Assert.Equal("X 1234", ui.textRewardSp.text);
        Assert.Equal(string.Format(LocalizationManager.instance.GetString("OFFLINEREWARDUI_PARTNER_TOTAL_ATK"), level, atk), ui.textPartnerTotalAtk.text);

        // Yes sends BattleDropOutAdsSp with the total as a long, zeroes the stored total, then
        // closes the screen.
        ui.OnClickYesBtn();
        Seconds(0.5f);
        Assert.Equal(1234L, (long)sent.Single()[0]);
        Assert.Equal(0, (long)ZalvanoPlayerData.instance.TotalOfflineRewardSP);
        Assert.True(ui == null);
    }

    [Fact]
    public void Retire_ClosesThenSendsTheBossButtonEvent() {
        // Both handlers append to one list, so the test sees the order of the events as well as
        // that they happened.
        var order = new List<string>();
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateVioletAmountWindow, (args) => order.Add("violet " + args[0]));
        EventManager.instance.RegisterEvent(EventManager.EventID.RetireUiBossBtn, (args) => order.Add("retire"));
        RetireUI ui = Open<RetireUI>("UI/ui_retire");

        // The violet window event goes out at once with false; the boss-button event comes only
        // once the screen has closed.
        ui.OnClickRetireBtn();
        Assert.Equal(new[] { "violet False" }, order);
        Seconds(0.5f);
        Assert.True(ui == null);
        Assert.Equal(new[] { "violet False", "retire" }, order);
    }

    [Fact]
    public void Retire_ContinueCostsVioletOnce() {
        List<object[]> cont = Listen(EventManager.EventID.ContinueUiBossBtn);
        int cost = ZalvanoDefineScriptableObject.instance.continueCost;
        // One short of the cost, so the dialog's Yes button is disabled.
        ZalvanoPlayerData.instance.Violet = cost - 1;
        RetireUI ui = Open<RetireUI>("UI/ui_retire");
        ui.OnClickContinueBtn();
        Frames(2);
        CommonCostInfoUI ask = Screens<CommonCostInfoUI>().Single();
        Assert.False(ask.YesBtn.interactable);
        ask.OnClickNoBtn();
        Seconds(0.5f);

        // Cost plus 5 leaves exactly 5 after paying.
        ZalvanoPlayerData.instance.Violet = cost + 5;
        ui.OnClickContinueBtn();
        Frames(2);
        // The predicate skips a dialog that already compares equal to null, that is, one that was
        // destroyed after No.
        ask = Screens<CommonCostInfoUI>().Single(x => x != null);
        Assert.True(ask.YesBtn.interactable);
        Assert.Equal(string.Format(LocalizationManager.instance.GetString("UI_RETIRE_COST_CONFIRM"), cost), ask.textTitle.text);
        ask.OnClickYesBtn();
        Assert.Equal(5, (long)ZalvanoPlayerData.instance.Violet);
        Assert.Single(cont);

        // a second continue (the dialog opened again before the retire screen closed) costs nothing
        ui.OnClickContinueBtn();
        Frames(1);
        // Last takes the newest dialog; its Yes neither charges again nor sends a second continue
        // event.
        Screens<CommonCostInfoUI>().Last().OnClickYesBtn();
        Assert.Equal(5, (long)ZalvanoPlayerData.instance.Violet);
        Assert.Single(cont);
    }

    [Fact]
    public void Description_PressOpensNameAndTextAndReleaseClosesIt() {
        TradeUI trade = Open<TradeUI>("UI/ui_trade", (s) => s.Setup());
        TradeItemUI row = trade.content.GetComponentsInChildren<TradeItemUI>()[0];
        DescriptionItemIconUI icon = row.listItemIconUI[0];
        // The icon's position fixes where the description appears: an icon at x 0.5 puts it at
        // (0.21, 1, 0), and the weapon at x -1.2 below puts it at -0.21.
        icon.transform.position = new Vector3(0.5f, 1f, 0f);

        icon.OnPointerDown(null);
        Frames(1);
        DescriptionUI ui = Screens<DescriptionUI>().Single();
        Assert.Equal(Item(ITEM_1).name, ui.textName.text);
        Assert.Equal(Item(ITEM_1).des, ui.textDes.text);
        Assert.Equal(new Vector3(0.21f, 1f, 0f), ui.transform.position);
        // The text must give the background a height of at least 90.
        Assert.True(ui.fullInfoBg.sizeDelta.y >= 90f);
        // the icon shows the item's stars and no count
        Assert.True(icon.imageStar1.activeSelf);
        Assert.False(icon.textCount.enabled);

        // Release closes the description after half a second.
        icon.OnPointerUp(null);
        Seconds(0.5f);
        Assert.True(ui == null);

        // the trade's target weapon shows its name and the common weapon text
        DescriptionWeaponIconUI weapon = (DescriptionWeaponIconUI)row.targetWeaponIconUI;
        weapon.transform.position = new Vector3(-1.2f, 0f, 0f);
        weapon.OnPointerDown(null);
        Frames(1);
        DescriptionUI weaponUi = Screens<DescriptionUI>().Single();
        Assert.Equal(Weapon(WEAPON_TRADE).name, weaponUi.textName.text);
        Assert.Equal(LocalizationManager.instance.GetString("COMMON_MSG_WEAPON"), weaponUi.textDes.text);
        Assert.Equal(-0.21f, weaponUi.transform.position.x, 3);
        weapon.OnPointerUp(null);
        Seconds(0.5f);
        Assert.True(weaponUi == null);
    }
}
