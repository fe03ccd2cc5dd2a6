/*
 * Keeps the current UI language and looks up localized strings from a table that loads in the
 * background, through a lazily created singleton that survives scene loads. Awake settles the
 * language from the inspector value, then a saved PlayerPrefs choice, then the device language,
 * and starts a Timing coroutine that waits for TableManager to load the "localization" table.
 * Until that finishes, GetString hands back ids unchanged. SetLanguage saves the choice and sends
 * UpdateLocalizationText so listeners can refresh.
 */
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    private const string PLAYERPREFS_KEY_LANGUAGE = "LocalizationManager.language";
    /// <summary>
    /// Set by Awake, so both a scene-placed instance and one built by the getter register here.
    /// </summary>
    private static LocalizationManager m_instance = null;

    #region Static Variable
    public static LocalizationManager instance
    {
        get
        {
            if (m_instance == null)
            {
                // AddComponent on an active object runs Awake right away, so the language is
                // settled and the table load has started before the getter returns.
                m_instance = new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
            }

            return m_instance;
        }
    }
    #endregion
    #region Variable
    /// <summary>
    /// Becomes true only after the loaded table dictionary is non-null, and is never set back to
    /// false.
    /// </summary>
    public bool IsInitialized;

    /// <summary>
    /// Default means no choice yet; any other value set in the inspector takes priority over the
    /// saved and device languages.
    /// </summary>
    public Language CurrentLanguage = Language.Default;
    /// <summary>
    /// Static, so all instances share the same table.
    /// </summary>
    private static Dictionary<string, LocalizationData> localizationTable;
    #endregion
    #region MonoBehaviour
    private void Awake()
    {
        // A second instance destroys its own GameObject, which keeps the first one as the only
        // manager.
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning("LocalizationManager has been instantiated.");
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "LocalizationManager";

        // The language is fixed before the load starts, so callers that run before loading
        // finishes still see a valid CurrentLanguage.
        CurrentLanguage = GetSystemDefaultLanguage();
        Timing.RunCoroutine(StartLoadTable());
    }
    #endregion
    #region Method
    private IEnumerator<float> StartLoadTable()
    {
        // Blocks this coroutine until TableManager's own load coroutine has completed, so
        // GetLoadedTable reads a finished table.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<LocalizationTable>("localization")));
        localizationTable = TableManager.instance.GetLoadedTable<LocalizationTable>("localization").dicTableData;
        if (localizationTable != null)
        {
            IsInitialized = true;
        }
    }

    public void SetLanguage(Language lang)
    {
        CurrentLanguage = lang;
        // Stored as the enum's integer value and read back by GetSystemDefaultLanguage on the next
        // Awake.
        PlayerPrefs.SetInt(PLAYERPREFS_KEY_LANGUAGE, (int)CurrentLanguage);

        // Only components registered for this event refresh; LocalizationImage does not.
        EventManager.instance.SendEvent(EventManager.EventID.UpdateLocalizationText);
    }

    public string GetString(string id, bool formatted = false)
    {
        if (!IsInitialized)
        {
            Debug.LogWarning("LocalizationManager is not initialized");
            // Returning the id itself means callers get visible text rather than null; an id
            // missing from the table is returned the same way.
            return id;
        }
        
        LocalizationData data = null;
        if (localizationTable.TryGetValue(id, out data))
        {
            switch (CurrentLanguage)
            {
                case Language.Chinese_TW: return FormatString(data.chinese_tw, formatted);
                case Language.Chinese_CN: return FormatString(data.chinese_cn, formatted);
                case Language.Japanese: return FormatString(data.japanese, formatted);
                case Language.English: return FormatString(data.english, formatted);
                // Default and any language without its own column fall back to English.
                default: return FormatString(data.english, formatted);
            }
        }
        else
        {
            return id;
        }
    }

    private string FormatString(string str, bool formatted)
    {
        if (formatted)
        {
            // Turns the two characters backslash and n into a real line break, so table text
            // "A\nB" shows as two lines.
            return str.Replace(@"\n", "\n");
        }
        else
        {
            return str;
        }
    }

    private Language GetSystemDefaultLanguage()
    {
        // An inspector-set language wins and nothing is saved or read from PlayerPrefs.
        if (this.CurrentLanguage != Language.Default)
        {
            Debug.Log("use specified language, currentLanguage=" + CurrentLanguage);
            return CurrentLanguage;
        }
        else if (PlayerPrefs.HasKey(PLAYERPREFS_KEY_LANGUAGE))
        {
            this.CurrentLanguage = (Language)PlayerPrefs.GetInt(PLAYERPREFS_KEY_LANGUAGE);
            Debug.Log("use player setting language, currentLanguage=" + CurrentLanguage);
        }
        else
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.ChineseTraditional:
                // Generic Chinese is treated as Traditional.
                case SystemLanguage.Chinese:
                    this.CurrentLanguage = Language.Chinese_TW;
                    break;
                case SystemLanguage.ChineseSimplified:
                    this.CurrentLanguage = Language.Chinese_CN;
                    break;
                case SystemLanguage.Japanese:
                    this.CurrentLanguage = Language.Japanese;
                    break;
                case SystemLanguage.English:
                    this.CurrentLanguage = Language.English;
                    break;
                default:
                    // Every other device language falls back to English.
                    this.CurrentLanguage = Language.English;
                    break;
            }
            Debug.Log("use system language, currentLanguage=" + CurrentLanguage);
        }

        return this.CurrentLanguage;
    }
    #endregion
}
