/*
 * Shakes the object this is on, typically a camera, when a BattleShakeCameraEvent arrives. The
 * level in the event picks an X amplitude, Y amplitude and duration from the shared config. A
 * coroutine moves the object around its starting local position until the time runs out, then puts
 * it back. A new shake replaces one already running, and OnDestroy unregisters and stops it.
 */
using UnityEngine;

using MovementEffects;

using System.Collections.Generic;

public class ShakeCameraEventReceiver : MonoBehaviour {
    #region private property
    private Vector3 originalPos;
    private CoroutineHandle coroutineHandle;
    #endregion
    // Use this for initialization
    private void Start() {

        // The rest position is captured once here. Every shake offsets from it and ends by
        // snapping back to it.
        this.originalPos = this.transform.localPosition;


        EventManager.instance.RegisterEvent(EventManager.EventID.BattleShakeCameraEvent, OnShakeEvent);
    }

    private void OnDestroy() {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleShakeCameraEvent, OnShakeEvent);

        Timing.KillCoroutines(coroutineHandle);
    }

    private void OnShakeEvent(params object[] args) {
        float shakeAmountX = 0;
        float shakeAmountY = 0;
        float shakeTime = 0;
        // Each config Vector3 packs x = horizontal amplitude, y = vertical amplitude and z =
        // duration in seconds.
        switch ((ShakeCameraParam)args[0]) {
            case ShakeCameraParam.Low:
                shakeAmountX = ZalvanoDefineScriptableObject.instance.battleShakeCameraParamLow.x;
                shakeAmountY = ZalvanoDefineScriptableObject.instance.battleShakeCameraParamLow.y;
                shakeTime = ZalvanoDefineScriptableObject.instance.battleShakeCameraParamLow.z;
                break;
            case ShakeCameraParam.Medium:
                shakeAmountX = ZalvanoDefineScriptableObject.instance.battleShakeCameraParamMedium.x;
                shakeAmountY = ZalvanoDefineScriptableObject.instance.battleShakeCameraParamMedium.y;
                shakeTime = ZalvanoDefineScriptableObject.instance.battleShakeCameraParamMedium.z;
                break;
            case ShakeCameraParam.High:
                shakeAmountX = ZalvanoDefineScriptableObject.instance.battleShakeCameraParamHigh.x;
                shakeAmountY = ZalvanoDefineScriptableObject.instance.battleShakeCameraParamHigh.y;
                shakeTime = ZalvanoDefineScriptableObject.instance.battleShakeCameraParamHigh.z;
                break;
            default:
                // An unknown level leaves all three at 0. The shake then ends at once and just
                // resets the position.
                Debug.LogError("OnShakeEvent: error args");
                break;
        }

        // The running shake is stopped first, so shakes never stack. The new one starts from the
        // rest position with its own full duration.
        Timing.KillCoroutines(this.coroutineHandle);
        this.coroutineHandle = Timing.RunCoroutine(StartShakeCamera(shakeAmountX, shakeAmountY, shakeTime));
    }

    private IEnumerator<float> StartShakeCamera(float shakeAmountX, float shakeAmountY, float shakeTime) {

        while (shakeTime > 0.0f) {
            // X swings slowly with sin(Time.time) while Y jitters with sin(Time.time * 100). With
            // a Y amplitude of 0.2, y stays within rest ± 0.2.
            transform.localPosition = new Vector3(originalPos.x + Mathf.Sin(Time.time) * shakeAmountX, originalPos.y + Mathf.Sin(Time.time * 100.0f) * shakeAmountY, originalPos.z);

            // The remaining time shrinks by the frame time. A 0.5 s shake at 60 fps runs about 30
            // frames.
            shakeTime -= Time.deltaTime;

            yield return Timing.WaitForOneFrame;
        }

        transform.localPosition = this.originalPos;
    }
}
