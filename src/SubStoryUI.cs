/// <summary>
/// An empty UI screen type adding no members to ZalvanoUIBase.
/// </summary>
public class SubStoryUI : ZalvanoUIBase
{
}
