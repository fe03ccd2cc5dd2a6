/*
 * Creates a LocalizationManager object for the language chosen in the Inspector, assigning the
 * language while the object is inactive.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Config : MonoBehaviour {

    [SerializeField]
    private Language language = Language.Default;
    
	void Awake () {
        SetupLanguage(language);
	}

    /// <summary>
    /// Each call creates another LocalizationManager GameObject.
    /// </summary>
    public static void SetupLanguage(Language uselanguage)
    {
        // set before LocalizationManager.Awake picks the start language
        GameObject go = new GameObject("LocalizationManager");
        go.SetActive(false);
        go.AddComponent<LocalizationManager>().CurrentLanguage = uselanguage;
        go.SetActive(true);
    }
    
}
