/*
 * Shows one in-app violet product and runs its purchase. Setup picks first-purchase or normal text
 * and icon by whether the product id is in the player's first-purchase list. A successful purchase
 * credits violet, saves the player data and calls Setup again, so the card switches to its normal
 * look. The ShopUiPurchasing event is raised true before buying and false in the callback, which
 * ShopUI uses to block input.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.ObscuredTypes;

public class ShopVioletItemUI : MonoBehaviour
{
    #region consts
    const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";
    const string SOUNDFX_BTN_SOUND_BUY_OK = "lvup_general";

    const string UI_SHOP_FIRST_PURCHASE_VIOLET = "UI_SHOP_FIRST_PURCHASE_VIOLET";
    const string UI_SHOP_FIRST_PURCHASE_VIOLET_ADSKIP = "UI_SHOP_FIRST_PURCHASE_VIOLET_ADSKIP";
    const string UI_SHOP_FIRST_PURCHASE_VIOLET_NAME = "UI_SHOP_FIRST_PURCHASE_VIOLET_NAME";

    #endregion

    public Text textName;
    public Text textDes;
    public Text textPrice;
    public GameObject tagHot;
    public GameObject tagSale;
    public GameObject imageFrame;
    public Image imageIcon;
    public Sprite spriteNormalIcon;
    public Sprite spriteFirstIcon;

    private ShopVioletData _ShopVioletData;
    private Product _product;
    /// <summary>
    /// Read from the first-purchase list in Setup and set true after the first success, so the
    /// bonus is paid once per card.
    /// </summary>
    private bool isPurchased;

    public void Setup(ShopVioletData data, Product product)
    {
        _ShopVioletData = data;
        _product = product;
        textPrice.text = product.metadata.localizedPriceString;

        isPurchased = ZalvanoPlayerData.instance.FirstPurchasedViolet.Exists(x => x == _ShopVioletData.id);
        if (isPurchased)
        {
            textName.text = data.name;
            // Turns backslash-n pairs in the table text into real line breaks.
            textDes.text = data.description.ToString().Replace("\\n", "\n");
            imageFrame.SetActive(false);
            imageIcon.sprite = spriteNormalIcon;
        }
        else
        {
            // The first-purchase name format takes the item name as {0} and the violet amount as
            // {1}.
            textName.text = string.Format(LocalizationManager.instance.GetString(UI_SHOP_FIRST_PURCHASE_VIOLET_NAME, false), data.name, data.violet);
            if (data.skipAds)
            {
                textDes.text = LocalizationManager.instance.GetString(UI_SHOP_FIRST_PURCHASE_VIOLET_ADSKIP);
            }
            else
            {
                textDes.text = LocalizationManager.instance.GetString(UI_SHOP_FIRST_PURCHASE_VIOLET);
            }
            imageFrame.SetActive(true);
            imageIcon.sprite = spriteFirstIcon;
        }

        // Tags are only switched on here: Pop shows the hot tag and Best shows the sale tag.
        switch (data.tag)
        {
            case ShopVioletDataTag.Pop:
                tagHot.SetActive(true);
                break;
            case ShopVioletDataTag.Best:
                tagSale.SetActive(true);
                break;
            default:
                break;
        }
    }

    public void OnCLickItemBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        EventManager.instance.SendEvent(EventManager.EventID.ShopUiPurchasing, true);
        IAPManager.instance.InitiatePurchase(_product.definition.id, PurchaseCallback);
    }

    private void PurchaseCallback(string id, Product product, ResultCode resultCode)
    {
        EventManager.instance.SendEvent(EventManager.EventID.ShopUiPurchasing, false);
        if (resultCode == ResultCode.Success)
        {
            SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_BUY_OK);

            // A first purchase pays double, so a pack of 100 violet gives 200 the first time and
            // 100 after that, and its id is recorded.
            ObscuredInt violet = 0;
            if (isPurchased)
            {
                violet = _ShopVioletData.violet;
            }
            else
            {
                violet = _ShopVioletData.violet * 2;
                ZalvanoPlayerData.instance.FirstPurchasedViolet.Add(_ShopVioletData.id);
                isPurchased = true;
            }
            EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmount, (long)violet);
            // The event carries the amount as a long, while the balance adds it as an int.
            ZalvanoPlayerData.instance.Violet += (int)violet;

            if (_ShopVioletData.skipAds)
            {
                ZalvanoPlayerData.instance.CanSkipAd = true;
            }

            //存檔
            string data = ZalvanoPlayerData.SaveToPlayerPrefs();
            // Player data is written to PlayerPrefs on every success and is also sent to the login
            // service when the player is logged in.
            if (ZalvanoLoginManager.instance.IsLogined)
            {
                ZalvanoLoginManager.instance.SaveData(data);
            }

            // IsFirstPurchase picks a plain success message; otherwise the thank-you screen opens.
            if (ZalvanoPlayerData.instance.IsFirstPurchase)
            {
                UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (ui) =>
                {
                    ui.Setup(LocalizationManager.instance.GetString("UI_SHOP_PURCHASE_SUCCESS", false), null, null, null);
                });
            }
            else
            {
                UIManager.instance.OpenUI<ThankYouUI>("UI/ui_thankyou",null);
            }
            //Refresh
            Setup(_ShopVioletData, _product);
        }
        else
        {
            // Unknown shows a localized message, and any other result code shows its enum name.
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (ui) =>
            {
                if(resultCode == ResultCode.Unknown)
                    ui.Setup("Purchase Failed", LocalizationManager.instance.GetString("SHOP_RETURNCODE_UNKNOWN", false), null, null);
                else
                    ui.Setup("Purchase Failed", resultCode.ToString(), null, null);

            });
        }
    }
}
