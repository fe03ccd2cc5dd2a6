/*
 * Drives the shop screen's two layouts: a pack layout filled from the shop table when the screen
 * starts, and a violet layout built on first demand from in-app products. Both builds run as
 * MovementEffects coroutines that wait for their table to load before reading it. The violet items
 * are created once behind a flag, so later opens only toggle the layouts and the violet amount
 * window. A purchasing event from violet items shows or hides a blocker image while a purchase is
 * pending.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine.Purchasing;

public class ShopUI : ZalvanoUIBase
{
    #region const
    public const string PATH_ASSET = "UI/ui_shop";
    #endregion

    /// <summary>
    /// Must hold at least as many entries as shop rows, since row i sets up entry i.
    /// </summary>
    public ShopItemUIBase[] listShopItemUI;

    public GameObject layoutPack;
    public GameObject layoutViolet;

    public Transform shopVioletItemUIContent;

    public ShopVioletItemUI shopVioletItemUI;

    public GameObject imageBlocker;

    /// <summary>
    /// Set on the first violet build so the products are instantiated only once.
    /// </summary>
    private bool isStartSetupVioletLayout;

    private ShopData tmpShopData;

    public bool OpenMoonMoonPackLayout;

    private bool isBattleBoss;

    #region get/set
    public bool IsBattleBoss
    {
        get { return isBattleBoss; }
        set { isBattleBoss = value; }
    }
    #endregion

    void Start()
    {
        // Registered here and unregistered in OnDestroy so the blocker handler does not outlive
        // the screen.
        EventManager.instance.RegisterEvent(EventManager.EventID.ShopUiPurchasing, OnShopUiPurchasing);

        ZalvanoPlayerData.instance.UpdateToNewChestCount();
        SetupShopLayout();
    }

    protected override void OnDestroy()
    {
        // Hides the violet amount window in case the violet layout was open when the screen went
        // away.
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
        base.OnDestroy();
        EventManager.instance.UnRegisterEvent(EventManager.EventID.ShopUiPurchasing, OnShopUiPurchasing);
    }
    public void SetupShopLayout()
    {
        Timing.RunCoroutine(StartSetupShopLayout());
    }

    public void SetupVioletLayout()
    {
        Timing.RunCoroutine(StartSetupVioletLayout());
    }

    IEnumerator<float> StartSetupShopLayout()
    {
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ShopTable>("shop")));
        ShopTable shopTable = TableManager.instance.GetLoadedTable<ShopTable>("shop");

        List<ShopData> listShopData = shopTable.GetAllShopData();
        for (int i = 0; i < listShopData.Count; i++)
        {
            listShopItemUI[i].Setup(this, listShopData[i]);
            // During this tutorial step the costViolet item is moved to the top of its parent.
            if (listShopData[i].id == "costViolet" && TutorialManager.instance.tutorialStep == TutorialManager.TUTORIAL_STEP.STEP_FREE_CHEST_2)
                listShopItemUI[i].transform.SetSiblingIndex(0);
        }

        // Tells the tutorial that the shop items are in place.
        TutorialManager.instance.TargetUIloadingComplete = true;
    }

    IEnumerator<float> StartSetupVioletLayout()
    {
        layoutPack.SetActive(false);
        layoutViolet.SetActive(true);
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, true);
        if (!isStartSetupVioletLayout)
        {
            isStartSetupVioletLayout = true;
            // The product list comes from IAPManager, so it must be initialized first; the wait
            // polls once per frame.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitIAPManagerInit()));
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ShopVioletTable>("shop_violet")));
            var shopVioletTable = TableManager.instance.GetLoadedTable<ShopVioletTable>("shop_violet").dicTableData;


            List<UnityEngine.Purchasing.Product> productList = IAPManager.instance.GetProductList();
            foreach (UnityEngine.Purchasing.Product product in productList)
            {
                ShopVioletData shopVioletData = null;
                // Only products with a matching shop_violet row get an item; the others are
                // skipped.
                if (shopVioletTable.TryGetValue(product.definition.id, out shopVioletData))
                {
                    ShopVioletItemUI itemUI = Instantiate(shopVioletItemUI);
                    itemUI.transform.SetParent(shopVioletItemUIContent, false);
                    itemUI.gameObject.SetActive(true);
                    itemUI.Setup(shopVioletData, product);
                    // Creating one item per frame spreads the instantiation over several frames.
                    yield return Timing.WaitForOneFrame;
                }
            }
        }
    }

    IEnumerator<float> StartWaitIAPManagerInit()
    {
        while (!IAPManager.instance.IsInitialized)
        {
            yield return Timing.WaitForOneFrame;
        }
    }

    public void SetupPackWindowLayout(ShopData data)
    {
        UIManager.instance.OpenUI<ShopPackWindowUI>("UI/ui_shop_pack_window",(ui) =>
        {
            ui.Setup(data, this);
        });
    }

    public void OnClickCloseVioletLayout()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        layoutPack.SetActive(true);
        layoutViolet.SetActive(false);
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
    }

    void OnShopUiPurchasing(params object[] args)
    {
        // args[0] is the bool sent by violet items: true before a purchase starts and false when
        // its callback runs.
        imageBlocker.SetActive((bool)args[0]);
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
        base.OnClickCloseBtn();
    }
}
