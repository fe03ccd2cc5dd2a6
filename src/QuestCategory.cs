/// <summary>
/// Three quest categories, area, level and mob, with the values 0, 1 and 2.
/// </summary>
public enum QuestCategory
{
    area,
    level,
    mob,
}
