/*
 * Opens the skill info screen by filling its four skill cards, one per frame, in a coroutine; card
 * 0 is the active skill. Closing the screen refreshes the rune tips.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class SkillInfoUIv2 : ZalvanoUIBase
{
    public SkillInfoItemUI[] listSkillInfoItemUI; //[0]主動技能 [1]~[3]被動技能

    private ZalvanoCharacterData zalvanoCharacterData;

    public void Setup()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);
        Timing.RunCoroutine(SetupSkillInfoItemUI());
    }

    IEnumerator<float> SetupSkillInfoItemUI()
    {
        for (int i = 0; i < 4; ++i)
        {
            // Stops if the screen is destroyed between frames, before it touches its cards.
            if (ZalvanoUtility.IsNullOrDestroyed(this))
            {
                yield break;
            }
            listSkillInfoItemUI[i].Setup(i);
            yield return Timing.WaitForOneFrame;
        }
        // Reached only after all four cards are set.
        TutorialManager.instance.TargetUIloadingComplete = true;
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        TipManager.instance.CheckAllRuneTip(true);
        base.OnClickCloseBtn();
    }
}
