/*
 * Binds sliders and a toggle to the Settings of a MotorcycleController, so tuning values can be
 * changed while the game runs. Start first copies the current settings into the controls and
 * labels, then registers the change listeners. Because of that order, setting the initial slider
 * values does not call any handler. Each handler writes its value straight into
 * bikeController.Settings and refreshes the matching label. Unassigned controls and labels are
 * skipped, but a missing controller disables the component.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script connects the UI elements we created with a specific motorcycle controller script.
/// It reads values from sliders and passes them to the bike's settings asset.
/// </summary>
public class BikeTunerUI : MonoBehaviour
{
    [Header("Bike Reference")]
    [Tooltip("Drag your motorcycle GameObject here.")]
    public MotorcycleController bikeController;

    // --- UI Element References ---
    [Header("UI Elements (Drag from Hierarchy)")]
    public Slider autoBalanceSlider;
    public Slider comShiftSlider;
    public Slider maxSteerAngleSlider;
    public Slider maxLeanAngleSlider;
    public Slider leanSpeedSlider;
    public Slider steeringSensitivitySlider;
    public Slider steeringReturnSlider;
    /// <summary>
    /// This toggle has no value label; its handler only writes the setting.
    /// </summary>
    public Toggle disableLeanToggle;

    [Header("UI Value Labels (Optional)")]
    public Text autoBalanceValueText;
    public Text comShiftValueText;
    public Text maxSteerAngleValueText;
    public Text maxLeanAngleValueText;
    public Text leanSpeedValueText;
    public Text steeringSensitivityValueText;
    public Text steeringReturnValueText;

    void Start()
    {
        // Returning before AddListeners means no handler is ever registered, since every handler
        // dereferences bikeController.Settings without a check.
        if (bikeController == null)
        {
            Debug.LogError("BikeTunerUI: MotorcycleController is not assigned!");
            this.enabled = false;
            return;
        }
        
        InitializeUI();
        AddListeners();
    }

    /// <summary>
    /// Setzt die anfänglichen Werte der Slider, basierend auf dem angehängten BikeSettings-ScriptableObject.
    /// </summary>
    private void InitializeUI()
    {
        // Each control is tested with Unity's implicit bool on UnityEngine.Object, so an
        // unassigned or destroyed control is skipped.
        if (autoBalanceSlider) autoBalanceSlider.value = bikeController.Settings.AutoBalanceForce;
        if (comShiftSlider) comShiftSlider.value = bikeController.Settings.LeanCenterOfMassShift;
        if (maxSteerAngleSlider) maxSteerAngleSlider.value = bikeController.Settings.MaxSteerAngle;
        if (maxLeanAngleSlider) maxLeanAngleSlider.value = bikeController.Settings.MaxLeanAngle;
        if (leanSpeedSlider) leanSpeedSlider.value = bikeController.Settings.LeanSpeedFactor;
        if (steeringSensitivitySlider) steeringSensitivitySlider.value = bikeController.Settings.SteeringSensitivity;
        if (steeringReturnSlider) steeringReturnSlider.value = bikeController.Settings.SteeringReturnSpeed;
        if (disableLeanToggle) disableLeanToggle.isOn = bikeController.Settings.DisableLeanAndCoM;
        
        // Labels are filled from Settings directly, because setting the slider values above did
        // not reach any handler.
        UpdateAllTextLabels();
    }

    /// <summary>
    /// Verbindet die UI-Elemente mit den On-Value-Changed-Methoden programmatisch.
    /// </summary>
    private void AddListeners()
    {
        // AddListeners runs once from Start; calling it again would register every handler a
        // second time and run each one twice per change.
        if (autoBalanceSlider) autoBalanceSlider.onValueChanged.AddListener(OnAutoBalanceChanged);
        if (comShiftSlider) comShiftSlider.onValueChanged.AddListener(OnCoMShiftChanged);
        if (maxSteerAngleSlider) maxSteerAngleSlider.onValueChanged.AddListener(OnMaxSteerAngleChanged);
        if (maxLeanAngleSlider) maxLeanAngleSlider.onValueChanged.AddListener(OnMaxLeanAngleChanged);
        if (leanSpeedSlider) leanSpeedSlider.onValueChanged.AddListener(OnLeanSpeedChanged);
        if (steeringSensitivitySlider) steeringSensitivitySlider.onValueChanged.AddListener(OnSteeringSensitivityChanged);
        if (steeringReturnSlider) steeringReturnSlider.onValueChanged.AddListener(OnSteeringReturnChanged);
        if (disableLeanToggle) disableLeanToggle.onValueChanged.AddListener(OnDisableLeanChanged);
    }

    // --- Methoden für Wertänderungen ---
    public void OnAutoBalanceChanged(float value)
    {
        // The slider value is applied as it is; the only range limits are the slider's own minimum
        // and maximum.
        bikeController.Settings.AutoBalanceForce = value;
        if (autoBalanceValueText) autoBalanceValueText.text = value.ToString("F0");
    }

    public void OnCoMShiftChanged(float value)
    {
        bikeController.Settings.LeanCenterOfMassShift = value;
        if (comShiftValueText) comShiftValueText.text = value.ToString("F2");
    }

    public void OnMaxSteerAngleChanged(float value)
    {
        bikeController.Settings.MaxSteerAngle = value;
        if (maxSteerAngleValueText) maxSteerAngleValueText.text = value.ToString("F1");
    }

    public void OnMaxLeanAngleChanged(float value)
    {
        bikeController.Settings.MaxLeanAngle = value;
        if (maxLeanAngleValueText) maxLeanAngleValueText.text = value.ToString("F1");
    }

    public void OnLeanSpeedChanged(float value)
    {
        bikeController.Settings.LeanSpeedFactor = value;
        if (leanSpeedValueText) leanSpeedValueText.text = value.ToString("F1");
    }

    public void OnSteeringSensitivityChanged(float value)
    {
        bikeController.Settings.SteeringSensitivity = value;
        if (steeringSensitivityValueText) steeringSensitivityValueText.text = value.ToString("F1");
    }

    public void OnSteeringReturnChanged(float value)
    {
        bikeController.Settings.SteeringReturnSpeed = value;
        if (steeringReturnValueText) steeringReturnValueText.text = value.ToString("F1");
    }

    public void OnDisableLeanChanged(bool value)
    {
        // The toggle has no label field, so only the setting changes.
        bikeController.Settings.DisableLeanAndCoM = value;
    }
    
    // Aktualisiert alle Wert-Anzeigen auf einmal
    private void UpdateAllTextLabels()
    {
        // Each line needs both the label and the controller; a missing label skips only its own
        // line, and the others still update.
        if(autoBalanceValueText && bikeController) autoBalanceValueText.text = bikeController.Settings.AutoBalanceForce.ToString("F0");
        if(comShiftValueText && bikeController) comShiftValueText.text = bikeController.Settings.LeanCenterOfMassShift.ToString("F2");
        if(maxSteerAngleValueText && bikeController) maxSteerAngleValueText.text = bikeController.Settings.MaxSteerAngle.ToString("F1");
        if(maxLeanAngleValueText && bikeController) maxLeanAngleValueText.text = bikeController.Settings.MaxLeanAngle.ToString("F1");
        if(leanSpeedValueText && bikeController) leanSpeedValueText.text = bikeController.Settings.LeanSpeedFactor.ToString("F1");
        if(steeringSensitivityValueText && bikeController) steeringSensitivityValueText.text = bikeController.Settings.SteeringSensitivity.ToString("F1");
        if(steeringReturnValueText && bikeController) steeringReturnValueText.text = bikeController.Settings.SteeringReturnSpeed.ToString("F1");
    }
}
