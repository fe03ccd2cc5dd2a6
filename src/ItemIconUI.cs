/*
 * Fills an item icon with an optional count text, a star marker for the item's star value, and an
 * icon prefab. The prefab is loaded asynchronously and placed behind the other children.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemIconUI : MonoBehaviour {

    /// <summary>
    /// params
    /// </summary>
    protected const string ITEM_ICON = "ItemIcon/";

    /// <summary>
    /// UI
    /// </summary>
    public Text textCount;
    public GameObject imageStar1;
    public GameObject imageStar2;
    public GameObject imageStar3;
    public GameObject imageStar4;
    public GameObject imageStar5;
    public Image imageIcon;
    
    /// <summary>
    /// private
    /// </summary>
    protected ItemData itemData;

    /// <summary>
    /// A count of 0 or more shows "x" plus the count, so 0 shows "x0". A negative count hides the
    /// count text when one is assigned.
    /// </summary>
    public void Setup(ItemData itemData, int count = -1, bool setIconRaycastTarget = false, bool checkGameObject = true) {
        this.itemData = itemData;
        if (count >= 0) {
            textCount.text = "x" + count;
        } else if (textCount != null) {
            textCount.enabled = false;
        }
        // Only the marker for the matching star is activated; 0 shows none, and values outside 0
        // to 5 are logged.
        switch (itemData.star) {
            case 0:
                break;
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
            default:
                Debug.LogError("Item's star error");
                break;
        }
        // Loaded from "ItemIcon/" plus the item's icon name. The callback skips work when this
        // transform is gone; SetAsFirstSibling makes the icon draw beneath the stars and count.
        ResourceManager.instance.LoadGameObject<Transform>(ITEM_ICON + itemData.icon, (icon) => {
            if (this.transform != null) {
                icon.SetParent(this.transform, false);
                icon.SetAsFirstSibling();
                imageIcon = icon.GetComponent<Image>();
                // Makes the icon the parent Button's target graphic so the button's transitions
                // apply to it; this needs a parent transform.
                if (setIconRaycastTarget) {
                    imageIcon.raycastTarget = true;
                    Button btn = this.transform.parent.GetComponent<Button>();
                    if (btn)
                        btn.targetGraphic = imageIcon;
                }
            }
        }, checkGameObject ? gameObject : null);
    }
}
