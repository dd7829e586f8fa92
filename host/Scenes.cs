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

    /// <summary>A new scene object carrying the script.</summary>
    static T Make<T>(string name = null) where T : Component => new GameObject(name ?? typeof(T).Name).AddComponent<T>();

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
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is { } f)
            {
                f.SetValue(target, value);
                return;
            }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
