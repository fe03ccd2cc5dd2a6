/*
 * Fills the realm entry dialog from one GodRealmData. On enter, it closes and hands the realm id,
 * area id and BP cost to the banner callback.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 神域的進入確認: 顯示神域與消耗的BP, 進入時把神域id, 區域與BP消耗交給FieldOfGodUI
/// </summary>
public class GodRealmUI : ZalvanoUIBase
{
    public Text textBossName;
    public Text textTag;
    public GameObject[] cost;

    private GodRealmData godRealmData;
    private FieldOfGodUI.OnClickBannerCallback m_cb;

    public void Setup(GodRealmData p_godRealmData, FieldOfGodUI.OnClickBannerCallback p_cb)
    {
        godRealmData = p_godRealmData;
        m_cb = p_cb;

        textBossName.text = godRealmData.name;
        textTag.text = godRealmData.title;
        for (int i = 0; i < cost.Length; i++)
        {
            // Shows one cost icon per BP point. With bpCost 2 and four icons, icons 0 and 1 show
            // while 2 and 3 hide. A cost above the icon count shows all icons.
            cost[i].SetActive(i < godRealmData.bpCost);
        }
    }

    public void OnClickEnterBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);
        base.OnClickCloseBtn();

        if (null != m_cb)
        {
            m_cb(godRealmData.id, godRealmData.areaId, godRealmData.bpCost);
        }
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }
}
