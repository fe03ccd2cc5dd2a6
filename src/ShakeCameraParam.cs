/// <summary>
/// Three camera-shake levels, with underlying values 0 for Low through 2 for High.
/// </summary>
public enum ShakeCameraParam
{
    Low,
    Medium,
    High,
}
