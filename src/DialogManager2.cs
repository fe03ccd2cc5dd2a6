/*
 * Plays one dialog. StartDialog moves the player to the top of the UI parent, builds one hidden
 * item per line in step order and shows the first line. Each click advances through NextDialog,
 * which unmarks the current item and marks the next one. After the last line, NextDialog can
 * record the dialog as read, then destroys the player and calls the finish callback with the
 * dialog id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 播放一段對話: 每句一行 DialogUItem, 點擊前進, 最後一句之後回呼並關閉
/// </summary>
public class DialogManager2 : MonoBehaviour
{
    public delegate void OnFinishDialogCallback(string dialogID);

    private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

    public DialogUItem item;
    public Transform content;

    private string dialogID;
    private OnFinishDialogCallback m_cb;
    private bool isSaveReaded;
    /// <summary>
    /// -1 means no line is shown yet, so the first NextDialog has nothing to unmark.
    /// </summary>
    private int currentStep = -1;
    private List<DialogUItem> listItem = new List<DialogUItem>();

    /// <summary>
    /// p_isSaveReaded: 播完後把這段對話記入已讀 (回顧已讀的故事時傳 false)
    /// </summary>
    public void StartDialog(string p_dialogID, OnFinishDialogCallback p_cb, bool p_isSaveReaded)
    {
        dialogID = p_dialogID;
        m_cb = p_cb;
        isSaveReaded = p_isSaveReaded;

        // 顯示在所有畫面之上
        transform.SetParent(UIManager.instance.UIParent, false);
        transform.SetAsLastSibling();

        List<DialogData> listDialogData = TableManager.instance.GetLoadedTable<DialogTable>(DialogTable.TABLE_NAME).GetDialogDataList(dialogID);
        for (int i = 0; i < listDialogData.Count; i++)
        {
            DialogUItem tempItem = Instantiate(item);
            tempItem.transform.SetParent(content, false);
            tempItem.Setup(listDialogData[i], i);
            tempItem.gameObject.SetActive(false);
            listItem.Add(tempItem);
        }

        // If the dialog id has no rows, the list is empty and this call finishes at once: it
        // saves, destroys the player and calls back.
        NextDialog();
    }

    public void OnClickNext()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        NextDialog();
    }

    private void NextDialog()
    {
        if (currentStep >= 0)
        {
            listItem[currentStep].SetCurrentDialog(false);
        }

        currentStep++;
        if (currentStep < listItem.Count)
        {
            listItem[currentStep].SetCurrentDialog(true);
            return;
        }

        // Saves only when the id is new, so replaying a dialog that is already read writes
        // nothing.
        if (isSaveReaded && !ZalvanoPlayerData.instance.ListReadedStoryID.Contains(dialogID))
        {
            ZalvanoPlayerData.instance.ListReadedStoryID.Add(dialogID);
            ZalvanoPlayerData.SaveToPlayerPrefs(false);
        }

        // Destroy takes effect at the end of the frame, so the callback below still runs while
        // this object exists.
        Destroy(gameObject);

        if (null != m_cb)
        {
            m_cb(dialogID);
        }
    }
}
