/// <summary>
/// One rank row with five card_star and five atk_star integer fields.
/// </summary>
public class PartnerRankupData
{
    public int rank;
    public int card_star1;
    public int card_star2;
    public int card_star3;
    public int card_star4;
    public int card_star5;
    public int atk_star1;
    public int atk_star2;
    public int atk_star3;
    public int atk_star4;
    public int atk_star5;
}
