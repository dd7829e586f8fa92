using UnityEngine;

/// <summary>
/// This script analyzes and displays the engine's Torque Curve from an RCC_CarControllerV3.
/// It identifies the peak performance point and displays it in a clear on-screen UI.
/// Ideal for calibrating vehicle audio systems or for debugging performance.
/// </summary>
public class TorqueAnalyzer : MonoBehaviour
{
    private RCC_CarControllerV3 rccController;
    private float peakTorqueRPM;
    private float peakTorqueValue;
    private bool analysisComplete = false;
    private string vehicleName;

    void Start()
    {
        // Cache the component and vehicle name once at the start.
        rccController = GetComponent<RCC_CarControllerV3>();
        vehicleName = gameObject.name;

        if (rccController == null)
        {
            Debug.LogError($"[{vehicleName}] TorqueAnalyzer requires an RCC_CarControllerV3 component on the same GameObject.");
            // analysisComplete stays false, so the on-screen label never appears.
            return;
        }

        AnalyzeTorqueCurve();

        if (analysisComplete)
        {
            Debug.Log($"[{vehicleName}] Analysis Complete:");
            Debug.Log($"   -> Peak Torque Value: {peakTorqueValue:F2} Nm (or similar unit)");
            Debug.Log($"   -> Peak Torque RPM: {peakTorqueRPM:F0} RPM");
        }
    }

    /// <summary>
    /// Curve time is treated as a fraction of maxEngineRPM.
    /// </summary>
    void AnalyzeTorqueCurve()
    {
        AnimationCurve curve = rccController.engineTorqueCurve;

        // --- Robustness Check ---
        if (curve == null || curve.keys.Length == 0)
        {
            Debug.LogError($"[{vehicleName}] RCC Engine Torque Curve is null or empty. Cannot analyze.");
            return;
        }

        // Iterate through every keyframe in the RCC curve to find the absolute peak.
        foreach (Keyframe key in curve.keys)
        {
            // A strict comparison starting from 0 keeps the first of equal peaks and leaves RPM at
            // 0 if every key is 0 or below. A peak key of 0.9 with maxEngineTorque 300 is reported
            // as 270.
            if (key.value > peakTorqueValue)
            {
                peakTorqueValue = key.value;
                // Key time 0.6 with a max of 7000 gives 4200 RPM.
                peakTorqueRPM = key.time * rccController.maxEngineRPM;
            }
        }

        // Apply the RCC max torque to get the value in a more absolute unit if needed.
        peakTorqueValue *= rccController.maxEngineTorque;
        // This is set only after a non-empty curve has been scanned; the Start log and OnGUI both
        // depend on it.
        analysisComplete = true;
    }


    /// <summary>
    /// Displays the analysis results on the screen for easy debugging during runtime.
    /// </summary>
    void OnGUI()
    {
        // OnGUI can run several times per frame, so it only draws the cached results.
        if (analysisComplete)
        {
            GUI.color = Color.yellow;
            GUI.Label(new Rect(10, 10, 500, 30), "Vehicle: " + vehicleName);
            GUI.Label(new Rect(10, 30, 500, 30), $"Peak Torque: {peakTorqueValue:F2} (Unit)");
            GUI.Label(new Rect(10, 50, 500, 30), $"Peak Torque RPM: {peakTorqueRPM:F0} RPM");
        }
    }
}
