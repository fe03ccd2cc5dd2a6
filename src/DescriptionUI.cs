/*
 * A popup that shows a name and a description near a given position. It clamps the x coordinate
 * and makes the background taller as the description gets longer. The three Setup overloads differ
 * only in where the name and text come from; weapons get a shared localized text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DescriptionUI : ZalvanoUIBase {

    public const string PATH_ASSET = "UI/ui_description";

    /*
     * multi language
     */
    private const string COMMON_MSG_WEAPON = "COMMON_MSG_WEAPON";

    /*
     * param
     */
    private const float DESC_WIDTH = 446.0f;
    /// <summary>
    /// Base height; each estimated extra row adds DESC_HEIGHT_ADD, and DESC_HEIGHT_CUT is the text
    /// width counted as one row.
    /// </summary>
    private const float DESC_HEIGHT = 90.0f;
    private const float DESC_HEIGHT_CUT = 410.0f;
    private const float DESC_HEIGHT_ADD = 46.0f;

    /*
     * UI
     */
    public RectTransform fullInfoBg;
    public Text textName;
    public Text textDes;

    public void Setup(ItemData data, Vector3 position) {
        textName.text = data.name;
        textDes.text = data.des;
        transform.position = UpdatePositionIfOver(position);
        // Example: glyph advances totalling 900 give (int)(0.5 + 900 / 410) = 2, so the height is
        // 90 + 46 * 2 = 182.
        fullInfoBg.sizeDelta = new Vector2(DESC_WIDTH, DESC_HEIGHT + DESC_HEIGHT_ADD * GetTextHeight(textDes));
    }

    public void Setup(WeaponData data, Vector3 position) {
        textName.text = data.name;
        textDes.text = LocalizationManager.instance.GetString(COMMON_MSG_WEAPON);
        transform.position = UpdatePositionIfOver(position);
        fullInfoBg.sizeDelta = new Vector2(DESC_WIDTH, DESC_HEIGHT + DESC_HEIGHT_ADD * GetTextHeight(textDes));
    }

    public void Setup(string name, string desc, Vector3 position) {
        textName.text = name;
        textDes.text = desc;
        transform.position = UpdatePositionIfOver(position);
        fullInfoBg.sizeDelta = new Vector2(DESC_WIDTH, DESC_HEIGHT + DESC_HEIGHT_ADD * GetTextHeight(textDes));
    }

    /// <summary>
    /// Clamps x into the range -0.21 to 0.21 and leaves y and z unchanged.
    /// </summary>
    private Vector3 UpdatePositionIfOver(Vector3 position) {
        if (position.x > 0.21f) {
            return new Vector3(0.21f, position.y, position.z);
        } else if (position.x < -0.21f) {
            return new Vector3(-0.21f, position.y, position.z);
        } else {
            return position;
        }
    }

    /// <summary>
    /// Sums the glyph advances at the font's own size, after requesting the characters so their
    /// info is available. The width is then divided by DESC_HEIGHT_CUT and rounded to the nearest
    /// whole number; empty text gives 0.
    /// </summary>
    private int GetTextHeight(Text p_text) {
        Font _testFont = p_text.font;
        _testFont.RequestCharactersInTexture(p_text.text, _testFont.fontSize, FontStyle.Normal);
        float width = 0f;
        string text = p_text.text;

        CharacterInfo _characterInfo;
        foreach (char aChar in text) {
            _testFont.GetCharacterInfo(aChar, out _characterInfo, _testFont.fontSize);
            width += _characterInfo.advance;
        }
        return (int)(0.5f + width / DESC_HEIGHT_CUT);
    }
}
