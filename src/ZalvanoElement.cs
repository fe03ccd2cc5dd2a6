/// <summary>
/// Element kinds, with none first and so the default value (0) of any unset field of this type.
/// </summary>
public enum ZalvanoElement
{
    none,
    fire,
    ice,
    wind,
    holy,
    dark,
}
