/*
 * Tests the shop UI end to end: the bundle rows it shows or hides, the violet currency layout and
 * its purchases, bundle windows, the gacha entry and the restoring of purchases. Static helpers
 * find a row's index in the shop table, open the shop or a pack window, and map each violet item
 * UI back to its table data by matching the displayed price text. The tests expect a level 1
 * player with no violet. They set StandInStore.Paid before buying when a purchase should succeed,
 * and without it the purchase fails with PaymentDeclined. Saved state is checked by parsing the
 * JSON that PlayerPrefs holds for the player.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The shop, its purchases and the gacha entry.
public class ShopTests : GameTestBase {
    /// <summary>
    /// Full product ids built from the shop table's prefix. FAIRY, DOGE and MODEA are the
    /// level-gated bundles, and MOONMOON is the bundle used for the restoration checks.
    /// </summary>
    static readonly string MOONMOON = ShopTable.PREFIX_SHOPID + ".moonmoonbundle_2";
    static readonly string FAIRY = ShopTable.PREFIX_SHOPID + ".fairymajicatbundle";
    static readonly string DOGE = ShopTable.PREFIX_SHOPID + ".doge";
    static readonly string MODEA = ShopTable.PREFIX_SHOPID + ".modeabundle";

    /// <summary>
    /// Both properties read through TableManager on every access, so edits made to the loaded
    /// table, such as setting visable to false, are seen by later reads.
    /// </summary>
    static ShopTable Shop => TableManager.instance.GetLoadedTable<ShopTable>("shop");
    static Dictionary<string, ShopVioletData> Violets => TableManager.instance.GetLoadedTable<ShopVioletTable>("shop_violet").dicTableData;

    /// <summary>
    /// The index follows GetAllShopData order, and the first test asserts that listShopItemUI has
    /// one entry per row in that same order. An unknown id gives -1, and indexing the UI array with
    /// it throws.
    /// </summary>
    static int Row(string id) {
        return Shop.GetAllShopData().FindIndex(x => x.id == id);
    }

    static ShopUI OpenShop() {
        ShopUI ui = Open<ShopUI>(ShopUI.PATH_ASSET);
        Frames(2);
        return ui;
    }

    static List<ShopVioletItemUI> OpenVioletLayout(ShopUI shop) {
        // Clicking the violet banner switches the shop to its violet layout. The store must be
        // initialized before its product list is read.
        shop.listShopItemUI[Row(ShopTable.ID_VIOLET)].OnClickBanner();
        Frames(() => IAPManager.instance.IsInitialized);
        // Only store products whose id is in the violet table count, so bundle products are left
        // out. The wait then runs until that many item UIs exist, so the list is never read
        // half-built.
        int count = IAPManager.instance.GetProductList().Count(p => Violets.ContainsKey(p.definition.id));
        Frames(() => shop.shopVioletItemUIContent.GetComponentsInChildren<ShopVioletItemUI>().Length == count);
        return shop.shopVioletItemUIContent.GetComponentsInChildren<ShopVioletItemUI>().ToList();
    }

    // the store's price of the product (the stand-in's price list gives each violet product its own)
    static string Price(string id) {
        return IAPManager.instance.GetProductList().Find(p => p.definition.id == id).metadata.localizedPriceString;
    }

    static ShopVioletData DataOf(ShopVioletItemUI item) {
        // Matching goes by price text alone. First throws when no violet product shows that price,
        // and two products sharing a price would map to the same data.
        return Violets.Values.First(x => Price(x.id) == item.textPrice.text);
    }

    static ShopPackWindowUI OpenPack(ShopUI shop, string id) {
        shop.listShopItemUI[Row(id)].OnClickBanner();
        // Waits for the window to exist, then gives it three more frames to fill its content.
        Frames(() => Last<ShopPackWindowUI>() != null);
        Frames(3);
        return Last<ShopPackWindowUI>();
    }

    static JObject Saved() {
        // The player save is a JSON string under this key. Tests read its Violet, Modea, MoonMoon
        // and ListRestoration fields.
        return JObject.Parse(PlayerPrefs.GetString("zalvano_player_data"));
    }

    // each row by order sets up the item at its index
    [Fact]
    public void ShopList_SetsUpEachRowAtItsIndex() {
        ShopUI shop = OpenShop();

        List<ShopData> rows = Shop.GetAllShopData();
        Assert.Equal(rows.Count, shop.listShopItemUI.Length);
        // Active flags in row order, compared as a whole array against the expected visibility.
        bool[] active = shop.listShopItemUI.Select(x => x.gameObject.activeSelf).ToArray();
        // a level 1 player: the level 20 and 40 bundles are hidden
        bool[] expected = rows.Select(x => x.id != FAIRY && x.id != DOGE && x.id != MODEA).ToArray();
        Assert.Equal(expected, active);
        // Opening the shop also marks the tutorial's target UI as loaded.
        Assert.True(TutorialManager.instance.TargetUIloadingComplete);
    }

    [Fact]
    public void BundleRules_ShowAndHideRows() {
        ShopUI shop = OpenShop();
        // shown reads the row's activeSelf. refresh rebuilds the layout with SetupShopLayout and
        // waits a frame so the change takes effect.
        System.Func<string, bool> shown = (id) => shop.listShopItemUI[Row(id)].gameObject.activeSelf;
        System.Action refresh = () => { shop.SetupShopLayout(); Frames(1); };

        Assert.True(shown(MOONMOON));
        // The MoonMoon row hides in two cases: while its id is pending restoration, and once the
        // player owns it.
        Player.ListRestoration.Add(MOONMOON);
        refresh();
        Assert.False(shown(MOONMOON));
        Player.ListRestoration.Clear();
        Player.MoonMoon = true;
        refresh();
        Assert.False(shown(MOONMOON));

        // At level 20 FAIRY and DOGE appear, but MODEA needs level 40. Setting each ownership flag
        // hides that row again.
        Player.GetCurrentCharacterData().Level = 20;
        refresh();
        Assert.True(shown(FAIRY));
        Assert.True(shown(DOGE));
        Assert.False(shown(MODEA));
        Player.GetCurrentCharacterData().Level = 40;
        refresh();
        Assert.True(shown(MODEA));
        Player.FairyMajicat = true;
        Player.DogePack = true;
        Player.Modea = true;
        refresh();
        Assert.False(shown(FAIRY));
        Assert.False(shown(DOGE));
        Assert.False(shown(MODEA));

        Assert.True(shown(ShopTable.ID_COST_VIOLET_LIMIT));
        // The limited gacha row follows the table's visable flag on the next rebuild.
        Shop.GetShopData(ShopTable.ID_COST_VIOLET_LIMIT).visable = false;
        refresh();
        Assert.False(shown(ShopTable.ID_COST_VIOLET_LIMIT));

        ShopItemUIBase gacha = shop.listShopItemUI[Row(ShopTable.ID_COST_VIOLET)];
        // Normally the gacha row is not its parent's first child. At tutorial step
        // STEP_FREE_CHEST_2 the rebuild moves it to sibling index 0.
        Assert.NotSame(gacha.transform, gacha.transform.parent.GetChild(0));
        TutorialManager.instance.tutorialStep = TutorialManager.TUTORIAL_STEP.STEP_FREE_CHEST_2;
        refresh();
        Assert.Same(gacha.transform, gacha.transform.parent.GetChild(0));
    }

    // the violet layout lists the store's violet products
    [Fact]
    public void VioletShop_ListsProductsWithFirstPurchaseTexts() {
        // Marks one non-skipAds product as already bought, so both naming branches are checked in
        // the same layout.
        ShopVioletData bought = Violets.Values.First(x => !x.skipAds);
        Player.FirstPurchasedViolet.Add(bought.id);
        ShopUI shop = OpenShop();
        // Records every UpdateVioletAmountWindow event. Its first argument is true when the layout
        // opens and false when it closes.
        List<object[]> window = Listen(EventManager.EventID.UpdateVioletAmountWindow);

        List<ShopVioletItemUI> items = OpenVioletLayout(shop);

        Assert.False(shop.layoutPack.activeSelf);
        Assert.True(shop.layoutViolet.activeSelf);
        Assert.True((bool)window[0][0]);
        Assert.Equal(Violets.Count, items.Count);
        foreach (ShopVioletItemUI item in items) {
            ShopVioletData data = DataOf(item);
            if (data == bought) {
                Assert.Equal(data.name.ToString(), item.textName.text);
                // The table stores line breaks as a backslash followed by n. The UI must turn
                // these into real newlines, which the DoesNotContain check below also enforces for
                // every item.
                Assert.Equal(data.description.ToString().Replace("\\n", "\n"), item.textDes.text);
                Assert.False(item.imageFrame.activeSelf);
            } else {
                // Products not yet bought show the first-purchase name template, filled with the
                // product name and its violet amount. Their description depends on skipAds, and
                // their frame is shown.
                Assert.Equal(string.Format(LocalizationManager.instance.GetString("UI_SHOP_FIRST_PURCHASE_VIOLET_NAME"), data.name, data.violet), item.textName.text);
                Assert.Equal(L(data.skipAds ? "UI_SHOP_FIRST_PURCHASE_VIOLET_ADSKIP" : "UI_SHOP_FIRST_PURCHASE_VIOLET"), item.textDes.text);
                Assert.True(item.imageFrame.activeSelf);
            }
            Assert.DoesNotContain("\\", item.textDes.text);
            // Pop drives tagHot and Best drives tagSale. The Contains checks after the loop make
            // sure each tag really occurs, so these equalities are not all trivially false.
            Assert.Equal(data.tag == ShopVioletDataTag.Pop, item.tagHot.activeSelf);
            Assert.Equal(data.tag == ShopVioletDataTag.Best, item.tagSale.activeSelf);
        }
        Assert.Contains(items, x => DataOf(x).tag == ShopVioletDataTag.Pop);
        Assert.Contains(items, x => DataOf(x).tag == ShopVioletDataTag.Best);

        shop.OnClickCloseVioletLayout();
        Assert.True(shop.layoutPack.activeSelf);
        Assert.False(shop.layoutViolet.activeSelf);
        Assert.False((bool)window.Last()[0]);
    }

    // a paid violet purchase (the store set to paid by the test)
    [Fact]
    public void VioletPurchase_Paid_GrantsDoubleVioletAndThanks() {
        ShopUI shop = OpenShop();
        ShopVioletItemUI item = OpenVioletLayout(shop).First(x => !DataOf(x).skipAds);
        ShopVioletData data = DataOf(item);
        // Paid is set after the layout is open but before the click that buys.
        StandInStore.Paid = true;

        item.OnCLickItemBtn();
        // The blocker is on while the purchase is pending and off again once it completes.
        Assert.True(shop.imageBlocker.activeSelf);
        Frames(3);

        Assert.False(shop.imageBlocker.activeSelf);
        // A product's first purchase grants twice its violet. Starting from 0, a product worth 100
        // leaves a balance of 200.
        Assert.Equal(2 * (long)data.violet, (long)Player.Violet);
        Assert.Contains(data.id, Player.FirstPurchasedViolet);
        Assert.NotNull(Last<ThankYouUI>());
        // The first purchase ever also sets IsFirstPurchase and unlocks partner 502. The save
        // holds the new balance, and the item's name drops the first-purchase template.
        Assert.True(Player.IsFirstPurchase);
        Assert.NotNull(Player.GetUnlockPartnerData(502));
        Assert.Equal(2 * (long)data.violet, (long)Saved()["Violet"]);
        Assert.Equal(data.name.ToString(), item.textName.text);
    }

    [Fact]
    public void FirstPurchaseDoubling_OncePerProduct() {
        ShopUI shop = OpenShop();
        List<ShopVioletItemUI> items = OpenVioletLayout(shop);
        ShopVioletItemUI item = items.First(x => !DataOf(x).skipAds);
        ShopVioletItemUI skip = items.First(x => DataOf(x).skipAds);
        // v is this product's violet amount, used to trace the running balance.
        long v = DataOf(item).violet;
        StandInStore.Paid = true;

        item.OnCLickItemBtn();
        Frames(3);
        Last<ThankYouUI>().OnClickCloseBtn();
        Seconds(1);
        item.OnCLickItemBtn();
        Frames(3);
        // A second purchase of the same product is not doubled, so the balance is 2v + v = 3v.
        Assert.Equal(3 * v, (long)Player.Violet);
        // the thank-you is for the very first purchase: then the success dialog
        Assert.Null(Last<ThankYouUI>());
        // From the second purchase on, a success dialog is shown instead of the thank-you window.
        Assert.Equal(L("UI_SHOP_PURCHASE_SUCCESS"), Last<CommonInfoUI>().textTitle.text);

        Assert.False(Player.CanSkipAd);
        // The skipAds product's own first purchase is doubled too, and it switches CanSkipAd on.
        skip.OnCLickItemBtn();
        Frames(3);
        Assert.Equal(3 * v + 2 * (long)DataOf(skip).violet, (long)Player.Violet);
        Assert.True(Player.CanSkipAd);
        // A later first purchase does not add a second entry for partner 502.
        Assert.Single(Player.ListPartnerData, x => x.id == 502);
    }

    [Fact]
    public void UnpaidPurchase_FailsAndGrantsNothing() {
        ShopUI shop = OpenShop();
        // Paid is left unset here, so the store declines the purchase.
        ShopVioletItemUI item = OpenVioletLayout(shop)[0];

        item.OnCLickItemBtn();
        Assert.True(shop.imageBlocker.activeSelf);
        Frames(3);
        Assert.False(shop.imageBlocker.activeSelf);
        CommonInfoUI dialog = Last<CommonInfoUI>();
        Assert.Equal("Purchase Failed", dialog.textTitle.text);
        // The dialog title is a fixed English text, and the message is the name of the ResultCode.
        Assert.Equal(ResultCode.PaymentDeclined.ToString(), dialog.textMsg.text);
        Assert.Equal(0, (long)Player.Violet);
        Assert.Empty(Player.FirstPurchasedViolet);
        dialog.OnClickYesBtn();
        Seconds(1);

        shop.OnClickCloseVioletLayout();
        // The bundle path fails the same way. The pack window is gone a second after the failure
        // dialog, and none of the bundle's grants or flags are applied.
        ShopPackWindowUI pack = OpenPack(shop, MOONMOON);
        pack.OnClickPackWindowBtnBuy();
        Assert.True(pack.goBlocker.activeSelf);
        Frames(3);
        Assert.Equal("Purchase Failed", Last<CommonInfoUI>().textTitle.text);
        Seconds(1);
        Assert.Null(Last<ShopPackWindowUI>());
        Assert.False(Player.MoonMoon);
        Assert.Equal(0, (long)Player.SP);
        Assert.Empty(Player.ListPartnerData);
        Assert.False(Player.IsFirstPurchase);
    }

    // the bundle window and its paid purchase
    [Fact]
    public void PackWindow_ShowsBundle_PaidPurchaseGrantsIt() {
        // Level 40 makes the MODEA row visible and clickable.
        Player.GetCurrentCharacterData().Level = 40;
        ShopUI shop = OpenShop();
        ShopData row = Shop.GetShopData(MODEA);
        // The partner, item and weapon columns hold ids as strings, which are parsed to int here.
        int partnerId = int.Parse(row.partner_0);
        PartnerData partner = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData[partnerId];

        ShopPackWindowUI pack = OpenPack(shop, MODEA);

        // layouts[0] is the bundle layout, and layouts[1] is the gacha layout, as the gacha test
        // shows.
        Assert.True(pack.layouts[0].activeSelf);
        Assert.Equal(Price(MODEA), pack.textPrice.text);
        Assert.Equal(row.sp.ToString(), pack.textSP.text);
        Assert.Equal(row.violet.ToString(), pack.textViolet.text);
        Assert.Equal(partner.name, pack.textName.text);
        // The icon is checked by the name of the first child under imageIconglow.
        Assert.Equal(partner.icon, pack.imageIconglow.GetChild(0).name);

        StandInStore.Paid = true;
        pack.OnClickPackWindowBtnBuy();
        Frames(3);

        // Unlike violet products, the bundle's SP and violet are granted exactly once, so from
        // zero the balances equal the row values.
        Assert.Equal((long)row.sp, (long)Player.SP);
        Assert.Equal((long)row.violet, (long)Player.Violet);
        Assert.Equal(1, Player.GetItemCount(int.Parse(row.item_0)));
        Assert.NotNull(Player.GetUnlockPartnerData(partnerId));
        Assert.Contains(Player.ListEquipData, x => x.id == int.Parse(row.weapon_0));
        Assert.True(Player.Modea);
        // The bundle's partner becomes current, and the skill unlock window names the partner's
        // first skill.
        Assert.Equal(partnerId, Player.CurrentPartnerID);
        Assert.Equal(partner.skill1name, Last<SkillUnlockUI>().textName.text);
        Assert.True((bool)Saved()["Modea"]);
        Seconds(1);
        Assert.Null(Last<ShopPackWindowUI>());
        // Once Modea is owned, the pack window closes and the MODEA row is hidden.
        Assert.False(shop.listShopItemUI[Row(MODEA)].gameObject.activeSelf);
    }

    // the gacha banners open the gacha layout, buy and rates
    [Fact]
    public void GachaEntry_OpensChestOrMessage() {
        ShopUI shop = OpenShop();
        ShopPackWindowUI pack = OpenPack(shop, ShopTable.ID_COST_VIOLET);
        ChestTable chest = TableManager.instance.GetLoadedTable<ChestTable>("chest");
        ItemTable items = TableManager.instance.GetLoadedTable<ItemTable>("item");

        Assert.True(pack.layouts[1].activeSelf);
        Assert.False(pack.layouts[0].activeSelf);
        // The gacha price shown is the cost defined in ZalvanoDefineScriptableObject.
        Assert.Equal(ZalvanoDefineScriptableObject.instance.gachaCost.ToString(), pack.ImgViolet.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.All(pack.cardsPos, x => Assert.NotNull(x.GetComponentInChildren<PartnerIconUI>()));
        // Pressing down on card 0 opens the full info window for an item from the chest's rank 1
        // to 5 list. Pressing up hides it.
        pack.OnInfoBtnPressDown(0);
        Assert.True(pack.fullInfoWindow.activeSelf);
        Assert.Contains(pack.fullInfoName.text, chest.GetChestListByRank(1, 5).Select(x => items.dicTableData[x.itemId].name));
        pack.OnInfoBtnPressUp();
        Assert.False(pack.fullInfoWindow.activeSelf);

        pack.OnClickOpenChestPorportionUI();
        Frames(3);
        Assert.Equal(L("PROPORTION_CHEST_RATE_TITLE"), Last<ChestProportionUI>().grid.GetComponentsInChildren<ChestProportionUIItem>()[0].textTitle.text);
        Last<ChestProportionUI>().OnClickCloseBtn();
        Seconds(1);

        // violet short: a message whose yes opens the violet shop
        pack.OnClickPackWindowBtnBuy();
        Frames(1);
        // GetString is called with a second argument of true, which must match how the message
        // text was built.
        Assert.Equal(LocalizationManager.instance.GetString("SHOP_CHEST_VIOLET_NOT_ENOUGH", true), Last<CommonInfoUI>().textMsg.text);
        Last<CommonInfoUI>().OnClickYesBtn();
        Seconds(1);
        Assert.True(shop.layoutViolet.activeSelf);
        // Yes on the message hides the pack window and opens the violet layout. The pack is
        // therefore reopened further down.
        Assert.False(pack.gameObject.activeSelf);
        shop.OnClickCloseVioletLayout();

        // enough violet: the chest of group 1
        Player.Violet = 1000;
        pack = OpenPack(shop, ShopTable.ID_COST_VIOLET);
        pack.OnClickPackWindowBtnBuy();
        Frames(3);
        Assert.NotNull(Last<ShopChestUI>());
        // The chest costs gachaCost violet and adds one chest to group 1. Buying also hides the
        // gacha layout while the chest UI is shown.
        Assert.Equal(1000 - ZalvanoDefineScriptableObject.instance.gachaCost, (long)Player.Violet);
        Assert.Equal(1, Player.GetChestConutByGroup(1));
        Assert.False(pack.layouts[1].activeSelf);
    }

    [Fact]
    public void GachaEntry_Branches() {
        ShopUI shop = OpenShop();
        Player.Violet = 1000;

        // during a boss battle: a message
        shop.IsBattleBoss = true;
        // With IsBattleBoss set, buying stops at a message and no chest UI opens.
        ShopPackWindowUI pack = OpenPack(shop, ShopTable.ID_COST_VIOLET_LIMIT);
        pack.OnClickPackWindowBtnBuy();
        Frames(1);
        Assert.Equal(L("SHOP_CHEST_IS_BATTLE_BOSS"), Last<CommonInfoUI>().textMsg.text);
        Assert.Null(Last<ShopChestUI>());
        Last<CommonInfoUI>().OnClickYesBtn();
        Seconds(1);

        // the limit row draws from chest group 2
        shop.IsBattleBoss = false;
        // The limit row draws from group 2 and leaves group 1 untouched.
        pack.OnClickPackWindowBtnBuy();
        Frames(3);
        Assert.NotNull(Last<ShopChestUI>());
        Assert.Equal(1, Player.GetChestConutByGroup(2));
        Assert.Equal(0, Player.GetChestConutByGroup(1));
        Last<ShopChestUI>().OnClickCloseBtn();
        Seconds(1);
        // Closing the chest UI brings the gacha layout back.
        Assert.True(pack.layouts[1].activeSelf);
        pack.OnClickPackWindowBtnClose();
        Seconds(1);

        // the free tutorial chest
        long violet = Player.Violet;
        // At STEP_FREE_CHEST_2 the chest is free, so violet stays unchanged and the back button is
        // locked.
        TutorialManager.instance.tutorialStep = TutorialManager.TUTORIAL_STEP.STEP_FREE_CHEST_2;
        pack = OpenPack(shop, ShopTable.ID_COST_VIOLET);
        pack.OnClickPackWindowBtnBuy();
        Frames(3);
        Assert.NotNull(Last<ShopChestUI>());
        Assert.Equal(violet, (long)Player.Violet);
        Assert.True(UIManager.instance.StopUseBackBtn);
    }

    // restore grants what the store restored
    [Fact]
    public void Restore_GrantsRestoredBundles() {
        ShopData modea = Shop.GetShopData(MODEA);
        int moonmoonId = int.Parse(Shop.GetShopData(MOONMOON).partner_0);
        // Two ids are pending restoration before the settings screen runs it.
        Player.ListRestoration.Add(MODEA);
        Player.ListRestoration.Add(MOONMOON);
        SettingsUI settings = Open<SettingsUI>("UI/ui_settings");

        // This settings button runs restoration of the pending ids.
        settings.OnClickItem_10();
        Frames(2);

        // each id's item, partner and weapon; the auto partner turns MoonMoon on and becomes current
        Assert.Equal(2, Player.GetItemCount(int.Parse(modea.item_0)));
        Assert.NotNull(Player.GetUnlockPartnerData(int.Parse(modea.partner_0)));
        Assert.Contains(Player.ListEquipData, x => x.id == int.Parse(modea.weapon_0));
        Assert.NotNull(Player.GetUnlockPartnerData(moonmoonId));
        Assert.True(Player.MoonMoon);
        // Modea stays false even though its goods were granted, while the MoonMoon partner
        // switches MoonMoon on.
        Assert.False(Player.Modea);
        Assert.Equal(moonmoonId, Player.CurrentPartnerID);
        Assert.NotNull(Last<SkillUnlockUI>());
        // Restoration empties the pending list both in memory and in the save.
        Assert.Empty(Player.ListRestoration);
        Assert.Empty((JArray)Saved()["ListRestoration"]);
        Assert.True((bool)Saved()["MoonMoon"]);
    }

    [Fact]
    public void Restore_StoreRestoredPurchasesGoToRestorationList() {
        ShopUI shop = OpenShop();
        StandInStore.Paid = true;
        OpenPack(shop, MOONMOON).OnClickPackWindowBtnBuy();
        Frames(3);
        // A purchase completed in this session is not put on the restoration list.
        Assert.Empty(Player.ListRestoration);

        // the store initializes again (a new session) and restores the bundle
        Object.Destroy(IAPManager.instance.gameObject);
        Frames(1);
        Frames(() => IAPManager.instance.IsInitialized);

        Assert.Equal(new List<string> { MOONMOON }, Player.ListRestoration);
    }
}
