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
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Menu", 0, BuildMenu);
        Engine.RegisterScene("Vehicles", 1, BuildVehicles);
        Engine.RegisterScene("Drive", 2, BuildDrive);
    }

    /// <summary>A new scene object carrying the script.</summary>
    static T Make<T>(string name = null) where T : Component => new GameObject(name ?? typeof(T).Name).AddComponent<T>();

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

    static void BuildMenu()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var scripts = new Component[] { Make<LevelChanger>(), Make<LoginManager>(), Make<LicenseManager>(), Make<TrialManager>() };
        Filler.Fill(scripts);
    }

    static void BuildVehicles()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var scripts = new Component[] { Make<LevelChanger>(), Make<IAPManager>() };
        Filler.Fill(scripts);
    }

    static void BuildDrive()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var gm = new GameObject("GameManager");
        var scripts = new Component[] { gm.AddComponent<GameManager>(), gm.AddComponent<LevelChanger>() };
        Filler.Fill(scripts);
    }
}
