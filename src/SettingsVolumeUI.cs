/*
 * Lets the player set BGM and sound volumes with two sliders. Start reads the saved values from
 * PlayerPrefs, falling back to 1 for BGM and 0.5 for sound, and shows each as a localized label
 * plus a whole percent. Each slider change stores its value in a field, refreshes its label and
 * broadcasts both volumes through EventManager; the fields are written back to PlayerPrefs only in
 * OnDestroy.
 */
using UnityEngine.UI;

public class SettingsVolumeUI : ZalvanoUIBase {
	private const string SETTINGSUI_SOUND_VOLUME_BGM = "SETTINGSUI_SOUND_VOLUME_BGM";
    private const string SETTINGSUI_SOUND_VOLUME_SOUND = "SETTINGSUI_SOUND_VOLUME_SOUND";
    public Text textBgmVolume;
    public Slider sliderBgmVolume;
    public Text textSoundVolume;
    public Slider sliderSoundVolume;

    private float currentBgmVolume;
    private float currentSoundVolume;

    void Start () {
        currentBgmVolume = UnityEngine.PlayerPrefs.GetFloat(SettingsUI.KEY_SETTINGS_VOLUME_BGM, 1f);
        currentSoundVolume = UnityEngine.PlayerPrefs.GetFloat(SettingsUI.KEY_SETTINGS_VOLUME_SOUND, 0.5f);
        sliderBgmVolume.value = currentBgmVolume;
        // The percent is truncated, not rounded: 0.456 shows as 45.
        textBgmVolume.text = string.Format("{0}{1}", LocalizationManager.instance.GetString(SETTINGSUI_SOUND_VOLUME_BGM), (int)(currentBgmVolume * 100f) + " % ");
        sliderSoundVolume.value = currentSoundVolume;
        textSoundVolume.text = string.Format("{0}{1}", LocalizationManager.instance.GetString(SETTINGSUI_SOUND_VOLUME_SOUND), (int)(currentSoundVolume * 100f) + " % ");
    }

    /// <summary>
    /// Saving here means slider changes persist only once this UI is destroyed.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        UnityEngine.PlayerPrefs.SetFloat(SettingsUI.KEY_SETTINGS_VOLUME_BGM, currentBgmVolume);
        UnityEngine.PlayerPrefs.SetFloat(SettingsUI.KEY_SETTINGS_VOLUME_SOUND, currentSoundVolume);
    }

    public void OnSliderChangeBgmVolume() {
        currentBgmVolume = sliderBgmVolume.value;
        textBgmVolume.text = (int)(currentBgmVolume * 100f) + "%";
        textBgmVolume.text = string.Format("{0} {1}", LocalizationManager.instance.GetString(SETTINGSUI_SOUND_VOLUME_BGM), (int)(currentBgmVolume * 100f) + " % ");
        // Both volumes are sent with every change, so listeners always receive the current pair.
        EventManager.instance.SendEvent(EventManager.EventID.SettingsVolume, currentBgmVolume, currentSoundVolume);
    }
    public void OnSliderChangeSoundVolume() {
        currentSoundVolume = sliderSoundVolume.value;
        textSoundVolume.text = string.Format("{0} {1}", LocalizationManager.instance.GetString(SETTINGSUI_SOUND_VOLUME_SOUND), (int)(currentSoundVolume * 100f) + " % ");
        EventManager.instance.SendEvent(EventManager.EventID.SettingsVolume, currentBgmVolume, currentSoundVolume);
        
    }

    public override void OnClickCloseBtn() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    } 
}
