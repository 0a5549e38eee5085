// Stand-in of Unity's static services: Time, Application (levels, the web page), Screen,
// PlayerPrefs (a key=value file), Input (keys the host holds), Resources, Debug, Gizmos,
// QualitySettings, and the enums the game's scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => Engine.time;
        /// <summary>
        /// fixedDeltaTime is the same frame time as deltaTime, and fixedTime equals time, whereas
        /// Unity keeps a separate fixed step. realtimeSinceStartup is game time here, not
        /// wall-clock time as in Unity.
        /// </summary>
        public static float fixedTime => Engine.time;
        public static float deltaTime => Engine.FrameTime;
        public static float fixedDeltaTime => Engine.FrameTime;
        public static float realtimeSinceStartup => Engine.time;
        public static float timeSinceLevelLoad => Engine.time - Engine.levelLoadTime;
    }

    public static class Application
    {
        public static void LoadLevel(string name) => Engine.RequestLevel(name);
        public static bool isLoadingLevel => Engine.loadingLevel;
        public static bool isPlaying => Engine.isPlaying;
        public static string loadedLevelName => Engine.loadedLevel;
        /// <summary>
        /// Only prints the script to the console, prefixed "page:", whereas Unity runs it in the
        /// hosting web page.
        /// </summary>
        public static void ExternalEval(string script) => Console.WriteLine("page: eval " + script);
        public static void ExternalCall(string functionName, params object[] args) =>
            Console.WriteLine("page: call " + functionName + "(" + string.Join(", ", args.Select(a =>
                a is string s ? "\"" + s + "\"" : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 768, whereas Unity reports the real window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 768;
        public static bool fullScreen { get; set; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS") is string p && p != "" ? p : "PlayerPrefs.txt";

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(Path))
                    foreach (var line in File.ReadAllLines(Path))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
                return values;
            }
        }

        internal static void Reload() => values = null;
        static void Set(string key, string value)
        {
            Values[key] = value.Replace("\n", " ");
            File.WriteAllLines(Path, values.Select(kv => kv.Key + "=" + kv.Value));
        }

        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value);
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> previous = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>The host holds these keys from the next frame on (the player's hands).</summary>
        public static void Hold(IEnumerable<KeyCode> keys) { held.Clear(); held.UnionWith(keys); }
        public static void Release() => held.Clear();

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(held.Except(previous));
            previous.Clear();
            previous.UnionWith(held);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Only Horizontal is read, as -1, 0 or 1 straight from the keys. Unity smooths the value
        /// and also defines other axes, such as Vertical, which give 0 here.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (axisName != "Horizontal") return 0f;
            return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
        }
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.LoadAsset(path);
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Engine.LoadAsset(path);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Gizmos
    {
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public static class QualitySettings
    {
        public static int level;
        public static void SetQualityLevel(int index) => level = index;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        LeftShift, RightShift, LeftControl, RightControl
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane }
    public enum TextureFormat { Alpha8, ARGB4444, RGB24, RGBA32, ARGB32 }
}
