// Stand-in for the Cinemachine package: src imports Cinemachine and Cinemachine.Utility but uses no type
// from them, so each namespace only has to exist (an internal marker class keeps it declared).
namespace Cinemachine
{
    internal static class CinemachineNamespaceMarker { }
}

namespace Cinemachine.Utility
{
    internal static class CinemachineUtilityNamespaceMarker { }
}
