/*
 * Fills a weapon icon with an image prefab loaded from a small or large folder, a star marker, a
 * level badge and an element badge. The image load is requested first but completes later, so
 * badges are set before the image appears. The loaded image replaces any previous imageIcon and
 * goes first among the children, so the badges draw over it. Setup can be run again on the same
 * instance because it resets the stars and destroys the earlier image.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponIconUI : MonoBehaviour {

    /// <summary>
    /// params
    /// </summary>
    protected const string WEAPON_ICON_S = "WeaponIcon_S/";
    protected const string WEAPON_ICON = "WeaponIcon/";

    /// <summary>
    /// UI
    /// </summary>
    public bool isSmallIcon;
    public GameObject imageStar1;
    public GameObject imageStar2;
    public GameObject imageStar3;
    public GameObject imageStar4;
    public GameObject imageStar5;

    public GameObject imageLv;
    public Text textLv;

    public Image imageElement;
    public Sprite spriteFire;
    public Sprite spriteIce;
    public Sprite spriteWind;
    public Sprite spriteHoly;
    public Sprite spriteDark;

    public Image imageIcon;

    /// <summary>
    /// private
    /// </summary>
    protected WeaponData weaponData;

    /// <summary>
    /// A level of 0 or more is shown and a negative one hides the badge. ignoreStar leaves all
    /// stars off, ignoreElement leaves the element badge untouched, and checkGameObject passes this
    /// GameObject to the loader.
    /// </summary>
    public virtual void Setup(WeaponData weaponData, int level = 0, bool setIconRaycastTarget = false,
        bool ignoreStar = false, bool ignoreElement = false, bool checkGameObject = true)
    {
        this.weaponData = weaponData;
        if (isSmallIcon) {
            ResourceManager.instance.LoadGameObject<Transform>(WEAPON_ICON_S + weaponData.icon + "_S", (icon) => {
                icon.transform.SetParent(this.transform, false);
                icon.transform.SetAsFirstSibling();
                // Destroying the earlier image keeps repeated Setup calls from stacking images.
                if (null != imageIcon) {
                    Destroy(imageIcon.gameObject);
                }
                imageIcon = icon.GetComponent<Image>();
                if (setIconRaycastTarget) {
                    imageIcon.raycastTarget = true;
                    Button btn = this.transform.parent.GetComponent<Button>();
                    if (btn)
                        btn.targetGraphic = imageIcon;
                }
            }, checkGameObject ? gameObject : null);
        } else {
            ResourceManager.instance.LoadGameObject<Transform>(WEAPON_ICON + weaponData.icon, (icon) => {
                icon.transform.SetParent(this.transform, false);
                icon.transform.SetAsFirstSibling();
                if (null != imageIcon)
                {
                    Destroy(imageIcon.gameObject);
                }
                imageIcon = icon.GetComponent<Image>();
                // Makes the icon the parent Button's target graphic; this needs a parent
                // transform.
                if (setIconRaycastTarget) {
                    imageIcon.raycastTarget = true;
                    Button btn = this.transform.parent.GetComponent<Button>();
                    if (btn)
                        btn.targetGraphic = imageIcon;
                }
            }, checkGameObject ? gameObject : null);
        }
        
        // All stars are cleared first so a reused icon shows only the current star.
        imageStar1.SetActive(false);
        imageStar2.SetActive(false);
        imageStar3.SetActive(false);
        imageStar4.SetActive(false);
        imageStar5.SetActive(false);
        if (!ignoreStar) {
            switch (weaponData.star) {
                case 1:
                    imageStar1.SetActive(true);
                    break;
                case 2:
                    imageStar2.SetActive(true);
                    break;
                case 3:
                    imageStar3.SetActive(true);
                    break;
                case 4:
                    imageStar4.SetActive(true);
                    break;
                case 5:
                    imageStar5.SetActive(true);
                    break;
                // Star 0 also lands here and is logged, unlike ItemIconUI, where 0 means no star.
                default:
                    Debug.LogError("weaponData.star error");
                    break;
            }
        }
        
        // The level badge is handled only when imageLv is assigned, and textLv is then used with
        // it.
        if (imageLv != null) {
            if (level >= 0) {
                textLv.text = level.ToString();
                textLv.gameObject.SetActive(true);
                imageLv.SetActive(true);
            } else {
                textLv.gameObject.SetActive(false);
                imageLv.SetActive(false);
            }
        }

        // The badge is hidden first and shown only for an element other than none. An element not
        // listed below shows the badge with whatever sprite it already had.
        if (!ignoreElement && imageElement != null) {
            imageElement.gameObject.SetActive(false);
            if (weaponData.element != ZalvanoElement.none) {
                switch (weaponData.element) {
                    case ZalvanoElement.fire:
                        imageElement.sprite = spriteFire;
                        break;
                    case ZalvanoElement.ice:
                        imageElement.sprite = spriteIce;
                        break;
                    case ZalvanoElement.wind:
                        imageElement.sprite = spriteWind;
                        break;
                    case ZalvanoElement.holy:
                        imageElement.sprite = spriteHoly;
                        break;
                    case ZalvanoElement.dark:
                        imageElement.sprite = spriteDark;
                        break;
                    default:
                        break;
                }
                imageElement.gameObject.SetActive(true);
            }
        }
    }
}
