/*
 * Computes red-dot flags for menu buttons. Each Check method derives a yes/no value from player
 * data, loaded tables and PlayerPrefs. Several also broadcast the value through SendTip as a
 * TipAds event that carries the button location, the red type and the flag, and they return it so
 * callers can use it directly. A rune or home-screen mentor counts as seen once its PlayerPrefs
 * key exists; the keys are formatted from the two string templates with the skill id or reqId.
 * Every table lookup goes through TableManager, which loads a table on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 紅點提示: 檢查結果以TipAds事件(位置, 種類, 是否顯示)通知按鈕
/// 已看過的提示記錄在PlayerPrefs
/// </summary>
public class TipManager : MonoBehaviour
{
    public enum TipLocation
    {
        BTN_SETTING,
        BTN_SKILL,
        BTN_CHARACTER,
        BTN_PARTNER,
        BTN_HOME_TOP_SETTING,
    }

    public enum TipType
    {
        red,
    }

    private static TipManager m_instance = null;

    #region Static Variable
    public static TipManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("TipManager").AddComponent<TipManager>();
            }

            return m_instance;
        }
    }
    #endregion
    #region Variable
    // {0}: 符文的技能id
    public readonly string KEY_TIP_RUNE_NEW = "zalvano_tip_rune_new_{0}";
    // {0}: 主畫面導師的reqId
    public readonly string KEY_TIP_HOME_TOP_SETTTING = "zalvano_tip_home_top_setting_{0}";
    #endregion
    #region MonoBehaviour
    private void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
    }
    #endregion
    #region Method
    /// <summary>
    /// 廣告獎勵可以領取(距上次6小時以上)
    /// </summary>
    public bool CheckAdsRewardTime()
    {
        // Ticks are 100 ns units taken on the UTC clock, so LastAdsRewardTime must be stored the
        // same way. For example, 6.5 hours since the last reward passes a cooldown of 6. A stored
        // value of 0 gives an enormous span, so the tip shows.
        bool isTip = new TimeSpan(DateTime.UtcNow.Ticks - ZalvanoPlayerData.instance.LastAdsRewardTime).TotalHours >= AdsManager.ADS_COOLDOWN_HOUR;
        SendTip(TipLocation.BTN_SETTING, isTip);
        return isTip;
    }

    /// <summary>
    /// 已解鎖但還沒看過的符文
    /// </summary>
    public bool CheckSingleRuneTip(int id)
    {
        SkillData skillData = TableManager.instance.GetLoadedTable<SkillTable>(SkillTable.TABLE_NAME).GetSkillData(id);
        // Unknown ids and skills without a rune never get a tip.
        if (skillData == null || skillData.rune_type == RuneType.none)
        {
            return false;
        }

        // The rune's owner character must have reached the unlock level, and only the presence of
        // the seen key matters, not its stored value.
        return ZalvanoPlayerData.instance.GetCharacterData(skillData.character).Level >= skillData.unlocklv
            && !PlayerPrefs.HasKey(string.Format(KEY_TIP_RUNE_NEW, id));
    }

    /// <summary>
    /// 目前角色有沒看過的符文
    /// </summary>
    /// <param name="isSendTip">通知技能按鈕</param>
    public bool CheckAllRuneTip(bool isSendTip)
    {
        // Scans the current character's skill rows and stops at the first unseen unlocked rune.
        bool isTip = TableManager.instance.GetLoadedTable<SkillTable>(SkillTable.TABLE_NAME).listTableData.Exists(
            x => x.character == ZalvanoPlayerData.instance.CurrentCharacterID && CheckSingleRuneTip(x.id));
        if (isSendTip)
        {
            SendTip(TipLocation.BTN_SKILL, isTip);
        }
        return isTip;
    }

    /// <summary>
    /// 沒看過的主畫面導師 (已解鎖; 沒有解鎖條件的預設導師沒有提示)
    /// </summary>
    public bool CheckSingleHomeTopSettingTip(int reqId)
    {
        // A reqId of -1 marks a mentor with no unlock requirement, which never shows a tip.
        return reqId != -1 && !PlayerPrefs.HasKey(string.Format(KEY_TIP_HOME_TOP_SETTTING, reqId));
    }

    /// <summary>
    /// 主畫面設定有已解鎖但沒看過的導師
    /// </summary>
    public bool CheckHomeTopSetting()
    {
        List<IndexSetData> listData = TableManager.instance.GetLoadedTable<IndexSetTable>("indexSet").GetDataList(IndexSetTable.IndexSetType.chara);
        // Only unlocked mentors whose seen key is absent count.
        bool isTip = listData.Exists(x => !IsIndexSetLock(x) && CheckSingleHomeTopSettingTip(x.reqId));
        SendTip(TipLocation.BTN_HOME_TOP_SETTING, isTip);
        return isTip;
    }

    /// <summary>
    /// 有可以用SP升級的角色 (SP達到下一級的需求)
    /// </summary>
    public bool CheckCharacterLvTip()
    {
        CharacterTable characterTable = TableManager.instance.GetLoadedTable<CharacterTable>("character");
        long needSp = characterTable.GetLevelUpSp(ZalvanoPlayerData.instance.GetCurrentCharacterData().Level);
        // A non-positive requirement never shows the tip; for example, SP 500 against a need of
        // 300 shows it.
        bool isTip = needSp > 0 && ZalvanoPlayerData.instance.SP >= needSp;
        SendTip(TipLocation.BTN_CHARACTER, isTip);
        return isTip;
    }

    /// <summary>
    /// 有卡片足夠升星的夥伴
    /// </summary>
    public bool CheckPartnerCardState()
    {
        Dictionary<int, PartnerData> dicPartner = TableManager.instance.GetLoadedTable<PartnerTable>(PartnerTable.TABLE_NAME).dicTableData;
        PartnerRankupTable partnerRankupTable = TableManager.instance.GetLoadedTable<PartnerRankupTable>(PartnerRankupTable.TABLE_NAME);

        bool isTip = ZalvanoPlayerData.instance.ListPartnerData.Exists(x =>
        {
            PartnerData partnerData = null;
            // Owned partners that are missing from the partner table are skipped.
            if (!dicPartner.TryGetValue(x.id, out partnerData))
            {
                return false;
            }
            int needCard = partnerRankupTable.GetRankupCardCount(x.rank, partnerData.star);
            // The card cost comes from the owned rank and the table star. A non-positive cost
            // never shows the tip.
            return needCard > 0 && ZalvanoPlayerData.instance.GetItemCount(partnerData.cardid) >= needCard;
        });
        SendTip(TipLocation.BTN_PARTNER, isTip);
        return isTip;
    }

    /// <summary>
    /// 與IndexSetUI相同: reqId -1 無條件, 地圖條件看ClearMap的bit, 其他需擁有夥伴
    /// </summary>
    private bool IsIndexSetLock(IndexSetData data)
    {
        if (data.reqId == -1)
        {
            return false;
        }
        if (data.reqType == IndexSetTable.ReqType.mapId)
        {
            // Each map is one bit of ClearMap. For example, reqId 3 gives mask 8, and the mentor
            // stays locked unless bit 3 is set. C# uses only the low six bits of a long shift
            // count, so reqId 64 wraps to bit 0.
            long targetMapId = 1L << data.reqId;
            return (ZalvanoPlayerData.instance.ClearMap & targetMapId) != targetMapId;
        }
        // Any other requirement type is read as a partner id that must be unlocked.
        return ZalvanoPlayerData.instance.GetUnlockPartnerData(data.reqId) == null;
    }

    private void SendTip(TipLocation location, bool isShow)
    {
        // Listeners receive the arguments in the order (location, type, isShow).
        EventManager.instance.SendEvent(EventManager.EventID.TipAds, location, TipType.red, isShow);
    }
    #endregion
}
