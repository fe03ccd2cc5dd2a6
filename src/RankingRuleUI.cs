/*
 * Fills the ranking rules popup with one row per rank reward table entry. Rows are built in a
 * coroutine that yields a frame after each row.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingRuleUI : ZalvanoUIBase {
    /// <summary>
    /// Indexed by the reward entry's id, so ids must lie from 0 to 5; ids 0 and 5 give an empty
    /// name.
    /// </summary>
    string[] strTrophyArray = new string[] { string.Empty, "Platnum Trophy", "Golden Trophy", "Silver Trophy", "Copper Trophy", string.Empty, };
    public RankingRuleUnit unit;
    public Transform unitParent;
    public void Setup() {
        Timing.RunCoroutine(StartSetUI());
    }

    private IEnumerator<float> StartSetUI() {
        Dictionary<int, RankRewardData> rankRewardDict = TableManager.instance.GetLoadedTable<RankRewardTable>("rankReward").dicTableData;
        // Rows appear in the dictionary's enumeration order.
        foreach (var item in rankRewardDict) {
            RankingRuleUnit tempUnit = Instantiate(unit, unitParent);
            tempUnit.gameObject.SetActive(true);

            tempUnit.Setup(strTrophyArray[item.Value.id], item.Value);
            yield return Timing.WaitForOneFrame;
        }
        yield return Timing.WaitForOneFrame;
    }

    public override void OnClickCloseBtn() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }
}
