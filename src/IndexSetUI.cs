/*
 * Lets the player pick the home screen's character or background. Setup records the tab type and
 * the current picks, then a MEC coroutine destroys the previous unit list and builds one
 * IndexSetUiUnit per table row for that tab, telling each whether it is locked and selected. Units
 * report clicks back through OnClickUnitCB, which moves the highlight and remembers the chosen id.
 * Switching tabs calls Setup again with the remembered ids, so picks survive tab changes. Saving,
 * by button or Escape, sends a HomeTopRevertSetting event with false, closes the UI and then runs
 * the close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using MovementEffects;

public class IndexSetUI : ZalvanoUIBase
{
    /// <summary>
    /// Signature units use to report a click; idx is the unit's position in units, not a table id.
    /// </summary>
    public delegate void OnClickUnitCallback(int idx);

    /// <summary>
    /// Close callback supplied to Setup; it runs after the UI closes on save.
    /// </summary>
    private HomeTopUI.OnCloseHomeUICallback m_cb;

    [Header("導師")]
    [SerializeField] public IndexSetUiUnit unitChara;
    [SerializeField] public Transform contentChara;
    [SerializeField] public GameObject scrollViewChara;

    [Header("背景")]
    [SerializeField] public IndexSetUiUnit unitBg;
    [SerializeField] public Transform contentBg;
    [SerializeField] public GameObject scrollViewBg;

    [Header("主畫面設定分頁")]
    [SerializeField] public Button[] tags_active;
    [SerializeField] public Text[] tags_name;

    /// <summary>
    /// Ids of the chosen background and character. Setup feeds them in, OnClickUnitCB updates them,
    /// and they are passed back into Setup on a tab switch.
    /// </summary>
    private int nowBgId;
    private int nowCharaId;

    IndexSetTable.IndexSetType indexSetType = IndexSetTable.IndexSetType.chara;

    /// <summary>
    /// Units built for the active tab in table order, so a unit's index here equals the idx it was
    /// given.
    /// </summary>
    List<IndexSetUiUnit> units = new List<IndexSetUiUnit>();

    // Font color
    private Color fontColor_SelectOutline   = new Color(0f, 0.12156863f, 0.3254902f);
    private Color fontColor_Unselect        = new Color(0.7176471f, 0.7411765f, 0.78039217f);
    private Color fontColor_UnselectOutline = new Color(0.03529412f, 0.11764706f, 0.2509804f);

    /// <summary>
    /// Can be called again while the UI is open; each call rebuilds the list from scratch.
    /// </summary>
    public void Setup(IndexSetTable.IndexSetType p_indexSetType, int p_nowBgId, int p_nowCharaId, HomeTopUI.OnCloseHomeUICallback p_cb)
    {
        indexSetType = p_indexSetType;
        nowBgId     = p_nowBgId;
        nowCharaId  = p_nowCharaId;
        m_cb        = p_cb;

        Timing.RunCoroutine(StartSetUI());
    }

    IEnumerator<float> StartSetUI()
    {
        int i = 0;
        // 刪除舊的設定按鈕
        if (units.Count > 0)
        {
            // Remove the units from a previous Setup so a tab switch does not append a second set.
            for (i = 0; i < units.Count; i++)
            {
                Destroy(units[i].gameObject);
            }

            units.Clear();
        }

        IndexSetTable indexSetTable = TableManager.instance.GetLoadedTable<IndexSetTable>("indexSet");
        List<IndexSetData> tempIndexSetTableDataList = indexSetTable.GetDataList(indexSetType);

        // Ids of owned partners, used as one unlock condition for character entries.
        List<int> listPartnerID = new List<int>();
        for (i = 0; i < ZalvanoPlayerData.instance.ListPartnerData.Count; ++i)
        {
            listPartnerID.Add(ZalvanoPlayerData.instance.ListPartnerData[i].id);
        }

        // Bitmask of cleared maps: bit n set means map n is cleared.
        long unlockMap = ZalvanoPlayerData.instance.ClearMap;

        switch (indexSetType)
        {
        // Both character types share the character scroll view and the same unlock rules.
        case IndexSetTable.IndexSetType.defaultChara:
        case IndexSetTable.IndexSetType.chara:
            scrollViewChara.SetActive(true);
            scrollViewBg.SetActive(false);

            for (i = 0; i < tempIndexSetTableDataList.Count; i++)
            {
                IndexSetUiUnit indexSetUiUnit = Instantiate(unitChara);
                indexSetUiUnit.gameObject.SetActive(true);
                indexSetUiUnit.transform.SetParent(contentChara, false);

                units.Add(indexSetUiUnit);

                IndexSetData tempData = tempIndexSetTableDataList[i];

                bool isLock = true;
                // Map requirement: unlocked when reqId is -1 or the map's bit is set. For example,
                // reqId 3 gives mask 8, which unlocks only if ClearMap has bit 3. The shift runs
                // before the -1 test, but its result is unused in that case.
                if(tempData.reqType == IndexSetTable.ReqType.mapId)
                {
                    long targetMapId = 1;
                    targetMapId <<= tempData.reqId;

                    if(tempData.reqId == -1)
                    {
                        isLock = false;
                    }
                    else
                    if ((unlockMap & targetMapId) == targetMapId)
                    {
                        isLock = false;
                    }
                }
                else
                if (tempData.reqId == -1)
                {
                    // Any other requirement type: unlocked when reqId is -1 or names an owned
                    // partner id.
                    isLock = false;
                }
                else
                if (listPartnerID.Contains(tempData.reqId))
                {
                    isLock = false;
                }

                // The unit starts highlighted when its id matches the current character pick.
                indexSetUiUnit.setup(tempData, 
                                     isLock, 
                                     i, 
                                     (nowCharaId == tempData.id) ? true : false, 
                                     new OnClickUnitCallback(OnClickUnitCB));
            }
            break;
        case IndexSetTable.IndexSetType.defaultBg:
        case IndexSetTable.IndexSetType.background:
            scrollViewChara.SetActive(false);
            scrollViewBg.SetActive(true);

            for (i = 0; i < tempIndexSetTableDataList.Count; i++)
            {
                IndexSetUiUnit indexSetUiUnit = Instantiate(unitBg);
                indexSetUiUnit.gameObject.SetActive(true);
                indexSetUiUnit.transform.SetParent(contentBg, false);

                units.Add(indexSetUiUnit);

                IndexSetData tempData = tempIndexSetTableDataList[i];

                bool isLock = true;
                // Same map-bit rule as characters, but background entries with any other
                // requirement type are always unlocked.
                if (tempData.reqType == IndexSetTable.ReqType.mapId)
                {
                    long targetMapId = 1;
                    targetMapId <<= tempData.reqId;

                    if (tempData.reqId == -1)
                    {
                        isLock = false;
                    }
                    else
                    if ((unlockMap & targetMapId) == targetMapId)
                    {
                        isLock = false;
                    }
                }
                else
                {
                    isLock = false;
                }

                indexSetUiUnit.setup(tempData,
                                     isLock,
                                     i,
                                     (nowBgId == tempData.id) ? true : false,
                                     new OnClickUnitCallback(OnClickUnitCB));
            }
            break;
        }

        // All units are built before this first yield; the frame wait only ends the coroutine.
        yield return Timing.WaitForOneFrame;
    }

    /// <summary>
    /// Highlights only the clicked unit: idx 2 of 5 enables the background on unit 2 and disables
    /// it on units 0, 1, 3 and 4. It then stores that unit's table id as the new pick for the
    /// current tab's kind. Locked units call this too.
    /// </summary>
    public void OnClickUnitCB(int idx)
    {
        int i = 0;
        for (i = 0; i < units.Count; i++)
        {
            units[i].UpdateBg((idx == i) ? true : false);
        }

        if (indexSetType == IndexSetTable.IndexSetType.chara || indexSetType == IndexSetTable.IndexSetType.defaultChara)
        {
            nowCharaId = units[idx].m_IndexSetData.id;
        }
        else
        {
            nowBgId = units[idx].m_IndexSetData.id;
        }

        // Refresh the home-setting tip state after the pick changes.
        TipManager.instance.CheckHomeTopSetting();
    }

    public void OnClickTagBtn(int p_indexSetType)
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        // Only the plain chara and background values restyle the tag buttons; other values still
        // rebuild the list below.
        switch( (IndexSetTable.IndexSetType)p_indexSetType)
        {
            case IndexSetTable.IndexSetType.chara :
                UpdateBtn(false);
                break;

            case IndexSetTable.IndexSetType.background:
                UpdateBtn(true);
                break;
        }

        // Pass the remembered picks back so the new tab highlights them.
        Setup((IndexSetTable.IndexSetType)p_indexSetType, nowBgId, nowCharaId, m_cb);
    }

    /// <summary>
    /// Styles tags alternately, starting from p_active: tag 0 gets p_active, tag 1 the opposite,
    /// and so on. True means interactable, with a clear image and unselected colors. False marks
    /// the current tab: not interactable, white, with the selected outline. So chara passes false,
    /// showing tag 0 as current and tag 1 as clickable.
    /// </summary>
    private void UpdateBtn(bool p_active)
    {
        bool active = p_active;

        int i = 0;
        for (i = 0; i < tags_active.Length; i++)
        {
            tags_active[i].interactable = active;
            tags_active[i].image.color = (active) ? Color.clear : Color.white;

            tags_name[i].color = (active) ? fontColor_Unselect : Color.white;
            tags_name[i].GetComponent<Outline>().effectColor = (active) ? fontColor_UnselectOutline : fontColor_SelectOutline;

            active = !active;
        }
    }

    public void OnClickSaveSettingBtn()
    {
        // Raised before the close and before the callback.
        EventManager.instance.SendEvent(EventManager.EventID.HomeTopRevertSetting, false);

        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);
        base.OnClickCloseBtn();

        // The callback is optional; when it is null nothing else runs after closing.
        if (m_cb != null)
        {
            m_cb.Invoke();
        }
    }

    private void Update()
    {
        // Escape acts as save unless a tutorial is running.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (TutorialManager.instance.IsDoingTutorial())
            {
                return;
            }

            OnClickSaveSettingBtn();
        }
    }
}
