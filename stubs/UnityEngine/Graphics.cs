// Stand-in for the engine's rendering, audio, animation and camera components (UnityEngine):
// plain classes holding their state. Nothing is drawn or heard; audio keeps its play position in
// simulated time, the Animator stores its parameters and IK goals and runs the IK pass each frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // ---- assets -------------------------------------------------------------------------------------------

    public class Material : Object
    {
        Dictionary<string, Color> colors = new();
        Dictionary<string, float> floats = new();
        Dictionary<string, Vector4> vectors = new();
        Dictionary<string, Texture> textures = new();
        HashSet<string> keywords = new();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyState(source);
        }
        public Shader shader { get; set; }

        void CopyState(Material s)
        {
            colors = new(s.colors); floats = new(s.floats); vectors = new(s.vectors);
            textures = new(s.textures); keywords = new(s.keywords);
        }

        protected internal override void OnCloned(Object source) => CopyState((Material)source);

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = Array.Empty<Vector3>();
        int[] tris = Array.Empty<int>();

        public Mesh() { }
        protected internal override void OnCloned(Object source) { verts = (Vector3[])verts.Clone(); tris = (int[])tris.Clone(); }

        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); RecalculateBounds(); } }
        public int[] triangles { get => (int[])tris.Clone(); set => tris = (int[])(value ?? Array.Empty<int>()).Clone(); }
        public int vertexCount => verts.Length;
        public Bounds bounds { get; set; }

        public void RecalculateBounds() => bounds = BoundsOf(verts);

        /// <summary>Appends every instance's vertices (moved by its matrix when useMatrices) and triangles.</summary>
        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) => CombineMeshes(combine, mergeSubMeshes, true);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>();
            var t = new List<int>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                int offset = v.Count;
                foreach (var p in ci.mesh.verts) v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
                foreach (var i in ci.mesh.tris) t.Add(i + offset);
            }
            verts = v.ToArray();
            tris = t.ToArray();
            RecalculateBounds();
        }

        internal static Bounds BoundsOf(IEnumerable<Vector3> points)
        {
            bool any = false;
            Vector3 min = default, max = default;
            foreach (var p in points)
            {
                if (!any) { min = max = p; any = true; continue; }
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return any ? new Bounds((min + max) * 0.5f, max - min) : default;
        }
    }

    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
    }

    // ---- renderers --------------------------------------------------------------------------------------

    public class Renderer : Component
    {
        Material[] shared = Array.Empty<Material>();
        bool[] instanced = Array.Empty<bool>();

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set => sharedMaterials = new[] { value };
        }
        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set { shared = (Material[])(value ?? Array.Empty<Material>()).Clone(); instanced = new bool[shared.Length]; }
        }
        /// <summary>The renderer's own copy of its first material, made on first read, as the engine does.</summary>
        public Material material
        {
            get { Instance(0); return sharedMaterial; }
            set => sharedMaterial = value;
        }

        void Instance(int i)
        {
            if (i >= shared.Length || instanced[i] || shared[i] == null) return;
            var copy = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
            shared[i] = copy;
            instanced[i] = true;
        }

        protected internal override void OnCloned(Object source) { shared = (Material[])shared.Clone(); instanced = (bool[])instanced.Clone(); }

        /// <summary>World box of the mesh in this object's MeshFilter; without vertices, a unit cube at the
        /// transform's position scaled by its lossy scale.</summary>
        public Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh != null && mesh.vertexCount > 0) return Mesh.BoundsOf(mesh.vertices.Select(v => transform.TransformPoint(v)));
                var s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        Mesh own;
        public Mesh sharedMesh { get; set; }
        /// <summary>This filter's own copy of the shared mesh, made on first read.</summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && own != sharedMesh) { own = Instantiate(sharedMesh); own.name = sharedMesh.name + " Instance"; sharedMesh = own; }
                return sharedMesh;
            }
            set { sharedMesh = value; own = value; }
        }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    // ---- audio --------------------------------------------------------------------------------------------

    public static class AudioListener
    {
        static bool paused;
        /// <summary>Pauses every source that does not ignore the listener pause.</summary>
        public static bool pause
        {
            get => paused;
            set { if (paused == value) return; AudioSource.SyncAll(); paused = value; }
        }
        public static float volume { get; set; } = 1f;
    }

    /// <summary>Keeps a play position in unscaled simulated time: isPlaying turns false when a
    /// non-looping clip has run its length (times pitch). Nothing is printed.</summary>
    public sealed class AudioSource : Behaviour
    {
        static readonly List<WeakReference<AudioSource>> all = new();
        float position, stamp, oneShotEnd;
        bool playing, pausedSelf;

        public AudioSource() => all.Add(new WeakReference<AudioSource>(this));
        protected internal override void OnCloned(Object source) { playing = pausedSelf = false; position = 0; oneShotEnd = 0; all.Add(new WeakReference<AudioSource>(this)); }

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool ignoreListenerPause { get; set; }

        bool Halted => pausedSelf || AudioListener.pause && !ignoreListenerPause;

        void Sync()
        {
            float now = Time.unscaledTime;
            if (!isActiveAndEnabled) { playing = false; oneShotEnd = 0; }
            if (playing && !Halted) position += (now - stamp) * Math.Abs(pitch);
            stamp = now;
            if (playing && clip != null && clip.length > 0 && position >= clip.length)
            {
                if (loop) position %= clip.length;
                else { playing = false; position = 0; }
            }
            else if (playing && (clip == null || clip.length <= 0) && !loop) { playing = false; position = 0; }
        }

        internal static void SyncAll()
        {
            all.RemoveAll(w => !w.TryGetTarget(out var s) || s.destroyed);
            foreach (var w in all) if (w.TryGetTarget(out var s)) s.Sync();
        }

        public bool isPlaying
        {
            get
            {
                Sync();
                return playing && !Halted || oneShotEnd > Time.unscaledTime && !Halted;
            }
        }
        public float time { get { Sync(); return position; } set { Sync(); position = Math.Max(0f, value); } }

        public void Play()
        {
            Sync();
            if (clip == null || !isActiveAndEnabled) return;
            playing = true; pausedSelf = false; position = 0; stamp = Time.unscaledTime;
        }
        public void Stop() { Sync(); playing = false; pausedSelf = false; position = 0; oneShotEnd = 0; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            float pitchAbs = Math.Max(Math.Abs(pitch), 1e-6f);
            oneShotEnd = Math.Max(oneShotEnd, Time.unscaledTime + clip.length / pitchAbs);
        }
    }

    // ---- animation ----------------------------------------------------------------------------------------

    /// <summary>Holds parameters and IK goals. Each frame every active, enabled Animator sends OnAnimatorIK(0) to
    /// its GameObject's scripts after Update (the IK pass), and at Engine.FrameStart runs the trigger events
    /// registered with AddTriggerEvent (the stand-in for a clip's animation event).</summary>
    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new();
        Dictionary<AvatarIKGoal, (Vector3 pos, Quaternion rot, float posWeight, float rotWeight)> ik = new();
        Dictionary<string, (float delay, string function)> triggerEvents = new();
        List<(float left, string function)> pending = new();

        static Animator() { Engine.FrameStart += Tick; Engine.AnimationStep += IKPass; }

        protected internal override void OnCloned(Object source)
        {
            parameters = new(parameters); ik = new(ik); triggerEvents = new(triggerEvents); pending = new();
        }

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            if (triggerEvents.TryGetValue(name, out var ev)) { parameters[name] = false; pending.Add(ev); }
        }

        /// <summary>Stand-in hook (not engine API): after SetTrigger(trigger), wait delay seconds of scaled time
        /// (times speed), then send `function` to this GameObject, as a clip's animation event would.</summary>
        public void AddTriggerEvent(string trigger, float delay, string function) => triggerEvents[trigger] = (delay, function);

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { var g = Goal(goal); g.pos = goalPosition; ik[goal] = g; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { var g = Goal(goal); g.rot = goalRotation; ik[goal] = g; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { var g = Goal(goal); g.posWeight = Math.Clamp(value, 0f, 1f); ik[goal] = g; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { var g = Goal(goal); g.rotWeight = Math.Clamp(value, 0f, 1f); ik[goal] = g; }
        public Vector3 GetIKPosition(AvatarIKGoal goal) => Goal(goal).pos;
        public float GetIKPositionWeight(AvatarIKGoal goal) => Goal(goal).posWeight;
        (Vector3 pos, Quaternion rot, float posWeight, float rotWeight) Goal(AvatarIKGoal goal)
            => ik.TryGetValue(goal, out var g) ? g : (Vector3.zero, Quaternion.identity, 0f, 0f);

        public Vector3 lookAtPosition { get; private set; }
        public float lookAtWeight { get; private set; }
        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;
        public void SetLookAtWeight(float weight) => lookAtWeight = Math.Clamp(weight, 0f, 1f);

        static void IKPass()
        {
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
                if (a.isActiveAndEnabled) Engine.Safe(() => a.gameObject.SendMessage("OnAnimatorIK", 0, SendMessageOptions.DontRequireReceiver));
        }

        static void Tick()
        {
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
            {
                if (!a.isActiveAndEnabled) continue;
                var me = a;
                if (a.pending.Count == 0) continue;
                float dt = Time.deltaTime * a.speed;
                var due = new List<string>();
                for (int i = a.pending.Count - 1; i >= 0; i--)
                {
                    var p = a.pending[i];
                    p.left -= dt;
                    if (p.left <= 0f) { due.Insert(0, p.function); a.pending.RemoveAt(i); }
                    else a.pending[i] = p;
                }
                foreach (var f in due) Engine.Safe(() => me.gameObject.SendMessage(f, null, SendMessageOptions.DontRequireReceiver));
            }
        }
    }

    // ---- canvas and camera ------------------------------------------------------------------------------

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public class Camera : Behaviour
    {
        bool projSet, viewSet, aspectSet;
        Matrix4x4 proj, view;
        float aspectField;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        /// <summary>How many times Render() was called (nothing is drawn; as under the Universal Render Pipeline, the
        /// pipeline's beginCameraRendering and endCameraRendering are raised around it, and no OnPreRender is sent).</summary>
        public int renderCount { get; private set; }

        public int pixelWidth => (int)Math.Round(pixelRect.width);
        public int pixelHeight => (int)Math.Round(pixelRect.height);
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                var r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }
        public float aspect
        {
            get => aspectSet ? aspectField : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
            set { aspectField = value; aspectSet = true; }
        }

        public Matrix4x4 projectionMatrix
        {
            get => projSet ? proj : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            set { proj = value; projSet = true; }
        }
        public Matrix4x4 worldToCameraMatrix
        {
            get => viewSet ? view : Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix;
            set { view = value; viewSet = true; }
        }
        public void ResetProjectionMatrix() => projSet = false;
        public void ResetWorldToCameraMatrix() => viewSet = false;
        public void Render() { Rendering.RenderPipelineManager.BeginCamera(this); renderCount++; Rendering.RenderPipelineManager.EndCamera(this); }


        /// <summary>First enabled camera tagged "MainCamera"; if none is tagged, the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                var cams = FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }

        float TanHalf => (float)Math.Tan(fieldOfView * Math.PI / 360.0);

        /// <summary>Ray from the near plane through a pixel of this camera's screen rect.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var pr = pixelRect;
            float x = pr.width > 0 ? (pos.x - pr.x) / pr.width * 2f - 1f : 0f;
            float y = pr.height > 0 ? (pos.y - pr.y) / pr.height * 2f - 1f : 0f;
            var local = new Vector3(x * TanHalf * aspect, y * TanHalf, 1f);
            var dir = transform.TransformDirection(local);
            return new Ray(transform.position + dir * nearClipPlane, dir.normalized);
        }
    }
}

namespace UnityEngine
{
    /// <summary>Only the culling flag that a mirrored camera sets while it renders; nothing is drawn.</summary>
    public static class GL
    {
        public static bool invertCulling { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext { }

    /// <summary>The Universal Render Pipeline's per-camera callbacks, raised by Camera.Render().</summary>
    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering, endCameraRendering;
        internal static void BeginCamera(Camera camera) => beginCameraRendering?.Invoke(default, camera);
        internal static void EndCamera(Camera camera) => endCameraRendering?.Invoke(default, camera);
    }
}
