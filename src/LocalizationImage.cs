/*
 * Sets an Image's sprite once in Start from a four-entry array, chosen by the language
 * LocalizationManager reports; it does not listen for later language changes, so a SetLanguage
 * call after Start leaves the sprite as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationImage : MonoBehaviour
{
    #region Serialize Field
    [SerializeField] private Image thisImage;
    /// <summary>
    /// Indexed by language: 0 Chinese_TW, 1 Chinese_CN, 2 Japanese, 3 English, so the array needs
    /// at least four entries in that order; a language outside these cases leaves the sprite
    /// unchanged.
    /// </summary>
    [SerializeField] private Sprite[] listLocalizationSprite;
    #endregion
    #region Method
    private void Start()
    {
        switch (LocalizationManager.instance.CurrentLanguage)
        {
            case Language.Chinese_TW:
                thisImage.sprite = listLocalizationSprite[0];
                break;
            case Language.Chinese_CN:
                thisImage.sprite = listLocalizationSprite[1];
                break;
            case Language.Japanese:
                Debug.LogError("TODO 需要補多國語系圖");
                thisImage.sprite = listLocalizationSprite[2];
                break;
            case Language.English:
                thisImage.sprite = listLocalizationSprite[3];
                break;
        }
    }
    #endregion
}
