// Stand-in for the game engine's player loop (UnityEngine): script lifecycle (Awake, OnEnable, Start, Update,
// FixedUpdate, LateUpdate, OnDisable, OnDestroy), coroutines and their yield instructions, Invoke, deferred Destroy
// and scene loading. Time is simulated: one frame is 0.02 s of unscaled time. The host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;
        internal List<Coroutine> coroutines = new();

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value != null ? 1 : 0) ?? Engine.FindMethod(GetType(), methodName, -1);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var args = m.GetParameters().Length == 1 ? new[] { value } : null;
            return Engine.StartRoutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(string methodName) { foreach (var c in coroutines) if (c.method == methodName) c.done = true; }

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new();
        internal IEnumerator root;
        internal string method;
        internal bool done;
        internal object wait;
        internal float resumeAt;
        internal int frame;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public class AsyncOperation : YieldInstruction
    {
        bool doneField;
        public virtual bool isDone => doneField;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        /// <summary>Marks the operation done and tells its listeners (stand-in internal).</summary>
        protected internal void Complete() { doneField = true; completed?.Invoke(this); }
    }

    public static class Time
    {
        internal static float frameDelta, unscaledFrameDelta, timeField, unscaledField, fixedField, levelStart;
        internal static bool inFixed;
        internal static int frames;
        static float scale = 1f;
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => inFixed ? fixedField : timeField;
        public static float unscaledTime => unscaledField;
        public static float realtimeSinceStartup => unscaledField;
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        public static int frameCount => frames;
    }

    /// <summary>The stand-in's frame loop and object registry, driven by the host and the tests.</summary>
    public static class Engine
    {
        /// <summary>Simulated length of one frame in unscaled seconds.</summary>
        public const float FrameTime = 0.02f;
        public static event Action FixedStep;
        public static event Action FrameStart;
        /// <summary>The animation update: after Update, coroutines and invokes, before LateUpdate.</summary>
        public static event Action AnimationStep;
        public static bool Loading { get; private set; }
        public static bool InFrame { get; private set; }
        /// <summary>Exceptions thrown by scripts and caught by the loop, as the engine's console would show them.</summary>
        public static readonly List<Exception> Errors = new();
        /// <summary>Every line printed through Debug, for tests to read.</summary>
        public static readonly List<string> Log = new();
        public static bool Quiet { get; set; }

        static readonly List<GameObject> objects = new();
        static readonly List<MonoBehaviour> behaviours = new();
        static readonly List<Coroutine> routines = new();
        static readonly List<(MonoBehaviour mb, string method, float at, float rate)> invokes = new();
        static readonly List<(Object obj, float at)> doomed = new();
        static readonly Dictionary<string, (int index, Action build)> scenes = new();
        static readonly List<GameObject> loadedNow = new();
        static string pendingScene;
        static float fixedAccumulator;
        internal static Scene activeScene = new("", -1);

        internal static void Register(GameObject g) { objects.Add(g); if (Loading) loadedNow.Add(g); }
        internal static GameObject[] Objects() => objects.Where(g => !g.destroyed).ToArray();
        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (var g in Objects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) { yield return g; continue; }
                foreach (var c in g.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        /// <summary>Makes the object a prefab: kept out of the scene (no lifecycle, not found), copied by Instantiate.</summary>
        public static GameObject Prefab(GameObject g) { g.asset = true; return g; }
        public static bool IsPrefab(GameObject g) => g.transform.root.gameObject.asset;

        public static void RegisterScene(string name, int buildIndex, Action build) => scenes[name] = (buildIndex, build);
        internal static string SceneName(int index) => scenes.FirstOrDefault(s => s.Value.index == index).Key;

        /// <summary>Asks for a scene; it is loaded at the end of the current (or next) frame, as the engine does.</summary>
        internal static void RequestScene(string name)
        {
            if (name == null || !scenes.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            pendingScene = name;
        }

        /// <summary>Unloads the current scene (keeping DontDestroyOnLoad objects) and builds the named one now.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = null;
            if (!scenes.TryGetValue(name, out var scene)) throw new ArgumentException($"No scene '{name}' registered");
            foreach (var g in Objects()) if (g.transform.parent == null && !g.keepOnLoad) DestroyNow(g);
            doomed.Clear();
            activeScene = new Scene(name, scene.index);
            loadedNow.Clear();
            Loading = true;
            try { scene.build(); }
            finally { Loading = false; }
            Time.levelStart = Time.timeField;
            var made = new HashSet<GameObject>(loadedNow);
            foreach (var g in loadedNow.ToArray())
                if (g.transform.parent == null || !made.Contains(g.transform.parent.gameObject)) Activate(g);
            loadedNow.Clear();
            SceneManager.RaiseLoaded(activeScene);
        }

        /// <summary>Forgets every object, routine and clock: a fresh start for a test.</summary>
        public static void Reset()
        {
            foreach (var g in Objects()) if (g.transform.parent == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear();
            Errors.Clear(); Log.Clear();
            pendingScene = null; fixedAccumulator = 0;
            Time.frames = 0; Time.timeField = Time.unscaledField = Time.fixedField = Time.levelStart = 0;
            Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
            Application.QuitRequested = false;
            activeScene = new Scene("", -1);
            Purchasing.OfflineStore.Forget();
        }

        public static void Frames(int n) { for (int i = 0; i < n && !Application.QuitRequested; i++) Frame(); }
        public static void Wait(float seconds) => Frames((int)Math.Ceiling(seconds / FrameTime - 1e-4));

        public static void Frame()
        {
            InFrame = true;
            try
            {
                Time.frames++;
                Time.unscaledFrameDelta = FrameTime;
                Time.frameDelta = FrameTime * Time.timeScale;
                Time.timeField += Time.frameDelta;
                Time.unscaledField += FrameTime;
                Safe(() => FrameStart?.Invoke());
                RunStarts();
                fixedAccumulator += Time.frameDelta;
                while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.fixedField += Time.fixedDeltaTime;
                    Time.inFixed = true;
                    try
                    {
                        CallAll("FixedUpdate");
                        Safe(() => FixedStep?.Invoke());
                        Resume(c => c.wait is WaitForFixedUpdate);
                    }
                    finally { Time.inFixed = false; }
                }
                CallAll("Update");
                Resume(Ready);
                RunInvokes();
                Safe(() => AnimationStep?.Invoke());
                CallAll("LateUpdate");
                Resume(c => c.wait is WaitForEndOfFrame);
                foreach (var d in doomed.ToArray())
                    if (d.at <= Time.timeField) { doomed.Remove(d); if (d.obj) DestroyNow(d.obj); }
                routines.RemoveAll(c => c.done);
                PlayerPrefs.Save();
            }
            finally { InFrame = false; }
            if (pendingScene != null) LoadScene(pendingScene);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = behaviours.Where(b => b.awoken && !b.started && b.isActiveAndEnabled).ToArray();
                if (due.Length == 0) return;
                foreach (var b in due)
                {
                    if (b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    CallOptional(b, "Start");
                }
            }
        }

        static void CallAll(string method)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) CallOptional(b, method);
        }

        // ---- lifecycle -------------------------------------------------------------------------------------

        internal static Dictionary<GameObject, bool> ActiveStates(GameObject g)
        {
            var d = new Dictionary<GameObject, bool>();
            void Walk(Transform t) { d[t.gameObject] = t.gameObject.activeInHierarchy; foreach (var c in t.children) Walk(c); }
            Walk(g.transform);
            return d;
        }

        internal static void ActivationChanged(GameObject g, Dictionary<GameObject, bool> before)
        {
            if (Loading || before == null) return;
            foreach (var kv in before)
            {
                var o = kv.Key;
                bool now = o.activeInHierarchy;
                if (now == kv.Value || o.destroyed) continue;
                if (now) ActivateOne(o);
                else
                    foreach (var mb in o.components.OfType<MonoBehaviour>().ToArray())
                    {
                        foreach (var c in mb.coroutines) c.done = true;
                        if (mb.enableCalled) { mb.enableCalled = false; CallOptional(mb, "OnDisable"); }
                    }
            }
        }

        static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            ActivateOne(g);
            foreach (var c in g.transform.children.ToArray()) Activate(c.gameObject);
        }

        static void ActivateOne(GameObject g)
        {
            g.awake = true;
            foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray()) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; CallOptional(mb, "Awake"); }
            if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.enableCalled = true; CallOptional(mb, "OnEnable"); }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is not MonoBehaviour mb) return;
            behaviours.Add(mb);
            if (!Loading && c.gameObject.activeInHierarchy) { c.gameObject.awake = true; Wake(mb); }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool wasActive)
        {
            if (Loading || !mb.awoken && !mb.gameObject.activeInHierarchy) return;
            if (mb.isActiveAndEnabled) Wake(mb);
            else if (mb.enableCalled) { mb.enableCalled = false; CallOptional(mb, "OnDisable"); }
        }

        internal static void Instantiated(GameObject root)
        {
            if (!Loading) Activate(root);
        }

        internal static void ResetClone(Object copy)
        {
            copy.destroyed = false;
            copy.ResetId();
            if (copy is MonoBehaviour mb) { mb.awoken = mb.started = mb.enableCalled = false; mb.coroutines = new List<Coroutine>(); behaviours.Add(mb); }
        }

        internal static void ScheduleDestroy(Object o, float t) => doomed.Add((o, Time.timeField + Math.Max(0f, t)));

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in g.components.ToArray()) if (c is not Transform) DestroyNow(c);
                g.transform.parent?.children.Remove(g.transform);
                g.transform.destroyed = true;
                g.destroyed = true;
                objects.Remove(g);
                return;
            }
            if (o is Transform t) { DestroyNow(t.gameObject); return; }
            if (o is MonoBehaviour mb)
            {
                foreach (var c in mb.coroutines) c.done = true;
                invokes.RemoveAll(i => i.mb == mb);
                if (mb.enableCalled) { mb.enableCalled = false; CallOptional(mb, "OnDisable"); }
                if (mb.awoken) CallOptional(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            o.destroyed = true;
            if (o is Component comp) comp.gameObject?.components.Remove(comp);
        }

        // ---- reflection calls ------------------------------------------------------------------------------

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();

        /// <summary>Finds an instance method by name, public or not, in the type or its bases; args -1 means any count.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && (args < 0 || x.GetParameters().Length == args));
            return methods[key] = m;
        }

        /// <summary>Calls a lifecycle method if the script has one; an IEnumerator result runs as a coroutine.</summary>
        internal static void CallOptional(Object target, string name)
        {
            var m = FindMethod(target.GetType(), name, 0);
            if (m == null) return;
            Safe(() =>
            {
                var r = m.Invoke(target, null);
                if (r is IEnumerator e && target is MonoBehaviour mb) StartRoutine(mb, e, name);
            });
        }

        /// <summary>Delivers a message such as OnTriggerEnter to a script; false when it has no such method.</summary>
        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            var m = (value != null ? FindMethod(mb.GetType(), name, 1) : null) ?? FindMethod(mb.GetType(), name, 0) ?? FindMethod(mb.GetType(), name, 1);
            if (m == null) return false;
            var ps = m.GetParameters();
            if (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value))
                value = Convert.ChangeType(value, ps[0].ParameterType);
            Safe(() =>
            {
                var r = m.Invoke(mb, ps.Length == 1 ? new[] { value } : null);
                if (r is IEnumerator e) StartRoutine(mb, e, name);
            });
            return true;
        }

        /// <summary>Runs a callback; an exception is printed as the engine's console shows it and the loop goes on.</summary>
        public static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException { InnerException: not null } tie) e = tie.InnerException;
                if (e is QuitException) throw;
                Errors.Add(e);
                Debug.LogException(e);
            }
        }

        internal sealed class QuitException : Exception { }

        // ---- coroutines and invokes ------------------------------------------------------------------------

        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, root = routine, method = method };
            c.stack.Push(routine);
            mb.coroutines.RemoveAll(x => x.done);
            mb.coroutines.Add(c);
            routines.Add(c);
            Step(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            if (c.frame >= Time.frames && c.wait is not Coroutine) return false;
            return c.wait switch
            {
                null => true,
                WaitForSeconds => Time.timeField >= c.resumeAt,
                CustomYieldInstruction y => !y.keepWaiting,
                Coroutine other => other.done,
                AsyncOperation op => op.isDone,
                WaitForFixedUpdate or WaitForEndOfFrame => false,
                _ => true,
            };
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (ready(c)) Step(c);
            }
        }

        static void Step(Coroutine c)
        {
            c.wait = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved = false;
                Safe(() => moved = top.MoveNext());
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && y is not CustomYieldInstruction) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.frame = Time.frames;
                if (y is WaitForSeconds w) c.resumeAt = Time.timeField + w.seconds;
                return;
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            if (FindMethod(mb.GetType(), method, 0) == null)
            {
                Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{method} couldn't be called.");
                return;
            }
            invokes.Add((mb, method, Time.timeField + Math.Max(0f, time), rate));
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > Time.timeField || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (!inv.mb) continue;
                if (inv.rate > 0) invokes.Add((inv.mb, inv.method, inv.at + inv.rate, inv.rate));
                CallOptional(inv.mb, inv.method);
            }
        }
    }
}
