// Stand-in for the game engine's object model (UnityEngine): objects, game objects, components, behaviours and the
// transform hierarchy, with the engine's "destroyed equals null" rule. No rendering; the frame loop is in CoreLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        internal bool destroyed;
        string nameField = "";
        public virtual string name { get => nameField; set => nameField = value; }

        public int GetInstanceID() => id;
        internal void ResetId() => id = ++nextId;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override string ToString() => $"{name} ({GetType().Name})";

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b)
        {
            if (Dead(a) || Dead(b)) return Dead(a) && Dead(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object o) => Destroy(o, 0f);
        public static void Destroy(Object o, float t)
        {
            if (!o) return;
            Engine.ScheduleDestroy(o, t);
        }
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        internal Object RawClone() => (Object)MemberwiseClone();
        /// <summary>Called on each cloned object after Instantiate remapped its references.</summary>
        protected internal virtual void OnCloned(Object source) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, null, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)Engine.Find(typeof(T), includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine.Find(typeof(T), includeInactive).Cast<T>().ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public bool CompareTag(string tag) => go.CompareTag(tag);
        public void SendMessage(string method) => go.SendMessage(method);
        public void SendMessage(string method, object value) => go.SendMessage(method, value);
        public void SendMessage(string method, object value, SendMessageOptions options) => go.SendMessage(method, value, options);
        public void SendMessage(string method, SendMessageOptions options) => go.SendMessage(method, null, options);
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                bool was = isActiveAndEnabled;
                enabledField = value;
                if (this is MonoBehaviour mb && go != null && go.awake) Engine.EnabledChanged(mb, was);
            }
        }
        public bool isActiveAndEnabled => enabledField && go != null && go.activeInHierarchy && !destroyed;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool activeSelfField = true, keepOnLoad, awake, asset;
        Transform transformField;
        public Transform transform => transformField;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Scene scene => SceneManager.GetActiveScene();

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Array.Empty<Type>()) { }
        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            bool rect = componentTypes.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            transformField = rect ? new RectTransform() : new Transform();
            Attach(transformField);
            Engine.Register(this);
            foreach (var t in componentTypes)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        /// <summary>Makes an object whose transform is already made (used by Instantiate).</summary>
        internal GameObject(string name, Transform t)
        {
            this.name = name;
            transformField = t;
            Attach(t);
            Engine.Register(this);
        }

        internal void Attach(Component c) { c.go = this; components.Add(c); }

        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && !asset && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed) return;
            var before = Engine.ActiveStates(this);
            activeSelfField = value;
            Engine.ActivationChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Serialization.InitFields(c);
            Attach(c);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            Engine.ComponentAdded(c);
            return c;
        }

        IEnumerable<Component> Live => components.Where(c => !c.destroyed);
        public T GetComponent<T>() { foreach (var c in Live) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

        IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in SelfAndDescendants(includeInactive))
                foreach (var c in g.Live) if (c is T t) return t;
            return default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => SelfAndDescendants(includeInactive).SelectMany(g => g.Live.OfType<T>()).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.Live.OfType<T>());
            return list.ToArray();
        }

        public bool CompareTag(string tag) => this.tag == tag;
        public void SendMessage(string method) => SendMessage(method, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, object value) => SendMessage(method, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, SendMessageOptions options) => SendMessage(method, null, options);
        public void SendMessage(string method, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var mb in Live.OfType<MonoBehaviour>().ToArray())
                received |= Engine.CallMessage(mb, method, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {method} has no receiver!");
        }

        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var g in Engine.Objects())
            {
                if (!g.activeInHierarchy || g.name != parts[^1]) continue;
                var t = g.transform; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == parts[i]; }
                if (ok && (!name.StartsWith("/") || t.parent == null)) return g;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Objects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Objects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new();
        Transform parentField;
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScaleField = Vector3.one;
        public bool hasChanged { get; set; }

        public Vector3 localPosition { get => localPos; set { localPos = value; hasChanged = true; } }
        public Quaternion localRotation { get => localRot; set { localRot = value.normalized; hasChanged = true; } }
        public Vector3 localScale { get => localScaleField; set { localScaleField = value; hasChanged = true; } }
        public Vector3 lossyScale => parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField);

        public Vector3 position
        {
            get => parentField == null ? localPos : parentField.TransformPoint(localPos);
            set => localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField == null ? localRot : parentField.rotation * localRot;
            set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            var activeBefore = go != null ? Engine.ActiveStates(go) : null;
            Vector3 pos = position; Quaternion rot = rotation;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (go != null) Engine.ActivationChanged(go, activeBefore);
        }
        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentField) if (t == p) return true; return false; }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 TransformPoint(Vector3 p) => rotation * Vector3.Scale(lossyScale, p) + position;
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public void LookAt(Vector3 point) => LookAt(point, Vector3.up);
        public void LookAt(Vector3 point, Vector3 worldUp)
        {
            var d = point - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serialization.InitFields(so);
            so.name = type.Name;
            Engine.CallOptional(so, "Awake");
            Engine.CallOptional(so, "OnEnable");
            return so;
        }
    }

    /// <summary>As the engine's serialiser does for a new script: serialized lists, arrays and [Serializable] class
    /// fields are never null.</summary>
    static class Serialization
    {
        internal static void InitFields(object target)
        {
            for (var type = target.GetType(); type != null && type.Namespace != "UnityEngine"; type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(target) != null) continue;
                    var t = f.FieldType;
                    if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                    else if (t.IsClass && t.IsSerializable && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                             && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    {
                        var value = Activator.CreateInstance(t);
                        InitFields(value);
                        f.SetValue(target, value);
                    }
                }
        }
    }

    /// <summary>Copies objects and hierarchies for Instantiate, pointing references inside the copy at the copy.</summary>
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool place, Vector3 pos, Quaternion rot, bool worldStays = false)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.RawClone();
                copy.name = original.name + "(Clone)";
                Engine.ResetClone(copy);
                copy.OnCloned(original);
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            var copies = map.Values.OfType<Component>().ToList();
            foreach (var c in copies) Remap(c, map, new HashSet<object>(ReferenceEqualityComparer.Instance));
            if (parent != null) root.transform.SetParent(parent, worldStays);
            if (place) { root.transform.position = pos; root.transform.rotation = rot; }
            else if (parent == null || worldStays) { root.transform.position = srcGo.transform.position; root.transform.rotation = srcGo.transform.rotation; }
            foreach (var c in copies) c.OnCloned(map.First(kv => kv.Value == c).Key as Object);
            Engine.Instantiated(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var st = src.transform;
            var t = (Transform)Activator.CreateInstance(st.GetType(), true);
            var g = new GameObject(src.name, t) { tag = src.tag, layer = src.layer, activeSelfField = src.activeSelfField };
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr && t is RectTransform tr) { tr.sizeDelta = sr.sizeDelta; tr.anchorMin = sr.anchorMin; tr.anchorMax = sr.anchorMax; tr.pivot = sr.pivot; }
            map[src] = g; map[st] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)c.RawClone();
                Engine.ResetClone(copy);
                g.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in st.children.ToArray())
            {
                var cg = CopyTree(child.gameObject, map);
                cg.transform.SetParent(t, false);
            }
            return g;
        }

        static readonly HashSet<Type> engineBases = new() { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        static void Remap(object obj, Dictionary<object, object> map, HashSet<object> seen)
        {
            if (!seen.Add(obj)) return;
            for (var type = obj.GetType(); type != null && !engineBases.Contains(type); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && type.Namespace == "UnityEngine") continue;
                    var v = f.GetValue(obj);
                    var nv = Copy(v, f.FieldType, map, seen);
                    if (!ReferenceEquals(v, nv)) f.SetValue(obj, nv);
                }
        }

        static object Copy(object v, Type declared, Dictionary<object, object> map, HashSet<object> seen)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
            if (v is Array a)
            {
                var et = t.GetElementType();
                if (et.IsPrimitive || et.IsEnum || et == typeof(string)) return a.Clone();
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), et, map, seen), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(Copy(e, et, map, seen));
                return nl;
            }
            if (t.IsValueType && !t.IsPrimitive && t.Namespace != "UnityEngine" && t.IsSerializable)
            {
                object boxed = v;
                Remap(boxed, map, seen);
                return boxed;
            }
            if (!t.IsValueType && t.IsSerializable && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System"))
            {
                var clone = t.GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                Remap(clone, map, seen);
                return clone;
            }
            return v;
        }
    }
}
