/// <summary>
/// Drop group kinds, where none is the default value 0.
/// </summary>
public enum DropgroupType
{
    none,
    normal,
}
