/*
 * Shows a skill slot that is either empty or holds a rune, with a separate highlight object for
 * each state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillIconUI : MonoBehaviour {

    /*
     * UI
     */
    public Button button;
    public GameObject imageHighlight;
    public GameObject imageRuneFrame;
    public GameObject imageRuneFrameHighlight;
    public Image imageRune;
    public Sprite[] spriteRuneImage = new Sprite[5];

    /*
     * private
     */
    private RuneType currentRune;

    /// <summary>
    /// Turns the plain highlight off but not the rune frame highlight. The rune sprite is indexed
    /// by the enum value, so spriteRuneImage must follow the RuneType order.
    /// </summary>
    public void Setup(RuneType type = RuneType.none, bool enableButton = true) {
        currentRune = type;
        if (currentRune == RuneType.none) {
            imageHighlight.SetActive(false);
            imageRuneFrame.SetActive(false);
        } else {
            imageHighlight.SetActive(false);
            imageRuneFrame.SetActive(true);
            imageRune.sprite = spriteRuneImage[(int)type];
        }
        button.interactable = enableButton;
    }

    /// <summary>
    /// Only activates a highlight; nothing in this class turns the rune frame highlight off.
    /// </summary>
    public void OnHighlight() {
        if (currentRune == RuneType.none) {
            imageHighlight.SetActive(true);
        } else {
            imageRuneFrameHighlight.SetActive(true);
        }
    }
}
