/// <summary>
/// Rune effect kinds, with none as 0 and four effects: power, time, cost and cd.
/// </summary>
public enum RuneEffectType
{
    none,
    power,
    time,
    cost,
    cd,
}
