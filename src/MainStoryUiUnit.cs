/*
 * One map banner in the main story list. setup stores the map, its prerequisite map, the current
 * map id, the click callback and the realm flag. A coroutine then decides lock state and progress
 * from the cleared-map bitmask, fills the texts, loads the banner and, for unlocked maps, the
 * reward icons and a progress marker. OnClickBanner turns a click into an area id for MainStoryUI,
 * directly for the in-progress map and after a confirm dialog otherwise. isClick guards against
 * repeat clicks and is cleared only when the dialog is cancelled or has no callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

public class MainStoryUiUnit : MonoBehaviour 
{
    public delegate void OnClickBannerCallback(int areaId);
    private OnClickBannerCallback        m_cb;

    /// <summary>
    /// Order matters: the values index objProgress, and COUNT sets its size.
    /// </summary>
    public enum ClearProgress
    {
        NEW = 0,
		ING,
        CLEAR,
        COUNT,
    }
    /// <summary>
    /// Stays at its default NEW unless the map is current or cleared.
    /// </summary>
    private ClearProgress progress;

    #region ==== Object ====
    [SerializeField] public Transform bannerPos;
    [SerializeField] public Transform itemCardPos;
    [SerializeField] public Text textMapName;
    [SerializeField] public Text textLevel;
    [SerializeField] public Text textLocker;
    [SerializeField] public GameObject[] objProgress = new GameObject[(int)ClearProgress.COUNT];
    [SerializeField] public GameObject[] objLock;
    [SerializeField] public GameObject[] objunLock;
    [SerializeField] public Image imgTop;
    [SerializeField] public Image imgTag;
	[SerializeField] public Material greyMaterial;
    #endregion
    private MapData mapData;
    private MapData reqMapData;
    const string UI_ITEMICON    = "ItemIcon/ui_itemicon";
    const string BANNER_PATH    = "MainStoryBanner/";
    const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";
    /// <summary>
    /// Map id of the player's area, or -1 when unknown.
    /// </summary>
    private int currentMap;
    private bool inRealm;
    /// <summary>
    /// When true, OnClickBanner does nothing; it is set for locked maps and on the first click.
    /// </summary>
    private bool isClick;
	
    const string L10N_UI_MAIN_STORY_TEXT_LEVEL      = "UI_MAIN_STORY_TEXT_LEVEL";
    const string L10N_UI_MAIN_STORY_TEXT_UNLOCK     = "UI_MAIN_STORY_TEXT_UNLOCK";
    const string L10N_UI_MAIN_STORY_GO_TO_BATTLE    = "UI_MAIN_STORY_GO_TO_BATTLE";

    // Font color
    private Color fontColor_grey        = new Color(0.09803922f, 0.09803922f, 0.09803922f);

    public void setup(MapData p_mapData, MapData p_reqMapData, int p_currentMap, OnClickBannerCallback p_cb, bool p_inRealm)
    {
        mapData     = p_mapData;
        reqMapData  = p_reqMapData;
        currentMap  = p_currentMap;
        m_cb        = p_cb;
        inRealm     = p_inRealm;

        Timing.RunCoroutine(StartSetUnit());
    }

    IEnumerator<float> StartSetUnit()
    {
        bool isLock     = true;

        int i = 0;
        // 紀錄currentMap的進度
        long clearMap = ZalvanoPlayerData.instance.ClearMap;
        // Unlocked when there is no prerequisite or the prerequisite map's bit is set in ClearMap;
        // reqMapId 5, for example, needs bit value 32.
        if (mapData.reqMapId != -1)
        {
            long targetMapId = 1;
            targetMapId <<= mapData.reqMapId;

            if ((clearMap & targetMapId) == targetMapId)
            {
                isLock = false;
            }
        }
        else
        {
            isLock = false;
        }

        // 設定進度
        if (currentMap == mapData.mapid)
        {
            // The current map takes precedence over cleared: a cleared map that is also current
            // shows as ING.
            progress = ClearProgress.ING;
        }
        else
        {
            long targetMapId = 1;
            targetMapId <<= mapData.mapid;

            if ((clearMap & targetMapId) == targetMapId)
            {
                progress = ClearProgress.CLEAR;
            }
        }
        
        textMapName.text = mapData.name;
        // The level range fills the localized level text, minimum first and then maximum.
        textLevel.text   = string.Format(LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_LEVEL), mapData.levelMin, mapData.levelMax);

        // Load Banner
        ResourceManager.instance.LoadGameObject(BANNER_PATH + mapData.banner, 
                                                (Transform banner) =>
                                                {
                                                    // Async banner load; the grey styling applies only
                                                    // if the banner arrives and the map is locked.
                                                    if (null != banner)
                                                    {
                                                        banner.SetParent(bannerPos, false);
                                                        if (true == isLock)
                                                        {
                                                            imgTop.enabled                                   = false;
                                                            imgTag.material                                  = greyMaterial;
                                                            banner.GetComponent<Image>().material            = greyMaterial;
                                                            textMapName.GetComponent<Outline>().effectColor  = fontColor_grey;
                                                        }
                                                    }
                                                });

        if (isLock == false)
        {
            // Load 獎勵物品圖片
            Dictionary<int, ItemData> itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;

            for (i = 0; i < mapData.itemids.Length; i ++)
            {
                int itemId = mapData.itemids[i];

                // -1 marks an empty reward slot.
                if (itemId != -1)
                {
                    // itemId is declared inside the loop, so each callback looks up its own item
                    // when its icon loads.
                    ResourceManager.instance.LoadGameObject<ItemIconUI>(UI_ITEMICON, (ItemIconUI icon) => 
                    {
                        icon.transform.SetParent(itemCardPos, false);

                        ItemData tempData = itemTable[itemId];
                        icon.Setup(tempData, -1, false, true);
                    });
                }
            }

            // 進度狀態
            for (i = 0; i < objProgress.Length; i ++)
            {
				// Exactly one progress marker is shown, the one whose index equals progress.
				objProgress[i].SetActive(((int)progress == i) ? true : false);
            }
        }
        else
        {
            // Locked banners ignore clicks. reqMapData is non-null here, because a lock requires a
            // reqMapId other than -1, and MainStoryUI looked that map up.
            isClick = true;
            textLocker.text = string.Format(LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_UNLOCK), reqMapData.name);

            for (i = 0; i < objLock.Length; i++)
            {
                objLock[i].SetActive(isLock);
            }

            for (i = 0; i < objunLock.Length; i++)
            {
                objunLock[i].SetActive(!isLock);
            }
        }

        yield return Timing.WaitForOneFrame;
    }
	
    public void OnClickBanner()
    {
        if(isClick)
        {
            return;
        }

        isClick = true;

        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        // No current area: go straight to this map's area with no dialog.
        if (ZalvanoPlayerData.instance.CurrentAreaID == -1)
        {
            m_cb.Invoke(mapData.areaid);
            return;
        }

        switch(progress)
        {
            case ClearProgress.ING:

                // In-progress map: send the area MainStoryUI compares against, so it restores
                // LastAreaID when in a realm or simply reloads the current area.
                if (inRealm == true)
                {
                    m_cb.Invoke(ZalvanoPlayerData.instance.LastAreaID);
                }
                else
                {
                    m_cb.Invoke(ZalvanoPlayerData.instance.CurrentAreaID);
                }

                break;

            case ClearProgress.NEW:
            case ClearProgress.CLEAR:

                // New or cleared map: ask for confirmation first; cancelling re-enables clicks.
                UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (commonInfoUI) =>
                {
                    commonInfoUI.Setup(string.Empty, LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_GO_TO_BATTLE, true), () =>
                    {
                        if (m_cb != null)
                        {
                            m_cb.Invoke(mapData.areaid);
                        }
                        else
                        {
                            Debug.LogError("callback is null!");
                            isClick = false;
                        }

                    }, () =>
                    {
                        Debug.Log("OnClickBtnCancel: cancel");
                        isClick = false;
                    });
                }, UIManager.TransferEffect.FADE);

                break;
        }
    }
}
