/*
 * Base behaviour for one shop banner. Setup shows or hides it from the data's visible flag and
 * picks a sprite for the current language. A click plays a sound, then opens the violet layout for
 * the id "violet" or the pack window for this data.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemUIBase : MonoBehaviour {
    private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

    [SerializeField]
    private Image imageBanner;

    [SerializeField]
    private Sprite[] listLocalizationSprite;

    protected ShopUI tmpShopUI;
    protected ShopData tmpData;

    /// <summary>
    /// References are stored only when the banner is shown, so OnClickBanner relies on a visible
    /// Setup having run first.
    /// </summary>
    public virtual void Setup(ShopUI shopUI, ShopData data)
    {
        if (data.visable)
        {
            SetupLocalizationSprite();

            gameObject.SetActive(true);

            tmpShopUI = shopUI;
            tmpData = data;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public virtual void OnClickBanner() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        
        if(tmpData.id == "violet") {
            tmpShopUI.SetupVioletLayout();
        }
        else {
            tmpShopUI.SetupPackWindowLayout(tmpData);
        }
    }

    protected void SetupLocalizationSprite()
    {
        // Indexes 0 to 3 serve traditional Chinese, simplified Chinese, English and Japanese, so
        // the array needs four sprites; any other language keeps the current sprite.
        switch (LocalizationManager.instance.CurrentLanguage)
        {
            case Language.Chinese_TW:
                imageBanner.sprite = listLocalizationSprite[0];
                break;
            case Language.Chinese_CN:
                imageBanner.sprite = listLocalizationSprite[1];
                break;
            case Language.English:
                imageBanner.sprite = listLocalizationSprite[2];
                break;
            case Language.Japanese:
                Debug.LogError("TODO 需要補banner語系");
                imageBanner.sprite = listLocalizationSprite[3];
                break;
            default:
                break;
        }
    }
}
