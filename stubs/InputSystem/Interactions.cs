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
    }

    /// <summary>Performs on a release within duration seconds of the press (0 = default 0.2 s).</summary>
    public class TapInteraction : IInputInteraction
    {
        public float duration;
    }
}

namespace UnityEngine.InputSystem.Composites { }

namespace UnityEngine.InputSystem.UI { }

namespace UnityEngine.InputSystem.XR.Haptics { }
