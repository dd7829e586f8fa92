using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public partial class GameManager : MonoBehaviour
{
    //starts game and disables pc controlsPanel
    public void ClosePCcontrolsPanelAndStartGame()
    {   
        if (PCcontrolsPanel == null)
        {
            Debug.LogError("PCcontrolsPanel is not assigned in GameManager!");
            return;
        }

        PCcontrolsPanel.SetActive(false);
        ToggleCursorState(false);
        RCC_InputActions inputActions = RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance();
        if (inputActions != null)
        {
            // Vehicle and camera maps are turned on and the UI map off, so driving keys do not
            // also act on menus.
            inputActions.Vehicle.Enable();
            inputActions.Camera.Enable();
            inputActions.UI.Disable();
        }
        else
        {
            Debug.LogError("Input Actions instance is not available from RCC_InputManager!");
        }
    }

    public void CloseStartPanelAndStartGame()
    {
        if (StartPanel == null)
        {
            Debug.LogError("StartPanel is not assigned in GameManager!");
            return;
        }

        StartPanel.SetActive(false);
        ToggleCursorState(false);

        RCC_InputActions inputActions = RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance();
        if (inputActions != null)
        {
            inputActions.Vehicle.Enable();
            inputActions.Camera.Enable();
            inputActions.UI.Disable();
        }
        else
        {
            Debug.LogError("Input Actions instance is not available from RCC_InputManager!");
        }

        driveMode();
    }

    public void togglePause()
    {
        // Pausing is ignored while the start panel is up, so the pause menu cannot open over it.
        if (StartPanel != null && StartPanel.activeSelf)
        {
            return;
        }

        CloseVehicleActionsMenu();
        isPaused = !isPaused;
        // Unpausing restores the slider's speed, not 1.
        Time.timeScale = isPaused ? 0f : wholeGameTimeScaleSlider.value;

        AudioListener.pause = isPaused;

        PauseMenuPanel.SetActive(isPaused);

        if (PauseMenuPanel.activeSelf)
        {
            // The first active Button in the panel is selected so keyboard and gamepad navigation,
            // and ConfirmSelection, have a target.
            Button firstButton = PauseMenuPanel.GetComponentInChildren<Button>();
            if (firstButton != null && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(firstButton.gameObject);
            }
        }

        RCC_InputActions inputActions = RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance();
        // Without input actions the pause itself stays applied, but the cursor state is left
        // unchanged.
        if (inputActions == null)
        {
            Debug.LogError("Input Actions instance is not available from RCC_InputManager!");
            return;
        }

        // Apply the cursor/input changes
        if (isPaused)
        {
            SetCursorForUI();
        }
        else
        {
            SetCursorForGameplay();
        }
    }

    // This method is called by the EventSystem when Submit Button (Enter/Spacebar) is pressed
    public void ConfirmSelection()
    {
        // Get the currently selected GameObject from the EventSystem
        GameObject selectedObject = EventSystem.current.currentSelectedGameObject;

        if (selectedObject == null)
        {
            Debug.LogWarning("No UI element is currently selected.");
            return;
        }

        // Attempt to get the UI Button component from the selected GameObject
        Button clickedButton = selectedObject.GetComponent<Button>();

        if (clickedButton != null)
        {
            // If it's a button, invoke its onClick event
            Debug.Log($"Invoking click on button: {clickedButton.name}");
            // Only Buttons are activated; toggles, sliders and other selectables only log a
            // warning.
            clickedButton.onClick.Invoke();
        }
        else
        {
            // If it's not a button (e.g., a Toggle, Slider, or other UI element)
            Debug.LogWarning($"The selected object '{selectedObject.name}' is not a button.");
        }
    }

    //methods to change gear for pc controls
    public void engageNeutralPC()
    {
        // Unlike engageNeutral, this leaves NGear and currentGear unchanged.
        playerVeh.direction = 0;
        theKnob.position = gNSprite.transform.position;

        // accusedCoast is cleared only on manual gearboxes.
        if (playerVeh.AutomaticGear == false && accusedCoast == true)
        {
            accusedCoast = false;
        }

        // Set the state to neutral
        onNeutral = true;
    }

    public void engageNeutral()
    {
        // Check if automatic transmission is toggled on
        if (autoTranny.isOn == false)
        {
            // This acts only when not already in neutral, so repeated calls leave gear and knob
            // untouched.
            if (playerVeh.NGear == false)
            {
                playerVeh.NGear = true;
                onNeutral = true;
                playerVeh.direction = 0;
                theKnob.position = gNSprite.transform.position;
                playerVeh.currentGear = 0;
            }

        }
        else
        {
            playerVeh.NGear = false;
            autoShifter.value = 1;
            playerVeh.direction = 0;
        }

        if (playerVeh.AutomaticGear == false && accusedCoast == true)
        {
            accusedCoast = false;
        }
    }

    public void GearN()
    {
        // Check if automatic transmission is toggled on
        if (autoTranny.isOn == false)
        {
            // Check if the clutch is disengaged without automatic clutch
            if (AutomaticClutchToggle.isOn == false)
            {
                // The manual clutch must be more than 80% depressed (input above 0.8) to reach
                // neutral; less shows the clutch tip instead.
                if (playerVeh.clutchInput > 0.8f)
                {
                    engageNeutral();
                }
                else
                {
                    clutchAccused();
                }
            }
            else
            {
                engageNeutral();
            }

        }
        else
        {
            // Automatics go through SetGearState(1) instead of the manual neutral path.
            SetGearState(1);
        }
    }

    //method to warn players to avoid when changing gears when cornering
    public void warnChangingGear()
    {

        // PC input uses the tighter 0.15 steering threshold and other input 0.25. Gears 0 and -1
        // never warn, and nor does any mode other than 1.
        float steerThreshold = (PCcontrols) ? 0.15f : 0.25f; // Our safe cornering threshold
        if (Mathf.Abs(playerVeh.steerInput) > steerThreshold && playerVeh.currentGear != 0 && playerVeh.currentGear != -1 && mode == 1)
        {
            // Inside an intersection this is a timed warning; elsewhere it is only a free
            // advisory.
            if (inIntersection)
            {
                showGenNotice("Please avoid changing gears when cornering!", 4);
            }
            else
            {
                showGenNoticeFree("Note: The K53 recommends to change gears when driving straight");
            }
        }
    }

    //method to make it so when player shifts after reaching neutral they cant shift without releasing clutch
    public void JustShifted()
    {
        // onNeutral is cleared once a direction is engaged after neutral, and set again whenever
        // direction returns to 0.
        if (onNeutral == true && playerVeh.direction != 0)
        {
            onNeutral = false;
        }
        else
        {
            if (playerVeh.direction == 0)
            {
                onNeutral = true;
            }
        }
    }

    //show a tip when the clutch is not fully depressed while changing gears
    public void clutchAccused()
    {
        // The tip is suppressed while clutchCoolOff is set.
        if (!clutchCoolOff)
        {
            showGenNoticeFree("Tip: You need to fully depress the clutch pedal in order to change gears");
        }
    }

    //stops rapidly shifting for automatic
    public void ShiftCoolDown()
    {

        // Only automatics start the cooldown; manual shifts are not limited here.
        if (playerVeh.AutomaticGear == true)
        {
            shiftCooldownTimer = shiftCooldownDuration;
        }
    }

    //pole hit method
    public void poleHit()
    {
        showGenNotice("You hit a pole", 240);
        subTextPanel.text = "You hit a pole";
        // Invoke looks the method up by name at runtime, so renaming testFailed breaks this
        // without a compile error. The one-second delay lets the notice appear before the failure
        // runs.
        Invoke("testFailed", 1);
    }

    public void OpenOptionP()
    {
        // fpsCanvas drops to sorting order 0 while options are open, and CloseOptionP puts it back
        // to 1.
        fpsCanvas.sortingOrder = 0;

        // togglePause flips the state, so it is only called when not already paused.
        if (isPaused == false)
        {
            togglePause();
        }
    }

    public void CloseOptionP()
    {
        fpsCanvas.sortingOrder = 1;
    }

    //assign/link camera to mirror func
    public void AssignAndSetupMirrors()
    {
        if (screenMirrors == null)
        {
            Debug.LogError("Could not find 'Mirrors'. Ensure it is a child of the GameManager.", this);
            return;
        }
        if (screenMirrors.transform.childCount < 3)
        {
            Debug.LogError("The 'Mirrors' object needs at least 3 children (Left, Right, Rear).", this);
            return;
        }

        // Child order is fixed: 0 is left, 1 is right, 2 is rear.
        leftMirrorCamera = screenMirrors.transform.GetChild(0).gameObject;
        rightMirrorCamera = screenMirrors.transform.GetChild(1).gameObject;
        rearMirrorCamera = screenMirrors.transform.GetChild(2).gameObject;

        int numChildren = carMirrors.transform.childCount;
        // The side view cameras are always the last two children; a count other than 4 or 5 leaves
        // them unassigned.
        if (numChildren == 4)
        {
            leftSideViewCamera = carMirrors.transform.GetChild(2).gameObject.GetComponent<Camera>();
            rightSideViewCamera = carMirrors.transform.GetChild(3).gameObject.GetComponent<Camera>();
        }
        else if (numChildren == 5)
        {
            leftSideViewCamera = carMirrors.transform.GetChild(3).gameObject.GetComponent<Camera>();
            rightSideViewCamera = carMirrors.transform.GetChild(4).gameObject.GetComponent<Camera>();
        }


        // A physical steering wheel always shows the screen mirrors.
        bool intendToShowMirrorsInSwitch = (areMirrorsEnabled && keepScreenMirrorsOn) || physicalSteeringWheel;

        // Phase 1: Apply auto-enable/disable rules based on settings
        if (!intendToShowMirrorsInSwitch && currentVehicleType == ActiveVehicleType.Car)
        {
            // This applies to PC and Mobile when screenMirrors is enabled but keepScreenMirrorsOn is disabled.
            if (leftMirrorCamera != null)
                leftMirrorCamera.SetActive(false);
            if (rightMirrorCamera != null)
                rightMirrorCamera.SetActive(false);
            
            if (leftMirrorCameraObject != null)
            {
                leftMirrorCameraBorder.SetActive(false);
                leftMirrorCameraObject.SetActive(false);
            }
            if (rightMirrorCameraObject != null)
            {
                rightMirrorCameraBorder.SetActive(false);
                rightMirrorCameraObject.SetActive(false);
            }
        } else if (intendToShowMirrorsInSwitch)
        {
            leftMirrorCamera.SetActive(true);
            leftMirrorCameraBorder.SetActive(true);
            leftMirrorCameraObject.SetActive(true);
            rightMirrorCamera.SetActive(true);
            rightMirrorCameraBorder.SetActive(true);
            rightMirrorCameraObject.SetActive(true);
        }

        // Phase 2: Apply platform-specific view overrides and other initial setups
        if (PCcontrols)
        {
            RPMobj.transform.position = KPMposEthan.position;
            KPMobj.transform.position = RPMposEthan.position;

            // The keep-mirrors setting decides whether the side mirrors are turned on or off.
            if (keepScreenMirrorsOn)
            {
                if (areMirrorsEnabled)
                {
                    turnOnSideMirrors();
                }
            }
            else
            {
                turnOffSideMirrors();
            }
        }

        // Mobile controls.
        else
        {
            RPMobj.transform.position = KPMposKyle.position;
            KPMobj.transform.position = RPMposKyle.position;

            // On mobile, bikes always use the on-state layout and never show the mirror buttons.
            if (keepScreenMirrorsOn || currentVehicleType == ActiveVehicleType.Bike)
            {
                // Force this position for On State
                if (areMirrorsEnabled)
                {
                    turnOnSideMirrors();
                }
                UpdateMirrorPosition(nativeLeftSpot, nativeRightSpot);
                leftMirrorBtn.SetActive(false);
                rightMirrorBtn.SetActive(false);
            }
            else
            {
                // Force this position for Off State (gives room for other mobile control buttons)
                turnOffSideMirrors();
                UpdateMirrorPosition(newLeftSpot, newRightSpot);
                // In the off state the mirror buttons appear only while mirrorsToggler is on.
                var enableButtons = mirrorsToggler != null && mirrorsToggler.isOn;

                leftMirrorBtn.SetActive(enableButtons);
                rightMirrorBtn.SetActive(enableButtons);
            }
        }
    }

    //method to update mirror borders
    private void UpdateMirrorPosition(Transform leftTarget, Transform rightTarget)
    {
        leftMirrorCameraMask.transform.position = leftTarget.position;
        leftMirrorCameraBorder.transform.position = leftTarget.position;

        rightMirrorCameraMask.transform.position = rightTarget.position;
        rightMirrorCameraBorder.transform.position = rightTarget.position;
    }

    //toggle for reav view mirror countryRCC
    public void actionToggleMirrorsRCC()
    {
        mirrorsToggler.isOn = !mirrorsToggler.isOn;
    }

    void toggleRetry()
    {
        //Start retrying to set up mirrors
        mirrorsToggle();
    }

    //mirrors toggle
    public void mirrorsToggle()
    {
        //KEY TO TOGGLING MIRROR VIEWS
        bool turnOn = (mirrorsToggler.isOn == true || isEthan);

        // isEthan forces mirrors on whatever the toggle says. If screenMirrors is not yet
        // assigned, this retries every second through toggleRetry until it is.
        if (screenMirrors == null)
        {
            Invoke("toggleRetry", 1f);
            return;
        }

        // activeSelf reflects this object's own flag, so the check below follows turnOn directly.
        screenMirrors.SetActive(turnOn);

        if (screenMirrors.activeSelf == false)
        {
            rearMirrorCameraBorder.SetActive(false);
            rearMirrorCameraObject.SetActive(false);
            if(turnOn == false)
            {
                leftMirrorCameraObject.SetActive(false);
                rightMirrorCameraObject.SetActive(false);

                leftMirrorCameraBorder.SetActive(false);
                rightMirrorCameraBorder.SetActive(false);
            }

            if (rearMirrorCamera != null)
            {
                rearMirrorCamera.SetActive(false);
            }
            else
            {
                // When not yet assigned, the rear camera is fetched lazily as child 2 of
                // screenMirrors.
                rearMirrorCamera = screenMirrors.transform.GetChild(2).gameObject;
                rearMirrorCamera.SetActive(false);
            }
        }
        else
        {
            // Smart Blind Spot: Only show rear mirror structures for Cars when blind spot checks are allowed
            if (canBlindSpot && currentVehicleType == ActiveVehicleType.Car)
            {
                rearMirrorCameraBorder.SetActive(true);
                rearMirrorCameraObject.SetActive(true);
            }
            else
            {
                rearMirrorCameraBorder.SetActive(false);
                rearMirrorCameraObject.SetActive(false);
            }

            if (rearMirrorCamera != null)
            {
                rearMirrorCamera.SetActive(true);
            }
            else
            {
                rearMirrorCamera = screenMirrors.transform.GetChild(2).gameObject;
                rearMirrorCamera.SetActive(true);
            }
        }


        //toggle for turning the side view mirrors visible or not on mobile
        if (!PCcontrols)
        {
            if (keepScreenMirrorsOn || currentVehicleType == ActiveVehicleType.Bike)
            {
                leftMirrorBtn.SetActive(false);
                rightMirrorBtn.SetActive(false);
            }
            else
            {
                leftMirrorBtn.SetActive(turnOn);
                rightMirrorBtn.SetActive(turnOn);
            }
        }

        areMirrorsEnabled = turnOn;
        keepMirrorsOnToggler.isOn = turnOn; // This is what telss the turnOnSideMirrors methods to enable or disable their functionality.

        if (keepMirrorsOnToggler.isOn)
        {
            // When on, the keep-mirrors toggle becomes interactable only without isEthan; when
            // off, it is always locked.
            if (!isEthan)
            {
                keepMirrorsOnToggler.interactable = true;
            }
        } else
        {
            keepMirrorsOnToggler.interactable = false;
        }

        // The setting is stored as 1 or 0 under MirrorsEnabled and saved immediately.
        PlayerPrefs.SetInt("MirrorsEnabled", turnOn ? 1 : 0);
        PlayerPrefs.Save();
    }

    //toggle for gas or brake input
    public void gasToggle()
    {
        bool isPadOrPedal = gastoggle.isOn;
        // One setting drives both gradual throttle and gradual brake.
        mobUIbtns.useGradualThrottle = isPadOrPedal;
        mobUIbtns.useGradualBrake = isPadOrPedal;

        PlayerPrefs.SetInt("gastype", isPadOrPedal ? 1 : 0);
    }

    //on/off or key start
    public void StartTypeToggle()
    {
        bool isKeyStart = ignitionToggle.isOn;
        k53Start = isKeyStart;

        // Save the toggle state
        PlayerPrefs.SetInt("k53start", k53Start ? 1 : 0);

        // A physical wheel takes this branch even with key start off, and hides the ignition
        // image.
        if (k53Start || physicalSteeringWheel)
        {
            // Biometric start → Start Button
            if (playerVeh != null && playerVeh.engineRunning == true)
            {
                updateUI = true;
            }

            if (k53Start == true)
            {
                ignitionState = IgnitionState.OnState;
                stateValue = 3;
            }

            if (physicalSteeringWheel)
            {
                IgnImage.gameObject.SetActive(false);
            }
            else
            {
                IgnImage.sprite = ignSprite;
            }
                
        }
        else
        {
            // Physical key start
            updateUI = true; // Update the UI of engine ignition                        
            ignitionState = IgnitionState.OnState;
            stateValue = 3;
            IgnImage.sprite = keySprite;
        }

        // resetKey runs after the ignition state is set, for either start type.
        resetKey();
    }

    //toggle for turning mirrors visible or not
    public void TogglecarMirrors()
    {
        screenMirrors.SetActive(!screenMirrors.activeSelf);
    }


    // Call this method to toggle sound on or off
    public void ToggleSound()
    {
        // Toggle audio listener to control sound
        if (SoundEffectsToggle.isOn == true)
        {
            // Volume applies to all audio; pausing uses AudioListener.pause separately, so the two
            // settings do not overwrite each other.
            AudioListener.volume = 1.0f;
        }
        else
        {
            AudioListener.volume = 0.0f;
        }
    }

    //handbrake toggle
    public void handBrakeT()
    {
        // Toggle the parking brake state
        playerVeh.pbrakeon = !playerVeh.pbrakeon;
        playerVeh.handbrakeInput = playerVeh.pbrakeon ? 1f : 0f; // Apply brake if pbrakeon is true

        // The moving-off warning fires only when a manual with the engine running has the brake
        // released while in neutral.
        bool breaksMovingOffProcedure = !playerVeh.AutomaticGear && !playerVeh.pbrakeon && playerVeh.engineRunning == true
            && playerVeh.direction == 0;

        if (breaksMovingOffProcedure)
        {
            showGenNotice("As per the moving off procedure, you need to obtain clutch control before releasing the parking brake!", 3);
        }else if(playerVeh.engineRunning == false)
        {
            showGenNoticeFree("Procedure tip: Release the parking brake once you have obtained clutch control.");
        }

        if (playerVeh.pbrakeon)
        {
            // Engaging the brake resets GenStopTime.
            checkPBrakeUsage();
            GenStopTime = 0f;
        }
        // Update the sprite to reflect the current state
        pbrakeCkickSprite();
    }

    //method to save auto or manual transmission setting to disk
    public void SaveAutoSetting(bool isAuto)
    {
        // Save to PlayerPrefs or any other persistent storage
        PlayerPrefs.SetInt("auto", isAuto ? 1 : 0);
        PlayerPrefs.Save();
    }


    /// <summary>
    /// Tracks the stop sequence on difficulty 2 as a small state machine: stationary with foot
    /// brake, then parking brake, then neutral, then foot brake released. The else-if chain
    /// advances at most one step per call, so the branch order decides which rule wins when two
    /// inputs change in the same frame.
    /// </summary>
    private void MonitorK53StopProcedure()
    {
        // Stop monitoring immediately if not in K53 mode or vehicle is null
        if (Difficulty.value != 2 || playerVeh == null)
        {
            ResetStopProcedureState();
            return;
        }

        // Stationary means speed under 0.1 and braking means brake input over 0.1; these
        // thresholds gate every step below.
        bool isVehicleStationary = playerVeh.speed < 0.1f;
        bool isFootBrakeCurrentlyApplied = playerVeh.brakeInput > 0.1f;
        bool isNeutralCurrentlySelected = playerVeh.direction == 0;

        // Idle until the vehicle actually comes to a stop
        if (!isVehicleStationary && !isStopProcedureActive)
        {
            return;
        }

        // 1st Monitor Step: Vehicle Halted AND Foot Brake Engaged
        if (isVehicleStationary && isFootBrakeCurrentlyApplied && !step1_stationary_footBrake_done)
        {
            isStopProcedureActive = true; // Procedure officially starts monitoring
            step1_stationary_footBrake_done = true;
        }

        // Pass 2 Step: Foot Brake Released WITHOUT Parking Brake
        else if (step1_stationary_footBrake_done && !isFootBrakeCurrentlyApplied && !step2_parkingBrake_done)
        {
            // FAILED: Violation of ISPP Step 1 vs Step 2 order
            if (!playerVeh.pbrakeon)
            {
                showGenNotice("Foot brake released before securing the vehicle with the parking brake!", 1);

                monitorStopProcedureAccused = true;
                accusedNoPBfiveSec = true;
                ResetStopProcedureState();
                return;
            }
            else
            {
                // Parking brake already set when the foot brake was released; restart monitoring
                ResetStopProcedureState();
            }
        }

        // Pass 3 Step: Foot Brake Engaged, Waiting for PB
        else if (step1_stationary_footBrake_done && playerVeh.pbrakeon && !step2_parkingBrake_done)
        {
            step2_parkingBrake_done = true;
        }

        // Pass 4 Step: Neutral selected before the Parking Brake
        else if (step1_stationary_footBrake_done && isNeutralCurrentlySelected && !step2_parkingBrake_done)
        {
            // FAILED: Violation of ISPP Step 3 vs Step 4 order
            showGenNotice("Must secure the vehicle with the parking brake BEFORE selecting Neutral!", 2);

            monitorStopProcedureAccused = true;
            accusedNoPBfiveSec = true;
            ResetStopProcedureState();
        }

        // Pass 5 Step:  Releasing Foot Brake BEFORE Selecting Neutral
        // This handles the "Racing Off" trap when transmission is still in gear
        else if (step2_parkingBrake_done && !isFootBrakeCurrentlyApplied && !step3_neutral_done)
        {
            // Warn the player about releasing the foot brake too early
            if (shouldCheckBrakeRelease)
            {
                showGenNotice("Keep foot brake applied until Neutral is selected!", 1);
                shouldCheckBrakeRelease = false;
            }

            monitorStopProcedureAccused = true; 
            ResetStopProcedureState();
        }

        // Pass 6 Step: User established correct sequence
        else if (step2_parkingBrake_done && isNeutralCurrentlySelected && !step3_neutral_done)
        {
            step3_neutral_done = true;
        }
        // Pass 7 Step:  Procedure Fully Completed
        else if (step3_neutral_done && !isFootBrakeCurrentlyApplied && playerVeh.pbrakeon && isStopProcedureActive)
        {
            ResetStopProcedureState();
        }
    }

    // Method to reset the stop procedure state variables
    private void ResetStopProcedureState()
    {
        // Resetting the sequence monitor states
        isStopProcedureActive = false;
        step1_stationary_footBrake_done = false;
        step2_parkingBrake_done = false;
        step3_neutral_done = false;

        // Resetting the update backup state
        procedureSuccessfullyCompleted = false;
    }

    // Toggle gearbox and change UI layout, using the 'autoTranny' toggle.
    public void gearBox()
    {
        bool isAutomatic = autoTranny.isOn;

        // Automatic transmission cannot stall; force stall OFF and disable the toggle
        if (autoTranny.isOn == true)
        {
            // Assigning isOn raises onValueChanged when the value changes, so handlers bound to
            // this toggle run here too.
            StallToggle.isOn = false;
            canStall = false;

            StallToggle.interactable = false;
        } else
        {
            StallToggle.interactable = true;
        }

            if (PCcontrols)
        {
            if (physicalSteeringWheel == false)
            {

                if (autoTranny.isOn == true)
                {
                    manualShifter.SetActive(false);
                }
                else
                {
                    // Only show the manual shifter if experimentalsOn is active; otherwise, hide it.
                    if (experimentalsOn)
                    {
                        manualShifter.SetActive(true);
                        manualShifter.gameObject.transform.position = manualShifterVisualPC.position;
                    }
                    else
                    {
                        manualShifter.SetActive(false);
                    }
                }

            } else
            {
                manualShifter.SetActive(false);
            }
            
        }
        else
        {
            // For non-PC mode, toggle based solely on autoTranny.
            manualShifter.SetActive(!isAutomatic && !PCcontrols);
        }

        // Update auto gear UI display and disable automatic clutch toggle when automatic transmission is on.
        autoT.SetActive(isAutomatic && !PCcontrols);
        if (isAutomatic)
        {
            AutomaticClutchToggle.interactable = false;
            AutomaticClutchToggle.isOn = false;
        }
        else
        {
            AutomaticClutchToggle.interactable = true;
            // Manual restores the saved automatic-clutch choice; with nothing saved, it defaults
            // to 1, meaning on.
            AutomaticClutchToggle.isOn = PlayerPrefs.GetInt("automaticclutchy", 1) == 1;
            toggleClutchType();
        }

        // Update player's settings
        SaveAutoSetting(isAutomatic);
        if (playerVeh != null)
        {
            // This reads AutomaticClutchToggle after it was updated above, so the vehicle gets the
            // final clutch mode.
            playerVeh.AutomaticGear = isAutomatic;
            playerVeh.UseAutomaticClutch = AutomaticClutchToggle.isOn;
        }
        else
        {
            Debug.Log("vehicle is null!");
        }

        // Restart game after a delay
        if (!gameJustStarted)
            Invoke("Restart", 0.5f);
    }

    // Call this method to toggle the warning counter on or off
    public void toggleAccCount()
    {
        useWarning = useWarningToggle.isOn;

        warningOb.SetActive(useWarning);

        PlayerPrefs.SetInt("usewarn", useWarning ? 1 : 0);

        if (useWarning == true)
        {
            // Turning warnings on restarts the count at 0 and refreshes the display.
            accCount = 0;
            handleAccCount();
        }
    }

    //method to handle counting of overspeed penalties for warning threshold
    public void handleAccCount()
    {
        if (mockTest == true) { return; } // Skip warning logic during mock test because mock test uses a penalty point system).


        if (mode == 1 && useWarning == true)
        {
            accCountText.text = string.Format("{0}/{1}", accCount, accMax);

            // The count is clamped to accMax, so the display never exceeds a value such as 3/3.
            if (accCount >= accMax)
            {
                accCount = accMax;
                accCountText.text = string.Format("{0}/{1}", accCount, accMax);
                gameoveGenText.text = genNotices.text;
                subTextPanel.text = string.Format("You have exceeded the warnings threshhold of {0}", accMax);
                testFailed();
            }
        }
    }

    //method to handle penalty points for mock test instead of warning system used in actual test
    public void handleMockPoints()
    {
        // Mock points count down from 50; reaching 0 or below fails the test, and the display is
        // clamped to 0/50.
        accCountText.text = string.Format("{0}/50", mockPoints);

        if (mockPoints <= 0)
        {
            mockPoints = 0;
            accCountText.text = string.Format("{0}/50", mockPoints);
            gameoveGenText.text = genNotices.text;
            subTextPanel.text = string.Format("You have accumulated 50 or more penalty points");
            testFailed();
        }
    }

    //method to get anchor and accusation when player leaves seat belt on
    public void pcBeltUp()
    {
        if (RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle != null)
        {
            showAnchor();
            pcbeltup = true;
        }
    }

    //manage the player unfastening the seat belt
    public void beltingUp()
    {
        // If the belt is unbuckled and not yet checked...
        if (beltSlider.value <= 0f && !beltChecked)
        {
            // beltChecked makes this run once until reset. On PC the click plays now; otherwise
            // beltUp plays it after the one-second delay.
            beltChecked = true;
            pcbeltup = false;

            if (PCcontrols == true)
            {
                // Play the belt click audio
                audioSource.clip = beltClick;
                audioSource.Play();
            }

            // Wait for a short delay before executing beltUp()
            Invoke("beltUp", 1f);
        }
    }

    //actual method to finalize unfastening of seat belt and run some actions
    public void beltUp()
    {
        // Mark that the checking is complete
        if (subscribed == false || PCcontrols == true)
        {
            beltChecked = true;
        }   

        // Disable the interactivity of the seat belt slider
        beltSlider.interactable = false;

        // Mark the seat belt system as off and update its UI
        SeatBeltSystem.color = offWLight;
        SeatBeltSystemOn = false;

        // Deactivate seat belt button if active
        if (beltBtn.gameObject.activeSelf == true)
        {
            beltBtn.gameObject.SetActive(false);
        }

        // Indicate that the game has started
        justStarted = false;

        // Play the seat belt click audio
        if (PCcontrols == false)
        {
            audioSource.clip = beltClick;
            audioSource.Play();
        }

        // Disable the belt slider UI
        if (beltSlider.gameObject.activeSelf == true)
        {
            beltSlider.gameObject.SetActive(false);
        }

        // Deactivate the anchor object (This is better than disabling the whole component.)
        Anchor.SetActive(false);

        // If mirror adjustment was flagged, run the accusation logic
        if (toAccuseAdjustFail == true)
        {
            AccAdjustSeatMirror();
        }
    }

    //method to handle score when player gets penalties
    public void handleScore()
    {
        PlayerPrefs.SetInt("score", score);
        scoreTxt.text = score.ToString();
        PlayerPrefs.Save();
    }


    // Attempt to spawn an AI car if the spawn interval has passed since the last attempt
    private void TrySpawnCarWithDelay()
    {
        if (trafficToggle == null || AIcars == null || nearestSpawnSpot == null)
        {
            return;
        }

        // Traffic is topped up to minNumberOfAICars with at most one spawn call per spawnInterval.
        // Time.time is scaled, so nothing spawns while timeScale is 0.
        if (trafficToggle.isOn && spawnedAICars.Count < minNumberOfAICars)
        {
            if (Time.time >= lastSpawnAttemptTime + spawnInterval)
            {
                spawnMoreAICars();
                // The timestamp advances after every attempt, regardless of its outcome.
                lastSpawnAttemptTime = Time.time;
            }
        }
    }
    //method to open email client for report/feedback feature
    private void sendEmail(string toEmail, string emailSubject, string emailBody)
    {
        // Subject and body are escaped so spaces and symbols stay valid inside the mailto URI.
        emailSubject = System.Uri.EscapeDataString(emailSubject);
        emailBody = System.Uri.EscapeDataString(emailBody);

        Application.OpenURL("mailto:" + toEmail + "?subject=" + emailSubject + "&body=" + emailBody);
    }

    //call this function to turn on and off mirror rendering method for optimization
    void toggleReaMirrors()
    {
        if (renderMirrors == true)
        {
            // Mirrors render continuously only with the FPS camera on mobile controls; otherwise
            // each renders once and is then disabled.
            if (RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.cameraMode ==
                RCC_Camera.CameraMode.FPS && RCC_Settings.Instance.mobileControllerEnabled == true)
            {
                foreach (var mirror in allMirrors)
                {
                    mirror.enabled = true;
                }

                if (RCC_Settings.Instance.mobileControllerEnabled)
                {
                    Invoke("WarnPanelSetActive", 0.300f);
                }
            } else
            {
                foreach (var mirror in allMirrors)
                {
                    mirror.Render();

                    mirror.enabled = false;
                }
            }
        }
    }

    //stopw speeches from speaking, call anywhere you want
    public void StopAllSpeech()
    {
        if (TTSWrapper.Instance != null)
        {
            TTSWrapper.Instance.Stop();
        }
    }


    //method calls when player tries to take off without holding clutch, eventhough they are not benefit from flooring the accelerator
    private void CheckTakeOffRPM()
    {
        // The check is skipped for automatics, for automatic clutch and while launch is pressed.
        if (playerVeh == null || playerVeh.AutomaticGear || playerVeh.UseAutomaticClutch || RCC_Singleton<RCC_InputManager>.Instance.isLaunchPressed)
        {
            return;
        }     

        // Example: a maxEngineRPM of 7000 with overRevPercentage 0.9 gives a limit of 6300.
        float redlineRPM = playerVeh.maxEngineRPM * overRevPercentage; 

        // This applies only between 0.1 and takeoffSpeedLimit with direction 1 or -1. Clearing
        // canMonitorTakeOff limits it to one notice.
        if (playerVeh.speed > 0.1f && playerVeh.speed < takeoffSpeedLimit && Mathf.Abs(playerVeh.direction) == 1 && playerVeh.engineRPM > redlineRPM)
        {
            showGenNotice("Over-revving on takeoff! Smoother take-off required.", 2);
            canMonitorTakeOff = false;
        }
    }

    // Method for common reset logic to be used by both mock test start and full game restart
    private void PerformCommonReset(bool isFullRestart)
    {
        // This also undoes a pause that left timeScale at 0.
        Time.timeScale = wholeGameTimeScaleSlider.value; // Default game time speed

        if (playerVeh != null)
        {
            playerVeh.rigid.linearVelocity = Vector3.zero;  //removes stored velocity and stops car from inchinng or moving
            playerVeh.rigid.linearDamping = 0.01f; //keeps the vehicle's linear momentiem in check
            playerVeh.indicatorsOn = RCC_CarControllerV3.IndicatorsOn.Off;

            if (failedToAutoCancelIndicator == true)
            {
                failedToAutoCancelIndicator = false;
            }
        }
        // The notice loop is stopped by the name it is started with. The queue is cleared after
        // the stop so no pending notice appears after the reset, and isDisplayingNotice is
        // cleared so the next notice can start.
        StopCoroutine("ProcessNoticeQueue");
        noticeQueue.Clear();
        StopAllSpeech();
        lanesIamIn.Clear();
        isDisplayingNotice = false;

        // Clear any text from the main notice panel
        if (genNotices != null)
        {
            genNotices.text = "";
            genNotices.enabled = false;

            if (noticeBackgroundPanel != null)
            {
                noticeBackgroundPanel.SetActive(false);
            }
        }

        // Conditionally apply parts of the common reset based on whether it's a full restart
        if (isFullRestart)
        {
            if(((Difficulty.value > 0 && mode == 1 && isMonitoringActive == true) || movingoff == true))
            {
                // Mirrors and seat are set up again only when a monitored drive on difficulty
                // above 0 or a moving-off was under way.
                InitializeMirrors();
                ApplySeatMisalignment();
            }

            isMalfunctioning = false;
            malfunctionInt = 0;
            accCount = 0;

            // Set damage values
            damage = 0f;
            damageSlider.value = damage;  // Update the damage display

            // Turn off game over panel if open
            if (gameOverPanel) gameOverPanel.SetActive(false);
            SetCursorForGameplay();
            // Turn off arrived panel if open
            if (arrivedPanel) arrivedPanel.SetActive(false);
            if (arrivedPanelClutchC) arrivedPanelClutchC.SetActive(false);
            if (arrivedYardPanel) arrivedYardPanel.SetActive(false);
            atTheSpot = false; // Reset arrived state
            arriveCD = 3f; // Reset the waiting/ delay time to 3 secs again

            // Reset game-ended flag after a delay (1 second after the game started again)
            Invoke("gameEndedFalse", 1f);

            // Reset reversing flag
            checkedBothSides = false;
        }

        // Additional Vehicle Reset Logic (Applied for full restart or mock test start by default)
        if (playerVeh != null)
        {
            if (playerVeh.engineRunning == true)
            {
                // The engine is killed before the gearbox is reset.
                playerVeh.KillEngine();
            }

            if(physicalSteeringWheel == false)
            {
                // For software controls the order is gear 0, then neutral state, then parking
                // brake on. With a physical wheel all of this is skipped, and the hardware state
                // is synced at the end instead.
                playerVeh.ShiftGear(0);
                engageNeutral();
                // If physicalSteeringWheel is false, we disengage things to start over afresh
                playerVeh.pbrakeon = true;
                playerVeh.handbrakeInput = 1f;

                // Update parking brake visuals
                if (pbrakeObj)
                {
                    // A z rotation of 60 marks the lever as on and 0 as off. ToggleParkingBrakeOn
                    // and ToggleParkingBrakeOff use the same values, with x and y taken from this
                    // GameManager's transform.
                    pbrakeObj.rotation = Quaternion.Euler(
                        transform.eulerAngles.x,
                        transform.eulerAngles.y,
                        60f // Example rotation for "on" state
                    );
                }
                if (pbrakeImage)
                {
                    pbrakeImage.sprite = pbOnSprite;
                }

                if (autoTranny.isOn == true)
                {
                    // This runs after engageNeutral, which sets autoShifter.value to 1 on
                    // automatics, so 0.5 is the value that remains.
                    autoShifter.value = 0.5f; // Automatic sets back to N
                }
            }
            
           
        }

        resetSBelt();
        resetCamera();

        // Update UI
        updateUI = true;

        // Keep ignition states as they are, as key is stil inlocked and engine off
        if (k53Start == true)
        {
            // With key start the ignition returns to the locked state and the timer is flagged for
            // reset; otherwise the ignition goes straight to the on state.
            lockedState();
            IgnImage.sprite = ignSprite; // Ensure biometric ignition sprite if biometric is relevant
            if (isFullRestart)
            {
                // Also reset physical ignition toggle state for UI consistency
                ignitionToggle.isOn = true;
            }

            resetTime = true;
        }
        else
        {
            OnState();
        }

        if (physicalSteeringWheel && RCC_Singleton<RCC_InputManager>.Instance != null)
        {
            RCC_Singleton<RCC_InputManager>.Instance.SyncHardwareState();
        }
    }

    // Turns the parking brake OFF and updates the visual UI
    public void ToggleParkingBrakeOff()
    {
        playerVeh.pbrakeon = false;
        playerVeh.handbrakeInput = 0f;

        pbrakeObj.rotation = Quaternion.Euler(
            transform.eulerAngles.x,
            transform.eulerAngles.y,
            0f
        );
        pbrakeImage.sprite = pbOffSprite;

        // This counts as holding only when the launch input and the Tab key are both down.
        bool holdingHandBrake = RCC_Singleton<RCC_InputManager>.Instance.isLaunchPressed && Keyboard.current != null && Keyboard.current.tabKey.isPressed;

        bool breaksMovingOffProcedure = !playerVeh.AutomaticGear && playerVeh.engineRunning == true &&
            playerVeh.direction == 0;

        if (breaksMovingOffProcedure)
        {
            showGenNotice("As per the moving off procedure, you need to obtain clutch control before releasing the parking brake", 3);
        }
        else if(playerVeh.engineRunning == true)
        {
            // Only checked while the launch button is held or the clutch pedal is depressed.
            if (holdingHandBrake || playerVeh.clutchInput > 0.01f)
            {
                // Check if the vehicle is in gear (Direction != 0)
                if (playerVeh.direction != 0)
                {
                    // Determine if the target direction matches the observation type
                    bool targetObservationCompleted = (playerVeh.steerInput > 0f)
                        ? rightBlindSpotChecked
                        : leftBlindSpotChecked;

                    // On the highest difficulty, the observation for the steering side must be completed.
                    if (Difficulty.value == 2 && observeHalfOrFull == true && isMoving == false && targetObservationCompleted == false && failed360 == false)
                    {
                        // The side checked follows steer input: above 0 uses the right blind spot,
                        // 0 or below the left. Observation state is reset after the notice so the
                        // check starts over.
                        showGenNoticeFree("You did not complete the 360 observation before releasing the parking brake!");
                        ResetObservationState();
                    }
                }
            }
        } else if(playerVeh.engineRunning == false)
        {
            showGenNoticeFree("Just testing or checking somethng?");
        }
    }

    // Turns the parking brake ON and updates the visual UI
    public void ToggleParkingBrakeOn()
    {
        playerVeh.pbrakeon = true;

        rollAccused = false; // Allows fresh rolling validations.

        playerVeh.handbrakeInput = 1f;

        // Update parking brake visuals
        pbrakeObj.rotation = Quaternion.Euler(
            transform.eulerAngles.x,
            transform.eulerAngles.y,
            60f // Example rotation for "on" state
        );
        pbrakeImage.sprite = pbOnSprite;
    }

    //reset game ended bool after a certain time
    private void gameEndedFalse()
    {
        gameEnded = false; // This allows the player to do another test
    }

    //assign distance of travel dist in game and set destination spot
    private void setDestDist()
    {
        // In testing mode the fixed testAVspot is used and the random pick is skipped.
        if (testing) {
            // Only x and z come from the spot; arriveTrans keeps its own height.
            arriveTrans.position = new Vector3(testAVspot.position.x, arriveTrans.position.y, testAVspot.position.z);
            arriveTrans.rotation = testAVspot.rotation;
            return;
                } 

        List<Transform> activePool;

        // Create a completely separate, temporary copy of the desired spawn list.
        // This way, modifying this copy DOES NOT alter the original arriveSpots or arriveSpots2 array,
        // so multiple spots can still be chosen again later.
        if (isHuge)
        {
            activePool = new List<Transform>(arriveSpots2);
        } 
        else
        {
            activePool = new List<Transform>(arriveSpots);
        }

        // Removing the start spot keeps the destination from being the place the car starts.
        if (currentStartSpot != null && activePool.Contains(currentStartSpot))
        {
            activePool.Remove(currentStartSpot);
        }

        // Safety check: In case currentStartSpot filtering removed everything
        if (activePool.Count == 0)
        {
            Debug.LogWarning("No available arrival spots after filtering out currentStartSpot!");
            return;
        }

        // The int overload of Random.Range excludes the maximum, so randomIndex is always a valid index; 4
        // spots give 0 to 3.
        int randomIndex = UnityEngine.Random.Range(0, activePool.Count); // Generate a random number between 0 and activePool.Count - 1

        Transform destinationSpot = activePool[randomIndex];       // Get the transform of the randomly selected object

        // The comparison is on squared values. Example: spots 30 m apart give 900; a 50 m minimum
        // needs squaredMinDistToDestThreshold set to 2500.
        float sqrDistance = (destinationSpot.position - currentStartSpot.position).sqrMagnitude;

        // Compare squared distance against our threshold
        distToDest = Mathf.Sqrt(sqrDistance);
        // A spot closer than the minimum triggers a fresh random pick by recursion, repeating
        // until a far enough spot is drawn; when no spot is far enough, the drawn one is taken.
        if (sqrDistance < squaredMinDistToDestThreshold && activePool.Exists(spot => (spot.position - currentStartSpot.position).sqrMagnitude >= squaredMinDistToDestThreshold))
        {
            setDestDist();
        }
        else
        {
            // Update the target transform positions and rotations
            arriveTrans.position = new Vector3(destinationSpot.position.x, arriveTrans.position.y, destinationSpot.position.z);
            arriveTrans.rotation = destinationSpot.rotation; // Align rotation to destination spot
        }
    }

    // Reset cones
    private void resetCones()
    {
        cone1RB.position = cone1Spot.position;
        cone2RB.position = cone2Spot.position;

        cone1RB.rotation = cone1Spot.rotation;
        cone2RB.rotation = cone2Spot.rotation;
    }
}
