using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static GameManager;

public partial class GameManager
{
    public void RequestGear(int hShifterSlot)
    {
        if (playerVeh == null)
            return;

        int internalGearIndex;

        bool isHighRange = (RCC_InputManager.Instance != null && RCC_InputManager.Instance.inHighRange);

        if (isHighRange)
        {
            // High range maps H-shifter slot 1 to internal gear 6, so slot 3 becomes index 8; low
            // range slot 3 becomes index 2. The offset assumes six gears per range.
            internalGearIndex = (hShifterSlot - 1) + 6;
        }
        else
        {
            internalGearIndex = hShifterSlot - 1;
        }

        // Slots beyond the vehicle's gear count are ignored rather than requested. Only the upper
        // bound is checked, so a slot of 0 in low range gives index -1 and is passed on.
        if (internalGearIndex < playerVeh.gears.Length)
        {
            playerVeh.RequestManualGear(internalGearIndex);
        }
    }

    public void GearShiftUp()
    {
        if (playerVeh != null && !autoTranny.isOn)
        {
            // Stops at the top gear, so repeated up-shifts past the last gear do nothing.
            if (playerVeh.currentGear < playerVeh.gears.Length - 1)
                playerVeh.RequestManualGear(playerVeh.currentGear + 1);
        }
    }

    public void GearShiftDown()
    {
        if (playerVeh != null && !autoTranny.isOn)
        {
            // Gear 0 is the lowest index; down-shifts never go below it.
            if (playerVeh.currentGear > 0)
                playerVeh.RequestManualGear(playerVeh.currentGear - 1);
        }
    }

    /// <summary>
    /// Saves the current logical state of the button to PlayerPrefs.
    /// </summary>

