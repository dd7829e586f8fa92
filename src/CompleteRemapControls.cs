/*
 * Lets the player remap the bindings of an Input System asset one control scheme at a time, and
 * keeps the result in PlayerPrefs. Awake loads the saved override JSON into the asset. Start hides
 * the panel and prompt, fills the dropdown with the asset's scheme names and selects the saved
 * scheme. Each scheme change rebuilds every button: the first binding of that scheme (or of the
 * named composite part) is found, the button's click starts an interactive rebind of it, and its
 * label shows the path. A finished rebind refreshes one label, saves every override as JSON and
 * asks RCC_InputManager to refresh its bindings.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Composites;
using System;

public class CompleteRemapControls : MonoBehaviour
{
    [Header("Input Action Asset")]
    [Tooltip("Assign your RCC_InputActions asset here.")]
    public InputActionAsset rccInputActions;

    [Header("UI Panels")]
    [Tooltip("The main panel containing all the remapping UI elements.")]
    public GameObject remappingPanel;

    [Header("Scheme Selection")]
    [Tooltip("Assign the TextMeshPro Dropdown UI element for selecting control schemes.")]
    public TMP_Dropdown controlSchemeDropdown;

    // --- UI Element References ---

    [Header("Essential Driving Controls")]
    [Tooltip("Maps to Vehicle/Steering (Negative Part)")]
    public Button steerLeftButton;
    public Text steerLeftBindingText;
    [Tooltip("Maps to Vehicle/Steering (Positive Part)")]
    public Button steerRightButton;
    public Text steerRightBindingText;
    [Tooltip("Maps to Vehicle/Throttle (Positive Part)")]
    public Button throttleButton;
    public Text throttleBindingText;
    [Tooltip("Maps to Vehicle/Brake (Positive Part)")]
    public Button brakeButton;
    public Text brakeBindingText;
    [Tooltip("Maps to Vehicle/Clutch")]
    public Button clutchButton;
    public Text clutchBindingText;
    [Tooltip("Maps to Vehicle/Handbrake")]
    public Button handbrakeButton;
    public Text handbrakeBindingText;
    [Tooltip("Maps to Vehicle/Gear Shift Up")]
    public Button gearUpButton;
    public Text gearUpBindingText;
    [Tooltip("Maps to Vehicle/Gear Shift Down")]
    public Button gearDownButton;
    public Text gearDownBindingText;

    [Header("Secondary Vehicle Controls")]
    [Tooltip("Maps to Vehicle/Start/Stop Engine")]
    public Button startEngineButton;
    public Text startEngineBindingText;
    [Tooltip("Maps to Vehicle/Hooter")]
    public Button hornButton;
    public Text hornBindingText;
    [Tooltip("Maps to Vehicle/Indicator Left")]
    public Button indicatorLeftButton;
    public Text indicatorLeftBindingText;
    [Tooltip("Maps to Vehicle/Indicator Right")]
    public Button indicatorRightButton;
    public Text indicatorRightBindingText;
    [Tooltip("Maps to Vehicle/Indicator Hazard")]
    public Button hazardLightsButton;
    public Text hazardLightsBindingText;
    [Tooltip("Maps to Valvovik/OpenVehicleActionsMenu (formerly Vehicle/NOS)")]
    public Button contextualActionButton;
    public Text contextualActionBindingText;

    [Header("Manual Gear Controls")]
    [Tooltip("Maps to Vehicle/RGear")]
    public Button gearRButton;
    public Text gearRBindingText;
    [Tooltip("Maps to Vehicle/N Gear")]
    public Button gearNButton;
    public Text gearNBindingText;
    [Tooltip("Maps to Vehicle/1stGear")]
    public Button gear1Button;
    public Text gear1BindingText;
    [Tooltip("Maps to Vehicle/2ndGear")]
    public Button gear2Button;
    public Text gear2BindingText;
    [Tooltip("Maps to Vehicle/3rdGear")]
    public Button gear3Button;
    public Text gear3BindingText;
    [Tooltip("Maps to Vehicle/4thGear")]
    public Button gear4Button;
    public Text gear4BindingText;
    [Tooltip("Maps to Vehicle/5thGear")]
    public Button gear5Button;
    public Text gear5BindingText;
    [Tooltip("Maps to Vehicle/6thGear")]
    public Button gear6Button;
    public Text gear6BindingText;

    [Header("Camera Controls")]
    [Tooltip("Maps to Camera/Change Camera")]
    public Button changeCameraButton;
    public Text changeCameraBindingText;
    [Tooltip("Maps to Camera/PageUp")]
    public Button pageUpButton;
    public Text pageUpBindingText;
    [Tooltip("Maps to Camera/PageDown")]
    public Button pageDownButton;
    public Text pageDownBindingText;
    [Tooltip("Maps to Camera/Look Back")]
    public Button lookLeftButton;
    public Text lookLeftBindingText;
    [Tooltip("Maps to Camera/Look Behind")]
    public Button lookRightButton;
    public Text lookRightBindingText;

    [Header("UI Feedback")]
    [Tooltip("A UI Text element to prompt the user, e.g., 'Press any key to rebind...'")]
    public Text rebindingPromptText;

    /// <summary>
    /// Holds the rebind in progress; each RemapBinding replaces it, and both its completion and
    /// cancel callbacks dispose it.
    /// </summary>
    private InputActionRebindingExtensions.RebindingOperation rebindingOperation;
    /// <summary>
    /// Name of the scheme chosen in the dropdown; FindBindingIndexForScheme matches it against the
    /// asset's scheme names, ignoring case.
    /// </summary>
    private string targetControlScheme;
    /// <summary>
    /// PlayerPrefs key under which OnSchemeChanged stores the chosen scheme name, so the next Start
    /// selects it again.
    /// </summary>
    private const string PREFS_LAST_SCHEME = "RCC_LastSelectedScheme";

    /// <summary>
    /// Overrides are loaded here, before Start builds the labels, so every label reads the saved
    /// path through effectivePath rather than the default one.
    /// </summary>
    private void Awake()
    {
        LoadBindingOverrides();
    }

    private void Start()
    {
        // The panel starts hidden; RemapBinding hides it while a key is captured and shows it
        // again when the capture ends.
        if (remappingPanel != null && remappingPanel.activeSelf) { remappingPanel.SetActive(false); }
        if (rebindingPromptText) { rebindingPromptText.gameObject.SetActive(false); }

        // Without a dropdown the method returns before LoadLastSelectedScheme, so no button is
        // wired and every label keeps its scene text.
        if (controlSchemeDropdown)
        {
            PopulateSchemeDropdown();
            controlSchemeDropdown.onValueChanged.AddListener(OnSchemeChanged);
        }
        else { Debug.LogError("Control Scheme Dropdown is not assigned in the Inspector!"); return; }
        LoadLastSelectedScheme();
    }

    /// <summary>
    /// Options are added in the order of controlSchemes, so dropdown index i names scheme i.
    /// </summary>
    private void PopulateSchemeDropdown()
    {
        controlSchemeDropdown.ClearOptions();
        List<string> schemeNames = new List<string>();
        foreach (var scheme in rccInputActions.controlSchemes) { schemeNames.Add(scheme.name); }
        controlSchemeDropdown.AddOptions(schemeNames);
    }

    private void LoadLastSelectedScheme()
    {
        // The default is the first scheme's name, so the asset must have at least one control
        // scheme or the index throws.
        string lastScheme = PlayerPrefs.GetString(PREFS_LAST_SCHEME, rccInputActions.controlSchemes[0].name);
        // A saved name that no longer matches any option, for example after a scheme is renamed,
        // falls back to the first option.
        int schemeIndex = controlSchemeDropdown.options.FindIndex(option => option.text == lastScheme);
        if (schemeIndex == -1) { schemeIndex = 0; }
        // When the index differs from the current value, the setter also raises onValueChanged;
        // the explicit call below still refreshes when the value is unchanged and no event fires.
        controlSchemeDropdown.value = schemeIndex;
        OnSchemeChanged(schemeIndex);
    }

    /// <summary>
    /// The index must be a valid option index; the scheme name is saved at once, so the choice
    /// persists even if nothing is remapped.
    /// </summary>
    public void OnSchemeChanged(int index)
    {
        if (controlSchemeDropdown == null) return;
        targetControlScheme = controlSchemeDropdown.options[index].text;
        PlayerPrefs.SetString(PREFS_LAST_SCHEME, targetControlScheme);
        RefreshAllButtonAndTextDisplays();
    }

    /// <summary>
    /// A null compositePartName means the first plain binding of the action in the scheme;
    /// expectedControlType is handed on to the rebind to restrict which controls are accepted.
    /// </summary>
    private void SetupButtonForScheme(InputAction action, string compositePartName, Button button, Text textElement, string expectedControlType = null)
    {
        // An unassigned button is skipped without a log, so a layout may leave out some controls.
        if (button == null) return;
        
        if (action == null)
        {
            Debug.LogError($"[CompleteRemapControls] Action not found. Check spelling in RefreshAllButtonAndTextDisplays.");
            return;
        }

        int bindingIndex = FindBindingIndexForScheme(action, compositePartName);

        if (bindingIndex != -1)
        {
            button.interactable = true;
            // Old listeners are dropped first, so repeated refreshes do not stack several rebind
            // handlers on one button; the lambda captures the action and index found for the
            // current scheme.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => RemapBinding(action, bindingIndex, textElement, expectedControlType));
            UpdateBindingDisplay(action, bindingIndex, textElement);
        }
        else
        {
            // An action with no binding in this scheme gets a disabled button and an N/A label, so
            // it cannot be remapped in that scheme.
            button.interactable = false;
            if (textElement != null) textElement.text = "N/A";
        }
    }

    /// <summary>
    /// Returns an index into action.bindings, or -1. InputControlScheme is a struct, so when no
    /// scheme matches, FirstOrDefault gives a default value with no name, which the check below
    /// turns into -1.
    /// </summary>
    private int FindBindingIndexForScheme(InputAction action, string compositePartName)
    {
        var selectedScheme = rccInputActions.controlSchemes.FirstOrDefault(s => s.name.Equals(targetControlScheme, System.StringComparison.OrdinalIgnoreCase));
        if (string.IsNullOrEmpty(selectedScheme.name))
        {
            Debug.LogError($"Control Scheme '{targetControlScheme}' not found.");
            return -1;
        }

        // The first matching binding wins. Example: groups "Keyboard;Gamepad" split into Keyboard
        // and Gamepad, so a scheme whose bindingGroup is Gamepad matches that binding.
        for (int i = 0; i < action.bindings.Count; ++i)
        {
            var binding = action.bindings[i];
            
            var groups = binding.groups;
            // The semicolon-separated group list is split, so only a whole group name matches.
            if (string.IsNullOrEmpty(groups) || !groups.Split(';').Contains(selectedScheme.bindingGroup))
            {
                continue;
            }

            if (!string.IsNullOrEmpty(compositePartName))
            {
                // Part names such as Negative and Positive are compared ignoring case; if the
                // scheme has several composites with the same part, only the first can be remapped
                // here.
                if (binding.isPartOfComposite && string.Equals(binding.name, compositePartName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            else
            {
                // Without a part name, composite parts are skipped, so a composite-only action in
                // this scheme is reported as -1 here.
                if (!binding.isPartOfComposite)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Also wires the buttons from scratch after a scheme change or reset. ClearAllButtonListeners
    /// calls every button without a null check, so all button fields must be assigned, and the
    /// three maps must exist because FindAction is called on them directly.
    /// </summary>
    public void RefreshAllButtonAndTextDisplays()
    {
        ClearAllButtonListeners();

        // With false, a missing map comes back as null instead of throwing.
        var vehicleMap = rccInputActions.FindActionMap("Vehicle", false);
        var cameraMap = rccInputActions.FindActionMap("Camera", false);
        var valvovikMap = rccInputActions.FindActionMap("Valvovik", false);

        // --- Essential Driving Controls (Vehicle Map) ---
        SetupButtonForScheme(vehicleMap.FindAction("Steering"), "Negative", steerLeftButton, steerLeftBindingText, "Button");
        // The one Steering action feeds two buttons, one for each composite part, so left and
        // right can be bound to separate keys.
        SetupButtonForScheme(vehicleMap.FindAction("Steering"), "Positive", steerRightButton, steerRightBindingText, "Button");
        // Throttle and Brake remap only the Positive part of their composites, and the rebind
        // accepts only Axis controls.
        SetupButtonForScheme(vehicleMap.FindAction("Throttle"), "Positive", throttleButton, throttleBindingText, "Axis");
        SetupButtonForScheme(vehicleMap.FindAction("Brake"), "Positive", brakeButton, brakeBindingText, "Axis");
        // Clutch has no part name, so its first plain binding in the scheme is used, and only Axis
        // controls are accepted.
        SetupButtonForScheme(vehicleMap.FindAction("Clutch"), null, clutchButton, clutchBindingText, "Axis");
        SetupButtonForScheme(vehicleMap.FindAction("Handbrake"), null, handbrakeButton, handbrakeBindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("Gear Shift Up"), null, gearUpButton, gearUpBindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("Gear Shift Down"), null, gearDownButton, gearDownBindingText, "Button");
        
        // --- Secondary Vehicle Controls (Vehicle Map) ---
        SetupButtonForScheme(vehicleMap.FindAction("Start/Stop Engine"), null, startEngineButton, startEngineBindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("Indicator Left"), null, indicatorLeftButton, indicatorLeftBindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("Indicator Right"), null, indicatorRightButton, indicatorRightBindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("Indicator Hazard"), null, hazardLightsButton, hazardLightsBindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("Hooter"), null, hornButton, hornBindingText, "Button");

        // The false argument makes a missing menu action come back as null, which is logged,
        // instead of throwing.
        SetupButtonForScheme(valvovikMap.FindAction("OpenVehicleActionsMenu", false), null, contextualActionButton, contextualActionBindingText, "Button");

        // --- Manual Gear Controls (Vehicle Map) ---
        SetupButtonForScheme(vehicleMap.FindAction("RGear"), null, gearRButton, gearRBindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("N Gear"), null, gearNButton, gearNBindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("1stGear"), null, gear1Button, gear1BindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("2ndGear"), null, gear2Button, gear2BindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("3rdGear"), null, gear3Button, gear3BindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("4thGear"), null, gear4Button, gear4BindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("5thGear"), null, gear5Button, gear5BindingText, "Button");
        SetupButtonForScheme(vehicleMap.FindAction("6thGear"), null, gear6Button, gear6BindingText, "Button");

        // --- Camera Controls (Camera Map) ---
        SetupButtonForScheme(cameraMap.FindAction("Change Camera"), null, changeCameraButton, changeCameraBindingText, "Button");
        SetupButtonForScheme(cameraMap.FindAction("PageUp"), null, pageUpButton, pageUpBindingText, "Button");
        SetupButtonForScheme(cameraMap.FindAction("PageDown"), null, pageDownButton, pageDownBindingText, "Button");
        SetupButtonForScheme(cameraMap.FindAction("Look Back"), null, lookLeftButton, lookLeftBindingText, "Button");
        SetupButtonForScheme(cameraMap.FindAction("Look Behind"), null, lookRightButton, lookRightBindingText, "Button");
    }

    /// <summary>
    /// The whole asset is disabled while capturing, so the key being pressed does not also drive
    /// the vehicle or camera.
    /// </summary>
    public void RemapBinding(InputAction actionToRebind, int bindingIndex, Text bindingDisplay, string expectedControlType)
    {
        if (remappingPanel) { remappingPanel.SetActive(false); }
        if (rebindingPromptText) { rebindingPromptText.gameObject.SetActive(true); }
        rccInputActions.Disable();

        // Mouse controls are never offered; Escape cancels; after a first match the operation
        // waits 0.1 seconds for a better one, and a control must pass a magnitude of 0.2 to count.
        rebindingOperation = actionToRebind.PerformInteractiveRebinding(bindingIndex)
            .WithControlsExcluding("<Mouse>")
            .WithCancelingThrough("<Keyboard>/escape")
            .OnMatchWaitForAnother(0.1f)
            .WithMagnitudeHavingToBeGreaterThan(0.2f);
        
        // With no expected type, any control type that passes the filters above can be bound.
        if (expectedControlType != null)
        {
            rebindingOperation.WithExpectedControlType(expectedControlType);
        }

        // On success the operation is disposed, input and panel come back, only this binding's
        // label is redrawn, and all overrides are saved.
        rebindingOperation.OnComplete(operation =>
        {
            operation.Dispose();
            rccInputActions.Enable();
            if (remappingPanel) { remappingPanel.SetActive(true); }
            if (rebindingPromptText) { rebindingPromptText.gameObject.SetActive(false); }
            UpdateBindingDisplay(actionToRebind, bindingIndex, bindingDisplay);
            SaveBindingOverrides();
        })
        .OnCancel(operation =>
        {
            operation.Dispose();
            rccInputActions.Enable();
            if (remappingPanel) { remappingPanel.SetActive(true); }
            if (rebindingPromptText) { rebindingPromptText.gameObject.SetActive(false); }
        })
        .Start();
    }

    /// <summary>
    /// effectivePath includes any override. OmitDevice drops the device part, so a path like
    /// &lt;Keyboard&gt;/w shows as W, then in upper case.
    /// </summary>
    private void UpdateBindingDisplay(InputAction action, int bindingIndex, Text bindingDisplay)
    {
        if (bindingDisplay != null && action != null)
        {
            // Guards against an index beyond the binding list; callers pass indexes found by
            // FindBindingIndexForScheme, which are never negative.
            if (action.bindings.Count > bindingIndex)
            {
                bindingDisplay.text = InputControlPath.ToHumanReadableString(
                    action.bindings[bindingIndex].effectivePath,
                    InputControlPath.HumanReadableStringOptions.OmitDevice);
                bindingDisplay.text = bindingDisplay.text.ToUpper();
            }
        }
    }

    /// <summary>
    /// Serialises the overrides of the whole asset, not just the last rebind, writes them to disk,
    /// then has RCC_InputManager refresh its bindings.
    /// </summary>
    public void SaveBindingOverrides()
    {
        string rebinds = rccInputActions.SaveBindingOverridesAsJson();
        PlayerPrefs.SetString("RCC_Rebinds", rebinds);
        PlayerPrefs.Save();
        RCC_InputManager.RefreshBindings();
    }

    public void LoadBindingOverrides()
    {
        // An absent or empty key leaves the asset on its default bindings.
        string rebinds = PlayerPrefs.GetString("RCC_Rebinds");
        if (!string.IsNullOrEmpty(rebinds))
        {
            rccInputActions.LoadBindingOverridesFromJson(rebinds);
        }
    }

    /// <summary>
    /// Drops every override and the saved JSON, then redraws all labels before RCC_InputManager
    /// refreshes, so UI and gameplay both return to the defaults.
    /// </summary>
    public void ResetBindingsToDefault()
    {
        rccInputActions.RemoveAllBindingOverrides();
        PlayerPrefs.DeleteKey("RCC_Rebinds");
        PlayerPrefs.Save();
        RefreshAllButtonAndTextDisplays();
        RCC_InputManager.RefreshBindings();
        Debug.Log("Control bindings have been reset to default.");
    }

    /// <summary>
    /// Calls each of the 27 button fields directly; an unassigned one throws here, before any
    /// button is set up.
    /// </summary>
    private void ClearAllButtonListeners()
    {
        steerLeftButton.onClick.RemoveAllListeners();
        steerRightButton.onClick.RemoveAllListeners();
        throttleButton.onClick.RemoveAllListeners();
        brakeButton.onClick.RemoveAllListeners();
        clutchButton.onClick.RemoveAllListeners();
        handbrakeButton.onClick.RemoveAllListeners();
        gearUpButton.onClick.RemoveAllListeners();
        gearDownButton.onClick.RemoveAllListeners();
        startEngineButton.onClick.RemoveAllListeners();
        hornButton.onClick.RemoveAllListeners();
        indicatorLeftButton.onClick.RemoveAllListeners();
        indicatorRightButton.onClick.RemoveAllListeners();
        hazardLightsButton.onClick.RemoveAllListeners();
        contextualActionButton.onClick.RemoveAllListeners();
        changeCameraButton.onClick.RemoveAllListeners();
        pageUpButton.onClick.RemoveAllListeners();
        pageDownButton.onClick.RemoveAllListeners();
        lookLeftButton.onClick.RemoveAllListeners();
        lookRightButton.onClick.RemoveAllListeners();
        gearRButton.onClick.RemoveAllListeners();
        gearNButton.onClick.RemoveAllListeners();
        gear1Button.onClick.RemoveAllListeners();
        gear2Button.onClick.RemoveAllListeners();
        gear3Button.onClick.RemoveAllListeners();
        gear4Button.onClick.RemoveAllListeners();
        gear5Button.onClick.RemoveAllListeners();
        gear6Button.onClick.RemoveAllListeners();
    }
}
