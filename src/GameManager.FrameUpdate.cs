/*
 * Runs the per-frame logic of the driving test for the player vehicle. Update works in a fixed
 * order: it repositions on-screen controls, runs the pre-trip raycast, handles AI breakdown
 * recovery and rollback checks, and then stops early while paused or after the game has ended.
 * Otherwise it ticks the countdowns in UpdateTimers, spawns traffic and runs vehicle behaviour,
 * penalty checks and test monitoring gated by difficulty. FixedUpdate only advances the ignition
 * key animation. The methods share GameManager fields as one-shot flags (laneAccused, hbAccused,
 * accusedNeutral and similar) that block a repeat penalty until a condition or a countdown clears
 * them. Most countdowns subtract Time.deltaTime and are re-armed to fixed values when they reach
 * zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Cinemachine;
using System;
using UnityEngine.Rendering.Universal;
using SA.CrossPlatform.UI;
using Saware.PTI;
using static UnityEngine.GraphicsBuffer;
using UnityEngine.Jobs;
using Ricimi;
using TMPro;
using System.Linq;
using SickscoreGames.HUDNavigationSystem;
using System.Security.Cryptography;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Returns with nothing changed when the mirror container is inactive, mirrors are forced on, a
    /// physical wheel is in use or the vehicle is a bike. Past that guard, the camera is toggled
    /// only when its state differs, but the border and mirror object are always set and
    /// CheckedRightMirror always runs.
    /// </summary>
    private void SetRightMirrorActive(bool state) { if (!screenMirrors.activeSelf || keepScreenMirrorsOn || physicalSteeringWheel || currentVehicleType == ActiveVehicleType.Bike) { return; } if (rightMirrorCamera != null && rightMirrorCamera.activeSelf != state) { rightMirrorCamera.SetActive(state); } rightMirrorCameraBorder.SetActive(state); rightMirrorCameraObject.SetActive(state); CheckedRightMirror(); }
    /// <summary>
    /// Acts only with a physical wheel. It releases the handbrake by zeroing its input and flag and
    /// also clears parkEngaged.
    /// </summary>
    private void HandleHandbrakeOff() { if (!physicalSteeringWheel || playerVeh == null) { return; } playerVeh.handbrakeInput = 0f; playerVeh.pbrakeon = false; parkEngaged = false; }
    private void HandleHazardOff() { if (!physicalSteeringWheel || playerVeh == null) { return; } playerVeh.TurnOffHazardLights(); }
    /// <summary>
    /// Places trailerPrefab at carAttachPoint through the TrailerManager singleton. If the vehicle
    /// has no trailer attached yet, the player is told to drive forward so the attachment can
    /// happen.
    /// </summary>
    private void StartTrailerAttachmentProcess() { if (TrailerManager.Instance != null) { TrailerManager.Instance.PositionAndActivateTrailer(trailerPrefab, carAttachPoint); if (!playerVeh.attachedTrailer) { showGenNoticeFree("Drive forward to attach the trailer"); return; } } else { Debug.LogError("TrailerManager instance not found in the scene!"); } }
    private void Update()
    {
        // Applies to a manual gearbox on PC controls with the shifter visible. The knob can be
        // updated a second time in the same frame further down when the auto toggle is off and
        // slideShift is false.
        if (playerVeh != null && !RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.automaticGear && PCcontrols && manualShifter.activeSelf)
        {
            UpdateKnobPosition();
        }

        // engineJustStarted stays true until engineJustStartedTime runs out. When it crosses zero,
        // the flag clears and the timer is re-armed to 2 seconds for the next start, which is
        // about 120 frames at 60 fps.
        if (engineJustStarted && engineJustStartedTime > 0)
        {
            engineJustStartedTime -= Time.deltaTime;
            if (engineJustStartedTime <= 0)
            {
                engineJustStarted = false;
                engineJustStartedTime = 2;
            }
        }

        // Mobile layout only. Each control swaps between two anchor transforms, and the inequality
        // checks skip the write when it is already in place.
        if (RCC_Settings.Instance.mobileControllerEnabled && playerVeh != null)
        {
            if (playerVeh.clutchInput > 0 && !playerVeh.UseAutomaticClutch)
            {
                // Move hbImage to Left
                if (pbrakeImage.gameObject.transform.position != newPBspot.position)
                {
                    pbrakeImage.gameObject.transform.position = newPBspot.position;
                }
            }
            else
            {
                // Move hbImage to Start position
                if (pbrakeImage.gameObject.transform.position != initialPBspot.position)
                {
                    pbrakeImage.gameObject.transform.position = initialPBspot.position;
                }
            }

            // While shouldCheckBrakeRelease is set, the manual shifter sits at newMSspot whenever
            // any brake input is held and returns to initialMSspot once it is released.
            if (shouldCheckBrakeRelease)
            {
                if (playerVeh.brakeInput > 0)
                {
                    // Move shifter to Left
                    if (manualShifter.gameObject.transform.position != newMSspot.position)
                    {
                        manualShifter.gameObject.transform.position = newMSspot.position;
                    }
                }
                else
                {
                    // Move shifter to Start position
                    if (manualShifter.gameObject.transform.position != initialMSspot.position)
                    {
                        manualShifter.gameObject.transform.position = initialMSspot.position;
                    }
                }
            }
        }

        // Desktop with the automatic toggle on drives the auto shifter visuals. In every other
        // case the manual knob is updated unless slideShift is set.
        if (autoTranny.isOn && !RCC_Settings.Instance.mobileControllerEnabled)
        {
            UpdateAutoShifterVisuals();
        }
        else if(!slideShift)
        {
            UpdateKnobPosition();
        }

        // Pre-trip inspection: a ray is cast from the screen centre up to MAX_INTERACT_DISTANCE
        // against pretripLayerMask only, ignoring triggers.
        if (pretripinspection)
        {
            if (fpsCamera == null)
            {
                detectedItemName = null;
                // Returning here skips everything else in Update for this frame, including timers
                // and penalties, for as long as the inspection has no camera.
                return;
            }
            // Integer division gives the pixel centre, for example (960, 540) on a 1920x1080
            // screen.
            Vector3 centerScreen = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Ray ray = fpsCamera.ScreenPointToRay(centerScreen);

            RaycastHit hit;
            float maxRaycastDistance = MAX_INTERACT_DISTANCE;
            // A hit on a collider without PTIitemID counts as no item, so detectedItemName is only
            // non-null in frames that actually hit a tagged part.
            bool itemFoundThisFrame = false; // ✅ Flag to prevent blinking

            Debug.DrawRay(ray.origin, ray.direction * maxRaycastDistance, Color.yellow);

            if (Physics.Raycast(ray, out hit, maxRaycastDistance, pretripLayerMask, QueryTriggerInteraction.Ignore))
            {
                PTIitemID item = hit.collider.GetComponent<PTIitemID>();

                if (item != null)
                {
                    detectedItemName = item.itemName; // ✅ Set the detected item ID
                    itemFoundThisFrame = true;      // ✅ Mark that we found an item
                    Debug.Log($"Raycast HIT item: {hit.collider.gameObject.name} | ID: {detectedItemName}");
                }
            }
            if (!itemFoundThisFrame)
            {
                detectedItemName = null; // ✅ Prevents tooltip from flickering off
            }

            // The tooltip text only follows detection while isTestActive. Otherwise text1 keeps
            // whatever it last showed.
            if (isTestActive)
            {
                if (itemFoundThisFrame)
                {
                    text1.text = detectedItemName; // ✅ Show tooltip if an item is detected
                }
                else
                {
                    text1.text = string.Empty;
                }
            }
        }
        else
        {
            detectedItemName = null;
        }

        // This runs before the pause check, so player state checks still run while paused or after
        // the game has ended. It is called again further down on unpaused frames.
        HandlePlayerStateChecks();

        // --- Check for Excessive Wheel Spin ---
        if (physicalSteeringWheel && Difficulty.value > 0) // Only check if using wheel and precision is not Easy
        {
            CheckForExcessiveWheelSpin();
        }
        // Like the call above, observation flags are refreshed even while paused.
        UpdateObservationStateFlags();

        // A broken AI is repaired once the player is more than brokenAiResumeDistance away.
        // Comparing squared distances avoids a square root: a distance of 30 gives a threshold of
        // 900.
        if (AIbroken && AIToBreak != null && playerTransform != null)
        {
            float currentSqrDistance = (AIToBreak.transform.position - playerTransform.position).sqrMagnitude;
            float resumeThreshold = brokenAiResumeDistance;
            float resumeSqrThreshold = resumeThreshold * resumeThreshold;

            if (currentSqrDistance > resumeSqrThreshold)
            {
                AIToBreak.mendAI(); // <<< Call this instead of setting the flag directly
                AIToBreak.ClearExternalStatusOverride(); // Also clear flag just in case mendAI sequence is interrupted elsewhere
                AIbroken = false;
                AIToBreak.sfx.SetActive(false);
                // The reference is cleared last because the lines above still use it. A null
                // AIToBreak also stops this block from running again.
                AIToBreak = null;
            }
        }

        // && binds tighter than ||, so this reads as steep hill, or slope, or (yard mode and
        // incline start). isSteepHill and isSlope still hold last frame's values here because they
        // are recomputed further down.
        if (isSteepHill || isSlope || mode == 2 && inclinestart)
        {
            CheckForRollBack();
        }

        // Everything below, including all countdowns in UpdateTimers, is frozen while paused or
        // once the game has ended.
        if (isPaused || gameEnded)
        {
            return;
        }

        UpdateTimers();

        if (pedToggle != null && pedToggle.isOn)
        {
            TrySpawnPedestrian();
        }

        // The remaining checks all read playerVeh, so they are skipped until a vehicle exists.
        if (playerVeh == null)
        {
            return;
        }

        // For a unit forward vector, y is the sine of the pitch angle. A 10° incline gives about
        // 0.17, which is then compared in absolute value so uphill and downhill are treated alike.
        Vector3 forwardDirection = playerVeh.transform.forward; // The direction the player vehicle is facing
        float verticalComponent = forwardDirection.y;

        // Determine if the vehicle is on a steep hill or slope
        isSteepHill = Mathf.Abs(verticalComponent) > steepHillThreshold;
        // isSlope is true whenever the absolute pitch component is below slopeThreshold, which
        // includes level ground.
        isSlope = Mathf.Abs(verticalComponent) < slopeThreshold;

        HandlePCGasInput();

        HandleVehicleBehavior();

        // Shift RPM feedback
        if (Difficulty.value < 2 || showShiftArrows == true)
        {
            // RPM shift marks are shown only for a manual gearbox and not while reversing
            // (direction below 0).
            if (!playerVeh.AutomaticGear && playerVeh.direction >= 0)
            {
                HandleVehicleShiftRPMMarks(); // Shifting up----
            }
        }

        HandlePlayerStateChecks();

        HandlePenaltiesAndChecks();

        // None of the monitoring below runs on the lowest difficulty (value 0).
        if (Difficulty.value > 0)
        {
            if (canMonitorTakeOff)
            {
                CheckTakeOffRPM();
            }

            CheckSafeFollowingDistance();

            // Once monitorStopProcedureAccused is set, stop-procedure monitoring is skipped in
            // both modes.
            if (!monitorStopProcedureAccused)
            {
                if (mode == 2) // Yard is selected
                {
                    // Monitor if:
                    // 1. Free Drive (Bypasses clutchControl and selected point check)
                    // 2. It's cluchControl, but it selected for the stop bay not in movement lane.
                    // 3. It's clutchcontrol, and the selected spot is movement/ crossing point.
                    if ((clutchcontrol || !atTheSpot) && correctMe)
                    {
                        MonitorK53StopProcedure();
                    }
                }
                else if (mode == 1) // Drivers Licence is selected
                {
                    MonitorK53StopProcedure();
                }
            }
        }

        // Spawning cars at defined intervals
        TrySpawnCarWithDelay();

        // Each frame with the indicator on tries an automatic cancel. After one failure sets
        // failedToAutoCancelIndicator, no more attempts are made while that flag stays set.
        if (indicated && !failedToAutoCancelIndicator)
        {
            CheckAutoSignalCancel();
        }

        if (enableBrakingSequenceMonitoring == true)
        {
            HandleTurningSequence();
        }

        // Gear-shift RPM monitoring
        if (Difficulty.value > 0 && !playerVeh.AutomaticGear && currentVehicleType == ActiveVehicleType.Car && playerVeh.engineRunning == true && enableRpmMonitoring == true)
        {
            MonitorGearShiftRPM();
        }
    }

    /// <summary>
    /// Key rotation runs at the physics rate. Inside FixedUpdate, Unity's Time.deltaTime returns
    /// the fixed timestep, so the rotation speed does not depend on frame rate.
    /// </summary>
    private void FixedUpdate()
    {
        if (rotTime)
        {
            HandleKeyRotation();
        }
    }

    /// <summary>
    /// Called only from unpaused Update frames. The countdowns above the playerVeh null check run
    /// without a vehicle, and those below it need one.
    /// </summary>
    private void UpdateTimers()
    {
        // Start grace period: when startedTime runs out, AI breakdowns become allowed and
        // gameJustStarted clears, which also unblocks the intersection timer below.
        if (gameJustStarted)
        {
            startedTime -= Time.deltaTime;
            if (startedTime <= 0)
            {
                canBreakAI = true;
                gameJustStarted = false;
                // The start countdown is reset to 10 seconds.
                startedTime = 10f;
            }
        }

        if (shiftCooldownTimer > 0f)
        {
            shiftCooldownTimer -= Time.deltaTime;
        }

        // canCheckUsageStill is switched off as soon as its window expires.
        if (canCheckUsageStillTime > 0f)
        {
            canCheckUsageStillTime -= Time.deltaTime;

            if (canCheckUsageStillTime <= 0f)
            {
                canCheckUsageStill = false;
            }
        }

        // Random emergency stops happen only on the hardest difficulty (value 2), in a quiet lane
        // above speed 10, when the player opted into the test, and at most once until
        // shouldBeEmergencyStopped is cleared.
        if (lanecheck != null && lanecheck.quietLane && playerVeh.speed > 10f && Difficulty.value == 2)
        {
            if (stopTheCarTest) // Checks if player selected the car should stop emergency test
            {
                if (!shouldBeEmergencyStopped)
                {
                    // Range(0, 100) yields 0 to 99, so values 0, 1 and 2 trigger it: 3 in 100 per
                    // roll. At 60 fps that is one roll per second, so about 33 seconds pass on
                    // average before a stop.
                    if (Time.frameCount % 60 == 0) // every 60 frames
                    {
                        int randomRoll = UnityEngine.Random.Range(0, 100); // random from 0 to 99
                        if (randomRoll < 3) // 3% chance
                        {
                            shouldBeEmergencyStopped = true;
                            showGenNoticeFree("EMERGENCY STOP!");
                        }
                    }
                }
            }
        }

        // Clutch cool-off
        if (clutchCoolOff)
        {
            // The clutch cool-off lasts 5 seconds each time and is re-armed to 5 when it ends.
            clutchCoolOffTime -= Time.deltaTime;

            if (clutchCoolOffTime <= 0f)
            {
                clutchCoolOff = false;
                clutchCoolOffTime = 5f;
            }
        }

        // The break countdown only runs while no AI is broken. It is not re-armed here, so after
        // it reaches zero this block stops running and canBreakAI stays set.
        if (!AIbroken && nextBreakTime > 0f)
        {
            nextBreakTime -= Time.deltaTime;
            if (nextBreakTime <= 0f)
            {
                canBreakAI = true; // Allow AI to break when time expires
            }
        }

        // F0 rounds to whole seconds, so 2.6 shows "3". When the time runs out, the close button
        // appears and adTime is re-armed to adTimeMin for the next ad.
        if (cantClose)
        {
            adTime -= Time.deltaTime;

            if (adTime <= 0f)
            {
                adTime = 0f;
                cantClose = false;
                closeButton.SetActive(true);
                adTime = adTimeMin;
                adTimeText.text = "Close";
            }
            else
            {
                adTimeText.text = adTime.ToString("F0");
            }
        }

        // The train wait only counts down while the player is near the crossing. Moving away
        // pauses it.
        if (trainWaiting && playerNearlevelCrossing)
        {
            trainWaitTime -= Time.deltaTime;

            if (trainWaitTime <= 0f)
            {
                trainWaiting = false;
                trainWaitTime = 0f;
            }
        }

        // coolOff clears as soon as its time reaches zero. coolOffTime itself is not re-armed
        // here.
        if (coolOff && coolOffTime > 0)
        {
            coolOffTime -= Time.deltaTime;
        }
        else
        {
            coolOff = false;
        }

        // Clearing accusedSpeed when the cool-off ends lets speeding be penalised again.
        if (speedCoolOff)
        {
            speedCoolTime -= Time.deltaTime;

            if (speedCoolTime <= 0f)
            {
                speedCoolOff = false;
                if (accusedSpeed)
                {
                    accusedSpeed = false;
                }
            }
        }

        if (collidedCoolOff)
        {
            collidedCoolTime -= Time.deltaTime;

            if (collidedCoolTime <= 0f)
            {
                collidedCoolOff = false;
            }
        }

        // When the countdown expires, both PlayerPrefs values are written and saved before
        // subCancelled runs, so the expiry persists even if the app closes right after.
        if (tempsub)
        {
            tempsubTime -= Time.deltaTime;

            if (tempsubTime <= 0f)
            {
                tempsubText.text = "0";
                tempsub = false;
                tempsubTime = 0f;

                PlayerPrefs.SetInt("tempsub", 1);
                PlayerPrefs.SetFloat("tempsubtime", 0.0f);
                PlayerPrefs.Save();             // Optional: Force immediate save to disk
                subCancelled();
            }
        }

        if (playerVeh == null)
        {
            return;
        }

        // The four-way wait counts down only while observed and not yet accused. At zero it is
        // re-armed to 10 and disarmed, and the player is penalised only if still not moving.
        if (canCheckFoursWaitTime && playerInFourWaysStop && !accusedWaitTooLongFourWays && Observed)
        {
            if (maxWaitTimeFourWays > 0)
            {
                maxWaitTimeFourWays -= Time.deltaTime;
            }
            else
            {
                canCheckFoursWaitTime = false;
                maxWaitTimeFourWays = 10f;
                if (!isMoving)
                {
                    accuseWaitTooLongFourWays();
                    accusedWaitTooLongFourWays = true;
                }
            }
        }

        // Intersection turn timer, held back during the start grace period. When it expires and
        // the player is first in vehiclesInIntersection with the wait check off, the player gets a
        // 5-second turn and the four-way wait check is armed.
        if (intersectionSC != null && intersectionSC.turnTaken && !gameJustStarted)
        {
            intersectionSC.turnLength -= Time.deltaTime; // Countdown timer

            if (intersectionSC.turnLength <= 0)
            {
                intersectionSC.turnLength = 0;
                intersectionSC.turnTaken = false;
                if (playerInFourWaysStop && intersectionSC != null && intersectionSC.vehiclesInIntersection.Count > 0 && intersectionSC.vehiclesInIntersection[0] == playerTransform.gameObject && !canCheckFoursWaitTime)
                {
                    intersectionSC.turnLength = 5;
                    intersectionSC.turnTaken = true;
                    canCheckFoursWaitTime = true;
                }
            }
        }

        // The belt reminder keeps coming back: checkBelt fires whenever the cool-off has run out
        // while throttle is applied, then the cool-off resets to 10 seconds. It
        // stops only once beltChecked is set.
        if (!beltChecked && laneTrans != null)
        {
            // The belt cool-off only counts down when the current gear is 0 or higher, or when
            // autoShifter is at 0.
            if (playerVeh.currentGear >= 0 || autoShifter.value == 0)
            {
                beltCoolOff -= Time.deltaTime;
                if (beltCoolOff <= 0 && playerVeh.throttleInput > 0)
                {
                    checkBelt();
                    beltCoolOff = 10f;
                }
            }
        }

        if (alleydock || reversestraight)
        {
            // Any forward throttle ends the alley-dock test before the car is parked at the
            // centre spot (state 0), and ends the reverse-straight test at any point.
            if (playerVeh.throttleInput > 0 && playerVeh.direction == 1)
            {
                if (alleydock && alleyDocking.currentState == 0)
                {
                    forwardDriveDetected = true;
                    testFeedback();
                }
                if (reversestraight)
                {
                    forwardDriveDetected = true;
                    testFeedback();
                }
            }
        }

        // Judges the take-off gear once: near standstill (below 0.2), with throttle and not in
        // neutral. A currentGear above 0 is penalised, and either way canCheckStartGear is cleared
        // so later take-offs are not judged.
        if (playerVeh.Rigid.linearVelocity.magnitude < 0.2f && canCheckStartGear && playerVeh.throttleInput > 0f && !playerVeh.NGear)
        {
            if (playerVeh.currentGear > 0)
            {
                accuseStartGear();
                canCheckStartGear = false;
            }
            else if (canCheckStartGear) {
                canCheckStartGear = false;
            }
        }

        if (mode == 2 && !gameEnded)
        {
            UpdateYardTestTimer();
        }

        // Arrival counts down from arriveCD seconds on the display. Drivers Licence mode, side-park
        // and clutch control then check the end conditions.
        if (atTheSpot && arriveCD > 0)
        {
            arriveCD -= Time.deltaTime;
            if (!countDown.enabled)
            {
                countDown.enabled = true;
            }
            // F0 shows whole seconds, so 2.4 shows "2". Once arriveCD reaches 0 or below, the else
            // branch takes over on the following frames.
            countDown.text = arriveCD.ToString("F0");
        }
        else if (atTheSpot && arriveCD <= 0)
        {
            // In modes other than Drivers Licence, side-park and clutch control, arriving only
            // hides the countdown.
            if (mode == 1 || sidepark || clutchcontrol)
            {
                CheckArrivalConditions();
            }
            else
            {
                countDown.enabled = false;
            }
        }
    }

    /// <summary>
    /// On mobile, the shared RCC_Settings instance is rewritten every frame. It is Gyro while a
    /// manual clutch is pressed with an indicator on, and SteeringWheel otherwise.
    /// </summary>
    private void HandleVehicleBehavior()
    {
        var rccsettings = RCC_Settings.Instance;

        if(RCC_Settings.Instance.mobileControllerEnabled && playerVeh != null)
        {
            if (!autoTranny.isOn && !playerVeh.UseAutomaticClutch && indicated && playerVeh.clutchInput > 0)
            {
                rccsettings.mobileController = RCC_Settings.MobileController.Gyro;
            }
            else
            {
                // Switch back to the default controller type
                rccsettings.mobileController = RCC_Settings.MobileController.SteeringWheel;
            }
        }

        checkDirection();

        HandleLookingMechanics();

        // Holding the belt action lowers the slider by beltUpSpeed per second and calls beltingUp.
        // With beltUpSpeed 0.5, a full unit takes 2 seconds. Released, it eases toward
        // retractValue at the same rate.
        if (pcbeltup == true && beltChecked == false)
        {
            beltSlider.value -= (Time.deltaTime * beltUpSpeed);
            beltingUp();
        }
        else if (beltChecked == false && beltSlider.gameObject.activeSelf)
        {
            beltSlider.value = Mathf.MoveTowards(beltSlider.value, retractValue, Time.deltaTime * beltUpSpeed);
        }

        // Coasting is only judged for a manual gearbox with a manual clutch, and only with a
        // physical wheel or mobile controls.
        if (!autoTranny.isOn && !playerVeh.UseAutomaticClutch)
        {
            if (physicalSteeringWheel || (RCC_Settings.Instance.mobileControllerEnabled))
            {
                HandleCoasting();
            }
        }
    }

    private void HandlePenaltiesAndChecks()
    {
        // Running-engine checks apply only with the engine on. With it off, throttle is penalised
        // once and primeCoolOff is set, which the primeTime countdown below clears.
        if (playerVeh.engineRunning == true)
        {
            checkSpeed();
            HandleEngineRunningChecks();
        }
        else if (playerVeh.throttleInput > 0.0f && primeCoolOff == false && gasNoEngineAccused == false)
        {
            gasNoEngine();
            gasNoEngineAccused = true;
            primeCoolOff = true;
        }

        if (Difficulty.value == 2) // Advanced
        {
            HandleAdvancedPenalties();
        }

        if (fiveSecondsPB)
        {
            CheckFiveSecondParkingBrakeRule();
        }

        // Lane Check
        if (trailerInIntersection == false && facingTheSameDirection == false && laneAccused == false && pauseLaneCheck == false && laneTrans != null && !canOverTake)
        {
            // The wrong-direction penalty fires once and starts a 20-second cool-off.
            accuseLane();
            laneAccused = true;
            laneAccuseCoolOff = 20.0f;
        }
        else if (facingTheSameDirection == false && laneAccused == true && laneTrans != null)
        {
            // The cool-off only counts down while the vehicle still faces the wrong way. Facing
            // correctly again leaves laneAccused set.
            laneAccuseCoolOff -= Time.deltaTime;
            if (laneAccuseCoolOff <= 0.0f)
            {
                laneAccused = false;
            }
        }


        // Straddle Lane
        if (mode == 1 && Difficulty.value != 0)
        {
            // strandleTime goes up by one per frame, not per second, so the limit depends on frame
            // rate. If strandleMax were 120, that would be about 2 seconds at 60 fps. It only
            // counts while in two lanes that are not both marked oneOfMultiple.
            if (!gameJustStarted && lanesIamIn.Count > 1 && accusedStrandle == false && !trailerInIntersection && !pauseLaneCheck)
            {
                laneCheck laneCheck1 = lanesIamIn[0].gameObject.GetComponent<laneCheck>();
                laneCheck laneCheck2 = lanesIamIn[1].gameObject.GetComponent<laneCheck>();

                if (!uturnTime && !canOverTake && !isResetting && (!laneCheck1.oneOfMultiple || !laneCheck2.oneOfMultiple))
                {
                    if (atDepot)
                    {
                        // Being at the depot drops the recorded lanes and returns, which skips the
                        // remaining checks and countdowns in this method for this frame.
                        lanesIamIn.Clear();
                        atDepot = false;
                        return;
                    }
                    else
                    {
                        strandleTime++;

                        if (strandleTime > strandleMax)
                        {
                            accusedStrandle = true;
                            showGenNotice("You should not straddle the lane line(s)", 2);
                        }
                    }
                }
            }
            else if (strandleTime > 0 && isResetting)
            {
                // Resetting clears the straddle count without clearing accusedStrandle.
                strandleTime = 0;
            }
        }

        if (code14SavedValue == 1 && trailerInIntersection && accusedStrandle == false)
        {
            // Setting accusedStrandle here suppresses the straddle check while the trailer is in
            // an intersection with code14SavedValue equal to 1. No notice is shown.
            accusedStrandle = true;
        }

        // RPM FEED BACK
        if (physicalSteeringWheel && gaugesTime > 0)
        {
            gaugesTime -= Time.deltaTime;
            if (gaugesTime <= 0 && !turnedOnOnly)
            {
                // turnedOnOnly is set once the gauges timer runs out, and only when a physical
                // wheel is used.
                turnedOnOnly = true;
            }
        }

        // PRIME ENGINE ---------

        if (primeTime > 0)
        {
            // primeCoolOff is only released if primeTime was above zero when this check ran.
            primeTime -= Time.deltaTime;
            if (primeTime <= 0)
            {
                if (primeCoolOff)
                {
                    primeCoolOff = false;
                    primeTime = 0;
                }
            }
        }

        if (warn360Time > 0)
        {
            warn360Time -= Time.deltaTime;
            if (warn360Time <= 0)
            {
                if (warn360CoolOff == true)
                {
                    warn360CoolOff = false;
                    warn360Time = 0;
                }
            }
        }
    }

    public void GearNeutral()
    {
        if (playerVeh != null)
        {
            playerVeh.RequestManualGear(-2);
        }
    }

    /// <summary>
    /// The straddle accusation is lifted once the vehicle is in at most one lane, so straddling can
    /// be penalised again.
    /// </summary>
    public void checkIfResetStraddle()
    {
        if (lanesIamIn.Count <= 1)
        {
            if (accusedStrandle == true)
            {
                accusedStrandle = false;
            }
        }
    }

    public void AtDepot()
    {
        // The flag is consumed by the straddle check, which clears the lanes again and resets
        // atDepot.
        atDepot = true;
        lanesIamIn.Clear();
    }

    private void HandlePCGasInput()
    {
        // The multiplier rises by 1 per second while throttle is held and is capped at 1, so from
        // 0 it takes 1 second to reach full. It is not lowered here.
        if (gradualGasPC && (playerVeh.throttleInput > 0f))
        {
            throttleInputMultiplier = Mathf.Min(1.0f, throttleInputMultiplier + Time.deltaTime);
        }
    }

    private void HandleKeyRotation()
    {
        if (isRotatingPositive)
        {
            // Both directions stop once the rotation reaches maxRotation. The key then snaps to
            // maxRotation on z, keeping this GameManager's own x and y Euler angles.
            currentRotation += rotationSpeed * Time.deltaTime;

            // Check if rotation has reached or exceeded the maximum
            if (currentRotation >= maxRotation)
            {
                rotTime = false;
                keyObject.rotation = Quaternion.Euler(this.transform.eulerAngles.x, this.transform.eulerAngles.y, maxRotation);
            }
        }
        else
        {
            currentRotation -= rotationSpeed * Time.deltaTime;

            // Check if rotation has reached or gone below the minimum
            if (currentRotation <= maxRotation)
            {
                rotTime = false;
                keyObject.rotation = Quaternion.Euler(this.transform.eulerAngles.x, this.transform.eulerAngles.y, maxRotation);
            }
        }

        // The UI key image and turnKeyUp only update on steps where the rotation is still in
        // progress, not on the step that finishes it.
        if (rotTime)
        {
            targetImage.rectTransform.localRotation = Quaternion.Euler(0f, 0f, currentRotation);
            turnKeyUp();
        }
    }

    private void HandleLookingMechanics()
    {
        // Side-to-side mode looks left until data reaches lookMax, then resets and looks right
        // until data reaches -lookMax. Finishing the right look sets ObservedInPart and leaves
        // this mode.
        if (isLookingSideToSide)
        {
            if (lookLeftTime)
            {
                lookLeft();
                if (data >= lookMax && checkedLeft != true)
                {
                    showEye();
                    checkedLeft = true;
                    lookLeftTime = false;
                    resetCamera();
                    data = 0.0f;
                    lookSpeed = iniLookSpeed;
                    lookRightTime = true;
                }
            }
            else if (lookRightTime)
            {
                lookRight();
                if ((data * -1) >= lookMax && checkedRight != true)
                {
                    showEye();
                    checkedRight = true;
                    ObservedInPart = true;
                    lookRightTime = false;
                    isLookingSideToSide = false;
                    checkedSide = false;
                    resetCamera();
                    data = 0.0f;
                    lookSpeed = iniLookSpeed;
                }
            }
        }
        else // mirror checks
        {
            // Mirror mode: turning the view past 45° either way counts that side once, adds to
            // checkedSideCount and checks whether observation is complete. Outside the allowed
            // state, sideViewX is zeroed.
            if (observeHalfOrFull && !rescueTime && !checkedSide && !Observed && canCheckObserve && !canFill && !canFix)
            {
                if ((sideViewX > 45f) && !checkedLeft)
                { // Checks only once and then stops, but counting back up for frequent
                    showEye();
                    checkedLeft = true;
                    checkedSideCount++;
                    CheckObservationComplete();
                }

                if ((sideViewX < -45f) && !checkedRight)
                {
                    showEye();
                    checkedRight = true;
                    checkedSideCount++;
                    CheckObservationComplete();
                }
            }
            else if(sideViewX != 0)
            {
                sideViewX = 0;
            }
        }
    }

    private void HandleStallingAndPushing()
    {
        // After standing still for more than 2 units of stopTime with no throttle, in neutral or
        // with the clutch fully in, the car is nudged once. Range(1, 3) returns 1 or 2, so forward
        // and backward are equally likely.
        if (stopped && playerVeh.throttleInput == 0 && (playerVeh.pbrakeon == false || playerVeh.appliedBrake))
        {
            if (!pushed && stopTime > 2)
            {
                if (playerVeh.NGear || playerVeh.clutchInput == 1)
                {
                    Vector3 pushDirection = UnityEngine.Random.Range(1, 3) == 1 ? playerVeh.transform.forward : -playerVeh.transform.forward;
                    // The push velocity is scaled by the frame delta, so its size depends on the
                    // frame time of the frame it happens in.
                    playerVeh.rigid.linearVelocity = pushDirection * pushSpeed * Time.deltaTime;
                    pushed = true;
                }
                stopTime = 0;
            }
        }

        // Stall rule: the engine dies when in gear with tractionRPM at or below 100 and the clutch
        // less than 80% pressed.
        if (!playerVeh.NGear && playerVeh.tractionRPM <= 100 && playerVeh.clutchInput < 0.8f && playerVeh.engineRunning)
        {
            playerVeh.KillEngine();
            if (k53Start == true)
            {
                ignitionState = IgnitionState.OnState;
            }
            showGenNotice("You laboured the engine to a point of stall!", 1);
        }
    }

    private void HandleCoasting()
    {
        // CoastTime counts down while moving above 15 in gear with the clutch pressed. The penalty
        // fires once when it runs out. Any break in that condition resets both the timer and the
        // notification.
        if (isMoving && playerVeh.engineRunning && !playerVeh.NGear && playerVeh.clutchInput > 0 && playerVeh.speed > 15)
        {
            if (isNotified_Coasting == false)
            {
                CoastTime -= Time.deltaTime;
                if (CoastTime <= 0)
                {
                    accuseCoast();
                    isNotified_Coasting = true;
                    CoastTime = maxCoastTime;
                }
            }
        }
        else
        {
            if (CoastTime != maxCoastTime)
            {
                CoastTime = maxCoastTime;
            }
            if (isNotified_Coasting)
            {
                isNotified_Coasting = false;
            }
        }
    }

    private void HandleEngineRunningChecks()
    {
        if (engineStartAccused == true)
        {
            engineStartAccused = false;
        }

        // On the lowest difficulty, throttle in neutral gets one note. accusedNeutral is cleared
        // again once throttle is released.
        if (Difficulty.value.Equals(0))
        {
            if (!playerVeh.AutomaticGear)
            {
                if (playerVeh.throttleInput > 0 && playerVeh.NGear && accusedNeutral == false)
                {
                    showGenNoticeFree("Note: You're on the neutral gear!");
                    accusedNeutral = true;
                }
            }
        }

        // Throttle applied while the parking brake is on
        bool throttleWithHandbrake = (playerVeh.throttleInput > 0) ? playerVeh.pbrakeon : false;
        // throttleWithHandbrake is true only when throttle and the parking brake are both on.
        if (playerVeh.throttleInput > 0 && !playerVeh.engineRunning && engineStartAccused == false)
        {
            engineStartAccused = true;
            forgottenStartVeh();
        }
        else
        {
            if (physicalSteeringWheel == false)
            {
                // Keyboard play tracks the handbrake penalty with hbAccused and wheel play with
                // isNotified_ThrottleWithHandbrake. Both re-arm only after throttle returns to
                // exactly zero.
                if (!playerVeh.AutomaticGear && playerVeh.throttleInput == 0 && accusedNeutral == true)
                {
                    accusedNeutral = false;
                }

                if (playerVeh.throttleInput == 0.0f)
                {
                    if (hbAccused == true)
                    {
                        hbAccused = false;
                    }
                }
                else if (throttleWithHandbrake && !hbAccused) { hbAccused = true; forgottenHB(); }
            }
            else // Using Wheel
            {
                if (!playerVeh.AutomaticGear && playerVeh.throttleInput == 0 && accusedNeutral == true)
                {
                    accusedNeutral = false;
                }

                if (playerVeh.throttleInput == 0.0f)
                {
                    isNotified_ThrottleWithHandbrake = false;
                }
                else if (throttleWithHandbrake && !isNotified_ThrottleWithHandbrake) { isNotified_ThrottleWithHandbrake = true; forgottenHB(); }
            }
        }
    }

    private void HandleAdvancedPenalties()
    {
        // Static steering is armed only after stopping with the wheel exactly centred. This way
        // steering still held from a moving turn is not penalised, and moving disarms it.
        if (!isMoving && playerVeh.steerInput == 0 && canCheckSteer == false)
        {
            canCheckSteer = true;
        }
        else if (isMoving && canCheckSteer == true)
        {
            canCheckSteer = false;
        }

        // Check for static steering
        if (!isMoving && canCheckSteer == true && playerVeh.throttleInput == 0 && Mathf.Abs(playerVeh.steerInput) > 0.15f)
        {
            if (physicalSteeringWheel == false)
            {
                if (accusedStaticSteering == false)
                {
                    showGenNotice("You should not steer the steering wheel while stationary!", 240);
                    accusedStaticSteering = true;
                }
            }
            else
            {
                if (isNotified_StaticSteering == false)
                {
                    showGenNotice("You should not steer the steering wheel while stationary!", 240);
                    isNotified_StaticSteering = true;
                }
            }
        }
        else if (playerVeh.steerInput == 0)
        {
            if (physicalSteeringWheel == false)
            {
                if (accusedStaticSteering == true)
                {
                    accusedStaticSteering = false;
                }
            }
            else
            {
                isNotified_StaticSteering = false;
            }
        }
    }

    private void CheckFiveSecondParkingBrakeRule()
    {
        // GenStopTime adds up the seconds spent stationary with no parking brake and no throttle.
        // Any other state resets it to 0.
        if (!isMoving && accusedNoPBfiveSec == false && playerVeh.pbrakeon == false && playerVeh.throttleInput == 0 && RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle != null)
        {
            GenStopTime += Time.deltaTime;
            if (GenStopTime > GenStopMax)
            {
                // The flag is set even in clutch-control mode, where the penalty itself is
                // skipped, so the rule fires once either way.
                accusedNoPBfiveSec = true;
                if (!clutchcontrol)
                {
                    accNoPBfiveSec();
                }
                GenStopTime = 0;
            }
        }
        else if (GenStopTime != 0)
        {
            GenStopTime = 0;
        }
    }

    private void UpdateYardTestTimer()
    {
        if (!useYardTimer)
            return;
        // With starprocedure the clock runs regardless of engine state unless isEthan is set.
        // Otherwise it runs only with the engine on and outside clutch control. At zero, the test
        // fails with a timeout message.
        if (starprocedure)
        {
            if (timerCount > 0 && isEthan == false)
            {
                timerCount -= Time.deltaTime;
                DisplayTime(timerCount);
            }
            else if (gameEnded == false && isEthan == false)
            {
                timerCount = 0;
                DisplayTime(timerCount);
                testFailed();
                subTextPanel.text = "Allocated time ran out";
            }
        }
        else
        {
            if (playerVeh.engineRunning == true && clutchcontrol == false)
            {
                if (timerCount > 0)
                {
                    timerCount -= Time.deltaTime;
                    DisplayTime(timerCount);
                }
                else if (gameEnded == false)
                {
                    timerCount = 0;
                    DisplayTime(timerCount);
                    testFailed();
                    subTextPanel.text = "Allocated time ran out";
                }
            }
        }
    }

    private void CheckArrivalConditions() // DRIVERS
    {
        if (mode == 1 || sidepark == true || clutchcontrol)
        {
            // The arrival instructions are shown once per arrival through greatdone. The full
            // instructions appear on lower difficulties or in yard mode, and only "There!" on the
            // hardest.
            if (!greatdone)
            {
                greatdone = true;
                if (Difficulty.value < 2 || mode == 2)
                {
                    if (playerVeh.AutomaticGear)
                    {
                        showGenNoticeFree("Great! Apply the parking brake, cancel any signal, select Park and turn off the engine.");
                    }
                    else
                    {
                        showGenNoticeFree("Great! Apply the parking brake, cancel any signal, select neutral and turn off the engine.");
                    }
                }
                else
                {
                    showGenNoticeFree("There!");
                }
                countDown.enabled = false;
            }
        }

        if (mode == 1)
        {
            // Drivers Licence arrival needs the engine off, parking brake on, neutral and no
            // indicator. Other modes need only the parking brake and neutral.
            if (atTheSpot && !gameEnded && arriveCD <= 0 &&
                playerVeh.engineRunning == false && playerVeh.pbrakeon == true && arrivedone == false && playerVeh.NGear == true && !indicated)
            {
                // With a warning light or malfunction, the test fails unless the K53 start is on
                // and the ignition panel is showing. In that case nothing happens yet.
                if (wLightOn == true || isMalfunctioning == true)
                {
                    if (k53Start == false || ignitionPanel.activeSelf == false)
                    {
                        subTextPanel.text = "When a dashboard warning light is lit or needle eratic/stuck, it is best to have the vehicle serviced first!";
                        gameoveGenText.gameObject.SetActive(false);
                        testFailed();
                    }
                }
                else
                {
                    Arrived();
                    arriveCD = 0.0f;
                    ccManager.AddLap();
                    // arrivedone keeps Arrived and AddLap from running again on later frames.
                    arrivedone = true;
                }
            }
        }
        else
        {
            if (atTheSpot && !gameEnded && arriveCD <= 0 && playerVeh.pbrakeon == true && arrivedone == false && playerVeh.NGear == true)
            {
                if (wLightOn == true || isMalfunctioning == true)
                {
                    if (k53Start == false || ignitionPanel.activeSelf == false)
                    {
                        subTextPanel.text = "When a dashboard warning light is lit or needle eratic, it is best to have the vehicle serviced first!";
                        gameoveGenText.gameObject.SetActive(false);
                        testFailed();
                    }
                }
                else
                {
                    Arrived();
                    arriveCD = 0.0f;
                    ccManager.AddLap();
                    arrivedone = true;
                }
            }
        }
    }

    //---------Auto---------
    private void FailedToAutoCancelSignal()
    {
        // The coroutine handle is stored so the timeout checker can be referred to later. The
        // failure note is shown only below the hardest difficulty.
        failedToAutoCancelIndicator = true;

        signalTimeoutCoroutine = StartCoroutine(SignalTimeoutChecker());
        if (Difficulty.value < 2)
        {
            showGenNoticeFree("Note: Signal cancellation Failed");
        }
    }

    private void AttemptToCancelIndicator()
    {
        // Random.Range with ints excludes maxRange. With a range of 0 to 10 and failureDigit
        // inside it, each attempt fails 1 time in 10.
        int rolledDigit = UnityEngine.Random.Range(minRange, maxRange);
        if (rolledDigit != failureDigit) // Success
        {
            cancelSignal();
            Debug.Log($"Indicator Cancelled Successfully. Rolled a {rolledDigit}.");
        }
        else // Failure
        {
            FailedToAutoCancelSignal();
        }
    }

    private void CheckAutoSignalCancel()
    {
        // An attempt needs steering exactly at zero, auto-cancel allowed and no manual cancel
        // setting.
        if (manualCancelSig == false && canCancelSignal && playerVeh.steerInput == 0)
        {
            AttemptToCancelIndicator();
        }
    }

    #region Observation Monitoring
    // This method should be called by the UI Toggle's OnValueChanged event
    public void HandleToggleValueChanged()
    {
        // The runtime flag and the saved preference are both taken from the toggle, so they stay
        // in sync.
        isSeatAndMirrorMonitoringEnabled = seatAndMirrorToggle.isOn;
        SaveMonitoringPreference(seatAndMirrorToggle.isOn);
    }

    // Saves the preference to PlayerPrefs.
    private void SaveMonitoringPreference(bool isEnabled)
    {
        int valueToSave = isEnabled ? 1 : 0;
        PlayerPrefs.SetInt(MonitorPrefsKey, valueToSave);
        PlayerPrefs.Save();
    }

    // Loads the saved preference and updates the toggle UI.
    private void LoadMonitoringPreference()
    {
        // With no saved key, the default 0 means monitoring starts disabled.
        int savedValue = PlayerPrefs.GetInt(MonitorPrefsKey, 0);
        isSeatAndMirrorMonitoringEnabled = (savedValue == 1);

        if (seatAndMirrorToggle != null)
        {
            seatAndMirrorToggle.isOn = isSeatAndMirrorMonitoringEnabled;
        }
    }
    #endregion
}
