// Stand-in for the car controller asset's shared pieces (RCC_*): singleton base, settings, scene manager, input
// record, mobile buttons, demo/customization hooks, wheel and hood-camera markers, truck trailer, plus the asset's
// namespaces that the scripts import. Plain state, no UI or rendering.
using UnityEngine;

namespace RCC { internal static class RccNamespaceMarker { } }
namespace RCC.Singleton { internal static class RccSingletonNamespaceMarker { } }
namespace RCCP.Core { internal static class RccpCoreNamespaceMarker { } }
namespace RCCP.Licenses { internal static class RccpLicensesNamespaceMarker { } }
namespace RCCP.WebGL { internal static class RccpWebGLNamespaceMarker { } }

/// <summary>Scene singleton: the first live instance found, otherwise a new GameObject carrying T.</summary>
public class RCC_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null) instance = FindObjectOfType<T>();
            if (instance == null) instance = new GameObject("_" + typeof(T).Name).AddComponent<T>();
            return instance;
        }
    }
}

public class RCC_Settings : ScriptableObject
{
    public enum MobileController { TouchScreen, Gyro, SteeringWheel }
    static RCC_Settings instance;
    public static RCC_Settings Instance => instance ? instance : (instance = CreateInstance<RCC_Settings>());
    public bool lockAndUnlockCursor = true, mobileControllerEnabled;
    public MobileController mobileController;
}

public class RCC_SceneManager : RCC_Singleton<RCC_SceneManager>
{
    RCC_CarControllerV3 vehicle;
    RCC_Camera cam;
    /// <summary>The set vehicle while it is active, else the first active car in the scene (else the set one).</summary>
    public RCC_CarControllerV3 activePlayerVehicle
    {
        get
        {
            if (vehicle && vehicle.gameObject.activeInHierarchy) return vehicle;
            var found = FindObjectOfType<RCC_CarControllerV3>();
            if (found) vehicle = found;
            return vehicle;
        }
        set => vehicle = value;
    }
    /// <summary>The set camera while it exists (even inactive), else the first one in the scene.</summary>
    public RCC_Camera activePlayerCamera
    {
        get => cam ? cam : (cam = FindObjectOfType<RCC_Camera>() ?? FindObjectOfType<RCC_Camera>(true));
        set => cam = value;
    }
}

/// <summary>One frame's driver inputs, filled by RCC_InputManager (or the mobile buttons).</summary>
public class RCC_Inputs
{
    public float throttleInput, brakeInput, steerInput, handbrakeInput, clutchInput, boostInput;
    public int gearInput;
    public float orbitX, orbitY;
    public Vector2 scroll;
    public bool checkLeftBlindSpot, checkRightBlindSpot;
}

/// <summary>On-screen driving buttons; their values are read from mobileInputs (set by the UI or the host).</summary>
public class RCC_MobileButtons : MonoBehaviour
{
    public static RCC_Inputs mobileInputs = new RCC_Inputs();
    public bool useGradualThrottle, useGradualBrake;
}

public class RCC_Demo : MonoBehaviour
{
    /// <summary>0 touch screen, 1 gyro, 2 steering wheel, 3 joystick.</summary>
    public void SetMobileController(int index) => RCC_Settings.Instance.mobileController = (RCC_Settings.MobileController)index;
}

public class RCC_UIController : MonoBehaviour { }

public class RCC_CustomizationDemo : MonoBehaviour
{
    public static RCC_CustomizationDemo Instance => FindObjectOfType<RCC_CustomizationDemo>();
    public RCC_CarControllerV3 vehicle;
    public void EnableCustomization(RCC_CarControllerV3 car) => vehicle = car;
}

public class RCC_WheelCollider : MonoBehaviour
{
    WheelCollider wc;
    public WheelCollider wheelCollider => wc ? wc : (wc = GetComponent<WheelCollider>());
}

/// <summary>Marks the first-person camera spot on a vehicle.</summary>
public class RCC_HoodCamera : MonoBehaviour { }

public class RCCP_AwakeWheels : MonoBehaviour { }

/// <summary>Hooks onto the player car when the car comes within attachDistance in front of it, then is towed behind.</summary>
public class RCC_TruckTrailer : MonoBehaviour
{
    public RCC_CarControllerV3 attachedVehicle;
    public float attachDistance = 4f;
    float length, detachedAt = float.NegativeInfinity;

    public void AttachTrailer(RCC_CarControllerV3 car)
    {
        if (!car) return;
        attachedVehicle = car;
        car.attachedTrailer = this;
        Vector3 d = car.transform.position - transform.position; d.y = 0f;
        length = d.magnitude;
    }

    public void DetachTrailer()
    {
        if (attachedVehicle && attachedVehicle.attachedTrailer == this) attachedVehicle.attachedTrailer = null;
        attachedVehicle = null;
        detachedAt = Time.time;
        var rb = GetComponent<Rigidbody>();
        if (rb) rb.linearVelocity = rb.angularVelocity = Vector3.zero;
    }

    void FixedUpdate()
    {
        var car = attachedVehicle;
        if (!car)
        {
            car = RCC_SceneManager.Instance.activePlayerVehicle;
            if (!car || car.attachedTrailer || Time.time < detachedAt + 1f) return;
            Vector3 d = car.transform.position - transform.position;
            if (d.magnitude < attachDistance && Vector3.Dot(d, transform.forward) > 0f) AttachTrailer(car);
            return;
        }
        Vector3 dir = car.transform.position - transform.position; dir.y = 0f;
        if (dir.sqrMagnitude < 1e-6f) return;
        Vector3 p = car.transform.position - dir.normalized * length; p.y = transform.position.y;
        Quaternion q = Quaternion.LookRotation(dir);
        var rb = GetComponent<Rigidbody>();
        if (!rb) { transform.SetPositionAndRotation(p, q); return; }
        rb.position = p; rb.rotation = q;
        rb.linearVelocity = car.Rigid.linearVelocity; rb.angularVelocity = Vector3.zero;
    }
}
