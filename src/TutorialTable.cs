/*
 * Builds TutorialData steps from tutorial rows, indexed by numeric id and also listed in load
 * order. While loading it localizes the text and parses the arrow direction and two screen
 * positions. A malformed id, arrow name or position makes Setup throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialData{
    public int id;
    public string targetname;
    public TutorialTable.ArrowType arrow;
    public Vector2 arrowPosition;
    public Vector2 windowsPosition;
    public string text;
}

public class TutorialTable : TableBase {
    public enum ArrowType {
        none,
        up,
        down,
        left,
        right
    }

    public const string TABLE_NAME = "tutorial";
    private const string FIELD_ID = "id";
    private const string FIELD_TARGETNAME = "targetname";
    private const string FIELD_ARROW = "arrow";
    private const string FIELD_ARROW_POSTION = "arrowPosition";
    /// <summary>
    /// The column key is windowPosition, while the data field it fills is named windowsPosition.
    /// </summary>
    private const string FIELD_Window_POSTION = "windowPosition";
    private const string FIELD_TEXT = "text";

    public Dictionary<int, TutorialData> dicTableData = new Dictionary<int, TutorialData>();
    /// <summary>
    /// Holds the same objects as dicTableData, in row order.
    /// </summary>
    public List<TutorialData> listTableData = new List<TutorialData>();

    public override void Setup(Dictionary<string,Dictionary<string,string>> dicTableObj){
        foreach(KeyValuePair<string, Dictionary<string, string>> entry in dicTableObj) {
            Dictionary<string, string> objData = entry.Value;

            TutorialData data = new TutorialData();
            data.id = int.Parse(objData[FIELD_ID]);
            data.targetname = objData[FIELD_TARGETNAME];
            data.text = LocalizationManager.instance.GetString(objData[FIELD_TEXT]);
            data.arrow = (ArrowType)Enum.Parse(typeof(ArrowType), objData[FIELD_ARROW]);
            // Positions are stored as integer text in the form x;y, e.g. "120;-40" becomes
            // Vector2(120, -40); a value without ';' or with a non-integer part throws.
            string[] arrowPosition = objData[FIELD_ARROW_POSTION].Split(';');
            data.arrowPosition = new Vector2(int.Parse(arrowPosition[0]), int.Parse(arrowPosition[1]));
            string[] windowsPosition = objData[FIELD_Window_POSTION].Split(';');

            data.windowsPosition = new Vector2(int.Parse(windowsPosition[0]), int.Parse(windowsPosition[1]));
            dicTableData[data.id] = data;
            listTableData.Add(data);
        }
        Debug.LogFormat("Setup: Chapter dicTableData.Count={0}", dicTableData.Count);
    }

}
