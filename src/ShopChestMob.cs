/*
 * Receives animation events from the chest creature and forwards them: camera shakes and particles
 * go out as EventManager events, sounds go to SoundManager, and level-up and death endings call
 * back into shopChestUI.
 */
using UnityEngine;
using MovementEffects;

public class ShopChestMob : MonoBehaviour {

    public ShopChestUI shopChestUI;

    public void OnAnimShakeCamera(ShakeCameraParam shakeCameraParam) {
        EventManager.instance.SendEvent(EventManager.EventID.BattleShakeCameraEvent, shakeCameraParam);
    }

    public void OnAnimPlayParticle(string particleName) {
        EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
    }

    public void OnAnimPlaySound(string soundName) {
        SoundManager.instance.PlaySound(soundName);
    }

    public void OnAnimPlayHitSound(string soundName) {
        // The current hit count is appended to the sound name, so a base name X plays X2 while the
        // count is 2.
        SoundManager.instance.PlaySound(soundName + shopChestUI.ChestHitCountNow.ToString());
    }

    public void OnAnimLevelUpEnd() {
        shopChestUI.ChestLevelUP();
    }

    public void OnAnimLevelDieEnd() {
        shopChestUI.ShowLayout2();
    }

}
