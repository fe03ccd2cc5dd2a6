/*
 * Violet pickup that tweens to the counter target, adds its amount through UpdateVioletAmount, and
 * deactivates instead of being destroyed.
 */
using UnityEngine;

public class VioletDropout : CoinDropout {

    /// <summary>
    /// Only the amount is stored; the pool data is ignored.
    /// </summary>
    public override void Setup(long getSP, GameObjectPoolData goData) {
        this.sp = getSP;
    }

    public override void FlyToTarget() {
        // The Animator is turned off before the tween, so it can't drive the transform while
        // LeanTween moves it.
        this.GetComponent<Animator>().enabled = false;

        // Each drop takes a random 0.3–1.3 s with easeInQuart, so a burst of drops arrives spread
        // out.
        LeanTween.move(this.gameObject, coinFlyTarget.position, Random.Range(0.3f, 1.3f)).setEase(LeanTweenType.easeInQuart).setOnComplete(DestroyGameObject);
    }

    protected override void DestroyGameObject() {
        playSoundCounter++;
        // The sound plays only on every Nth arrival. With spSoundCounterMod 3 it plays on the 3rd,
        // 6th, 9th and so on.
        if (playSoundCounter % ZalvanoDefineScriptableObject.instance.spSoundCounterMod == 0)
            SoundManager.instance.PlaySound(CoinDropout.SOUNDFX_GET_SP);

        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmount, sp);

        this.gameObject.SetActive(false);
    }
}
