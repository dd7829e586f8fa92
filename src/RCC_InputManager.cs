/*
 * Reads Unity Input System actions from one static generated action wrapper and turns them into
 * two outputs: an RCC_Inputs snapshot (throttle, brake, steer, clutch, orbit, blind-spot flags)
 * rewritten every frame from Update, and a large set of static events raised from action
 * callbacks. Awake locates GameManager by object name and then creates the wrapper once. Saved
 * binding overrides are loaded from PlayerPrefs, callbacks are registered, and only then are the
 * actions enabled. Release callbacks for controls such as gears, lights, wipers, indicators,
 * handbrake and ignition start coroutines that wait a frame (1.3 s for ignition) and, only when
 * GameManager flags a physical steering wheel, raise off or neutral events if no related control
 * is still held. OnDestroy detaches the callbacks and disposes the static wrapper, so the next
 * instance rebuilds it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;

/// <summary>
/// Derives from RCC_Singleton with itself as the type argument. The action wrapper lives in a
/// static field and is shared by all instances, while the inputs snapshot, flags and coroutines
/// belong to the instance.
/// </summary>
public class RCC_InputManager : RCC_Singleton<RCC_InputManager>
{
    public delegate void BoolEvent(bool state);
    public delegate void ButtonPressEvent();
    /// <summary>
    /// Static, so every instance sees the same wrapper. It is created lazily by
    /// EnsureInputActionsInitialized and set back to null only in OnDestroy, which makes the next
    /// call create, rebind and re-register a fresh one.
    /// </summary>
    private static RCC_InputActions inputActionsInstance;
    /// <summary>
    /// Rewritten field by field in ProcessContinuousInputs each frame. Awake replaces the object
    /// built by this initializer, so only references read after Awake see the live values.
    /// </summary>
    public RCC_Inputs inputs = new RCC_Inputs();
    /// <summary>
    /// Found by object name in Awake and left null when no such object exists. When it is null,
    /// throttle ramping and flick sampling are skipped, LookBothSides does nothing, and every
    /// delayed off or neutral check exits early.
    /// </summary>
    private GameManager gameManager;

    /// <summary>
    /// Handle of the pending ignition-off check. It is kept so that a new ignition release or
    /// CancelIgnitionOffCheck can stop the earlier check. As a result, at most one check started by
    /// Callback_Ignition_Released is pending at a time.
    /// </summary>
    private Coroutine ignitionOffCoroutine;

    /// <summary>
    /// Orbit stick value from the previous sample. Update compares it with the current sample,
    /// taken 0.05 s or more later, to get the X change.
    /// </summary>
    private Vector2 lastOrbitInput = Vector2.zero;
    /// <summary>
    /// A change in orbit X greater than 0.7 between two samples qualifies. Half of this value,
    /// 0.35, is the minimum magnitude the stick must have held on the opposite side before the
    /// move.
    /// </summary>
    private float flickThreshold = 0.7f; // How fast the stick needs to move to count as a flick (though we are using position thresholds)
    /// <summary>
    /// Minimum gap after lastFlickTime before another flick may be recorded.
    /// </summary>
    private float flickTimeWindow = 0.15f; // Time window to register a flick (prevents jitter)
    private float flickCheckInterval = 0.05f; // Check the input value every 50ms
    /// <summary>
    /// Time.time of the last recorded flick. It starts at 0, so no flick is recorded until
    /// Time.time exceeds 0.15 s.
    /// </summary>
    private float lastFlickTime = 0f;
    /// <summary>
    /// Accumulates Time.deltaTime. It is reset to 0 after each sampling pass, including passes
    /// where the orbit action is missing or disabled.
    /// </summary>
    private float timeSinceLastFlickCheck = 0f;

    /// <summary>
    /// Copied unchanged into inputs.gearInput every frame on the non-mobile path. It starts at -2,
    /// and no code in this class assigns it afterwards.
    /// </summary>
    public int logitechGear = -2;
    /// <summary>
    /// Driven by the two Launch lambdas in RegisterInputCallbacks: set true on performed and false
    /// on canceled. It therefore reads as held or not held.
    /// </summary>
    public bool isLaunchPressed = false;
    public bool gyroUsed = false;
    public bool logitechSteeringUsed = false;
    public bool logitechHShifterUsed = false;
    /// <summary>
    /// Set true the first time Throttle2 is performed. It is never reset in this class.
    /// </summary>
    public bool mirrorsAdjusted = false;
    /// <summary>
    /// Set true the first time Throttle3 is performed. It is never reset in this class.
    /// </summary>
    public bool seatAdjusted = false;
    /// <summary>
    /// Current gear range. ToggleGearRangeMobile and Callback_Vehicle_GearRangeToggle both flip it
    /// and then pass the new value to OnGearRangeToggle, so subscribers receive the state after the
    /// flip.
    /// </summary>
    public bool inHighRange = false;
    #region Events
    /// <summary>
    /// Carries fixed gear numbers 1 to 6 from the numbered gear actions and from SyncHardwareState.
    /// Reverse and neutral use OnReverseGear and OnNGear instead.
    /// </summary>
    public static event System.Action<int> OnSetGear;
    /// <summary>
    /// All events are static and raised with null-conditional invoke, so having no subscribers is
    /// harmless. OnDestroy detaches action callbacks but does not clear these events, so
    /// subscribers must remove themselves.
    /// </summary>
    public static event ButtonPressEvent OnStartStopEngine;
    public static event ButtonPressEvent OnOptions;
    public static event ButtonPressEvent OnBtn1;
    public static event ButtonPressEvent OnBtn2;
    public static event ButtonPressEvent OnBtn3;
    public static event ButtonPressEvent OnBtn4;
    public static event ButtonPressEvent OnBtn5;
    public static event ButtonPressEvent OnBtn6;
    public static event ButtonPressEvent OnBtn7;
    public static event ButtonPressEvent OnBtn8;
    public static event ButtonPressEvent OnBtn9;
    public static event ButtonPressEvent OnEsc;
    public static event ButtonPressEvent OnLookBothSides;
    public static event ButtonPressEvent OnEnter;
    public static event ButtonPressEvent OnReverseGear;
    public static event ButtonPressEvent OnHooter;
    public static event ButtonPressEvent OnLowBeamHeadlights;
    public static event ButtonPressEvent OnHighBeamHeadlights;
    public static event ButtonPressEvent OnChangeCamera;
    public static event ButtonPressEvent OnHandbrake;
    public static event ButtonPressEvent OnRescue;
    public static event ButtonPressEvent OnResetCamera;
    public static event ButtonPressEvent OnUTurn;
    public static event ButtonPressEvent OnFillUp;
    public static event ButtonPressEvent OnIndicatorLeft;
    public static event ButtonPressEvent OnIndicatorRight;
    public static event ButtonPressEvent OnIndicatorHazard;
    public static event ButtonPressEvent OnInteriorlights;
    public static event ButtonPressEvent OnGearShiftUp;
    public static event ButtonPressEvent OnGearShiftDown;
    public static event ButtonPressEvent OnNGear;
    /// <summary>
    /// Receives the new value of inHighRange after it has been flipped.
    /// </summary>
    public static event BoolEvent OnGearRangeToggle;
    public static event ButtonPressEvent OnRecord;
    public static event ButtonPressEvent OnReplay;
    /// <summary>
    /// The bool events in this block get true when the action is performed and false when it is
    /// canceled, so they describe a held state rather than a single press.
    /// </summary>
    public static event BoolEvent OnSlowMotion;
    public static event BoolEvent OnLookBack;
    public static event BoolEvent OnLookBehind;
    public static event ButtonPressEvent OnTrailerDetach;
    public static event ButtonPressEvent OnOpenVehicleActionsMenuPerformed;
    public static event ButtonPressEvent OnContextualAction;
    /// <summary>
    /// Also raised by InvokeShowLeftMirror, so callers outside the action system produce the same
    /// true/false sequence.
    /// </summary>
    public static event BoolEvent OnHoldShowLeftMirror;
    /// <summary>
    /// Also raised by InvokeShowRightMirror.
    /// </summary>
    public static event BoolEvent OnHoldShowRightMirror;
    public static event ButtonPressEvent OnThrottle2;
    public static event ButtonPressEvent OnThrottle3;
    public static event ButtonPressEvent OnIgnitionOn;
    public static event ButtonPressEvent OnIgnitionStart;
    /// <summary>
    /// Never raised directly by an action. Only CheckForIgnitionOffCoroutine raises it, 1.3 s after
    /// IgnitionOn is released.
    /// </summary>
    public static event ButtonPressEvent OnIgnitionOff;
    /// <summary>
    /// This event and OnWipersOff, OnIndicatorsOff, OnHandbrakeOff and OnHazardOff come only from
    /// the delayed checks, which require gameManager.physicalSteeringWheel.
    /// </summary>
    public static event ButtonPressEvent OnLightsOff;
    public static event ButtonPressEvent OnWipersSlow;
    public static event ButtonPressEvent OnWipersFast;
    public static event ButtonPressEvent OnWipersOff;
    public static event ButtonPressEvent OnIndicatorsOff;
    /// <summary>
    /// Raised on Beltup performed and by SyncHardwareState when the belt control is held. The
    /// canceled event below is its release counterpart.
    /// </summary>
    public static event ButtonPressEvent OnBeltUpPerformed;
    public static event ButtonPressEvent OnBeltUpCanceled;
    public static event ButtonPressEvent OnHandbrakeOff;
    public static event ButtonPressEvent OnHazardOff;
    /// <summary>
    /// Gets the raw handbrake axis on performed and 0 on release. SyncHardwareState sends 1 when a
    /// held handbrake reads 0.1 or less.
    /// </summary>
    public static event System.Action<float> OnHandbrakeFloat;
    #endregion
    #region Initialization

    /// <summary>
    /// Resolves GameManager and resets the snapshot, then ensures the shared wrapper exists. If
    /// another instance already created the wrapper, this instance registers no callbacks of its
    /// own, and events keep flowing through the creator's handlers.
    /// </summary>
    private void Awake()
    {
        // Find and store a reference to GameManager
        GameObject gameManagerObject = GameObject.Find("GameManager");
        // GameObject.Find returns null when no active object has that name; gameManager then stays
        // null for the lifetime of this instance.
        if (gameManagerObject != null)
        {
            gameManager = gameManagerObject.GetComponent<GameManager>();
        }

        // Replaces the snapshot that the field initializer created.
        inputs = new RCC_Inputs();

        EnsureInputActionsInitialized();
    }

    /// <summary>
    /// The same flip-and-notify step as the GearRangeToggle action callback, callable from outside.
    /// Unlike the action binding, it does not depend on the isCode14Enabled preference.
    /// </summary>
    public void ToggleGearRangeMobile()
    {
        inHighRange = !inHighRange;
        OnGearRangeToggle?.Invoke(inHighRange);
    }

    /// <summary>
    /// One-time setup of the static wrapper. When the wrapper already exists it returns
    /// immediately, so repeated calls from GetInputActionsInstance do no work.
    /// </summary>
    private void EnsureInputActionsInitialized()
    {
        if (inputActionsInstance == null)
        {
            inputActionsInstance = new RCC_InputActions();

            // APPLY SAVED BINDINGS BEFORE ENABLING THE ACTIONS
            string rebinds = PlayerPrefs.GetString("RCC_Rebinds");
            // When no overrides are stored, the default bindings from the generated asset stay in
            // effect.
            if (!string.IsNullOrEmpty(rebinds))
            {
                inputActionsInstance.asset.LoadBindingOverridesFromJson(rebinds);
            }

            // Registration happens only here, once per wrapper. The handlers are bound to
            // whichever instance created the wrapper.
            RegisterInputCallbacks();
            inputActionsInstance.Enable();
        }
    }

    /// <summary>
    /// Hands out the shared wrapper, creating it on demand. Callers get the same object, so
    /// disabling or rebinding it changes what this manager reads as well.
    /// </summary>
    public RCC_InputActions GetInputActionsInstance()
    {
        EnsureInputActionsInitialized();
        return inputActionsInstance;
    }
    /// <summary>
    /// Stops a pending delayed ignition-off check so that OnIgnitionOff is not raised for the
    /// current release. It does nothing when no check is pending.
    /// </summary>
    public void CancelIgnitionOffCheck()
    {
        if (ignitionOffCoroutine != null)
        {
            Debug.Log("Canceling pending IgnitionOff check.");
            StopCoroutine(ignitionOffCoroutine);
            ignitionOffCoroutine = null;
        }
    }
    #endregion

    #region Update Loop

    /// <summary>
    /// Refreshes the inputs snapshot first. It then runs the orbit flick sampler only for
    /// non-mobile control, with a GameManager whose useFlicks is set and an existing wrapper.
    /// </summary>
    private void Update()
    {
        ProcessContinuousInputs();

        if (!RCC_Settings.Instance.mobileControllerEnabled && gameManager != null && inputActionsInstance != null && gameManager.useFlicks)
        {
            // Sampling is time-based rather than per frame. At 144 fps roughly every 8th frame is
            // sampled, and at 30 fps every second frame, since 2 × 0.033 s is at least 0.05 s.
            timeSinceLastFlickCheck += Time.deltaTime;

            // Only check the input manually at the defined interval
            if (timeSinceLastFlickCheck >= flickCheckInterval)
            {
                var orbitAction = inputActionsInstance.Camera.Orbit;
                if (orbitAction != null && orbitAction.enabled)
                {
                    // Worked example: previous X -0.9 and current X 0.1 give movementX 1.0, above
                    // 0.7. The signs differ and -0.9 is below -0.35, so once 0.15 s have passed
                    // since the last flick, lastFlickTime is updated.
                    Vector2 currentOrbitInput = orbitAction.ReadValue<Vector2>();

                    // --- X-Axis "Flick" Logic ---
                    // Calculate how far the input moved on the X-axis since the LAST check
                    float movementX = currentOrbitInput.x - lastOrbitInput.x;

                    // Check if the X-movement exceeds the threshold and enough time has passed
                    if (Mathf.Abs(movementX) > flickThreshold && Time.time > lastFlickTime + flickTimeWindow)
                    {
                        // Check for direction change (we check if the current input is zero OR if the direction has changed)
                        if (Mathf.Approximately(currentOrbitInput.x, 0) || Mathf.Sign(currentOrbitInput.x) != Mathf.Sign(lastOrbitInput.x))
                        {
                            // Check for the Left-to-Center/Right triggers
                            if (movementX > 0 && lastOrbitInput.x < -flickThreshold / 2)
                            {
                                // Left-to-right case: the stick moved right from a position
                                // further left than -0.35.
                                lastFlickTime = Time.time;
                            }
                            // Right-to-left case. Example: previous X 0.8 and current X 0 give
                            // movementX -0.8. The current value is approximately zero and 0.8
                            // exceeds 0.35, so the flick time is recorded.
                            if (movementX < 0 && lastOrbitInput.x > flickThreshold / 2)
                            {
                                lastFlickTime = Time.time;
                            }
                        }
                    }

                    // Save the current input for the next check
                    lastOrbitInput = currentOrbitInput;
                }
                // Reset inside the interval branch, so the next sample comes at least 0.05 s
                // later. lastOrbitInput is only updated when the orbit action is enabled.
                timeSinceLastFlickCheck = 0f;
            }
        }
    }
    /// <summary>
    /// Static, so settings code can apply new bindings without an instance. Before the wrapper
    /// exists it does nothing, and EnsureInputActionsInitialized loads the same stored overrides
    /// when it creates the wrapper.
    /// </summary>
    public static void RefreshBindings()
    {
        if (inputActionsInstance != null)
        {
            // 1. Completely wipe all old memory/overrides
            inputActionsInstance.RemoveAllBindingOverrides();

            // 2. Load the fresh, newly saved bindings from JSON into memory
            string rebinds = PlayerPrefs.GetString("RCC_Rebinds");
            if (!string.IsNullOrEmpty(rebinds))
            {
                inputActionsInstance.asset.LoadBindingOverridesFromJson(rebinds);
            }

            // 3. Toggle Disable and Enable so the new bindings take effect
            inputActionsInstance.Disable();
            inputActionsInstance.Enable();

            Debug.Log("RCC_InputManager: Controls Refreshed successfully at Runtime!");
        }
    }
    /// <summary>
    /// Attaches a handler to each action phase. Most performed phases forward straight to an event,
    /// and canceled phases on latching wheel controls start delayed checks. OnDestroy removes the
    /// named handlers one by one, so a new binding needs a matching removal there.
    /// </summary>
    private void RegisterInputCallbacks()
    {
        if (inputActionsInstance == null) return;

        inputActionsInstance.Vehicle.StartStopEngine.performed += Callback_Vehicle_StartStopEngine;
        // Launch, Throttle2 and Throttle3 are null-checked before subscribing, while the other
        // actions are used directly.
        if (inputActionsInstance.Vehicle.Launch != null)
        {
            inputActionsInstance.Vehicle.Launch.performed += (ctx) => { isLaunchPressed = true; };
            inputActionsInstance.Vehicle.Launch.canceled += (ctx) => { isLaunchPressed = false; };
        }
        if (inputActionsInstance.Vehicle.Throttle2 != null)
        {
            inputActionsInstance.Vehicle.Throttle2.performed += Callback_Vehicle_Throttle2;
        }
        if (inputActionsInstance.Vehicle.Throttle3 != null)
        {
            inputActionsInstance.Vehicle.Throttle3.performed += Callback_Vehicle_Throttle3;
        }
        inputActionsInstance.Vehicle.LowBeamLights.performed += Callback_Vehicle_LowBeamLights;
        inputActionsInstance.Vehicle.HighBeamLights.performed += Callback_Vehicle_HighBeamLights;
        inputActionsInstance.Vehicle.LowBeamLights.canceled += Callback_Lights_Released;
        inputActionsInstance.Vehicle.HighBeamLights.canceled += Callback_Lights_Released;

        inputActionsInstance.Vehicle.IndicatorLeft.performed += Callback_Vehicle_IndicatorLeft;
        inputActionsInstance.Vehicle.IndicatorRight.performed += Callback_Vehicle_IndicatorRight;
        inputActionsInstance.Vehicle.IndicatorLeft.canceled += Callback_Indicator_Released;
        inputActionsInstance.Vehicle.IndicatorRight.canceled += Callback_Indicator_Released;

        inputActionsInstance.Vehicle.IndicatorHazard.performed += Callback_Vehicle_IndicatorHazard;
        inputActionsInstance.Vehicle.IndicatorHazard.canceled += Callback_Hazard_Released;

        // A handbrake press raises both the plain event and the analog value read from the action
        // at that moment.
        inputActionsInstance.Vehicle.Handbrake.performed += (ctx) =>
        {
            OnHandbrake?.Invoke();
            OnHandbrakeFloat?.Invoke(ctx.ReadValue<float>());
        };
        // On release, the analog event is sent 0 first, then the delayed handbrake-off check
        // starts. Subscribers to OnHandbrakeFloat therefore see 0 one frame before any
        // OnHandbrakeOff.
        inputActionsInstance.Vehicle.Handbrake.canceled += (ctx) =>
        {
            OnHandbrakeFloat?.Invoke(0f);
            Callback_Handbrake_Released(ctx);
        };
        inputActionsInstance.Vehicle.InteriorLights.performed += Callback_Vehicle_InteriorLights;
        inputActionsInstance.Vehicle.GearShiftUp.performed += Callback_Vehicle_GearShiftUp;
        inputActionsInstance.Vehicle.GearShiftDown.performed += Callback_Vehicle_GearShiftDown;
        inputActionsInstance.Vehicle.NGear.performed += Callback_Vehicle_NGear;

        // Reverse has both a press event and a release handler. The release runs the same neutral
        // check as the numbered gears.
        inputActionsInstance.Vehicle.RGear.performed += Callback_Vehicle_RGear;
        inputActionsInstance.Vehicle.RGear.canceled += Callback_RGear_Released;
        inputActionsInstance.Vehicle.Hooter.performed += Callback_Vehicle_Hooter;
        inputActionsInstance.Vehicle.TrailerDetach.performed += Callback_Vehicle_TrailerDetach;
        inputActionsInstance.Vehicle.NOS.performed += Callback_Vehicle_NOS_ContextualAction;
        // GearRangeToggle is bound only when the stored isCode14Enabled preference equals 1 at the
        // moment the wrapper is created. A later change to the preference takes effect only when a
        // new wrapper is built.
        if (PlayerPrefs.GetInt("isCode14Enabled", 0) == 1)
            inputActionsInstance.Vehicle.GearRangeToggle.performed += Callback_Vehicle_GearRangeToggle;
        inputActionsInstance.Camera.ChangeCamera.performed += Callback_Camera_ChangeCamera;
        // RCCMirrors goes to Callback_Camera_LookBothSides, which separates hold from tap by the
        // interaction that completed.
        inputActionsInstance.Camera.RCCMirrors.performed += Callback_Camera_LookBothSides;
        inputActionsInstance.Camera.LookBack.performed += Callback_Camera_LookBack_Performed;
        inputActionsInstance.Camera.LookBack.canceled += Callback_Camera_LookBack_Canceled;
        inputActionsInstance.Camera.LookBehind.performed += Callback_Camera_LookBehind_Performed;
        inputActionsInstance.Camera.LookBehind.canceled += Callback_Camera_LookBehind_Canceled;

        // PageUp and PageDown act as held mirror views: true while pressed, false on release.
        inputActionsInstance.Camera.PageUp.performed += (ctx) => OnHoldShowLeftMirror?.Invoke(true);
        inputActionsInstance.Camera.PageUp.canceled += (ctx) => OnHoldShowLeftMirror?.Invoke(false);
        inputActionsInstance.Camera.PageDown.performed += (ctx) => OnHoldShowRightMirror?.Invoke(true);
        inputActionsInstance.Camera.PageDown.canceled += (ctx) => OnHoldShowRightMirror?.Invoke(false);
        inputActionsInstance.Optional.SlowMotion.performed += Callback_Optional_SlowMotion_Performed;
        inputActionsInstance.Optional.SlowMotion.canceled += Callback_Optional_SlowMotion_Canceled;
        inputActionsInstance.Optional.Record.performed += Callback_Optional_Record;
        inputActionsInstance.Optional.Replay.performed += Callback_Optional_Replay;
        inputActionsInstance.Valvovik.OpenVehicleActionsMenu.performed += Callback_Valvovik_OpenVehicleActionsMenu;
        inputActionsInstance.Valvovik.ESC.performed += Callback_Valvovik_Esc;
        inputActionsInstance.Valvovik.Rescue.performed += Callback_Valvovik_Rescue;
        inputActionsInstance.Valvovik.UTurn.performed += Callback_Valvovik_UTurn;
        inputActionsInstance.Valvovik.Fillup.performed += Callback_Valvovik_FillUp;
        inputActionsInstance.Valvovik.Options.performed += Callback_Valvovik_Options;
        inputActionsInstance.Valvovik.BTN1.performed += Callback_Valvovik_BTN1;
        inputActionsInstance.Valvovik.BTN2.performed += Callback_Valvovik_BTN2;
        inputActionsInstance.Valvovik.BTN3.performed += Callback_Valvovik_BTN3;
        inputActionsInstance.Valvovik.BTN4.performed += Callback_Valvovik_BTN4;
        inputActionsInstance.Valvovik.BTN5.performed += Callback_Valvovik_BTN5;
        inputActionsInstance.Valvovik.BTN6.performed += Callback_Valvovik_BTN6;
        inputActionsInstance.Valvovik.BTN7.performed += Callback_Valvovik_BTN7;
        inputActionsInstance.Valvovik.BTN8.performed += Callback_Valvovik_BTN8;
        inputActionsInstance.Valvovik.BTN9.performed += Callback_Valvovik_BTN9;
        inputActionsInstance.Valvovik.ENTER.performed += Callback_Valvovik_Enter;
        inputActionsInstance.Valvovik.Resetcamera.performed += Callback_Valvovik_ResetCamera;

        // --- GEARS ---
        inputActionsInstance.Vehicle._1stGear.performed += Callback_Vehicle_1stGear;
        inputActionsInstance.Vehicle._2ndGear.performed += Callback_Vehicle_2ndGear;
        inputActionsInstance.Vehicle._3rdGear.performed += Callback_Vehicle_3rdGear;
        inputActionsInstance.Vehicle._4thGear.performed += Callback_Vehicle_4thGear;
        inputActionsInstance.Vehicle._5thGear.performed += Callback_Vehicle_5thGear;
        inputActionsInstance.Vehicle._6thGear.performed += Callback_Vehicle_6thGear;

        // Cancel events (used for neutral detection)
        inputActionsInstance.Vehicle._1stGear.canceled += Callback_Gear_Released;
        inputActionsInstance.Vehicle._2ndGear.canceled += Callback_Gear_Released;
        inputActionsInstance.Vehicle._3rdGear.canceled += Callback_Gear_Released;
        inputActionsInstance.Vehicle._4thGear.canceled += Callback_Gear_Released;
        inputActionsInstance.Vehicle._5thGear.canceled += Callback_Gear_Released;
        inputActionsInstance.Vehicle._6thGear.canceled += Callback_Gear_Released;

        // --- PHYSICAL HARDWARE TRIGGERS ---
        inputActionsInstance.Valvovik.Beltup.performed += Callback_Valvovik_BeltUp_Performed;
        inputActionsInstance.Valvovik.Beltup.canceled += Callback_Valvovik_BeltUp_Canceled;

        // IgnitionOn has a release handler but IgnitionStart does not. The ignition-off check
        // instead looks at whether IgnitionStart is still pressed when its delay ends.
        inputActionsInstance.Vehicle.IgnitionOn.performed += Callback_Vehicle_IgnitionOn;
        inputActionsInstance.Vehicle.IgnitionStart.performed += Callback_Vehicle_IgnitionStart;
        inputActionsInstance.Vehicle.IgnitionOn.canceled += Callback_Ignition_Released;

        // Both wiper speeds share one release handler, which reports off only when neither speed
        // is still held.
        inputActionsInstance.Vehicle.WipersSlow.performed += Callback_Vehicle_WipersSlow;
        inputActionsInstance.Vehicle.WipersFast.performed += Callback_Vehicle_WipersFast;
        inputActionsInstance.Vehicle.WipersSlow.canceled += Callback_Wipers_Released;
        inputActionsInstance.Vehicle.WipersFast.canceled += Callback_Wipers_Released;
    }
    /// <summary>
    /// Fills the snapshot each frame from either the action wrapper or
    /// RCC_MobileButtons.mobileInputs. The source is chosen every frame by
    /// RCC_Settings.Instance.mobileControllerEnabled.
    /// </summary>
    private void ProcessContinuousInputs()
    {
        if (inputActionsInstance == null) return;

        if (!RCC_Settings.Instance.mobileControllerEnabled)
        {
            // One signed axis carries both directions: positive becomes throttle, and negative
            // becomes reverse, which is merged into brake. Example: -0.6 gives throttle 0 and
            // reverse 0.6; with Brake at 0.4, brakeInput is max(0.6, 0.4) = 0.6.
            float accelerationInput = inputActionsInstance.Vehicle.Throttle.ReadValue<float>();
            float throttleInput = Mathf.Max(0, accelerationInput);
            float reverseInput = Mathf.Abs(Mathf.Min(0, accelerationInput));
            float brakeInputFromBtn = inputActionsInstance.Vehicle.Brake.ReadValue<float>();
            float brakeInput = Mathf.Max(reverseInput, brakeInputFromBtn);

            if (gameManager != null)
            {
                // While Throttle1 reads above 0, the ramped gradualThrottle replaces the analog
                // throttle. Example: with speed 2 at 60 fps, each frame adds about 0.033, so
                // starting from 0.3 it reaches 1 in about 21 frames.
                var throttle1Action = inputActionsInstance.Vehicle.Throttle1;
                if (throttle1Action != null && throttle1Action.ReadValue<float>() > 0f)
                {
                    // Once the value reaches 1, the increment and clamp are skipped and it holds
                    // at 1.
                    if (gameManager.gradualThrottle < 1f)
                    {
                        gameManager.gradualThrottle += Time.deltaTime * gameManager.speed;
                        // The 0.3 lower bound means the first held frame already sends at least
                        // 0.3 throttle.
                        gameManager.gradualThrottle = Mathf.Clamp(gameManager.gradualThrottle, 0.3f, 1f);
                    }
                    inputs.throttleInput = gameManager.gradualThrottle;
                }
                else
                {
                    // Releasing Throttle1 snaps the ramp back to its 0.3 floor, so the next hold
                    // starts from 0.3 rather than from where it stopped.
                    if (gameManager.gradualThrottle != 0.3f)
                        gameManager.gradualThrottle = 0.3f;
                    inputs.throttleInput = throttleInput;
                }
            }
            else
            {
                inputs.throttleInput = throttleInput;
            }

            // Written after the throttle branch. Throttle and brake can both be non-zero when the
            // Brake action and positive throttle are held together.
            inputs.brakeInput = brakeInput;
            inputs.steerInput = inputActionsInstance.Vehicle.Steering.ReadValue<float>();
            // Boost is forced to 0 on both paths.
            inputs.boostInput = 0;

            // Automatic Clutch Logic implementation
            if (gameManager != null && gameManager.playerVeh != null && gameManager.playerVeh.UseAutomaticClutch)
                inputs.clutchInput = 0f;
            else
                inputs.clutchInput = inputActionsInstance.Vehicle.Clutch.ReadValue<float>();

            // The gear comes from the public gear field rather than from an action, so -2 passes
            // through until other code assigns a gear.
            inputs.gearInput = logitechGear;

            // The orbit vector is read once per axis. Both reads happen in the same frame, so they
            // come from the same value.
            inputs.orbitX = inputActionsInstance.Camera.Orbit.ReadValue<Vector2>().x;
            inputs.orbitY = inputActionsInstance.Camera.Orbit.ReadValue<Vector2>().y;
            inputs.scroll = inputActionsInstance.Camera.Zoom.ReadValue<Vector2>();
            // The blind-spot actions are optional in the wrapper, and a missing action reports not
            // held. Any positive value counts as held.
            if (inputActionsInstance.Valvovik.BlindSpotLeft != null)
                inputs.checkLeftBlindSpot = inputActionsInstance.Valvovik.BlindSpotLeft.ReadValue<float>() > 0f;
            else
                inputs.checkLeftBlindSpot = false;

            if (inputActionsInstance.Valvovik.BlindSpotRight != null)
                inputs.checkRightBlindSpot = inputActionsInstance.Valvovik.BlindSpotRight.ReadValue<float>() > 0f;
            else
                inputs.checkRightBlindSpot = false;

        }
        else
        {
            // The mobile branch copies only throttle, brake, steer, clutch and the blind-spot
            // flags. Orbit, scroll and gear keep whatever values they last held.
            inputs.throttleInput = RCC_MobileButtons.mobileInputs.throttleInput;
            inputs.brakeInput = RCC_MobileButtons.mobileInputs.brakeInput;
            inputs.steerInput = RCC_MobileButtons.mobileInputs.steerInput;
            inputs.boostInput = 0;
            inputs.clutchInput = RCC_MobileButtons.mobileInputs.clutchInput;
            inputs.checkLeftBlindSpot = RCC_MobileButtons.mobileInputs.checkLeftBlindSpot;
            inputs.checkRightBlindSpot = RCC_MobileButtons.mobileInputs.checkRightBlindSpot;
        }
    }
    /// <summary>
    /// These static helpers raise the same mirror and look events as the action callbacks, with the
    /// caller supplying the held state.
    /// </summary>
    public static void InvokeShowLeftMirror(bool state)
    {
        OnHoldShowLeftMirror?.Invoke(state);
    }

    public static void InvokeShowRightMirror(bool state)
    {
        OnHoldShowRightMirror?.Invoke(state);
    }
    /// <summary>
    /// Raises the same event as LookBack performed (true) and canceled (false).
    /// </summary>
    public static void InvokeLookBack(bool state)
    {
        OnLookBack?.Invoke(state);
    }

    public static void InvokeLookBehind(bool state)
    {
        OnLookBehind?.Invoke(state);
    }

    /// <summary>
    /// Releasing reverse runs the same end-of-frame neutral check as releasing a numbered gear.
    /// </summary>
    private void Callback_RGear_Released(InputAction.CallbackContext context)
    {
        StartCoroutine(CheckForNeutralCoroutine());
    }
    #endregion

    #region Callbacks

    /// <summary>
    /// Each one-line callback ignores the context and forwards to its static event. None of them
    /// checks gameManager, so these events fire even without a GameManager.
    /// </summary>
    private void Callback_Vehicle_StartStopEngine(InputAction.CallbackContext ctx) => OnStartStopEngine?.Invoke();
    private void Callback_Vehicle_LowBeamLights(InputAction.CallbackContext ctx) => OnLowBeamHeadlights?.Invoke();
    private void Callback_Vehicle_HighBeamLights(InputAction.CallbackContext ctx) => OnHighBeamHeadlights?.Invoke();
    private void Callback_Vehicle_IndicatorLeft(InputAction.CallbackContext ctx) => OnIndicatorLeft?.Invoke();
    private void Callback_Vehicle_IndicatorRight(InputAction.CallbackContext ctx) => OnIndicatorRight?.Invoke();
    private void Callback_Vehicle_IndicatorHazard(InputAction.CallbackContext ctx) => OnIndicatorHazard?.Invoke();
    private void Callback_Vehicle_InteriorLights(InputAction.CallbackContext ctx) => OnInteriorlights?.Invoke();
    private void Callback_Vehicle_GearShiftUp(InputAction.CallbackContext ctx) => OnGearShiftUp?.Invoke();
    private void Callback_Vehicle_GearShiftDown(InputAction.CallbackContext ctx) => OnGearShiftDown?.Invoke();
    private void Callback_Vehicle_NGear(InputAction.CallbackContext ctx) => OnNGear?.Invoke();
    private void Callback_Vehicle_RGear(InputAction.CallbackContext ctx) => OnReverseGear?.Invoke();
    private void Callback_Vehicle_Hooter(InputAction.CallbackContext ctx) => OnHooter?.Invoke();
    private void Callback_Vehicle_TrailerDetach(InputAction.CallbackContext ctx) => OnTrailerDetach?.Invoke();
    private void Callback_Vehicle_NOS_ContextualAction(InputAction.CallbackContext ctx) => OnContextualAction?.Invoke();
    /// <summary>
    /// Only reachable when the isCode14Enabled preference was 1 at registration. It flips the range
    /// and reports the new value.
    /// </summary>
    private void Callback_Vehicle_GearRangeToggle(InputAction.CallbackContext ctx)
    {
        inHighRange = !inHighRange;
        OnGearRangeToggle?.Invoke(inHighRange);
    }

    /// <summary>
    /// Besides raising OnThrottle2, it marks mirrorsAdjusted. The flag only ever moves from false
    /// to true.
    /// </summary>
    private void Callback_Vehicle_Throttle2(InputAction.CallbackContext ctx)
    {
        mirrorsAdjusted = true;
        OnThrottle2?.Invoke();
    }
    /// <summary>
    /// Same pattern as Throttle2, for seatAdjusted and OnThrottle3.
    /// </summary>
    private void Callback_Vehicle_Throttle3(InputAction.CallbackContext ctx)
    {
        seatAdjusted = true;
        OnThrottle3?.Invoke();
    }
    private void Callback_Camera_ChangeCamera(InputAction.CallbackContext ctx) => OnChangeCamera?.Invoke();

    /// <summary>
    /// Requires gameManager even for the tap path. A completed HoldInteraction starts GameManager's
    /// five-point observation, and a TapInteraction raises OnLookBothSides. Any other interaction,
    /// or a context that is not performed, does nothing.
    /// </summary>
    private void Callback_Camera_LookBothSides(InputAction.CallbackContext context)
    {
        if (gameManager == null) return;

        if (context.performed)
        {
            if (context.interaction is HoldInteraction)
            {
                gameManager.StartFivePointObservation();
            }
            else if (context.interaction is TapInteraction)
            {
                OnLookBothSides?.Invoke();
            }
        }
    }
    private void Callback_Camera_LookBack_Performed(InputAction.CallbackContext ctx) => OnLookBack?.Invoke(true);
    private void Callback_Camera_LookBack_Canceled(InputAction.CallbackContext ctx) => OnLookBack?.Invoke(false);
    private void Callback_Camera_LookBehind_Performed(InputAction.CallbackContext ctx) => OnLookBehind?.Invoke(true);
    private void Callback_Camera_LookBehind_Canceled(InputAction.CallbackContext ctx) => OnLookBehind?.Invoke(false);
    private void Callback_Optional_SlowMotion_Performed(InputAction.CallbackContext ctx) => OnSlowMotion?.Invoke(true);
    private void Callback_Optional_SlowMotion_Canceled(InputAction.CallbackContext ctx) => OnSlowMotion?.Invoke(false);
    private void Callback_Optional_Record(InputAction.CallbackContext ctx) => OnRecord?.Invoke();
    private void Callback_Optional_Replay(InputAction.CallbackContext ctx) => OnReplay?.Invoke();
    private void Callback_Valvovik_OpenVehicleActionsMenu(InputAction.CallbackContext ctx) => OnOpenVehicleActionsMenuPerformed?.Invoke();
    private void Callback_Valvovik_Esc(InputAction.CallbackContext ctx) => OnEsc?.Invoke();
    private void Callback_Valvovik_Rescue(InputAction.CallbackContext ctx) => OnRescue?.Invoke();
    private void Callback_Valvovik_UTurn(InputAction.CallbackContext ctx) => OnUTurn?.Invoke();
    private void Callback_Valvovik_FillUp(InputAction.CallbackContext ctx) => OnFillUp?.Invoke();
    private void Callback_Valvovik_Options(InputAction.CallbackContext ctx) => OnOptions?.Invoke();
    private void Callback_Valvovik_BTN1(InputAction.CallbackContext ctx) => OnBtn1?.Invoke();
    private void Callback_Valvovik_BTN2(InputAction.CallbackContext ctx) => OnBtn2?.Invoke();
    private void Callback_Valvovik_BTN3(InputAction.CallbackContext ctx) => OnBtn3?.Invoke();
    private void Callback_Valvovik_BTN4(InputAction.CallbackContext ctx) => OnBtn4?.Invoke();
    private void Callback_Valvovik_BTN5(InputAction.CallbackContext ctx) => OnBtn5?.Invoke();
    private void Callback_Valvovik_BTN6(InputAction.CallbackContext ctx) => OnBtn6?.Invoke();
    private void Callback_Valvovik_BTN7(InputAction.CallbackContext ctx) => OnBtn7?.Invoke();
    private void Callback_Valvovik_BTN8(InputAction.CallbackContext ctx) => OnBtn8?.Invoke();
    private void Callback_Valvovik_BTN9(InputAction.CallbackContext ctx) => OnBtn9?.Invoke();
    private void Callback_Valvovik_Enter(InputAction.CallbackContext ctx) => OnEnter?.Invoke();
    private void Callback_Valvovik_ResetCamera(InputAction.CallbackContext ctx) => OnResetCamera?.Invoke();

    /// <summary>
    /// Each numbered gear action sends its fixed number. Pressing 3rd sends 3 whatever gear was
    /// active before.
    /// </summary>
    private void Callback_Vehicle_1stGear(InputAction.CallbackContext ctx) => OnSetGear?.Invoke(1);
    private void Callback_Vehicle_2ndGear(InputAction.CallbackContext ctx) => OnSetGear?.Invoke(2);
    private void Callback_Vehicle_3rdGear(InputAction.CallbackContext ctx) => OnSetGear?.Invoke(3);
    private void Callback_Vehicle_4thGear(InputAction.CallbackContext ctx) => OnSetGear?.Invoke(4);
    private void Callback_Vehicle_5thGear(InputAction.CallbackContext ctx) => OnSetGear?.Invoke(5);
    private void Callback_Vehicle_6thGear(InputAction.CallbackContext ctx) => OnSetGear?.Invoke(6);

    private void Callback_Valvovik_BeltUp_Performed(InputAction.CallbackContext ctx) => OnBeltUpPerformed?.Invoke();
    private void Callback_Vehicle_IgnitionOn(InputAction.CallbackContext ctx) => OnIgnitionOn?.Invoke();
    private void Callback_Vehicle_IgnitionStart(InputAction.CallbackContext ctx) => OnIgnitionStart?.Invoke();
    private void Callback_Vehicle_WipersSlow(InputAction.CallbackContext ctx) => OnWipersSlow?.Invoke();
    private void Callback_Vehicle_WipersFast(InputAction.CallbackContext ctx) => OnWipersFast?.Invoke();

    // Input Release Callbacks (State Check)
    private void Callback_Gear_Released(InputAction.CallbackContext context)
    {
        // A coroutine is started on each release and no handle is kept. Several quick releases
        // therefore run independent checks, each able to raise OnNGear.
        StartCoroutine(CheckForNeutralCoroutine());
    }

    /// <summary>
    /// Restarts the 1.3 s timer: any pending check is stopped first, so only the latest IgnitionOn
    /// release can lead to OnIgnitionOff.
    /// </summary>
    private void Callback_Ignition_Released(InputAction.CallbackContext context)
    {
        if (ignitionOffCoroutine != null)
        {
            StopCoroutine(ignitionOffCoroutine);
        }
        ignitionOffCoroutine = StartCoroutine(CheckForIgnitionOffCoroutine());
    }

    private void Callback_Lights_Released(InputAction.CallbackContext context)
    {
        // One check per release of either beam. OnLightsOff fires only if both beams are up at the
        // end of the frame.
        StartCoroutine(CheckForLightsOffCoroutine());
    }

    private void Callback_Wipers_Released(InputAction.CallbackContext context)
    {
        StartCoroutine(CheckForWipersOffCoroutine());
    }

    private void Callback_Indicator_Released(InputAction.CallbackContext context)
    {
        // Releasing either indicator starts a check that reports off only when neither side is
        // still pressed.
        StartCoroutine(CheckForIndicatorsOffCoroutine());
    }
    private void Callback_Valvovik_BeltUp_Canceled(InputAction.CallbackContext context) => OnBeltUpCanceled?.Invoke();
    private void Callback_Handbrake_Released(InputAction.CallbackContext context)
    {
        // Reached from the handbrake canceled lambda, after it has already sent 0 through
        // OnHandbrakeFloat.
        StartCoroutine(CheckForHandbrakeOffCoroutine());
    }

    private void Callback_Hazard_Released(InputAction.CallbackContext context)
    {
        // Hazard has its own check, separate from the left and right indicators.
        StartCoroutine(CheckForHazardOffCoroutine());
    }
    #endregion

    #region Delayed State Checks
    /// <summary>
    /// Waiting for the end of the frame lets a direct shift register its new gate before deciding
    /// on neutral. Example: releasing 2nd while 3rd is already pressed finds 3rd held and raises
    /// nothing, while releasing 2nd alone raises OnNGear.
    /// </summary>
    private IEnumerator CheckForNeutralCoroutine()
    {
        // Wait one frame for the action to be fully released
        yield return new WaitForEndOfFrame();

        // Neutral is derived from releases only on physical wheel setups; other setups rely on
        // explicit NGear presses.
        if (gameManager == null || !gameManager.physicalSteeringWheel || inputActionsInstance == null) yield break;

        bool isAnyGearPressed = inputActionsInstance.Vehicle._1stGear.IsPressed() ||
                                inputActionsInstance.Vehicle._2ndGear.IsPressed() ||
                                inputActionsInstance.Vehicle._3rdGear.IsPressed() ||
                                inputActionsInstance.Vehicle._4thGear.IsPressed() ||
                                inputActionsInstance.Vehicle._5thGear.IsPressed() ||
                                inputActionsInstance.Vehicle._6thGear.IsPressed() ||
                                inputActionsInstance.Vehicle.RGear.IsPressed();

        // If no gear button is currently held down, invoke the N Gear event
        if (!isAnyGearPressed)
        {
            OnNGear?.Invoke();
        }
    }
    /// <summary>
    /// Re-raises events from the current held state of the latching wheel controls, and only with a
    /// physical wheel. Gears are tested in order 1st to 6th, then reverse, so only the first held
    /// gear is reported, and neutral is reported when none is held.
    /// </summary>
    public void SyncHardwareState()
    {
        if (inputActionsInstance == null || gameManager == null || !gameManager.physicalSteeringWheel) return;

        Debug.Log("Resyncing Hardware State...");

        // Sync Gears
        if (inputActionsInstance.Vehicle._1stGear.IsPressed()) OnSetGear?.Invoke(1);
        else if (inputActionsInstance.Vehicle._2ndGear.IsPressed()) OnSetGear?.Invoke(2);
        else if (inputActionsInstance.Vehicle._3rdGear.IsPressed()) OnSetGear?.Invoke(3);
        else if (inputActionsInstance.Vehicle._4thGear.IsPressed()) OnSetGear?.Invoke(4);
        else if (inputActionsInstance.Vehicle._5thGear.IsPressed()) OnSetGear?.Invoke(5);
        else if (inputActionsInstance.Vehicle._6thGear.IsPressed()) OnSetGear?.Invoke(6);
        else if (inputActionsInstance.Vehicle.RGear.IsPressed()) OnReverseGear?.Invoke();
        else OnNGear?.Invoke();

        // Sync Handbrake 
        if (inputActionsInstance.Vehicle.Handbrake.IsPressed())
        {
            // Force a read of the current raw axis to update the handbrake immediately
            float currentRawValue = inputActionsInstance.Vehicle.Handbrake.ReadValue<float>();
            // A held handbrake reading 0.1 or less is sent as full 1. Example: raw 0.05 sends 1,
            // raw 0.6 sends 0.6.
            OnHandbrakeFloat?.Invoke(currentRawValue > 0.1f ? currentRawValue : 1f);
        }
        else
        {
            OnHandbrakeFloat?.Invoke(0f);
        }

        // Sync Ignition
        if (inputActionsInstance.Vehicle.IgnitionOn.IsPressed()) OnIgnitionOn?.Invoke();

        // Sync Seatbelt
        if (inputActionsInstance.Valvovik.Beltup.IsPressed()) OnBeltUpPerformed?.Invoke();
        else OnBeltUpCanceled?.Invoke();
    }
    /// <summary>
    /// Fires 1.3 s after IgnitionOn is released and raises OnIgnitionOff unless IgnitionStart is
    /// still pressed. The handle is cleared on both exit paths, so CancelIgnitionOffCheck and the
    /// next release find no stale check.
    /// </summary>
    private IEnumerator CheckForIgnitionOffCoroutine()
    {
        yield return new WaitForSeconds(1.3f); // Wait for outtro sound to start

        // The early exit also clears the handle. Otherwise CancelIgnitionOffCheck would try to
        // stop a coroutine that has already finished.
        if (gameManager == null || !gameManager.physicalSteeringWheel || inputActionsInstance == null)
        {
            ignitionOffCoroutine = null;
            yield break;
        }

        // Trigger Ignition Off if the Start button has been released
        if (inputActionsInstance != null && !inputActionsInstance.Vehicle.IgnitionStart.IsPressed())
        {
            OnIgnitionOff?.Invoke();
        }

        ignitionOffCoroutine = null;
    }

    private IEnumerator CheckForLightsOffCoroutine()
    {
        // Waits a frame so that switching from one beam to the other, which releases one action
        // and presses the other, is not reported as lights off.
        yield return new WaitForEndOfFrame();
        if (gameManager == null || !gameManager.physicalSteeringWheel || inputActionsInstance == null) yield break;

        bool anyLightsHeld = inputActionsInstance.Vehicle.LowBeamLights.IsPressed() ||
                             inputActionsInstance.Vehicle.HighBeamLights.IsPressed();

        if (!anyLightsHeld)
        {
            OnLightsOff?.Invoke();
        }
    }

    private IEnumerator CheckForWipersOffCoroutine()
    {
        // Moving between slow and fast wipers is not reported as off, because the other speed is
        // already pressed by the end of the frame.
        yield return new WaitForEndOfFrame();
        if (gameManager == null || !gameManager.physicalSteeringWheel || inputActionsInstance == null) yield break;

        bool anyWipersHeld = inputActionsInstance.Vehicle.WipersSlow.IsPressed() ||
                             inputActionsInstance.Vehicle.WipersFast.IsPressed();

        if (!anyWipersHeld)
        {
            OnWipersOff?.Invoke();
        }
    }

    private IEnumerator CheckForIndicatorsOffCoroutine()
    {
        // Same end-of-frame wait, so a switch from one indicator side to the other does not raise
        // OnIndicatorsOff.
        yield return new WaitForEndOfFrame();
        if (gameManager == null || !gameManager.physicalSteeringWheel || inputActionsInstance == null) yield break;

        bool anyIndicatorsHeld = inputActionsInstance.Vehicle.IndicatorLeft.IsPressed() ||
                                 inputActionsInstance.Vehicle.IndicatorRight.IsPressed();

        if (!anyIndicatorsHeld)
        {
            OnIndicatorsOff?.Invoke();
        }
    }

    /// <summary>
    /// Raises OnHandbrakeOff only if the handbrake is still released one frame after the cancel.
    /// </summary>
    private IEnumerator CheckForHandbrakeOffCoroutine()
    {
        yield return new WaitForEndOfFrame();
        if (gameManager == null || !gameManager.physicalSteeringWheel || inputActionsInstance == null) yield break;

        if (!inputActionsInstance.Vehicle.Handbrake.IsPressed())
        {
            OnHandbrakeOff?.Invoke();
        }
    }

    /// <summary>
    /// Mirrors the handbrake check, using the IndicatorHazard action.
    /// </summary>
    private IEnumerator CheckForHazardOffCoroutine()
    {
        yield return new WaitForEndOfFrame();
        if (gameManager == null || !gameManager.physicalSteeringWheel || inputActionsInstance == null) yield break;

        // Check Hazard parameter directly
        if (!inputActionsInstance.Vehicle.IndicatorHazard.IsPressed())
        {
            OnHazardOff?.Invoke();
        }
    }
    #endregion
    /// <summary>
    /// Detaches the named handlers, then disables, disposes and nulls the static wrapper, so a
    /// later Awake or GetInputActionsInstance builds a new one with the stored overrides. This runs
    /// for whichever instance is destroyed, including one that did not create the wrapper.
    /// </summary>
    private void OnDestroy()
    {
        if (inputActionsInstance != null)
        {
            // Unregister all delegates to prevent memory leaks

            // Vehicle
            inputActionsInstance.Vehicle.StartStopEngine.performed -= Callback_Vehicle_StartStopEngine;
            if (inputActionsInstance.Vehicle.Launch != null)
            {
                inputActionsInstance.Vehicle.Launch.performed -= (ctx) => { isLaunchPressed = true; };
                inputActionsInstance.Vehicle.Launch.canceled -= (ctx) => { isLaunchPressed = false; };
            }
            if (inputActionsInstance.Vehicle.Throttle2 != null)
                inputActionsInstance.Vehicle.Throttle2.performed -= Callback_Vehicle_Throttle2;
            if (inputActionsInstance.Vehicle.Throttle3 != null)
                inputActionsInstance.Vehicle.Throttle3.performed -= Callback_Vehicle_Throttle3;
            inputActionsInstance.Vehicle.LowBeamLights.performed -= Callback_Vehicle_LowBeamLights;
            inputActionsInstance.Vehicle.HighBeamLights.performed -= Callback_Vehicle_HighBeamLights;
            inputActionsInstance.Vehicle.LowBeamLights.canceled -= Callback_Lights_Released;
            inputActionsInstance.Vehicle.HighBeamLights.canceled -= Callback_Lights_Released;

            inputActionsInstance.Vehicle.IndicatorLeft.performed -= Callback_Vehicle_IndicatorLeft;
            inputActionsInstance.Vehicle.IndicatorRight.performed -= Callback_Vehicle_IndicatorRight;
            inputActionsInstance.Vehicle.IndicatorLeft.canceled -= Callback_Indicator_Released;
            inputActionsInstance.Vehicle.IndicatorRight.canceled -= Callback_Indicator_Released;
            inputActionsInstance.Vehicle.IndicatorHazard.performed -= Callback_Vehicle_IndicatorHazard;
            inputActionsInstance.Vehicle.IndicatorHazard.canceled -= Callback_Hazard_Released;
            inputActionsInstance.Vehicle.InteriorLights.performed -= Callback_Vehicle_InteriorLights;
            inputActionsInstance.Vehicle.GearShiftUp.performed -= Callback_Vehicle_GearShiftUp;
            inputActionsInstance.Vehicle.GearShiftDown.performed -= Callback_Vehicle_GearShiftDown;
            inputActionsInstance.Vehicle.NGear.performed -= Callback_Vehicle_NGear;
            inputActionsInstance.Vehicle.RGear.performed -= Callback_Vehicle_RGear;
            inputActionsInstance.Vehicle.RGear.canceled -= Callback_RGear_Released;
            inputActionsInstance.Vehicle.Hooter.performed -= Callback_Vehicle_Hooter;
            inputActionsInstance.Vehicle.TrailerDetach.performed -= Callback_Vehicle_TrailerDetach;
            inputActionsInstance.Vehicle.NOS.performed -= Callback_Vehicle_NOS_ContextualAction;
            // Uses the same preference test as registration to decide whether to detach
            // GearRangeToggle.
            if (PlayerPrefs.GetInt("isCode14Enabled", 0) == 1)
                inputActionsInstance.Vehicle.GearRangeToggle.performed -= Callback_Vehicle_GearRangeToggle;

            // Camera
            inputActionsInstance.Camera.ChangeCamera.performed -= Callback_Camera_ChangeCamera;
            inputActionsInstance.Camera.RCCMirrors.performed -= Callback_Camera_LookBothSides;
            inputActionsInstance.Camera.LookBack.performed -= Callback_Camera_LookBack_Performed;
            inputActionsInstance.Camera.LookBack.canceled -= Callback_Camera_LookBack_Canceled;
            inputActionsInstance.Camera.LookBehind.performed -= Callback_Camera_LookBehind_Performed;
            inputActionsInstance.Camera.LookBehind.canceled -= Callback_Camera_LookBehind_Canceled;

            // Optional
            inputActionsInstance.Optional.SlowMotion.performed -= Callback_Optional_SlowMotion_Performed;
            inputActionsInstance.Optional.SlowMotion.canceled -= Callback_Optional_SlowMotion_Canceled;
            inputActionsInstance.Optional.Record.performed -= Callback_Optional_Record;
            inputActionsInstance.Optional.Replay.performed -= Callback_Optional_Replay;

            // Valvovik
            inputActionsInstance.Valvovik.OpenVehicleActionsMenu.performed -= Callback_Valvovik_OpenVehicleActionsMenu;
            inputActionsInstance.Valvovik.ESC.performed -= Callback_Valvovik_Esc;
            inputActionsInstance.Valvovik.Rescue.performed -= Callback_Valvovik_Rescue;
            inputActionsInstance.Valvovik.UTurn.performed -= Callback_Valvovik_UTurn;
            inputActionsInstance.Valvovik.Fillup.performed -= Callback_Valvovik_FillUp;
            inputActionsInstance.Valvovik.Options.performed -= Callback_Valvovik_Options;
            inputActionsInstance.Valvovik.BTN1.performed -= Callback_Valvovik_BTN1;
            inputActionsInstance.Valvovik.BTN2.performed -= Callback_Valvovik_BTN2;
            inputActionsInstance.Valvovik.BTN3.performed -= Callback_Valvovik_BTN3;
            inputActionsInstance.Valvovik.BTN4.performed -= Callback_Valvovik_BTN4;
            inputActionsInstance.Valvovik.BTN5.performed -= Callback_Valvovik_BTN5;
            inputActionsInstance.Valvovik.BTN6.performed -= Callback_Valvovik_BTN6;
            inputActionsInstance.Valvovik.BTN7.performed -= Callback_Valvovik_BTN7;
            inputActionsInstance.Valvovik.BTN8.performed -= Callback_Valvovik_BTN8;
            inputActionsInstance.Valvovik.BTN9.performed -= Callback_Valvovik_BTN9;
            inputActionsInstance.Valvovik.ENTER.performed -= Callback_Valvovik_Enter;
            inputActionsInstance.Valvovik.Resetcamera.performed -= Callback_Valvovik_ResetCamera;

            // Gears 
            inputActionsInstance.Vehicle._1stGear.performed -= Callback_Vehicle_1stGear;
            inputActionsInstance.Vehicle._2ndGear.performed -= Callback_Vehicle_2ndGear;
            inputActionsInstance.Vehicle._3rdGear.performed -= Callback_Vehicle_3rdGear;
            inputActionsInstance.Vehicle._4thGear.performed -= Callback_Vehicle_4thGear;
            inputActionsInstance.Vehicle._5thGear.performed -= Callback_Vehicle_5thGear;
            inputActionsInstance.Vehicle._6thGear.performed -= Callback_Vehicle_6thGear;

            // Gear cancels
            inputActionsInstance.Vehicle._1stGear.canceled -= Callback_Gear_Released;
            inputActionsInstance.Vehicle._2ndGear.canceled -= Callback_Gear_Released;
            inputActionsInstance.Vehicle._3rdGear.canceled -= Callback_Gear_Released;
            inputActionsInstance.Vehicle._4thGear.canceled -= Callback_Gear_Released;
            inputActionsInstance.Vehicle._5thGear.canceled -= Callback_Gear_Released;
            inputActionsInstance.Vehicle._6thGear.canceled -= Callback_Gear_Released;

            // Physical Hardware
            inputActionsInstance.Valvovik.Beltup.performed -= Callback_Valvovik_BeltUp_Performed;
            inputActionsInstance.Valvovik.Beltup.canceled -= Callback_Valvovik_BeltUp_Canceled;
            inputActionsInstance.Vehicle.IgnitionOn.performed -= Callback_Vehicle_IgnitionOn;
            inputActionsInstance.Vehicle.IgnitionStart.performed -= Callback_Vehicle_IgnitionStart;
            inputActionsInstance.Vehicle.IgnitionOn.canceled -= Callback_Ignition_Released;
            inputActionsInstance.Vehicle.WipersSlow.performed -= Callback_Vehicle_WipersSlow;
            inputActionsInstance.Vehicle.WipersFast.performed -= Callback_Vehicle_WipersFast;
            inputActionsInstance.Vehicle.WipersSlow.canceled -= Callback_Wipers_Released;
            inputActionsInstance.Vehicle.WipersFast.canceled -= Callback_Wipers_Released;

            // Disabled before disposal. After nulling, EnsureInputActionsInitialized treats the
            // wrapper as never created.
            inputActionsInstance.Disable();
            inputActionsInstance.Dispose();
            inputActionsInstance = null;
        }
    }
}
