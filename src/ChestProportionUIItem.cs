/*
 * One row of the chest rate list, with a title text, a two-column name and percentage pair, and a
 * glow background. Callers pick one setter per row; the setters differ in font size, overflow
 * handling and the fixed local positions of the two columns, and SetTitleText sizes the glow to
 * the measured width of the title.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestProportionUIItem : MonoBehaviour {

    public Text textTitle;
    public Text textItemName;
    public Text textPercent;

    public Image imgGlowBg;

    private const float GLOW_BG_HEIGHT = 65;

    public void SetTitleText(string p_text, bool activeGlow = false) {
        textTitle.fontSize = 26;
        textTitle.text = p_text;
        if (activeGlow) {
            imgGlowBg.gameObject.SetActive(true);
            // The glow spans the measured title width and a fixed height of GLOW_BG_HEIGHT.
            imgGlowBg.rectTransform.sizeDelta = new Vector2(GetTextWith(textTitle), GLOW_BG_HEIGHT);
        }
    }

    public void SetTitleTextSmall(string p_text, int p_fontSize) {
        textTitle.resizeTextForBestFit = false;
        textTitle.horizontalOverflow = HorizontalWrapMode.Overflow;
        textTitle.verticalOverflow = VerticalWrapMode.Overflow;
        textTitle.fontSize = p_fontSize;
        textTitle.text = p_text;
    }

    public void SetupDoubleText(string p_leftText, string p_rightText) {
        textItemName.transform.localPosition = new Vector3(-122, 0, 0);
        textItemName.text = p_leftText;
        textPercent.transform.localPosition = new Vector3(8, 0, 0);
        textPercent.text = p_rightText;
    }

    public void SetupDoubleText2(string p_leftText, string p_rightText) {
        textItemName.resizeTextForBestFit = false;
        textItemName.horizontalOverflow = HorizontalWrapMode.Overflow;
        textItemName.verticalOverflow = VerticalWrapMode.Overflow;
        textItemName.fontSize = 22;
        textPercent.fontSize = 22;
        textItemName.transform.localPosition = new Vector3(-190f, 0, 0);
        textItemName.text = p_leftText;
        textPercent.transform.localPosition = new Vector3(90, 0, 0);
        textPercent.text = p_rightText;
    }

    /// <summary>
    /// Measures text at size 26, matching SetTitleText, starting from a base width of 150 and
    /// adding each character's advance; two characters with advances 15 and 16 give 181.
    /// RequestCharactersInTexture runs first so GetCharacterInfo finds the glyphs.
    /// </summary>
    private float GetTextWith(Text p_text) {
        Text textComp = p_text;
        Font font = textComp.font;
        font.RequestCharactersInTexture(textComp.text, 26, FontStyle.Normal);
        float width = 150;
        string text = textComp.text;
        CharacterInfo characterInfo;
        for (int i = 0, length = text.Length; i < length; i++) {
            char ch = text[i];
            font.GetCharacterInfo(ch, out characterInfo, 26);
            width += (characterInfo.advance);
        }
        return width;
    }

}
