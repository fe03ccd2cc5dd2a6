/*
 * One clickable section row. Setup stores the index, title text, lock flag and callback, and
 * OnClickUnit forwards the index to the callback only when the row is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryReviewSubUiUnit : MonoBehaviour
{
    public delegate void OnClickUnitCallback(int idx);
    private OnClickUnitCallback m_cb;

    public UnityEngine.UI.Text textTitle;
    public UnityEngine.UI.Button btn;

    private int idx;
    private bool isLock;
    private Color fontColorLocked = new Color(149f/255, 208/255f, 1);

    public void Setup(int p_idx, string p_textTitle, bool p_isLock, OnClickUnitCallback p_cb)
    {
        idx = p_idx;
        textTitle.text = p_textTitle;
        isLock = p_isLock;

        // A locked row gets the locked font color and a non-interactable button. An unlocked row's
        // color and button state are left as they were.
        if(isLock)
        {
            textTitle.color = fontColorLocked;
            btn.interactable = !isLock;
        }

        m_cb = p_cb;
    }

    public void OnClickUnit()
    {
        // The lock check is repeated here, so a call that bypasses the disabled button still does
        // nothing.
        if (isLock)
        {
            return;
        }

        if (null != m_cb)
        {
            m_cb(idx);
        }
    }
}
