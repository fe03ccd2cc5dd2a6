using System;

/// <summary>
/// Sign-in prompt of the settings screen: its login button closes the prompt and hands over to the
/// caller, which starts the sign-in.
/// </summary>
public class SettingsLoginUI : ZalvanoUIBase
{
    private Action m_cb;

    public void Setup(Action p_cb)
    {
        m_cb = p_cb;
    }

    public void OnClickLoginBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        base.OnClickCloseBtn();
        m_cb();
    }
}
