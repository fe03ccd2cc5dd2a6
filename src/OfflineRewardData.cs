/// <summary>
/// One offline_reward level, held by OfflineRewardTable sorted by partnerTotalAtk.
/// </summary>
public class OfflineRewardData
{
    public int offlineSpLv;
    // 達到此等級需要的夥伴總攻擊力
    public int partnerTotalAtk;
}
