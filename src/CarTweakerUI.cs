using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets the player tune the target car and camera with sliders. It keeps a copy of the car's
/// starting values so they can be put back.
/// </summary>
public class CarTweakerUI : MonoBehaviour
{
    [Header("Target Car")]
    public RCC_CarControllerV3 targetCarController;

    [Header("Camera Control")]
    [Tooltip("Assign the RCC Camera in the scene here to control follow distance and height.")]
    public RCC_Camera rccCamera;

    private GameManager gameManager;

    [Header("Drivetrain UI")]
    public Slider finalDriveSlider;
    public Text finalDriveValueText;
    public Slider maxSpeedSlider;
    public Text maxSpeedValueText;
    public Slider brakeTorqueSlider;
    public Text brakeTorqueValueText;

    [Header("Physics UI")]
    public Slider massSlider;
    public Text massValueText;

    [Header("Engine & Gearbox UI")]
    public Slider gearUpRPMSlider;
    public Text gearUpRPMValueText;
    public Slider gearDownRPMSlider;
    public Text gearDownRPMValueText;
    public Slider maxEngineTorqueSlider;
    public Text maxEngineTorqueValueText;


    [Header("Input & Camera UI")]
    public Slider steeringSensitivitySlider;
    public Text steeringSensitivityValueText;
    public Slider keyboardThrottleSmoothingSlider;
    public Text keyboardThrottleSmoothingValueText;
    public Slider keyboardBrakeSmoothingSlider;
    public Text keyboardBrakeSmoothingValueText;
    public Slider cameraHeightSlider;
    public Text cameraHeightValueText;
    public Slider cameraDistanceSlider;
    public Text cameraDistanceValueText;

    [Header("UI Controls")]
    public Button restoreDefaultsButton;

    // Private variables to store the car's original values
    private float _defaultFinalRatio, _defaultMaxSpeed, _defaultBrakeTorque, _defaultMass;
    private float _defaultGearUpRPM, _defaultGearDownRPM, _defaultMaxEngineTorque;
    private float _defaultSteeringSensitivityFactor;
    private float _defaultKeyboardThrottleSmoothing;
    private float _defaultKeyboardBrakeSmoothing;
    private float _defaultCameraHeight, _defaultCameraDistance;

    /// <summary>
    /// The defaults are read in Awake, before Start ties the sliders to the car. This way they hold
    /// the car's own values and not values a slider has already changed. Start stores them again
    /// for the car GameManager assigned in its Start.
    /// </summary>
    void Awake()
    {
        // Find the GameManager instance to access its helper functions
        gameManager = FindObjectOfType<GameManager>();
        if (targetCarController != null)
        {
            // Store the original values as soon as the car and camera are made available.
            StoreDefaultValues();
        }
    }

    void Start()
    {
        if (targetCarController != null)
        {
            StoreDefaultValues();
            InitializeUI();

            // After the UI is set up with the player's values, trigger the first calculation.
            // This ensures the shift points are correct on the very first run.
            if (gameManager != null)
            {
                // The shift points depend on the drivetrain values, so they are worked out again
                // once the sliders have been set.
                gameManager.CalculateAndSetDynamicShiftPoints(targetCarController);
            }
        }
    }

    private void StoreDefaultValues()
    {
        _defaultFinalRatio = targetCarController.finalRatio;
        _defaultMaxSpeed = targetCarController.maxspeed;
        _defaultBrakeTorque = targetCarController.brakeTorque;
        _defaultMass = targetCarController.Rigid.mass;
        _defaultGearUpRPM = targetCarController.gearShiftUpRPM;
        _defaultGearDownRPM = targetCarController.gearShiftDownRPM;
        _defaultMaxEngineTorque = targetCarController.maxEngineTorque;
        _defaultSteeringSensitivityFactor = targetCarController.steeringSensitivityFactor;
        _defaultKeyboardThrottleSmoothing = targetCarController.keyboardThrottleSmoothing;
        _defaultKeyboardBrakeSmoothing = targetCarController.keyboardBrakeSmoothing;
        // With no camera, the camera defaults stay at zero. RestoreDefaults and InitializeUI skip
        // the camera too, so those zeros are never applied.
        if (rccCamera != null)
        {
            _defaultCameraHeight = rccCamera.TPSHeight;
            _defaultCameraDistance = rccCamera.TPSDistance;
        }
    }

