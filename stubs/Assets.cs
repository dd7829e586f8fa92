// Stand-ins for third-party assets src names: the Malbers animal AI (walks its object to its Target),
// the pre-trip-inspection item tag (Saware.PTI), the wheel effects type (VehicleFX), and placeholders for
// the namespaces src only imports (FinalIK, HUD navigation, Ricimi, ArabicSupport, SA cross-platform UI,
// BOGE EZdoc RPG, UI.Dashboard). Own code, written from how src uses them.
using UnityEngine;

namespace MalbersAnimations.Controller.AI
{
    /// <summary>Walks the animal it drives, its root object (horizontally, keeping its height), toward Target and faces the way it walks.</summary>
    public class MAnimalAIControl : MonoBehaviour
    {
        public float walkSpeed = 1.4f;
        public float stoppingDistance = 0.5f;

        public Transform Target { get; set; }

        void Update()
        {
            if (Target == null) return;
            Transform animal = transform.root;
            Vector3 to = Target.position - animal.position;
            to.y = 0f;
            float distance = to.magnitude;
            if (distance <= stoppingDistance) return;
            Vector3 dir = to / distance;
            animal.position = animal.position + dir * Mathf.Min(walkSpeed * Time.deltaTime, distance - stoppingDistance);
            animal.rotation = Quaternion.LookRotation(dir);
        }
    }
}

namespace Saware.PTI
{
    /// <summary>Names an inspectable part for the pre-trip inspection ray.</summary>
    public class PTIitemID : MonoBehaviour
    {
        public string itemName;
    }
}

namespace VehicleFX
{
    public class WheelEffectsManager : MonoBehaviour { }
}

namespace RootMotion.FinalIK { internal static class NamespacePlaceholder { } }
namespace SickscoreGames.HUDNavigationSystem { internal static class NamespacePlaceholder { } }
namespace Ricimi { internal static class NamespacePlaceholder { } }
namespace ArabicSupport { internal static class NamespacePlaceholder { } }
namespace SA.CrossPlatform.UI { internal static class NamespacePlaceholder { } }
namespace BOGE.EZdocRPG { internal static class NamespacePlaceholder { } }
namespace UI.Dashboard { internal static class NamespacePlaceholder { } }
