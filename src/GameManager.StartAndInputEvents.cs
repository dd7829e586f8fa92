/*
 * Sets up a driving session when the scene starts and wires the GameManager to the RCC input
 * events. Start reads the layer setup, PlayerPrefs, the difficulty dropdown and the control scheme
 * (physical wheel, PC, gamepad, mobile). From these it configures mirrors, observation checks,
 * pedestrians, gear UI, fuel use, the trailer and the spawn pose, then opens the yard test, the
 * start panel or drive mode. OnEnable subscribes handlers to static RCC_InputManager events, and
 * OnDisable removes them and saves session prefs. Seat misalignment offsets the camera from ideal
 * values stored first, and the shift-point method turns engine RPM limits and the first two gear
 * ratios into shift thresholds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BCG_Scripts;
using Cinemachine;
using Cinemachine.Utility;
using RootMotion.FinalIK;
using TMPro;
using UI.Dashboard;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static RCC_InputManager;
using Random = UnityEngine.Random;
public partial class GameManager : MonoBehaviour
{
    void Start()
    {
        resetPlayerPos();
        CheckLicense();
        int pretripLayerIndex = LayerMask.NameToLayer("Pretrip");
        if (mockTest) accCountText.text = "0/240";
        if (pretripLayerIndex == -1)
        {
            Debug.LogError("FATAL: The 'Pretrip' layer does not exist! Raycasting will hit nothing.");
            // Set the mask to none so raycast fails gracefully instead of Index Error
            pretripLayerMask = 0;
        }
        else
        {
            // The layer index becomes a single-bit mask; for example, a Pretrip layer at index 8
            // gives 1 << 8 = 256, so raycasts with this mask only hit that layer.
            pretripLayerMask = 1 << pretripLayerIndex;
        }
        // Critical check: camera assignment
        if (fpsCamera == null)
        {
            Debug.LogError("FATAL: 'fpsCamera' is not manually assigned in the Inspector! Raycasting will not work.");
        }
        // Only cars read the saved trailer flag; a stored 1 means a trailer is needed, and any
        // other value or a missing key (default 0) means none.
        if (currentVehicleType == ActiveVehicleType.Car)
        {
            int savedNeedTrailer = PlayerPrefs.GetInt("needTrailer", 0);
            needsTrailer = (savedNeedTrailer == 1);
        }
        LoadKeepMirrorsOnToggleState();
        missionsCompleted = 0;
        alleyDocking.isReversedMission = false;
        SetTriggerStates();
        if (mode == 1 && !isPaused)
        {
            ToggleCursorState(false);
        }
        // A gamepad present at startup sets isGamePad, which later zeroes the keyboard throttle
        // and brake smoothing; the stall preference defaults to enabled when its key is missing.
        if (Gamepad.current != null)
        {
            showGenNoticeFree("Controller detected at start: " + Gamepad.current.displayName);
            isGamePad = true;
            canStall = PlayerPrefs.GetInt("CanStallPref", 1) == 1;
            StallToggle.isOn = canStall;
            StallToggle.interactable = true;
        }
        if (areMirrorsEnabled)
        {
            mirrorsToggler.isOn = true;
        }
        else
        {
            mirrorsToggler.isOn = false;
        }
        if (mirrorsToggler != null)
        {
            mirrorsToggler.isOn = areMirrorsEnabled;
        }
        // Difficulty value 2 resets observation tracking; every other value turns observation
        // checks off and hides the eye indicator.
        if (Difficulty.value == 2)
        {
            ResetObservationState();
        }
        else
        {
            canCheckObserve = false;
            if (eyeImg.enabled) eyeImg.enabled = false;
        }
        if (!testing) testSPspot.gameObject.SetActive(false);
        setFiredFalseDSPSpawns();
        // Difficulty 2 with patchesToggler assigned shows the road patches object, while the
        // toggle itself is cleared on the next step whatever the difficulty.
        if (Difficulty.value == 0) 
        {
            eyeImg.enabled = false;
        }
        else if (Difficulty.value == 2 && patchesToggler != null)
        {
            roadPatchesObj.SetActive(true);
        }
        patchesToggler.isOn = false;
        iniLookSpeed = lookSpeed;
        miniFix.enabled = false;
        // The warning light is attempted only when the engine light is allowed and clutch control
        // is off.
        if (engineLightCanComeOn && !clutchcontrol)
        {
            tryWarningLight();
        }
        if (PCcontrols)
        {
            gradualGasPC = true;
            cameraResetBtn.SetActive(false);
            HazardObj.SetActive(false);
            HideUnneededPC();
            startKey.enabled = false;
        }
        ActivatePlayerVehicle();
        setDestDist();
        ignitionLight.color = offC;
        if (mode == 1) LoadFuelLevel();
        LoadScore();
        // Both the enter/exit component and the forTheCar component are read from the player
        // vehicle, and screenMirrors must come from forTheCar before SetMirrorState, which toggles
        // it.
        playerVehicle = playerVeh.gameObject.GetComponent<BCG_EnterExitVehicle>();
        forTheCar forTheCar = playerVeh.gameObject.GetComponent<forTheCar>();
        screenMirrors = forTheCar.mirrors;
        SetMirrorState(areMirrorsEnabled);
        // With mirrors disabled, all three mirror border overlays are hidden as well as the mirror
        // cameras.
        if (!areMirrorsEnabled)
        {
            leftMirrorCameraBorder.SetActive(false);
            rightMirrorCameraBorder.SetActive(false);
            rearMirrorCameraBorder.SetActive(false);
        }
        invokeRealMirrors();
        ParentPlayerMarker();
        uTurnObj.transform.position = playerTransform.position;
        carTweakerUI.targetCarController = playerVeh;
        // Park is engaged only for the on-screen controls with the automatic transmission toggle
        // on.
        if (!physicalSteeringWheel && autoTranny.isOn)
        {
            ParkGear();
        }
        if (!PCcontrols && !isHuge)
        {
            triangleBtn.SetActive(false);
        }
        // The rigidbody's starting position is kept so later teleports (start spot, truck spot)
        // take x and z from the target but reuse this y, keeping the spawn height.
        myYpos = playerVeh.rigid.position;
        if (isGamePad)
        {
            playerVeh.keyboardThrottleSmoothing = 0;
            playerVeh.keyboardBrakeSmoothing = 0f;
        }
        CalculateAndSetDynamicShiftPoints(playerVeh);
        retriveUseFuelPref();
        gearBox();
        if (draggableShifter != null)
        {
            draggableShifter.Initialize();
        }
        // The car object is deactivated for bikes only after the car-dependent setup above has
        // read from it.
        if (currentVehicleType == ActiveVehicleType.Bike)
        {
            playerVeh.gameObject.SetActive(false);
        }
        // GetInt returns 0 for a missing key, so pedestrians spawn only when the pref is exactly 1
        // and the session is mode 1 or a moving-off exercise; the toggle is set to match.
        int shouldSpawnPerd = PlayerPrefs.GetInt("pedest");
        if (shouldSpawnPerd == 1 && (mode == 1 || movingoff))
        {
            if (pedToggle != null)
            {
                pedToggle.isOn = true; 
            }
            TrySpawnPedestrian();
        }
        else
        {
            if (pedToggle != null)
            {
                pedToggle.isOn = false;
            }
        }

        // A saved mode 2 starts the yard test; otherwise difficulty 0 opens the start panel after
        // one second and other difficulties go to drive mode. Invoke looks the method up by its
        // string name.
        if (PlayerPrefs.HasKey("mode"))
        {
            if (PlayerPrefs.GetInt("mode") == 2)
            {
                chooseYardTest();
            }
            else if (Difficulty.value == 0)
            {
                Invoke("OpenStartPanel", 1f);
            }
            else
            {
                driveMode();
            }
        }
        else
        {
            // With no saved mode, mode 1 is written; here only difficulty 0 opens the start panel
            // and driveMode is not called.
            PlayerPrefs.SetInt("mode", 1);
            if (Difficulty.value == 0)
            {
                Invoke("OpenStartPanel", 1f);
            }
        }
        // Physical wheels and PC controls reset the seatbelt and hide the parking brake image and
        // disc before the RPM and KPM gauges are repositioned for the layout.
        if (physicalSteeringWheel || PCcontrols)
        {
            resetSBelt();
            if (!clutchcontrol)
            {
                pbrakeImage.gameObject.SetActive(false);
                parkingBrakeDisc.SetActive(false);
            }
            else
            {
                pbrakeImage.gameObject.SetActive(false);
                parkingBrakeDisc.SetActive(false);
            }
            if (physicalSteeringWheel)
            {
                RPMobj.transform.position = KPMposSynoro.position;
                KPMobj.transform.position = RPMposSynoro.position;
            }
            if (physicalSteeringWheel == false && clutchcontrol == false)
            {
                RPMobj.transform.position = pcRPMspot.position;
                KPMobj.transform.position = pcKPMspot.position;
            }
        }
        // In mode 1, code14 pref 0 places the car or bike rigidbody at currentStartSpot with
        // myYpos height; any other value moves the vehicle to the truck spot instead.
        if (mode == 1)
        {
            code14SavedValue = PlayerPrefs.GetInt("isCode14Enabled", 0);
            code10SavedValue = PlayerPrefs.GetInt("isCode10Enabled", 0);
            if (code14SavedValue == 0)
            {
                if (currentVehicleType == ActiveVehicleType.Car)
                {
                    playerVeh.rigid.position = new Vector3(currentStartSpot.position.x, myYpos.y,
                        currentStartSpot.position.z);
                    playerVeh.rigid.rotation = currentStartSpot.rotation;
                }
                else
                {
                    bikeController._rigidbody.position = new Vector3(currentStartSpot.position.x, myYpos.y,
                        currentStartSpot.position.z);
                    bikeController._rigidbody.rotation = currentStartSpot.rotation;
                }
            }
            else
            {
                repositionTruck();
            }
        }
        if (startInCar)
        {
            playerFPS.inVehicle = playerVehicle;
            var drivers = driver.activeSelf;
        }
        // Mobile controls hide the door icon; a gear splitter or a six-gear box shows the sixth
        // gear button and moves the reverse button to its alternate spot.
        if (RCC_Settings.Instance.mobileControllerEnabled)
        {
            doorIcon.gameObject.SetActive(false);
            if (playerVeh.useGearSplitter)
            {
                GearRangeBtn.SetActive(true);
                gear6Obj.SetActive(true);
                gearRObj.transform.position = gearRNewSpost.position;
            }
            if (playerVeh.totalGears == 6)
            {
                gear6Obj.SetActive(true);
                gearRObj.transform.position = gearRNewSpost.position;
            }
            Debug.Log("this was called " + playerVeh.totalGears);
        }
        useAutClutch = AutomaticClutchToggle.isOn;
        // resetFPS is deferred by 0.01 seconds, so it runs on a later frame after Start finishes.
        Invoke("resetFPS", 0.01f);
        uTurnObj.SetActive(true);
        if (!starprocedure)
        {
            if (!physicalSteeringWheel)
            {
                if (!autoTranny.isOn)
                {
                    engageNeutral();
                }
                else
                {
                    engageNeutral();
                }
            }
            ToggleIndiControllers();
        }
        // Disabling the UI action map stops its actions from firing while the gameplay input maps
        // stay as they are.
        RCC_InputActions inputActions = RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance();
        if (inputActions != null)
        {
            inputActions.UI.Disable();
        }
        // Fuel consumption follows the saved pref (missing key reads as 0, off) for physical
        // wheels or mode 1 at difficulty 0, and clutch control always forces it off afterwards.
        if (physicalSteeringWheel || (mode == 1 && Difficulty.value == 0) )
        {
            playerVeh.useFuelConsumption = PlayerPrefs.GetInt("FuelConsumptionPref") == 1;
            if (clutchcontrol)
            {
                playerVeh.useFuelConsumption = false;
            }
        }
        if (needsTrailer)
        {
            Invoke("StartTrailerAttachmentProcess", 0.1f);
        }
        UpdateKnobPosition();
        if (physicalSteeringWheel)
        {
            if (RCC_Singleton<RCC_InputManager>.Instance != null)
            {
                RCC_Singleton<RCC_InputManager>.Instance.SyncHardwareState();
            }
        }
        AssignAndSetupMirrors();
        // && binds tighter than ||, so mirrors initialize for mode 1 above difficulty 0, or for
        // any moving-off exercise regardless of difficulty or mode.
        if (Difficulty.value > 0 && mode == 1 || movingoff)
        {
            InitializeMirrors();
        }
        if (clutchcontrol == false)
        {
            inclineObjClutch.SetActive(false);
        }
        if(!inclinestart)  inclineObj.SetActive(false);
    }
    /// <summary>
    /// Same precedence as the mirror check: movingoff alone starts the seat setup even if the
    /// seat/mirror toggle is off or the difficulty is 0.
    /// </summary>
    public void TrySeatInit()
    {
        if (seatAndMirrorToggle.isOn && Difficulty.value > 0 &&  mode == 1 || movingoff)
        {
            InitializeSeat();
        }
    }
    /// <summary>
    /// Records the player's ideal third-person camera height and distance plus the hood camera's
    /// local position, which ApplySeatMisalignment offsets from. It does nothing on difficulty 0 or
    /// with clutch control, and it stores the ideals without misaligning when monitoring is
    /// disabled.
    /// </summary>
    public void RegisterSeatPreferences(float preferredHeight, float preferredDistance)
    {
        if (Difficulty.value == 0 || clutchcontrol) return;
        
        perfectTPSHeight = preferredHeight;
        perfectTPSDistance = preferredDistance;
        if (playerVeh != null)
        {
            RCC_HoodCamera hoodCam = playerVeh.GetComponentInChildren<RCC_HoodCamera>();
            if (hoodCam != null) 
            {
                hoodCamTransform = hoodCam.transform;
                perfectHoodPos = hoodCamTransform.localPosition;
            }
        }
        if (!isSeatAndMirrorMonitoringEnabled) return;
        ApplySeatMisalignment();
    }
    /// <summary>
    /// Marks the seat as misaligned, shows the adjust button and pushes the camera away from the
    /// stored ideals. For example, ideal distance 6 and height 2 become 8.5 and 1.2, and the hood
    /// camera moves 0.15 down on y and 0.25 along negative z.
    /// </summary>
    void ApplySeatMisalignment()
    {
        isSeatMisaligned = true;
        seatAdjustedBtn.SetActive(true);
        RCC_Camera gameplayCam = RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera;
        if (gameplayCam != null)
        {
            gameplayCam.TPSDistance = perfectTPSDistance + 2.5f;
            gameplayCam.TPSHeight = perfectTPSHeight - 0.8f;
            gameplayCam.TPSAutoFocus = false;
        }
        if (hoodCamTransform != null)
        {
            hoodCamTransform.localPosition = perfectHoodPos - new Vector3(0f, 0.15f, 0.25f);
        }
        if (testing) Debug.Log("K53: Seat misaligned using activePlayerCamera instance.");
    }
    /// <summary>
    /// Derives three RPM thresholds from the vehicle: laboringRPM, shiftUpTooEarlyRPM and
    /// shiftUpTooLateRPM. With no vehicle or fewer than two gears it logs an error and uses 2000,
    /// 3500 and 1100. Gasoline example: max 7000, min 800, ratios 3.35 and 1.90 give laboring
    /// max(900, 1400) = 1400, early target 1960 × 1.763 + 350 ≈ 3806 clamped to 2100–3150 = 3150,
    /// and late 4200.
    /// </summary>
    public void CalculateAndSetDynamicShiftPoints(RCC_CarControllerV3 playerVeh)
    {
        if (playerVeh == null || playerVeh.gears == null || playerVeh.gears.Length < 2)
        {
            Debug.LogError("Player Vehicle or Gear Data not properly initialized.");
            shiftUpTooEarlyRPM = 2000f;
            shiftUpTooLateRPM = 3500f;
            laboringRPM = 1100f;
            return;
        }
        
        // 1. Get core engine parameters
        // Use max engine RPM and a reliable minimum/idle RPM
        float maxRPM = playerVeh.maxEngineRPM;
        // A minimum engine RPM of zero or below is treated as a 700 RPM idle.
        float idleRPM = playerVeh.minEngineRPM > 0 ? playerVeh.minEngineRPM : 700f;
        
        // Determine engine type (Diesel engines peak lower)
        bool isDiesel = playerVeh.engineType == RCC_CarControllerV3.EngineType.Diesel || maxRPM < 4000;
        
        // --- 2. LABORING RPM AND CORE CALCULATION ---
        
        // Laboring RPM (Must shift/downshift before this point to avoid bogging down)
        // Defined as the higher of 100 RPM above idle, or 20% of max RPM.
        float laboringBuffer = 100f;
        float minSafeRPM = maxRPM * 0.2f;
        laboringRPM = Mathf.Max(idleRPM + laboringBuffer, minSafeRPM);
        
        // Gear Ratio Factors (Efficiency %)
        // Modern gasoline engines are more efficient at lower RPM, diesel is peakier.
        float shiftUpFactor_G1 = isDiesel ? 0.38f : 0.28f; // Earliest shift: 28% to 38% of Max RPM
        float shiftUpFactor_Mid = isDiesel ? 0.48f : 0.30f; // Minimum for G2-G3 shift
        float shiftUpFactor_G2 = isDiesel ? 0.58f : 0.45f; // Mid-range shift point
        float shiftUpFactor_Ceiling = isDiesel ? 0.75f : 0.60f; // Absolute max allowed shift point
        float shiftUpFactor_Highway = isDiesel ? 0.85f : 0.80f; // RPM for high gear cruising/overdrive shift
        
        // Gear Ratios: Used to model how RPM drops when changing gears.
        // Gear 1 (Index 0) and Gear 2 (Index 1) are used for modeling.
        float gear1Ratio = playerVeh.gears[0].maxRatio; // e.g., 3.35 (Highest torque/lowest speed)
        float gear2Ratio = playerVeh.gears[1].maxRatio; // e.g., 1.90 (Lower torque/higher speed)
        
        // Ensure gear2Ratio is not zero for division
        if (gear2Ratio <= 0.1f) gear2Ratio = 1.0f;

        // --- 3. CALCULATE DYNAMIC THRESHOLDS (Up-Shifts) ---
        
        // 3a. ShiftUpTooEarlyRPM (G1 -> G2 threshold)
        // Calculate the RPM needed in G1 to maintain the same speed in G2, plus a buffer.
        // New RPM = OldRPM * (G2_Ratio / G1_Ratio)
        // We want to remain just above the equivalent RPM level needed for G2.
        // We set a minimum desired RPM in G2 to ensure a good pull.
        float targetG1Equivalent = (maxRPM * shiftUpFactor_G1) * (gear1Ratio / gear2Ratio);
        
        // Keep the target between the minimum and mid-range shift points
        shiftUpTooEarlyRPM = Mathf.Clamp(targetG1Equivalent + (maxRPM * 0.05f), maxRPM * shiftUpFactor_Mid, maxRPM * shiftUpFactor_G2); // Add a small buffer
        
        // 3b. ShiftUpTooLateRPM (Max RPM Ceiling)
        // Use the ceiling, limited by the highway RPM.
        float absoluteCeiling = maxRPM * shiftUpFactor_Ceiling;
        float highwayRPM = maxRPM * shiftUpFactor_Highway;
        
        // The clamp's minimum equals the value being clamped, and the ceiling factor is below the
        // highway factor for both engine types (0.60 < 0.80, 0.75 < 0.85), so the result is always
        // absoluteCeiling.
        shiftUpTooLateRPM = Mathf.Clamp(absoluteCeiling, absoluteCeiling, highwayRPM);
    }

    /// <summary>
    /// Vehicle 11 parents the player marker to the bike; any other vehicle parents it to the player
    /// transform and shows the car hood instead of the bike hood. The marker snaps to its parent's
    /// pose.
    /// </summary>
    void ParentPlayerMarker()
    {
        if (selectedVehicle == 11)
        {
            playerMarker.parent = bike1.transform;
            playerMarker.position = bike1.transform.position;
            playerMarker.rotation = bike1.transform.rotation;
        }
        else
        {
            playerMarker.parent = playerTransform;
            playerMarker.position = playerTransform.position;
            playerMarker.rotation = playerTransform.rotation;
            bikeHood.SetActive(false);
            carHood.SetActive(true);
        }
    }
    /// <summary>
    /// The trailer is hidden and parented to the truck before the truck moves, so it travels with
    /// it. The vehicle goes to truckSpot at the saved spawn height, and attachment starts 0.2
    /// seconds later; myYpos must already be set, as it is in Start.
    /// </summary>
    void repositionTruck()
    {
        trailerPrefab.SetActive(false);
        trailerPrefab.transform.parent = playerVeh.transform;
        playerVeh.rigid.position = new Vector3(truckSpot.position.x, myYpos.y, 
            truckSpot.position.z);
        playerVeh.rigid.rotation = truckSpot.rotation;
        Invoke("StartTrailerAttachmentProcess", 0.2f);
    }
    /// <summary>
    /// Only a physical wheel in manual mode shifts to gear 0 and sets the NGear flag; other setups
    /// are left unchanged.
    /// </summary>
    private void HandleNGear()
    {
        if (playerVeh == null) return;
        if (physicalSteeringWheel)
        {
            if (!autoTranny.isOn)
            {
                playerVeh.ShiftGear(0);
                playerVeh.NGear = true;
            }
        }
    }
    /// <summary>
    /// Checks run in priority order: both seat and mirrors unadjusted gives one combined notice and
    /// triggers both adjustments, otherwise only the misaligned one is accused and adjusted.
    /// </summary>
    private void AccAdjustSeatMirror()
    {
        if (areMirrorsMisaligned && (isSeatMisaligned))
        {
            showGenNotice("You did not adjust the mirrors and the seat first", 3);
            OnMirrorAdjust();
            OnSeatAdjust();
            return;
        }
        if (isSeatMisaligned) 
        {
            AccuseSeatAdjust();
            OnSeatAdjust();
            return;
        }
        if (areMirrorsMisaligned) 
        {
            AccuseMirrorAdjust();
            OnMirrorAdjust();
        }
    }
    /// <summary>
    /// Ignored with no vehicle, a belt already checked, or a hold already in progress. The
    /// seat/mirror fail flag is set before any belt path runs. Then the belt goes on instantly,
    /// through the PC path, or after holding for beltUpTime via the coroutine.
    /// </summary>
    private void HandleBeltUpPerformed()
    {
        if (playerVeh == null || beltChecked || isBeltingUp) return;
        if(seatAndMirrorToggle.isOn) toAccuseAdjustFail = true;
        if (UseInstantBeltLogic)
        {
            beltUp();
            return;
        }
        if (PCcontrols)
        {
            pcBeltUp();
            return;
        }
        beltUpCoroutine = StartCoroutine(BeltUpProcessCoroutine());
    }
    /// <summary>
    /// Releasing with instant logic unbuckles the belt. With hold logic, release only matters while
    /// the hold is running: the coroutine is stopped before it finishes and the belt reset, while a
    /// release after completion finds isBeltingUp false and does nothing.
    /// </summary>
    private void HandleBeltUpCanceled()
    {
        if (playerVeh == null) return;
        if (UseInstantBeltLogic == true)
        {
            resetSBelt();
            return;
        }
        if (isBeltingUp)
        {
            if (beltUpCoroutine != null) StopCoroutine(beltUpCoroutine);
            isBeltingUp = false;
            beltUpCoroutine = null;
            resetSBelt();
        }
    }
    /// <summary>
    /// The flags are cleared before beltUp runs, so a later release is not treated as an
    /// interrupted hold.
    /// </summary>
    private IEnumerator BeltUpProcessCoroutine()
    {
        isBeltingUp = true;
        yield return new WaitForSeconds(beltUpTime);
        Debug.Log("Hold-to-Secure: Belt secured!");
        isBeltingUp = false;
        beltUpCoroutine = null;
        beltUp();
    }
    /// <summary>
    /// Physical wheel only. Any pending ignition-off check is cancelled first; pressing again while
    /// already on resets the key, otherwise the ignition turns on with a 3-second gauge timer.
    /// </summary>
    private void HandleIgnitionOn()
    {
        if (!physicalSteeringWheel || playerVeh == null) return;
        RCC_InputManager.Instance.CancelIgnitionOffCheck();
        if (ignitionState == IgnitionState.OnState)
        {
            resetKey();
            return;
        }
        OnState();
        gaugesTime = 3f;
    }
    /// <summary>
    /// Cranking starts the engine only when it is not already running.
    /// </summary>
    private void HandleIgnitionStart()
    {
        if (!physicalSteeringWheel || playerVeh == null) return;
        if (!playerVeh.engineRunning)
        {
            StartNow();
        }
    }
    private void HandleIgnitionOff()
    {
        if (!physicalSteeringWheel || playerVeh == null) return;
        lockedState();
    }
    private void HandleLightsParking()
    {
        if (!physicalSteeringWheel || playerVeh == null) return;
    }
    private void HandleLightsHead()
    {
        if (!physicalSteeringWheel || playerVeh == null) return;
    }
    private void HandleWipersSlow()
    {
        if (!physicalSteeringWheel || playerVeh == null) return;
    }
    private void HandleWipersFast()
    {
        if (!physicalSteeringWheel || playerVeh == null) return;
    }
    private void HandleWipersOff()
    {
        if (!physicalSteeringWheel || playerVeh == null) return;
    }
    /// <summary>
    /// Physical wheel only: clears the vehicle's indicators.
    /// </summary>
    private void HandleIndicatorsOff()
    {
        if (!physicalSteeringWheel || playerVeh == null) return;
        playerVeh.indicatorsOn = RCC_CarControllerV3.IndicatorsOn.Off;
    }
    /// <summary>
    /// Subscribes handlers to RCC_InputManager's static events; OnDisable removes them.
    /// </summary>
    void OnEnable()
    {
        InputSystem.onDeviceChange += OnDeviceChanged;
        minimapObject.transform.position = pcMiniMapSpot.position;
        trialBtn.SetActive(false);
        
        // On Synoro hardware the belt events are paired the other way round: the cancel event
        // buckles and the perform event runs the release handler.
        if (!isSynoro)
        {
            RCC_InputManager.OnBeltUpPerformed += HandleBeltUpPerformed;
            RCC_InputManager.OnBeltUpCanceled += HandleBeltUpCanceled;
        }
        else
        {
            RCC_InputManager.OnBeltUpCanceled += HandleBeltUpPerformed;
            RCC_InputManager.OnBeltUpPerformed += HandleBeltUpCanceled;
        }
        RCC_InputManager.OnNGear += GearNeutral;
        RCC_InputManager.OnIgnitionOn += HandleIgnitionOn;
        RCC_InputManager.OnIgnitionStart += HandleIgnitionStart;
        RCC_InputManager.OnIgnitionOff += HandleIgnitionOff;
        RCC_InputManager.OnRescue += RCC_InputManager_OnRescue;
        RCC_InputManager.OnWipersSlow += HandleWipersSlow;
        RCC_InputManager.OnWipersFast += HandleWipersFast;
        RCC_InputManager.OnWipersOff += HandleWipersOff;
        RCC_InputManager.OnHandbrakeFloat += RCC_InputManager_OnHandbrakeFloat;
        RCC_InputManager.OnIndicatorsOff += HandleIndicatorsOff;
        RCC_InputManager.OnHazardOff += HandleHazardOff;
        // The gear-range handler is added only when code14 is enabled; OnDisable reads the same
        // key to decide whether to remove it.
        code14SavedValue = PlayerPrefs.GetInt("isCode14Enabled");
        if (code14SavedValue == 1)
        {
            RCC_InputManager.OnGearRangeToggle += ToggleGearRanges;
        }
        RCC_InputManager.OnOptions += RCC_InputManager_OnOptions;
        RCC_InputManager.OnBtn1 += RCC_InputManager_btn1;
        RCC_InputManager.OnBtn2 += RCC_InputManager_btn2;
        RCC_InputManager.OnBtn3 += RCC_InputManager_btn3;
        RCC_InputManager.OnBtn4 += RCC_InputManager_btn4;
        RCC_InputManager.OnBtn5 += RCC_InputManager_btn5;
        RCC_InputManager.OnBtn6 += RCC_InputManager_btn6;
        RCC_InputManager.OnBtn7 += RCC_InputManager_btn7;
        RCC_InputManager.OnBtn8 += RCC_InputManager_btn8;
        RCC_InputManager.OnBtn9 += RCC_InputManager_btn9;
        RCC_InputManager.OnEsc += RCC_InputManager_Esc;
        RCC_InputManager.OnEnter += RCC_InputManager_Enter;
        RCC_InputManager.OnHooter += RCC_InputManager_OnHooter;
        RCC_InputManager.OnReverseGear += GearReverse;
        RCC_InputManager.OnOpenVehicleActionsMenuPerformed += HandleOpenVehicleActionsMenuInput;
        RCC_InputManager.OnContextualAction += HandleContextualActionButtonPressed;
        RCC_InputManager.OnHoldShowLeftMirror += SetLeftMirrorActive;
        RCC_InputManager.OnHoldShowRightMirror += SetRightMirrorActive;
        RCC_InputManager.OnHandbrake += RCC_InputManager_OnHandbrake;
        RCC_InputManager.OnSetGear += RequestGear;
        // These are accuse btn actions.
        RCC_InputManager.OnThrottle2 += OnMirrorAdjust;
        RCC_InputManager.OnThrottle3 += OnSeatAdjust;
    }
    public void NoBlindSpot()
    {
        showGenNoticeFree("This vehicle does not allow blindspond checking - please use side mirrors");
    }
    /// <summary>
    /// The rescue input toggles the PC controls panel, closing it and starting the game if it is
    /// open.
    /// </summary>
    private void RCC_InputManager_OnRescue()
    {
        if (PCcontrolsPanel.activeSelf)
        {
            ClosePCcontrolsPanelAndStartGame();
        }
        else
        {
            OpenPCcontrolsPanel();
        }
    }
    /// <summary>
    /// During the pretrip inspection the handbrake input selects the item being aimed at.
    /// </summary>
    private void RCC_InputManager_OnHandbrake()
    {
        if (pretripinspection)
        {
            selectAimedItem();
        }
    }
    /// <summary>
    /// Records that a first run happened, saves the difficulty, frees the cursor and logs the user
    /// out before removing the input handlers.
    /// </summary>
    void OnDisable()
    {
        if (PlayerPrefs.GetInt("firstrun") == 0)
        {
            PlayerPrefs.SetInt("firstrun", 1);
        }
        code14SavedValue = PlayerPrefs.GetInt("isCode14Enabled", 0);
        if (code14SavedValue == 1)
        {
            RCC_InputManager.OnGearRangeToggle -= ToggleGearRanges;
        }
        RCC_InputManager.OnRescue -= RCC_InputManager_OnRescue;
        PlayerPrefs.SetInt("dif", Difficulty.value);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        UserDatabase.Logout();
        // In mode 1 the fuel level is saved truncated to an int (for example 37.8 is stored as
        // 37), together with the remaining temp sub time; a time at or below zero also sets the
        // tempsub flag.
        if (mode == 1)
        {
            PlayerPrefs.SetInt("gasLevel", (int)playerVeh.fuelTank);
            PlayerPrefs.SetFloat("tempsubtime", tempsubTime);
            if (tempsubTime <= 0)
            {
                PlayerPrefs.SetInt("tempsub", 1);
            }
            PlayerPrefs.Save();
        }
        RCC_InputManager.OnHandbrakeFloat -= RCC_InputManager_OnHandbrakeFloat;
        // Both belt pairings are removed here, so whichever one OnEnable used for isSynoro is
        // covered; removing a handler that was never added has no effect.
        RCC_InputManager.OnBeltUpPerformed -= HandleBeltUpPerformed;
        RCC_InputManager.OnBeltUpCanceled -= HandleBeltUpCanceled;
        RCC_InputManager.OnHazardOff -= HandleHazardOff;
        RCC_InputManager.OnNGear -= GearNeutral;
        RCC_InputManager.OnThrottle2 -= OnMirrorAdjust;
        RCC_InputManager.OnThrottle3 -= OnSeatAdjust;
        RCC_InputManager.OnIgnitionOn -= HandleIgnitionOn;
        RCC_InputManager.OnIgnitionStart -= HandleIgnitionStart;
        RCC_InputManager.OnIgnitionOff -= HandleIgnitionOff;
        RCC_InputManager.OnWipersSlow -= HandleWipersSlow;
        RCC_InputManager.OnWipersFast -= HandleWipersFast;
        RCC_InputManager.OnWipersOff -= HandleWipersOff;
        RCC_InputManager.OnIndicatorsOff -= HandleIndicatorsOff;
        RCC_InputManager.OnHandbrake -= RCC_InputManager_OnHandbrake;
        RCC_InputManager.OnIgnitionOn -= HandleIgnitionOn;
        InputSystem.onDeviceChange -= OnDeviceChanged;
        RCC_InputManager.OnOptions -= RCC_InputManager_OnOptions;
        RCC_InputManager.OnBtn1 -= RCC_InputManager_btn1;
        RCC_InputManager.OnBtn2 -= RCC_InputManager_btn2;
        RCC_InputManager.OnBtn3 -= RCC_InputManager_btn3;
        RCC_InputManager.OnBtn4 -= RCC_InputManager_btn4;
        RCC_InputManager.OnBtn5 -= RCC_InputManager_btn5;
        RCC_InputManager.OnBtn6 -= RCC_InputManager_btn6;
        RCC_InputManager.OnBtn7 -= RCC_InputManager_btn7;
        RCC_InputManager.OnBtn8 -= RCC_InputManager_btn8;
        RCC_InputManager.OnBtn9 -= RCC_InputManager_btn9;
        RCC_InputManager.OnBeltUpCanceled -= HandleBeltUpPerformed;
        RCC_InputManager.OnBeltUpPerformed -= HandleBeltUpCanceled;
        RCC_InputManager.OnHooter -= RCC_InputManager_OnHooter;
        RCC_InputManager.OnEsc -= RCC_InputManager_Esc;
        RCC_InputManager.OnEnter -= RCC_InputManager_Enter;
        RCC_InputManager.OnReverseGear -= GearReverse;
        RCC_InputManager.OnOpenVehicleActionsMenuPerformed -= HandleOpenVehicleActionsMenuInput;
        RCC_InputManager.OnContextualAction -= HandleContextualActionButtonPressed;
        RCC_InputManager.OnHoldShowLeftMirror -= SetLeftMirrorActive;
        RCC_InputManager.OnHoldShowRightMirror -= SetRightMirrorActive;
        RCC_InputManager.OnSetGear -= RequestGear;
    }
    public void GearReverse()
    {
        if (playerVeh != null)
        {
            // Gear -1 requests reverse.
            playerVeh.RequestManualGear(-1);
        }
    }
    /// <summary>
    /// Toggles the on-screen mirror object and the mirror cameras. Cameras stay enabled only when
    /// mirrors are active and renderMirrors is set; when turning off, each camera renders one frame
    /// with Render() before it is disabled.
    /// </summary>
    private void SetMirrorState(bool shouldBeActive)
    {
        if (screenMirrors != null)
        {
            screenMirrors.SetActive(shouldBeActive);
        }
        if (allMirrors != null)
        {
            // Use the enabled state (stops rendering entirely)
            bool renderEnabled = shouldBeActive && renderMirrors;

            foreach (Camera cam in allMirrors)
            {
                if (cam != null)
                {
                    if (shouldBeActive == false) cam.Render();
                    cam.enabled = renderEnabled;
                }
            }
        }
    }
    /// <summary>
    /// The list holds each check once, in the order the mirrors were first checked.
    /// </summary>
    public void CheckedLeftMirror()
    {
        if (!mirrorsCheckSequenceList.Contains("CheckedLeftMirror"))
        {
            mirrorsCheckSequenceList.Add("CheckedLeftMirror");
        }
    }
    public void CheckedRightMirror()
    {
        if (!mirrorsCheckSequenceList.Contains("CheckedRightMirror"))
        {
            mirrorsCheckSequenceList.Add("CheckedRightMirror");
        }
    }
    /// <summary>
    /// Skipped when screen mirrors are inactive or kept on permanently, with a physical wheel, or
    /// on a bike. Otherwise it shows or hides the left mirror camera, border and object. The left
    /// check is recorded on every call that passes the guard, including a release with state false.
    /// </summary>
    void SetLeftMirrorActive(bool state)
    {
        if (!screenMirrors.activeSelf || keepScreenMirrorsOn ||
            physicalSteeringWheel || currentVehicleType == ActiveVehicleType.Bike) return;
            if (leftMirrorCamera != null && leftMirrorCamera.activeSelf != state)
            {
                leftMirrorCamera.SetActive(state);
            }
            leftMirrorCameraBorder.SetActive(state);
            leftMirrorCameraObject.SetActive(state);
            CheckedLeftMirror();
    }
}
