/*
 * Runs in-app purchases through Unity IAP as a single persistent instance. Awake starts a
 * coroutine that waits for localization, loads the shop and violet shop tables, registers their
 * products and starts store initialization. A purchase stores its product id and callback, and the
 * store listener methods end it with a result code. A purchase that arrives without a matching
 * pending request is recorded in the player's restoration list instead.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// 購買結果
/// </summary>
public enum ResultCode
{
    Success,
    /// <summary>
    /// OnPurchaseFailed maps the store's failure reasons to these members by name; a reason with no
    /// matching name becomes Unknown.
    /// </summary>
    PurchasingUnavailable,
    ExistingPurchasePending,
    ProductUnavailable,
    SignatureInvalid,
    UserCancelled,
    PaymentDeclined,
    DuplicateTransaction,
    Unknown,
}

/// <summary>
/// 內購管理
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    private static IAPManager m_instance = null;

    #region Static Variable
    public static IAPManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject(nameof(IAPManager)).AddComponent<IAPManager>();
            }
            return m_instance;
        }
    }
    #endregion

    #region Variable
    private IStoreController m_StoreController;

    private string purchasingId;
    private Action<string, Product, ResultCode> onPurchaseCallback;
    #endregion

    public bool IsInitialized
    {
        // Becomes true only after OnInitialized runs, and stays false if initialization fails.
        get { return m_StoreController != null; }
    }

    #region MonoBehaviour
    private void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        m_instance = this;

        Timing.RunCoroutine(StartInitializePurchasing());
    }
    #endregion

    #region Method
    /// <summary>
    /// 商城的組合包與違石商品 (表格的文字需要語系)
    /// </summary>
    private IEnumerator<float> StartInitializePurchasing()
    {
        while (!LocalizationManager.instance.IsInitialized)
        {
            yield return Timing.WaitForOneFrame;
        }
        // Waits for each table load to finish, because the loop below reads the tables.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ShopTable>(ShopTable.TABLE_NAME)));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ShopVioletTable>(ShopVioletTable.TABLE_NAME)));

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (ShopData data in TableManager.instance.GetLoadedTable<ShopTable>(ShopTable.TABLE_NAME).GetAllVisableShopData())
        {
            builder.AddProduct(data.id, data.productType);
        }
        foreach (string id in TableManager.instance.GetLoadedTable<ShopVioletTable>(ShopVioletTable.TABLE_NAME).dicTableData.Keys)
        {
            // Every key of the violet table becomes a consumable product id.
            builder.AddProduct(id, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public List<Product> GetProductList()
    {
        // Copies the store's products into a new list. The store must be initialized first,
        // because m_StoreController is null until then.
        return new List<Product>(m_StoreController.products.all);
    }

    public void InitiatePurchase(string id, Action<string, Product, ResultCode> cb)
    {
        // Only one purchase is tracked at a time, so a new call replaces the id and callback of
        // any pending one.
        purchasingId = id;
        onPurchaseCallback = cb;
        m_StoreController.InitiatePurchase(m_StoreController.products.WithID(id));
    }

    public void AddItem(string itemId)
    {
        int id = 0;
        // Ids that fail to parse or equal 0 are ignored. For example, "12" adds one of item 12,
        // while "0" or "abc" does nothing.
        if (int.TryParse(itemId, out id) && id != 0)
        {
            ZalvanoPlayerData.instance.AddItemCount(id, 1);
        }
    }

    public void AddPartner(string partnerId)
    {
        int id = 0;
        if (int.TryParse(partnerId, out id) && id != 0)
        {
            ZalvanoPlayerData.instance.UnlockPartner(id);
        }
    }

    public void AddWeapon(string weaponId)
    {
        int id = 0;
        if (int.TryParse(weaponId, out id) && id != 0)
        {
            ZalvanoPlayerData.instance.AddWeapon(id);
        }
    }

    private void EndPurchase(string id, Product product, ResultCode resultCode)
    {
        // Clears the pending state before calling back, so the callback can start another purchase
        // without its new state being cleared afterwards.
        Action<string, Product, ResultCode> cb = onPurchaseCallback;
        onPurchaseCallback = null;
        purchasingId = null;
        cb(id, product, resultCode);
    }
    #endregion

    #region IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("IAPManager.OnInitializeFailed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;
        // The result goes to the caller only when a callback is pending and the id matches. Any
        // other purchase is added to the restoration list once.
        if (onPurchaseCallback != null && purchasingId == id)
        {
            EndPurchase(id, args.purchasedProduct, ResultCode.Success);
        }
        else if (!ZalvanoPlayerData.instance.ListRestoration.Contains(id))
        {
            //恢復購買: 設定頁領取
            ZalvanoPlayerData.instance.ListRestoration.Add(id);
        }
        // Complete confirms the purchase to the store, even when it was only queued for
        // restoration.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.LogError("IAPManager.OnPurchaseFailed: " + product.definition.id + " " + failureReason);
        ResultCode resultCode;
        // Maps the reason by enum member name; for example, UserCancelled becomes
        // ResultCode.UserCancelled.
        if (!Enum.TryParse(failureReason.ToString(), out resultCode))
        {
            resultCode = ResultCode.Unknown;
        }
        // Without a pending callback, the failure is only logged.
        if (onPurchaseCallback != null)
        {
            EndPurchase(product.definition.id, product, resultCode);
        }
    }
    #endregion
}
