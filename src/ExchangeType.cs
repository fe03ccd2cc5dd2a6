/// <summary>
/// Kind of an exchange entry; none marks an unused requirement slot.
/// </summary>
public enum ExchangeType
{
    none,
    weapon,
    item,
}
