/*
 * Shows one button per flag from the flag table. A tap saves that flag's id and calls back with
 * true, and closing calls back with false. Setup must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ランキングの国旗を選ぶ
/// </summary>
public class RankingFlagUI : ZalvanoUIBase
{
    private readonly string PATH_FLAG_TITLE = "Flag/";

    public Image[] imgFlags; // 国旗ボタン i は OnClickFlagBtn(i) を呼ぶ

    private List<FlagData> flagDataList;
    private RankingTopUI.OnCloseRankingUICallback m_cb;

    public void Setup(RankingTopUI.OnCloseRankingUICallback p_cb)
    {
        m_cb = p_cb;
        flagDataList = TableManager.instance.GetLoadedTable<FlagTable>("flag").listTableData;

        for (int i = 0; i < imgFlags.Length; i++)
        {
            // Buttons beyond the number of flags are hidden, so every visible index i has a
            // flagDataList entry.
            bool isActive = i < flagDataList.Count;
            imgFlags[i].gameObject.SetActive(isActive);
            if (isActive)
            {
                // This is a per-iteration copy, because the loop variable i is shared by all the
                // lambdas.
                Image img = imgFlags[i];
                ResourceManager.instance.Load(PATH_FLAG_TITLE + flagDataList[i].icon, (obj) =>
                {
                    Texture2D tex = obj as Texture2D;
                    img.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                    img.color = Color.white;
                });
            }
        }
    }

    /// <summary>
    /// 国旗をタップ: 保存して閉じる
    /// </summary>
    public void OnClickFlagBtn(int index)
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        ZalvanoPlayerData.instance.RankFlag = flagDataList[index].id;
        // The base close avoids the override's extra sound and its false callback.
        base.OnClickCloseBtn();
        m_cb(true);
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
        m_cb(false);
    }
}
