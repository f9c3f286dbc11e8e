// Stand-in for the engine's platform services: Debug (the console, written to standard output),
// Application (persistentDataPath from the LINEWARS_DATA setting), PlayerPrefs (a JSON file under
// persistentDataPath), Input (no presses), Screen, Physics2D (the colliders under the host's pointer), Gizmos (no drawing).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception e) => Write(e, LogType.Exception);

        private static void Write(object message, LogType type)
        {
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, type);
        }
    }

    public enum RuntimePlatform { LinuxPlayer }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>The folder from the LINEWARS_DATA setting, else LineWars under the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("LINEWARS_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LineWars");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => Directory.GetCurrentDirectory();
        public static bool isMobilePlatform => false;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() => Debug.Log("Application.Quit");

        internal static void RaiseLog(string text, LogType type)
        {
            var handlers = logMessageReceived;
            logMessageReceived = null;
            try
            {
                handlers?.Invoke(text, "", type);
            }
            finally
            {
                logMessageReceived = handlers;
            }
        }
    }

    /// <summary>Preferences kept in PlayerPrefs.json under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        /// <summary>Drops the values read so far, so the next read loads the file again.</summary>
        public static void Reload() => _values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? Convert.ToString(v) : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) ? Convert.ToSingle(v) : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// No screen and no touches. The mouse button is pressed only by the host's taps: a press or
    /// release it reports shows in the next frame, as the engine reports a tap.
    /// </summary>
    public static class Input
    {
        private static int _downFrame = -1, _upFrame = -1;
        private static bool _held;

        public static int touchCount => 0;
        public static Vector3 mousePosition { get; private set; }
        public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index));
        public static bool GetMouseButtonDown(int button) => button == 0 && _downFrame == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => button == 0 && _upFrame == Time.frameCount;
        public static bool GetMouseButton(int button) => button == 0 && (_held || _upFrame == Time.frameCount);

        /// <summary>True in the frame of a host tap, which always lands on an object.</summary>
        internal static bool TappedThisFrame => _downFrame == Time.frameCount || _upFrame == Time.frameCount;

        /// <summary>The object under the host's pointer, which Physics2D reports.</summary>
        internal static GameObject PointerTarget { get; private set; }

        public static void PointerDown(Vector3 position, GameObject target = null)
        {
            mousePosition = position;
            PointerTarget = target;
            _downFrame = Time.frameCount + 1;
            _held = true;
        }

        public static void PointerUp(Vector3 position, GameObject target = null)
        {
            mousePosition = position;
            PointerTarget = target;
            _upFrame = Time.frameCount + 1;
            _held = false;
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    /// <summary>No physics: no collider is ever found.</summary>
    public static class Physics2D
    {
        /// <summary>The colliders of the object under the host's pointer, wherever the point is.</summary>
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results)
        {
            var hits = Input.PointerTarget != null ? Input.PointerTarget.GetComponents<Collider2D>() : new Collider2D[0];
            var count = Math.Min(hits.Length, results.Length);
            Array.Copy(hits, results, count);
            return count;
        }
    }

    /// <summary>Editor drawing, which draws nothing here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
