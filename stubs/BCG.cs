// Stand-in for the enter/exit-vehicle asset (BCG_*): the player and vehicle markers and its settings object, plus
// the asset's namespaces that the scripts import. Plain state; getting in and out is not simulated.
using UnityEngine;

namespace BCG_EnterExit { internal static class BcgEnterExitNamespaceMarker { } }
namespace BCG_Scripts { internal static class BcgScriptsNamespaceMarker { } }
namespace BCG_Entertainment { internal static class BcgEntertainmentNamespaceMarker { } }

public class BCG_EnterExitPlayer : MonoBehaviour
{
    public BCG_EnterExitVehicle inVehicle;
    public bool playerStartsAsInVehicle;
}

public class BCG_EnterExitVehicle : MonoBehaviour { }

public class BCG_EnterExitSettings : ScriptableObject
{
    static BCG_EnterExitSettings instance;
    public static BCG_EnterExitSettings Instance => instance ? instance : (instance = CreateInstance<BCG_EnterExitSettings>());
    public bool mobileController;
}
