/*
 * Banner variant hidden once FairyMajicat is set by a purchase; otherwise shown only for visible
 * data and a current character of level 20 or more, so level 19 hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemUI_2 : ShopItemUIBase {

    public override void Setup(ShopUI shopUI, ShopData data)
    {
        if (ZalvanoPlayerData.instance.FairyMajicat)
        {
            Debug.LogError("已購買過 精靈麻糬貓組合包");
            gameObject.SetActive(false);
        }
        else
        {
            if (data.visable && ZalvanoPlayerData.instance.GetCurrentCharacterData().Level >= 20)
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
