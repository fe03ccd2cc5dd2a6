using System;
using System.Collections.Generic;
using UnityEngine;

// Each test class starts from a fresh engine, an empty save and loaded localization.
public abstract class GameTestBase : IDisposable {
    public const float FRAME = 1f / 45f;

    // saves of the tests stay out of the player's folder
    static GameTestBase() {
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", System.IO.Path.Combine(AppContext.BaseDirectory, "persistent"));
    }

    protected GameTestBase() {
        EngineHost.Reset();
        ZalvanoPlayerData.ResetPlayerPrefs();
        Frames(() => LocalizationManager.instance.IsInitialized);
    }

    public virtual void Dispose() {
        EngineHost.Reset();
    }

    protected static void Frames(int count = 1) {
        for (int i = 0; i < count; i++) {
            EngineHost.RunFrame(FRAME);
        }
    }

    protected static void Seconds(float seconds) {
        Frames((int)Math.Ceiling(seconds / FRAME));
    }

    // runs frames until the condition holds (at most 600 frames)
    protected static void Frames(Func<bool> until) {
        for (int i = 0; i < 600 && !until(); i++) {
            EngineHost.RunFrame(FRAME);
        }
        Xunit.Assert.True(until(), "condition not reached in 600 frames");
    }

    protected static ZalvanoPlayerData Player => ZalvanoPlayerData.instance;

    protected static string L(string id, bool formatted = false) => LocalizationManager.instance.GetString(id, formatted);

    // the arguments of every time the event is sent from now on
    protected static List<object[]> Listen(EventManager.EventID id) {
        var sent = new List<object[]>();
        EventManager.instance.RegisterEvent(id, (args) => sent.Add(args));
        return sent;
    }

    // the open screens of the type under the UI parent
    protected static T[] Screens<T>() where T : ZalvanoUIBase {
        return UIManager.instance.UIParent.GetComponentsInChildren<T>(true);
    }

    // the newest screen of the type under the UI parent
    protected static T Last<T>() where T : Component {
        T found = null;
        foreach (Transform t in UIManager.instance.UIParent) {
            T c = t.GetComponent<T>();
            if (c != null) {
                found = c;
            }
        }
        return found;
    }

    // opens a screen as its caller does and runs a frame so that it is set up
    protected static T Open<T>(string path, Action<T> setup = null) where T : ZalvanoUIBase {
        T screen = null;
        UIManager.instance.OpenUI<T>(path, (ui) => {
            screen = ui;
            if (setup != null) {
                setup(ui);
            }
        });
        Frames(() => screen != null);
        Frames(1);
        return screen;
    }
}
