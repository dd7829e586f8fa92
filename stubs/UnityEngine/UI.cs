// Stand-in for the engine's UI packages (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI):
// plain classes holding their state, no rendering. Listeners added in code are called in order;
// value controls fire onValueChanged only when their value really changes.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new();
        public void RemoveAllListeners() => calls.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) => system = eventSystem;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>Holds the selected object. current is the first enabled EventSystem (set when it is enabled).</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new();
        GameObject selected;

        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
            set { if (value == null) return; systems.Remove(value); systems.Insert(0, value); }
        }

        public GameObject currentSelectedGameObject => selected;

        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;

        void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        void OnDisable() => systems.Remove(this);
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        /// <summary>The object's RectTransform (null if the object was made with a plain Transform).</summary>
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string textField = "";
        public virtual string text { get => textField; set => textField = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple }
        public Sprite sprite { get; set; }
        public Type type { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual bool IsInteractable() => interactable;
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent click = new();
        public ButtonClickedEvent onClick { get => click; set => click = value; }

        void Press() { if (IsActive() && IsInteractable()) click.Invoke(); }
        /// <summary>A left click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new();
        bool on;

        /// <summary>Setting a different value fires onValueChanged.</summary>
        public bool isOn { get => on; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool notify)
        {
            if (on == value) return;
            on = value;
            if (notify) onValueChanged.Invoke(on);
        }

        void Flip() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Flip(); }
        public virtual void OnSubmit(BaseEventData eventData) => Flip();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float min, max = 1f, val;
        bool whole;
        SliderEvent changed = new();

        public SliderEvent onValueChanged { get => changed; set => changed = value; }
        public float minValue { get => min; set { if (min == value) return; min = value; Set(val, true); } }
        public float maxValue { get => max; set { if (max == value) return; max = value; Set(val, true); } }
        public bool wholeNumbers { get => whole; set { if (whole == value) return; whole = value; Set(val, true); } }

        /// <summary>Clamped to [minValue, maxValue] (rounded when wholeNumbers); a change fires onValueChanged.</summary>
        public virtual float value { get => whole ? (float)Math.Round(val) : val; set => Set(value, true); }
        public float normalizedValue
        {
            get => Math.Abs(max - min) < 1e-6f ? 0f : Math.Clamp((value - min) / (max - min), 0f, 1f);
            set => this.value = min + (max - min) * Math.Clamp(value, 0f, 1f);
        }

        float Clamp(float v)
        {
            float lo = Math.Min(min, max), hi = Math.Max(min, max);
            v = Math.Clamp(v, lo, hi);
            return whole ? (float)Math.Round(v) : v;
        }
        protected virtual void Set(float input, bool sendCallback)
        {
            float nv = Clamp(input);
            if (val == nv) return;
            val = nv;
            if (sendCallback) changed.Invoke(nv);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float val;
        ScrollEvent changed = new();
        public float size { get; set; } = 0.2f;
        public int numberOfSteps { get; set; }

        /// <summary>Kept in [0, 1] (snapped to steps when numberOfSteps > 1); a change fires onValueChanged.</summary>
        public float value
        {
            get => numberOfSteps > 1 ? (float)Math.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1) : val;
            set => Set(value, true);
        }
        void Set(float input, bool notify)
        {
            float before = value;
            val = Math.Clamp(input, 0f, 1f);
            if (notify && value != before) changed.Invoke(value);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) => this.text = text;
            public string text { get; set; }
        }

        List<OptionData> opts = new();
        int val;
        DropdownEvent changed = new();

        public List<OptionData> options { get => opts; set => opts = value ?? new List<OptionData>(); }
        public DropdownEvent onValueChanged { get => changed; set => changed = value; }

        /// <summary>Clamped to the options; a change fires onValueChanged. Ignored while there are no options.</summary>
        public int value { get => val; set => Set(value, true); }
        void Set(int input, bool notify)
        {
            if (input == val || opts.Count == 0) return;
            val = Math.Clamp(input, 0, opts.Count - 1);
            if (notify) changed.Invoke(val);
        }

        /// <summary>No caption is shown in the stand-in.</summary>
        public void RefreshShownValue() { }
        public void AddOptions(List<string> options) { foreach (var o in options) opts.Add(new OptionData(o)); }
        public void ClearOptions() { opts.Clear(); val = 0; }
    }
}
