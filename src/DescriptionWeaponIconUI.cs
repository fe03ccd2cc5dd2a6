/*
 * Shows a description popup for the icon's weapon while the pointer is held down, and closes it on
 * release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DescriptionWeaponIconUI : WeaponIconUI, IPointerDownHandler, IPointerUpHandler {
    // UI
    private DescriptionUI descriptionUI;

    // params
    private bool isPressed;

    /// <summary>
    /// The popup opens asynchronously. If the pointer is released before it arrives, the popup is
    /// closed at once instead of being filled with the weapon.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        isPressed = true;

        if (weaponData == null) {
            return;
        }

        UIManager.instance.OpenUI<DescriptionUI>(DescriptionUI.PATH_ASSET, (ui) => {
            descriptionUI = ui;
            if (isPressed) {
                // Offset 0.2 units to the right; DescriptionUI clamps the final x.
                descriptionUI.Setup(weaponData, transform.position + new Vector3(0.2f, 0.0f, 0.0f));
            } else {
                DestroyDescriptionUI();
            }
        }, UIManager.TransferEffect.FADE, false);
    }

    public void OnPointerUp(PointerEventData eventData) {
        isPressed = false;
        DestroyDescriptionUI();
    }

    private void DestroyDescriptionUI() {
        if (descriptionUI != null) {
            descriptionUI.OnClickCloseBtn();
            descriptionUI = null;
        }
    }
}
