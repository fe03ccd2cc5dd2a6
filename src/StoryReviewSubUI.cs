/*
 * Lists the sections of one story chapter and replays a section's dialog on click. Setup stores
 * the title, the section list and a lock bitmask, then a coroutine builds one unit per section.
 * Locked sections show their unlock text, and the rest show "title name". Clicking an unlocked
 * unit hides every UI under the UI root, loads a dialog manager and plays that section's dialog,
 * showing those UIs again when it ends. isClick blocks further clicks until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryReviewSubUI : ZalvanoUIBase
{
    public StoryReviewSubUiUnit unit;
    public Transform content;
    public UnityEngine.UI.Text textTitle;

    private List<SectionData> listSectionData = new List<SectionData>();
    private List<StoryReviewSubUiUnit> units = new List<StoryReviewSubUiUnit>();
    private long lockState;
    private bool isClick;

    public void Setup(string strTitle, List<SectionData> p_listSectionData, long p_lockState)
    {
        textTitle.text = strTitle;
        lockState = p_lockState;
        listSectionData = p_listSectionData;
        MovementEffects.Timing.RunCoroutine(StartSetUI());
    }

    private IEnumerator<float> StartSetUI()
    {
        int i = 0;

        for (i = 0; i < listSectionData.Count; i++)
        {
            var tempSectionData = listSectionData[i];
            var tempUnit = Instantiate(unit);
            tempUnit.gameObject.SetActive(true);
            tempUnit.transform.SetParent(content, false);
            units.Add(tempUnit);
            string title = string.Empty;
            // Bit i of lockState set means section i is locked; for example, lockState 5 (binary
            // 101) locks sections 0 and 2.
            if (IsLock(i))
            {
                title = tempSectionData.unlockText;
                tempUnit.Setup(i, title, true, OnClickSubCb);
            }
            else
            {
                title = string.Format("{0} {1}", tempSectionData.title, tempSectionData.name);
                tempUnit.Setup(i, title, false, OnClickSubCb);
            }
        }

        yield return MovementEffects.Timing.WaitForOneFrame;
    }

    private bool IsLock(int idx)
    {
        // The shift is done on a long, so indices 0 to 63 map to distinct bits.
        long flag = 1L << idx;
        return (lockState & flag) == flag;
    }

    private void OnClickSubCb(int idx)
    {
        if (isClick)
        {
            return;
        }

        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);
        isClick = true;
        var tempData = listSectionData[idx];

        if(null != tempData)
        {
            // The set of UIs is captured before the load, so exactly the UIs hidden here are shown
            // again when the dialog ends.
            var UIs = UIManager.instance.UIParent.GetComponentsInChildren<ZalvanoUIBase>();

            ResourceManager.instance.LoadGameObject<DialogManager2>("Dialog/DialogManager2", (comp) =>
            {
                for (int i = 0; i < UIs.Length; i++)
                {
                    UIs[i].gameObject.SetActive(false);
                }

                comp.StartDialog(tempData.dialog, (string dialogID) =>
                {
                    // Clicks are re-enabled, and the hidden UIs shown, only when the dialog
                    // reports that it has finished.
                    isClick = false;

                    for (int i = 0; i < UIs.Length; i++)
                    {
                        UIs[i].gameObject.SetActive(true);
                    }
                }, false);
            }, null);
        }
        else
        {
            // With no section data nothing opens, so the click block is lifted at once.
            isClick = false;
        }
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        base.OnClickCloseBtn();
    }
}
