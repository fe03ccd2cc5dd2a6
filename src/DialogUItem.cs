/*
 * Fills one dialog row with a speaker name and a line, each picked by the current language, and
 * sizes the row to fit both texts. SetCurrentDialog then shows the row and switches the line's
 * text and outline colours between two fixed styles, with white text when the flag is false.
 */
using System;
using UnityEngine; 
using UnityEngine.UI; 

public class DialogUItem : MonoBehaviour
{
    public LayoutElement layoutElement;
    public Text textName; 
    public Text textDialog; 
    public int dialogStep; 
	private Language currentLanguage;

    public void Setup(DialogData data, int dialogStep)
    {
        currentLanguage = LocalizationManager.instance.CurrentLanguage;
        textName.text = GetLocalizationValue0(data);
        textDialog.text = GetLocalizationValue1(data); 
        this.dialogStep = dialogStep; 

        // Row height is the sum of both texts' preferred heights plus 10 units, so the texts must
        // be assigned first.
        layoutElement.preferredHeight = textName.preferredHeight +
            textDialog.preferredHeight + 10;
    }

    public void SetCurrentDialog(bool enable)
    {
        // The row is activated whether or not it is the current line; only the colours differ.
        gameObject.SetActive(true);

        if(enable)
        {
            textDialog.color = new Color (1,241/255f,190/255f); 
            textDialog.GetComponent<Outline>().effectColor = new Color(75/ 255.0f, 8 / 255.0f, 0 ); 
        }
        else
        {
            textDialog.color = Color.white; 
            textDialog.GetComponent<Outline>().effectColor = new Color (1/ 255.0f, 28/ 255.0f, 56/ 255.0f); 
        }
    }

	private string GetLocalizationValue0(DialogData data)
	{
		switch (currentLanguage)
		{
			case Language.English:
				return data.english_value0;
			case Language.Chinese_TW:
				return data.value0;
			case Language.Chinese_CN:
				return data.chinese_cn_value0;
			case Language.Japanese:
				return data.japanese_value0;
			// Unlisted languages fall back to the same fields as Chinese_TW.
			default:
				return data.value0;
		}
	}

	private string GetLocalizationValue1(DialogData data)
	{
		switch (currentLanguage)
		{
			case Language.English:
				// Turns the two-character sequence backslash-n stored in the data into a real line
				// break.
				return data.english_value1.Replace("\\n", "\n");
			case Language.Chinese_TW:
				return data.value1.Replace("\\n", "\n");
			case Language.Chinese_CN:
				return data.chinese_cn_value1.Replace("\\n", "\n");
			case Language.Japanese:
				return data.japanese_value1.Replace("\\n", "\n");
			default:
				return data.value1.Replace("\\n", "\n");
		}
	}
}
