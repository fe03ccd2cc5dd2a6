/*
 * Drives the chest screen through its public handlers and animation-event callbacks, then checks
 * the player state left behind: violet paid, items granted, the per-group chest count and the
 * saved JSON. Each test sets Player.Violet. Where a test needs a fixed outcome, it rewrites the
 * weights on the loaded chest table's rows, which are the rows the screen reads. Item counts are
 * snapshotted with Counts before a draw and compared with Drawn afterward to find which rows came
 * out. Later draws go through Again, which replays the result layout's event order, and the last
 * test reads the rates screen's rows as text.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The gacha chest and its rates.
public class ChestTests : GameTestBase {
    /// <summary>
    /// Item id whose count goes up by exactly one per draw, whatever row comes out; tests compare
    /// its count with the number of draws and show its name in the extra-item message.
    /// </summary>
    const int KEY_ITEM = 200;

    static ChestTable Chest => TableManager.instance.GetLoadedTable<ChestTable>("chest");
    static ItemTable Items => TableManager.instance.GetLoadedTable<ItemTable>("item");
    /// <summary>
    /// Violet price of one draw, read from the define asset on each use.
    /// </summary>
    static int Cost => ZalvanoDefineScriptableObject.instance.gachaCost;

    /// <summary>
    /// Counts calls to the close callback wired in OpenChest; xUnit builds a new instance per test,
    /// so it starts at zero in each.
    /// </summary>
    int closed;

    ShopChestUI OpenChest(bool tutorial, int group) {
        // The first draw happens on open, and the 0.3 s wait lets it and the screen's setup run
        // before the caller asserts.
        ShopChestUI ui = Open<ShopChestUI>("UI/ui_chest", (x) => x.Setup(tutorial, group, () => closed++));
        Seconds(0.3f);
        return ui;
    }

    /// <summary>
    /// The result layout's animation-event component; tests call its methods by hand in place of
    /// the clips firing them.
    /// </summary>
    static ShopChestUIAnimEvent Events(ShopChestUI ui) => ui.chest_layout2.GetComponent<ShopChestUIAnimEvent>();
    static ShopChestMob Mob(ShopChestUI ui) => ui.chestMobAnimator.GetComponent<ShopChestMob>();

    // the chest rows drawn since the counts were taken: one per item whose count went up
    static List<ChestData> Drawn(Dictionary<int, int> before, int group) {
        // Only rows of the group are compared, so the key item is ignored unless it is in the
        // group. An item missing from the snapshot counts as zero.
        return Chest.GetChestGroupList(group).Where(x => Player.GetItemCount(x.itemId) > (before.TryGetValue(x.itemId, out int c) ? c : 0)).ToList();
    }

    /// <summary>
    /// A copy of the dictionary, so later grants leave the snapshot unchanged.
    /// </summary>
    static Dictionary<int, int> Counts() => new Dictionary<int, int>(Player.DicItemCount);

    // leaves the group's rows with these weights (the loaded table is the one the chest reads)
    static void Weights(int group, System.Func<ChestData, int> weight) {
        foreach (ChestData x in Chest.GetChestGroupList(group)) {
            x.weight = weight(x);
        }
    }

    // draws again through the result layout: the again button, then the hide animation's event
    static void Again(ShopChestUI ui) {
        // OnAnimationEnd comes first because the again button is used once the result animation
        // has finished. The hide event then starts the next draw, and the 0.3 s wait lets it
        // settle.
        Events(ui).OnAnimationEnd();
        ui.OnClickGharaAgainBtn();
        Events(ui).OnAnimatioHideLayout2();
        Seconds(0.3f);
    }

    // a draw pays, grants and shows the reward
    [Fact]
    public void Draw_GrantsRowOfGroupAndShowsIt() {
        Player.Violet = 1000;
        Dictionary<int, int> before = Counts();

        ShopChestUI ui = OpenChest(false, 1);

        // Single: exactly one group row's item count must have risen.
        ChestData drawn = Drawn(before, 1).Single();
        string name = Items.dicTableData[drawn.itemId].name;
        Assert.Equal(1000 - Cost, (long)Player.Violet);
        Assert.Equal(drawn.count, Player.GetItemCount(drawn.itemId));
        Assert.Equal(1, Player.GetItemCount(KEY_ITEM));
        Assert.Equal(1, Player.GetChestConutByGroup(1));
        // The draw is written to PlayerPrefs at once, and the saved JSON must already hold the
        // reduced violet.
        JObject saved = JObject.Parse(PlayerPrefs.GetString("zalvano_player_data"));
        Assert.Equal(1000 - Cost, (long)saved["Violet"]);
        // The count is added only when more than one is granted, e.g. a row of 3 shows "name X 3".
        Assert.Equal(drawn.count > 1 ? name + " X " + drawn.count : name, ui.rewardName.text);
        Assert.Equal("+" + Items.dicTableData[KEY_ITEM].name + "x1", ui.extraItemMsg.text);
        // One active star per rank of the drawn row.
        Assert.Equal(drawn.rank, ui.stars.Count(x => x.activeSelf));
        Assert.True(ui.chest_layout1.gameObject.activeSelf);
        Assert.True(ui.touch.activeSelf);
        // The reward prefab is instantiated under rewardPos and named after the row's prefab
        // field; true includes inactive children.
        PartnerAnimController partner = ui.rewardPos.GetComponentInChildren<PartnerAnimController>(true);
        Assert.Equal(drawn.prefab, partner.name);
        Assert.True(ui.RewardCopyBg_partner.enabled);
    }

    [Fact]
    public void WeightedPick_DrawsByWeight() {
        Player.Violet = 1000000;
        // Two rows not marked protect; every other row, protect ones included, gets weight zero
        // and cannot come.
        List<ChestData> rows = Chest.GetChestGroupList(1).Where(x => !x.protect).Take(2).ToList();
        // only the two rows can come, 1 : 9
        Weights(1, x => x == rows[0] ? 1 : x == rows[1] ? 9 : 0);
        Dictionary<int, int> before = Counts();

        ShopChestUI ui = OpenChest(false, 1);
        // Starts at 1 because opening already drew once, giving 200 draws in all.
        for (int i = 1; i < 200; i++) {
            Again(ui);
        }

        // Draws per row are the rise in its item count divided by the row's count.
        int light = (Player.GetItemCount(rows[0].itemId) - (before.TryGetValue(rows[0].itemId, out int a) ? a : 0)) / rows[0].count;
        int heavy = (Player.GetItemCount(rows[1].itemId) - (before.TryGetValue(rows[1].itemId, out int b) ? b : 0)) / rows[1].count;
        Assert.Equal(200, light + heavy);
        // Expected light draws are 200 × 1/10 = 20; the 5–45 band leaves room for random spread.
        Assert.InRange(light, 5, 45);
        Assert.Equal(200, Player.GetItemCount(KEY_ITEM));
    }

    [Fact]
    public void ProtectCounter_DrawsProtectListAndStartsAgain() {
        int protect = ZalvanoDefineScriptableObject.instance.chestCountProtect;
        Player.Violet = 1000000;
        // Starting two short of the threshold, the first draw brings the count to protect - 1 with
        // a plain row. The second reaches the threshold, draws from the protect list and resets
        // the count to 0, and the third starts again at 1.
        Player.UpdateChestConutByGroup(1, protect - 2, false);
        // the protect rows rarely come on a plain draw
        Weights(1, x => x.protect ? 1 : 100000);
        Dictionary<int, int> before = Counts();

        ShopChestUI ui = OpenChest(false, 1);
        Assert.Equal(protect - 1, Player.GetChestConutByGroup(1));
        Assert.DoesNotContain(Drawn(before, 1), x => x.protect);

        before = Counts();
        Again(ui);
        Assert.True(Drawn(before, 1).Single().protect);
        Assert.Equal(0, Player.GetChestConutByGroup(1));

        before = Counts();
        Again(ui);
        Assert.False(Drawn(before, 1).Single().protect);
        Assert.Equal(1, Player.GetChestConutByGroup(1));
    }

    [Fact]
    public void TutorialDraw_UsesProtectListForFree() {
        Player.Violet = 1000;
        // With plain rows weighted 100000 to 1, a protect row coming out shows the tutorial draws
        // from the protect list and not by weight.
        Weights(1, x => x.protect ? 1 : 100000);
        Dictionary<int, int> before = Counts();

        ShopChestUI ui = OpenChest(true, 1);

        Assert.True(Drawn(before, 1).Single().protect);
        // Violet is unchanged because the tutorial draw is free, and in tutorial the skip button
        // is hidden and again is disabled.
        Assert.Equal(1000, (long)Player.Violet);
        Assert.False(ui.btnSkip.gameObject.activeSelf);
        Assert.False(ui.gharaAgainBtn.interactable);
    }

    // three taps level the chest up to the drawn rank, then it dies
    [Fact]
    public void Hits_LevelUpToDrawnRankThenShowResult() {
        Player.Violet = 1000;
        // A rank-3 row with a count above one, so the reward name takes the " X count" form.
        ChestData three = Chest.GetChestGroupList(1).First(x => x.rank == 3 && x.count > 1);
        Weights(1, x => x == three ? 1 : 0);
        ShopChestUI ui = OpenChest(false, 1);
        Animator mob = ui.chestMobAnimator;
        Assert.Equal(Items.dicTableData[three.itemId].name + " X " + three.count, ui.rewardName.text);

        // Each of the two level-ups here takes five taps with waits between. Touch is still active
        // after four taps, and after the fifth it is off while the LV(n)_lvup clip plays.
        for (int level = 0; level < 2; level++) {
            ui.OnClickTouch();
            ui.OnClickTouch();
            Seconds(0.25f);
            ui.OnClickTouch();
            ui.OnClickTouch();
            Seconds(0.25f);
            Assert.True(ui.touch.activeSelf);
            ui.OnClickTouch();
            Seconds(0.25f);
            Assert.False(ui.touch.activeSelf);
            // The animator stub records each call as text; Play entries carry the state hash.
            Assert.Equal("Play:" + Animator.StringToHash("anim_chestShop_LV" + (level + 1) + "_lvup"), mob.calls.Last());

            // Ending the level-up clip by hand sets both auras to the next level's sprite and
            // plays that level's show clip. Level 0 leads to auras[1] and LV2_show, level 1 to
            // auras[2] and LV3_show.
            Mob(ui).OnAnimLevelUpEnd();
            Assert.Same(ui.auras[level + 1], ui.aura1.sprite);
            Assert.Same(ui.auras[level + 1], ui.aura2.sprite);
            Assert.Equal("Play:" + Animator.StringToHash("anim_chestShop_LV" + (level + 2) + "_show"), mob.calls.Last());
            Assert.True(ui.animatorImageLvup.gameObject.activeSelf);
            Assert.True(ui.touch.activeSelf);
        }
        // At level 3, the drawn rank, three more taps set the isDie trigger in place of another
        // level-up.
        for (int i = 0; i < 3; i++) {
            ui.OnClickTouch();
            Seconds(0.25f);
        }
        Assert.Equal("SetTrigger:" + Animator.StringToHash("isDie"), mob.calls.Last());

        // When the die clip ends, the chest layout gives way to the result layout.
        Mob(ui).OnAnimLevelDieEnd();
        Assert.False(ui.chest_layout1.gameObject.activeSelf);
        Assert.True(ui.chest_layout2.gameObject.activeSelf);
    }

    [Fact]
    public void Skip_AndResultLayoutEvents() {
        Player.Violet = 1000;
        ChestData three = Chest.GetChestGroupList(1).First(x => x.rank == 3);
        Weights(1, x => x == three ? 1 : 0);
        ShopChestUI ui = OpenChest(false, 1);

        // Skip goes straight to the drawn rank: for rank 3 both auras become auras[2] and the
        // result layout shows at once.
        ui.OnClickSkipBtn();
        Assert.Same(ui.auras[2], ui.aura1.sprite);
        Assert.True(ui.chest_layout2.gameObject.activeSelf);
        Assert.False(ui.chest_layout1.gameObject.activeSelf);

        // OnAnimationShowReward brings up the reward's backdrop copy and puts the reward sprite at
        // sorting order 2.
        Events(ui).OnAnimationShowReward();
        Seconds(0.3f);
        Assert.True(ui.RewardCopyBg_partner.gameObject.activeSelf);
        Assert.Equal(2, ui.rewardPos.GetComponentInChildren<SpriteRenderer>(true).sortingOrder);

        Assert.False(ui.extraItemMsg.gameObject.activeSelf);
        Events(ui).OnAnimationEnd();
        Assert.True(ui.extraItemMsg.gameObject.activeSelf);

        // Cleared so only the star sounds below are counted.
        MasterAudio.PlayedSounds.Clear();
        // Five star-sound events for a rank-3 reward must play the star sound three times.
        for (int idx = 1; idx <= 5; idx++) {
            Events(ui).OnAnimPlayStarsSound(idx);
        }
        Assert.Equal(3, MasterAudio.PlayedSounds.Count(x => x.Key == "Chest_star"));
    }

    // again draws after the hide animation, or closes when violet is short
    [Fact]
    public void Again_DrawsAgainOrClosesWhenVioletShort() {
        // Enough for two draws with 10 left over: opening draws once, again draws a second time,
        // and a third is then unaffordable.
        Player.Violet = 2 * Cost + 10;
        ShopChestUI ui = OpenChest(false, 1);
        Assert.True(ui.gharaAgainBtn.interactable);

        Events(ui).OnAnimationEnd();
        ui.OnClickGharaAgainBtn();
        Assert.False(ui.extraItemMsg.gameObject.activeSelf);
        // The again button first hides the result layout through its isHide trigger; the draw
        // waits for the hide event.
        Assert.Equal("SetTrigger:" + Animator.StringToHash("isHide"), ui.chest_layout2.calls.Last());
        Events(ui).OnAnimatioHideLayout2();
        Seconds(0.3f);

        // 2 × Cost + 10 less two draws leaves 10, below Cost, so the again button is disabled.
        Assert.Equal(10, (long)Player.Violet);
        Assert.Equal(2, Player.GetChestConutByGroup(1));
        Assert.Equal(2, Player.GetItemCount(KEY_ITEM));
        Assert.False(ui.gharaAgainBtn.interactable);

        // With too little violet, the hide event closes the screen in place of drawing: closed
        // becomes 1, the object is destroyed, and nothing is paid or counted.
        Events(ui).OnAnimationEnd();
        Events(ui).OnAnimatioHideLayout2();
        Seconds(1);
        Assert.Equal(1, closed);
        // Unity's overloaded == makes a destroyed object compare equal to null.
        Assert.True(ui == null);
        Assert.Equal(10, (long)Player.Violet);
        Assert.Equal(2, Player.GetChestConutByGroup(1));

        // opened short of violet, it closes at once and draws nothing
        ui = OpenChest(false, 1);
        Seconds(1);
        Assert.Equal(2, closed);
        Assert.True(ui == null);
        Assert.Equal(10, (long)Player.Violet);
        Assert.Equal(2, Player.GetChestConutByGroup(1));
    }

    [Fact]
    public void Close_PausesBattleCallsBackAndStartsRatingAfterTutorial() {
        List<object[]> pause = new List<object[]>();
        // Records the arguments of each BattlePauseEvent.
        EventManager.instance.RegisterEvent(EventManager.EventID.BattlePauseEvent, (args) => pause.Add(args));
        ShopChestUI ui = OpenChest(true, 1);

        // Right after a tap, close does nothing yet: no pause event is sent and no callback runs.
        ui.OnClickTouch();
        ui.OnClickCloseBtn();
        Assert.Empty(pause);
        Assert.Equal(0, closed);

        // After 0.25 s the same close sends one pause event with true first and calls the close
        // callback once.
        Seconds(0.25f);
        ui.OnClickCloseBtn();
        Assert.True((bool)pause.Single()[0]);
        Assert.Equal(1, closed);
        // Closing a tutorial chest leaves a tutorial in progress.
        Assert.True(TutorialManager.instance.IsDoingTutorial());
        Seconds(1);
        Assert.True(ui == null);
    }

    // the rates screen's rows as "title|name|percent"
    static List<string> RateTexts(int group) {
        // Waits 10 frames for the grid to fill; rows with no name or percent read "title||".
        ChestProportionUI ui = Open<ChestProportionUI>("UI/ui_chestProportion", (x) => x.Setup(group));
        Frames(10);
        return ui.grid.GetComponentsInChildren<ChestProportionUIItem>()
            .Select(x => x.textTitle.text + "|" + x.textItemName.text + "|" + x.textPercent.text).ToList();
    }

    // the rates screen; group 1 weighs 1050 in all (rank 3: 28.57% shows 29)
    [Fact]
    public void Rates_ListsRankSharesRecordProtectListAndItemRates() {
        // Sets the group's count to 4, so the record row shows 4.
        Player.UpdateChestConutByGroup(1, 4, false);
        List<string> texts = RateTexts(1);
        string card = L("PROPORTION_CARD_TITLE");

        Assert.Equal(L("PROPORTION_CHEST_RATE_TITLE") + "||", texts[0]);
        // Rank rows run from 5 down to 2, each with a whole-percent share after the card title
        // formatted with the rank.
        Assert.Equal(new[] { 5, 4, 3, 2 }.Zip(new[] { 10, 14, 29, 48 }, (rank, share) => string.Format(card, rank) + " " + share + "％||"), texts.Skip(1).Take(4));
        List<ChestData> protect = Chest.GetChestGroupProtectList(1);
        // The protect list's item names follow the record-count row directly, in list order.
        int record = texts.IndexOf(string.Format(L("PROPORTION_RECORD_COUNT"), 4) + "||");
        Assert.Equal(protect.Select(x => Items.dicTableData[x.itemId].name + "||"), texts.Skip(record + 1).Take(protect.Count));
        // Item rates have three decimals: 500/1050 gives 47.619 and 50/1050 gives 4.762.
        Assert.Contains("|" + Items.dicTableData[101].name + "|47.619％", texts);
        Assert.Contains("|" + Items.dicTableData[104].name + "|4.762％", texts);
        // Group 2's list opens with the limited-chest title instead.
        Assert.Equal(L("PROPORTION_LIMIT_CHEST_RATE_TITLE") + "||", RateTexts(2)[0]);
    }
}
