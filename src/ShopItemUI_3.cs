/*
 * Banner variant hidden once Modea is set by a purchase; otherwise shown only for visible data and
 * a current character of at least level 40, so level 39 still hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemUI_3 : ShopItemUIBase {

    public override void Setup(ShopUI shopUI, ShopData data)
    {
        if (ZalvanoPlayerData.instance.Modea)
        {
            Debug.LogError("已購買過 莫迪亞組合包");
            gameObject.SetActive(false);
        }
        else
        {
            if (data.visable && ZalvanoPlayerData.instance.GetCurrentCharacterData().Level >= 40)
            {
                SetupLocalizationSprite();

                tmpShopUI = shopUI;
                tmpData = data;

                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
