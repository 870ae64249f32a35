// Stand-in for Unity's platform services: Application (version, platform, language and paths are
// settings; OpenURL and Quit are recorded), Screen, QualitySettings, Input (state the host sets for
// a frame), Debug with its logger, PlayerPrefs (kept in a JSON file, written on Save) and the
// immediate-mode GUI labels (recorded per frame).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19,
        WSAPlayerARM = 20, tvOS = 31
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>URLs the game asked to open, in order (stand-in only).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static string version { get; set; } = Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0.0";
        public static RuntimePlatform platform { get; set; } = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), Environment.GetEnvironmentVariable("UNITY_PLATFORM") ?? "Android");
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string productName { get; set; } = "IdleGame";
        public static string identifier { get; set; } = "com.example.idlegame";
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }

        /// <summary>True once the game called Quit (stand-in only).</summary>
        public static bool IsQuitRequested { get; set; }

        static string persistent;

        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                    persistent = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                        ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                Directory.CreateDirectory(persistent);
                return persistent;
            }
            set { persistent = value; }
        }

        public static string dataPath { get { return AppContext.BaseDirectory; } }

        public static void OpenURL(string url)
        {
            // Only records the address in OpenedUrls, while Unity opens it in the system's browser
            // or URL handler.
            OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            // Only raises IsQuitRequested, and the game keeps running, while a Unity player shuts
            // down.
            IsQuitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height can be set here and keep whatever was set, while in Unity they are
        /// read-only and report the real window size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; }
        /// <summary>
        /// Always 320 here, while Unity reports the device's DPI, or 0 when it cannot be found.
        /// </summary>
        public static float dpi { get { return 320f; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }

    public static class Input
    {
        static bool pressed, wasPressed;
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> nextKeysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>Stand-in only: the pointer state the next frames see.</summary>
        public static void SetMouse(Vector3 screenPosition, bool isPressed)
        {
            mousePosition = screenPosition;
            pressed = isPressed;
        }

        /// <summary>Stand-in only: the key is released in the next frame.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            nextKeysUp.Add(key);
        }

        static int frame = -1;
        static bool down, up;

        static void Sync()
        {
            if (frame == Time.frameCount)
                return;
            frame = Time.frameCount;
            down = pressed && !wasPressed;
            up = !pressed && wasPressed;
            wasPressed = pressed;
            keysUp.Clear();
            keysUp.UnionWith(nextKeysUp);
            nextKeysUp.Clear();
        }

        public static bool GetMouseButton(int button) { Sync(); return button == 0 && pressed; }
        public static bool GetMouseButtonDown(int button) { Sync(); return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { Sync(); return button == 0 && up; }
        public static bool GetKeyUp(KeyCode key) { Sync(); return keysUp.Contains(key); }
        /// <summary>
        /// Reads the same set as GetKeyUp, the keys queued by ReleaseKey, while Unity's GetKeyDown
        /// reports keys pressed down in this frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { Sync(); return keysUp.Contains(key); }
        /// <summary>
        /// No key is ever held and no touch ever arrives in this stub, while Unity reports the real
        /// keyboard and touches.
        /// </summary>
        public static bool GetKey(KeyCode key) { return false; }
        public static int touchCount { get { return 0; } }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        /// <summary>Stand-in only: where enabled log lines go (none by default; UNITY_LOG=1 sends
        /// every line to standard error, even when the game turned logging off).</summary>
        public static TextWriter Output;

        static readonly bool forced = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";

        public static ILogger unityLogger { get; } = new Logger();

        static void Write(string level, object message)
        {
            if (forced)
                Console.Error.WriteLine(level + message);
            else if (unityLogger.logEnabled && Output != null)
                Output.WriteLine(level + message);
        }

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        /// <summary>
        /// Hands the exception to Engine.Report instead of writing it to the log, so neither
        /// Output, logEnabled nor UNITY_LOG governs it.
        /// </summary>
        public static void LogException(Exception exception) { Engine.Report(exception); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string path;

        /// <summary>Stand-in only: the file the prefs are kept in (UNITY_PLAYERPREFS, else
        /// PlayerPrefs.json under persistentDataPath). Setting it reloads from that file.</summary>
        public static string FilePath
        {
            get { return path ?? (path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")); }
            set { path = value; values = null; }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        var stored = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath));
                        foreach (var pair in stored)
                            values[pair.Key] = pair.Value is long l ? (int)l : pair.Value is double d ? (float)d : pair.Value;
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            var dir = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public class GUIStyle { }

    public class GUILayoutOption { }

    public static class GUILayout
    {
        /// <summary>Labels drawn in the current frame (stand-in only).</summary>
        public static readonly List<string> Labels = new List<string>();

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            // The style and options are ignored and nothing is drawn; only the text is kept.
            Labels.Add(text);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Labels.Add(text);
        }
    }
}
