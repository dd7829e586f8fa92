// Stand-in for the Input System package (UnityEngine.InputSystem): actions, action maps, action assets, bindings
// and the setup API that builds them in code. Actions read the device state through their effective binding paths
// (override if set), combine "1DAxis" and "2DVector" composites, and raise started/performed/canceled the way the
// package does for Button, Value and PassThrough actions and for the hold and tap interactions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Interactions;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        InputBinding? bindingMask { get; set; }
        IReadOnlyList<InputDevice> devices { get; set; }
        IReadOnlyList<InputControlScheme> controlSchemes { get; }
        bool Contains(InputAction action);
        void Enable();
        void Disable();
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
        IEnumerable<InputBinding> bindings { get; }
        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
        int FindBinding(InputBinding bindingMask, out InputAction action);
    }

    public struct InputBinding
    {
        public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null, string name = null)
        {
            this = default;
            this.path = path; this.action = action; this.groups = groups; this.processors = processors;
            this.interactions = interactions; this.name = name;
        }
        public string name { get; set; }
        public Guid id { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string interactions { get; set; }
        public string overrideInteractions { get; set; }
        public string processors { get; set; }
        public string groups { get; set; }
        /// <summary>Name of the action the binding belongs to.</summary>
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
        public string effectivePath => overridePath ?? path;
        public string effectiveInteractions => overrideInteractions ?? interactions;
        public bool hasOverrides => overridePath != null || overrideInteractions != null;

        /// <summary>Mask test: every field set on this binding must match the other one.</summary>
        internal bool Matches(InputBinding b)
        {
            if (id != Guid.Empty && id != b.id) return false;
            if (path != null && !string.Equals(InputControlPath.Normalize(path), InputControlPath.Normalize(b.effectivePath))) return false;
            if (name != null && !string.Equals(name, b.name, StringComparison.OrdinalIgnoreCase)) return false;
            if (action != null && !string.Equals(action, b.action, StringComparison.OrdinalIgnoreCase)) return false;
            if (groups != null && !InGroup(b.groups, groups)) return false;
            return true;
        }
        internal static bool InGroup(string bindingGroups, string group)
            => !string.IsNullOrEmpty(bindingGroups) && bindingGroups.Split(';').Any(g => string.Equals(g.Trim(), group, StringComparison.OrdinalIgnoreCase));

        public override string ToString() => $"{action}:{effectivePath}{(string.IsNullOrEmpty(groups) ? "" : $" [{groups}]")}";
    }

    public struct InputControlScheme
    {
        public InputControlScheme(string name, IEnumerable<DeviceRequirement> devices = null, string bindingGroup = null)
        {
            this.name = name;
            this.bindingGroup = string.IsNullOrEmpty(bindingGroup) ? name : bindingGroup;
            deviceRequirements = devices?.ToArray() ?? Array.Empty<DeviceRequirement>();
        }
        public string name { get; }
        public string bindingGroup { get; set; }
        public IReadOnlyList<DeviceRequirement> deviceRequirements { get; internal set; }
        public override string ToString() => name;

        public struct DeviceRequirement
        {
            public string controlPath { get; set; }
        }
    }

    /// <summary>The value an action or binding currently produces: a float, or a Vector2 for 2D composites and Vector2 controls.</summary>
    internal struct ActionValue : IEquatable<ActionValue>
    {
        public bool isVector;
        public Vector2 v;
        public float magnitude => isVector ? v.magnitude : Math.Abs(v.x);
        public static ActionValue Float(float f) => new() { v = new Vector2(f, 0f) };
        public static ActionValue Vector(Vector2 vec) => new() { isVector = true, v = vec };
        public static ActionValue Of(InputControl c) => c switch
        {
            Vector2Control v2 => Vector(v2.ReadValue()),
            ButtonControl b => Float(b.ReadValue()),
            _ => default,
        };
        public bool Equals(ActionValue o) => isVector == o.isVector && v.x == o.v.x && v.y == o.v.y;
        public object Boxed => isVector ? v : (object)v.x;

        public TValue As<TValue>(InputAction action) where TValue : struct
        {
            if (magnitude == 0f) return default;
            if (typeof(TValue) == typeof(float) && !isVector) return (TValue)(object)v.x;
            if (typeof(TValue) == typeof(double) && !isVector) return (TValue)(object)(double)v.x;
            if (typeof(TValue) == typeof(Vector2) && isVector) return (TValue)(object)v;
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from action '{action}' (its control gives '{(isVector ? "Vector2" : "Single")}')");
        }
    }

    public sealed class InputAction : IDisposable
    {
        internal const float PressPoint = 0.5f;
        const float DefaultHoldTime = 0.4f, DefaultTapTime = 0.2f;

        internal readonly List<InputBinding> m_Bindings = new();
        ActionValue m_Value;
        FrameFlag m_Pressed, m_Released, m_Performed;
        List<IInputInteraction> m_Interactions;
        IInputInteraction m_PerformedBy;
        float m_PressTime;
        double m_StartTime;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            InputSystem.EnsureInitialized();
            this.name = name;
            this.type = type;
            this.interactions = interactions;
            this.processors = processors;
            this.expectedControlType = expectedControlType;
            id = Guid.NewGuid();
            if (binding != null) this.AddBinding(binding);
        }

        public string name { get; }
        public InputActionType type { get; }
        public Guid id { get; internal set; }
        public string interactions { get; }
        public string processors { get; }
        public string expectedControlType { get; set; }
        public InputActionMap actionMap { get; internal set; }
        public IReadOnlyList<InputBinding> bindings => m_Bindings;
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public InputControl activeControl { get; private set; }
        public bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
            m_Value = Evaluate(out var c, out _);
            activeControl = c;
            if (type == InputActionType.Value && m_Value.magnitude > 0f) phase = InputActionPhase.Performed;
            InputSystem.enabledActions.Add(this);
        }

        /// <summary>Disabling an action that is in progress cancels it first, as the package does.</summary>
        public void Disable()
        {
            if (!enabled) return;
            if (inProgress) Fire(InputActionPhase.Canceled, activeControl, m_PerformedBy ?? m_Interactions?.FirstOrDefault());
            enabled = false;
            phase = InputActionPhase.Disabled;
            m_Value = default;
            activeControl = null;
            InputSystem.enabledActions.Remove(this);
            InputSystem.timedActions.Remove(this);
        }

        public void Dispose() => Disable();

        public TValue ReadValue<TValue>() where TValue : struct
            => enabled ? Evaluate(out _, out _).As<TValue>(this) : default;
        public bool IsPressed() => enabled && Evaluate(out _, out _).magnitude >= PressPoint;

        public override string ToString() => actionMap != null ? $"{actionMap.name}/{name}" : name ?? "<Unnamed>";

        // ---- evaluation ----

        /// <summary>The strongest value among the bindings that pass the binding mask, with its control and binding index.</summary>
        internal ActionValue Evaluate(out InputControl control, out int bindingIndex)
        {
            ActionValue best = default;
            control = null; bindingIndex = -1;
            var mask = actionMap?.bindingMask ?? actionMap?.asset?.bindingMask;
            for (int i = 0; i < m_Bindings.Count; i++)
            {
                var b = m_Bindings[i];
                if (b.isPartOfComposite) continue;
                ActionValue v; InputControl c;
                if (b.isComposite) v = EvaluateComposite(i, mask, out c);
                else
                {
                    if (mask.HasValue && !mask.Value.Matches(b)) continue;
                    c = InputSystem.FindControl(b.effectivePath);
                    v = ActionValue.Of(c);
                }
                if (bindingIndex < 0 || v.magnitude > best.magnitude) { best = v; control = v.magnitude > 0f ? c : null; bindingIndex = i; }
            }
            return best;
        }

        ActionValue EvaluateComposite(int header, InputBinding? mask, out InputControl control)
        {
            control = null;
            string kind = (m_Bindings[header].effectivePath ?? "").Split('(')[0].Trim().ToLowerInvariant();
            float neg = 0, pos = 0, up = 0, down = 0, left = 0, right = 0, modifier = 0, button = 0;
            for (int j = header + 1; j < m_Bindings.Count && m_Bindings[j].isPartOfComposite; j++)
            {
                var part = m_Bindings[j];
                if (mask.HasValue && !mask.Value.Matches(part)) continue;
                var c = InputSystem.FindControl(part.effectivePath);
                float m = c?.magnitude ?? 0f;
                if (m > 0f && control == null) control = c;
                switch ((part.name ?? "").ToLowerInvariant())
                {
                    case "negative": neg = Math.Max(neg, m); break;
                    case "positive": pos = Math.Max(pos, m); break;
                    case "up": up = Math.Max(up, m); break;
                    case "down": down = Math.Max(down, m); break;
                    case "left": left = Math.Max(left, m); break;
                    case "right": right = Math.Max(right, m); break;
                    case "modifier": modifier = Math.Max(modifier, m); break;
                    case "binding": case "button": button = Math.Max(button, m); break;
                }
            }
            switch (kind)
            {
                case "1daxis": case "axis":
                    return ActionValue.Float(pos - neg);
                case "2dvector": case "dpad":
                    var v = new Vector2(right - left, up - down);
                    return ActionValue.Vector(v.magnitude > 1e-5f ? v.normalized : Vector2.zero);
                case "buttonwithonemodifier": case "onemodifier":
                    return ActionValue.Float(modifier >= PressPoint ? button : 0f);
                default:
                    return default;
            }
        }

        // ---- state changes ----

        /// <summary>Actions of a destroyed asset stop, as destroying the asset disables them in the package.</summary>
        internal bool AssetAlive()
        {
            var asset = actionMap?.asset;
            if (asset is null || asset) return true;
            Disable();
            return false;
        }

        internal void OnStateChange(InputControl changed)
        {
            var now = Evaluate(out var ctl, out int bindingIndex);
            var old = m_Value;
            if (now.Equals(old)) return;
            m_Value = now;
            activeControl = ctl ?? changed;
            bool wasActuated = old.magnitude >= PressPoint, isActuated = now.magnitude >= PressPoint;
            if (!wasActuated && isActuated) m_Pressed.Set();
            if (wasActuated && !isActuated) m_Released.Set();

            if (!wasActuated && isActuated) m_Interactions = ParseInteractions(bindingIndex);
            if (m_Interactions != null)
            {
                if (!wasActuated && isActuated) BeginInteraction(changed);
                else if (wasActuated && !isActuated) EndInteraction(changed);
                return;
            }

            switch (type)
            {
                case InputActionType.Button:
                    if (!wasActuated && isActuated)
                    {
                        Fire(InputActionPhase.Started, changed, null);
                        if (enabled) Fire(InputActionPhase.Performed, changed, null);
                    }
                    else if (wasActuated && !isActuated && inProgress) Fire(InputActionPhase.Canceled, changed, null);
                    break;
                case InputActionType.Value:
                    if (now.magnitude > 0f)
                    {
                        if (phase == InputActionPhase.Waiting) Fire(InputActionPhase.Started, changed, null);
                        if (enabled) Fire(InputActionPhase.Performed, changed, null);
                    }
                    else if (inProgress) Fire(InputActionPhase.Canceled, changed, null);
                    break;
                case InputActionType.PassThrough:
                    Fire(InputActionPhase.Performed, changed, null);
                    break;
            }
        }

        /// <summary>Hold and tap interactions of the actuated binding (or of the action); null when only the default press applies.</summary>
        List<IInputInteraction> ParseInteractions(int bindingIndex)
        {
            string text = null;
            if (bindingIndex >= 0) text = m_Bindings[bindingIndex].effectiveInteractions;
            if (string.IsNullOrEmpty(text)) text = interactions;
            if (string.IsNullOrEmpty(text)) return null;
            var list = new List<IInputInteraction>();
            foreach (var raw in text.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string entry = raw.Trim();
                string kind = entry.Split('(')[0].Trim().ToLowerInvariant();
                float duration = 0f;
                int open = entry.IndexOf('(');
                if (open >= 0)
                    foreach (var p in entry.Substring(open + 1).TrimEnd(')').Split(','))
                    {
                        var kv = p.Split('=');
                        if (kv.Length == 2 && kv[0].Trim() == "duration")
                            float.TryParse(kv[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out duration);
                    }
                if (kind == "hold") list.Add(new HoldInteraction { duration = duration });
                else if (kind == "tap") list.Add(new TapInteraction { duration = duration });
            }
            return list.Count > 0 ? list : null;
        }

        T Find<T>() where T : class, IInputInteraction => m_Interactions?.OfType<T>().FirstOrDefault();
        static float HoldTime(HoldInteraction h) => h.duration > 0f ? h.duration : DefaultHoldTime;
        static float TapTime(TapInteraction t) => t.duration > 0f ? t.duration : DefaultTapTime;

        void BeginInteraction(InputControl c)
        {
            m_PressTime = Time.unscaledTime;
            m_PerformedBy = null;
            Fire(InputActionPhase.Started, c, m_Interactions[0]);
            InputSystem.timedActions.Add(this);
        }

        void EndInteraction(InputControl c)
        {
            InputSystem.timedActions.Remove(this);
            var tap = Find<TapInteraction>();
            if (phase == InputActionPhase.Started)
            {
                if (tap != null && Time.unscaledTime - m_PressTime <= TapTime(tap))
                {
                    Fire(InputActionPhase.Performed, c, tap);
                    if (enabled) phase = InputActionPhase.Waiting;
                }
                else Fire(InputActionPhase.Canceled, c, (IInputInteraction)Find<HoldInteraction>() ?? m_Interactions[0]);
            }
            else if (phase == InputActionPhase.Performed) Fire(InputActionPhase.Canceled, c, m_PerformedBy);
        }

        /// <summary>Called at each frame start while a hold or tap is being timed.</summary>
        internal void Tick(float now)
        {
            if (!enabled || phase != InputActionPhase.Started || m_Interactions == null) { InputSystem.timedActions.Remove(this); return; }
            var hold = Find<HoldInteraction>();
            var tap = Find<TapInteraction>();
            if (hold != null && now - m_PressTime >= HoldTime(hold) - 1e-4f)
            {
                InputSystem.timedActions.Remove(this);
                m_PerformedBy = hold;
                Fire(InputActionPhase.Performed, activeControl, hold);
            }
            else if (hold == null && tap != null && now - m_PressTime > TapTime(tap))
            {
                InputSystem.timedActions.Remove(this);
                Fire(InputActionPhase.Canceled, activeControl, tap);
            }
        }

        void Fire(InputActionPhase p, InputControl control, IInputInteraction interaction)
        {
            phase = p;
            double now = Time.unscaledTime;
            if (p == InputActionPhase.Started) m_StartTime = now;
            if (p == InputActionPhase.Performed) m_Performed.Set();
            var ctx = new CallbackContext(this, p, interaction, control, m_Value, now, m_StartTime);
            var handlers = p switch
            {
                InputActionPhase.Started => (Delegate)started,
                InputActionPhase.Performed => performed,
                _ => canceled,
            };
            InputSystem.Invoke(handlers, h => ((Action<CallbackContext>)h)(ctx));
            if (p == InputActionPhase.Canceled)
            {
                m_PerformedBy = null;
                if (enabled) phase = InputActionPhase.Waiting;
            }
        }

        public struct CallbackContext
        {
            readonly InputAction m_Action;
            readonly InputActionPhase m_Phase;
            readonly IInputInteraction m_Interaction;
            readonly InputControl m_Control;
            readonly ActionValue m_Value;
            readonly double m_Time, m_StartTime;

            internal CallbackContext(InputAction action, InputActionPhase phase, IInputInteraction interaction, InputControl control, ActionValue value, double time, double startTime)
            {
                m_Action = action; m_Phase = phase; m_Interaction = interaction; m_Control = control;
                m_Value = value; m_Time = time; m_StartTime = startTime;
            }

            public InputAction action => m_Action;
            public bool started => m_Phase == InputActionPhase.Started;
            public bool performed => m_Phase == InputActionPhase.Performed;
            public IInputInteraction interaction => m_Interaction;
            public InputControl control => m_Control;
            public double time => m_Time;
            public TValue ReadValue<TValue>() where TValue : struct => m_Value.As<TValue>(m_Action);
            public override string ToString() => $"{{ action={m_Action} phase={m_Phase} time={m_Time} control={m_Control} value={m_Value.Boxed} interaction={m_Interaction} }}";
        }
    }

    public sealed class InputActionMap : IInputActionCollection2, IDisposable
    {
        internal readonly List<InputAction> m_Actions = new();

        public InputActionMap(string name = null) { InputSystem.EnsureInitialized(); this.name = name; id = Guid.NewGuid(); }

        public string name { get; }
        public Guid id { get; internal set; }
        public InputActionAsset asset { get; internal set; }
        public IReadOnlyList<InputAction> actions => m_Actions;
        public IEnumerable<InputBinding> bindings => m_Actions.SelectMany(a => a.bindings);
        public bool enabled => m_Actions.Any(a => a.enabled);
        public InputBinding? bindingMask { get; set; }
        public IReadOnlyList<InputDevice> devices { get; set; }
        public IReadOnlyList<InputControlScheme> controlSchemes => asset != null ? asset.controlSchemes : Array.Empty<InputControlScheme>();

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var found = m_Actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase))
                ?? m_Actions.FirstOrDefault(a => IdMatches(a.id, actionNameOrId));
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            return found;
        }

        internal static bool IdMatches(Guid id, string text) => Guid.TryParse(text?.Trim('{', '}'), out var g) && g == id;

        public int FindBinding(InputBinding mask, out InputAction action)
        {
            int index = 0;
            foreach (var a in m_Actions)
                foreach (var b in a.bindings)
                {
                    if (mask.Matches(b)) { action = a; return index; }
                    index++;
                }
            action = null;
            return -1;
        }

        public void Enable() { foreach (var a in m_Actions.ToArray()) a.Enable(); }
        public void Disable() { foreach (var a in m_Actions.ToArray()) a.Disable(); }
        public void Dispose() => Disable();
        public bool Contains(InputAction action) => action != null && action.actionMap == this;
        public IEnumerator<InputAction> GetEnumerator() => m_Actions.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => asset != null ? $"{asset.name}:{name}" : name ?? "<Unnamed Action Map>";
    }

    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        internal readonly List<InputActionMap> m_Maps = new();
        internal readonly List<InputControlScheme> m_Schemes = new();

        public IReadOnlyList<InputControlScheme> controlSchemes => m_Schemes;
        public IEnumerable<InputBinding> bindings => m_Maps.SelectMany(m => m.bindings);
        public bool enabled => m_Maps.Any(m => m.enabled);
        public InputBinding? bindingMask { get; set; }
        public IReadOnlyList<InputDevice> devices { get; set; }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var found = m_Maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase))
                ?? m_Maps.FirstOrDefault(m => InputActionMap.IdMatches(m.id, nameOrId));
            if (found == null && throwIfNotFound) throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{this.name}'", nameof(nameOrId));
            return found;
        }

        /// <summary>"Map/Action", a bare action name (first map that has it) or an action id.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction found = null;
            if (actionNameOrId != null)
            {
                int slash = actionNameOrId.IndexOf('/');
                if (slash > 0)
                    found = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
                if (found == null)
                    foreach (var m in m_Maps) if ((found = m.FindAction(actionNameOrId)) != null) break;
            }
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{this.name}'", nameof(actionNameOrId));
            return found;
        }

        public int FindControlSchemeIndex(string name) => m_Schemes.FindIndex(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));

        public int FindBinding(InputBinding mask, out InputAction action)
        {
            int offset = 0;
            foreach (var m in m_Maps)
            {
                int i = m.FindBinding(mask, out action);
                if (i >= 0) return offset + i;
                offset += m.bindings.Count();
            }
            action = null;
            return -1;
        }

        public void Enable() { foreach (var m in m_Maps) m.Enable(); }
        public void Disable() { foreach (var m in m_Maps) m.Disable(); }
        public bool Contains(InputAction action) => action?.actionMap != null && action.actionMap.asset == this;
        public IEnumerator<InputAction> GetEnumerator() => m_Maps.SelectMany(m => m.actions).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Building maps, actions, bindings and control schemes in code.</summary>
    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            if (asset.FindActionMap(name) != null) throw new InvalidOperationException($"An action map called '{name}' already exists in '{asset.name}'");
            var map = new InputActionMap(name) { asset = asset, id = StableId(asset.name + "/" + name) };
            asset.m_Maps.Add(map);
            return map;
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = InputActionType.Value, string binding = null,
            string interactions = null, string processors = null, string groups = null, string expectedControlType = null)
        {
            if (map.FindAction(name) != null) throw new InvalidOperationException($"Cannot add action '{name}' twice to '{map}'");
            var action = new InputAction(name, type, null, interactions, processors, expectedControlType) { actionMap = map, id = StableId(map.name + "/" + name) };
            map.m_Actions.Add(action);
            if (binding != null) action.AddBinding(binding, groups: groups);
            return action;
        }

        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null, string processors = null, string groups = null)
            => new(action, Add(action, new InputBinding(path, action.name, groups, processors, interactions)));

        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite, string interactions = null, string processors = null)
        {
            string kind = composite.Split('(')[0];
            int index = Add(action, new InputBinding(composite, action.name, null, processors, interactions, kind) { isComposite = true });
            return new CompositeSyntax(action, index);
        }

        public static ControlSchemeSyntax AddControlScheme(this InputActionAsset asset, string name)
        {
            asset.m_Schemes.Add(new InputControlScheme(name));
            return new ControlSchemeSyntax(asset, asset.m_Schemes.Count - 1);
        }

        static int Add(InputAction action, InputBinding binding)
        {
            binding.id = StableId($"{action.actionMap?.name}/{action.name}#{action.m_Bindings.Count}");
            action.m_Bindings.Add(binding);
            return action.m_Bindings.Count - 1;
        }

        /// <summary>Ids derived from names, so two copies built the same way share ids (and saved overrides).</summary>
        internal static Guid StableId(string text) => new(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text ?? "")));

        public struct BindingSyntax
        {
            readonly InputAction m_Action;
            internal BindingSyntax(InputAction action, int index) { m_Action = action; bindingIndex = index; }
            public int bindingIndex { get; }
        }

        public struct CompositeSyntax
        {
            readonly InputAction m_Action;
            readonly int m_Index;
            internal CompositeSyntax(InputAction action, int index) { m_Action = action; m_Index = index; }
            /// <summary>Adds a part ("negative", "positive", "up", "down", "left", "right", ...) to the composite.</summary>
            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null)
            {
                int at = m_Index + 1;
                while (at < m_Action.m_Bindings.Count && m_Action.m_Bindings[at].isPartOfComposite) at++;
                if (at != m_Action.m_Bindings.Count) throw new InvalidOperationException("Composite parts must be added right after their composite");
                Add(m_Action, new InputBinding(binding, m_Action.name, groups, processors, null, name) { isPartOfComposite = true });
                return this;
            }
        }

        public struct ControlSchemeSyntax
        {
            readonly InputActionAsset m_Asset;
            readonly int m_Index;
            internal ControlSchemeSyntax(InputActionAsset asset, int index) { m_Asset = asset; m_Index = index; }
            public ControlSchemeSyntax WithBindingGroup(string bindingGroup)
            {
                var s = m_Asset.m_Schemes[m_Index]; s.bindingGroup = bindingGroup; m_Asset.m_Schemes[m_Index] = s; return this;
            }
            public ControlSchemeSyntax WithRequiredDevice(string controlPath)
            {
                var s = m_Asset.m_Schemes[m_Index];
                s.deviceRequirements = s.deviceRequirements.Append(new InputControlScheme.DeviceRequirement { controlPath = controlPath }).ToArray();
                m_Asset.m_Schemes[m_Index] = s;
                return this;
            }
        }
    }
}
