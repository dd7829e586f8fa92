/*
 * Hands the player car's references and settings to the scene's GameManager each time the car
 * object is enabled, then applies optional tuning overrides. OnEnable finds the GameManager once
 * and caches it, copies the mirrors, driver, entry position, collider, front tip and, if assigned,
 * the trailer, then calls ApplyCustomSettings. That method changes the RCC controller's keyboard
 * smoothing and the RCC camera's third-person height and distance only for fields that are
 * non-zero, copies the values into the GameManager, and either registers seat preferences or asks
 * the GameManager to set up the seat.
 */
using UnityEngine;

public class forTheCar : MonoBehaviour
{
    [Header("Vehicle Child Object References")]
    [Tooltip("The parent GameObject containing the RCC real mirrors.")]
    public GameObject mirrors;
    [SerializeField] private bool canBlindSpot;
    [SerializeField] private GameObject myTrailer;
    [SerializeField] private Transform myTrailerSpot;
    [Tooltip("The parent GameObject containing the cosmetic car body mirrors.")]
    public GameObject carMirrors;
    [Tooltip("The GameObject representing the driver model.")]
    public GameObject driver;
    [Tooltip("The Transform representing the position the player teleports to when getting in the car.")]
    public Transform getInPos;

    [Header("Hood Camera References")]
    [Tooltip("The parent Transform containing camera references as children (in order: Left Mirror Offset, Right Mirror Offset, Left Mirror Target, Right Mirror Target).")]
    public Transform HoodCameraRefs;

    [Header("Custom Vehicle Settings (0 = ignore)")]
    [Tooltip("Overrides the default TPS camera height. Set to 0 to use the default value.")]
    public float customCameraHeight;
    [Tooltip("Overrides the default TPS camera distance. Set to 0 to use the default value.")]
    public float customCameraDistance;
    [Tooltip("Overrides the default keyboard throttle smoothing. Set to 0 to use the default value.")]
    public float customKeyboardThrottleSmoothing;
    [Tooltip("Overrides the default keyboard brake smoothing. Set to 0 to use the default value.")]
    public float customKeyboardBrakeSmoothing;
    [Tooltip("Drag and drop the main collider of the car here.")]
    public Collider carMainCollider;
    [Tooltip("The Transform representing the visual front tip of the car. Manually assign this to an empty GameObject.")]
    public Transform carFrontTip;

    /// <summary>
    /// Copied to gameManager.divisor on every enable.
    /// </summary>
    public float divisor = 1.0f;
    public float laboringRPM = 1000;

    private GameManager gameManager;

    private RCC_CarControllerV3 carController;
    private RCC_Camera rccCamera;

    void OnEnable()
    {
        // Read from PlayerPrefs, with 0 as the default when no index has been saved.
        int carIndex = PlayerPrefs.GetInt("PlayerVehicleIndex", 0);
        if (gameManager == null)
        {
            gameManager = FindObjectOfType<GameManager>();
        }

        if (gameManager != null)
        {
            gameManager.screenMirrors = mirrors;
            
            // Vehicle index 11 leaves gameManager.carMirrors as it was.
            if (carIndex != 11)
            {
                gameManager.carMirrors = carMirrors;
            }
            
            gameManager.driver = driver;
            gameManager.getInPos = getInPos;
            gameManager.canBlindSpot = canBlindSpot;
            gameManager.divisor = divisor;
            
            gameManager.carCollider = carMainCollider;
            gameManager.carFrontTip = carFrontTip;

            // Without a trailer, the GameManager's trailerPrefab and carAttachPoint keep whatever
            // values they already had.
            if (myTrailer != null)
            {
                gameManager.trailerPrefab = myTrailer;
                gameManager.carAttachPoint = myTrailerSpot;
            }
        }
        else
        {
            Debug.LogError("forTheCar could not find the GameManager in the scene!", gameObject);
        }

        // Runs even when no GameManager was found: the controller and camera changes still apply,
        // and only the GameManager updates are skipped.
        ApplyCustomSettings();
    }

    private void ApplyCustomSettings()
    {
        carController = GetComponent<RCC_CarControllerV3>();
        // Both are looked up again on each enable, so the fields hold whatever the scene has at
        // that moment.
        rccCamera = FindObjectOfType<RCC_Camera>();

        if (carController != null)
        {
            // Zero means no override, so the controller keeps its own smoothing and the saved
            // values in the GameManager are written only when an override applies.
            if (customKeyboardThrottleSmoothing != 0)
            {
                carController.keyboardThrottleSmoothing = customKeyboardThrottleSmoothing;
                if (gameManager != null) gameManager.savedKeyboardThrottleSmoothingValue = customKeyboardThrottleSmoothing;
            }
            if (customKeyboardBrakeSmoothing != 0)
            {
                carController.keyboardBrakeSmoothing = customKeyboardBrakeSmoothing;
                if (gameManager != null) gameManager.savedKeyboardBrakeSmoothingValue = customKeyboardBrakeSmoothing;
            }
        }

        if (rccCamera != null)
        {
            // Height decides; a distance of 0 keeps the camera's default distance.
            if (customCameraHeight != 0)
            {
                rccCamera.TPSHeight = customCameraHeight;
                // Only the distance can be left at its default; a zero height sends control to the
                // else branch.
                if (customCameraDistance != 0) rccCamera.TPSDistance = customCameraDistance;
                
                if (RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera != null)
                {
                    RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.TPSAutoFocus = false;
                }
                
                if (gameManager != null)
                {
                    // Passes the camera's final TPSDistance, so a zero customCameraDistance
                    // registers the camera's existing distance.
                    gameManager.RegisterSeatPreferences(customCameraHeight, rccCamera.TPSDistance);
                }
            }
            else
            {
                if (gameManager != null)
                {
                    // With no custom height, seat setup is left to TrySeatInit instead of
                    // registering preferences.
                    gameManager.TrySeatInit();
                }
            }
        }
    }
}
