using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the host on a fresh engine with its own preferences file.</summary>
public abstract class HostTest : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

    protected HostTest()
    {
        foreach (var key in Keyboard.current.allKeys.Where(k => k.isPressed).ToList()) InputSystem.SetKey(key.name, false);
        Engine.Reset();
        Engine.Quiet = true;
        PlayerPrefs.FilePath = prefs;
    }

    /// <summary>Starts the host on a scene, with preferences set first as a returning user would have them.</summary>
    protected static void Start(string scene, params (string key, int value)[] ints)
    {
        foreach (var (key, value) in ints) PlayerPrefs.SetInt(key, value);
        Host.Start(scene);
    }

    /// <summary>Starts another build: its Inspector values, as given on the command line.</summary>
    protected static void Build(params (string field, object value)[] values)
    {
        foreach (var (field, value) in values) Scenes.Inspector[field] = value;
    }

    protected static void Run(params string[] commands)
    {
        foreach (var c in commands) Host.Execute(c);
    }

    protected static bool Logged(string text) => Engine.Log.Any(l => l.Contains(text));
    protected static bool Shown(string text) => Host.Show().Any(l => l.Contains(text));

    public virtual void Dispose()
    {
        Scenes.Inspector.Clear();
        Engine.Reset();
        File.Delete(prefs);
    }
}
