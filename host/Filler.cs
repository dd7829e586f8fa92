using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Gives a scene's scripts the references that the editor would have assigned: every unset serialized field of an
/// engine type gets a new object named after the field, and a field of a script type points at the scene's instance.
/// </summary>
public static class Filler
{
    static readonly Dictionary<Type, Type> concrete = new()
    {
        [typeof(Collider)] = typeof(BoxCollider),
        [typeof(Renderer)] = typeof(MeshRenderer),
        [typeof(TMPro.TMP_Text)] = typeof(TMPro.TextMeshProUGUI),
    };

    /// <summary>True for the engine's and its packages' own types, which the filler makes anew.</summary>
    static bool EngineType(Type t) => t.Namespace is { } ns && (ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro"));

    /// <summary>True for the third-party assets' stand-ins, which keep their own defaults.</summary>
    static bool AssetType(Type t) => t.Namespace != null || (t.Name.StartsWith("RCC") || t.Name.StartsWith("BCG_")) && t != typeof(RCC_InputManager);

    public static void Fill(params Component[] components)
    {
        foreach (var c in components) FillOne(c);
    }

    /// <summary>True for a field that the editor saves with the scene and shows in the Inspector.</summary>
    public static bool Saved(FieldInfo f) =>
        !(f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector)));

    static void FillOne(object target)
    {
        for (var type = target.GetType(); type != null && !EngineType(type); type = type.BaseType)
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!Saved(f)) continue;
                var ft = f.FieldType;
                var value = f.GetValue(target);
                if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
                {
                    if (!(value as UnityEngine.Object)) f.SetValue(target, Make(ft, f.Name));
                }
            }
    }

    /// <summary>An object for a reference of the given type: new for engine and asset types, the scene's instance (or none) for the project's scripts.</summary>
    public static UnityEngine.Object Make(Type t, string name)
    {
        if (t == typeof(GameObject) || t == typeof(UnityEngine.Object)) return new GameObject(name);
        if (typeof(Component).IsAssignableFrom(t))
        {
            if (t == typeof(TrafficSimulation.VehicleAI)) return null; // AI cars come only from the traffic pools
            if (!EngineType(t) && !concrete.ContainsKey(t))
            {
                var found = Find(t);
                if (found || !AssetType(t)) return found;
            }
            var type = concrete.TryGetValue(t, out var c) ? c : t;
            if (type.IsAbstract) return null;
            bool ui = type.Namespace is "UnityEngine.UI" or "TMPro" || type == typeof(RectTransform);
            var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            return go.GetComponent(type) ?? go.AddComponent(type);
        }
        if (typeof(ScriptableObject).IsAssignableFrom(t)) return t.IsAbstract ? null : ScriptableObject.CreateInstance(t);
        if (t.IsAbstract) return null;
        if (t == typeof(Material)) return new Material((Shader)null) { name = name };
        if (t == typeof(RenderTexture)) return new RenderTexture(256, 256, 24) { name = name };
        var o = (UnityEngine.Object)Activator.CreateInstance(t, true);
        o.name = name;
        return o;
    }

    static Component Find(Type t) => UnityEngine.Object.FindObjectsOfType<Component>(true).FirstOrDefault(c => t.IsInstanceOfType(c) && !Engine.IsPrefab(c.gameObject));
}
