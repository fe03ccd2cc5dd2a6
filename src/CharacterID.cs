/// <summary>
/// Character identifiers in declared order; NONE is the last value, numbered 6.
/// </summary>
public enum CharacterID
{
    Zalvano,
    Magaleta,
    Hugo,
    Sophie,
    William,
    Polilou,
    NONE,
}
