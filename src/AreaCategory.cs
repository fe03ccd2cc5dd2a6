/// <summary>
/// Lists the kinds an area can belong to, such as normal or boss.
/// </summary>
public enum AreaCategory
{
    normal,
    boss,
    realm_changearea,
    boss_towertop,
    boss_bgm,
    debug,
}
