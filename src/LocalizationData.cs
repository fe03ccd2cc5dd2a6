/// <summary>
/// One localization row: a text id and its text in four languages.
/// </summary>
public class LocalizationData
{
    public string id;
    public string chinese_tw;
    public string chinese_cn;
    public string japanese;
    public string english;
}
