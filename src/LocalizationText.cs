/*
 * A Text component that fills itself with the localized string for localizationID when it awakes,
 * and again on each UpdateLocalizationText event until it is destroyed.
 */
using UnityEngine.UI;

/// <summary>
/// 取用多國語系文本的Text元件
/// </summary>
public class LocalizationText : Text
{
    //多國語系的唯一識別碼，對應StreamingAssets下所有的Localization檔案的ID欄位
    public string localizationID;
    //條列是否要把換行字元執行出來
    public bool formatText = true;

    protected override void Awake()
    {
        // An empty id logs an error and leaves the text as authored.
        OnUpdateLocalizationText();
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateLocalizationText, OnUpdateLocalizationText);
        base.Awake();
    }

    protected override void OnDestroy()
    {
        // Unregistering stops the event from calling back into a destroyed component.
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdateLocalizationText, OnUpdateLocalizationText);
        base.OnDestroy();
    }

    private void OnUpdateLocalizationText(params object[] args)
    {
        if (!string.IsNullOrEmpty(localizationID))
        {
            this.text = LocalizationManager.instance.GetString(localizationID, formatText);
        }
        else
        {
            UnityEngine.Debug.LogError("找不到多國語系字串, localizationID需要設定id: " + gameObject);
        }
    }
}
