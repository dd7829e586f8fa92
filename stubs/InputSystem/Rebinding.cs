// Stand-in for the Input System package (UnityEngine.InputSystem): binding overrides, their JSON form, and
// interactive rebinding. A rebinding operation waits for the next key the host presses through InputSystem.SetKey.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            var b = action.m_Bindings[bindingIndex];
            b.overridePath = path;
            action.m_Bindings[bindingIndex] = b;
        }

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex)
        {
            var b = action.m_Bindings[bindingIndex];
            b.overridePath = null;
            b.overrideInteractions = null;
            action.m_Bindings[bindingIndex] = b;
        }

        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            for (int i = 0; i < action.m_Bindings.Count; i++) action.RemoveBindingOverride(i);
        }

        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions)
        {
            foreach (var a in actions.ToArray()) a.RemoveAllBindingOverrides();
        }

        /// <summary>{"bindings":[{"action":"Map/Action","id":"...","path":"&lt;Keyboard&gt;/t","interactions":"","processors":""}]}</summary>
        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions) => SaveOverrides(actions);

        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            if (removeExisting) actions.RemoveAllBindingOverrides();
            LoadOverrides(actions, json);
        }

        static string SaveOverrides(IEnumerable<InputAction> actions)
        {
            var list = new List<OverrideEntry>();
            foreach (var a in actions)
                foreach (var b in a.bindings)
                    if (b.hasOverrides)
                        list.Add(new OverrideEntry { action = a.ToString(), id = b.id.ToString(), path = b.overridePath ?? "", interactions = b.overrideInteractions ?? "", processors = "" });
            return JsonSerializer.Serialize(new OverrideFile { bindings = list }, new JsonSerializerOptions { IncludeFields = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        static void LoadOverrides(IEnumerable<InputAction> actions, string json)
        {
            if (string.IsNullOrEmpty(json)) return;
            var file = JsonSerializer.Deserialize<OverrideFile>(json, new JsonSerializerOptions { IncludeFields = true });
            if (file?.bindings == null) return;
            var all = actions.ToArray();
            foreach (var entry in file.bindings)
            {
                if (!Guid.TryParse(entry.id, out var id)) continue;
                foreach (var a in all)
                    for (int i = 0; i < a.m_Bindings.Count; i++)
                    {
                        if (a.m_Bindings[i].id != id) continue;
                        var b = a.m_Bindings[i];
                        b.overridePath = entry.path;
                        if (!string.IsNullOrEmpty(entry.interactions)) b.overrideInteractions = entry.interactions;
                        a.m_Bindings[i] = b;
                    }
            }
        }

        class OverrideFile { public List<OverrideEntry> bindings; }
        class OverrideEntry { public string action, id, path, interactions, processors; }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            var op = new RebindingOperation().WithAction(action);
            if (bindingIndex >= 0) op.WithTargetBinding(bindingIndex);
            return op;
        }

        /// <summary>
        /// Waits, once started, for a key press fed through InputSystem.SetKey. Canceling paths cancel; excluded paths
        /// and keys of an unsuitable control type are ignored; the first suitable key becomes the binding's
        /// overridePath, after the OnMatchWaitForAnother delay (counted in unscaled time at frame starts).
        /// </summary>
        public sealed class RebindingOperation : IDisposable
        {
            InputAction m_Action;
            int m_BindingIndex = -1;
            string m_BindingGroup, m_ExpectedType;
            readonly List<string> m_Excluded = new(), m_Canceling = new();
            float m_WaitForAnother, m_Magnitude = -1f, m_MatchTime;
            Action<RebindingOperation> m_OnComplete, m_OnCancel;
            InputControl m_Candidate;

            public InputAction action => m_Action;
            public bool started { get; private set; }
            public bool completed { get; private set; }
            public bool canceled { get; private set; }

            public RebindingOperation WithAction(InputAction action) { m_Action = action; return this; }
            public RebindingOperation WithTargetBinding(int bindingIndex) { m_BindingIndex = bindingIndex; return this; }
            public RebindingOperation WithControlsExcluding(string path) { m_Excluded.Add(path); return this; }
            public RebindingOperation WithCancelingThrough(string binding) { m_Canceling.Add(binding); return this; }
            public RebindingOperation OnMatchWaitForAnother(float seconds) { m_WaitForAnother = seconds; return this; }
            public RebindingOperation WithMagnitudeHavingToBeGreaterThan(float magnitude) { m_Magnitude = magnitude; return this; }
            public RebindingOperation WithExpectedControlType(string controlType) { m_ExpectedType = controlType; return this; }
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { m_OnComplete = callback; return this; }
            public RebindingOperation OnCancel(Action<RebindingOperation> callback) { m_OnCancel = callback; return this; }

            public RebindingOperation Start()
            {
                if (started) return this;
                if (m_Action == null) throw new InvalidOperationException("Must set action to rebind");
                if (m_Action.enabled) throw new InvalidOperationException($"Cannot rebind action '{m_Action}' while it is enabled");
                started = true; completed = canceled = false; m_Candidate = null;
                InputSystem.rebinds.Add(this);
                return this;
            }

            public void Cancel()
            {
                if (!started) return;
                Stop();
                canceled = true;
                InputSystem.Invoke(m_OnCancel, h => ((Action<RebindingOperation>)h)(this));
            }

            public void Complete()
            {
                if (!started) return;
                if (m_Candidate != null) m_Action.ApplyBindingOverride(TargetIndex(), $"<{m_Candidate.device.layout}>/{m_Candidate.name}");
                Stop();
                completed = true;
                InputSystem.Invoke(m_OnComplete, h => ((Action<RebindingOperation>)h)(this));
            }

            public void Dispose()
            {
                Stop();
                m_OnComplete = m_OnCancel = null;
            }

            void Stop() { started = false; InputSystem.rebinds.Remove(this); }

            int TargetIndex()
            {
                if (m_BindingIndex >= 0) return m_BindingIndex;
                for (int i = 0; i < m_Action.bindings.Count; i++)
                {
                    var b = m_Action.bindings[i];
                    if (b.isComposite) continue;
                    if (m_BindingGroup == null || InputBinding.InGroup(b.groups, m_BindingGroup)) return i;
                }
                return 0;
            }

            internal void OnKeyPressed(KeyControl key)
            {
                if (!started) return;
                string path = InputControlPath.Normalize($"<{key.device.layout}>/{key.name}");
                if (m_Canceling.Any(c => InputControlPath.Normalize(c) == path)) { Cancel(); return; }
                if (m_Candidate != null) return;
                foreach (var ex in m_Excluded)
                {
                    string e = InputControlPath.Normalize(ex);
                    if (path == e || path.StartsWith(e.TrimEnd('/') + "/")) return;
                }
                if (m_Magnitude >= 0f && key.magnitude <= m_Magnitude) return;
                if (!string.IsNullOrEmpty(m_ExpectedType) && !new[] { "button", "key", "axis", "analog" }.Contains(m_ExpectedType.ToLowerInvariant())) return;
                m_Candidate = key;
                m_MatchTime = Time.unscaledTime;
                if (m_WaitForAnother <= 0f) Complete();
            }

            internal void Tick(float now)
            {
                if (started && m_Candidate != null && now - m_MatchTime >= m_WaitForAnother - 1e-4f) Complete();
            }
        }
    }
}
