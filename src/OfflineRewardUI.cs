/*
 * Dialog shown for the offline reward. On Start it shows the total offline SP, sums the attack of
 * every partner the player owns, and looks up the reward level for that total. The level and the
 * total are written through a localized format string. The yes button sends the reward SP as an
 * event and closes the dialog. The close button only closes it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class OfflineRewardUI : ZalvanoUIBase {
    #region fields
    public Text textRewardSp;
    public Text textPartnerTotalAtk;
    #endregion

    #region const
    private const string SOUNDFX_BTN_SOUND_YES = "lvup_general";
    #endregion

    #region Unity function

    // Use this for initialization
    void Start() {
        // The SP amount is shown after an "X " prefix with no number formatting.
        this.textRewardSp.text = "X " + ZalvanoPlayerData.instance.TotalOfflineRewardSP;

        int partnerTotalAtk = this.GetPartnerTotalAtk();

        OfflineRewardTable table = TableManager.instance.GetLoadedTable<OfflineRewardTable>("offline_reward");
        OfflineRewardData rewardData = table.GetOfflineRewardDataByPartnerTotalAtk(partnerTotalAtk);
        int level = 0;
        // When no reward row matches the attack total, the level shown is 0 instead of failing.
        if (rewardData != null) {
            level = rewardData.offlineSpLv;
        }

        string format = LocalizationManager.instance.GetString("OFFLINEREWARDUI_PARTNER_TOTAL_ATK");
        this.textPartnerTotalAtk.text = string.Format(format, level, partnerTotalAtk);
    }
    #endregion

    #region public function

    #endregion

    #region private function
    /// <summary>
    /// Each owned partner adds its rank-up attack for its rank and star, scaled by its atkmod. The
    /// float sum is truncated to an int, so 123.9 is shown as 123.
    /// </summary>
    private int GetPartnerTotalAtk() {
        Dictionary<int, PartnerData> partnerDic = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData;
        PartnerRankupTable partnerRankupTable = TableManager.instance.GetLoadedTable<PartnerRankupTable>("partner_rankup");

        float atk = 0;

        for (int i = 0; i < ZalvanoPlayerData.instance.ListPartnerData.Count; i++) {
            ZalvanoPartnerData zalvanoPartner = ZalvanoPlayerData.instance.ListPartnerData[i];

            // Looked up with the dictionary indexer, so a partner id missing from the partner
            // table throws KeyNotFoundException.
            PartnerData partnerData = partnerDic[zalvanoPartner.id];

            atk += partnerRankupTable.GetPartnerAtk(zalvanoPartner.rank, partnerData.star) * partnerData.atkmod;
        }

        return (int)atk;
    }

    public void OnClickYesBtn() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_YES);

        // The reward amount is read from GetOfflineRewardSp at click time and sent as
        // BattleDropOutAdsSp.
        EventManager.instance.SendEvent(EventManager.EventID.BattleDropOutAdsSp, ZalvanoPlayerData.instance.GetOfflineRewardSp());

        // Calls the base close directly, skipping this class's override, so only the yes sound
        // plays and not the click sound as well.
        base.OnClickCloseBtn();
    }


    /// <summary>
    /// Adds the click sound before the base close behaviour.
    /// </summary>
    public override void OnClickCloseBtn() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        base.OnClickCloseBtn();
    }
    #endregion

}