    void InitializeUI()
    {

        // Each slider's range is set before its value. Unity clamps a value to the current min and
        // max, so setting the value first could cut the car's real value down to the old range. A
        // car value outside the range set here is still clamped, on the slider only.
        if (finalDriveSlider != null)
        {
            finalDriveSlider.minValue = 1.0f; finalDriveSlider.maxValue = 6.0f;
            finalDriveSlider.value = targetCarController.finalRatio;
            // Listeners are added after the value is set, so the first value set here does not
            // call back into the car.
            finalDriveSlider.onValueChanged.AddListener(SetFinalDriveRatio);
        }
        if (maxSpeedSlider != null)
        {
            maxSpeedSlider.minValue = 50; maxSpeedSlider.maxValue = 400;
            maxSpeedSlider.value = targetCarController.maxspeed;
            maxSpeedSlider.onValueChanged.AddListener(SetMaxSpeed);
        }
        if (brakeTorqueSlider != null)
        {
            brakeTorqueSlider.minValue = 500; brakeTorqueSlider.maxValue = 8000;
            brakeTorqueSlider.value = targetCarController.brakeTorque;
            brakeTorqueSlider.onValueChanged.AddListener(SetBrakeTorque);
        }
        if (massSlider != null)
        {
            massSlider.minValue = 500; massSlider.maxValue = 15000;
            massSlider.value = targetCarController.Rigid.mass;
            massSlider.onValueChanged.AddListener(SetMass);
        }
        if (gearUpRPMSlider != null)
        {
            gearUpRPMSlider.minValue = 1500; gearUpRPMSlider.maxValue = 8000;
            gearUpRPMSlider.value = targetCarController.gearShiftUpRPM;
            gearUpRPMSlider.onValueChanged.AddListener(SetGearUpRPM);
        }
        if (gearDownRPMSlider != null)
        {
            gearDownRPMSlider.minValue = 1000; gearDownRPMSlider.maxValue = 4000;
            gearDownRPMSlider.value = targetCarController.gearShiftDownRPM;
            gearDownRPMSlider.onValueChanged.AddListener(SetGearDownRPM);
        }
        if (maxEngineTorqueSlider != null)
        {
            maxEngineTorqueSlider.minValue = 100; maxEngineTorqueSlider.maxValue = 3000;
            maxEngineTorqueSlider.value = targetCarController.maxEngineTorque;
            maxEngineTorqueSlider.onValueChanged.AddListener(SetMaxEngineTorque);
        }
        if (steeringSensitivitySlider != null)
        {
            steeringSensitivitySlider.minValue = 0.05f; steeringSensitivitySlider.maxValue = 1.0f;
            steeringSensitivitySlider.value = targetCarController.steeringSensitivityFactor;
            steeringSensitivitySlider.onValueChanged.AddListener(SetSteeringSensitivity);
        }
        if (keyboardThrottleSmoothingSlider != null)
        {
            keyboardThrottleSmoothingSlider.minValue = 0.1f;
            keyboardThrottleSmoothingSlider.maxValue = 3.0f;
            keyboardThrottleSmoothingSlider.value = targetCarController.keyboardThrottleSmoothing;
            keyboardThrottleSmoothingSlider.onValueChanged.AddListener(SetKeyboardThrottleSmoothing);
        }

        if (keyboardBrakeSmoothingSlider != null)
        {
            keyboardBrakeSmoothingSlider.minValue = 0.1f;
            keyboardBrakeSmoothingSlider.maxValue = 3.0f;
            keyboardBrakeSmoothingSlider.value = targetCarController.keyboardBrakeSmoothing;
            keyboardBrakeSmoothingSlider.onValueChanged.AddListener(SetKeyboardBrakeSmoothing);
        }

        if (rccCamera != null)
        {
            if (cameraHeightSlider != null)
            {
                cameraHeightSlider.minValue = 0f; cameraHeightSlider.maxValue = 10f;
                cameraHeightSlider.value = rccCamera.TPSHeight;
                cameraHeightSlider.onValueChanged.AddListener(SetCameraHeight);
            }
            if (cameraDistanceSlider != null)
            {
                cameraDistanceSlider.minValue = 0f; cameraDistanceSlider.maxValue = 20f;
                cameraDistanceSlider.value = rccCamera.TPSDistance;
                cameraDistanceSlider.onValueChanged.AddListener(SetCameraDistance);
            }
        }
        if (restoreDefaultsButton != null)
        {
            restoreDefaultsButton.onClick.AddListener(RestoreDefaults);
        }

        // Update refreshes the text every frame as well. This call covers the first frame only.
        UpdateAllTextDisplays();
    }

