using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The start: builds a scene as the engine would load it, then runs the frame loop and delivers input from typed
/// commands, one a line (see README).
/// </summary>
public static class Host
{
    static readonly List<(GameObject zone, Collider other)> contacts = new();
    static readonly List<Component> spawned = new();
    static readonly Assembly game = typeof(GameManager).Assembly;

    public static void Main(string[] args)
    {
        Environment.SetEnvironmentVariable("PATH", AppContext.BaseDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        foreach (var arg in args.Skip(1).Where(a => a.Contains('=')))
            Scenes.Inspector[arg[..arg.IndexOf('=')]] = InspectorValue(arg[(arg.IndexOf('=') + 1)..]);
        Start(args.Length > 0 ? args[0] : "Menu");
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
            if (!Execute(line)) break;
        Engine.Reset(); // quitting disables and destroys the scene's objects, as the engine does (their OnDisable saves)
        PlayerPrefs.Save();
    }

    /// <summary>An Inspector value typed on the command line: true/false, a number, or text.</summary>
    static object InspectorValue(string text) =>
        bool.TryParse(text, out var b) ? b : int.TryParse(text, out var i) ? i
        : float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : text;

    /// <summary>Registers the scenes, loads the named one and runs its first frame.</summary>
    public static void Start(string scene)
    {
        Scenes.Register();
        contacts.Clear();
        spawned.Clear();
        Engine.FixedStep -= Stay;
        Engine.FixedStep += Stay;
        Engine.LoadScene(scene);
        Engine.Frame();
    }

    /// <summary>Runs one command; false when the program should end.</summary>
    public static bool Execute(string line)
    {
        var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        try
        {
            switch (w[0])
            {
                case "frames": Engine.Frames(int.Parse(w[1])); break;
                case "wait": Engine.Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
                case "key": InputSystem.SetKey(w[1], w[2] == "down"); Engine.Frame(); break;
                case "call": Call(w[1], w[2], w.Skip(3).ToArray()); Engine.Frame(); break;
                case "set": Set(w[1], string.Join(' ', w.Skip(2))); Engine.Frame(); break;
                case "click": Click(w[1]); Engine.Frame(); break;
                case "get": Console.WriteLine(Describe(Member(w[1], out _))); break;
                case "spawn": Spawn(w[1], w.Length > 2 ? w[2] : w[1]); Engine.Frame(); break;
                case "enter": Trigger(w[1], w.Length > 2 ? w[2] : null, true); Engine.Frame(); break;
                case "exit": Trigger(w[1], w.Length > 2 ? w[2] : null, false); Engine.Frame(); break;
                case "hit": Hit(w[1], w.Length > 2 ? w[2] : null); Engine.Frame(); break;
                case "show": foreach (var s in Show()) Console.WriteLine(s); break;
                case "quit": return false;
                default: Console.WriteLine("commands: frames N | wait SECONDS | key KEY down|up | call TYPE METHOD [ARGS] | set TYPE.FIELD VALUE | click TYPE.FIELD | get TYPE.FIELD | spawn TYPE [NAME] | enter OBJECT [TAG] | exit OBJECT [TAG] | hit OBJECT [TAG] | show | quit"); break;
            }
        }
        catch (Exception e) when (e is HostException or IndexOutOfRangeException or FormatException)
        {
            Console.WriteLine(e is HostException ? e.Message : "bad arguments: " + line);
        }
        return !Application.QuitRequested;
    }

    sealed class HostException(string message) : Exception(message);

    static Type TypeNamed(string name) => game.GetTypes().FirstOrDefault(t => t.Name == name || t.FullName == name)
        ?? throw new HostException("no type " + name);

    /// <summary>The scene's component of that type, an active one first.</summary>
    public static Component Find(string typeName)
    {
        var type = TypeNamed(typeName);
        var all = UnityEngine.Object.FindObjectsOfType<Component>(true).Where(type.IsInstanceOfType).ToList();
        return all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault() ?? throw new HostException("no " + typeName + " in the scene");
    }

    /// <summary>The public methods that the game runs only after a payment, a trial grant or an activation code.</summary>
    static readonly string[] paidOnly = { "GameManager.purchaseSuccessful", "GameManager.purchaseSuccessfulLife", "GameManager.InvokeRestartForTrial",
        "LevelChanger.purchaseSuccessful", "LevelChanger.purchaseSuccessfulLife", "TrialManager.TrialStart", "IAPManager.OnPurchaseConfirmed" };

    static readonly FieldInfo listeners = typeof(UnityEngine.Events.UnityEventBase).GetField("calls", BindingFlags.Instance | BindingFlags.NonPublic);

    static void Call(string typeName, string method, string[] args)
    {
        var target = Find(typeName);
        if (args.Length > 1) throw new HostException($"cannot call {typeName}.{method}: a button passes one argument at most");
        if (paidOnly.Contains(target.GetType().Name + "." + method)) throw new HostException($"cannot call {typeName}.{method}: the game runs it only after a payment, a trial or an activation code");
        var wired = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>(true)
            .Where(b => ((List<Delegate>)listeners.GetValue(b.onClick)).Any(d => d.Target == target && d.Method.Name == method)).ToList();
        if (wired.Count == 0 && target is LevelChanger) throw new HostException($"cannot call {typeName}.{method}: no button of the scene is wired to it");
        if (wired.Count > 0 && !wired.Any(b => b.IsActive() && b.IsInteractable())) throw new HostException($"cannot call {typeName}.{method}: its buttons are not active or not interactable");
        var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length)
            ?? throw new HostException($"no public method {typeName}.{method} with {args.Length} arguments");
        var values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        Engine.Safe(() => m.Invoke(target, values));
    }

