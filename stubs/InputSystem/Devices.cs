// Stand-in for the Input System package (UnityEngine.InputSystem): devices, controls and the input update.
// The keyboard is always attached and is driven by the host through InputSystem.SetKey; the mouse exists but never
// moves; no gamepad or joystick is attached. Per-frame flags follow the frames of UnityEngine.Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange { Added, Removed, Disconnected, Reconnected }

    public static class InputSystem
    {
        static readonly List<InputDevice> s_Devices = new();
        internal static readonly List<InputAction> enabledActions = new();
        internal static readonly HashSet<InputAction> timedActions = new();
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> rebinds = new();
        /// <summary>Number of FrameStart events seen; per-frame flags compare against it.</summary>
        internal static int frame;
        internal static bool inFrameStart;

        static InputSystem()
        {
            Keyboard.s_Current = new Keyboard();
            Mouse.s_Current = new Mouse();
            s_Devices.Add(Keyboard.s_Current);
            s_Devices.Add(Mouse.s_Current);
            Engine.FrameStart += OnFrameStart;
        }

        internal static void EnsureInitialized() { }

        /// <summary>Never raised: devices are neither added nor removed in the stand-in.</summary>
        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        /// <summary>
        /// Host hook: presses or releases a keyboard key by its control name ("w", "space", "leftShift", "1", ...).
        /// The key state changes at once; pending rebinds see the press, then every enabled action bound to the key
        /// (directly or through a composite part, by effective path) raises its callbacks.
        /// </summary>
        public static void SetKey(string keyName, bool pressed)
        {
            var key = Keyboard.current[keyName] ?? throw new ArgumentException($"Unknown keyboard key '{keyName}'", nameof(keyName));
            if (key.isPressed == pressed) return;
            key.Set(pressed);
            if (pressed)
                foreach (var op in rebinds.ToArray()) op.OnKeyPressed(key);
            foreach (var action in enabledActions.ToArray())
                if (action.enabled && action.AssetAlive()) action.OnStateChange(key);
        }

        static void OnFrameStart()
        {
            frame++;
            inFrameStart = true;
            try
            {
                float now = Time.unscaledTime;
                foreach (var action in timedActions.ToArray()) action.Tick(now);
                foreach (var op in rebinds.ToArray()) op.Tick(now);
            }
            finally { inFrameStart = false; }
        }

        /// <summary>Finds the control a binding path such as "&lt;Keyboard&gt;/w" or "/Keyboard/w" names, or null.</summary>
        internal static InputControl FindControl(string path)
        {
            if (!InputControlPath.Split(path, out var device, out var control)) return null;
            foreach (var d in s_Devices)
                if (string.Equals(d.layout, device, StringComparison.OrdinalIgnoreCase)) return d.FindChild(control);
            return null;
        }

        internal static void Invoke(Delegate handlers, Action<Delegate> call)
        {
            if (handlers == null) return;
            foreach (var h in handlers.GetInvocationList()) Engine.Safe(() => call(h));
        }
    }

    /// <summary>A flag that is true from the moment it is set until the end of the next frame that starts after it.</summary>
    internal struct FrameFlag
    {
        int stamp;
        bool set;
        public void Set() { set = true; stamp = InputSystem.frame + (InputSystem.inFrameStart ? 0 : 1); }
        public bool value => set && (stamp == InputSystem.frame || stamp == InputSystem.frame + 1);
    }

    public class InputDevice
    {
        internal InputDevice(string layout, string displayName) { this.layout = layout; name = layout; this.displayName = displayName; deviceId = ++s_NextId; }
        static int s_NextId;
        internal readonly string layout;
        public string name { get; }
        public string displayName { get; }
        public int deviceId { get; }
        public bool added => true;
        public bool enabled => true;
        internal virtual InputControl FindChild(string controlName) => null;
        public override string ToString() => $"{layout}:/{name}";
    }

    public class Keyboard : InputDevice
    {
        internal static Keyboard s_Current;
        public static Keyboard current { get { InputSystem.EnsureInitialized(); return s_Current; } }

        readonly Dictionary<string, KeyControl> m_Keys = new(StringComparer.OrdinalIgnoreCase);
        readonly List<KeyControl> m_AllKeys = new();

        internal Keyboard() : base("Keyboard", "Keyboard")
        {
            var names = new List<string>();
            for (char c = 'a'; c <= 'z'; c++) names.Add(c.ToString());
            for (char c = '0'; c <= '9'; c++) names.Add(c.ToString());
            for (int i = 1; i <= 12; i++) names.Add("f" + i);
            for (int i = 0; i <= 9; i++) names.Add("numpad" + i);
            names.AddRange(new[] {
                "space", "enter", "tab", "backquote", "quote", "semicolon", "comma", "period", "slash", "backslash",
                "leftBracket", "rightBracket", "minus", "equals", "leftShift", "rightShift", "leftAlt", "rightAlt",
                "leftCtrl", "rightCtrl", "leftMeta", "rightMeta", "contextMenu", "escape", "leftArrow", "rightArrow",
                "upArrow", "downArrow", "backspace", "pageDown", "pageUp", "home", "end", "insert", "delete",
                "capsLock", "numLock", "printScreen", "scrollLock", "pause", "numpadEnter", "numpadDivide",
                "numpadMultiply", "numpadPlus", "numpadMinus", "numpadPeriod", "numpadEquals" });
            foreach (var n in names)
            {
                var k = new KeyControl(this, n, InputControlPath.KeyDisplayName(n));
                m_Keys[n] = k;
                m_AllKeys.Add(k);
            }
            anyKey = new AnyKeyControl(this);
        }

        /// <summary>The key with this control name ("w", "leftShift", "1", ...), or null.</summary>
        public KeyControl this[string keyName] => keyName != null && m_Keys.TryGetValue(keyName, out var k) ? k : null;
        public IReadOnlyList<KeyControl> allKeys => m_AllKeys;
        public ButtonControl anyKey { get; }

        public KeyControl tabKey => this["tab"];

        internal override InputControl FindChild(string controlName)
            => string.Equals(controlName, "anyKey", StringComparison.OrdinalIgnoreCase) ? anyKey : this[controlName];

        sealed class AnyKeyControl : ButtonControl
        {
            readonly Keyboard m_Keyboard;
            public AnyKeyControl(Keyboard k) : base(k, "anyKey", "Any Key") { m_Keyboard = k; }
            internal override bool pressedState => m_Keyboard.m_AllKeys.Any(k => k.isPressed);
        }
    }

    /// <summary>The mouse: present, but nothing moves or clicks it in the stand-in.</summary>
    public class Mouse : InputDevice
    {
        internal static Mouse s_Current;
        public static Mouse current { get { InputSystem.EnsureInitialized(); return s_Current; } }
        internal Mouse() : base("Mouse", "Mouse")
        {
            position = new Vector2Control(this, "position", "Position");
            delta = new Vector2Control(this, "delta", "Delta");
            scroll = new Vector2Control(this, "scroll", "Scroll");
            leftButton = new ButtonControl(this, "leftButton", "Left Button");
            rightButton = new ButtonControl(this, "rightButton", "Right Button");
            middleButton = new ButtonControl(this, "middleButton", "Middle Button");
        }
        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public Vector2Control scroll { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        internal override InputControl FindChild(string c)
        {
            foreach (InputControl x in new InputControl[] { position, delta, scroll, leftButton, rightButton, middleButton })
                if (string.Equals(x.name, c, StringComparison.OrdinalIgnoreCase)) return x;
            return null;
        }
    }

    /// <summary>No gamepad is attached in the stand-in, so current is always null.</summary>
    public class Gamepad : InputDevice
    {
        internal Gamepad() : base("Gamepad", "Gamepad") { }
        public static Gamepad current => null;
        public static IReadOnlyList<Gamepad> all => Array.Empty<Gamepad>();
        public void SetMotorSpeeds(float lowFrequency, float highFrequency) { }
    }

    /// <summary>No joystick is attached in the stand-in.</summary>
    public class Joystick : InputDevice
    {
        internal Joystick() : base("Joystick", "Joystick") { }
        public static Joystick current => null;
    }

    public static class InputControlPath
    {
        [Flags] public enum HumanReadableStringOptions { None = 0, OmitDevice = 2 }

        /// <summary>"&lt;Keyboard&gt;/w" gives "W [Keyboard]", or "W" with OmitDevice; "&lt;Keyboard&gt;/leftShift" gives "Left Shift".</summary>
        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            if (string.IsNullOrEmpty(path)) return "";
            if (!Split(path, out var device, out var ctl)) return path;
            string text = string.Equals(device, "Keyboard", StringComparison.OrdinalIgnoreCase) ? KeyDisplayName(ctl) : Words(ctl);
            return (options & HumanReadableStringOptions.OmitDevice) != 0 ? text : $"{text} [{device}]";
        }

        internal static bool Split(string path, out string device, out string control)
        {
            device = control = null;
            if (string.IsNullOrEmpty(path)) return false;
            string p = path.Trim();
            if (p.StartsWith("<"))
            {
                int close = p.IndexOf('>');
                if (close < 0) return false;
                device = p.Substring(1, close - 1);
                p = p.Substring(close + 1);
            }
            else if (p.StartsWith("/"))
            {
                int slash = p.IndexOf('/', 1);
                if (slash < 0) { device = p.Substring(1); return false; }
                device = p.Substring(1, slash - 1);
                p = p.Substring(slash);
            }
            else return false;
            if (!p.StartsWith("/") || p.Length < 2) return false;
            control = p.Substring(1);
            return true;
        }

        /// <summary>"&lt;Keyboard&gt;/w" form of a path, for comparisons.</summary>
        internal static string Normalize(string path)
            => Split(path, out var d, out var c) ? $"<{d}>/{c}".ToLowerInvariant() : (path ?? "").Trim().ToLowerInvariant();

        internal static string KeyDisplayName(string key)
        {
            if (key.Length == 1) return key.ToUpperInvariant();
            switch (key)
            {
                case "backquote": return "`";
                case "quote": return "'";
                case "semicolon": return ";";
                case "comma": return ",";
                case "period": return ".";
                case "slash": return "/";
                case "backslash": return "\\";
                case "leftBracket": return "[";
                case "rightBracket": return "]";
                case "minus": return "-";
                case "equals": return "=";
                case "leftCtrl": return "Left Control";
                case "rightCtrl": return "Right Control";
                case "leftMeta": return "Left System";
                case "rightMeta": return "Right System";
                case "numpadPlus": return "Numpad +";
                case "numpadMinus": return "Numpad -";
                case "numpadMultiply": return "Numpad *";
                case "numpadDivide": return "Numpad /";
                case "numpadPeriod": return "Numpad .";
                case "numpadEquals": return "Numpad =";
            }
            if (key.Length > 1 && key[0] == 'f' && char.IsDigit(key[1])) return key.ToUpperInvariant();
            if (key.StartsWith("numpad") && key.Length == 7) return "Numpad " + key[6];
            return Words(key);
        }

        /// <summary>"leftShift" gives "Left Shift".</summary>
        static string Words(string name)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (i == 0) sb.Append(char.ToUpperInvariant(c));
                else if (char.IsUpper(c)) sb.Append(' ').Append(c);
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public abstract class InputControl
    {
        protected InputControl(InputDevice device, string name, string displayName) { this.device = device; this.name = name; this.displayName = displayName; }
        public string name { get; }
        public string displayName { get; }
        public InputDevice device { get; }
        public string path => $"/{device.name}/{name}";
        public abstract object ReadValueAsObject();
        internal abstract float magnitude { get; }
        public override string ToString() => $"{GetType().Name}:{path}";
    }

    public class ButtonControl : InputControl
    {
        internal ButtonControl(InputDevice device, string name, string displayName) : base(device, name, displayName) { }
        bool m_Pressed;
        FrameFlag m_Down, m_Up;
        internal virtual bool pressedState => m_Pressed;
        public bool isPressed => pressedState;
        public bool wasPressedThisFrame => m_Down.value;
        public float ReadValue() => isPressed ? 1f : 0f;
        public override object ReadValueAsObject() => ReadValue();
        internal override float magnitude => ReadValue();
        internal void Set(bool pressed)
        {
            m_Pressed = pressed;
            if (pressed) m_Down.Set(); else m_Up.Set();
        }
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl(Keyboard keyboard, string name, string displayName) : base(keyboard, name, displayName) { }
    }

    public class Vector2Control : InputControl
    {
        internal Vector2Control(InputDevice device, string name, string displayName) : base(device, name, displayName) { }
        internal Vector2 value;
        public Vector2 ReadValue() => value;
        public override object ReadValueAsObject() => value;
        internal override float magnitude => value.magnitude;
    }
}
