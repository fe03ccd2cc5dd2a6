/*
 * Reveals a Text component's content one step at a time at charsPerSecond, then calls an optional
 * callback. StartEffect snapshots the text and the first positions of the color and italic tags.
 * Update advances an offset through that snapshot, skipping whole tags and closing any open tag so
 * the partial rich text stays valid. For English it also inserts line breaks where a word would
 * push the line past preferredWidthMax. FinishEffect shows the full text at once and ends the
 * effect.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using MovementEffects;

/// <summary>
/// 打字機效果
/// </summary>
[RequireComponent(typeof(Text))]
public class ZalvanoTypewriterEffect : MonoBehaviour
{
    private Text textComp;
    private string fullText;
    public int charsPerSecond = 30;

    private float timeToNextChar;
    private float delay;
    private int currentOffset;

    private bool isEnable;
    private Action onFinishCallback;

    /// <summary>
    /// 有顏色標籤
    /// </summary>
    private int colorStartIndex;
    private int colorEndIndex;

	private int iStartIndex;
	private int iEndIndex;

	private int endIndex;
    public float preferredWidthMax = 620;
	private Language currentLanguage;

    void Awake()
    {
        textComp = GetComponent<Text>();
    }

    public void StartEffect(Action callback = null)
    {
        onFinishCallback = callback;
		fullText = textComp.text;
		// Only the first color and italic tags are found; later tags are revealed character by
		// character.
		colorStartIndex = fullText.IndexOf("<color=");
        colorEndIndex = fullText.IndexOf("</color>");
        iStartIndex = fullText.IndexOf("<i>");
        iEndIndex = fullText.IndexOf("</i>");
        timeToNextChar = 0f;
        delay = 1f / charsPerSecond;
        currentOffset = 0;

        isEnable = true;

        endIndex = -1;
        currentLanguage = LocalizationManager.instance.CurrentLanguage;
        // Running Update at once shows the first step in this same frame, and Awake must already
        // have run.
        Update();
	}

    public void FinishEffect()
    {
        textComp.text = fullText;
        OnFinish();
    }

    void Update()
    {
        if (!isEnable)
        {
            return;
        }

        if (currentOffset <= fullText.Length &&
           Time.time >= timeToNextChar)
        {
            if (currentOffset >= fullText.Length)
            {
                OnFinish();
                return;
            }

            // Only one step is taken per frame. A zero schedule starts timing from now, and after
            // that each step adds delay, for example about 0.033 s at 30 characters per second.
            if (timeToNextChar == 0f)
            {
                timeToNextChar = Time.time + delay;
            }
            else
            {
                timeToNextChar += delay;
            }

            // Tags are skipped whole: 15 characters for the opening color tag, so it must be
            // exactly that long, 8 for </color>, 3 for <i> and 4 for </i>.
            if(currentOffset == colorStartIndex)
            {
                currentOffset += 15;
            }
            else if(currentOffset == colorEndIndex)
            {
                currentOffset += 8;
            }
            else if (currentOffset == iStartIndex)
            {
                currentOffset += 3;
            }
            else if (currentOffset == iEndIndex)
            {
                 currentOffset += 4;
            }
            else
            {
                currentOffset += 1;
            }

            string displayText = fullText.Substring(0, currentOffset);

            // Inside an open tag the closing tag is appended, so the partial string still renders
            // as rich text.
            if(currentOffset > colorStartIndex && currentOffset <= colorEndIndex)
            {
                displayText += "</color>";
            }
            else if(currentOffset > iStartIndex && currentOffset <= iEndIndex)
            {
                displayText += "</i>";
            }

			if (currentLanguage == Language.English)
			{
                // Measures the text up to the end of the word ahead; if that reaches
                // preferredWidthMax, a line break is added.
                var nextSpaceIndex = fullText.IndexOf(' ', currentOffset);
                if (nextSpaceIndex != -1)
                {
                    textComp.text = fullText.Substring(0, nextSpaceIndex);
                    if (textComp.preferredWidth >= preferredWidthMax)
					{
                        // When the character just revealed is a space it becomes the line break;
                        // otherwise a break is inserted at the current offset.
                        int insertIndex = currentOffset - 1;
                        // 代表是空白
                        if (fullText.IndexOf(" ", insertIndex) == insertIndex)
                        {
                            fullText = fullText.Remove(insertIndex, 1);
                            fullText = fullText.Insert(insertIndex, "\n");
						}
                        else
						{
							// Inserting adds a character, so the closing tag indices, and the
							// opening ones not yet reached, move up by one.
							fullText = fullText.Insert(currentOffset, "\n");
                            colorEndIndex++;
                            iEndIndex++;
                            if (colorStartIndex >= currentOffset) colorStartIndex++;
                            if (iStartIndex >= currentOffset) iStartIndex++;
						}
                        displayText += "\n";
                    }
				}
				else if(endIndex == -1)
				{
                    // After the last space, the final stretch is measured only once, which
                    // endIndex records, and is wrapped the same way if it is too wide.
                    endIndex = fullText.Length;
                    textComp.text = fullText.Substring(0, endIndex);
                    if (textComp.preferredWidth >= preferredWidthMax)
                    {
                        fullText = fullText.Insert(currentOffset, "\n");
                        displayText += "\n";
                        colorEndIndex++;
                        iEndIndex++;
                        if (colorStartIndex >= currentOffset) colorStartIndex++;
                        if (iStartIndex >= currentOffset) iStartIndex++;
                    }
				}
			}

            textComp.text = displayText;
		}
	}

    /// <summary>
    /// The callback is cleared before it runs, so it fires at most once per StartEffect and may
    /// start the next effect.
    /// </summary>
    void OnFinish() {
        Action callback = onFinishCallback;
        onFinishCallback = null;
        isEnable = false;

        if (callback != null) {
            callback ();
        }
    }
}
