/*
 * Dialog offered when the player fails against a boss. Retiring closes it and announces
 * RetireUiBossBtn. Continuing opens a cost confirmation. The confirm button there is enabled only
 * when the player's Violet covers the configured cost. Confirming closes this dialog, takes the
 * cost and announces ContinueUiBossBtn.
 */
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

using DentedPixel;
using UnityEngine.EventSystems;

public class RetireUI : ZalvanoUIBase {
    #region fields
    [SerializeField]
    public Button costBtn;
    [SerializeField]
    public Text textCost;
    #endregion

    #region private property
    private bool isClick = false;
    #endregion

    #region public property
    /// <summary>
    /// Read from the shared config each time, so a config change applies to the next click.
    /// </summary>
    public int violetCost {
        get {
            return ZalvanoDefineScriptableObject.instance.continueCost;
        }
    }
    #endregion

    #region public function

    public void OnClickRetireBtn() {

        // Sends false on UpdateVioletAmountWindow before closing. The continue path does the same.
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);

        // RetireUiBossBtn is sent from the close callback, so it goes out after the closing
        // animation.
        UIManager.instance.CloseCurrentUI(() => {
            // event always call at last
            EventManager.instance.SendEvent(EventManager.EventID.RetireUiBossBtn);
        }, UIManager.TransferEffect.ANIMATION);
    }


    public void OnClickContinueBtn() {
        UIManager.instance.OpenUI<CommonCostInfoUI>("UI/ui_commonCostInfo", (comp) => {

            // Confirm is enabled only when Violet >= cost: with a cost of 30, 30 Violet allows it
            // and 29 does not.
            comp.YesBtn.interactable = (ZalvanoPlayerData.instance.Violet >= this.violetCost ? true : false);

            string desc = string.Format(LocalizationManager.instance.GetString("UI_RETIRE_COST_CONFIRM"), this.violetCost);
            comp.Setup(desc, null, ContinueBtnCB, () => {
                Debug.Log("OnClickBtnCancel: cancel");
            });
        }, UIManager.TransferEffect.FADE, false);
    }

    void ContinueBtnCB() {

        // Only the first confirm goes through. isClick is never reset in this class, so a second
        // tap cannot charge the cost twice.
        if (isClick) return;
        isClick = true;

        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);

        base.OnClickCloseBtn();

        // Example: 50 Violet with a cost of 30 leaves 20.
        ZalvanoPlayerData.instance.Violet -= this.violetCost;

        EventManager.instance.SendEvent(EventManager.EventID.ContinueUiBossBtn);
    }
    #endregion

    #region private funciton

    #endregion
}
