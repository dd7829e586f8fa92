/*
 * Runs the driving-test feedback layer of the game manager: mirror visibility and placement, the
 * gear-knob display, junction and level-crossing look checks, the pre-move 360° observation,
 * lane-positioning checks, the alley-docking missions and mirror misalignment. Most faults reach
 * the player through showGenNotice or showGenNoticeFree, which put NoticeItems on noticeQueue. A
 * single ProcessNoticeQueue coroutine, guarded by isDisplayingNotice, drains that queue and shows
 * each message for three seconds. HandlePlayerStateChecks sets isMoving when the vehicle starts or
 * stops, and concludeObserving reads that flag, so observation is only judged while stationary.
 * Awake loads saved preferences and caches components and input maps before the other methods rely
 * on them.
 */
using BCG_Entertainment;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    #region Methods

    /// <summary>
    /// Applies and saves the keep-mirrors-on-screen choice. The branch depends on PCcontrols, and
    /// nothing moves when playerVeh is null, but the PlayerPrefs value is written in every case.
    /// </summary>
    public void SaveKeepMirrorsOnState(bool isToggledOn)
    {
        keepScreenMirrorsOn = isToggledOn;
        if (keepScreenMirrorsOn)
        { 
             // The warning panel opens 0.3 s later, and only after the opening moments of the game
             // and only with RCC's mobile controller enabled.
             if(!gameJustStarted && RCC_Settings.Instance.mobileControllerEnabled)
            {
                Invoke("WarnPanelSetActive", 0.3f);
            }
        }
        if (PCcontrols)
        {
            if (playerVeh != null)
            {
                if (keepScreenMirrorsOn)
                {
                    RPMobj.transform.position = KPMposEthan.position;
                    KPMobj.transform.position = RPMposEthan.position;
                    if (areMirrorsEnabled)
                    {
                        turnOnSideMirrors();
                    }
                }
                else
                {
                    RPMobj.transform.position = KPMposEthan.position;
                    KPMobj.transform.position = RPMposEthan.position;
                    turnOffSideMirrors();
                }
            }
        }
        else
        {
            if (playerVeh != null)
            {
                // Outside PC controls a bike is treated like keep-on: its mirror views sit at the
                // native spots and the per-side mirror buttons stay hidden.
                if (keepScreenMirrorsOn || currentVehicleType == ActiveVehicleType.Bike)
                {
                    // areMirrorsEnabled still gates turning the mirrors on, so keep-on alone does
                    // not show them.
                    if (areMirrorsEnabled)
                    {
                        turnOnSideMirrors();
                        Debug.Log("Me3");
                    }
                    leftMirrorCameraMask.transform.position = nativeLeftSpot.position;
                    rightMirrorCameraMask.transform.position = nativeRightSpot.position;

                    leftMirrorCameraBorder.transform.position = nativeLeftSpot.position;
                    rightMirrorCameraBorder.transform.position = nativeRightSpot.position;

                    leftMirrorBtn.SetActive(false);
                    rightMirrorBtn.SetActive(false);
                }
                else
                {
                    // With keep-on off the mirror masks and borders move to the new spots, and the
                    // buttons mirror mirrorsToggler, so the player opens each side on demand.
                    turnOffSideMirrors();

                    leftMirrorCameraMask.transform.position = newLeftSpot.position;
                    rightMirrorCameraMask.transform.position = newRightSpot.position;

                    leftMirrorCameraBorder.transform.position = newLeftSpot.position;
                    rightMirrorCameraBorder.transform.position = newRightSpot.position;


                    if (mirrorsToggler.isOn)
                    {
                        leftMirrorBtn.SetActive(true);
                        rightMirrorBtn.SetActive(true);
                    }
                    else
                    {
                        leftMirrorBtn.SetActive(false);
                        rightMirrorBtn.SetActive(false);
                    }
                }
            }
        }


        // Stored as 1 or 0; Awake reads it back with a default of 0 (off).
        PlayerPrefs.SetInt("KeepMirrorsOn", isToggledOn ? 1 : 0);
        PlayerPrefs.Save();

    }

    /// <summary>
    /// Moves the on-screen shifter knob to the sprite for the current gear and needs playerVeh to
    /// be set. currentGear 0 doubles as reverse or first, told apart by direction. Gear n from 1 up
    /// maps to sprite n+1, so currentGear 2 lands on g3Sprite. A gear above 5, or gear 0 with
    /// direction 0 while NGear is false, leaves the knob where it was.
    /// </summary>
    public void UpdateKnobPosition()
    {
        if (playerVeh.NGear)
        {
            theKnob.position = gNSprite.transform.position;
        }
        else
        {
            if (playerVeh.currentGear == 0 && playerVeh.direction == -1) theKnob.position = gRSprite.transform.position;
            if (playerVeh.currentGear == 0 && playerVeh.direction == 1) theKnob.position = g1Sprite.transform.position;
            if (playerVeh.currentGear == 1) theKnob.position = g2Sprite.transform.position;
            if (playerVeh.currentGear == 2) theKnob.position = g3Sprite.transform.position;
            if (playerVeh.currentGear == 3) theKnob.position = g4Sprite.transform.position;
            if (playerVeh.currentGear == 4) theKnob.position = g5Sprite.transform.position;
            if (playerVeh.currentGear == 5) theKnob.position = g6Sprite.transform.position;
        }

    }


    /// <summary>
    /// Consumes a one-shot "looked both ways" flag at a level crossing. If the flag was set it is
    /// cleared for the next crossing. If not, the 240-point notice is raised once, because
    /// accusedLevelCross keeps it from repeating.
    /// </summary>
    public void CheckedBothSides()
    {
        if (checkedBothSides)
        {
            checkedBothSides = false;
        }
        else
        {
            if (!accusedLevelCross)
            {
                showGenNotice("You need to look both directions and listen before crossing!", 240);
                accusedLevelCross = true;
            }
        }
    }
    /// <summary>
    /// Same consume-or-accuse pattern for joining a public road. It has no once-only guard, so each
    /// call without a prior check raises the notice again.
    /// </summary>
    public void CheckedBothSidesStart()
    {


        if (checkedBothSides)
        {
            checkedBothSides = false;
        }
        else
        {
            showGenNotice("You need to check cross traffic before entering the public road!", 240);
        }
    }

    public void ToggleCursorState(bool showCursor)
    {
        if (showCursor)
        {
            // ALLOW mouse and RCC clicks
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;

            // The RCC settings singleton may not exist in every scene, so only the Unity cursor is
            // changed when it is missing.
            if (RCC_Settings.Instance != null)
            {
                RCC_Settings.Instance.lockAndUnlockCursor = false;
            }
        }
        else
        {
            // BLOCK mouse and RCC clicks (Force lock)
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;

            if (RCC_Settings.Instance != null)
            {
                RCC_Settings.Instance.lockAndUnlockCursor = true;
            }
        }
    }


    /// <summary>
    /// First half of the 360° observation; concludeObserving later relies on this flag unless
    /// blind-spot checks are disabled through canBlindSpot.
    /// </summary>
    public void initiateObserving()
    {
        leftBlindSpotChecked = true;
    }

    public void gamePad()
    {
        // The three help buttons open URLs held in fields set elsewhere.
        Application.OpenURL(gamepadControls);
    }

    public void keyBoard()
    {
        Application.OpenURL(keyboardControls);
    }

    public void MobileControlButtons()
    {
        Application.OpenURL(mobileControlButtons);
    }

    public void DrivingFromInside()
    {
        carMirrorsToggle.interactable = true;
    }
    public void DrivingFromOutside()
    {
        // Forcing isOn false before locking the toggle keeps in-car mirrors from staying on while
        // the player is outside the vehicle.
        carMirrorsToggle.isOn = false;
        carMirrorsToggle.interactable = false;
    }

    /// <summary>
    /// Ends a 360° observation. It decides whether mirror checks were also required, then judges
    /// the whole observation only if the vehicle is stationary.
    /// </summary>
    public void concludeObserving()
    {
        rightBlindSpotChecked = true;
        // Determine if mirrors should be checked based on game state
        bool shouldCheckMirrors = false;
        // With keep-on active, mirror glances are never demanded. Otherwise TPS requires them only
        // while the screen mirrors are shown, FPS follows renderMirrors, and any other camera mode
        // requires none.
        if (!keepScreenMirrorsOn)
        {
            if (RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.cameraMode == RCC_Camera.CameraMode.TPS)
            {
                shouldCheckMirrors = screenMirrors.activeSelf;
            }
            else if (RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.cameraMode == RCC_Camera.CameraMode.FPS)
            {
                shouldCheckMirrors = renderMirrors;
            }
        }

        if (!isMoving)
        {
            PerformStationaryObservationChecks(shouldCheckMirrors);
        }
    }

    /// <summary>
    /// Judges a finished observation. The left blind spot must be done unless blind spots are
    /// disabled. With checkMirrors the list must read exactly left mirror then right mirror; for
    /// ["CheckedRightMirror","CheckedLeftMirror"] the first test fails and the left-first notice is
    /// shown.
    /// </summary>
    private void PerformStationaryObservationChecks(bool checkMirrors)
    {
        if (leftBlindSpotChecked || !canBlindSpot)
        {
            bool observationPassed = false;
            if (!checkMirrors)
            {
                observationPassed = true; // Only EYE checks were required
            }
            else
            {
                // MIRROR checks are also required, verify the sequence
                if (mirrorsCheckSequenceList.Count == 2 &&
                    mirrorsCheckSequenceList[0] == "CheckedLeftMirror" &&
                    mirrorsCheckSequenceList[1] == "CheckedRightMirror")
                {
                    observationPassed = true;
                }
                else
                {
                    // Provide specific feedback for sequence errors
                    if (mirrorsCheckSequenceList.Count == 0 || mirrorsCheckSequenceList[0] != "CheckedLeftMirror")
                        showGenNotice("You did not check the left mirror first!", 3);
                    else if (mirrorsCheckSequenceList.Count < 2 || mirrorsCheckSequenceList[1] != "CheckedRightMirror")
                        showGenNotice("You did not check the right mirror second!", 3);
                    else
                        showGenNotice("Your 360° observation was not performed correctly.", 3);
                    observationPassed = true;
                }
            }

            if (observationPassed)
            {
                // Even a passing observation is discarded while in neutral (direction 0), so the
                // player must select gear 1 or R and then observe again.
                if (playerVeh.direction == 0) // Neutral, not R or D
                {
                    showGenNotice("You need to select gear 1 or R and obtaine clutch control before 360 observation", 3);
                    ResetObservationState();
                    return;
                }
                // Observed is what the moving-off 360° warning in HandlePlayerStateChecks tests
                // for, and hiding eyeImg signals that it has been satisfied.
                Observed = true;
                if (eyeImg != null) eyeImg.enabled = false;
            }
            else
            {
                ResetObservationState();
            }
        }
        else
        {
            showGenNotice("Your 360° observation was not performed correctly.", 3);
            ResetObservationState();
        }
    }


    /// <summary>
    /// Tracks stopping and starting through a speed threshold of 0.2 and acts only on the change
    /// between the two states, so its one-time bookkeeping runs once per start and once per stop,
    /// not every frame.
    /// </summary>
    private void HandlePlayerStateChecks()
    {
        if (playerVeh.Rigid.linearVelocity.magnitude > 0.2f)
        {
            if (!isMoving)
            {
                isMoving = true;

                // In side parking or the turn in the road, each start in a new non-neutral
                // direction counts as a movement. Forward, reverse, forward and reverse again
                // brings the count to 4, which calls testFeedback.
                if (sidepark || turninroad)
                {
                    if (lastDirection != playerVeh.direction && playerVeh.direction != 0)
                    {

                        parallelParkMovements++;
                        parallelParkMovementsText.text = parallelParkMovements.ToString() + "/3 Movements";
                        lastDirection = playerVeh.direction;

                        if (parallelParkMovements >= 4)
                        {
                            testFeedback();
                        }
                    }
                }
                // sideparkInt makes the side-park indicate check run only on the first move-off of
                // the exercise.
                if (sidepark && sideparkInt==0)
                {
                    sideparkInt = 1;
                    CheckSideParkIndicate();
                }

                canMonitorTakeOff = true;
                if (shouldCheckBrakeRelease) shouldCheckBrakeRelease = false;

                if (turninroad && !isResetting && !indicated && threePointCounter == 0)
                {
                    showGenNotice("You did not indicate your intention to turn as part of your 3 point turning", 5);
                }
                if (monitorStopProcedureAccused) monitorStopProcedureAccused = false; //Failed to double check road before proceeding from stop

                canCheckUsageStill = true;
                // Every move-off restarts the 3-second still-usage window.
                canCheckUsageStillTime = 3f; // Reset the 3-second Time

                //WARNING 360
                if (!isEthan && !clutchcontrol && observeHalfOrFull && !warn360CoolOff && !Observed && !rescueTime && !gameJustStarted && playerVeh.throttleInput > 0.0f)
                {
                    if (movingoff)
                    {
                        subTextPanel.text = "You did not perform a 360° observation as part moving off manoeuvre!";
                        failed360 = true;
                        testFailed();
                    }
                    else
                    {
                        showGenNotice("A full 360° observation is required before moving off!", 5);
                        failed360 = true;
                    }
                    warn360CoolOff = true;
                    warn360Time = 10f;
                }
                // Any observation done before moving is spent at this point, so the next stop
                // needs a fresh one.
                ResetObservationState();

                useHazardOnRoadAccused = true;
                stationaryTimeCheck = 0f;
                if (accusedNoPBfiveSec) accusedNoPBfiveSec = false;
                if (blindSpotChecked) blindSpotChecked = false;
            }
            if (!canCheckStartGear)
            {
                canCheckStartGear = true;
            }


        }
        else
        {

            // On stopping, take-off monitoring ends and the brake-release and hazard checks
            // re-arm. stationaryTimeCheck starts at 7 here, while moving off sets it to 0.
            if (isMoving)
            {
                isMoving = false;
                canMonitorTakeOff = false;
                shouldCheckBrakeRelease = true;
                useHazardOnRoadAccused = false;
                stationaryTimeCheck = 7f;
                GenStopTime = 0f;

            }
            // stopped is latched on the first stationary frame inside a stop zone and is not
            // cleared in this method.
            if (!stopped && inStopZone)
            {
                stopped = true;
            }

        }
    }
    /// <summary>
    /// Judges lane position at a turn, using the lean flags that checkPositioning keeps updated. A
    /// direction other than "left" or "right" leaves failureReason empty, so showGenNotice drops
    /// the notice while the debug log still records a failure.
    /// </summary>
    public void checkPositioningNow()
    {
        if (!monitorPositioning) return;
        string direction = CheckTurnDirection(playerTransform.forward);
        wasPositioned = false;
        string failureReason = "";

        if (direction == "right")
        {
            if (isLeaningRight) wasPositioned = true;
            else failureReason = "Your vehicle was not positioned just left of the center line for a right turn.";
        }
        else if (direction == "left")
        {
            if (isLeaningLeft) wasPositioned = true;
            else failureReason = "Your vehicle was not positioned as far left as possible for a correct left turn.";
        }

        if (!wasPositioned)
        {
            showGenNotice(failureReason, 4);
            Debug.Log($"Failed positioning check: {failureReason}");
        }
    }


    /// <summary>
    /// Works out where the player sits across the lane's BoxCollider in the lane's local space.
    /// With a size.x of 4 the half extent is 2, and with edgeLeanThreshold 0.6 a local x of 1.5
    /// leans right because 2-1.5=0.5&lt;0.6. A local x of -1.7 leans left because |-2+1.7|=0.3.
    /// Positions near the centre set neither flag.
    /// </summary>
    private void checkPositioning()
    {
        BoxCollider col = laneTrans.GetComponent<BoxCollider>();
        // Without a BoxCollider the lean flags keep their previous values.
        if (col == null) return;

        localPlayerPosition = laneTrans.InverseTransformPoint(playerTransform.position);
        halfXExtent = col.size.x / 2f;

        isLeaningRight = (localPlayerPosition.x > 0f) && (halfXExtent - localPlayerPosition.x < edgeLeanThreshold);
        isLeaningLeft = (localPlayerPosition.x < 0f) && (Mathf.Abs(-halfXExtent - localPlayerPosition.x) < edgeLeanThreshold);
    }

    /// <summary>
    /// Shows a general notice message on the screen and optionally speaks it via TTS.
    /// Queues the notice if another is currently being displayed.
    /// </summary>
    /// <param name="message">The message to display.</param>
    /// <param name="points">Points associated with this notice; 240 marks an immediate fail.</param>
    public void showGenNotice(string message, int points = 0)
    {
        // Ignore empty messages or if not in the correct state for notices/TTS
        if (string.IsNullOrEmpty(message) || (clutchcontrol && !correctMe) || isResetting)
        {
            return;
        }

        // --- Prepare Notice Display ---
        string displayMessage = message;
        // Formatting depends on mockTest and monthlySub. Non-subscribers see the point cost
        // appended, for example "(-5)". A 240-point notice replaces that with "(FAIL!)" and sets
        // the sub-text line.
        string failText = "FAIL!";
        if (mockTest)
        {
            if (!monthlySub)
            {
                displayMessage = $"{message} (-{points})";
            }
            if (points == 240)
            {
                displayMessage = message + " (" + failText + ")";
                if (subTextPanel != null)
                {
                    subTextPanel.text = "Immediate fail fault committed";
                }
            }
            else
            {
                // Only in a mock test, and only for non-fail notices, are points deducted at once;
                // mockPoints of 100 and a 5-point notice leave 95. A 240-point fault leaves
                // mockPoints untouched.
                mockPoints = mockPoints - points;
                handleMockPoints();
            }

        }
        else
        {
            if (!monthlySub)
            {
                displayMessage = $"{message} (-{points})";
            }
                
            if (points == 240)
            {
                displayMessage = message + " (" + failText + ")";
                if (subTextPanel != null)
                {
                    subTextPanel.text = "Immediate fail fault committed";
                }
            }


        }



        // Penalised notices are queued with the accuracy-count flag set, so accCount rises when
        // the notice is shown, not when it is raised.
        noticeQueue.Enqueue(new NoticeItem(displayMessage, true, points));

        // --- Queue and Process ---
        if (!isDisplayingNotice)
        {
            // The coroutine is started by name. isDisplayingNotice is set as its first step, so
            // later calls add to the queue the running coroutine is already draining and no second
            // loop starts.
            StartCoroutine("ProcessNoticeQueue");
        }

    }


    /// <summary>
    /// Queues a message with no points, no "[x]" marker and no accuracy count. Unlike showGenNotice
    /// it ignores clutch-control and reset states.
    /// </summary>
    public void showGenNoticeFree(string message)
    {
        if (string.IsNullOrEmpty(message)) return;
        noticeQueue.Enqueue(new NoticeItem(message, false, 0));

        if (!isDisplayingNotice)
        {
            StartCoroutine("ProcessNoticeQueue");
        }
    }

    /// <summary>
    /// Coroutine that processes the notice queue, displaying and speaking messages sequentially.
    /// </summary>
    private IEnumerator ProcessNoticeQueue()
    {
        isDisplayingNotice = true;
        if (noticeBackgroundPanel != null)
        {
            noticeBackgroundPanel.SetActive(true);
        }

        // Anything queued during a 3-second wait is picked up by this same loop, so the panel
        // stays up until the queue is truly empty.
        while (noticeQueue.Count > 0)
        {
            NoticeItem currentItem = noticeQueue.Dequeue();

            // --- Accuracy Count Up ---
            if (currentItem.ShouldTriggerAccCount)
            {
                accCount++;
                handleAccCount();
            }

            // --- Update UI ---
            lastNoticeMessage = currentItem.Message;
            // lastNoticeMessage is recorded even when feedback display is off, so reshowInfo can
            // repeat it later.
            if (genNotices != null && showFeedback)
            {
                genNotices.text = (currentItem.ShouldTriggerAccCount ? "[x] " : "") + currentItem.Message;
                genNotices.enabled = true;
                if (noticeBackgroundPanel != null && !noticeBackgroundPanel.activeSelf)
                {
                    noticeBackgroundPanel.SetActive(true);
                }
            }

            // --- Speak via TTS (if enabled) ---
            if (enableTTS)
            {
                try
                {
                    // Check if TTSWrapper.Instance exists before calling Speak
                    if (TTSWrapper.Instance != null)
                    {
                        // TTS gets the message without the "[x]" prefix, and any exception it
                        // throws is logged so the queue keeps moving.
                        TTSWrapper.Instance.Speak(currentItem.Message); // Pass clean message
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"TTS Failed for message '{currentItem.Message}': {e.Message}");
                }
            }
           
            // --- Wait for Display Duration ---
            yield return new WaitForSeconds(3f);
        }

        // --- Clean up UI after queue is empty ---
        if (genNotices != null)
        {
            genNotices.text = "";
            genNotices.enabled = false;
        }
        if (noticeBackgroundPanel != null)
        {
            noticeBackgroundPanel.SetActive(false);
        }

        // Cleared only after the panel is hidden; since nothing yields between the loop's end and
        // this line, no queued notice can be stranded.
        isDisplayingNotice = false;
    }

    /// <summary>
    /// Reshows the last displayed notice without adding penalties.
    /// </summary>
    public void reshowInfo()
    {
        // Uses the free path, so repeating a notice never costs points or raises accCount.
        if (!string.IsNullOrEmpty(lastNoticeMessage))
        {
            showGenNoticeFree(lastNoticeMessage); // Use the non-acc version
        }
    }

    /// <summary>
    /// Sets up state from PlayerPrefs and scene objects before other scripts run. The order
    /// matters: feedback state must be loaded before the controls hint is queued, and the squared
    /// thresholds and spawn pools are prepared before LoadPlayerPrefs.
    /// </summary>
    private void Awake()
    {
        mode = PlayerPrefs.GetInt("mode", 1);
        LoadProtocolToggleState();
        LoadToggleState();
        LoadPhysicalShifterState();

        // Clutch-control practice is entered only when mode is 2 and the stored test value is 99.
        if (PlayerPrefs.GetInt("mode") == 2 && PlayerPrefs.GetInt("test") == 99)
        {
            CcGround.SetActive(true);
           clutchcontrol = true;
        }
        PCcontrols = true;
        LoadShowFeedbackState(); // the notice below needs it; LoadPlayerPrefs runs later
        // The controls hint is queued only outside clutch control and only when the Difficulty
        // control is below 1.
        if (!clutchcontrol && Difficulty.value < 1)
        {
            showGenNoticeFree("Press key O for the controls panel");
        }


        leftSideView.transform.position = leftSideViewSpot.position;
        rightSideView.transform.position = rightSideViewSpot.position;

        g1Sprite.enabled = false;
        g2Sprite.enabled = false;
        g3Sprite.enabled = false;
        g4Sprite.enabled = false;
        g5Sprite.enabled = false;
        g6Sprite.enabled = false;
        gRSprite.enabled = false;
        gNSprite.enabled = false;


        if (PCcontrols)
        {
            // --- Vehicle Mobile Controls (RCC) ---
            if (RCC_Settings.Instance != null)
            {
                // Under PC controls both vehicle and character mobile controllers are switched
                // off, so on-screen touch controls do not appear.
                RCC_Settings.Instance.mobileControllerEnabled = false;
            }

            // --- Character Mobile Controls (BCG) ---
            if (BCG_EnterExitSettings.Instance != null)
            {
                BCG_EnterExitSettings.Instance.mobileController = false;
            }
        }
        // --- Find TrialManager ---
        trialManager = FindObjectOfType<TrialManager>();
        if (trialManager == null)
        {
            Debug.LogWarning("TrialManager not found in the scene! Trial features will not be checked.");
        }

        // Squared forms of distance settings are computed once here; a minSpawnDistanceToPlayer of
        // 20 becomes 400.
        squaredMinSpawnDistance = minSpawnDistanceToPlayer * minSpawnDistanceToPlayer;

        keepScreenMirrorsOn = PlayerPrefs.GetInt("KeepMirrorsOn", 0) == 1;
        // Keep-on or a bike forces mirrors on. Otherwise a saved MirrorsEnabled value wins, and
        // with none saved mirrors default on only for non-subscribers outside clutch control.
        if (keepScreenMirrorsOn || currentVehicleType == ActiveVehicleType.Bike)
        {
            // If keepScreenMirrorsOn is true, mirrors MUST be enabled.
            areMirrorsEnabled = true;
        }
        else
        {
           
            if (!monthlySub && !clutchcontrol)
            {
                areMirrorsEnabled = PlayerPrefs.GetInt("MirrorsEnabled", 1) == 1;
            }
            else
            {
                areMirrorsEnabled = PlayerPrefs.GetInt("MirrorsEnabled", 0) == 1;
            }
        }

        audioSource = GetComponent<AudioSource>();
        if (trainObj != null)
        {
            TrainAudioSource = trainObj.GetComponent<AudioSource>();
        }

        squaredIndicateMinThreshold = indicateMin * indicateMin;
        squaredIndicateMaxThreshold = indicateMax * indicateMax;
        squaredMinDistToDestThreshold = minDistToDest * minDistToDest;
        
        instantiateLightAICars();
        instantiateHeavyAICars();
        instantiatePeds();

        LoadPlayerPrefs();

        // The RCC input actions and their Vehicle and Camera maps are cached only if the input
        // manager singleton exists, so code using these references must allow for null.
        if (RCC_Singleton<RCC_InputManager>.Instance != null)
        {
            // Cache the RCC input actions instance
            rccInputActions = RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance();

            // Additionally, store references to the sub-action maps for convenience
            if (rccInputActions != null)
            {
                vehicleActionMap = rccInputActions.Vehicle.Get();
                cameraActionMap = rccInputActions.Camera.Get();
            }
        }


        if (vehicleActionsMenuPanel != null) vehicleActionsMenuPanel.SetActive(false);
    }
    /// <summary>
    /// Returns the alley-docking exercise to its first, non-reversed mission with no completed
    /// count, then re-enables the standard triggers.
    /// </summary>
    public void RestartTest()
    {
        Debug.Log("Restarting the entire alley test.");

        alleyDocking.currentState = 0;
        alleyDocking.isReversedMission = false;
        missionsCompleted = 0;

        SetTriggerStates();
    }


    /// <summary>
    /// After the first docking a notice is shown and the second mission starts 2 seconds later.
    /// After the second, feedback is scheduled for 1 second later and the exercise resets at once.
    /// </summary>
    public void CompleteParking()
    {

        missionsCompleted++;

        if (missionsCompleted == 1)
        {
            showGenNoticeFree("Task 1 completed! Please do get ready for Task 2.");
            StartCoroutine(StartNewMissionWithDelay(2f));

        }
        else
        {
            Invoke("testFeedback", 1f);
            RestartTest();

        }
    }

    private IEnumerator StartNewMissionWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        StartNewMission();
    }


    public void StartNewMission()
    {
        // Missions alternate between standard and reversed by flipping the flag, so after
        // RestartTest the next StartNewMission begins in reversed mode.
        alleyDocking.isReversedMission = !alleyDocking.isReversedMission;
        alleyDocking.currentState = 0;

        SetTriggerStates();

        if (alleyDocking.isReversedMission)
        {
            Debug.Log("Starting new mission " + (missionsCompleted + 1) + ": Reversed mode.");
            alleyDockText();
        }
        else
        {
            Debug.Log("Starting new mission " + (missionsCompleted + 1) + ": Standard mode.");
            alleyDockText();
        }
    }

    /// <summary>
    /// Disables all three triggers first so only the pair for the current mission stays active:
    /// left and centre when reversed, right and centre in standard mode.
    /// </summary>
    private void SetTriggerStates()
    {
        leftTrigger.enabled = false;
        rightTrigger.enabled = false;
        centerTrigger.enabled = false;

        if (alleyDocking.isReversedMission)
        {
            leftTrigger.enabled = true;
            centerTrigger.enabled = true;
        }
        else
        {
            rightTrigger.enabled = true;
            centerTrigger.enabled = true;
        }
    }

    /// <summary>
    /// Marks the end of the game/test after both parking missions are complete.
    /// </summary>
    public void EndGame()
    {
        Debug.Log("Both parking missions completed. Ending the test.");
    }

    #region TTS Speaker for android 
    private void InitializeAndroidTTS()
    {
    }

    public void SpeakAndroid(string message)
    {
    }
    #endregion


    #region Arrows

    /// <summary>
    /// Turns each mirror to a random yaw of 100 to 360 degrees, either way, on top of its correct
    /// local rotation, and marks mirrors as needing adjustment. It does nothing when either list is
    /// empty.
    /// </summary>
    public void MisalignMirrors()
    {
        if (allMirrors.Count == 0 || correctMirrorRotations.Count == 0) return;
        for (int i = 0; i < allMirrors.Count; i++)
        {
            if (allMirrors[i] != null)
            {
                float randomYAngle = UnityEngine.Random.Range(100f, 360f) * (UnityEngine.Random.value > 0.5f ? 1f : -1f);
                Quaternion targetLocalRot = correctMirrorRotations[i] * Quaternion.Euler(0, randomYAngle, 0);
                allMirrors[i].transform.localRotation = targetLocalRot;
            }
        }
        areMirrorsMisaligned = true;
        mirrorAdjusted = false;
        Debug.Log("mirrorAlg" + allMirrors.Count);
        Debug.Log(areMirrorsMisaligned);
        if (testing) Debug.Log("K53: Mirrors have been misaligned. Adjust required.");
    }
    /// <summary>
    /// Restores mirror aim only while they are marked misaligned. TPS sessions reset the three
    /// mirror cameras to stored rotations, and other sessions reset each mirror to its correct
    /// local rotation. Either way the flags flip and the adjust button is hidden.
    /// </summary>
    public void FixMirrorsToCorrect()
    {
        if (!areMirrorsMisaligned) return;
        if (initializedInTPS)
        {
            if (leftMirrorCamera != null) leftMirrorCamera.transform.localRotation = correctLeftTPS;
            if (rightMirrorCamera != null) rightMirrorCamera.transform.localRotation = correctRightTPS;
            if (rearMirrorCamera != null) rearMirrorCamera.transform.localRotation = correctRearTPS;
        }
        else
        {
            for (int i = 0; i < allMirrors.Count; i++)
            {
                if (allMirrors[i] != null && i < correctMirrorRotations.Count)
                {
                    allMirrors[i].transform.localRotation = correctMirrorRotations[i];
                }
            }
        }
        areMirrorsMisaligned = false;
        mirrorAdjusted = true;
        mirrorAdjustedBtn.SetActive(false);
        if (showFeedback && why != null) why.text = "Mirrors Checked & Adjusted.";
    }
    #endregion
    #endregion
}
