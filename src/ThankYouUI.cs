/*
 * Gives the first-purchase reward once, when this dialog starts. If it has not been claimed, it
 * marks it claimed, unlocks partner 502, saves, and asks for the partner skill buffs to be
 * refreshed; otherwise it logs an error.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThankYouUI : ZalvanoUIBase {
    #region fields
    #endregion

    #region Unity function

    // Use this for initialization
    void Start() {
        if (!ZalvanoPlayerData.instance.IsFirstPurchase) {
            // The flag is set before the unlock and the save, so the saved data already records
            // the reward as claimed.
            ZalvanoPlayerData.instance.IsFirstPurchase = true;

            ZalvanoPlayerData.instance.UnlockPartner(502);

            ZalvanoPlayerData.SaveToPlayerPrefs();

            EventManager.instance.SendEvent(EventManager.EventID.UpdatePartnerSkillBuff);

        } else {
            Debug.LogError("已經領過首次購買獎勵");
        }
    }
    #endregion

    #region private function

    #endregion

    #region public function

    #endregion
}
