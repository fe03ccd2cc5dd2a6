/*
 * Receives animation events from character skill clips and forwards most of them through
 * EventManager, plays sounds itself, and only logs for the cut-in event. The skill events carry a
 * BattleAnimEvent subtype under BattleCharAnimEvent. Shake, particle, time-scale and fade events
 * are re-sent under their own IDs.
 */
using UnityEngine;

public class ZalvanoAnimEventReceiver : MonoBehaviour {

    public void OnAnimSkillMultiple(float factor) {
        // The factor set on the animation event is passed through unchanged.
        EventManager.instance.SendEvent(EventManager.EventID.BattleCharAnimEvent, BattleAnimEvent.SkillMultiple, factor);
    }

    public void OnAnimSkillCheckMobDie() {
        EventManager.instance.SendEvent(EventManager.EventID.BattleCharAnimEvent, BattleAnimEvent.SkillCheckMobDie);
    }

    public void OnAnimSkillEnd() {
        EventManager.instance.SendEvent(EventManager.EventID.BattleCharAnimEvent, BattleAnimEvent.SkillEnd);
    }

    public void OnAnimPlaySound(string soundName) {
        SoundManager.instance.PlaySound(soundName);
    }

    public void OnAnimShakeCamera(ShakeCameraParam shakeCameraParam) {
        EventManager.instance.SendEvent(EventManager.EventID.BattleShakeCameraEvent, shakeCameraParam);
    }

    public void OnAnimPlayParticle(string particleName) {
        // Both particle methods send the same InstantiateParticle event.
        EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
    }

    public void OnAnimInstantiateParticle(string particleName) {
        EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
    }

    public void OnAnimChangeTimeScale(string eventData) {
        // The event string is passed on raw; parsing is left to the listener.
        EventManager.instance.SendEvent(EventManager.EventID.ChangeTimeScale, eventData);
    }

    public void OnAnimPlayImageFadeInOutEffect() {
        EventManager.instance.SendEvent(EventManager.EventID.BattleFadeInOutEffect);
    }

    public void OnAnimSkillCutin() {
        // Only logs an error; it sends no event.
        Debug.LogError("之後把cutin動畫加在這邊");
    }


}
