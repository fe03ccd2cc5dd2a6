// Indexes the rune sprite arrays (five sprites: none and the four runes of a skill).
public enum RuneType
{
    none,
    red,
    blue,
    green,
    yellow,
}
