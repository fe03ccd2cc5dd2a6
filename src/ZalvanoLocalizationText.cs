/*
 * Keeps a Text's string in the current language. It sets the string on Start and again each time
 * the UpdateLocalizationText event fires, until the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ZalvanoLocalizationText : MonoBehaviour {

    public string localizationID;
    /// <summary>
    /// RequireComponent ensures a Text exists, but this field still has to be assigned.
    /// </summary>
    public Text text;

    private void Start() {
        OnUpdateLocalizationText();
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateLocalizationText, OnUpdateLocalizationText);
    }

    private void OnDestroy() {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdateLocalizationText,OnUpdateLocalizationText);
    }

    /// <summary>
    /// An empty or missing id logs an error and leaves the text unchanged.
    /// </summary>
    private void OnUpdateLocalizationText(params object[] args) {
        if (!string.IsNullOrEmpty(localizationID)) {
            text.text = LocalizationManager.instance.GetString(localizationID);
        } else {
            Debug.LogError("找不到多國語系字串, localizationID需要設定id");
        }
    }

}