    /// <summary>
    /// The car values are written back first. InitializeUI then moves the sliders to match, with
    /// their listeners taken off first, so no clamped slider value reaches the car.
    /// </summary>
    public void RestoreDefaults()
    {
        if (targetCarController == null) return;
        targetCarController.finalRatio = _defaultFinalRatio;
        targetCarController.maxspeed = _defaultMaxSpeed;
        targetCarController.brakeTorque = _defaultBrakeTorque;
        targetCarController.Rigid.mass = _defaultMass;
        targetCarController.gearShiftUpRPM = _defaultGearUpRPM;
        targetCarController.gearShiftDownRPM = _defaultGearDownRPM;
        targetCarController.maxEngineTorque = _defaultMaxEngineTorque;
        targetCarController.steeringSensitivityFactor = _defaultSteeringSensitivityFactor;
        targetCarController.keyboardThrottleSmoothing = _defaultKeyboardThrottleSmoothing;
        targetCarController.keyboardBrakeSmoothing = _defaultKeyboardBrakeSmoothing;
        if (rccCamera != null)
        {
            rccCamera.TPSHeight = _defaultCameraHeight;
            rccCamera.TPSDistance = _defaultCameraDistance;
        }

        // After restoring all the default values, trigger a recalculation.
        // This ensures the shift points are correct for the restored state.
        if (gameManager != null)
        {
            // The recalculation runs before InitializeUI.
            gameManager.CalculateAndSetDynamicShiftPoints(targetCarController);
        }

        // The listeners come off first, so a slider clamping a restored value writes nothing into the car and none piles
        // up; InitializeUI then pushes the restored values into the sliders and the text, and adds them again.
        foreach (var slider in new[] { finalDriveSlider, maxSpeedSlider, brakeTorqueSlider, massSlider, gearUpRPMSlider, gearDownRPMSlider, maxEngineTorqueSlider,
            steeringSensitivitySlider, keyboardThrottleSmoothingSlider, keyboardBrakeSmoothingSlider, cameraHeightSlider, cameraDistanceSlider })
            if (slider != null) slider.onValueChanged.RemoveAllListeners();
        if (restoreDefaultsButton != null) restoreDefaultsButton.onClick.RemoveAllListeners();
        InitializeUI();
    }

    // --- Public methods for Slider OnValueChanged events ---

    public void SetFinalDriveRatio(float value)
    {
        if (targetCarController == null) return;
        targetCarController.finalRatio = value;

        // After changing final drive, recalculate dynamic shift points
        if (gameManager != null)
        {
            gameManager.CalculateAndSetDynamicShiftPoints(targetCarController);
        }
    }

    public void SetMass(float value)
    {
        // Mass is also checked for a missing Rigidbody, since it is the only setter that goes
        // through Rigid.
        if (targetCarController == null || targetCarController.Rigid == null) return;
        targetCarController.Rigid.mass = value;

        // After changing mass, recalculate dynamic shift points
        if (gameManager != null)
        {
            gameManager.CalculateAndSetDynamicShiftPoints(targetCarController);
        }
    }

    public void SetMaxEngineTorque(float value) {
        if (targetCarController == null) return;
        targetCarController.maxEngineTorque = value;

        // After changing power, recalculate dynamic shift points
        if (gameManager != null) {
            gameManager.CalculateAndSetDynamicShiftPoints(targetCarController);
        }
    }

