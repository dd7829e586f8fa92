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
        public static Quaternion rotation
        {
            get { while (true) { var q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); float d = Quaternion.Dot(q, q); if (d > 1e-4f && d <= 1f) return q.normalized; } }
        }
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

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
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
        public Matrix4x4 transform { get; set; }
    }

    public sealed class GraphicsBuffer { }

    // ---------------- enums ----------------
    public enum KeyCode
    {
        None = 0, Return = 13, Space = 32, At = 64, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        PageUp = 280, PageDown = 281, F1 = 282, F2, F3, F4, F5,
        Numlock = 300, RightControl = 305, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2,
    }
    public enum CursorLockMode { None = 0, Locked = 1 }
    public enum CursorMode { Auto = 0 }
    public enum RuntimePlatform
    {
        OSXEditor = 0, Android = 11, LinuxPlayer = 13,
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

    // ---------------- attributes (inspector metadata; no behaviour) ----------------
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { public int order { get; set; } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Struct, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class ColorUsageAttribute : PropertyAttribute
    {
        public readonly bool showAlpha = true, hdr;
        public ColorUsageAttribute(bool showAlpha, bool hdr) { this.showAlpha = showAlpha; this.hdr = hdr; }
    }

    /// <summary>AddComponent honours this (Core.cs reads m_Type0..2).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    // ---------------- Screen / Cursor / GUI / Gizmos ----------------
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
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
        public static bool enabled { get; set; } = true;
        public static void Label(Rect position, string text) { }
    }

    /// <summary>Editor gizmos: no drawing; state is kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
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
