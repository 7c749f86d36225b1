// Stand-in for the Unity engine: Time, Input, Screen, Application, SystemInfo, PlayerPrefs, Debug and devices.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;

        public static float time { get { return (float)_time; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            _time += dt;
            deltaTime = unscaledDeltaTime = dt;
            // Game time stands in for wall-clock time, unlike Unity, where this keeps running
            // regardless of frames; deltaTime also ignores any time scale.
            realtimeSinceStartup = (float)_time;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Space = 32,
        A = 97,
        D = 100,
        S = 115
    }

    // Input set by the host: SetMouse and SetTouches before a frame; edges are computed per frame.
    public static class Input
    {
        private static bool _held, _latched, _pendingDown, _pendingUp, _down, _up;
        private static Vector3 _mouse;
        private static Touch[] _touches = new Touch[0];

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return _mouse; } }
        public static int touchCount { get { return _touches.Length; } }
        public static bool anyKeyDown { get { return _down || Array.Exists(_touches, t => t.phase == TouchPhase.Began); } }

        // Stand-in only: the mouse position (pixels) and whether the left button is held.
        public static void SetMouse(Vector3 position, bool held)
        {
            _mouse = position;
            if (held && !_latched) _pendingDown = true;
            if (!held && _latched) _pendingUp = true;
            _latched = held;
        }

        // Stand-in only: the touches seen from the next frame on (kept until set again).
        public static void SetTouches(params Touch[] touches)
        {
            _touches = touches ?? new Touch[0];
        }

        internal static void BeginFrame()
        {
            _down = _pendingDown;
            _up = _pendingUp;
            _pendingDown = _pendingUp = false;
            _held = _latched;
        }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only the left button (0) is tracked; Unity also reports buttons 1 and 2.
            return button == 0 && _down;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && _held;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && _up;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            // Always false: keyboard input is not simulated, unlike Unity.
            return false;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 750;
        public static int height { get; private set; } = 1334;
        /// <summary>
        /// Fixed value, whatever the resolution set, unlike Unity, which reports the device's dpi.
        /// </summary>
        public static float dpi { get { return 326f; } }

        /// <summary>
        /// The fullscreen argument is ignored; only the reported width and height change.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        ChineseSimplified = 40,
        ChineseTraditional = 41
    }

    public static class Application
    {
        private static string _dataPath, _streamingPath;

        public static RuntimePlatform platform { get; private set; } = RuntimePlatform.WindowsEditor;
        /// <summary>
        /// Always reports a local network, unlike Unity, which reflects the device's connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        // The machine's language (LANG): Chinese for zh, else English.
        public static SystemLanguage systemLanguage
        {
            get { return System.Globalization.CultureInfo.CurrentUICulture.Name.StartsWith("zh") ? SystemLanguage.Chinese : SystemLanguage.English; }
        }
        public static int targetFrameRate { get; set; } = -1;
        public static bool isQuitting { get; private set; }

        // The data folder; a fresh temporary one unless the host sets it.
        public static string persistentDataPath
        {
            get
            {
                if (_dataPath == null) SetDataPath(Path.Combine(Path.GetTempPath(), "unity-data-" + Guid.NewGuid().ToString("N")));
                return _dataPath;
            }
        }

        // src/StreamingAssets, found upward from the program's folder, unless the host sets it.
        public static string streamingAssetsPath
        {
            get
            {
                foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                {
                    for (var d = new DirectoryInfo(start); _streamingPath == null && d != null; d = d.Parent)
                    {
                        var p = Path.Combine(d.FullName, "src", "StreamingAssets");
                        if (Directory.Exists(p)) _streamingPath = p;
                    }
                }
                return _streamingPath;
            }
        }

        // Stand-in only: chooses the data folder (PlayerPrefs and the device id live there).
        public static void SetDataPath(string path)
        {
            Directory.CreateDirectory(path);
            _dataPath = Path.GetFullPath(path);
            PlayerPrefs._values = null;
        }

        // Stand-in only.
        public static void SetStreamingAssetsPath(string path)
        {
            _streamingPath = Path.GetFullPath(path);
        }

        // Stand-in only.
        public static void SetPlatform(RuntimePlatform value)
        {
            platform = value;
        }

        public static void Quit()
        {
            isQuitting = true;
            Engine.SendQuit();
        }
    }

    public static class SystemInfo
    {
        // A GUID kept in the data folder, so stable for that folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    // Kept in playerprefs.json in the data folder, written on each change.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, JsonElement> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null)
                {
                    var file = FilePath;
                    _values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public static class Debug
    {
        // Stand-in only: Debug.Log and LogWarning print only when this is true; errors always print.
        public static bool Verbose;

        public static void Log(object message)
        {
            if (Verbose) Console.Out.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            if (Verbose) Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(args.Length == 0 ? format : string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Engine.LogException(exception);
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing here, unlike Unity, which vibrates a supporting device.
        /// </summary>
        public static void Vibrate()
        {
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Calls nothing here, unlike Unity, which invokes the Java method on Android.
        /// </summary>
        public void CallStatic(string methodName, params object[] args)
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
