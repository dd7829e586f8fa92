// Stand-in for the game engine's services (UnityEngine): Debug printing to standard output, PlayerPrefs kept in a
// JSON file, JsonUtility, Application and SceneManager (scenes are built by the builders the host registers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        static void Print(string line)
        {
            Engine.Log.Add(line);
            if (!Engine.Quiet) Console.WriteLine(line);
        }
        static string Text(object message) => message?.ToString() ?? "Null";
        public static void Log(object message) => Print(Text(message));
        public static void LogWarning(object message) => Print("Warning: " + Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Print("Error: " + Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e)
        {
            var frames = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("at System.Reflection") && !l.StartsWith("at InvokeStub_")).Take(4);
            Print($"{e.GetType().Name}: {e.Message}\n  " + string.Join("\n  ", frames));
        }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    /// <summary>Preferences kept in one JSON file, so they survive a restart. The file is PLAYERPREFS_PATH if set.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, (char type, string value)> prefs;
        static string path;
        static bool dirty;

        public static string FilePath
        {
            get => path ??= Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is { Length: > 0 } p ? p
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "drive-test-sim", "playerprefs.json");
            set { path = value; prefs = null; dirty = false; }
        }

        static Dictionary<string, (char type, string value)> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new();
                var text = File.Exists(FilePath) ? File.ReadAllText(FilePath) : "";
                if (text.Trim().Length > 0) // an empty file holds no preferences, as a missing one
                    foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>(text))
                        prefs[kv.Key] = (kv.Value[0][0], kv.Value[1]);
                return prefs;
            }
        }

        static void Put(string key, char type, string value) { Prefs[key] = (type, value); dirty = true; }
        static string Get(string key, char type) => Prefs.TryGetValue(key, out var v) && v.type == type ? v.value : null;

        public static void SetInt(string key, int value) => Put(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Put(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Put(key, 's', value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, 'i') is { } v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, 'f') is { } v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) dirty = true; }
        public static void DeleteAll() { Prefs.Clear(); dirty = true; }

        public static void Save()
        {
            if (prefs == null || !dirty) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs.ToDictionary(kv => kv.Key, kv => new[] { kv.Value.type.ToString(), kv.Value.value })));
            dirty = false;
        }
    }

    /// <summary>Serialises public and [SerializeField] fields, as the engine's JSON utility does.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            var root = Parse(json);
            if (root.ValueKind != JsonValueKind.Object)
                throw new ArgumentException("JSON must represent an object type.");
            var obj = Activator.CreateInstance(type, true);
            Fill(obj, root);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            var root = Parse(json);
            if (root.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            Fill(objectToOverwrite, root);
        }

        static JsonElement Parse(string json)
        {
            try { return JsonDocument.Parse(json).RootElement; }
            catch (JsonException) { throw new ArgumentException("JSON parse error: Invalid value."); }
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && (t == type || t.Namespace != "UnityEngine"); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
                        yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            return t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
        }

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (var f in Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                if (pretty) sb.Append('\n').Append(' ', (depth + 1) * 4);
                sb.Append('"').Append(f.Name).Append("\":");
                if (pretty) sb.Append(' ');
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, depth + 1);
            }
            if (pretty && !first) sb.Append('\n').Append(' ', depth * 4);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int depth)
        {
            if (t == typeof(string)) { sb.Append(JsonSerializer.Serialize((string)v ?? "")); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture)); return; }
            if (t == typeof(float)) { sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (typeof(Object).IsAssignableFrom(t)) { sb.Append("{\"instanceID\":").Append(v is Object o && o ? o.GetInstanceID() : 0).Append('}'); return; }
            if (t.IsArray || t.IsGenericType)
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                foreach (var e in (IEnumerable)v ?? Array.Empty<object>())
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteValue(sb, e, et, pretty, depth);
                }
                sb.Append(']');
                return;
            }
            WriteObject(sb, v ?? Activator.CreateInstance(t, true), pretty, depth);
        }

        static void Fill(object obj, JsonElement json)
        {
            foreach (var f in Fields(obj.GetType()))
                if (json.TryGetProperty(f.Name, out var e) && Read(e, f.FieldType, f.GetValue(obj), out var v)) f.SetValue(obj, v);
        }

        static bool Read(JsonElement e, Type t, object current, out object value)
        {
            value = null;
            try
            {
                if (t == typeof(string)) { if (e.ValueKind != JsonValueKind.String) return false; value = e.GetString(); return true; }
                if (t == typeof(bool)) { if (e.ValueKind is not (JsonValueKind.True or JsonValueKind.False)) return false; value = e.GetBoolean(); return true; }
                if (t.IsEnum) { value = Enum.ToObject(t, e.GetInt64()); return true; }
                if (t.IsPrimitive) { value = Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture); return true; }
                if (typeof(Object).IsAssignableFrom(t)) return false;
                if (t.IsArray || t.IsGenericType)
                {
                    if (e.ValueKind != JsonValueKind.Array) return false;
                    var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    var items = new List<object>();
                    foreach (var item in e.EnumerateArray())
                        items.Add(Read(item, et, null, out var iv) ? iv : (et.IsValueType ? Activator.CreateInstance(et) : null));
                    if (t.IsArray)
                    {
                        var arr = Array.CreateInstance(et, items.Count);
                        for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                        value = arr;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(t);
                        foreach (var i in items) list.Add(i);
                        value = list;
                    }
                    return true;
                }
                if (e.ValueKind != JsonValueKind.Object) return false;
                var obj = current ?? Activator.CreateInstance(t, true);
                Fill(obj, e);
                value = obj;
                return true;
            }
            catch (Exception ex) when (ex is InvalidOperationException or FormatException or OverflowException) { return false; }
        }
    }

    public static class Application
    {
        public static bool QuitRequested { get; internal set; }
        public static event Action quitting;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => false;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version => "1.0";

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Debug.Log("Application.Quit");
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>(true)) Engine.CallOptional(mb, "OnApplicationQuit");
            quitting?.Invoke();
            PlayerPrefs.Save();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
        public string path => name;
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(Scene s) => sceneLoaded?.Invoke(s, LoadSceneMode.Single);
        public static Scene GetActiveScene() => Engine.activeScene;
        public static void LoadScene(string name) => Engine.RequestScene(name);
        public static void LoadScene(int buildIndex) => Engine.RequestScene(Engine.SceneName(buildIndex) ?? buildIndex.ToString());
    }
}
