/*
 * Checks the query methods of the loaded data tables against the fixed rows the game reads from
 * StreamingAssets, with localized names in English. Each test fetches tables through TableManager
 * and asserts ids, filters, sort order and lookups. A missing row yields null, 0 or -1 depending
 * on the query. Some queries also depend on ZalvanoPlayerData (read stories, character level), so
 * those tests set player state between calls. One test parses decimals under a culture that writes
 * a decimal comma.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The first commit's table queries answer from the rows in StreamingAssets.
public class TableTests : GameTestBase {

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with English names.
    /// </summary>
    public TableTests() {
        LocalizationManager.instance.SetLanguage(Language.English);
    }

    /// <summary>
    /// Looks up a loaded table by name. The constraint limits T to TableBase types with a
    /// parameterless constructor.
    /// </summary>
    private static T Table<T>(string name) where T : TableBase, new() {
        return TableManager.instance.GetLoadedTable<T>(name);
    }

    [Fact]
    public void Area_ListsAreasOfAMapAndNamesThemWithTheMap() {
        AreaTable area = Table<AreaTable>(AreaTable.TABLE_NAME);

        // Map 1 holds areas 1 and 2, and a map's first area starts a new map.
        Assert.Equal(new[] { 1, 2 }, area.GetAreaList(1).Select(x => x.areaid));
        Assert.True(area.IsFirstAreaInMap(1));
        Assert.True(area.IsFirstAreaInMap(3));
        Assert.False(area.IsFirstAreaInMap(2));
        Assert.Equal(2, area.GetAreaGroupNum(2));
        // Area group 2 starts at area 3, and an unknown group gives 0 rather than throwing.
        Assert.Equal(3, area.GetFirstAreaGroupAreaID(2));
        Assert.Equal(0, area.GetFirstAreaGroupAreaID(99));
        Assert.Equal("Dark Forest Boss", area.dicTableData[4].areaname);
        // A realm area takes its own name.
        Assert.Equal("Realm Gate", area.dicTableData[101].areaname);
    }

    [Fact]
    public void Story_ChaptersSectionsStoriesAndQuestsFollowTheReadListAndLevels() {
        ChapterTable chapter = Table<ChapterTable>(ChapterTable.TABLE_NAME);
        SectionTable section = Table<SectionTable>(SectionTable.TABLE_NAME);
        StoryTable story = Table<StoryTable>(StoryTable.TABLE_NAME);
        QuestTable quest = Table<QuestTable>(QuestTable.TABLE_NAME);
        ZalvanoPlayerData player = ZalvanoPlayerData.instance;

        var main = chapter.GetChapterDataList(ChapterTable.Tab.main);
        Assert.Contains(main, x => x.id == 1);
        // Chapter 3 is absent from the main list.
        Assert.DoesNotContain(main, x => x.id == 3);
        Assert.All(chapter.GetChapterDataList(ChapterTable.Tab.sub), x => Assert.Equal(ChapterTable.Tab.sub, x.tab));
        Assert.Equal(new[] { "main_1_1", "main_1_2" }, section.GetSectionDataList(1).Select(x => x.dialog));
        Assert.Equal("1-1", section.dicTableData[1].title);
        Assert.Equal("Episode 1", section.dicTableData[4].title);

        Assert.Equal(3, story.GetMainStory().Count);
        Assert.Equal(new[] { "main_2_1" }, story.GetMainStory(2).Select(x => x.id));
        Assert.Equal(new[] { "hugo_1" }, story.GetSubStory(CharacterID.Hugo).Select(x => x.id));
        Assert.Equal(3, story.GetSubStory().Count);

        // With main_1_1 read, the next main story is main_1_2. It is locked below the level it
        // needs and open at Zalvano level 5.
        player.ListReadedStoryID.Add("main_1_1");
        // At the starting level, Zalvano's sub story is not yet offered, so the query returns
        // null.
        Assert.Null(story.GetLastSubStory(CharacterID.Zalvano));
        player.GetCharacterData(CharacterID.Zalvano).Level = 5;
        Assert.False(story.GetLastMainStory().isLock);
        Assert.Equal("zalvano_1", story.GetLastSubStory(CharacterID.Zalvano).id);
        player.GetCharacterData(CharacterID.Zalvano).Level = 1;
        StoryData next = story.GetLastMainStory();
        Assert.Equal("main_1_2", next.id);
        Assert.True(next.isLock);
        player.GetCharacterData(CharacterID.Zalvano).Level = 5;
        Assert.False(story.GetLastMainStory().isLock);
        player.ListReadedStoryID.Add("zalvano_1");
        // Only sub stories in the read list are returned as read.
        Assert.Equal(new[] { "zalvano_1" }, story.GetReadedSubStory().Select(x => x.id));

        Assert.Equal(new[] { 1, 2 }, quest.GetQuestCompleteList(1).Select(x => x.questid));
        // A map with no quests gives null, not an empty list.
        Assert.Null(quest.GetQuestCompleteList(3));
    }

    [Fact]
    public void Partner_VisibleByStarAndRankupByStar() {
        PartnerTable partner = Table<PartnerTable>(PartnerTable.TABLE_NAME);
        PartnerRankupTable rankup = Table<PartnerRankupTable>(PartnerRankupTable.TABLE_NAME);

        // Card 106 is hidden from the visible list, and the by-star query returns only cards with
        // that star count.
        Assert.DoesNotContain(partner.GetVisablePartnerData(), x => x.cardid == 106);
        var fiveStars = partner.GetPartberDataByRank(5);
        Assert.Contains(fiveStars, x => x.cardid == 104);
        Assert.All(fiveStars, x => Assert.Equal(5, x.star));
        Assert.Equal("Slime Knight", partner.dicTableData[101].name);

        // Rank-up lookups give -1 for a rank or star outside the table.
        Assert.Equal(5, rankup.GetRankupCardCount(1, 3));
        Assert.Equal(700, rankup.GetPartnerAtk(2, 5));
        Assert.Equal(-1, rankup.GetRankupCardCount(1, 0));
        Assert.Equal(-1, rankup.GetPartnerAtk(1, 6));
    }

    // The trial and realm checks were inverted (true for an area not in the table).
    [Fact]
    public void Realms_AreaChecksAreTrueOnlyForTheirOwnAreas() {
        PlatinumTrialTable trial = Table<PlatinumTrialTable>(PlatinumTrialTable.TABLE_NAME);
        RealmTable realm = Table<RealmTable>(RealmTable.TABLE_NAME);
        GodRealmTable godRealm = Table<GodRealmTable>(GodRealmTable.TABLE_NAME);

        // Each check is true for an area of its own table only.
        Assert.True(trial.IsPlatinumTrialArea(301));
        Assert.False(trial.IsPlatinumTrialArea(1));
        Assert.True(realm.IsRealmArea(101));
        Assert.False(realm.IsRealmArea(1));
        Assert.True(godRealm.IsGodRealmArea(201));
        Assert.False(godRealm.IsGodRealmArea(301));

        // Realms are grouped by id, and realm group 1 holds realms 1 and 2.
        Assert.Equal(new[] { 1, 2 }, realm.GetRealmDataList(1).Select(x => x.id));
        Assert.Equal("Lv.10 Fire Golem", realm.dicTableData[1].bossName);
    }

    // decimals in the tables are read the same where the device's culture writes a decimal comma
    [Fact]
    public void Decimals_ReadTheSameUnderACommaCulture() {
        // The culture is restored in finally, so a failing assert cannot leave later tests parsing
        // numbers as de-DE.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try {
            Assert.Equal(1.2f, Table<PartnerTable>(PartnerTable.TABLE_NAME).dicTableData[101].atkmod);
            Assert.Equal(1.0f, Table<SkillTable>(SkillTable.TABLE_NAME).GetSkillData(1).power);
            Assert.Equal(1.5f, Table<WeaponTable>(WeaponTable.TABLE_NAME).dicTableData[2].atkMod);
        } finally {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Shop_SortsByOrderAndKeepsStoreProductsForVisibleRows() {
        ShopTable shop = Table<ShopTable>(ShopTable.TABLE_NAME);
        ShopVioletTable violet = Table<ShopVioletTable>(ShopVioletTable.TABLE_NAME);

        var all = shop.GetAllShopData();
        // The full list has seven rows, ordered from the violet shop to the cost-limit row.
        Assert.Equal(7, all.Count);
        Assert.Equal(ShopTable.ID_VIOLET, all.First().id);
        Assert.Equal(ShopTable.ID_COST_VIOLET_LIMIT, all.Last().id);
        // Four rows are visible, all with the shop-id prefix, and they already come back sorted by
        // their order field.
        var visible = shop.GetAllVisableShopData();
        Assert.Equal(4, visible.Count);
        Assert.All(visible, x => Assert.StartsWith(ShopTable.PREFIX_SHOPID, x.id));
        Assert.Equal(visible.OrderBy(x => x.order).Select(x => x.id), visible.Select(x => x.id));
        // An unknown shop id gives null.
        Assert.Null(shop.GetShopData("unknown"));

        Assert.Equal(ShopVioletDataTag.Pop, violet.dicTableData["violet_500"].tag);
        // The cast compares the name as a string.
        Assert.Equal("Violet x500", (string)violet.dicTableData["violet_500"].name);
        Assert.True(violet.dicTableData["violet_1200"].skipAds);
    }

    [Fact]
    public void Skill_UpdateSkillUnlockOpensSkillsAndRunesUpToTheLevel() {
        SkillTable skill = Table<SkillTable>(SkillTable.TABLE_NAME);
        Assert.Equal("Slash", skill.GetSkillData(1).skillname);
        Assert.Null(skill.GetSkillData(999));
        // Five skills are listed for Zalvano at level 1, and the skill unlocked at that level is
        // id 6.
        Assert.Equal(5, skill.GetSkillDataList(CharacterID.Zalvano, 1).Count);
        Assert.Equal(6, skill.GetUnlockSkillData(CharacterID.Zalvano, 1).id);

        ZalvanoCharacterData character = ZalvanoPlayerData.instance.GetCurrentCharacterData();
        // UpdateSkillUnlock reads the current character's level, so the level is raised first. Two
        // frames let the unlock popups be created.
        character.Level = 5;
        skill.UpdateSkillUnlock();
        Frames(2);

        // skill 0 (level 1) opens silently; skill 1 (level 5) and skill 0's runes of levels 3 and 5 are announced
        Assert.Equal(new[] { 1, 6, 0, 0 }, character.CurrentSkillRuneList);
        Assert.Equal(new[] { 5, 0, 0, 0 }, character.CurrentSkillRuneUnlockList);
        // Passing true counts inactive popups too, since queued popups may not be shown yet.
        Assert.Equal(3, UIManager.instance.UIParent.GetComponentsInChildren<SkillUnlockUI>(true).Length);
    }

    [Fact]
    public void Rewards_TutorialAndWeaponStatRowsAreRead() {
        TutorialTable tutorial = Table<TutorialTable>(TutorialTable.TABLE_NAME);
        WeaponStatTable weaponStat = Table<WeaponStatTable>(WeaponStatTable.TABLE_NAME);
        RankRewardTable rankReward = Table<RankRewardTable>(RankRewardTable.TABLE_NAME);
        PlatinumTrialRewardTable trialReward = Table<PlatinumTrialRewardTable>(PlatinumTrialRewardTable.TABLE_NAME);

        // Tutorial rows parse an arrow offset as a Vector2 and an arrow direction as an enum.
        Assert.Equal(new Vector2(0, -100), tutorial.dicTableData[3].arrowPosition);
        Assert.Equal(TutorialTable.ArrowType.up, tutorial.dicTableData[3].arrow);
        Assert.Equal(1000, weaponStat.dicTableData[2].sp);

        // listTableData keeps file order, so index 1 is the second rank band.
        RankRewardData second = rankReward.listTableData[1];
        Assert.Equal(2, second.rankMin);
        Assert.Equal(new[] { DropgroupType.normal, DropgroupType.normal, DropgroupType.none }, second.types);
        Assert.Equal(301, second.itemids[0]);
        // An item id of -1 fills the empty slot whose drop type is none.
        Assert.Equal(-1, second.itemids[2]);
        // Trial rewards keep their file order: 3000, 2000, then 1000 points.
        Assert.Equal(new[] { 3000, 2000, 1000 }, trialReward.listTableData.Select(x => x.point));
    }
}
