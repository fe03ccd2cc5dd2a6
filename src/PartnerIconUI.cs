/*
 * Shows a partner's star count and loads its icon prefab under this object.
 */
using UnityEngine;

public class PartnerIconUI : MonoBehaviour {

    /// <summary>
    /// params
    /// </summary>
    protected const string PARTNER_ICON = "PartnerIcon/";

    /// <summary>
    /// UI
    /// </summary>
    public GameObject[] imageStars;

    /// <summary>
    /// 夥伴頭像: 星數取玩家的夥伴資料, 沒有時取表格的星數
    /// </summary>
    public void Setup(PartnerData partnerData, ZalvanoPartnerData playerPartnerData, bool checkGameObject = true) {
        int star = null != playerPartnerData ? playerPartnerData.rank : partnerData.star;
        for (int i = 0; i < imageStars.Length; i++) {
            // With star 3 and five star images, images 0 to 2 show and images 3 and 4 hide.
            imageStars[i].SetActive(i < star);
        }
        ResourceManager.instance.LoadGameObject<Transform>(PARTNER_ICON + partnerData.icon, (icon) => {
            if (this.transform != null) {
                icon.SetParent(this.transform, false);
                // The first sibling is drawn first under a UI parent, so the icon stays behind
                // this object's other children.
                icon.SetAsFirstSibling();
            }
        }, checkGameObject ? gameObject : null);
    }
}
