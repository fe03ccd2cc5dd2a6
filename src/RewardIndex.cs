/// <summary>
/// Reward slots FIRST to THIRD are 0 to 2; COUNT is 3, the number of members before it.
/// </summary>
public enum RewardIndex
{
    FIRST,
    SECOND,
    THIRD,
    COUNT,
}
