/*
 * Persistent singleton that wraps MasterAudio. The instance property creates a host GameObject on
 * first use, and Awake keeps only the first instance across scene loads. On start it reads the
 * saved music and sound volumes from PlayerPrefs (defaults 1 and 0.5) and subscribes to the
 * SettingsVolume event, so later changes arrive as (bgm, sound) arguments. Sounds and jingles are
 * fire-and-forget at the stored sound or music volume, and the music volume also drives
 * MasterAudio's playlist master volume.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private static SoundManager m_instance = null;

    #region Static Variable
    public static SoundManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("SoundManager").AddComponent<SoundManager>();
            }

            return m_instance;
        }
    }
    #endregion
    #region Variable
    private float bgmVolume;
    private float soundVolume;
    #endregion
    #region MonoBehaviour
    private void Awake()
    {
        // A later copy destroys itself and returns here, before loading volumes or registering the
        // event.
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;

        // 設定畫面存的音量
        SetVolume(PlayerPrefs.GetFloat(SettingsUI.KEY_SETTINGS_VOLUME_BGM, 1f), PlayerPrefs.GetFloat(SettingsUI.KEY_SETTINGS_VOLUME_SOUND, 0.5f));
        EventManager.instance.RegisterEvent(EventManager.EventID.SettingsVolume, OnSettingsVolume);
    }

    private void OnDestroy()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.SettingsVolume, OnSettingsVolume);
    }
    #endregion
    #region Method
    public void PlaySound(string soundName)
    {
        MasterAudio.PlaySoundAndForget(soundName, soundVolume);
    }

    /// <summary>
    /// 音樂短曲(過關), 以音樂音量播放
    /// </summary>
    public void PlayJungle(string soundName)
    {
        MasterAudio.PlaySoundAndForget(soundName, bgmVolume);
    }

    public void StopBgm(float fadeTime)
    {
        // Fades every playlist to zero over fadeTime seconds rather than stopping them outright.
        MasterAudio.FadeAllPlaylistsToVolume(0f, fadeTime);
    }

    /// <summary>
    /// 設定畫面調整音量: args = (bgm音量, 音效音量)
    /// </summary>
    private void OnSettingsVolume(params object[] args)
    {
        // The arguments must be boxed floats in the order (bgm, sound); any other type throws
        // InvalidCastException on these unboxing casts.
        SetVolume((float)args[0], (float)args[1]);
    }

    private void SetVolume(float bgm, float sound)
    {
        bgmVolume = bgm;
        soundVolume = sound;
        // Music volume applies to playlists immediately, while the sound volume only affects
        // sounds started after this call.
        MasterAudio.PlaylistMasterVolume = bgmVolume;
    }
    #endregion
}
