// Stand-in for the Input System package: interaction types, plus placeholders for the Composites, UI and
// XR.Haptics namespaces that src imports. The timing of hold and tap is done by InputAction (Actions.cs); these
// classes only carry their parameters and tell callbacks which interaction fired (ctx.interaction).
namespace UnityEngine.InputSystem
{
    public interface IInputInteraction { }
}

namespace UnityEngine.InputSystem.Interactions
{
    /// <summary>Performs once the control has been held for duration seconds (0 = default 0.4 s); release cancels.</summary>
    public class HoldInteraction : IInputInteraction
    {
        public float duration;
        public float pressPoint;
    }

    /// <summary>Performs on a release within duration seconds of the press (0 = default 0.2 s).</summary>
    public class TapInteraction : IInputInteraction
    {
        public float duration;
        public float pressPoint;
    }

    /// <summary>Plain press behaviour, the same as having no interaction.</summary>
    public class PressInteraction : IInputInteraction
    {
        public float pressPoint;
    }
}

namespace UnityEngine.InputSystem.Composites
{
    /// <summary>"1DAxis" composite: parts "negative" and "positive"; the value is positive minus negative.</summary>
    public class AxisComposite { }

    /// <summary>"2DVector" composite: parts "up", "down", "left", "right"; the value is normalized.</summary>
    public class Vector2Composite { }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>Placeholder for the UI input module; UI navigation is not simulated.</summary>
    public class InputSystemUIInputModule : MonoBehaviour { }
}

namespace UnityEngine.InputSystem.XR.Haptics
{
    /// <summary>Placeholder; no XR device is attached.</summary>
    public struct HapticCapabilities
    {
        public uint numChannels;
    }
}
