/*
 * Drives the story-related screens end to end through the running game: story review, the dialog
 * player, the story menu, map select, Field of God, home settings and the staff roll. Each test
 * seeds ZalvanoPlayerData or PlayerPrefs, opens a screen through Open with an optional setup
 * callback, and steps frames or seconds so that layout, coroutines and close animations can run.
 * It then calls the same click handlers a player's tap would reach and checks the built child
 * units, the player data and the raised events. Two helpers find the dialog currently on screen
 * and tap through it until it destroys itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Story review, dialog, story menu, map select, Field of God, home settings, staff roll.
public class StoryTests : GameTestBase {

    /// <summary>
    /// Looks under the UI parent for the one DialogManager2 that is playing, or null when none is.
    /// SingleOrDefault throws if two dialogs are alive at once, so a test also fails when a replay
    /// stacks a second dialog.
    /// </summary>
    private static DialogManager2 PlayingDialog() {
        return UIManager.instance.UIParent.GetComponentsInChildren<DialogManager2>().SingleOrDefault();
    }

    /// <summary>
    /// Taps Next up to ten times, one frame apart, so the dialog can advance and then destroy
    /// itself. The loop ends early once the destroyed component compares equal to null under
    /// Unity's overloaded equality. The cap of ten keeps a dialog that never finishes from hanging
    /// the test.
    /// </summary>
    private static void TapThroughDialog(DialogManager2 dialog) {
        for (int i = 0; i < 10 && dialog != null; i++) {
            dialog.OnClickNext();
            Frames(1);
        }
    }

    /// <summary>
    /// Only chapters and sections the player has reached can be opened, and replaying a read
    /// section hides both review screens until the dialog ends.
    /// </summary>
    [Fact]
    public void StoryReview_ReadSectionOpensItsChapterAndReplaysTheDialog() {
        // Marks the first main dialog as read before the screen is built, so section 1 counts as
        // read and chapter 1 counts as open.
        ZalvanoPlayerData.instance.ListReadedStoryID.Add("main_1_1");
        ChapterTable chapterTable = TableManager.instance.GetLoadedTable<ChapterTable>("chapter");
        SectionTable sectionTable = TableManager.instance.GetLoadedTable<SectionTable>("section");

        StoryReviewUI ui = Open<StoryReviewUI>("UI/ui_story_review", (s) => s.Setup(ChapterTable.Tab.main));
        // Two frames let the scroll content create its chapter units before they are counted.
        Frames(2);

        // chapter 3 is not visible; chapter 1 has a read section, chapter 2 none
        StoryReviewUiUnit[] units = ui.content.GetComponentsInChildren<StoryReviewUiUnit>();
        Assert.Equal(2, units.Length);
        Assert.Equal(chapterTable.dicTableData[1].name, units[0].textTitleName.text);
        Assert.False(units[0].bannerGrey.gameObject.activeSelf);
        Assert.Equal(chapterTable.dicTableData[2].unlockText, units[1].textLocker.text);
        Assert.True(units[1].bannerGrey.gameObject.activeSelf);

        // A greyed chapter ignores the tap, so no section list opens.
        units[1].OnClickBanner();
        Frames(2);
        Assert.Empty(Screens<StoryReviewSubUI>());

        units[0].OnClickBanner();
        Frames(2);
        StoryReviewSubUI sub = Screens<StoryReviewSubUI>().Single();
        StoryReviewSubUiUnit[] rows = sub.content.GetComponentsInChildren<StoryReviewSubUiUnit>();
        SectionData read = sectionTable.dicTableData[1], unread = sectionTable.dicTableData[2];
        Assert.Equal(read.title + " " + read.name, rows[0].textTitle.text);
        Assert.Equal(unread.unlockText, rows[1].textTitle.text);
        Assert.False(rows[1].btn.interactable);

        // The unread row's button is not interactable, and calling its handler directly still
        // starts no dialog.
        rows[1].OnClickUnit();
        Frames(2);
        Assert.Null(PlayingDialog());

        rows[0].OnClickUnit();
        Frames(2);
        DialogManager2 dialog = PlayingDialog();
        Assert.NotNull(dialog);
        // While the replay plays, both the chapter list and the section list are hidden.
        Assert.False(ui.gameObject.activeSelf);
        Assert.False(sub.gameObject.activeSelf);

        // Once the dialog has run to its end, both review screens are shown again.
        TapThroughDialog(dialog);
        Assert.Null(PlayingDialog());
        Assert.True(ui.gameObject.activeSelf);
        Assert.True(sub.gameObject.activeSelf);
    }

    /// <summary>
    /// On the side-story tab a chapter counts how many of its sections the owned partner's rank
    /// opens.
    /// </summary>
    [Fact]
    public void StoryReview_SubTabOpensSectionsByThePartnersRank() {
        // Owns partner 101 at rank 2, which lies between the section requirements of rank 1 and
        // rank 3.
        ZalvanoPlayerData.instance.ListPartnerData.Add(new ZalvanoPartnerData(101, 2));
        PartnerData partner = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData[101];
        ChapterTable chapterTable = TableManager.instance.GetLoadedTable<ChapterTable>("chapter");

        StoryReviewUI ui = Open<StoryReviewUI>("UI/ui_story_review", (s) => s.Setup(ChapterTable.Tab.main));
        // Switches the tab after Setup, so the main list built first has to be replaced. The third
        // frame gives the old units time to be destroyed before counting.
        ui.OnClickTagBtn((int)ChapterTable.Tab.sub);
        Frames(3);

        // the main list is replaced by the two side chapters
        StoryReviewUiUnit[] units = ui.content.GetComponentsInChildren<StoryReviewUiUnit>();
        Assert.Equal(2, units.Length);
        Assert.True(ui.tags_active[1].activeSelf);
        Assert.False(ui.tags_active[0].activeSelf);

        // sections need rank 1 and 3: one of two is open with rank 2
        Assert.Equal(string.Format(LocalizationManager.instance.GetString("UI_STORY_REVIEW_UNLOCK_AMOUNT", true), 1, 2), units[0].textUnlockAmount.text);
        Assert.Equal(partner.name, units[0].textName.text);
        // the second chapter's partner is not owned
        Assert.Equal(chapterTable.dicTableData[5].unlockText, units[1].textLocker.text);
        // A chapter whose partner is not owned shows the locked text and leaves the name empty.
        Assert.Equal("", units[1].textName.text);
    }

    /// <summary>
    /// The dialog adds one entry per tap and, at the end, hands its id to the callback. It records
    /// the dialog as read only when the last StartDialog argument is true.
    /// </summary>
    [Fact]
    public void Dialog_ShowsLinesOneByOneInTheCurrentLanguageThenCallsBack() {
        // Switching to English makes the speaker names and lines compare against fixed English
        // strings.
        LocalizationManager.instance.SetLanguage(Language.English);
        DialogManager2 dialog = null;
        // The load callback has to run synchronously, since the next statement uses the component
        // it assigns.
        ResourceManager.instance.LoadGameObject<DialogManager2>("Dialog/DialogManager2", (comp) => dialog = comp);
        string finished = null;
        // false here means finishing this dialog must not add it to the read list (checked below).
        dialog.StartDialog("main_1_1", (id) => finished = id, false);
        Frames(1);

        DialogUItem[] shown = dialog.content.GetComponentsInChildren<DialogUItem>();
        Assert.Single(shown);
        Assert.Equal("Traveler", shown[0].textName.text);
        Assert.Equal("Where am I?", shown[0].textDialog.text);

        dialog.OnClickNext();
        Frames(1);
        shown = dialog.content.GetComponentsInChildren<DialogUItem>();
        Assert.Equal(2, shown.Length);
        // The text keeps its line break, so a multi-line entry shows as two lines.
        Assert.Equal("You're awake!\nDon't move.", shown[1].textDialog.text);
        // An entry that is no longer the newest stays white.
        Assert.Equal(Color.white, shown[0].textDialog.color);
        Assert.Null(finished);

        // The callback has not fired after the second line, and it fires once the taps go past the
        // last line.
        dialog.OnClickNext();
        dialog.OnClickNext();
        Frames(1);
        Assert.Equal("main_1_1", finished);
        // The component has been destroyed. Assert.Null would fail because the C# reference still
        // exists, so Unity's overloaded == is used instead.
        Assert.True(dialog == null);
        Assert.Empty(ZalvanoPlayerData.instance.ListReadedStoryID);

        // a first reading records the dialog as read
        ResourceManager.instance.LoadGameObject<DialogManager2>("Dialog/DialogManager2", (comp) => dialog = comp);
        dialog.StartDialog("main_1_2", (id) => finished = id, true);
        // A single tap ends this dialog, and the callback and read-list update happen inside that
        // call, with no frame stepping needed.
        dialog.OnClickNext();
        Assert.Equal("main_1_2", finished);
        Assert.Equal(new[] { "main_1_2" }, ZalvanoPlayerData.instance.ListReadedStoryID);
    }

    /// <summary>
    /// Each story menu button closes the menu and opens its own story screen.
    /// </summary>
    [Fact]
    public void StoryMenu_ButtonsCloseItAndOpenTheStoryScreens() {
        SelectStoryMenuUI menu = Open<SelectStoryMenuUI>("UI/ui_select_story_menu");
        menu.OnClickMainStory();
        // Half a second covers the menu's close before it is checked for destruction.
        Seconds(0.5f);
        Assert.True(menu == null);
        Assert.Single(Screens<StoryUI>());

        menu = Open<SelectStoryMenuUI>("UI/ui_select_story_menu");
        menu.OnClickSubStory();
        Seconds(0.5f);
        Assert.True(menu == null);
        Assert.Single(Screens<SubStoryUI>());
    }

    /// <summary>
    /// With no progress saved, the first map is new and opens straight into battle, with no
    /// question asked.
    /// </summary>
    [Fact]
    public void MapSelect_ListsMapsAndEntersTheFirstMapAtOnce() {
        MapTable mapTable = TableManager.instance.GetLoadedTable<MapTable>("map");
        MainStoryUI ui = Open<MainStoryUI>("UI/ui_main_story", (s) => s.Setup(GameDifficulty.normal));
        Frames(2);

        MainStoryUiUnit[] units = ui.content.GetComponentsInChildren<MainStoryUiUnit>();
        Assert.Equal(2, units.Length);
        MapData first = mapTable.dicTableData[1];
        Assert.Equal(string.Format(LocalizationManager.instance.GetString("UI_MAIN_STORY_TEXT_LEVEL"), first.levelMin, first.levelMax), units[0].textLevel.text);
        // Only reward slots whose item id is not -1 get an icon, so the icon count is the count of
        // real ids.
        Assert.Equal(first.itemids.Count(x => x != -1), units[0].itemCardPos.GetComponentsInChildren<ItemIconUI>().Length);
        Assert.True(units[0].objProgress[(int)MainStoryUiUnit.ClearProgress.NEW].activeSelf);
        // the second map needs map 1 cleared
        Assert.Equal(string.Format(LocalizationManager.instance.GetString("UI_MAIN_STORY_TEXT_UNLOCK"), first.name), units[1].textLocker.text);

        // no area yet: enters without asking
        units[0].OnClickBanner();
        // Steps frames until the scene change to Battle has completed.
        Frames(() => SceneManager.instance.CurrentSceneName == "Battle");
        Assert.Empty(Screens<CommonInfoUI>());
        // Entering sets both the current and the last area to the map's area and starts the saved
        // progress at 0.
        Assert.Equal(first.areaid, ZalvanoPlayerData.instance.CurrentAreaID);
        Assert.Equal(first.areaid, ZalvanoPlayerData.instance.LastAreaID);
        Assert.Equal(0, ZalvanoPlayerData.instance.LastAreaProgress);
    }

    /// <summary>
    /// Switching away from a map that is in progress, or opening another map, first asks for
    /// confirmation, and saying yes resets the progress.
    /// </summary>
    [Fact]
    public void MapSelect_ProgressAndTheOtherMapAskFirst() {
        MapTable mapTable = TableManager.instance.GetLoadedTable<MapTable>("map");
        MapData first = mapTable.dicTableData[1], second = mapTable.dicTableData[2];
        // ClearMap is a bit mask with one bit per map id, so setting bit first.mapid marks the
        // first map cleared.
        ZalvanoPlayerData.instance.ClearMap = 1L << first.mapid;
        // The player sits in the second map's area with progress 4 and a boss jump pending, so the
        // second map shows as in progress.
        ZalvanoPlayerData.instance.CurrentAreaID = second.areaid;
        ZalvanoPlayerData.instance.LastAreaProgress = 4;
        ZalvanoPlayerData.instance.CanJumpToBossArea = true;

        MainStoryUI ui = Open<MainStoryUI>("UI/ui_main_story", (s) => s.Setup(GameDifficulty.normal));
        Frames(2);
        MainStoryUiUnit[] units = ui.content.GetComponentsInChildren<MainStoryUiUnit>();
        Assert.True(units[0].objProgress[(int)MainStoryUiUnit.ClearProgress.CLEAR].activeSelf);
        Assert.True(units[1].objProgress[(int)MainStoryUiUnit.ClearProgress.ING].activeSelf);

        units[0].OnClickBanner();
        Frames(2);
        // Until the question is answered, the current area stays in the second map.
        CommonInfoUI ask = Screens<CommonInfoUI>().Single();
        Assert.Equal(second.areaid, ZalvanoPlayerData.instance.CurrentAreaID);
        // Yes moves to the first map's area, drops the progress to 0 and clears the boss-jump
        // flag.
        ask.OnClickYesBtn();
        Frames(() => SceneManager.instance.CurrentSceneName == "Battle");
        Assert.Equal(first.areaid, ZalvanoPlayerData.instance.CurrentAreaID);
        Assert.Equal(0, ZalvanoPlayerData.instance.LastAreaProgress);
        Assert.False(ZalvanoPlayerData.instance.CanJumpToBossArea);
    }

    /// <summary>
    /// Resuming the map that holds the last saved area from inside a realm asks nothing. It leaves
    /// the realm and keeps the saved progress.
    /// </summary>
    [Fact]
    public void MapSelect_MapInProgressInARealmLeavesTheRealm() {
        MapData second = TableManager.instance.GetLoadedTable<MapTable>("map").dicTableData[2];
        // Bit 1 of the cleared-map mask opens the second map.
        ZalvanoPlayerData.instance.ClearMap = 1L << 1;
        // Area 101 is a realm area (see the realm table tests), so the player starts inside realm
        // 0.
        ZalvanoPlayerData.instance.CurrentAreaID = 101;
        ZalvanoPlayerData.instance.SelectRealmIdx = 0;
        // The second map's area is recorded as last visited with progress 4, which marks that map
        // as in progress.
        ZalvanoPlayerData.instance.LastAreaID = second.areaid;
        ZalvanoPlayerData.instance.LastAreaProgress = 4;

        MainStoryUI ui = Open<MainStoryUI>("UI/ui_main_story", (s) => s.Setup(GameDifficulty.normal));
        Frames(2);
        MainStoryUiUnit unit = ui.content.GetComponentsInChildren<MainStoryUiUnit>()[1];
        Assert.True(unit.objProgress[(int)MainStoryUiUnit.ClearProgress.ING].activeSelf);

        unit.OnClickBanner();
        Frames(() => SceneManager.instance.CurrentSceneName == "Battle");
        Assert.Empty(Screens<CommonInfoUI>());
        Assert.Equal(second.areaid, ZalvanoPlayerData.instance.CurrentAreaID);
        // Entering clears the realm selection to SELECT_NONE and keeps progress 4 instead of
        // resetting it.
        Assert.Equal(ZalvanoPlayerData.SELECT_NONE, ZalvanoPlayerData.instance.SelectRealmIdx);
        Assert.Equal(4, ZalvanoPlayerData.instance.LastAreaProgress);
    }

    /// <summary>
    /// The hard tab refuses to open and explains why until the last normal map is cleared, and only
    /// a switch that succeeds is saved to PlayerPrefs.
    /// </summary>
    [Fact]
    public void MapSelect_HardTabStaysLockedUntilTheLastNormalMapIsCleared() {
        MapTable mapTable = TableManager.instance.GetLoadedTable<MapTable>("map");
        MainStoryUI ui = Open<MainStoryUI>("UI/ui_main_story", (s) => s.Setup(GameDifficulty.normal));
        Frames(2);

        ui.OnClickTagBtn((int)GameDifficulty.hard);
        Frames(2);
        // A refused switch shows the lock message, writes no tab key and leaves the normal tab
        // highlighted.
        CommonInfoUI msg = Screens<CommonInfoUI>().Single();
        Assert.Equal(string.Format(LocalizationManager.instance.GetString("UI_MAIN_STORY_LOCK_MSG", true), LocalizationManager.instance.GetString("UI_MAIN_STORY_TEXT_NORMAL")), msg.textMsg.text);
        Assert.False(PlayerPrefs.HasKey("zalvano_main_story_ui_tag"));
        Assert.True(ui.tags_active[0].activeSelf);

        int lastNormal = mapTable.GetLastMapDataByDifficulty(GameDifficulty.normal).mapid;
        // Setting only the bit of the last normal map is enough to open hard.
        ZalvanoPlayerData.instance.ClearMap = 1L << lastNormal;
        // Setup runs again so the screen re-reads the cleared-map mask before the next tab tap.
        ui.Setup(GameDifficulty.normal);
        Frames(2);
        ui.OnClickTagBtn((int)GameDifficulty.hard);
        Frames(3);
        // The chosen tab is saved under the PlayerPrefs key as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("zalvano_main_story_ui_tag"));
        Assert.True(ui.tags_active[1].activeSelf);
        MainStoryUiUnit[] units = ui.content.GetComponentsInChildren<MainStoryUiUnit>();
        Assert.Equal(mapTable.GetMapDataList(GameDifficulty.hard).Count, units.Length);
        Assert.Equal(mapTable.GetMapDataList(GameDifficulty.hard)[0].name, units[0].textMapName.text);
    }

    /// <summary>
    /// An area-boss realm shows its difficulty and its BP cost as cost icons, and entering it
    /// spends the BP and records where to return.
    /// </summary>
    [Fact]
    public void FieldOfGod_ListsRealmsAndEnteringSpendsBp() {
        GodRealmTable table = TableManager.instance.GetLoadedTable<GodRealmTable>("godRealm");
        // Starting in area 1 lets the test check that area 1 is kept as the return area once the
        // realm is entered.
        ZalvanoPlayerData.instance.CurrentAreaID = 1;
        FieldOfGodUI ui = Open<FieldOfGodUI>("UI/ui_field_of_god", (s) => s.OnClickTagBtn((int)GodRealmTab.areaboss));
        Frames(2);

        FieldOfGodUiUnit[] units = ui.content.GetComponentsInChildren<FieldOfGodUiUnit>();
        Assert.Equal(table.GetGodRealmDataList(GodRealmTab.areaboss).Count, units.Length);
        GodRealmData open = table.GetGodRealmDataList(GodRealmTab.areaboss)[0];
        Assert.Equal(LocalizationManager.instance.GetString("UI_MAIN_STORY_TEXT_EASY"), units[0].textDifficulty.text);
        // The count of active cost icons equals the realm's BP cost.
        Assert.Equal(open.bpCost, units[0].cost.Count(x => x.activeSelf));

        units[0].OnClickBanner();
        Frames(2);
        GodRealmUI realm = Screens<GodRealmUI>().Single();
        realm.OnClickEnterBtn();
        Frames(() => SceneManager.instance.CurrentSceneName == "Battle");

        // A fresh save is expected to hold 5 BP, so entering leaves 5 minus the cost.
        Assert.Equal(5 - open.bpCost, ZalvanoPlayerData.instance.BP);
        Assert.Equal(open.id, ZalvanoPlayerData.instance.SelectGodRealmIdx);
        Assert.Equal(open.areaId, ZalvanoPlayerData.instance.CurrentAreaID);
        Assert.Equal(1, ZalvanoPlayerData.instance.LastAreaID);
        // Entering a god realm also marks its tutorial as complete.
        Assert.True(TutorialManager.instance.IsTutorialComplete(TutorialManager.TUTORIAL_STATE.GOD_REALM));
    }

    /// <summary>
    /// The second area boss opens once the first boss's bit is set in ClearGodRealm, and a fairy
    /// realm opens once the bit of its reqId is set in ClearMap.
    /// </summary>
    [Fact]
    public void FieldOfGod_LockedByAGodRealmBitOrAMapBit() {
        GodRealmTable table = TableManager.instance.GetLoadedTable<GodRealmTable>("godRealm");
        List<GodRealmData> bosses = table.GetGodRealmDataList(GodRealmTab.areaboss);
        List<GodRealmData> fairies = table.GetGodRealmDataList(GodRealmTab.fairy);
        FieldOfGodUI ui = Open<FieldOfGodUI>("UI/ui_field_of_god", (s) => s.OnClickTagBtn((int)GodRealmTab.areaboss));
        Frames(2);

        // the second boss needs the first one cleared
        FieldOfGodUiUnit[] units = ui.content.GetComponentsInChildren<FieldOfGodUiUnit>();
        Assert.Equal(string.Format(LocalizationManager.instance.GetString("UI_MAIN_STORY_TEXT_UNLOCK", true), bosses[0].name), units[1].textLocker.text);
        // A locked unit shows no cost icons, and tapping it opens no realm screen.
        Assert.Equal(0, units[1].cost.Count(x => x.activeSelf));
        units[1].OnClickBanner();
        Frames(2);
        Assert.Empty(Screens<GodRealmUI>());

        // the first fairy needs map 2 cleared
        ui.OnClickTagBtn((int)GodRealmTab.fairy);
        Frames(3);
        units = ui.content.GetComponentsInChildren<FieldOfGodUiUnit>();
        Assert.Equal(fairies.Count, units.Length);
        // A locked fairy shows the normal-difficulty lock message, not a map name.
        Assert.Equal(string.Format(LocalizationManager.instance.GetString("UI_MAIN_STORY_LOCK_MSG", true), LocalizationManager.instance.GetString("UI_MAIN_STORY_TEXT_NORMAL")), units[0].textLocker.text);

        // Each clear is a single bit in a 64-bit mask, set by shifting 1L by the id.
        ZalvanoPlayerData.instance.ClearGodRealm = 1L << bosses[0].id;
        ZalvanoPlayerData.instance.ClearMap = 1L << fairies[0].reqId;
        // Tapping the tab again rebuilds the list, so the units read the new masks. The old unit
        // array would show stale state.
        ui.OnClickTagBtn((int)GodRealmTab.fairy);
        Frames(3);
        Assert.Equal(fairies[0].bpCost, ui.content.GetComponentsInChildren<FieldOfGodUiUnit>()[0].cost.Count(x => x.activeSelf));
        ui.OnClickTagBtn((int)GodRealmTab.areaboss);
        Frames(3);
        // The first boss's clear opens the second boss, which now shows its cost.
        Assert.Equal(bosses[1].bpCost, ui.content.GetComponentsInChildren<FieldOfGodUiUnit>()[1].cost.Count(x => x.activeSelf));
    }

    /// <summary>
    /// Spending BP keeps the time left on the point that is already recovering and adds time for
    /// each further point.
    /// </summary>
    [Fact]
    public void FieldOfGod_BpRecoveryKeepsThePointInProgress() {
        int interval = ZalvanoDefineScriptableObject.instance.bpRecoverTime;
        FieldOfGodUI ui = Open<FieldOfGodUI>("UI/ui_field_of_god", (s) => s.OnClickTagBtn((int)GodRealmTab.areaboss));

        // BP 4 of 5, the missing point comes in 1.5 intervals; 3 spent leaves 4 missing
        ZalvanoPlayerData.instance.BP = 4;
        // Starts the in-progress point 1.5 intervals away.
        ZalvanoPlayerData.instance.BpRecoverTime = ZalvanoPlayerData.GetUnixTimeNow + interval * 3 / 2;
        ui.OnClickBannerCb(0, 1, 3);
        // The recovery time is expected 3.5 intervals from now, and BP falls from 4 to 1. The
        // one-second window allows for the clock ticking between the call and this read.
        long expect = ZalvanoPlayerData.GetUnixTimeNow + 3 * interval + interval / 2;
        Assert.InRange(ZalvanoPlayerData.instance.BpRecoverTime, expect - 1, expect + 1);
        Assert.Equal(1, ZalvanoPlayerData.instance.BP);
    }

    /// <summary>
    /// A recovery time that has already passed restarts from now instead of counting from the old
    /// time, and BP below zero is stored as 0.
    /// </summary>
    [Fact]
    public void FieldOfGod_BpRecoveryRestartsWhenPassedAndBpStaysAtZero() {
        int interval = ZalvanoDefineScriptableObject.instance.bpRecoverTime;
        FieldOfGodUI ui = Open<FieldOfGodUI>("UI/ui_field_of_god", (s) => s.OnClickTagBtn((int)GodRealmTab.areaboss));

        ZalvanoPlayerData.instance.BP = 2;
        // The recovery time lies ten seconds in the past, so no point is in progress.
        ZalvanoPlayerData.instance.BpRecoverTime = ZalvanoPlayerData.GetUnixTimeNow - 10;
        ui.OnClickBannerCb(0, 1, 3);
        // computed from the unclamped BP: 5 - (-1) = 6 intervals
        long expect = ZalvanoPlayerData.GetUnixTimeNow + 6 * interval;
        Assert.InRange(ZalvanoPlayerData.instance.BpRecoverTime, expect - 1, expect + 1);
        Assert.Equal(0, ZalvanoPlayerData.instance.BP);
    }

    /// <summary>
    /// Mentors locked by a map or partner requirement are dimmed, and a tap moves the highlight to
    /// the tapped unit. Tapping an unlocked mentor clears its tip and sends the change event with
    /// false; a locked one sends true.
    /// </summary>
    [Fact]
    public void HomeSettings_LocksMentorsAndATapMovesTheSelection() {
        // Each list collects the argument arrays of the events raised on its id, so the last entry
        // is the newest event.
        List<object[]> changed = Listen(EventManager.EventID.HomeTopChangeSetting);
        List<object[]> reverted = Listen(EventManager.EventID.HomeTopRevertSetting);
        List<object[]> tips = Listen(EventManager.EventID.TipAds);
        IndexSetTable table = TableManager.instance.GetLoadedTable<IndexSetTable>("indexSet");
        List<IndexSetData> mentors = table.GetDataList(IndexSetTable.IndexSetType.chara);
        ZalvanoPlayerData.instance.ListPartnerData.Add(new ZalvanoPartnerData(101, 1));
        int closed = 0;

        // Opens on the mentor tab with background 11 and the first mentor selected. The close
        // callback only counts its calls.
        IndexSetUI ui = Open<IndexSetUI>("UI/ui_index_set", (s) => s.Setup(IndexSetTable.IndexSetType.chara, 11, mentors[0].id, () => closed++));
        Frames(2);

        // [0] no requirement (selected, no tip on a new save), [1] needs map 1, [2] partner 101 (owned)
        IndexSetUiUnit[] units = ui.contentChara.GetComponentsInChildren<IndexSetUiUnit>();
        Assert.Equal(mentors.Count, units.Length);
        Assert.True(units[0].imgBg.enabled);
        Assert.False(units[0].imgTip.activeSelf);
        Assert.False(units[1].imgTip.activeSelf);
        // A locked mentor's icon is drawn at 60% alpha.
        Assert.Equal(new Color(1f, 1f, 1f, 0.6f), units[1].iconPos.GetComponentInChildren<UnityEngine.UI.Image>().color);
        Assert.True(units[2].imgTip.activeSelf);

        units[2].OnClickUnit();
        Frames(1);
        Assert.False(units[0].imgBg.enabled);
        Assert.True(units[2].imgBg.enabled);
        Assert.False(units[2].imgTip.activeSelf);
        // Tapping writes 1 to the PlayerPrefs tip key built from the mentor's reqId, so its tip
        // stays off later.
        Assert.Equal(1, PlayerPrefs.GetInt(string.Format(TipManager.instance.KEY_TIP_HOME_TOP_SETTTING, mentors[2].reqId)));
        // The event carries the mentor id and false because this mentor is unlocked.
        Assert.Equal(new object[] { mentors[2].id, false }, changed.Last());
        // every unlocked mentor seen: the home settings red dot goes off
        Assert.Equal(new object[] { TipManager.TipLocation.BTN_HOME_TOP_SETTING, TipManager.TipType.red, false }, tips.Last());

        units[1].OnClickUnit();
        // The locked mentor can still be selected, but its event carries true.
        Assert.Equal(new object[] { mentors[1].id, true }, changed.Last());

        // the background tab highlights the current background
        ui.OnClickTagBtn((int)IndexSetTable.IndexSetType.background);
        Frames(2);
        // Switching to backgrounds hides the mentor scroll view, and the highlighted background is
        // the id 11 passed to Setup.
        Assert.False(ui.scrollViewChara.activeSelf);
        IndexSetUiUnit[] bgs = ui.contentBg.GetComponentsInChildren<IndexSetUiUnit>();
        Assert.Equal(11, bgs.Single(x => x.imgBg.enabled).m_IndexSetData.id);

        // Saving raises one revert event with false, calls the close callback once and destroys
        // the screen after its close.
        ui.OnClickSaveSettingBtn();
        Seconds(0.5f);
        Assert.Equal(new object[] { false }, reverted.Single());
        Assert.Equal(1, closed);
        Assert.True(ui == null);
    }

    /// <summary>
    /// Escape saves and closes the settings screen only when no tutorial step is active.
    /// </summary>
    [Fact]
    public void HomeSettings_EscapeSavesExceptDuringATutorial() {
        List<object[]> reverted = Listen(EventManager.EventID.HomeTopRevertSetting);
        int closed = 0;
        // While a tutorial step is set, Escape is ignored: no close callback and no revert event.
        TutorialManager.instance.tutorialStep = TutorialManager.TUTORIAL_STEP.STEP_FREE_CHEST_1;
        Open<IndexSetUI>("UI/ui_index_set", (s) => s.Setup(IndexSetTable.IndexSetType.chara, 11, 1, () => closed++));
        Input.SimulateKeyDown(KeyCode.Escape);
        Frames(2);
        Assert.Equal(0, closed);
        Assert.Empty(reverted);
        // Closes the first screen by hand, so the second Open starts from an empty stack.
        UIManager.instance.CloseCurrentUI();
        Seconds(0.5f);

        TutorialManager.instance.tutorialStep = TutorialManager.TUTORIAL_STEP.NONE;
        Open<IndexSetUI>("UI/ui_index_set", (s) => s.Setup(IndexSetTable.IndexSetType.chara, 11, 1, () => closed++));
        Input.SimulateKeyDown(KeyCode.Escape);
        Frames(2);
        // Without a tutorial step, Escape closes the screen and raises the revert event once.
        Assert.Equal(1, closed);
        Assert.Single(reverted);
    }

    /// <summary>
    /// The staff roll moves its rect from 0 toward RollingPos over RollingTime and destroys itself
    /// shortly after reaching the end.
    /// </summary>
    [Fact]
    public void StaffRoll_ScrollsToItsEndThenClosesItself() {
        EdStaffRollUI ui = Open<EdStaffRollUI>("UI/ui_ed_staff_roll", (s) => s.Setup());
        Seconds(ui.RollingTime / 2);
        // At half the rolling time the position should lie between 40% and 60% of the end value.
        // The range allows for frame timing.
        Assert.InRange(ui.rect.anchoredPosition.y, ui.RollingPos * 0.4f, ui.RollingPos * 0.6f);

        // Steps 0.05 s past the end so the last frame has been applied. The check then compares to
        // one decimal place.
        Seconds(ui.RollingTime / 2 + 0.05f);
        Assert.Equal(ui.RollingPos, ui.rect.anchoredPosition.y, 1);
        Seconds(0.5f);
        Assert.True(ui == null);
    }
}