    public void SetGearUpRPM(float value) {
        if (targetCarController == null) return;
        targetCarController.gearShiftUpRPM = value;
        if (gameManager != null) {
            gameManager.CalculateAndSetDynamicShiftPoints(targetCarController);
        }
    }

    public void SetMaxSpeed(float value) { if (targetCarController != null) targetCarController.maxspeed = value; }
    public void SetBrakeTorque(float value) { if (targetCarController != null) targetCarController.brakeTorque = value; }

    public void SetGearDownRPM(float value) { if (targetCarController != null) targetCarController.gearShiftDownRPM = value; }
    
    public void SetSteeringSensitivity(float value) { if (targetCarController != null) targetCarController.steeringSensitivityFactor = value; }
    /// <summary>
    /// The smoothing values are also copied onto the GameManager, when the scene has one.
    /// </summary>
    public void SetKeyboardThrottleSmoothing(float value) { if (targetCarController != null) {targetCarController.keyboardThrottleSmoothing = value;
    if (gameManager != null) gameManager.savedKeyboardThrottleSmoothingValue = value;
    } }
    public void SetKeyboardBrakeSmoothing(float value) { if (targetCarController != null) {targetCarController.keyboardBrakeSmoothing = value; 
    if (gameManager != null) gameManager.savedKeyboardBrakeSmoothingValue = value;
    }}
    public void SetCameraHeight(float value) { if (rccCamera != null) rccCamera.TPSHeight = value; }
    public void SetCameraDistance(float value) { if (rccCamera != null) rccCamera.TPSDistance = value; }

    // --- Text Display Logic ---
    private void UpdateAllTextDisplays()
    {
        if (targetCarController == null) return;

        if (finalDriveValueText != null && finalDriveSlider != null) finalDriveValueText.text = targetCarController.finalRatio.ToString("F2");
        if (maxSpeedValueText != null && maxSpeedSlider != null) maxSpeedValueText.text = targetCarController.maxspeed.ToString("F0");
        if (brakeTorqueValueText != null && brakeTorqueSlider != null) brakeTorqueValueText.text = targetCarController.brakeTorque.ToString("F0");
        if (massValueText != null && massSlider != null) massValueText.text = targetCarController.Rigid.mass.ToString("F0");
        if (gearUpRPMValueText != null && gearUpRPMSlider != null) gearUpRPMValueText.text = targetCarController.gearShiftUpRPM.ToString("F0");
        if (gearDownRPMValueText != null && gearDownRPMSlider != null) gearDownRPMValueText.text = targetCarController.gearShiftDownRPM.ToString("F0");
        if (maxEngineTorqueValueText != null && maxEngineTorqueSlider != null) maxEngineTorqueValueText.text = targetCarController.maxEngineTorque.ToString("F0");
        if (steeringSensitivityValueText != null && steeringSensitivitySlider != null) steeringSensitivityValueText.text = targetCarController.steeringSensitivityFactor.ToString("F3");
        if (keyboardThrottleSmoothingValueText != null && keyboardThrottleSmoothingSlider != null)
            keyboardThrottleSmoothingValueText.text = targetCarController.keyboardThrottleSmoothing.ToString("F1");
        if (keyboardBrakeSmoothingValueText != null && keyboardBrakeSmoothingSlider != null)
            keyboardBrakeSmoothingValueText.text = targetCarController.keyboardBrakeSmoothing.ToString("F1");
        if (rccCamera != null)
        {
            if (cameraHeightValueText != null && cameraHeightSlider != null) cameraHeightValueText.text = rccCamera.TPSHeight.ToString("F2");
            if (cameraDistanceValueText != null && cameraDistanceSlider != null) cameraDistanceValueText.text = rccCamera.TPSDistance.ToString("F2");
        }
    }

    /// <summary>
    /// Every frame, so changes made outside this panel also appear in the text.
    /// </summary>
    void Update()
    {
        // This keeps the text updated smoothly in real-time as values are changed
        UpdateAllTextDisplays();
    }
}
