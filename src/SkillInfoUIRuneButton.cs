/*
 * One rune button. It swaps between normal and selected sprites and can be locked. On click it
 * reports its index and skill id to its owner, hides its new-rune tip and stores that the tip was
 * seen.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillInfoUIRuneButton : MonoBehaviour
{
    const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";
    public Button button;
    public GameObject imageLock;
    public GameObject imageTip;

    /// <summary>
    /// Called with the button's index and the skill id given to Setup.
    /// </summary>
    public delegate void Callback(int index, int id);

    private Sprite spriteButtonNormal;
    private Sprite spriteButtonSelect;
    private int btnIndex;
    private int id;
    private Callback btnCallback;

    public void Setup(int index, int id, Callback cb, Sprite spriteButtonNormal, Sprite spriteButtonSelect)
    {
        this.btnIndex = index;
        this.id = id;
        this.btnCallback = cb;
        this.spriteButtonNormal = spriteButtonNormal;
        this.spriteButtonSelect = spriteButtonSelect;
        this.button.image.sprite = spriteButtonNormal;
        // The tip shows when TipManager reports this rune id as new.
        this.imageTip.SetActive(TipManager.instance.CheckSingleRuneTip(this.id));
    }

    /// <summary>
    /// Sets sprites only, leaving index, id and callback as they were.
    /// </summary>
    public void Setup(Sprite spriteButtonNormal, Sprite spriteButtonSelect)
    {
        this.spriteButtonNormal = spriteButtonNormal;
        this.spriteButtonSelect = spriteButtonSelect;
        this.button.image.sprite = spriteButtonNormal;
    }

    public void SetLock(bool enable)
    {
        if (enable)
        {
            button.interactable = false;
            imageLock.SetActive(true);
        }
        else
        {
            button.interactable = true;
            imageLock.SetActive(false);
        }
    }

    public void SetSelect(bool enable)
    {
        if (enable)
        {
            button.image.sprite = spriteButtonSelect;
        }
        else
        {
            button.image.sprite = spriteButtonNormal;
        }
    }

    public void OnClickBtn()
    {
        if (btnCallback != null)
        {
            SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
            btnCallback(btnIndex, id);
            imageTip.SetActive(false);
            // Stores 1 under the tip key built from the rune id, so the tip counts as seen.
            PlayerPrefs.SetInt(string.Format(TipManager.instance.KEY_TIP_RUNE_NEW, id), 1);
        }
        else
        {
            Debug.LogWarning("OnClickBtn: btnCallback is null");
        }
    }
}
