// FieldOfGodUI uses the tag button index as this value: 0 areaboss, 1 fairy.
public enum GodRealmTab
{
    areaboss,
    fairy,
}
