using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The scene builders: each makes the scripts that live in its scene, as the engine would load them, fills their
/// references and sets what must be coherent. Build indices: 0 Menu, 1 Vehicles, 2 Drive.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        LayerMask.SetLayerName(8, "Pretrip");
        Engine.RegisterScene("Menu", 0, BuildMenu);
        Engine.RegisterScene("Vehicles", 1, BuildVehicles);
        Engine.RegisterScene("Drive", 2, BuildDrive);
    }

    /// <summary>
    /// Inspector values of another build ("LevelChanger.isCafe" → true, "LoginManager.requireLogin" → true), set on the
    /// scene's scripts before they wake; left empty, each scene is the shipped build with the code's own values.
    /// </summary>
    public static readonly Dictionary<string, object> Inspector = new();

    static void ApplyInspector(IEnumerable<Component> scripts)
    {
        foreach (var (path, value) in Inspector)
            if (scripts.FirstOrDefault(s => s.GetType().Name == path.Split('.')[0]) is { } script)
            {
                if (FieldOf(script.GetType(), path.Split('.')[1]) is { } f && Settable(f, false)) SetField(script, f.Name, value);
                else Debug.LogWarning("Host: " + path + " is not a build value");
            }
    }

    /// <summary>
    /// The fields that hold the paid, trial or activated state (a lifetime purchase clears monthlySub): only the store,
    /// the trial server and the activation codes set them.
    /// </summary>
    static readonly string[] paidState = { "GameManager.subscribed", "GameManager.tempsub", "GameManager.tempsubTime", "GameManager.monthlySub", "LevelChanger.isSubscribed" };

    /// <summary>The licensed editions, whose licence is checked as the scene starts: a build value selects them.</summary>
    static readonly string[] editions = { "LevelChanger.isNamibia", "LevelChanger.isCafe", "GameManager.isSynoro" };

    /// <summary>True when a build value, or the set command while the scene runs, may change the field: one the editor
    /// saves, holding no paid, trial or activated state, and no licensed edition once the scene runs.</summary>
    public static bool Settable(FieldInfo f, bool running)
    {
        var name = f.DeclaringType.Name + "." + f.Name;
        return Filler.Saved(f) && !paidState.Contains(name) && !(running && editions.Contains(name));
    }

    /// <summary>Hides the panel held in the script's field and puts the objects of the other fields under it.</summary>
    static void Panel(Component script, string panel, params string[] children)
    {
        var panelObject = (GameObject)Field(script, panel);
        panelObject.SetActive(false);
        foreach (var child in children) ((Component)Field(script, child)).transform.SetParent(panelObject.transform);
    }

    /// <summary>A serialized field's value, public or private, as the editor shows it.</summary>
    public static object Field(object target, string field) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
    public static T Field<T>(object target, string field) => (T)Field(target, field);

    /// <summary>A new scene object carrying the script (a UI object, with a RectTransform, if asked).</summary>
    static T Make<T>(string name = null, bool ui = false) where T : Component =>
        (ui ? new GameObject(name ?? typeof(T).Name, typeof(RectTransform)) : new GameObject(name ?? typeof(T).Name)).AddComponent<T>();

    /// <summary>
    /// The fader: LevelChanger's Animator sits on its own object, and its FadeOut clip ends with the animation event
    /// OnFadeComplete, which loads the scene.
    /// </summary>
    static void WireFader(LevelChanger levelChanger)
    {
        var animator = levelChanger.gameObject.AddComponent<Animator>();
        animator.AddTriggerEvent("FadeOut", 1f, "OnFadeComplete");
        SetField(levelChanger, "animator", animator);
    }

    /// <summary>Sets a serialized field, public or private, as the editor would.</summary>
    public static void SetField(object target, string field, object value)
    {
        var f = FieldOf(target.GetType(), field) ?? throw new MissingFieldException(target.GetType().Name, field);
        f.SetValue(target, value is IConvertible && f.FieldType.IsPrimitive ? Convert.ChangeType(value, f.FieldType) : value);
    }

    /// <summary>The type's field of that name, public or private, its own or a base type's.</summary>
    static FieldInfo FieldOf(Type type, string field)
    {
        for (var t = type; t != null; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is { } f) return f;
        return null;
    }
}
