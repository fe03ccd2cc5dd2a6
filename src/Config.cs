using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Config : MonoBehaviour {

    [SerializeField]
    private Language language = Language.Default;
    
	void Awake () {
        SetupLanguage(language);
	}

    public static void SetupLanguage(Language uselanguage)
    {

    }
    
}
