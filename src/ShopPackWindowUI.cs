/*
 * Popup that shows one shop entry in one of two layouts: a violet-cost gacha layout (ids
 * costViolet and costViolet_limit, layouts[1]) with random preview partners, one per card slot, or
 * a real-money pack layout (layouts[0]) priced from the store product list. Setup removes the
 * previous banner and icon, resizes the backgrounds and builds the matching layout. The buy button
 * opens the chest UI, an info popup, or a store purchase whose result arrives in PurchaseCallback;
 * the isClick lock stays set until the chosen path's callback releases it. CloseWindow clears the
 * entry, returns the shop to its main layout and fades out before the base close.
 */
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class ShopPackWindowUI : ZalvanoUIBase {
    private const string BANNER_PATH = "Banner/";
    private const string PARTNERICON_UI = "PartnerIcon/pt_icon_ui";

    private const string SHOP_CHEST_MESSAGE_LINE0 = "SHOP_CHEST_MESSAGE_LINE0";
    private const string SHOP_CHEST_MESSAGE_LINE1 = "SHOP_CHEST_MESSAGE_LINE1";
    private const string SHOP_CHEST_MESSAGE_LINE2 = "SHOP_CHEST_MESSAGE_LINE2";
    private const string SHOP_CHEST_VIOLET_NOT_ENOUGH = "SHOP_CHEST_VIOLET_NOT_ENOUGH";
    private const string SHOP_CHEST_IS_BATTLE_BOSS = "SHOP_CHEST_IS_BATTLE_BOSS";

    public Transform bannerPos;
    public CanvasGroup canvasGroup;
    public Transform imageIconglow;
    public Text textName;
    public Text textSP;
    public GameObject[] layouts;
    public Button btn_buy;
    public Text textViolet;
    public Text textPrice;
    public Text textLine1;
    public Text textLine2;
    public Image ImgViolet;
    public Text textBuyPackInfo;

    /// <summary>
    /// The entry currently shown; it is null after CloseWindow or a confirmed violet top-up, and
    /// then the buy button does nothing.
    /// </summary>
    private ShopData tmpShopData;
    /// <summary>
    /// Partner icon and banner instances loaded for the current entry; Setup destroys both before
    /// new ones load.
    /// </summary>
    private GameObject tmpIcon;
    private GameObject bannerObj;
    //與商店主畫面溝通
    private ShopUI shopUI;

    public RectTransform rectBg;
    public RectTransform rectInfoBg;
    public Transform[] cardsPos;
    public GameObject goBlocker;

    //＃2020.5.2 實作註1
    private string[] infoNames = new string[3];
    /// <summary>
    /// Name and description of each preview card, filled per card slot by StartLoadPtIcon and read
    /// by the press-and-hold info box; each array holds three entries, so there can be at most
    /// three card slots.
    /// </summary>
    private string[] infoDescs = new string[3];

    /// <summary>
    /// Handle of the preview loader, kept so CloseWindow can stop it if the window closes mid-load.
    /// </summary>
    private CoroutineHandle coroutineHandleStartLoadPtIcon;

    /// <summary>
    /// Buy-button lock: set when a click finds an entry, and cleared only in the callbacks of the
    /// path taken.
    /// </summary>
    private bool isClick;

    /// <summary>
    /// Destroys the banner and partner icon left by the previous entry, then keeps the entry and
    /// the shop for the buy and close paths.
    /// </summary>
    public void Setup(ShopData data, ShopUI p_shopUI) {
        Destroy(tmpIcon);
        Destroy(bannerObj);
        tmpShopData = data;

        shopUI = p_shopUI;

        //更新違石顯示
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, true);

        // The violet entries get the taller backgrounds (650 and 292 high instead of 597 and 204)
        // and are built at once; pack entries wait in a coroutine for store initialisation.
        if (tmpShopData.id == "costViolet" || tmpShopData.id == "costViolet_limit") {
            textBuyPackInfo.gameObject.SetActive(false);
            rectBg.sizeDelta = new Vector2(600f, 650f);
            rectInfoBg.sizeDelta = new Vector2(487f, 292f);

            SetupVioletPackLayout();
        } else {
            rectBg.sizeDelta = new Vector2(600f, 597f);
            rectInfoBg.sizeDelta = new Vector2(487f, 204f);
            textBuyPackInfo.gameObject.SetActive(true);
            Timing.RunCoroutine(StartSetupPackLayout());
        }
        // Set at the end of both branches, so for pack entries it is raised before the coroutine
        // has finished building the layout.
        TutorialManager.instance.TargetUIloadingComplete = true;
    }

    /// <summary>
    /// 違石抽卡的設置
    /// </summary>
    private void SetupVioletPackLayout() {
        // The banner loads asynchronously and is kept in bannerObj so the next Setup can destroy
        // it.
        ResourceManager.instance.LoadGameObject<Transform>(BANNER_PATH + tmpShopData.banner, (Transform banner) => {
            if (null != banner) {
                bannerObj = banner.gameObject;
                banner.SetParent(bannerPos, false);
            }
        }, null);

        //抽卡預告人物頭像
        coroutineHandleStartLoadPtIcon = Timing.RunCoroutine(StartLoadPtIcon());

        // Switches to the violet layout; the price text is cleared and the cost label shows the
        // configured gacha cost instead.
        layouts[0].SetActive(false);
        layouts[1].SetActive(true);
        ImgViolet.gameObject.SetActive(true);

        textLine1.text = LocalizationManager.instance.GetString(SHOP_CHEST_MESSAGE_LINE0);
        textLine2.text = LocalizationManager.instance.GetString(SHOP_CHEST_MESSAGE_LINE1);
        textPrice.text = string.Empty;
        ImgViolet.GetComponentInChildren<Text>().text = ZalvanoDefineScriptableObject.instance.gachaCost.ToString();

        gameObject.SetActive(true);
        // Starts transparent and fades in over 0.2 seconds.
        canvasGroup.alpha = 0f;
        LeanTween.alphaCanvas(canvasGroup, 1f, 0.2f);
    }

    /// <summary>
    /// 讀取抽卡預告人物頭像
    /// </summary>
    /// <returns></returns>
    private IEnumerator<float> StartLoadPtIcon() {
        // Only the chest table is loaded here; the item and partner tables are read with
        // GetLoadedTable and so must already be loaded.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ChestTable>("chest")));

        ChestTable chestTable = TableManager.instance.GetLoadedTable<ChestTable>("chest");
        ItemTable itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item");

        List<ChestData> tempListChestData = null;
        // costViolet takes its candidates from GetChestListByRank(1, 5), the limited entry from
        // GetChestListByShowPreview(2).
        if (tmpShopData.id == "costViolet") {
            tempListChestData = chestTable.GetChestListByRank(1, 5);
        }
        else {
            tempListChestData = chestTable.GetChestListByShowPreview(2);
        }

        List<PartnerData> tempPartnerDataList = TableManager.instance.GetLoadedTable<PartnerTable>("partner").GetPartberDataByRank(5);

        // Each slot takes a random entry and removes it, so no entry repeats; the list needs at
        // least as many entries as slots, e.g. three slots and five entries leave two unused.
        for (int i = 0; i < cardsPos.Length; i++) {
            int index = UnityEngine.Random.Range(0, tempListChestData.Count);
            ChestData tempChestData = tempListChestData[index];
            // The chest's itemId keys both the partner and item tables, giving the partner shown
            // and its name and description.
            PartnerData tempPartnerData = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData[tempChestData.itemId];
            ItemData itemData = itemTable.dicTableData[tempChestData.itemId];

            //＃2020.5.2 實作註1
            infoNames[i] = itemData.name;
            infoDescs[i] = itemData.des;

            // Copied into per-iteration locals so each asynchronous icon callback parents to its
            // own slot.
            Transform parent = cardsPos[i];
            ResourceManager.instance.LoadGameObject(PARTNERICON_UI, (PartnerIconUI icon) => {
                icon.Setup(tempPartnerData, null, false);
                icon.transform.SetParent(parent, false);
            }, null);
            tempListChestData.RemoveAt(index);
        }
        yield return Timing.WaitForOneFrame;
    }

    /// <summary>
    /// 夥伴、武器商品的設置
    /// </summary>
    /// <returns></returns>
    private IEnumerator<float> StartSetupPackLayout() {
        // Polls once per frame until the store is initialised, since the product list and
        // localized price come from it.
        while (IAPManager.instance.IsInitialized == false) {
            yield return Timing.WaitForOneFrame;
        }
        
        ResourceManager.instance.LoadGameObject<Transform>(BANNER_PATH + tmpShopData.banner, (Transform banner) => {
            if (null != banner) {
                bannerObj = banner.gameObject;
                banner.SetParent(bannerPos, false);
            }
        }, null);

        layouts[0].SetActive(true);
        layouts[1].SetActive(false);
        ImgViolet.gameObject.SetActive(false);

        btn_buy.interactable = true;

        List<Product> productList = IAPManager.instance.GetProductList();
        Product product = productList.Find(x => x.definition.id == tmpShopData.id);
        // With no store product for this id the coroutine stops here, so the window is never
        // activated or faded in.
        if (product == null) {
            Debug.LogError("ShopPackWindowUI.Setup(): 找不到商品id=" + tmpShopData.id);
            yield break;
        }
        textPrice.text = product.metadata.localizedPriceString;
        textSP.text = tmpShopData.sp.ToString();
        textViolet.text = tmpShopData.violet.ToString();

        //---------------------------------------------------------------------
        //特別獎勵 例如: 夥伴、武器
        if ((string)tmpShopData.partner_0 != "0") {
            // A partner_0 of "0" means no special reward; otherwise, if it parses as an integer,
            // the partner's name and icon are shown, the icon kept in tmpIcon for the next Setup
            // to destroy.
            int partnerId = 0;
            if (int.TryParse(tmpShopData.partner_0, out partnerId)) {
                PartnerData tmpData = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData[partnerId];
                textName.text = tmpData.name;
                ResourceManager.instance.LoadGameObject<Transform>("PartnerIcon/" + tmpData.icon, (Transform icon) => {
                    tmpIcon = icon.gameObject;
                    icon.SetParent(imageIconglow, false);
                }, null);
            }
        }

        gameObject.SetActive(true);
        canvasGroup.alpha = 0f;
        LeanTween.alphaCanvas(canvasGroup, 1f, 0.2f);
    }

    /// <summary>
    /// 購買按鈕點下去後短暫Lock
    /// </summary>
    public void OnClickPackWindowBtnBuy() {
        // A second click while a path is pending is ignored; with no entry nothing happens and the
        // lock stays open.
        if (isClick) {
            return;
        }
        if (tmpShopData != null) {
            isClick = true;
            switch (tmpShopData.id) {
                case "costViolet":
                    // During the free chest tutorial steps the chest opens in tutorial mode,
                    // before the battle and cost checks.
                    if (TutorialManager.instance.tutorialStep == TutorialManager.TUTORIAL_STEP.STEP_FREE_CHEST_2 || TutorialManager.instance.tutorialStep == TutorialManager.TUTORIAL_STEP.STEP_FREE_CHEST_3) {
                        // The back button stays locked and the violet layout hidden until
                        // UiChestCloseCb restores them after the chest closes.
                        UIManager.instance.StopUseBackBtn = true;
                        EventManager.instance.SendEvent(EventManager.EventID.BattlePauseEvent, false);
                        layouts[1].SetActive(false);
                        UIManager.instance.OpenUI<ShopChestUI>("UI/ui_chest", (ShopChestUI ui) => {
                            EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
                            ui.Setup(p_isTutorial: true, p_groupId: 1, p_cb: UiChestCloseCb);
                            isClick = false;
                        }, UIManager.TransferEffect.FADE, faceMoveOut: false);
                    }
                    else if (shopUI.IsBattleBoss || ZalvanoPlayerData.instance.SelectRealmIdx != -1 || ZalvanoPlayerData.instance.SelectGodRealmIdx != -1 || RankingManager.instance.isActive) {
                        // Gacha is refused during a boss battle, a realm or god realm selection
                        // (any index other than -1) or active ranking; the popup only releases the
                        // lock.
                        UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (CommonInfoUI ui) => {
                            ui.Setup(string.Empty, LocalizationManager.instance.GetString(SHOP_CHEST_IS_BATTLE_BOSS)
                                , null, null);
                            isClick = false;
                        }, UIManager.TransferEffect.FADE, false);
                    } else if (ZalvanoPlayerData.instance.Violet < ZalvanoDefineScriptableObject.instance.gachaCost) {
                        // With fewer violet than the gacha cost, confirming sends the shop to its
                        // violet layout and fades this window out, while cancelling only releases
                        // the lock.
                        UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (CommonInfoUI ui) => {
                            ui.Setup(string.Empty, LocalizationManager.instance.GetString(SHOP_CHEST_VIOLET_NOT_ENOUGH, true), () => {
                                shopUI.SetupVioletLayout();
                                tmpShopData = null;
                                LeanTween.alphaCanvas(canvasGroup, 0f, 0.2f).setOnComplete(()=> {
                                    gameObject.SetActive(false);
                                    isClick = false;
                                });
                            }, ()=> {
                                Debug.Log("OnClickBtnCancel: cancel");
                                isClick = false;
                            });
                        }, UIManager.TransferEffect.FADE, false);
                    } else {
                        // The normal draw uses chest group 1, the same group the proportion popup
                        // shows for costViolet.
                        UIManager.instance.StopUseBackBtn = true;
                        EventManager.instance.SendEvent(EventManager.EventID.BattlePauseEvent, false);
                        layouts[1].SetActive(false);
                        UIManager.instance.OpenUI<ShopChestUI>("UI/ui_chest", (ShopChestUI ui) => {
                            EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
                            ui.Setup(p_isTutorial: false, p_groupId: 1, p_cb: UiChestCloseCb);
                            isClick = false;
                        }, UIManager.TransferEffect.FADE, faceMoveOut: false);
                    }
                    break;

                case "costViolet_limit":
                    // The limited entry repeats the blocking and cost checks without a tutorial
                    // branch, and draws from group 2.
                    if (shopUI.IsBattleBoss || ZalvanoPlayerData.instance.SelectRealmIdx != -1 || ZalvanoPlayerData.instance.SelectGodRealmIdx != -1 || RankingManager.instance.isActive) {
                        UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (CommonInfoUI ui) => {
                            ui.Setup(string.Empty, LocalizationManager.instance.GetString(SHOP_CHEST_IS_BATTLE_BOSS)
                                , null, null);
                            isClick = false;
                        }, UIManager.TransferEffect.FADE, false);
                    } else if (ZalvanoPlayerData.instance.Violet < ZalvanoDefineScriptableObject.instance.gachaCost) {
                        UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (CommonInfoUI ui) => {
                            ui.Setup(string.Empty, LocalizationManager.instance.GetString(SHOP_CHEST_VIOLET_NOT_ENOUGH, true), () => {
                                shopUI.SetupVioletLayout();
                                tmpShopData = null;
                                LeanTween.alphaCanvas(canvasGroup, 0f, 0.2f).setOnComplete(()=> {
                                    gameObject.SetActive(false);
                                    isClick = false;
                                });
                            }, ()=> {
                                Debug.Log("OnClickBtnCancel: cancel");
                                isClick = false;
                            });
                        }, UIManager.TransferEffect.FADE, false);
                    } else {
                        UIManager.instance.StopUseBackBtn = true;
                        EventManager.instance.SendEvent(EventManager.EventID.BattlePauseEvent, false);
                        layouts[1].SetActive(false);
                        UIManager.instance.OpenUI<ShopChestUI>("UI/ui_chest", (ShopChestUI ui) => {
                            EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
                            ui.Setup(p_isTutorial: false, p_groupId: 2, p_cb: UiChestCloseCb);
                            isClick = false;
                        }, UIManager.TransferEffect.FADE, faceMoveOut: false);
                    }
                    break;
                default:
                    // Any other id is a store purchase: the blocker covers the UI and the lock
                    // holds until PurchaseCallback.
                    goBlocker.SetActive(true);
                    EventManager.instance.SendEvent(EventManager.EventID.ShopUiPurchasing, true);
                    IAPManager.instance.InitiatePurchase(tmpShopData.id, PurchaseCallback);
                    break;
            }
        }
    }

    /// <summary>
    /// 跳窗關閉
    /// </summary>
    public void OnClickPackWindowBtnClose() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        // Both layouts are hidden before the fade, so neither shows until the next Setup picks
        // one.
        layouts[0].SetActive(false);
        layouts[1].SetActive(false);
        CloseWindow();
    }

    /// <summary>
    /// Runs once per store result and first undoes the purchase-time lock, blocker and purchasing
    /// event, whatever the outcome.
    /// </summary>
    private void PurchaseCallback(string id, Product product, ResultCode resultCode) {
        isClick = false;
        goBlocker.SetActive(false);
        EventManager.instance.SendEvent(EventManager.EventID.ShopUiPurchasing, false);

        if (resultCode == ResultCode.Success) {
            ZalvanoPlayerData sP = ZalvanoPlayerData.instance;
            // The entry's sp and violet amounts are cast to int and added to the player's totals.
            sP.SP = sP.SP + (int)tmpShopData.sp;
            TipManager.instance.CheckCharacterLvTip(); //更新SP UI時確認一次角色Lv Tip

            ZalvanoPlayerData sV = ZalvanoPlayerData.instance;
            sV.Violet = sV.Violet + (int)tmpShopData.violet;

            IAPManager.instance.AddItem(tmpShopData.item_0);
            IAPManager.instance.AddPartner(tmpShopData.partner_0);
            IAPManager.instance.AddWeapon(tmpShopData.weapon_0);

            int partnerId = 0;
            // Only a partner_0 that parses as an integer and exists in the partner table triggers
            // the bundle handling and the unlock popup.
            if (int.TryParse(tmpShopData.partner_0, out partnerId)) {
                PartnerData tmp;
                if (TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData.TryGetValue(partnerId, out tmp)) {
                    // Each bundle id sets the owned flag its shop banner checks to hide itself,
                    // makes the partner current and refreshes partner state.
                    switch (tmpShopData.id) {
                        case "com.pridefen.eternalsenia2.moonmoonbundle_2":
                            ZalvanoPlayerData.instance.MoonMoon = true;
                            ZalvanoPlayerData.instance.CurrentPartnerID = partnerId;
                            // This bundle also stores a PlayerPrefs flag and marks two tutorial
                            // states as done.
                            PlayerPrefs.SetInt("zalvano_settings_moonmoon", 1);
                            EventManager.instance.SendEvent(EventManager.EventID.SetCurrentPartner);
                            EventManager.instance.SendEvent(EventManager.EventID.UpdatePartnerSkillBuff);
                            EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, new object[] { true, false });
                            //教學步驟:購買Pack存進去
                            TutorialManager.instance.SaveTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON);
                            TutorialManager.instance.SaveTutorial(TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON2);
                            break;
                        case "com.pridefen.eternalsenia2.fairymajicatbundle":
                            ZalvanoPlayerData.instance.FairyMajicat = true;
                            ZalvanoPlayerData.instance.CurrentPartnerID = partnerId;
                            EventManager.instance.SendEvent(EventManager.EventID.SetCurrentPartner);
                            EventManager.instance.SendEvent(EventManager.EventID.UpdatePartnerSkillBuff);
                            // The BP maximum is recalculated only when the purchase happens in the
                            // HomeTop scene.
                            if (SceneManager.instance.CurrentSceneName == "HomeTop") {
                                ZalvanoPlayerData.instance.UpdateBpMax();
                            }
                            break;
                        case "com.pridefen.eternalsenia2.doge":
                            ZalvanoPlayerData.instance.DogePack = true;
                            ZalvanoPlayerData.instance.CurrentPartnerID = partnerId;
                            EventManager.instance.SendEvent(EventManager.EventID.SetCurrentPartner);
                            EventManager.instance.SendEvent(EventManager.EventID.UpdatePartnerSkillBuff);
                            break;
                        case "com.pridefen.eternalsenia2.modeabundle":
                            ZalvanoPlayerData.instance.Modea = true;
                            ZalvanoPlayerData.instance.CurrentPartnerID = partnerId;
                            EventManager.instance.SendEvent(EventManager.EventID.SetCurrentPartner);
                            EventManager.instance.SendEvent(EventManager.EventID.UpdatePartnerSkillBuff);
                            break;
                        default:
                            Debug.LogError("沒有特殊功能: id=" + tmpShopData.id);
                            break;
                    }

                    //特殊武器解鎖
                    UIManager.instance.OpenUI<SkillUnlockUI>("UI/ui_skillunlock", (SkillUnlockUI ui) => {
                        ui.Setup(tmp, true);
                    }, UIManager.TransferEffect.NONE, false);
                } else {
                    Debug.LogError("PartnerTable找不到partner_0資料");
                }
            }

            //回存紀錄檔
            string recordData = ZalvanoPlayerData.SaveToPlayerPrefs(true);
            // The record string returned by the local save is also sent through the login manager
            // when logged in.
            if (ZalvanoLoginManager.instance.IsLogined) {
                ZalvanoLoginManager.instance.SaveData(recordData, null);
            }
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateSp);
            // These events read tmpShopData, so they must come before CloseWindow, which sets it
            // to null.
            EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmount, (long)tmpShopData.violet);
            CloseWindow();

            // The thank-you popup opens only when IsFirstPurchase is false.
            if (!ZalvanoPlayerData.instance.IsFirstPurchase) {
                UIManager.instance.OpenUI<ThankYouUI>("UI/ui_thankyou", null, UIManager.TransferEffect.FADE, false);
            }
        } else {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (CommonInfoUI ui) => {
                // An Unknown result shows localized text; any other failure shows the enum name,
                // and the window closes once the popup has opened.
                if (resultCode == ResultCode.Unknown) {
                    ui.Setup("Purchase Failed", LocalizationManager.instance.GetString("SHOP_RETURNCODE_UNKNOWN"));
                } else {
                    ui.Setup("Purchase Failed", resultCode.ToString());
                }
                CloseWindow();
            }, UIManager.TransferEffect.FADE, false);
        }
    }

    /// <summary>
    /// Shared close path: tmpShopData is nulled before the fade, the shop returns to its main
    /// layout, any running preview load is stopped, and the base close runs only after the 0.2
    /// second fade.
    /// </summary>
    private void CloseWindow() {
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
        tmpShopData = null;
        shopUI.SetupShopLayout();
        Timing.KillCoroutines(coroutineHandleStartLoadPtIcon);
        LeanTween.alphaCanvas(canvasGroup, 0f, 0.2f).setOnComplete(()=> {
            base.OnClickCloseBtn();
        });
    }

    /// <summary>
    /// 開啟夥伴劑率
    /// </summary>
    public void OnClickOpenChestPorportionUI() {
        // Reads tmpShopData when the popup finishes opening, so the window must still hold an
        // entry; costViolet shows group 1, anything else group 2.
        UIManager.instance.OpenUI<ChestProportionUI>("UI/ui_chestProportion", (ChestProportionUI ui) => {
            if (tmpShopData.id == "costViolet") {
                ui.Setup(p_groupId: 1);
            }
            else {
                ui.Setup(p_groupId: 2);
            }
        }, UIManager.TransferEffect.FADE, false);
    }

    /// <summary>
    /// 開箱結束後 相關動畫播完後觸發
    /// </summary>
    private void UiChestCloseCb() {
        // Undoes the chest-opening steps: the back button is re-enabled, the violet layout shown
        // again and the violet amount window reopened.
        UIManager.instance.StopUseBackBtn = false;
        layouts[1].SetActive(true);
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, true);
    }

    //＃2020.5.2 實作註1
    public RectTransform fullInfoBg;
    public Text fullInfoName;
    public Text fullInfoDesc;
    public GameObject fullInfoWindow;

    /// <summary>
    /// Info box sizing: width fixed at 476, base height 90, plus 46 per estimated line, with a line
    /// counted as 410 units of character advance.
    /// </summary>
    private float DESC_WIDTH = 476;
    private float DESC_HEIGHT = 90;
    private float DESC_HEIGHT_CUT = 410;
    private float DESC_HEIGHT_ADD = 46f;

    /// <summary>
    /// An index fills the info box from the preview arrays and sizes it; -1 or no argument hides
    /// it.
    /// </summary>
    private void OnActiveSkillInfoWindow(int idx = -1) {
        if (idx != -1) {
            fullInfoDesc.supportRichText = true;
            fullInfoName.text = infoNames[idx];
            // Descriptions store line breaks as the two characters backslash and n, which become
            // real newlines here.
            fullInfoDesc.text = infoDescs[idx].Replace("\\n", "\n");

            // Example: an estimate of 2 lines gives a height of 90 + 46 × 2 = 182.
            fullInfoBg.sizeDelta = new Vector2(DESC_WIDTH, DESC_HEIGHT + DESC_HEIGHT_ADD * GetTextHeight(fullInfoDesc));

            fullInfoWindow.SetActive(true);
        }
        else {
            fullInfoWindow.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps a second press-down from replacing the open info box until the press is released.
    /// </summary>
    private bool isDown;

    public void OnInfoBtnPressDown(int idx) {
        if (isDown) { return; }
        isDown = true;
        OnActiveSkillInfoWindow(idx);
    }

    public void OnInfoBtnPressUp() {
        isDown = false;
        OnActiveSkillInfoWindow();
    }

    //＃2020.5.9 實作計算描述文字的行數，為了讓描述外框大小一致
    private int GetTextHeight(Text p_text) {
        // Estimates lines by requesting the glyphs, summing each character's advance at the font's
        // own size, then dividing by 410 and rounding half up.
        Text helpText = p_text;
        Font helpFont = helpText.font;

        helpFont.RequestCharactersInTexture(helpText.text, helpFont.fontSize, FontStyle.Normal);

        float length = 0;
        CharacterInfo characterInfo;
        foreach (char c in helpText.text) {
            helpFont.GetCharacterInfo(c, out characterInfo, helpFont.fontSize);
            length += characterInfo.advance;
        }

        // Example: a total advance of 900 gives 900 / 410 ≈ 2.2, plus 0.5 is 2.7, truncated to 2;
        // a total under 205 gives 0.
        return (int)(0.5f + length / DESC_HEIGHT_CUT);
    }
}
