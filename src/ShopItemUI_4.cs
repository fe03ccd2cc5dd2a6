/*
 * Banner variant hidden once DogePack is set by a purchase; otherwise shown only for visible data
 * and a current character level of 20 or more, so level 19 hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemUI_4 : ShopItemUIBase {

    public override void Setup(ShopUI shopUI, ShopData data)
    {
        if (ZalvanoPlayerData.instance.DogePack)
        {
            Debug.LogError("已購買過 恭喜發柴組合包");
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
