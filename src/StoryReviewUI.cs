/*
 * Chapter browser with tabs. Setup records the tab and starts a coroutine that destroys any
 * existing chapter units, then creates one unit per chapter in that tab. Each unit gets the
 * chapter's section list and, when the first section's reqId is a key in the partner table, that
 * partner's data. Tab buttons highlight the chosen tab and rebuild through Setup. The coroutine
 * handle is kept so OnDestroy can stop a build that is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryReviewUI : ZalvanoUIBase
{
    private const string L10N_UI_MAIN_STORY_LOCK_MSG = "UI_MAIN_STORY_LOCK_MSG";

    private ChapterTable.Tab tab;
    private MovementEffects.CoroutineHandle coroutineStartSetUI;

    private const int fontSize_big = 32;
    private const int fontSize_small = 30;

    public StoryReviewUiUnit unit;

    public Transform content;

    private List<StoryReviewUiUnit> units = new List<StoryReviewUiUnit>();

    public GameObject[] tags_active;

    public Text[] tags_name;

    public void Setup(ChapterTable.Tab p_tab)
    {
        tab = p_tab;
        coroutineStartSetUI = MovementEffects.Timing.RunCoroutine(StartSetUI());
    }

    private IEnumerator<float> StartSetUI()
    {
        int i = 0;

        // Units left from the previous tab are destroyed and the list is cleared before the new
        // tab's units are made.
        if (units.Count > 0)
        {
            for (i = 0; i < units.Count; i++)
            {
                Destroy(units[i].gameObject);
            }

            units.Clear();
        }

        var chapterTable = TableManager.instance.GetLoadedTable<ChapterTable>("chapter");
        var sectionTable = TableManager.instance.GetLoadedTable<SectionTable>("section");
        var partnerNPCTable = TableManager.instance.GetLoadedTable<PartnerTable>("partner");


        List<ChapterData> tempChapterTable = chapterTable.GetChapterDataList(tab);
        for (i = 0; i < tempChapterTable.Count; i++)
        {
            var tempUnit = Instantiate(unit);
            tempUnit.gameObject.SetActive(true);
            tempUnit.transform.SetParent(content, false);
            units.Add(tempUnit);
            ChapterData tempChapterData = tempChapterTable[i];
            List<SectionData> listSectionData = sectionTable.GetSectionDataList(tempChapterData.id);
            PartnerData tempPartnerData = null; 
            // The partner comes from the first section's reqId. An empty section list, or an id
            // missing from the partner table, passes null partner data.
            if (listSectionData.Count >0 && partnerNPCTable.dicTableData.ContainsKey(listSectionData[0].reqId))
            {
                tempPartnerData = partnerNPCTable.dicTableData[listSectionData[0].reqId];
            }
            tempUnit.setup(tempChapterData, tempPartnerData, listSectionData);
        }

        yield return MovementEffects.Timing.WaitForOneFrame;
    }

    public void OnClickTagBtn(int p_tab)
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        int i = 0;
        for (i = 0; i < tags_active.Length; i++)
        {
            // Only the tab whose index equals p_tab is marked active. Its label may grow up to 32
            // under best fit, while the other labels are capped at 30.
            bool on = p_tab == i ? true : false;
            tags_active[i].SetActive(on);
            tags_name[i].resizeTextMaxSize = on? fontSize_big : fontSize_small;
        }

        // The button index is cast straight to the tab enum, so tag indices must match the enum
        // values.
        Setup((ChapterTable.Tab)p_tab);
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        base.OnClickCloseBtn();
    }

    protected override void OnDestroy()
    {
        // Only a valid handle is killed, and this happens before the base cleanup.
        if(coroutineStartSetUI.IsValid)
        {
            MovementEffects.Timing.KillCoroutines(coroutineStartSetUI);
        }

        base.OnDestroy();
    }
}
