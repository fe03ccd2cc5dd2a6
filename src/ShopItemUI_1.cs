/*
 * Banner variant hidden once MoonMoon is owned or its id is in the restoration list; otherwise it
 * is set up like the base, and it can open its own window at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemUI_1 : ShopItemUIBase {

    public override void Setup(ShopUI shopUI, ShopData data)
    {
        if (ZalvanoPlayerData.instance.MoonMoon || ZalvanoPlayerData.instance.ListRestoration.Find(x => x == data.id) != null)
        {
            Debug.LogError("ZalvanoPlayerData.instance.MoonMoon=" + ZalvanoPlayerData.instance.MoonMoon);
            gameObject.SetActive(false);
        }
        else
        {
            if (data.visable)
            {
                SetupLocalizationSprite();

                tmpShopUI = shopUI;
                tmpData = data;

                gameObject.SetActive(true);

                // The request flag is cleared before the click so the window opens only once; the
                // fields above must already be set because OnClickBanner reads them.
                if (shopUI.OpenMoonMoonPackLayout)
                {
                    shopUI.OpenMoonMoonPackLayout = false;
                    OnClickBanner();
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
