/// <summary>
/// Weapon skill effect kinds, parsed by name from the skill type columns.
/// </summary>
public enum WeaponSkillType
{
    none,
    atk,
    sp,
}
