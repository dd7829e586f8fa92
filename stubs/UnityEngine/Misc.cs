// Stand-in for the engine's small static classes, enums, attributes and plain structs (UnityEngine):
// Random, LayerMask, AnimationCurve, Screen, Cursor, GUI/Gizmos (no drawing), SystemInfo, Shader ids,
// GeometryUtility (real frustum tests), and the inspector attributes (metadata only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    // ---------------- Random ----------------
    public static class Random
    {
        static uint sx, sy, sz, sw;
        static Random() { InitState(Environment.TickCount ^ Guid.NewGuid().GetHashCode()); }
        public static void InitState(int seed)
        {
            sx = (uint)seed; sy = sx * 1812433253u + 1u; sz = sy * 1812433253u + 1u; sw = sz * 1812433253u + 1u;
            if ((sx | sy | sz | sw) == 0) sw = 1;
        }
        static uint Next()
        {
            uint t = sx ^ (sx << 11); sx = sy; sy = sz; sz = sw;
            return sw = sw ^ (sw >> 19) ^ t ^ (t >> 8);
        }
        /// <summary>Uniform in [0, 1], both ends inclusive.</summary>
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;
        /// <summary>Float range, both ends inclusive.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;
        /// <summary>Int range, max exclusive (if min &gt; max the range is (max, min]).</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + (long)(Next() % (ulong)((long)max - min)));
            return (int)(min - (long)(Next() % (ulong)((long)min - max)));
        }
        public static Vector3 insideUnitSphere
        {
            get { while (true) { var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
        }
        public static Vector3 onUnitSphere
        {
            get { while (true) { var v = insideUnitSphere; float m = v.magnitude; if (m > 1e-4f) return v / m; } }
        }
        public static Vector2 insideUnitCircle
        {
            get { while (true) { var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
        }
        public static Quaternion rotation
        {
            get { while (true) { var q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); float d = Quaternion.Dot(q, q); if (d > 1e-4f && d <= 1f) return q.normalized; } }
        }
        public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
    }

    // ---------------- LayerMask ----------------
    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };

        static readonly string[] names = new string[32];
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; }
        /// <summary>Stand-in for the project's Tags and Layers settings: the host names user layers (8..31) here.</summary>
        public static void SetLayerName(int layer, string name) { if (layer >= 0 && layer < 32) names[layer] = name; }
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (names[i] != null && names[i] == layerName) return i;
            return -1;
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            if (layerNames != null) foreach (var n in layerNames) { int l = NameToLayer(n); if (l != -1) m |= 1 << l; }
            return m;
        }
        public override string ToString() => m_Mask.ToString();
    }

    // ---------------- AnimationCurve ----------------
    public struct Keyframe
    {
        float m_Time, m_Value, m_InTangent, m_OutTangent;
        public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    /// <summary>Keyframed curve: cubic Hermite between keys using their tangents (so Linear() is exactly linear), clamped outside.</summary>
    public sealed class AnimationCurve
    {
        readonly List<Keyframe> k = new List<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys
        {
            get => k.ToArray();
            set { k.Clear(); if (value != null) k.AddRange(value); k.Sort((a, b) => a.time.CompareTo(b.time)); }
        }
        public int length => k.Count;
        public Keyframe this[int index] => k[index];

        public float Evaluate(float t)
        {
            int n = k.Count;
            if (n == 0) return 0f;
            if (n == 1 || t <= k[0].time) return k[0].value;
            if (t >= k[n - 1].time) return k[n - 1].value;
            int i = 0;
            while (i < n - 2 && t > k[i + 1].time) i++;
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value; // stepped
            float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            float h00 = 2 * s3 - 3 * s2 + 1, h10 = s3 - 2 * s2 + s, h01 = -2 * s3 + 3 * s2, h11 = s3 - s2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }
        public int AddKey(Keyframe key)
        {
            for (int i = 0; i < k.Count; i++) if (k[i].time == key.time) return -1;
            int idx = 0; while (idx < k.Count && k[idx].time < key.time) idx++;
            k.Insert(idx, key);
            return idx;
        }
        /// <summary>Adds a key with smooth tangents (slope between its neighbours).</summary>
        public int AddKey(float time, float value)
        {
            int idx = AddKey(new Keyframe(time, value));
            if (idx >= 0) SmoothTangents(idx, 0f);
            return idx;
        }
        public void SmoothTangents(int index, float weight)
        {
            if (index < 0 || index >= k.Count) return;
            Keyframe c = k[index];
            float slope = 0f;
            if (index > 0 && index < k.Count - 1)
            {
                Keyframe p = k[index - 1], nx = k[index + 1];
                slope = (nx.value - p.value) / (nx.time - p.time);
            }
            else if (index > 0) slope = (c.value - k[index - 1].value) / (c.time - k[index - 1].time);
            else if (index < k.Count - 1) slope = (k[index + 1].value - c.value) / (k[index + 1].time - c.time);
            if (k.Count == 1) slope = 0f;
            c.inTangent = c.outTangent = slope;
            k[index] = c;
        }
        public int MoveKey(int index, Keyframe key) { RemoveKey(index); return AddKey(key); }
        public void RemoveKey(int index) => k.RemoveAt(index);
        public void ClearKeys() => k.Clear();

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }

    // ---------------- plain structs used by physics / meshes ----------------
    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip { get; set; }
        public float extremumValue { get; set; }
        public float asymptoteSlip { get; set; }
        public float asymptoteValue { get; set; }
        public float stiffness { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class GraphicsBuffer { }

    // ---------------- enums ----------------
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum FindObjectsSortMode { None = 0, InstanceID = 1 }
    public enum FindObjectsInactive { Exclude = 0, Include = 1 }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    // ---------------- attributes (inspector metadata; no behaviour) ----------------
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { public int order { get; set; } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeReference : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class MinAttribute : PropertyAttribute { public readonly float min; public MinAttribute(float min) { this.min = min; } }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Struct, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class ColorUsageAttribute : PropertyAttribute
    {
        public readonly bool showAlpha = true, hdr;
        public ColorUsageAttribute(bool showAlpha) { this.showAlpha = showAlpha; }
        public ColorUsageAttribute(bool showAlpha, bool hdr) { this.showAlpha = showAlpha; this.hdr = hdr; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public readonly int minLines, maxLines;
        public TextAreaAttribute() { minLines = 3; maxLines = 3; }
        public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class MultilineAttribute : PropertyAttribute
    {
        public readonly int lines;
        public MultilineAttribute() { lines = 3; }
        public MultilineAttribute(int lines) { this.lines = lines; }
    }

    /// <summary>AddComponent honours this (Core.cs reads m_Type0..2).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteAlways : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public string componentMenu { get; }
        public int componentOrder { get; }
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
        public AddComponentMenu(string menuName, int order) { componentMenu = menuName; componentOrder = order; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }

    // ---------------- Screen / Cursor / GUI / Gizmos ----------------
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static float dpi => 96f;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn; OnGUI is not called by the stand-in.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static void Label(Rect position, string text) { }
    }

    /// <summary>Editor gizmos: no drawing; state is kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    // ---------------- SystemInfo / Shader ----------------
    public static class SystemInfo
    {
        static string uid;
        /// <summary>Stable per machine: SHA-1 hex of /etc/machine-id (or of the machine name when that is missing).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (uid != null) return uid;
                string src = null;
                foreach (var p in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                    try { if (File.Exists(p)) { src = File.ReadAllText(p).Trim(); if (src.Length > 0) break; } } catch { }
                if (string.IsNullOrEmpty(src)) src = Environment.MachineName;
                return uid = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(src))).ToLowerInvariant();
            }
        }
        public static string deviceModel => "PC";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string graphicsDeviceName => "Null Device";
    }

    public sealed class Shader : Object
    {
        /// <summary>Stable id per property name (FNV-1a of the name), same name -> same id.</summary>
        public static int PropertyToID(string name)
        {
            unchecked
            {
                uint h = 2166136261u;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619u; }
                return (int)h;
            }
        }
        public static Shader Find(string name) => new Shader { name = name };
    }

    // ---------------- GeometryUtility ----------------
    public static class GeometryUtility
    {
        /// <summary>Planes of the camera frustum, normals pointing inwards: left, right, bottom, top, near, far.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
            => CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
        public static void CalculateFrustumPlanes(Camera camera, Plane[] planes)
            => CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix, planes);
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            var planes = new Plane[6];
            CalculateFrustumPlanes(worldToProjectionMatrix, planes);
            return planes;
        }
        public static void CalculateFrustumPlanes(Matrix4x4 m, Plane[] planes)
        {
            Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
            Vector4[] p = { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 };
            for (int i = 0; i < 6; i++)
            {
                var n = new Vector3(p[i].x, p[i].y, p[i].z);
                float len = n.magnitude;
                var pl = new Plane();
                pl.normal = len > 0 ? n / len : n;
                pl.distance = len > 0 ? p[i].w / len : p[i].w;
                planes[i] = pl;
            }
        }
        /// <summary>True if the box is inside or intersects every plane's positive half-space.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (var pl in planes)
            {
                Vector3 n = pl.normal;
                float r = e.x * MathF.Abs(n.x) + e.y * MathF.Abs(n.y) + e.z * MathF.Abs(n.z);
                if (Vector3.Dot(n, c) + pl.distance + r < 0f) return false;
            }
            return true;
        }
    }
}
