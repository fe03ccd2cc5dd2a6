// Stand-in for the Unity engine: Application (paths, language, URLs, quit, log event), QualitySettings and PlayerPrefs
// (kept in a JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }


    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>For tests: every URL given to OpenURL, and how often Quit was called.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static int QuitCount;
        public static int targetFrameRate = -1;

        static string Env(string name) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? null : v; }

        /// <summary>The folder holding StreamingAssets/ and Resources/: GAME_DATA_PATH, else the folder of the running program.</summary>
        public static string dataPath => Env("GAME_DATA_PATH") ?? AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                // Unity gives a per-platform folder; here it is GAME_PERSISTENT_DATA_PATH or a
                // fixed folder under the system temp path, created on each read.
                string p = Env("GAME_PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "game-persistent-data");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>
        /// Unity reports the device's language; here it is parsed, ignoring case, from
        /// GAME_SYSTEM_LANGUAGE, with English when unset and Unknown for a name that matches no
        /// member.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Env("GAME_SYSTEM_LANGUAGE") ?? "English", true, out SystemLanguage l) ? l : SystemLanguage.Unknown;


        /// <summary>The version of the game's assembly.</summary>
        public static string version
        {
            get
            {
                // Unity returns the version set in the player settings; here it is that of the
                // loaded assembly named Game, else 1.0.0, with an unset build shown as 0.
                var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Game");
                Version v = asm?.GetName().Version ?? new Version(1, 0, 0);
                return v.Major + "." + v.Minor + "." + Math.Max(v.Build, 0);
            }
        }

        /// <summary>The device's network: reachable (the servers the game uses are stand-ins on this machine); GAME_NETWORK=off makes it unreachable.</summary>
        public static NetworkReachability internetReachability =>
            Environment.GetEnvironmentVariable("GAME_NETWORK") != "off" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
            OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            // Unlike Unity, the program keeps running: the call is only logged and counted, and
            // the prefs are written to their file.
            Debug.Log("Application.Quit");
            QuitCount++;
            PlayerPrefs.Save();
        }

        internal static void RaiseLog(string condition, string stack, LogType type) => logMessageReceived?.Invoke(condition, stack, type);
        internal static void Reset() { OpenedUrls.Clear(); QuitCount = 0; targetFrameRate = -1; }
    }

    public static class QualitySettings
    {
        static int s_level = 5;
        public static void SetQualityLevel(int index) => s_level = index;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        // Loaded from the file at first use.
        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        s_values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)p.Value.Value<int>()
                            : p.Value.Type == JTokenType.Float ? p.Value.Value<float>() : (object)p.Value.Value<string>();
                return s_values;
            }
        }

        // Memory only: the file stays.
        internal static void Clear() { s_values = new Dictionary<string, object>(); }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
    }
}

namespace UnityEngine.SocialPlatforms
{
    // The game names the namespace and calls nothing in it.
    public interface ILocalUser { string id { get; } bool authenticated { get; } }
}
