// Stand-in for engine namespaces that src imports but takes no type from (rendering pipelines, audio
// mixer, animation rigging, playables, jobs, player loop): each only has to exist, so an internal marker
// class keeps it declared.
namespace UnityEngine.Rendering.Universal { internal static class UniversalNamespaceMarker { } }
namespace UnityEngine.Audio { internal static class AudioNamespaceMarker { } }
namespace UnityEngine.Animations { internal static class AnimationsNamespaceMarker { } }
namespace UnityEngine.Animations.Rigging { internal static class RiggingNamespaceMarker { } }
namespace UnityEngine.Playables { internal static class PlayablesNamespaceMarker { } }
namespace UnityEngine.Jobs { internal static class JobsNamespaceMarker { } }
namespace UnityEngine.PlayerLoop { internal static class PlayerLoopNamespaceMarker { } }
