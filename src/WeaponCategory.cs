/// <summary>
/// Three weapon kinds, parsed from the category column by exact member name.
/// </summary>
public enum WeaponCategory
{
    sword,
    spear,
    staff,
}