    public void SaveProtocolToggleState()
    {
        // Update the master logic boolean from the toggle
        buttonStartProtocols = buttonStartToggler.isOn;

        // Store as 1 for true, 0 for false
        PlayerPrefs.SetInt(ProtocolStorageKey, buttonStartProtocols ? 1 : 0);

        // Save the PlayerPrefs to disk immediately
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Loads the persistent state from PlayerPrefs and applies it to the toggle UI.
    /// </summary>
    public void LoadProtocolToggleState()
    {
        // 1. Retrieve the saved state from the device. Default to 0 (false).
        int savedValue = PlayerPrefs.GetInt(ProtocolStorageKey, 0);

        // Convert the integer back to a boolean
        bool buttonStartOn = (savedValue == 1);

        // 2. Update the master GameManager logic boolean
        buttonStartProtocols = buttonStartOn;

        // 3. Update the visual state of the button
        buttonStartToggler.isOn = buttonStartOn;
    }
    
    /// <summary>
    /// Unlocks mouse for UI interaction and switches inputs.
    /// </summary>
    public void SetCursorForUI()
    {
        // 1. Make cursor visible for clicking
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

        // 2. Tell RCC we are no longer "unlocking via loss of focus"
        if (RCC_Settings.Instance != null)
        {
            RCC_Settings.Instance.lockAndUnlockCursor = false;
        }

        // 3. RCC 3.0 INPUT ACTION SWITCHING (User Method)
        // We access the asset instance directly to disable vehicle controls while in UI
        if (RCC_Singleton<RCC_InputManager>.Instance != null)
        {
            var actions = RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance();
            if (actions != null)
            {
                actions.Vehicle.Disable();
                actions.Camera.Disable();
                actions.UI.Enable();
            }
        }
    }

    /// <summary>
    /// Locks mouse for gameplay and restores vehicle controls.
    /// </summary>
    public void SetCursorForGameplay()
    {
        // 1. Hide cursor and lock to center of screen
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        // 2. Tell RCC to handle the native Unity focus lock logic
        if (RCC_Settings.Instance != null)
        {
            RCC_Settings.Instance.lockAndUnlockCursor = true;
        }

        // 3. RCC 3.0 INPUT ACTION SWITCHING (User Method)
        // We restore the actions required to drive the car
        if (RCC_Singleton<RCC_InputManager>.Instance != null)
        {
            var actions = RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance();
            if (actions != null)
            {
                actions.UI.Disable();
                actions.Vehicle.Enable();
                actions.Camera.Enable();
            }
        }
    }

    /// <summary>
    /// Loads the persistent state from PlayerPrefs and applies it to the toggle UI.
    /// </summary>
    public void LoadToggleState()
    {
        // Nothing to do if the UI element isn't assigned.
        if (RandomStartSpotToggler == null)
        {
            return;
        }

        // Retrieve the saved state. Default to 1 (true) if the key is not found.
        int savedValue = PlayerPrefs.GetInt(SaveKey, 1);

        // Convert the integer (1 or 0) back to a boolean state for Unity's toggle visual.
        bool isOn = (savedValue == 1);

        // CRITICAL: Set the position without triggering the OnValueChanged event logic again.
        RandomStartSpotToggler.SetIsOnWithoutNotify(isOn);
    }

    /// <summary>
    /// Saves the current logical state of the toggle to PlayerPrefs.
    /// </summary>
    public void SaveToggleState()
    {
        // Check for null reference to prevent silent failures.
        if (RandomStartSpotToggler == null) return;

        // Get the current boolean state and convert it to an integer (1 or 0).
        // This conversion is necessary because PlayerPrefs only stores basic types.
        int valueToSave = RandomStartSpotToggler.isOn ? 1 : 0;

        // Store the value using the unique key.
        PlayerPrefs.SetInt(SaveKey, valueToSave);

        // Immediately commit the change to persistent storage.
        PlayerPrefs.Save();
    }

    public void HideAllMountains()
    {
        // Safety check for null array
        if (MountainsList == null || !experimentalsOn)
        {
            return;
        }

        // Iterate over the array and disable each GameObject
        foreach (GameObject mountain in MountainsList)
        {
            if (mountain != null)
            {
                mountain.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets camera/body/hood to "Misaligned" state for Comfort Mode.
    /// </summary>
    void InitializeSeat()
    {
        RCC_Camera activeCam = RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera;
        // Misalignment only applies at difficulty index 2; any other difficulty keeps the camera
        // as it is.
        if (activeCam == null || Difficulty.value != 2) return;

        // 1. Store the "Perfect" TPS setup before messing it up
        perfectTPSDistance = activeCam.TPSDistance;
        perfectTPSHeight = activeCam.TPSHeight;

        // Misalign: Camera too far + too low
        activeCam.TPSDistance = perfectTPSDistance + 2.5f;
        activeCam.TPSHeight = perfectTPSHeight - 0.8f;

        // 2. Hood Camera Management
        RCC_HoodCamera hoodCam = playerVeh.GetComponentInChildren<RCC_HoodCamera>();
        if (hoodCam != null)
        {
            hoodCamTransform = hoodCam.transform;

            // Store Perfect Pos
            perfectHoodPos = hoodCamTransform.localPosition;

            // Misalign: Slightly lower and further back
            hoodCamTransform.localPosition = perfectHoodPos - new Vector3(0, 0.15f, 0.25f);
        }

        isSeatMisaligned = true;
        seatAdjustedBtn.SetActive(true);

        if (testing) Debug.Log("K53: Seat is misaligned (Comfort Mode).");
    }

    /// <summary>
    /// Call this from your UI Button.
    /// </summary>
    public void FixSeatToCorrect()
    {
        // Only runs after InitializeSeat has stored the perfect values; otherwise the animation
        // would lerp toward unset defaults.
        if (!isSeatMisaligned) return;

        StartCoroutine(AnimateSeatComfort());
    }

    IEnumerator AnimateSeatComfort()
    {
        float duration = 1.2f;
        float timer = 0;

        RCC_Camera rccCamera = RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera;
        // The start values are read from the current camera, so a repeated call eases from
        // wherever the camera is now toward the stored perfect values.
        float startDist = rccCamera.TPSDistance;
        float startHeight = rccCamera.TPSHeight;

        // With no hood camera the start position is zero, but it is only used when
        // hoodCamTransform is set.
        Vector3 startHoodPos = hoodCamTransform != null ? hoodCamTransform.localPosition : Vector3.zero;

        // The last frame can push timer past duration, which makes t exceed 1 and Lerp clamps it;
        // the exact values are set again after the loop anyway.
        while (timer < duration)
        {
            timer += Time.deltaTime;
            float t = timer / duration;
            // Smoothstep easing: at t = 0.5 the value stays 0.5, but the start and end slow down,
            // so the seat settles in place instead of stopping abruptly.
            t = t * t * (3f - 2f * t);

            if (rccCamera != null)
            {
                rccCamera.TPSDistance = Mathf.Lerp(startDist, perfectTPSDistance, t);
                rccCamera.TPSHeight = Mathf.Lerp(startHeight, perfectTPSHeight, t);
            }

            if (hoodCamTransform != null)
            {
                hoodCamTransform.localPosition = Vector3.Lerp(startHoodPos, perfectHoodPos, t);
            }

            yield return null;
        }

        // Lock in
        if (rccCamera != null)
        {
            rccCamera.TPSDistance = perfectTPSDistance;
            rccCamera.TPSHeight = perfectTPSHeight;
        }

        if (hoodCamTransform != null)
        {
            hoodCamTransform.localPosition = perfectHoodPos;
        }
        isSeatMisaligned = false;
        seatAdjustedBtn.SetActive(false);

        if (showFeedback && why != null)
        {
            why.text = "Seat Adjusted Correctly.";
        }
    }

    void visualConfirmSeatMirrorCheck()
    {
        StartCoroutine(ToggleSequence());
    }

    /// <summary>
    /// Call this in Start().
    /// Moves a random mirror out of place to force the user to fix it.
    /// </summary>
    void InitializeMirrors()
    {
        if (!isSeatAndMirrorMonitoringEnabled || !areMirrorsEnabled) return;

        // 1. Detect current mode
        bool isTPS = false;
        if (RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera != null)
        {
            isTPS = (RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.cameraMode == RCC_Camera.CameraMode.TPS);
        }
        // The camera mode seen at this point is recorded, so a later fix can restore the same
        // mirror set even if the player has since switched views.
        initializedInTPS = isTPS;


        // 2. Coin flip: Should we misalign this time?
        float roll = UnityEngine.Random.value;
        // The mirrors stay aligned when the random roll exceeds mirrorMisalignmentChance, so a
        // chance of 0.3 misaligns about 30% of sessions.
        if (roll > mirrorMisalignmentChance)
        {
            areMirrorsMisaligned = false;
            return;
        }

        // 3. Context-Aware Misalignment
        if (isTPS)
        {
            // TPS: Misalign overlays
            MisalignTPSMirror(leftMirrorCamera, ref correctLeftTPS);
            MisalignTPSMirror(rightMirrorCamera, ref correctRightTPS);
            MisalignTPSMirror(rearMirrorCamera, ref correctRearTPS);
            if (testing) Debug.Log("K53: Misaligned TPS Overlay Mirrors.");
        }
        else
        {
            // FPS: Misalign in-world meshes
            correctMirrorRotations.Clear();

            foreach (Camera cam in allMirrors)
            {
                if (cam != null)
                {
                    // Store correct rotation
                    correctMirrorRotations.Add(cam.transform.localRotation);

                    // Apply Misalignment: Turn it way off (e.g., +/- 20 degrees on Y)
                    float errorAngle = UnityEngine.Random.Range(5f, 20f) * (UnityEngine.Random.value > 0.5f ? 1 : -1);

                    // Apply to the transform rotation
                    cam.transform.localRotation = cam.transform.localRotation * Quaternion.Euler(0, errorAngle, 0);
                }
            }
            if (testing) Debug.Log("K53: Misaligned FPS Car Mesh Mirrors.");
        }

        areMirrorsMisaligned = true;
        mirrorAdjustedBtn.SetActive(true);

        // Reset the toggle so they must check it
        mirrorAdjusted = false;
    }
    // Helper to randomize camera rotation
    void MisalignTPSMirror(GameObject mirrorObj, ref Quaternion storage)
    {
        if (mirrorObj != null)
        {
            // The correct rotation is written to the caller's field before the offset is applied;
            // calling this twice would overwrite it with an already misaligned rotation.
            storage = mirrorObj.transform.localRotation;
            // Offset pitch slightly and yaw by a random amount
            float errorYaw = UnityEngine.Random.Range(-5f, 5f);
            float errorPitch = UnityEngine.Random.Range(-10f, 5f);
            // Euler's first argument is the X axis, so errorYaw here turns about X and errorPitch
            // about Y.
            mirrorObj.transform.localRotation = storage * Quaternion.Euler(errorYaw, errorPitch, 0);
        }
    }

    /// <summary>
    /// Orchestrates the timing of the toggle sequence.
    /// </summary>
    IEnumerator ToggleSequence()
    {
        // Activate the parent panel/object

        if (isSeat == true)
        {
            SeatImgObj.SetActive(true);
        }
        else if (isMirror == true)
        {
            MirrorImgObj.SetActive(true);
        }
        yield return new WaitForSeconds(0.2f);
        if (isSeat == true)
        {
            SeatImgObjMark.SetActive(true);
        }
        else if (isMirror == true)
        {
            MirrorImgObjMark.SetActive(true);
        }
        // The mark is shown for 0.6 s after a 0.2 s delay, about 0.8 s in total, before everything
        // is hidden.
        yield return new WaitForSeconds(0.6f);

        // Deactivate everything back to default state
        SeatImgObj.SetActive(false);
        MirrorImgObj.SetActive(false);
        SeatImgObjMark.SetActive(false);
        MirrorImgObjMark.SetActive(false);
        // Both flags are cleared at the end, so a sequence that runs without either flag set only
        // hides the images.
        isMirror = false;
        isSeat = false;
    }

    // Call this method on the button's OnClick event
    public void OnMirrorAdjust()
    {
        // Both buttons depend on the settings toggle; while it is off, nothing is marked as
        // adjusted.
        if (seatAndMirrorToggle.isOn == true)
        {
            isMirror = true;
            mirrorAdjusted = true;
            FixMirrorsToCorrect();
        }
        else
        {
            showGenNoticeFree("Feature disabed - enable it under settings");
        }
    }

    public void OnSeatAdjust()
    {
        if (seatAndMirrorToggle.isOn == true)
        {
            isSeat = true;
            seatAdjusted = true;
            FixSeatToCorrect();
        }
        else
        {
            showGenNoticeFree("Feature disabed - enable it under settings");
        }
    }

    private void AccuseSeatAdjust()
    {
        showGenNotice("You did not adjust the seat before wearing your seatbelt", 1);
        // The failure only follows once the car is moving off; before that the notice is only a
        // warning.
        if (movingoff == true)
        {
            // Invoke by name calls testFailed one second later, after the notice has had time to
            // show.
            Invoke("testFailed", 1f);
        }
    }

    private void AccuseMirrorAdjust()
    {
        showGenNotice("You did not adjust the mirrors before wearing your seatbelt", 1);
        if (movingoff == true)
        {
            Invoke("testFailed", 1f);
        }
    }

    public void showSideViewWindows()
    {
        sideViewWindows.SetActive(true);
        leftSideViewCamera.enabled = true;
        rightSideViewCamera.enabled = true;
    }

    public void ToggleCorrectMe()
    {
        if (correctMeToggle.isOn)
        {
            correctMe = true;
            inclineStopTrigger.SetActive(true);
        }
        else
        {
            correctMe = false;
            inclineStopTrigger.SetActive(false);
        }
    }

    private void BlockHighWay()
    {
        tempTurnRightNo.SetActive(true);
        highWayBlock1.SetActive(true);
        highWayBlock2.SetActive(true);
    }

    public void IgnitionPanelOn()
    {
        // The only effect here is to clear botStarted; the other conditions change nothing.
        if(beltChecked ==true || clutchcontrol == true || Difficulty.value <= 0 || botStarted == true)
        {
            if(botStarted == true)
            {
                botStarted = false;
            }
        }
    }

    public void hideSideViewWindows()
    {
        sideViewWindows.SetActive(false);
        leftSideViewCamera.enabled = false;
        rightSideViewCamera.enabled = false;
    }

    /// <summary>
    /// Saves the state of the RPM Monitoring toggle and updates the feature logic.
    /// </summary>
    public void ToggleRpmMonitoring()
    {
        if (rpmMonitorToggle != null)
        {
            // Update the feature variable to match the toggle state
            enableRpmMonitoring = rpmMonitorToggle.isOn;

            int valueToSave = enableRpmMonitoring ? 1 : 0;

            PlayerPrefs.SetInt("RpmMonitoringPref", valueToSave);

            // Save the PlayerPrefs data to disk immediately
            PlayerPrefs.Save();
        }
    }
    public void ToggleExperiments()
    {
        Debug.Log("toggled");
        // Update the feature variable to match the toggle state
        if (experimentsToggle.isOn == true)
        {
            experimentalsOn = true;
        }
        else
        {
            experimentalsOn = false;
        }
    }

    /// <summary>
    /// Returns the ideal RPM for the given gear based on current vehicle speed and wheel size.
    /// Formula: (Speed * Gear Ratio * Final Ratio) * 60 / (2 * PI * WheelRadius)
    /// </summary>
    public float GetExpectedRPM(int targetGear)
    {
        if (playerVeh == null || playerVeh.gears == null)
            return 0f;

        // RCC Gear Index is 0-based
        int index = targetGear - 1;

        // Bounds check to ensure the gear exists
        if (index < 0 || index >= playerVeh.gears.Length)
            return 0f;

        // 1. Calculate Vehicle Speed (m/s)
        float speedMS = playerVeh.speed / 3.6f;

        // 2. Get Wheel Radius
        float wheelRadius = 0.34f; // Default fallback
        RCC_WheelCollider[] wheels = playerVeh.GetComponentsInChildren<RCC_WheelCollider>();
        if (wheels != null && wheels.Length > 0)
        {
            // Only the first wheel's radius is used; all wheels are treated as the same size.
            wheelRadius = wheels[0].wheelCollider.radius;
        }

        // 3. Calculate Wheel Circumference
        float circumference = 2f * Mathf.PI * wheelRadius;

        // 4. Get Gear and Final Ratios
        float gearRatio = playerVeh.gears[index].maxRatio;

        float finalRatio = playerVeh.finalRatio;

        // 5. Calculate Expected RPM
        // (MetersPerSecond * Ratio * Ratio * 60) / WheelCircumference
        float idealRPM = (speedMS * gearRatio * finalRatio * 60f) / circumference;

        // 6. Return result clamped correctly
        return Mathf.Max(idealRPM, playerVeh.minEngineRPM);
    }

    void LateUpdate()
    {
        // Reset the solid line crossing flag every frame.
        isCrossingSolidLine = false;
    }

    public void ValidateManualGear(int targetGear)
    {
        // A repeat request for the same gear returns before the cooldown restarts.
        if (playerVeh == null || playerVeh.AutomaticGear || targetGear == lastManualGear) return;
        
        // The cooldown restarts even for shifts that are ignored below, such as neutral or stall.
        shiftCooldownTimer = shiftCooldownDuration;

        // Neutral, stall and negative gears are not judged, and lastManualGear keeps the earlier
        // gear, so the next real shift is compared against the gear before neutral.
        if (playerVeh.isStalled || targetGear < 0 || playerVeh.NGear)
        {
            return;
        }

        // --- CHECK 1: Skipping Up ---
        if (targetGear > lastManualGear + 1 && lastManualGear >= 0)
        {
            if (playerVeh.useGearSplitter)
            {
                // CASE A: SYNCRONIZED (Gear Splitter)
                // User Rule: If RPM is sufficient, allow skip. Else, warn to shift sequentially.
                float idealRPM = GetExpectedRPM(targetGear);
                // Diesels are allowed to labour down to 750 RPM; petrol engines get the warning
                // below 1000.
                float threshold = (playerVeh.engineType == RCC_CarControllerV3.EngineType.Diesel) ? 750f : 1000f;

                if (idealRPM < threshold)
                {
                    // At or below 5 km/h low RPM is expected, so no labour warning is shown.
                    if(playerVeh.speed > 5)
                    {
                        showGenNotice("Engine laboring! You skipped too many gears.", 5);
                    }
                }
            }
            else
            {
                // CASE B: UN-SYNCRONIZED (Standard)
                // User Rule: Skipping is never allowed, regardless of RPM.
                // EXCEPTION: Ignore this check if on a steep hill (Forward vector above threshold implies uphill)
                float incline = playerVeh.transform.forward.y;

                // forward.y is the sine of the pitch angle, so a threshold of 0.1 means roughly a
                // 5.7° climb.
                if (incline > steepHillThreshold)
                {
                    // On steep hill: Allow the skip silently, do not warn.
                }
                else
                {
                    // Flat ground / downhill: Warn the user.
                    showGenNotice("Sequential Gear Changing Required (Do not skip gears).", 5);
                }
            }
        }

        // --- CHECK 2 (Optional): Skipping Down ---
        // Downshifting usually requires strict rev-matching. 
        // Even on WavyRoads, skipping gears down (engine braking) is valid if RPM allows.
        if (targetGear < lastManualGear)
        {
            float resultRPM = GetExpectedRPM(targetGear);
            // Determine safety limit based on engine type
            float safetyLimit = playerVeh.engineType == RCC_CarControllerV3.EngineType.Diesel ? dieselDownshiftLimit : petrolDownshiftLimit;

            // The over-rev check runs first; when it fires, the skip warning in the else branch is
            // not shown.
            if (resultRPM > safetyLimit)
            {
                showGenNotice("Speed too high for selected gear. Brake sufficiently before changing!", 5);
            }
            else if (targetGear < lastManualGear - 1 && !playerVeh.useGearSplitter)
            {
                if (playerVeh.speed > 15)
                {
                    showGenNotice("Sequential Gear Changing Required (Do not skip gears).", 5);
                }
            }
        }

        // Finally, update the tracking variable for the next shift check
        lastManualGear = targetGear;
    }

    // This method will be called when the toggle's value changes.
    public void OnSwipeToggleChanged()
    {
        // First, ensure the UI object is assigned to prevent errors.
        if (btnIndicators != null)
        {
            // On PC or in the special test mode, force the indicators to stay hidden.
            if (PCcontrols || (PlayerPrefs.GetInt("mode") == 2 && PlayerPrefs.GetInt("test") == 99))
            {
                btnIndicators.SetActive(false);
            }
            else
            {
                // Otherwise, set the active state normally based on the toggle.
                btnIndicators.SetActive(!swipeToIndicate.isOn);
            }
        }

        // Save the preference: 1 when swiping is enabled, 0 for the button.
        int valueToSave = swipeToIndicate.isOn ? 1 : 0;
        PlayerPrefs.SetInt("SwipePrefKey", valueToSave);
        PlayerPrefs.Save();
    }

    // Call this method when your main menu or scene loads.
    public void LoadIndicatorSwitchPrefs()
    {
        // Get the saved preference, defaulting to 0 (the button) on first launch.
        int savedValue = PlayerPrefs.GetInt("SwipePrefKey", 0);
        bool swipeEnabled = (savedValue == 1);

        // A good practice is to check for null before using a component.
        if (swipeToIndicate != null)
        {
            // Sets the toggle's visual state.
            swipeToIndicate.isOn = swipeEnabled;
        }

        if (btnIndicators != null)
        {
            // The on-screen button is only active on a MOBILE device.
            // On PC, it's always hidden.
            if (!PCcontrols)
            {
                // On Mobile: Show the button ONLY if swiping is NOT enabled.
                btnIndicators.SetActive(!swipeEnabled);
            }
            else
            {
                // On PC: Always hide the on-screen button.
                btnIndicators.SetActive(false);
            }
        }
        // This runs after the null check above and reads btnIndicators and theSwitch with no null
        // guard.
        if (PlayerPrefs.GetInt("mode") == 2 && PlayerPrefs.GetInt("test") == 99)
        {
            btnIndicators.SetActive(false);
            theSwitch.gameObject.SetActive(false);
        }
    }

    public void WholeGameTimeScale()
    {
        Time.timeScale = isPaused ? 0f : wholeGameTimeScaleSlider.value;
    }

    public void ToggleFuelConsumption()
    {
        if (fuelConsumptionToggle != null)
        {
            bool isEnabled = fuelConsumptionToggle.isOn;

            // Apply to the current vehicle if there is one
            if (playerVeh != null)
            {
                playerVeh.useFuelConsumption = isEnabled;
            }

            PlayerPrefs.SetInt("FuelConsumptionPref", isEnabled ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    public void ToggleObservationCheck()
    {
        if (observationCheckToggle != null)
        {
            // Set the GameManager variable
            observeHalfOrFull = observationCheckToggle.isOn;

            PlayerPrefs.SetInt("ObservationPref", observeHalfOrFull ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public void checkKerb()
    {
        // Check if player is in a legal zone (intersection, town, tollgate, etc.)
        if (!isResetting &&
            !pauseLaneCheck &&
            !inTown &&
            !inSharp &&
            !rescueTime &&
            !gameEnded &&
            !atTollGate)
        {
            if (atDepot) //if a bus at a depot
            {
                atDepot = false;
            }
            else
            {
                // A kerb contact at a depot is forgiven once: the flag is cleared and the next
                // contact warns.
                showGenNotice("You are not to drive on or even touch the kerb!", 240);
            }
        }
    }

    /// <summary>
    /// Saves the user's TTS preference.
    /// </summary>
    public void ToggleTTS()
    {
        if (enableTTSToggle != null)
        {
            enableTTS = enableTTSToggle.isOn;
            PlayerPrefs.SetInt("enableTTS", enableTTS ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    
    public void ShowFeedbackToggler()
    {
        showFeedback = showFeedbackToggle.isOn;
        int valueToSave = showFeedback ? 1 : 0;
        PlayerPrefs.SetInt("showFeedbackPref", valueToSave);
        PlayerPrefs.Save();
    }

    public void PhysicalSteeringWheels()
    {
        physicalSteeringWheel = physicalSteeringWheelToggle.isOn;
        int valuePrefToSave = physicalSteeringWheel ? 1 : 0;
        PlayerPrefs.SetInt("isAsteeringWheel", valuePrefToSave);
        PlayerPrefs.Save();
    }

    public void PhysicalShifterToggler()
    {
        if(physicalShifterToggle.isOn == true)
        {
            PlayerPrefs.SetInt("physicashifter", 1);
            RCC_Singleton<RCC_InputManager>.Instance.logitechHShifterUsed = true;
        }
        else
        {
            PlayerPrefs.SetInt("physicashifter", 0);
            RCC_Singleton<RCC_InputManager>.Instance.logitechHShifterUsed = false;
        }
        PlayerPrefs.Save();
    }

    public void LoadPhysicalShifterState()
    {
        if (PlayerPrefs.GetInt("physicashifter", 0) == 0)
        {
            physicalShifterToggle.isOn = false;
            RCC_Singleton<RCC_InputManager>.Instance.logitechHShifterUsed = false;
        }
        else
        {
            physicalShifterToggle.isOn = true;
            RCC_Singleton<RCC_InputManager>.Instance.logitechHShifterUsed = true;
        }
    }

    public void LoadShowFeedbackState()
    {
        // Load saved value; defaults to 1 (show notifications) if not found.
        int savedValue = PlayerPrefs.GetInt("showFeedbackPref", 1);
        showFeedback = (savedValue == 1);

        // Set the toggle UI
        if (showFeedbackToggle != null)
        {
            showFeedbackToggle.isOn = showFeedback;
        }
    }

    public void LoadMainControllerState()
    {
        // Load saved value; defaults to 0 (no steering wheel) if not found.
        int savedValue = PlayerPrefs.GetInt("isAsteeringWheel", 0);

        // In this mode the wheel and mirror settings are forced on and locked, and the saved
        // preference is ignored.
        if(isSynoro)
        {
            physicalSteeringWheel = true;
            keepMirrorsOnToggler.isOn = true;
            keepMirrorsOnToggler.interactable = false;
            physicalSteeringWheelToggle.interactable = false;
        }
        else
        {
            //Convert the Int Data Preference to a boolean format for use below
            physicalSteeringWheel = (savedValue == 1);
        }
        // Set the toggle UI
        if (physicalSteeringWheelToggle != null)
        {
            physicalSteeringWheelToggle.isOn = physicalSteeringWheel;
        }
    }

    // Central Decision Point
    bool UseInstantBeltLogic
    {
        get
        {
            // A physical steering wheel always uses instant belt logic
            if (physicalSteeringWheel) return true;

            // Returns true only for a physical wheel, or for mobile controls with monthlySub set;
            // every other case returns false.
            if(RCC_Settings.Instance.mobileControllerEnabled)
            {
                if(monthlySub == true)
                {
                    return true;
                }
                else
                {
                    // On mobile controls, this is determined by subscription status
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
    
    void StoreCurrentDirection(Vector3 currentMovementVector)
    {
        Vector3 normalizedCurrent = currentMovementVector.normalized;
        // Near-zero vectors do not overwrite the stored direction, so a stop keeps the last
        // heading for the next turn check.
        if (normalizedCurrent.sqrMagnitude > 0.001f)
        {
            previousDirection = normalizedCurrent;
        }
    }

    string CheckTurnDirection(Vector3 currentMovementVector)
    {
        Vector3 currentNormalized = currentMovementVector.normalized;
        if (currentNormalized.sqrMagnitude < 0.001f) return "No Movement";

        // With a Y-up world, a positive cross.y means the new heading is turned clockwise from
        // above, which is reported as right.
        Vector3 cross = Vector3.Cross(previousDirection, currentNormalized);

        // Buffer zone: a tiny cross.y (drift or noise) is not read as a turn, so a slight drift
        // returns "Straight or Slight Drift" rather than "left" or "right".
        float driftThreshold = 0.05f;

        if (cross.y > driftThreshold) return "right";
        if (cross.y < -driftThreshold) return "left";

        return "Straight or Slight Drift";
    }

    // Handles the signal timeout timer
    IEnumerator SignalTimeoutChecker()
    {
        // Wait for the timeout duration
        yield return new WaitForSeconds(signalTimeout);

        // After waiting, check if signals are STILL on
        // If 'indicated' is true, it means the player never cancelled them with a turn
        if (indicated == true)
        {
            // In mode 2 the timeout warning is shown only during the incline-start or alley-dock
            // exercise.
            if (mode == 2)
            {
                if (inclinestart == true)
                {
                    showGenNotice("You failed to cancel the indicator signal in time!", 4);
                }
                else if (alleydock == true)
                {
                    showGenNotice("You failed to cancel the indicator signal in time!", 4);
                }
            }
            else
            {
                showGenNotice("You failed to cancel the indicator signal in time!", 5);
            }
        }

        // The handle is cleared so a new timeout can be started; StartCoroutine callers can check
        // for null.
        signalTimeoutCoroutine = null;
    }

    public void showPTIoptions()
    {
        text1.text = detectedItemName;
    }

    public void CheckLicense()
    {
        if (editorSimulateTrial)
        {
            isTrialMode = true;
            Debug.Log("GameManager: Simulating TRIAL MODE (Editor/Desktop)");
            return;
        }

        isTrialMode = false;
        Debug.Log("GameManager: Simulating FULL LICENSE (Editor/Desktop)");
    }

    void CheckSafeFollowingDistance()
    {
        if (!canOverTake)
        {
            accusedSafeDistance = false;
            return;
        }

        // Safety checks to ensure the player vehicle and raycast origin exist
        if (playerVeh == null || raycastOrigin == null) return;

        // Don't check if we are stopped or idle (avoids false positives in traffic jams)
        // Speed is currently km/h, setting limit to 5km/h
        if (playerVeh.speed <= 5f || playerVeh.direction == -1)
        {
            accusedSafeDistance = false;
            return;
        }

        // Perform raycast to find vehicle ahead
        RaycastHit hit;
        if (Physics.Raycast(raycastOrigin.position, raycastOrigin.forward, out hit, raycastDistance, aiVehicleLayer))
        {
            // Speed of the vehicle ahead
            var body = hit.collider.attachedRigidbody;
            // Without a rigidbody the lead car counts as stopped, and no gap is judged.
            float leadCarSpeed = body != null ? body.linearVelocity.magnitude : 0f;
            float leadCarSpeedKmh = leadCarSpeed * 3.6f;
            
            // Only moving traffic is judged; closing in on a parked or queued car shows no
            // warning.
            if (leadCarSpeedKmh > 5f)
            {
                // Convert player speed from km/h to m/s
                float playerSpeedMS = playerVeh.speed / 3.6f;

                if (playerSpeedMS > 1f)
                {
                    // Time gap calculation
                    float timeGap = hit.distance / playerSpeedMS;

                    // Violation check
                    if (timeGap < safeTimeGap)
                    {
                        // The warning is given once per close approach; it is shown again only
                        // after a clear frame resets the flag.
                        if (!accusedSafeDistance)
                        {
                            showGenNotice($"Warning: Following too closely! Required gap is {safeTimeGap:F1}s, but your gap is {timeGap:F1}s.", 5);
                            accusedSafeDistance = true;
                        }
                    }
                    else
                    {
                        accusedSafeDistance = false;
                    }
                }
                else
                {
                    accusedSafeDistance = false;
                }
            }
            else
            {
                accusedSafeDistance = false;
            }
        }
        else
        {
            accusedSafeDistance = false;
        }
    }

    // Sets the automatic shifter slider to Park, Reverse, Neutral or Drive.
    void UpdateAutoShifterVisuals()
    {
        if (autoShifter == null || playerVeh == null) return;

        // 1. PARK (Value 1.0)
        if (playerVeh.direction == 0 && playerVeh.pbrakeon)
        {
            autoShifter.value = 1.0f;
        }
        // 2. REVERSE (Value 0.66)
        else if (playerVeh.direction == -1)
        {
            autoShifter.value = 0.66f;
        }
        // 3. NEUTRAL (Value 0.33)
        else if (playerVeh.NGear)
        {
            autoShifter.value = 0.33f;
        }
        // 4. DRIVE/OFF (Value 0.0) - Initial state and when driving
        else
        {
            autoShifter.value = 0.0f;
        }
    }

    void checkAnswers()
    {
        // Compare the detected item (inspected K53 item) to the logical step in the checklist (ptiOptions[buttonIndex])
        if (detectedItemName == ptiOptions[buttonIndex])
        {
            //so, say something like, "Correct!" and move to the next item.
            showGenNoticeFree("That is correct!");
            inspectInt++; //increment for next item against next button press
        }
        else
        {
            //wrong order, so switch to failed mode.
            showGenNotice("You did not inspect in the correct order!", 240);
            testFailed();
        }
    }

    public void selectAimedItem()
    {
        if (!isTestActive) return;
        if (detectedItemName == null)
        {
            showGenNoticeFree("You are not currently focusing on a distict part");
            return;
        }

        // Once every item is done, further selections are ignored.
        if (currentAnswerIndex >= ptiOptions.Count)
        {
            return;
        }

        string requiredItem = ptiOptions[currentAnswerIndex];
        text1.text = requiredItem;

        // The match ignores case; any mismatch ends the test straight away, with no retry.
        if (detectedItemName.Equals(requiredItem, StringComparison.OrdinalIgnoreCase))
        {
            // --- CORRECT ---
            // Move to the next required item
            currentAnswerIndex++;

            // Check for 100% completion
            if (currentAnswerIndex >= ptiOptions.Count)
            {
                showGenNoticeFree("Congradulations on you completing the K53 Pre-trip inspection");
            }
            else
            {
                showGenNoticeFree("Correct! You may continue");
            }
        }
        else
        {
            // --- FAIL ---
            Debug.LogWarning($"Mismatch. Required: {requiredItem}, Detected: {detectedItemName}");
            subTextPanel.text = "You failed to pre-trip inspect in the correct K53 manual order";
            testFailed();
        }
    }

    public void addGasOnRoad()
    {
        if (Difficulty.value > 0)
        {
            if (isMoving == false)
            {
                // Refuelling costs 200 points, and a balance of exactly 200 is enough.
                if (score >= 200)
                {
                    fader.SetActive(true);

                    // The one-second delay lets the fader cover the screen before the tank
                    // refills.
                    Invoke("gasMeUpNow", 1f);
                }
                else
                {
                    showGenNoticeFree("Sorry, you do not have enough tokens for road-side help");
                }
            }
            else
            {
                showGenNoticeFree("Please stop the car first");
            }

        }
        else
        {
            showGenNoticeFree("Gas consumption currently disabled");
        }
    }

    void gasMeUpNow()
    {
        // The check in addGasOnRoad is repeated here: a second press within the second schedules
        // a second refill.
        if (score < 200) return;
        // Hazard lights are checked only in a lane or intersection; the refill goes ahead whether
        // or not they are on.
        if (laneTrans != null || inIntersection == true)
        {
            if (hazardUsed == false)
            {
                showGenNotice("You should have hazard lights turned on by the time you call for road-side help", 240);
            }
        }
        // The points are deducted when the refill is applied.
        score -= 200;
        handleScore();
        playerVeh.fuelTank = playerVeh.fuelTankCapacity;
        showGenNoticeFree("Your fuel tank has been refilled for 200 driving points");
    }

    public void AssignActiveVehicleType(int vehicleID)
    {
        // The index corresponds to the Dropdown Option:
        // 0 = Select (None)
        // 1 = Car
        // 2 = Bike

        switch (vehicleID)
        {
            case 1:
                currentVehicleType = ActiveVehicleType.Car;
                break;

            case 2:
                currentVehicleType = ActiveVehicleType.Bike;
                break;

            // Option 0 and unknown IDs keep the current vehicle type.
            default:
                break;
        }
    }

    private void LoadKeepMirrorsOnToggleState()
    {
        // Clutch control switches the mirrors off and returns before any saved preference is read.
        if(clutchcontrol == true) //cant use swipeable mirrors if theyve clutch control enabled
        {
            keepMirrorsOnToggler.isOn = false;
            areMirrorsEnabled = false;
            return;
        }

        if (physicalSteeringWheel || PCcontrols)
        {
            // The toggle was just set on, so the else branch below is never reached.
            keepMirrorsOnToggler.isOn = true;
            if(PCcontrols == true)
            {
                if (keepMirrorsOnToggler.isOn == true)
                {
                    // RPM is placed at the KPM anchor and KPM at the RPM anchor; both branches
                    // swap them the same way.
                    RPMobj.transform.position = KPMposSynoro.position;
                    KPMobj.transform.position = RPMposSynoro.position;
                    if (playerVeh != null)
                    {
                        if(areMirrorsEnabled == true)
                        {
                            turnOnSideMirrors();
                            Debug.Log("Me1");
                        }
                    }
                }
                else
                {
                    RPMobj.transform.position = KPMposSynoro.position;
                    KPMobj.transform.position = RPMposSynoro.position;
                    if (playerVeh != null)
                    {
                        turnOffSideMirrors();
                    }
                }
            }
        }
        else
        {
            // Check if the preference is set to 1 (true)
            bool keepMirrorspref = PlayerPrefs.GetInt("KeepMirrorsOn", 0) == 1;

            keepMirrorsOnToggler.isOn = keepMirrorspref;
        }
    }

    void turnOnSideMirrors()
    {
        rightMirrorCamera.SetActive(true);
        rightMirrorCameraBorder.SetActive(true);
        rightMirrorCameraObject.SetActive(true);
        leftMirrorCamera.SetActive(true);
        leftMirrorCameraBorder.SetActive(true);
        leftMirrorCameraObject.SetActive(true);

    }
    void turnOffSideMirrors()
    {
        rightMirrorCamera.SetActive(false);
        rightMirrorCameraBorder.SetActive(false);
        rightMirrorCameraObject.SetActive(false);
        leftMirrorCamera.SetActive(false);
        leftMirrorCameraBorder.SetActive(false);
        leftMirrorCameraObject.SetActive(false);
    }

    void WarnPanelSetActive()
    {
        warnPanel.SetActive(true);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        
        // Also select the button if using a controller/keyboard
        Button okBtn = warnPanel.GetComponentInChildren<Button>(false);
        // Selecting the OK button lets a keyboard or gamepad dismiss the panel without a mouse.
        if(okBtn != null && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(okBtn.gameObject);
    }
}
