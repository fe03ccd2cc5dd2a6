/*
 * Builds the exchange screen by cloning the unit template once per row of the exchange table under
 * content. Every row gets UpdateItemCount as its callback, so a trade in one row refreshes the
 * held counts in all rows. Setup appends without clearing, so each call adds another full set of
 * rows.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 交換所: 每個交換項目一行TradeItemUI
/// </summary>
public class TradeUI : ZalvanoUIBase
{
    /// <summary>
    /// 交換後道具數量改變, 所有項目重新計算持有數量
    /// </summary>
    public delegate void UpdateTrandeItemCount();

    public TradeItemUI unit;
    public Transform content;

    private List<TradeItemUI> units = new List<TradeItemUI>();

    public void Setup()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);

        List<ExchangeData> listExchangeData = TableManager.instance.GetLoadedTable<ExchangeTable>("exchange").listTableData;
        for (int i = 0; i < listExchangeData.Count; i++)
        {
            TradeItemUI tempUnit = Instantiate(unit);
            // Format "00" means row 7 gets the template name plus "07", and from row 100 on the
            // suffix has three digits.
            tempUnit.gameObject.name = unit.name + i.ToString("00");
            tempUnit.transform.SetParent(content, false);
            units.Add(tempUnit);
            tempUnit.Setup(listExchangeData[i], UpdateItemCount);
        }
    }

    private void UpdateItemCount()
    {
        for (int i = 0; i < units.Count; i++)
        {
            units[i].UpdateCount();
        }
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }
}
