/*
 * While enabled, collects error and exception log messages and draws them on screen with IMGUI.
 * Entries are shown newest first, each with its stack trace and a separator.
 */
using UnityEngine;

public class DebugManager : MonoBehaviour {

    string logString;

    void OnEnable() {
        Application.logMessageReceived += OnLogMessageReceived;
    }

    void OnDisable() {
        Application.logMessageReceived -= OnLogMessageReceived;
    }

    void OnLogMessageReceived(string logString, string stackTrace, LogType type) {
        if (type == LogType.Error || type == LogType.Exception) {
            // New entries are prepended and nothing trims the buffer, so it grows for as long as
            // the component lives.
            this.logString = logString + "\n" + stackTrace + "\n===================\n\n" + this.logString;
        }
    }

    void OnGUI() {
        GUILayout.Label(logString);
    }

}
