// Stand-in for the car controller asset's player camera (RCC_Camera): follows the active player vehicle from behind
// (TPS) or from its hood camera spot (FPS), with look-back/behind, drag and blind-spot glances. No rendering.
using UnityEngine;

public class RCC_Camera : MonoBehaviour
{
    public enum CameraMode { TPS, FPS }
    public CameraMode cameraMode = CameraMode.TPS;
    /// <summary>The followed car; the scene's active player vehicle when unset.</summary>
    public RCC_CarControllerV3 playerCar;
    public float TPSDistance = 6f, TPSHeight = 2f;
    public bool TPSAutoFocus = true, checkLeftOnAutoLook = true, checkRightOnAutoLook = true;
    /// <summary>Look back = right shoulder glance, look behind = left shoulder glance (as the project's bike camera reads them).</summary>
    public bool lookBack, lookBehind;
    /// <summary>Yaw and pitch offsets in degrees.</summary>
    public float orbitX, orbitY;

    void OnEnable()
    {
        RCC_InputManager.OnChangeCamera += ChangeCamera;
        RCC_InputManager.OnLookBack += RCC_InputManager_OnLookBack;
        RCC_InputManager.OnLookBehind += RCC_InputManager_OnLookBehind;
        RCC_InputManager.OnResetCamera += ResetCameraVariables;
    }

    void OnDisable()
    {
        RCC_InputManager.OnChangeCamera -= ChangeCamera;
        RCC_InputManager.OnLookBack -= RCC_InputManager_OnLookBack;
        RCC_InputManager.OnLookBehind -= RCC_InputManager_OnLookBehind;
        RCC_InputManager.OnResetCamera -= ResetCameraVariables;
    }

    public void ChangeCamera() => cameraMode = cameraMode == CameraMode.TPS ? CameraMode.FPS : CameraMode.TPS;
    public void ResetCameraVariables() { orbitX = orbitY = 0f; lookBack = lookBehind = false; }
    /// <summary>Sets the yaw offset to the dragged angle.</summary>
    public void OnDragy(float angle) => orbitX = angle;
    public void RCC_InputManager_OnLookBack(bool state) => lookBack = state;
    public void RCC_InputManager_OnLookBehind(bool state) => lookBehind = state;

    void LateUpdate()
    {
        var car = playerCar ? playerCar : RCC_SceneManager.Instance.activePlayerVehicle;
        if (!car) return;
        var inputs = RCC_InputManager.Instance.inputs;
        float yaw = orbitX + (lookBack ? 120f : 0f) - (lookBehind ? 120f : 0f);
        if (inputs != null && inputs.checkLeftBlindSpot && checkLeftOnAutoLook) yaw -= 90f;
        if (inputs != null && inputs.checkRightBlindSpot && checkRightOnAutoLook) yaw += 90f;
        Transform ct = car.transform;
        if (cameraMode == CameraMode.FPS)
        {
            var hood = car.GetComponentInChildren<RCC_HoodCamera>();
            transform.position = hood ? hood.transform.position : ct.TransformPoint(new Vector3(0f, 1.2f, 0f));
            transform.rotation = ct.rotation * Quaternion.Euler(orbitY, yaw, 0f);
        }
        else
        {
            Quaternion q = Quaternion.Euler(orbitY, ct.eulerAngles.y + yaw, 0f);
            transform.position = ct.position + q * new Vector3(0f, TPSHeight, -TPSDistance);
            transform.LookAt(ct.position + Vector3.up * (TPSHeight * 0.5f));
        }
    }
}
