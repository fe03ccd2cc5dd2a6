/*
 * Builds a lookup from rank to the per-star card counts and attack values used for partner
 * rank-ups, parsed from string rows. Setup must run first. The two getters then read dicTableData
 * by rank and pick one of five star columns, returning -1 for a star outside 1 to 5.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartnerRankupTable : TableBase
{
    public const string TABLE_NAME = "partner_rankup";

    private const string FIELD_RANK = "rank";
    private const string FIELD_CARDSTAR_1 = "card_star1";
    private const string FIELD_CARDSTAR_2 = "card_star2";
    private const string FIELD_CARDSTAR_3 = "card_star3";
    private const string FIELD_CARDSTAR_4 = "card_star4";
    private const string FIELD_CARDSTAR_5 = "card_star5";
    private const string FIELD_ATKSTAR_1 = "atk_star1";
    private const string FIELD_ATKSTAR_2 = "atk_star2";
    private const string FIELD_ATKSTAR_3 = "atk_star3";
    private const string FIELD_ATKSTAR_4 = "atk_star4";
    private const string FIELD_ATKSTAR_5 = "atk_star5";

    /// <summary>
    /// Keyed by the rank column, so a second row with the same rank replaces the earlier one.
    /// </summary>
    public Dictionary<int, PartnerRankupData> dicTableData = new Dictionary<int, PartnerRankupData>();

    // Load 시점에 테이블 리스트를 만든다.
    public override void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj)
    {
        // Only the row dictionaries are used; the outer keys are ignored. A missing column throws
        // KeyNotFoundException and a non-numeric cell throws FormatException, which stops the load
        // midway with the earlier rows already stored.
        foreach (var iter in dicTableObj)
        {
            Dictionary<string, string> p_dicRowObj = iter.Value;
            PartnerRankupData partnerRankupData = new PartnerRankupData();
            partnerRankupData.rank = int.Parse(p_dicRowObj[FIELD_RANK]);
            partnerRankupData.card_star1 = int.Parse(p_dicRowObj[FIELD_CARDSTAR_1]);
            partnerRankupData.card_star2 = int.Parse(p_dicRowObj[FIELD_CARDSTAR_2]);
            partnerRankupData.card_star3 = int.Parse(p_dicRowObj[FIELD_CARDSTAR_3]);
            partnerRankupData.card_star4 = int.Parse(p_dicRowObj[FIELD_CARDSTAR_4]);
            partnerRankupData.card_star5 = int.Parse(p_dicRowObj[FIELD_CARDSTAR_5]);
            partnerRankupData.atk_star1 = int.Parse(p_dicRowObj[FIELD_ATKSTAR_1]);
            partnerRankupData.atk_star2 = int.Parse(p_dicRowObj[FIELD_ATKSTAR_2]);
            partnerRankupData.atk_star3 = int.Parse(p_dicRowObj[FIELD_ATKSTAR_3]);
            partnerRankupData.atk_star4 = int.Parse(p_dicRowObj[FIELD_ATKSTAR_4]);
            partnerRankupData.atk_star5 = int.Parse(p_dicRowObj[FIELD_ATKSTAR_5]);
            dicTableData[partnerRankupData.rank] = partnerRankupData;
        }

        Debug.LogFormat("Setup: PartnerRankupTable dicTableData.Count={0}", dicTableData.Count);
    }

    public int GetRankupCardCount(int rank, int star)
    {
        // Throws KeyNotFoundException when the rank has no row, so callers must pass a loaded
        // rank.
        PartnerRankupData rankupData = dicTableData[rank];
        // Example: rank 2 and star 3 return card_star3 of the rank 2 row, while star 0 or 6 falls
        // through to -1.
        switch(star)
        {
            case 1: return rankupData.card_star1;
            case 2: return rankupData.card_star2;
            case 3: return rankupData.card_star3;
            case 4: return rankupData.card_star4;
            case 5: return rankupData.card_star5;
        }

        return -1;
    }

    public int GetPartnerAtk(int rank, int star)
    {
        // Same lookup as GetRankupCardCount but over the atk_star columns: an unknown rank throws
        // and a star outside 1 to 5 yields -1.
        PartnerRankupData rankupData = dicTableData[rank];
        switch(star)
        {
            case 1: return rankupData.atk_star1;
            case 2: return rankupData.atk_star2;
            case 3: return rankupData.atk_star3;
            case 4: return rankupData.atk_star4;
            case 5: return rankupData.atk_star5;
        }

        return -1;
    }
}
