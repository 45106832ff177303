// Stand-in for the Unity engine: Time, Debug, Application, Screen, PlayerPrefs, JsonUtility and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    /// <summary>Game time on a fixed step; never the wall clock.</summary>
    public static class Time
    {
        internal const float frameStep = 1f / 30f;
        public static float timeScale = 1f;
        /// <summary>
        /// Each frame is exactly 1/30 s times timeScale here; Unity measures deltaTime from the
        /// real length of the last frame.
        /// </summary>
        public static float deltaTime => frameStep * timeScale;
        public static float unscaledDeltaTime => frameStep;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance() { time += deltaTime; unscaledTime += frameStep; frameCount++; }
        internal static void Reset() { time = 0; unscaledTime = 0; frameCount = 0; timeScale = 1; }
    }

    public interface ILogger { bool logEnabled { get; set; } }

    public static class Debug
    {
        sealed class Logger : ILogger { public bool logEnabled { get; set; } = true; }
        public static ILogger unityLogger { get; } = new Logger();
        /// <summary>Where the log goes; nothing unless a host sets it.</summary>
        public static TextWriter Output;
        static void Write(string kind, object message) { if (unityLogger.logEnabled && Output != null) Output.WriteLine(kind + message); }
        public static void Log(object message) => Write(string.Empty, message);
        /// <summary>
        /// The context is ignored here; Unity links the console entry to that object.
        /// </summary>
        public static void Log(object message, Object context) => Write(string.Empty, message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataPath;
        /// <summary>Set by the host; else UNITY_PERSISTENT_DATA_PATH, else a folder in the temp path.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Path.GetTempPath(), "virtualtour-data");
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity's persistentDataPath is read-only; here a host may set it, and the cached
            // preferences are dropped so that they reload from the new folder.
            set { dataPath = value; PlayerPrefs.Unload(); }
        }
        /// <summary>
        /// This is a fixed value here; Unity reports the device's current network state.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// This only raises a flag for the host here; Unity closes the running player.
        /// </summary>
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen has a fixed portrait size here; Unity reports the real display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 420;
    }

    /// <summary>Preferences in a JSON file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void Unload() { values = null; }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return values;
            }
        }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        public static bool HasKey(string key) => Values.ContainsKey(key);
        /// <summary>
        /// The file is written at once here; Unity keeps changes in memory until Save or a normal
        /// quit.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
    }

    /// <summary>Public fields of serializable types, over System.Text.Json.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Converters = { new LenientString() },
        };
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return JsonSerializer.Deserialize(json, type, options);
        }

        /// <summary>A string field takes a number or a boolean as its text, as the engine's reader does.</summary>
        sealed class LenientString : JsonConverter<string>
        {
            public override string Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o)
            {
                switch (r.TokenType)
                {
                    case JsonTokenType.String: return r.GetString();
                    case JsonTokenType.Number: return System.Text.Encoding.UTF8.GetString(r.ValueSpan);
                    case JsonTokenType.True: return "True";
                    case JsonTokenType.False: return "False";
                    case JsonTokenType.Null: return null;
                    default: r.Skip(); return null;
                }
            }
            public override void Write(Utf8JsonWriter w, string v, JsonSerializerOptions o) { if (v == null) w.WriteNullValue(); else w.WriteStringValue(v); }
        }
    }

    /// <summary>Assets registered by the host; art that nobody registered is a blank placeholder.</summary>
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (EngineHost.resources.TryGetValue(path, out Object o))
            {
                if (type.IsInstanceOfType(o)) return o;
                if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            }
            // A path that is not registered yields a blank asset for art types here; Unity's
            // Resources.Load returns null.
            Object blank = BlankAsset(type);
            if (blank != null) { blank.name = Path.GetFileName(path); return blank; }
            return null;
        }
        /// <summary>
        /// Nothing is unloaded here; Unity frees assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        /// <summary>Blank placeholder for art (sprites, materials, textures, sounds, animation clips).</summary>
        internal static Object BlankAsset(Type type)
        {
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2);
            if (type == typeof(Material)) return new Material((Shader)null);
            if (type == typeof(AudioClip) || type == typeof(AnimationClip)) return (Object)Activator.CreateInstance(type, true);
            return null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
        internal override UnityEventBase Copy() { var e = (UnityEvent)Activator.CreateInstance(GetType()); e.listeners.AddRange(listeners); return e; }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg); }
        internal override UnityEventBase Copy() { var e = (UnityEvent<T0>)Activator.CreateInstance(GetType()); e.listeners.AddRange(listeners); return e; }
    }
}
