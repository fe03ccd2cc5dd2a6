/*
 * Lists every reward tier of the trial ranking. Setup starts a coroutine that reads the whole
 * trial reward table and, for each entry, clones the unit template under unitParent, activates it
 * and fills it. It waits one frame between entries, so a long table is spread over several frames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingTrialRuleUI : ZalvanoUIBase
{
    public RankingTrialRuleUnit unit;

    public Transform unitParent;

    public void Setup()
    {
        MovementEffects.Timing.RunCoroutine(StartSetUI());
    }

    private IEnumerator<float> StartSetUI()
    {
        Dictionary<int, PlatinumTrialRewardData> rankRewardDict = TableManager.instance.GetLoadedTable<PlatinumTrialRewardTable>("platinumTrial_reward").dicTableData;

        foreach (KeyValuePair<int, PlatinumTrialRewardData> kvp in rankRewardDict)
        {
            var tempUnit = Instantiate(unit, unitParent);
            tempUnit.gameObject.SetActive(true);
            tempUnit.Setup(kvp.Value);
            yield return MovementEffects.Timing.WaitForOneFrame;
        }

        yield return MovementEffects.Timing.WaitForOneFrame;
    }

    public override void OnClickCloseBtn()
    {
        // The click sound plays before the base close logic runs.
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        base.OnClickCloseBtn();
    }
}
