/*
 * One entry in the home-setting list. setup stores the table row, lock state, list index,
 * selection and click callback, then a coroutine loads the icon and applies lock styling. The
 * background image doubles as the selection marker: IndexSetUI toggles it through UpdateBg, and
 * OnClickUnit ignores clicks while it is on. A click reports the index to IndexSetUI and raises
 * HomeTopChangeSetting with the row id and lock state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

public class IndexSetUiUnit : MonoBehaviour
{
    const string BG_ICON_PATH       = "LocationIcon/";
    const string CHARA_ICON_PATH    = "PartnerIcon/";
    const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

    private int idx;
    private bool isLock;

    /// <summary>
    /// Table row for this unit, exposed read-only through m_IndexSetData so IndexSetUI can read the
    /// chosen id.
    /// </summary>
    private IndexSetData indexSetData;

    private IndexSetUI.OnClickUnitCallback  m_cb;

    public IndexSetData m_IndexSetData
    {
        get
        {
            return indexSetData;
        }
    }

    #region ==== Object ====
    [SerializeField] public Transform   iconPos;
    [SerializeField] public Image       imgBg;
    [SerializeField] public Text        textBgName;
    [SerializeField] public GameObject  imgTip;
    #endregion

    public void setup(IndexSetData p_indexSetData, bool p_isLock, int p_idx, bool p_isSelect, IndexSetUI.OnClickUnitCallback p_cb)
    {
        indexSetData    = p_indexSetData;
        isLock          = p_isLock;
        idx             = p_idx;
        // Initial highlight; a locked unit loses it again if its icon loads.
        imgBg.enabled   = p_isSelect;
        m_cb            = p_cb;

        Timing.RunCoroutine(StartSetUnit());
    }

    IEnumerator<float> StartSetUnit()
    {
        switch (indexSetData.type)
        {
            case IndexSetTable.IndexSetType.defaultChara:
            case IndexSetTable.IndexSetType.chara:
                // 確認新設定紅點
                ResourceManager.instance.LoadGameObject(CHARA_ICON_PATH + indexSetData.icon,
                                                        (Transform icon) =>
                                                        {
                                                            // Icons load asynchronously, so styling happens in
                                                            // this callback and is skipped when loading returns
                                                            // null.
                                                            if (null != icon)
                                                            {
                                                                icon.SetParent(iconPos, false);

                                                                if (isLock)
                                                                {
                                                                    // Locked icons get a white tint at 0.6 alpha, lose
                                                                    // the highlight and hide the tip dot.
                                                                    icon.GetComponent<Image>().color    = imgColor_grey;
                                                                    imgBg.enabled                       = false;
                                                                    imgTip.SetActive(false);
                                                                }
                                                                else
                                                                {
                                                                    // Unlocked characters show the tip dot when
                                                                    // TipManager reports a new setting for reqId.
                                                                    imgTip.SetActive(TipManager.instance.CheckSingleHomeTopSettingTip(indexSetData.reqId));
                                                                }
                                                            }
                                                        });
                break;
            case IndexSetTable.IndexSetType.defaultBg:
            case IndexSetTable.IndexSetType.background:
                // Backgrounds also show their name; they have no tip dot.
                textBgName.text = indexSetData.name;
                ResourceManager.instance.LoadGameObject(BG_ICON_PATH + indexSetData.icon,
                                                        (Transform icon) =>
                                                        {
                                                            if (null != icon)
                                                            {
                                                                icon.SetParent(iconPos, false);

                                                                if (isLock)
                                                                {
                                                                    icon.GetComponent<Image>().color    = imgColor_grey;
                                                                    imgBg.enabled                       = false;
                                                                }
                                                            }
                                                        });
                break;
        }

        yield return Timing.WaitForOneFrame;
    }

    // Font color
    private Color fontColor_grey                = new Color(0.62352943f, 0.6862745f, 0.7529412f);
    private Color fontColor_greyOutline         = new Color(0.019607844f, 0.1882353f, 0.3764706f);
    private Color imgColor_grey                 = new Color(1f, 1f, 1f, 0.6f);

    public void UpdateBg(bool p_active)
    {
        imgBg.enabled = p_active;
    }

    public void OnClickUnit()
    {
        // Already selected: no sound, no callback and no event.
        if (imgBg.enabled == true)
        {
            return;
        }

        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        if (isLock == false)
        {
            // Only the plain chara type clears the tip. It stores 1 under the key formatted with
            // reqId and hides the dot.
            if (indexSetData.type == IndexSetTable.IndexSetType.chara)
            {
                string tempKey = string.Format(TipManager.instance.KEY_TIP_HOME_TOP_SETTTING, indexSetData.reqId);
                PlayerPrefs.SetInt(tempKey, 1);
                imgTip.SetActive(false);
            }
        }

        // Locked units still report the click; the event below carries isLock so listeners can
        // decide.
        m_cb.Invoke(idx);

        EventManager.instance.SendEvent(EventManager.EventID.HomeTopChangeSetting, indexSetData.id, isLock);
    }
}
