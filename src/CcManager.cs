/*
 * Runs a driving practice mode with two variants: laps mode, where the car restarts at startSpot,
 * and incline mode, where it restarts at InclineModeSpot. OnEnable sets up the scene and opens the
 * beginner panel after half a second; closing that panel starts the drive, and opening or closing
 * it swaps the input action maps and the cursor state. Leaving this object's trigger puts the
 * player's car back at the start spot of the current mode. The lap count is stored in PlayerPrefs
 * under saveKey, and AddLap counts a lap only when the public started and canAdd flags are both
 * set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CcManager : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private Toggle LapsInclineToggle;
    [SerializeField] private GameObject cone;
    [SerializeField] private Transform InclineModeSpot;
    [SerializeField] private Text lapsText;
    /// <summary>
    /// Holds the current lap count. OnEnable overwrites it from PlayerPrefs, so the inspector value
    /// only matters as the fallback in the cone's position formula.
    /// </summary>
    [SerializeField] public int laps = 0;
    [SerializeField] private GameObject panelBgnnr;
    [SerializeField] private GameObject infoButton;
    [SerializeField] private Button panelBtn;
    [SerializeField] private Text subText;
    [SerializeField] private GameObject subText2;
    [SerializeField] private GameObject mainUIpanel;
    /// <summary>
    /// AddLap needs this flag to count a lap. This class only ever clears it, in AddLap and
    /// ResetClutchControl.
    /// </summary>
    [SerializeField] public bool canAdd = false;
    /// <summary>
    /// AddLap returns at once while this is false, and clears it after every call that gets past
    /// that check.
    /// </summary>
    [SerializeField] public bool started;
    [SerializeField] private GameObject lapsTxtObj;
    [SerializeField] private GameObject skyLine;
    [SerializeField] private Transform startSpot;
    [SerializeField] private GameObject finishObject;
    [SerializeField] private GameObject blockOld;
    [SerializeField] private GameObject SequencesBtn;
    [SerializeField] private GameObject ControlsBtn;
    [SerializeField] private List<GameObject> uneededCC;
    [SerializeField] private List<GameObject> controlnamesObjects;
    [SerializeField] private GameObject blockers;

    [SerializeField] private bool showingNames = true;
    [SerializeField] private bool lapsMode = true; // Whether or not we are on laps mode or incline mode
    public bool stopped = false;

    /// <summary>
    /// PlayerPrefs key that OnEnable reads and that AddLap and ResetLaps write.
    /// </summary>
    private string saveKey = "CurrentLapsCount";
    private float? coneStartZ; // the cone's z before any lap offset

    /// <summary>
    /// Only colliders tagged Player count. The car is moved at once here, while the toggle path
    /// moves it after a one-second delay.
    /// </summary>
    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (lapsMode)
            {
                ResetClutchControl();
            }
            else
            {
                MoveMeToIncline();
            }
        }
    }

    /// <summary>
    /// lapsMode is set before the delayed move is scheduled, so a trigger exit during the delay
    /// already uses the new mode.
    /// </summary>
    public void ToggleLapsInclineModes()
    {
        if (LapsInclineToggle.isOn)
        {
            lapsMode = true;
            InvokeReseCC();
        }
        else
        {
            lapsMode = false;
            InvokeToggleLapsIncline();
        }
    }

    /// <summary>
    /// Sets every object in controlnamesObjects to match GameManager's showNamesToggle, whatever
    /// the value of showingNames.
    /// </summary>
    public void ToggleShowControlNames()
    {

        if (gameManager.showNamesToggle.isOn)
        {
            for (int i = 0; i < controlnamesObjects.Count; i++)
            {
                controlnamesObjects[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < controlnamesObjects.Count; i++)
            {
                controlnamesObjects[i].SetActive(false);
            }
        }
    }

    void OnEnable()
    {
        if (gameManager.PCcontrols)
        {
            ControlsBtn.SetActive(true);
        }

        if (Camera.main != null)
        {
            Camera.main.farClipPlane = 500f;
        }

        for (int i = 0; i < uneededCC.Count; i++)
        {
            uneededCC[i].SetActive(false);
        }
        showingNames = false;
        ToggleShowControlNames();
        skyLine.SetActive(true);
        SequencesBtn.SetActive(false);
        // Invoke finds the method by its name string, so renaming OpenpanelBgnnr would silently
        // stop the panel from opening.
        Invoke("OpenpanelBgnnr", 0.5f);
        finishObject.SetActive(true);
        // The cone stands 30 units along z from its first position for each saved lap. For
        // example, 3 laps gives +90, however often this mode is enabled. The laps field is only
        // the default when no value has been saved.
        if (coneStartZ == null) coneStartZ = cone.transform.position.z;
        cone.transform.position = new Vector3(cone.transform.position.x, cone.transform.position.y, coneStartZ.Value + (PlayerPrefs.GetInt(saveKey, laps)) * 30);
        blockOld.SetActive(false);

        if (lapsTxtObj != null)
        {
            lapsTxtObj.gameObject.SetActive(true);
        }

        infoButton.SetActive(true);

        // Load saved laps
        laps = PlayerPrefs.GetInt(saveKey, 0);
        // Shows the lap count just loaded, which defaults to 0 when nothing has been saved.
        UpdateLapsUI();
    }

    public void InvokeReseCC()
    {
        // Also invoked by name, so the move back to the start happens one second after the toggle.
        // ResetBeginnerMOde runs now and again inside ResetClutchControl.
        Invoke("ResetClutchControl", 1f);
        gameManager.ResetBeginnerMOde();
    }

    private void InvokeToggleLapsIncline()
    {
        Invoke("MoveMeToIncline", 1f);
        gameManager.ResetBeginnerMOde();
    }
    public void ResetClutchControl()
    {
        subText2.SetActive(false);
        canAdd = false;

        // Takes only x and z from startSpot and keeps the car's current y. Velocities are then
        // zeroed so the car carries no motion into the new run.
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.rigid.position = new Vector3(
      startSpot.position.x, RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.rigid.position.y, startSpot.position.z);
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.rigid.linearVelocity = Vector3.zero;
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.rigid.angularVelocity = Vector3.zero;
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.rigid.linearDamping = 0.01f;
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.rigid.rotation = startSpot.rotation;
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.indicatorsOn = RCC_CarControllerV3.IndicatorsOn.Off;
        // Gear and direction go back to 0 so every run starts from the same drivetrain state.
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.currentGear = 0;
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.direction = 0;

        gameManager.resetSBelt();

        blockOld.SetActive(false);
        // Closing the panel also re-enables the Vehicle and Camera input maps, so the player can
        // drive right after the reset.
        ClosepanelBgnnrAndStartGame();
        gameManager.ResetBeginnerMOde();
    }

    private void MoveMeToIncline()
    {
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.rigid.position = new Vector3(
              InclineModeSpot.position.x, RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.rigid.position.y, InclineModeSpot.position.z);
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.rigid.linearVelocity = Vector3.zero;
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.rigid.angularVelocity = Vector3.zero;
        // The car faces the opposite way from InclineModeSpot's forward. Unlike
        // ResetClutchControl, this path leaves gear, direction, damping and the seat belt as they
        // are.
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.rigid.rotation = InclineModeSpot.rotation * Quaternion.Euler(0f, 180f, 0f);
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.indicatorsOn = RCC_CarControllerV3.IndicatorsOn.Off;

        ClosepanelBgnnrAndStartGame();
    }

    /// <summary>
    /// A lap counts only if canAdd is set and the car is in automatic gear or not using the
    /// automatic clutch. For example, canAdd true, AutomaticGear false and UseAutomaticClutch true
    /// shows "0 Lap added" and subText2.
    /// </summary>
    public void AddLap()
    {
        if (!started) return;

        if (canAdd && (RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.AutomaticGear ||
            !RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.UseAutomaticClutch))
        {
            // Lap logic
            laps++;
            subText.text = "1 Lap added";
            canAdd = false;

            // Save to PlayerPrefs
            PlayerPrefs.SetInt(saveKey, laps);
            // Writes the new count to disk right away, so it survives quitting before any later
            // save.
            PlayerPrefs.Save();

            UpdateLapsUI();
        }
        else
        {
            subText.text = "0 Lap added";
            subText2.SetActive(true);
        }

        started = false;
    }

    void Start()
    {
        if (gameManager.PCcontrols)
        {
            ControlsBtn.SetActive(true);
        }
    }

    private void UpdateLapsUI()
    {
        if (lapsText != null)
        {
            // The denominator is fixed text, and the count is not capped. For example, 7 laps
            // shows "Laps: 7/20", and 21 laps would show "Laps: 21/20".
            lapsText.text = "Laps: " + laps.ToString() + "/20";
        }
    }

    /// <summary>
    /// The cone keeps its place until the next OnEnable recomputes it from the saved count.
    /// </summary>
    public void ResetLaps()
    {
        laps = 0;
        PlayerPrefs.SetInt(saveKey, 0);
        PlayerPrefs.Save();
        UpdateLapsUI();
    }


    public void ToggleBeginnerPanel()
    {
        if (mainUIpanel == null)
        {
            Debug.LogError("mainUIpanel is not assigned!");
            return;
        }

        if (mainUIpanel.activeSelf)
        {
            mainUIpanel.SetActive(false);
        }
        else
        {
            mainUIpanel.SetActive(true);
        }
    }

    /// <summary>
    /// Opening the panel hands input to the UI: the cursor is freed and the Vehicle and Camera maps
    /// are disabled. ClosepanelBgnnrAndStartGame undoes these steps.
    /// </summary>
    public void OpenpanelBgnnr()
    {
        if (panelBgnnr == null)
        {
            Debug.LogError("panelBgnnr is not assigned in GameManager!");
            return;
        }

        panelBgnnr.SetActive(true);
        mainUIpanel.SetActive(false);

        // Passing false skips inactive children, so the button selected for keyboard or gamepad
        // navigation is one the player can see.
        Button button = panelBgnnr.GetComponentInChildren<Button>(false);
        if (button != null && EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(button.gameObject);
        }

        // Centralized cursor unlocking
        if (RCC_Settings.Instance != null)
        {
            // The cursor is unlocked only when RCC_Settings exists.
            RCC_Settings.Instance.lockAndUnlockCursor = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }

        // --- Input Switch: Disable game controls, enable UI ---
        var uiActions = RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance();
        if (uiActions != null)
        {
            uiActions.Vehicle.Disable();
            uiActions.Camera.Disable();
            uiActions.UI.Enable();
        }
        else
        {
            Debug.LogError("Input Actions instance is not available from RCC_InputManager!");
        }
    }

    public void ClosepanelBgnnrAndStartGame()
    {
        if (panelBgnnr == null)
        {
            Debug.LogError("panelBgnnr is not assigned in GameManager!");
            return;
        }

        // The main panel is shown only below 5 laps with the mobile controller off. At 5 or more
        // laps it keeps whatever state it already had.
        if (laps < 5 && !RCC_Settings.Instance.mobileControllerEnabled)
        {
            mainUIpanel.SetActive(true);
        }

        panelBgnnr.SetActive(false);

        if (lapsMode)
        {
            gameManager.showGenNoticeFree("Try to start the vehicle, drive around the tree and park inside the circle by the right");

        }
        else
        {
            gameManager.showGenNoticeFree("Try to start the vehicle, drive up the ramp on the left, stop by the sign and then drive off again.");

        }

        // Centralized cursor management
        gameManager.ToggleCursorState(false);

        // --- Input Switch: Enable game controls, disable UI ---
        var gameActions = RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance();
        // Reverses OpenpanelBgnnr: the Vehicle and Camera maps are enabled and the UI map is
        // disabled.
        if (gameActions != null)
        {
            gameActions.Vehicle.Enable();
            gameActions.Camera.Enable();
            gameActions.UI.Disable();
        }
        else
        {
            Debug.LogError("Input Actions instance is not available from RCC_InputManager!");
        }
    }
}