    static object Convert(string text, Type t)
    {
        if (t == typeof(string)) return text;
        if (t == typeof(bool)) return text is "true" or "1" or "on";
        if (t.IsEnum) return Enum.Parse(t, text, true);
        return System.Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
    }

    /// <summary>Resolves TYPE.FIELD (a field or property, public or not; TYPE may be a spawned zone's name) to its value, with a
    /// setter for a field that the set command may change (Scenes.Settable), else none.</summary>
    static object Member(string path, out Action<object> setter)
    {
        int dot = path.IndexOf('.');
        if (dot < 0) throw new HostException("expected TYPE.FIELD");
        var target = spawned.FirstOrDefault(c => c && c.name == path[..dot]) ?? Find(path[..dot]);
        var name = path[(dot + 1)..];
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            if (t.GetField(name, all) is { } f) { setter = Scenes.Settable(f, true) ? v => f.SetValue(target, Convert(v.ToString(), f.FieldType)) : null; return f.GetValue(target); }
            if (t.GetProperty(name, all) is { } p) { setter = null; return p.GetValue(target); }
        }
        throw new HostException("no member " + path);
    }

    /// <summary>Sets a UI element the way a user would (firing its listeners), or a plain field.</summary>
    static void Set(string path, string value)
    {
        var current = Member(path, out var setter);
        if (current is UnityEngine.UI.Selectable { interactable: false } locked && locked) throw new HostException("cannot set " + path + ": not interactable");
        switch (current)
        {
            case UnityEngine.UI.Toggle t: t.isOn = (bool)Convert(value, typeof(bool)); break;
            case UnityEngine.UI.Slider s: s.value = float.Parse(value, CultureInfo.InvariantCulture); break;
            case UnityEngine.UI.Dropdown d: d.value = int.Parse(value); break;
            case TMPro.TMP_InputField i: i.text = value; break;
            case UnityEngine.UI.Text x: x.text = value; break;
            case UnityEngine.Object o when o: throw new HostException("cannot set " + path);
            case var _ when setter == null: throw new HostException("cannot set " + path + ": not a field the editor saves, or it holds the paid, trial or activated state or the licensed edition");
            default: setter(value); break;
        }
    }

    static void Click(string path)
    {
        var member = Member(path, out _);
        if ((member is GameObject o ? o.GetComponent<UnityEngine.UI.Button>() : member) is not UnityEngine.UI.Button button || !button) throw new HostException("no button " + path);
        if (!button.IsActive() || !button.IsInteractable()) throw new HostException("cannot click " + path + ": not active or not interactable");
        Engine.Safe(button.onClick.Invoke);
    }

    static string Describe(object v) => v switch
    {
        null => "null",
        UnityEngine.UI.Toggle t => $"Toggle {t.name}: {t.isOn}",
        UnityEngine.UI.Slider s => $"Slider {s.name}: {s.value}",
        UnityEngine.UI.Text x => $"Text {x.name}: {x.text}",
        TMPro.TMP_Text x => $"Text {x.name}: {x.text}",
        GameObject g => $"GameObject {g.name}: active {g.activeInHierarchy}",
        Transform t => $"Transform {t.name}: position {t.position}",
        UnityEngine.UI.Dropdown d => $"Dropdown {d.name}: {d.value}",
        Behaviour b when b => $"{b.GetType().Name} {b.name}: enabled {b.isActiveAndEnabled}",
        UnityEngine.Object o when !o => "null",
        System.Collections.IEnumerable e and not string => "[" + string.Join(", ", e.Cast<object>().Select(Describe)) + "]",
        _ => v.ToString(),
    };

    /// <summary>Places a new object carrying the script, with a trigger collider, at the player's position; the placed
    /// scripts' unset references to each other are then filled, as the scene links neighbouring zones.</summary>
    public static Component Spawn(string typeName, string name)
    {
        var type = TypeNamed(typeName);
        var go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<BoxCollider>().isTrigger = true;
        var player = GameObject.FindWithTag("Player");
        if (player) go.transform.position = player.transform.position;
        var c = go.AddComponent(type);
        spawned.Add(c);
        Filler.Fill(spawned.ToArray());
        go.SetActive(true);
        return c;
    }

    /// <summary>The player's collider, or the nearest one tagged so (on leaving, the one inside), enters or leaves the trigger, as physics would report it.</summary>
    public static void Trigger(string objectName, string tag, bool enter)
    {
        var zone = GameObject.Find(objectName) ?? UnityEngine.Object.FindObjectsOfType<Transform>(true).FirstOrDefault(t => t.name == objectName)?.gameObject
            ?? throw new HostException("no object " + objectName);
        var inside = enter ? null : contacts.Where(c => c.zone == zone && c.other.CompareTag(tag ?? "Player")).Select(c => c.other).FirstOrDefault();
        var other = inside ?? Other(tag, zone.transform.position);
        var zoneCollider = zone.GetComponent<Collider>();
        if (enter) contacts.Add((zone, other)); else contacts.Remove((zone, other));
        if (!Live(zone, zoneCollider) || !Live(other.gameObject, other)) return;
        var message = enter ? "OnTriggerEnter" : "OnTriggerExit";
        zone.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        if (zoneCollider) other.gameObject.SendMessage(message, zoneCollider, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Physics reports contacts only on active objects, and of enabled colliders.</summary>
    static bool Live(GameObject g, Collider c) => g.activeInHierarchy && (!c || c.enabled);

    /// <summary>The player's collider (or one tagged so) collides with OBJECT, as physics would report it to both (with one
    /// contact, whose point and normal the host, having no shapes, leaves at zero).</summary>
    static void Hit(string objectName, string tag)
    {
        var target = GameObject.Find(objectName) ?? throw new HostException("no object " + objectName);
        var other = Other(tag, target.transform.position);
        var velocity = other.attachedRigidbody ? other.attachedRigidbody.linearVelocity : Vector3.zero;
        var c = target.GetComponent<Collider>();
        if (!Live(target, c) || !Live(other.gameObject, other)) return;
        target.SendMessage("OnCollisionEnter", new Collision(other, velocity, new ContactPoint()), SendMessageOptions.DontRequireReceiver);
        if (c) other.gameObject.SendMessage("OnCollisionEnter", new Collision(c, -velocity, new ContactPoint()), SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The collider of the object with that tag (the player's by default) nearest to the zone.</summary>
    static Collider Other(string tag, Vector3 zone)
    {
        var holder = GameObject.FindGameObjectsWithTag(tag ?? "Player").Where(g => g.GetComponentInChildren<Collider>())
            .OrderBy(g => (g.transform.position - zone).sqrMagnitude).FirstOrDefault();
        if (holder) return holder.GetComponentInChildren<Collider>();
        if (tag == null) throw new HostException("no player collider in the scene");
        var dummy = new GameObject(tag) { tag = tag };
        var player = GameObject.FindWithTag("Player");
        if (player) dummy.transform.position = player.transform.position;
        return dummy.AddComponent<BoxCollider>();
    }

    static void Stay()
    {
        contacts.RemoveAll(c => !c.zone || !c.other);
        foreach (var (zone, other) in contacts.ToArray())
        {
            var zc = zone.GetComponent<Collider>();
            if (!Live(zone, zc) || !Live(other.gameObject, other)) continue;
            zone.SendMessage("OnTriggerStay", other, SendMessageOptions.DontRequireReceiver);
            if (zc) other.gameObject.SendMessage("OnTriggerStay", zc, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>The texts now on screen, with their objects' names.</summary>
    public static List<string> Show()
    {
        var lines = new List<string>();
        foreach (var c in UnityEngine.Object.FindObjectsOfType<Component>())
        {
            string text = c switch
            {
                UnityEngine.UI.Text t when t.enabled => t.text,
                TMPro.TMP_Text t when t.enabled => t.text,
                _ => null,
            };
            if (!string.IsNullOrEmpty(text)) lines.Add($"{c.name}: {text}");
        }
        return lines;
    }
}
