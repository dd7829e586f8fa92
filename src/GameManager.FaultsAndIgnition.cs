/*
 * Records driving-test faults and drives the ignition key for the player vehicle. Fault checks
 * report through showGenNotice or showGenNoticeFree. The serious ones (pole, cone, pedestrian, a
 * vehicle hit while driving into it) schedule testFailed by name with Invoke, which shows the
 * game-over panel, stops the car and locks the key. The key methods lockedState, ACState, OnState
 * and StartNow set stateValue from 1 to 4, save previousState, aim the key at a target rotation
 * through maxRotation and rotTime, and light or dim the seatbelt and warning lamps. Cool-off flags
 * such as coolOff, collidedCoolOff and speedCoolOff keep one incident from repeating its notice.
 * The Apply*Checks methods switch the rule flags on or off for each difficulty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using RCC = RCC_Settings;
using TMPro;
using System.Linq;
using UnityEngine.EventSystems;
using System.Security.Cryptography;

public partial class GameManager : MonoBehaviour
{

    /// <summary>
    /// Ends the attempt: it opens the game-over panel, hides every AI car, stops the player's car
    /// and locks the ignition if the engine still runs. Most callers reach it through
    /// Invoke("testFailed", n) so the fault notice can be read first, and renaming the method would
    /// silently break those calls. CheckForRollBack calls it directly.
    /// </summary>
    public void testFailed()
    {
        // Safety Check: Ensure the button is set to prevent NullReferenceException
        if (retestGameOverBtn != null)
        {
            // Assign the new Retest button to the Event System so it is highlighted when the panel appears.
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(retestGameOverBtn.gameObject);
            }
        }

        gameOverPanel.SetActive(true);

        SetCursorForUI();
        foreach (GameObject car in AIcars)
        {
            car.SetActive(false);
        }


        // startEngine also sets fpsCanvas to sortingOrder 0 when it opens the ignition panel.
        fpsCanvas.sortingOrder = 0;

        // Once gameEnded is set, cancelSignal plays no click unless rescueTime is set, and
        // CheckForRollBack stops timing and clears its rollback timer.
        gameEnded = true;
        playerVeh.indicatorsOn = RCC_CarControllerV3.IndicatorsOn.Off;
        // The indicator was just forced off, so the pending auto-cancel fault is dropped with it.
        if (failedToAutoCancelIndicator) failedToAutoCancelIndicator = false;

        // Zeroing the velocity and raising the linear damping keeps the car from drifting or
        // rolling once the panel is up.
        playerVeh.rigid.linearVelocity = Vector3.zero;
        playerVeh.Rigid.linearDamping = 10f;
        // Because neutral is forced here, a later checkStartOnGear finds NGear set and shows no
        // gear notice.
        playerVeh.NGear = true;

        if (playerVeh.engineRunning) // This check only is needed for test failure while at rest, which engine does not go off by itself
        {
            playerVeh.KillEngine();
            // lockedState runs after KillEngine. The rotation fields are then set again so the key
            // graphic turns toward lockSRot. resetTime is set only on this path.
            lockedState();
            maxRotation = lockSRot;
            isRotatingPositive = currentRotation < maxRotation;
            rotTime = true;
            resetTime = true;
        }

        // Both the parking brake flag and full handbrake input are set, so the car stays held even
        // if one of them is read alone.
        playerVeh.pbrakeon = true;
        playerVeh.handbrakeInput = 1;
    }

    /// <summary>
    /// Internal method to handle handbrake input for the Steering Wheel.
    /// This uses the Global Input Manager so it doesn't need to be in Update.
    /// </summary>
    private void RCC_InputManager_OnHandbrakeFloat(float input)
    {
        // Only a physical steering wheel is handled here. Input above 0.5 engages the brake: 0.6
        // sets pbrakeon and parkEngaged, while exactly 0.5 releases both. startEngine and
        // checkStartOnGear read parkEngaged as Park for automatic gearboxes, so on a wheel the
        // handbrake also counts as Park.
        if (!physicalSteeringWheel || playerVeh == null) return;

        playerVeh.handbrakeInput = input;
        if (input > 0.5f)
        {
            playerVeh.pbrakeon = true;
            parkEngaged = true;
        }
        else
        {
            playerVeh.pbrakeon = false;
            parkEngaged = false;
        }
    }

    /// <summary>
    /// Trailer contacts are always ignored, and while collidedCoolOff is set every contact is
    /// ignored. A pole or cone fails the test one second later. An Animal is only stored in
    /// deadPed. Anything else shows a notice, but not during coolOff and not at Difficulty 0. Every
    /// contact that passes the first check, Animal included, restarts the 20-second collision
    /// cool-off.
    /// </summary>
    public void collided(GameObject go)
    {
        if (collidedCoolOff || go.CompareTag("trailer"))
        {
            return;
        }
        if (go.CompareTag("pole"))
        {
            showGenNotice("You hit a pole!");
            subTextPanel.text = "You hit a pole";
            gameoveGenText.gameObject.SetActive(false);
            Invoke("testFailed", 1);
        }
        else if (go.CompareTag("cone"))
        {
            showGenNotice("You have hit a cone!");
            subTextPanel.text = "You have hit a cone";
            gameoveGenText.gameObject.SetActive(false);
            Invoke("testFailed", 1);
        }
        else if (go.CompareTag("Animal"))
        {
            deadPed = go;
        }
        else if (!coolOff && Difficulty.value != 0) // Suppress in tutorial mode
        {
            showGenNotice("You have hit something!");
        }
        collidedCoolTime = 20f;
        collidedCoolOff = true;
    }

    /// <summary>
    /// Reacts only to objects tagged AutonomousVehicle, and only outside coolOff. Fault depends on
    /// which end hit and how the car was driven. A front contact with direction 1 and throttle
    /// above 0 fails the test two seconds later. A rear contact with direction -1 and throttle
    /// above 0 does the same. Any other combination gets only a free notice.
    /// </summary>
    public void collidedPoleCheck(GameObject go)
    {
        if (go.tag == "AutonomousVehicle" && !coolOff)
        {
            coolItOff();
            if (isFront ? playerVeh.direction == 1 && playerVeh.throttleInput > 0 : playerVeh.direction == -1 && playerVeh.throttleInput > 0)
            {
                showGenNotice("You have collided with another vehicle!");
                Invoke("testFailed", 2);
            }
            else // reversing from the car which the player has hit
            {
                showGenNoticeFree("There has been collision which may or may not be your fault");
            }
        }
    }
    /// <summary>
    /// A skid counts as a fault only while the service brake or parking brake is applied. coolOff
    /// is set before coolItOff is called, so one lock-up gives one notice.
    /// </summary>
    public void accuseSkid()
    {
        if (playerVeh.brakeInput > 0 || playerVeh.pbrakeon)
        {
            if (!coolOff)
            {
                coolOff = true;
                coolItOff();
                showGenNotice("You locked the brakes!", 5);
            }
        }
    }

    public void warnMiniIndicates() // mini indicators malfunctioning
    {
    }

    /// <summary>
    /// Indication faults are held back while gameJustStarted is set.
    /// </summary>
    public void accuseIndicate()
    {
        if (!gameJustStarted)
        {
            showGenNotice("You did not indicate your intention to turn!", 5);
        }
    }
    public void accuseIndicateLaneChange()
    {
        if (!gameJustStarted)
        {
            showGenNotice("You did not indicate your intention to change lanes!", 5);
        }
    }
    public void accuseIndicateOT()
    {
        if (!gameJustStarted)
        {
            showGenNotice("You did not indicate your intention to overtake!");
        }
    }
    /// <summary>
    /// Called once per frame while looking left. Each call lowers lookSpeed by 5 per second of
    /// frame time and adds lookSpeed × deltaTime to data, so the glance starts fast and slows down.
    /// Example: lookSpeed 60 and deltaTime 0.02 give lookSpeed 59.9 and data up about 1.2. Movement
    /// stops once data reaches lookMax. If lookSpeed falls below zero, data moves back. checkedSide
    /// is set even when data is already at its limit.
    /// </summary>
    public void lookLeft()
    {
        if (data < lookMax)
        {
            lookSpeed = lookSpeed - Time.deltaTime * 5f;
            data = data + Time.deltaTime * lookSpeed;
            RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.OnDragy(data);
        }
        checkedSide = true;
    }
    /// <summary>
    /// Mirrors lookLeft, driving data down toward -lookMax. It shares the same lookSpeed, so
    /// switching sides keeps the slowdown going until lookBothSides restores iniLookSpeed.
    /// </summary>
    public void lookRight()
    {
        if (data > -lookMax)
        {
            lookSpeed = lookSpeed - Time.deltaTime * 5f;
            data = data - Time.deltaTime * lookSpeed;
            RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.OnDragy(data);
        }
        checkedSide = true;
    }
    /// <summary>
    /// Ignored while a sequence is running. Otherwise any old coroutine handle is stopped and a
    /// fresh sequence starts. checkedBothSides is set at once, not when the windows close.
    /// </summary>
    public void AutomaticSideView()
    {
        if (!isAutoObserving)
        {
            if (automaticSideViewCoroutine != null)
            {
                StopCoroutine(automaticSideViewCoroutine);
            }

            automaticSideViewCoroutine = StartCoroutine(AutomaticSideViewSequence());
            checkedBothSides = true;
        }
    }

    /// <summary>
    /// isAutoObserving stays true for the 1.5 seconds the side windows are shown, which blocks
    /// AutomaticSideView from starting an overlapping run.
    /// </summary>
    IEnumerator AutomaticSideViewSequence()
    {
        isAutoObserving = true;

        showSideViewWindows();
        yield return new WaitForSeconds(1.5f);

        hideSideViewWindows();

        isAutoObserving = false;
    }
    /// <summary>
    /// Only arms the sweep: left first (lookLeftTime true, lookRightTime false), with the timer,
    /// side count and camera offset zeroed. The movement itself comes from whatever reads these
    /// flags. isLookingSideToSide blocks re-arming until that reader clears it.
    /// </summary>
    public void lookBothSides()
    {
        // Safety check: If we are already in the middle of a side-look sequence, do nothing.
        if (isLookingSideToSide) return;

        isLookingSideToSide = true;
        checkedLeft = false;
        checkedRight = false;
        lookLeftTime = true;
        lookRightTime = false;
        lookTransitionTimer = 0f;
        checkedSideCount = 0;

        // Reset movement to center before starting
        data = 0f;
        lookSpeed = iniLookSpeed;
    }
    public void TriggerShowLeftMirror(bool isPressed)
    {
        // Notify global manager that left mirror is being viewed
        RCC_InputManager.InvokeShowLeftMirror(isPressed);
        
    }

    public void TriggerShowRightMirror(bool isPressed)
    {
        // Notify global manager that right mirror is being viewed
        RCC_InputManager.InvokeShowRightMirror(isPressed);
    }

    public void TriggerLookBack(bool isPressed)
    {
        RCC_InputManager.InvokeLookBack(isPressed);
        // Look back is the right shoulder glance; HandleTurningSequence reads
        // rightBlindSpotChecked for steering right.
        if (isPressed && !rightBlindSpotChecked)  // if pressed and not already clicked
        {
            rightBlindSpotChecked = true;
        showGenNoticeFree("Right Blind Spot Checked!");
            
        }
    }

    public void TriggerLookBehind(bool isPressed)
    {
        RCC_InputManager.InvokeLookBehind(isPressed);
        // Look behind is the left shoulder glance, for steering left.
        if (isPressed && !leftBlindSpotChecked) // if pressed and not already clicked
        {
            // Same pattern as TriggerLookBack. HandleTurningSequence reads leftBlindSpotChecked
            // when steer input is negative.
            leftBlindSpotChecked = true;
        showGenNoticeFree("Left Blind Spot Checked!");

        }
    }

    public void TriggerLookBothSides()
    {
        AutomaticSideView();
    }

    /// <summary>
    /// Skipped during rescue and reset. canCancelSignal becomes true only when it was false and
    /// ITurned is set. The notice and FailedToAutoCancelSignal follow either way.
    /// </summary>
    public void accuseIndicateMislead()
    {
        if (!rescueTime && !isResetting)
        {

            if (!canCancelSignal) // a situation where the signal has been cancelled before the turn actually occurs
            {
                if (ITurned) // A check to avoid cancelling future signalling since the player has not yet concluded the initial one!
                {
                    
                    canCancelSignal = true;
                }
            }
            showGenNotice("You did not end up turnning as you indicated to!", 5);

            FailedToAutoCancelSignal();
        }
    }
    public void accuseLeavePublicroad()
    {
        if (!gameJustStarted)
        {
            // Same text as accuseIndicate, but with 240 as the second showGenNotice argument
            // instead of 5.
            showGenNotice("You did not indicate your intention to turn!", 240);
        }
    }

    /// <summary>
    /// true shows the high-range labels 7 to 12 with the red range sprite. false restores 1 to 6 in
    /// white. Only the labels and sprite change here.
    /// </summary>
    public void ToggleGearRanges(bool state)
    {
        if (state)
        {
            gear1Text.text = "7";
            gear2Text.text = "8";
            gear3Text.text = "9";
            gear4Text.text = "10";
            gear5Text.text = "11";
            gear6Text.text = "12";
            GearRangeSprite.sprite = grHighSprite;
            GearRangeSprite.color = Color.red;
        }

        else
        {
            gear1Text.text = "1";
            gear2Text.text = "2";
            gear3Text.text = "3";
            gear4Text.text = "4";
            gear5Text.text = "5";
            gear6Text.text = "6";
            GearRangeSprite.sprite = grLowSprite;
            GearRangeSprite.color = Color.white;
        }
    }
    public void accuseIndiLTurnR()
    {
        showGenNotice("You indicated left but turned right at the intersection!", 5);
    }
    public void accuseIndiRTurnL()
    {
        showGenNotice("You indicated right but turned left at the intersection!", 5);
    }
    public void upgradeFuelTank()
    {
        // The upgrade hint shows only when the tank capacity is exactly 20.
        if (playerVeh.fuelTankCapacity == 20)
        {
            showGenNoticeFree("You may kindly upgrade to increase the fuel tank capacity");
        }
    }
    /// <summary>
    /// With code14SavedValue 1 and the trailer inside the intersection, the path fault is only
    /// recorded in accusedStrandle, with no notice. In every other case the notice shows and
    /// laneAccused is set as well.
    /// </summary>
    public void accuseIntersectTurn()
    {
        if (code14SavedValue == 1 && trailerInIntersection)
        {
            accusedStrandle = true;
        }
        else
        {
            showGenNotice("When turning/crossing in an intersection, you need to follow the correct path of travel!", 4);
            laneAccused = true;
            accusedStrandle = true;
        }
    }
    public void accuseSpeed()
    {
        // Runs only in mode 1 and outside the speed cool-off. The message is chosen by the exact
        // speedLimit. At 120, a car using the gear splitter gets the heavy-vehicle text. Any other
        // limit, such as 80, leaves the message empty, so no notice shows and no cool-off starts.
        if (mode == 1 && !speedCoolOff)
        {
            string message = "";
            bool heavy = playerVeh.useGearSplitter;

            if (speedLimit == 30)
            {
                message = "You exceeded the residential speed limit of 30KPH!";
            }
            else if (speedLimit == 60)
            {
                message = "You exceeded the urban speed limit of 60KPH!";
            }
            else if (speedLimit == 120)
            {
                if (heavy)
                {
                    message = "Heavy vehicles are restricted to 80KPH on public roads!";
                }
                else
                {
                    message = "You exceeded the highway speed limit of 120KPH!";
                }
            }
            if (!string.IsNullOrEmpty(message))
            {
                showGenNotice(message);
                // After a speeding notice, another one cannot fire for 15 seconds, until speedCoolTime
                // runs out.
                speedCoolTime = 15f;
                speedCoolOff = true;
            }
        }
    }

    /// <summary>
    /// The notice shows at once, while the failure panel follows two seconds later through Invoke.
    /// </summary>
    public void humanCollided(GameObject pedAI)
    {
        Invoke("testFailed", 2);
        showGenNotice("You have hit a pedestrian.");
        subTextPanel.text = "You need to be especially aware of pedestrians!";
    }
    public void accSpeedLimit()
    {
        showGenNotice("You exceeded the speed limit!");
    }
    public void accuseStop()
    {
        showGenNotice("You did not stop or come to a full stop!");
    }
    public void aiVehCollided()
    {
        // Each AI contact lowers trafficCollideFee by one. No lower bound is applied here.
        trafficCollideFee--;
        showGenNoticeFree("Please do be aware of the traffic");
    }

    /// <summary>
    /// Turns the key to Lock (stateValue 1). If the warning light is lit during movingoff or
    /// starprocedure, testFeedback runs before the light is cleared. With no player vehicle, only
    /// the state and target rotation are set and no rotation starts. Both engine paths close the
    /// panel after two seconds and start the key turning.
    /// </summary>
    public void lockedState()
    {
        stateValue = 1; // setting it as state where key is being locked;
        // previousState holds the enum member's name. ACState compares it with the string
        // "LockState", so renaming that member changes its behaviour.
        previousState = ignitionState.ToString();
        if (wLightOn)
        {
            if (movingoff || starprocedure)
            {
                testFeedback();
            }

            clearWarningLight();
        }
        if (SeatBeltSystemOn)
        {
            // The seatbelt lamp is dimmed at Lock, but SeatBeltSystemOn is left set, so OnState
            // and StartNow can light it again.
            SeatBeltSystem.color = offWLight;
        }

        if (playerVeh == null)
        {
            updateUI = true;
            ignitionState = GameManager.IgnitionState.LockState;
            maxRotation = lockSRot;
            return;

        }
        if (playerVeh.engineRunning)
        {
            updateUI = true;
            playerVeh.KillEngine();
            ignitionState = GameManager.IgnitionState.LockState;
            Invoke("closeIgnPanel", 2);
            maxRotation = lockSRot;
            // The sign picks the turning direction. Example: currentRotation 30 and target 0 give
            // false, so the key turns back toward lock.
            isRotatingPositive = currentRotation < maxRotation;
            rotTime = true;
        }

        else
        {
            updateUI = true;
            ignitionNotes.text = "Ignition locked";
            ignitionState = GameManager.IgnitionState.LockState;
            Invoke("closeIgnPanel", 2);
            maxRotation = lockSRot;
            isRotatingPositive = currentRotation < maxRotation;
            rotTime = true;
        }
    }
    /// <summary>
    /// Key to Accessory (stateValue 2). A running engine is stopped. The phone-charging note shows
    /// only when the engine was already off and the key came up from Lock.
    /// </summary>
    public void ACState()
    {
        stateValue = 2;
        previousState = ignitionState.ToString();
        if (SeatBeltSystemOn)
        {
            SeatBeltSystem.color = offWLight;
        }
        if (wLightOn)
        {
            clearWarningLight();
        }
        updateUI = true;
        if (playerVeh.engineRunning)
        {
            updateUI = true;
            playerVeh.KillEngine();
            ignitionState = GameManager.IgnitionState.ACState;
            Invoke("closeIgnPanel", 2);
            maxRotation = acSRot;
            isRotatingPositive = currentRotation < maxRotation;
            rotTime = true;
        }
        else
        {
            if (previousState == "LockState")
            {
                ignitionNotes.text = "You may now plug to charge your phone";
            }
            ignitionState = GameManager.IgnitionState.ACState;
            Invoke("closeIgnPanel", 2);
            maxRotation = acSRot;
            isRotatingPositive = currentRotation < maxRotation;
            rotTime = true;
        }
    }
    /// <summary>
    /// Key to On (stateValue 3) without starting the engine. The belt lamp lights red while the
    /// belt is off. An active warning light turns red and enables miniFix. Unlike lockedState and
    /// ACState, this method does not close the panel.
    /// </summary>
    public void OnState()
    {
        stateValue = 3;
        previousState = ignitionState.ToString();
        updateUI = true;
        if (SeatBeltSystemOn)
        {
            SeatBeltSystem.color = Color.red;
        }
        if (wLightOn)
        {
            warningLights[warningLightIndex].color = Color.red;
            if (!miniFix.enabled)
            {
                miniFix.enabled = true;
            }
        }
        if (!turnedOnOnly) // To stop the repeated use of dialog
        {
            turnedOnOnly = true;
        }
        maxRotation = onSRot;
        isRotatingPositive = currentRotation < maxRotation;
        rotTime = true;
        ignitionState = GameManager.IgnitionState.OnState;
    }
    /// <summary>
    /// Used after repair. It sets On without saving previousState and without lighting lamps, and
    /// it clears wLightOn so the fixed fault does not return when the key turns.
    /// </summary>
    public void OnStateAfterFix()
    {
        stateValue = 3;
        updateUI = true;
        if (wLightOn)
        {
            wLightOn = false;
        }
        if (!turnedOnOnly) // To stop the repeated use of dialog
        {
            turnedOnOnly = true;
        }
        maxRotation = onSRot;
        isRotatingPositive = currentRotation < maxRotation;
        rotTime = true;
        ignitionState = GameManager.IgnitionState.OnState;
    }

    /// <summary>
    /// The fader comes on first, and resetYardTest runs one second later behind it.
    /// </summary>
    public void invokeYardReset()
    {
        fader.SetActive(true);
        Invoke("resetYardTest", 1); // a smooth reset
    }
    /// <summary>
    /// Acts only when the car is not in neutral. An automatic warns unless parkEngaged is set. A
    /// manual warns unless canStall is set. ResetStopProcedureState runs whenever the car is not in
    /// neutral, even if no notice shows.
    /// </summary>
    void checkStartOnGear()
    {
        if (!playerVeh.NGear)
        {
            if (playerVeh.AutomaticGear)
            {
                if (!parkEngaged)
                {
                    showGenNotice("Be sure to select neutral or park before starting the engine");
                }
            }
            else
            {
                if (!canStall)
                {
                    showGenNotice("Be sure to select neutral before starting the engine");
                }
            }
          ResetStopProcedureState();  
        }
    }
    /// <summary>
    /// Button handler with three paths. In k53Start mode it only toggles the ignition panel. With
    /// the engine running, it stops the engine only when the car is stationary and in Park
    /// (automatic) or neutral (manual). Otherwise it starts the engine, after the button protocols
    /// if they are enabled.
    /// </summary>
    public void startEngine() // button
    {
        // 1. K53 MODE
        if (k53Start) 
        {
            if (ignitionPanel.activeSelf)
            {
                closeIgnPanel();
                return;
            }

            ignitionPanel.SetActive(true);
            lastStateValue = stateValue; // for returning to where we were on ignition panel - WYSIWYG
            previousState = ignitionState.ToString();
            fpsCanvas.sortingOrder = 0;
            return;
        }
        if (playerVeh.engineRunning)
        {
            if (autoTranny.isOn)
            {
                // Only allow engine off if stopped and in Park
                if (!isMoving && parkEngaged)
                {
                    playerVeh.KillEngine();
                }
                else
                {
                    showGenNotice("Stop the vehicle completely and shift to Park before turning off the engine.", 3);
                }
            }
            else
            {
                // Manual transmission
                if (!isMoving && playerVeh.NGear)
                {
                    playerVeh.KillEngine();
                }
                else
                {
                    showGenNotice("Stop the vehicle completely and shift to Neutral before turning off the engine.", 3);
                }
            }
        }
        else
        {
            // These two notices are advisory: starting still continues below.
            if (Difficulty.value > 0 && mode == 1)
            {
                if (playerVeh.direction != 0)
                {
                    showGenNotice("You should select Neutral before working the ignition!", 2);
                }

                if (!beltChecked) // gazes/unchecked at starting time
                {
                    showGenNotice("Notice: You should put on your seatbelt before working the ignition!", 2);
                }
            }

                // Button protocols for an automatic: direction must be 0 and brake input at least
                // 0.1. For a manual: clutch input at least 0.9, then brake input at least 0.1. For
                // example, clutch 0.85 blocks the start. clutchcontrol chooses the free notice
                // over the standard one.
                if (buttonStartProtocols)
                {
                    if (autoTranny.isOn)
                    {
                        if (playerVeh.direction != 0)
                        {
                            if(clutchcontrol)
                            {
                                showGenNoticeFree("Please shift to Park or Neutral before pressing the button.");
                            }
                            else
                            showGenNotice("Please shift to Park or Neutral first!", 2);
                        }
                        else if (playerVeh.brakeInput < 0.1f)
                        {
                            if (clutchcontrol)
                            {
                                showGenNoticeFree("The service brakes must be depressed when starting an automatic vehicle with a button.");
                            }
                            else
                                showGenNotice("You need to have the service brakes pedal depressed when starting an automatic vehicle with a button", 2);
                        }
                        else
                        {
                            ResetStopProcedureState();
                            checkStartOnGear();
                            playerVeh.StartEngine();
                            // onStateDash runs one second after the start request.
                            Invoke("onStateDash", 1);
                        }
                    }
                    else
                    {
                        if (playerVeh.clutchInput < 0.9f)
                        {
                            if (clutchcontrol)
                            {
                                showGenNoticeFree("The clutch must be fully depressed to start this vehicle with a button.");
                            }
                            else
                                showGenNotice("You must depress the clutch pedal fully to the floor to start this vehicle with a button", 2);
                    }
                        else if (playerVeh.brakeInput < 0.1f)
                        {
                        if (clutchcontrol)
                        {
                            showGenNoticeFree("The service brakes must be depressed when starting a manual vehicle with a button.");
                        }
                        else
                                showGenNotice("You need to have the service brakes pedal depressed when starting a manual vehicle with a button", 2);
                    }
                        else
                        {
                            ResetStopProcedureState();
                            checkStartOnGear();
                            playerVeh.StartEngine();
                            Invoke("onStateDash", 1);
                        }
                    }
                }
                else
                {
                    // Without protocols, the engine starts directly and only the gear warning can
                    // appear.
                    checkStartOnGear();
                    playerVeh.StartEngine();

                    Invoke("onStateDash", 1);
            }
        }
    }

    /// <summary>
    /// Prepares a new attempt after the game-over panel. The trailer is reparented to the player
    /// vehicle. Observation state is reset only when isPark is not set, and isPark is then cleared
    /// for the next attempt. Mode 1 takes the drive reset; any other mode uses the faded yard
    /// reset.
    /// </summary>
    public void resetAfterGameOver()
    {
        if (playerVeh.attachedTrailer)
        {
            trailerPrefab.transform.parent = playerVeh.transform;
        }
        if (!isPark)
        {
            ResetObservationState();
        }
        isPark = false;
        if (!PCcontrols && !subscribed)
        {
            Invoke("showSubAd", 1);
        }

        startIndiChecked = false;
        emergencyStopped = false;
        genNotices.enabled = false;
        countDown.enabled = false;
        shouldBeEmergencyStopped = false;
        firstEntry = true;
        Observed = false;
        checkedLeft = false;
        checkedRight = false;
        checkedSideCount = 0;
        firstSpawnDone = false;
        Invoke("showAllOthers", 1f);
        // Outside huge-vehicle mode, the current start spot goes back into arriveSpots so it can
        // be chosen again.
        if (!isHuge)
        {
            arriveSpots.Add(currentStartSpot);
        }

        if (wLightOn) // dashboard sync will remove the warning light, hence, the reset!
        {
            wLightOn = false;
            clearWarningLight();
            isMalfunctioning = false;
        }
        foreach (Transform t in aiRespawnPoints)
        {
            AIspawnSpots.Add(t);
        }
        if (mode == 1)
        {
            InvokeResetDriveMode();
            // The player position is not reset while testing or when code14SavedValue is 1.
            if (!testing && code14SavedValue != 1)
            {
                resetPlayerPos();
            }


        }

        else // yard mode
        {


            invokeYardReset();

        }

        cancelSignal();
        updateUI = true;
    }

    /// <summary>
    /// Clearing toAccuseBeltIgnition after the notice limits this to one report each time StartNow
    /// arms it outside k53Start mode.
    /// </summary>
    void NoSeatBeltBeforeIgnition()
    {
        if (!beltChecked && Difficulty.value > 0 && mode == 1)
        {
            showGenNotice("You need to put on your seatbelt before working the ignition", 3);
            toAccuseBeltIgnition = false;
        }
    }
    /// <summary>
    /// Key to Start (stateValue 4). It starts the engine if it is not running and warns if it
    /// already is. In both cases the key springs back through resetKey after one second, and the
    /// panel closes after two.
    /// </summary>
    public void StartNow()
    {

        // Trying the warning light first means a newly triggered fault is already lit red by the
        // wLightOn checks below.
        if (engineLightCanComeOn && !wLightOn && !clutchcontrol)
        {
            tryWarningLight();
        }

        if (k53Start)
        {
            engineJustStarted = true;
        }
        else
        {
            toAccuseBeltIgnition = true;
        }

        if (canFill && fillUP)
        {
            showGenNotice("You must not start the engine while refilling fuel!", 5);
        }

        if (gasNoEngineAccused) // fuel doors closed but engine is not switched off
        {
            gasNoEngineAccused = false;
        }


        // NGearState keeps the neutral selection as it was at the moment of starting.
        NGearState = playerVeh.NGear;

        stateValue = 4;
        previousState = ignitionState.ToString();
        if (wLightOn)
        {
            if (starprocedure || movingoff)
            {
                testFeedback();
            }


        }
        if (SeatBeltSystemOn)
        {
            SeatBeltSystem.color = Color.red;
        }

        if (wLightOn)
        {
            warningLights[warningLightIndex].color = Color.red;
        }

        // With an empty tank and fuel use on, notifyFuel picks its out-of-fuel text. The start
        // attempt below still goes ahead.
        if (playerVeh.fuelTank == 0 && playerVeh.useFuelConsumption)
        {
            notifyFuel();
        }


        if (!playerVeh.engineRunning)
        {
            playerVeh.StartEngine();
            updateUI = true;
            ignitionState = GameManager.IgnitionState.OnState;
            maxRotation = startSRot;
            isRotatingPositive = currentRotation < maxRotation;
            rotTime = true;
            Invoke("resetKey", 1);
        }
        else
        {
            Invoke("WarnStartEngineRunning", 1);
            maxRotation = startSRot;
            isRotatingPositive = currentRotation < maxRotation;
            rotTime = true;
            Invoke("resetKey", 1);
        }
        Invoke("closeIgnPanel", 2);

        ResetStopProcedureState();

    }

    void WarnStartEngineRunning()
    {
        ignitionNotes.text = "You must never turn the key to Start position while the engine is running";
    }

    public void SetVehicleHaptics(float intensity)
    {
        if (isGamePad && Gamepad.current != null)
        {
        }
        else if (Application.isMobilePlatform)
        {
        }
    }

    /// <summary>
    /// Motor speeds are zeroed whenever a gamepad is connected, whatever isGamePad says.
    /// </summary>
    public void StopVehicleHaptics()
    {
        if (Gamepad.current != null)
        {
            Gamepad.current.SetMotorSpeeds(0, 0);
        }
    }


    /// <summary>
    /// Grades each gear change once, by the RPM after the change. Nothing is graded while
    /// clutchcontrol is set or the clutch is above 0.1. lastRecordedGear is not updated then, so
    /// the change is judged when the clutch comes up. Neutral, reverse or a stationary car update
    /// the memory without grading. Upshifts must land between laboringRPM + labouringOffset and
    /// shiftUpTooLateRPM. Downshifts fail only above shiftUpTooLateRPM.
    /// </summary>
    public void MonitorGearShiftRPM()
    {
    if (playerVeh == null || clutchcontrol || playerVeh.clutchInput > 0.1f) return;
        
    int currentGear = playerVeh.currentGear;
    float currentRPM = playerVeh.engineRPM;

        // 1. Ignore when the gear has not changed
        if (currentGear == lastRecordedGear)
    return;

        // 2. Neutral is safe for any RPM
        if (playerVeh.NGear || playerVeh.direction == -1 || !isMoving)
        {
            lastRecordedGear = currentGear;
    return;
        }

        if (currentGear > lastRecordedGear) // Shifting Up
        {
            // Example: laboringRPM 1200 and offset 300 mean an upshift landing below 1500 counts
            // as too early.
            float minSafeRPMUp = laboringRPM + labouringOffset; 

            if (currentRPM < minSafeRPMUp) 
            {
                Debug.LogWarning($"[SHIFT UP - TOO EARLY] Gear {lastRecordedGear}->{currentGear} | Landing RPM: {currentRPM:F0} | Minimum Required: {minSafeRPMUp:F0}");
            showGenNotice("You changed up too early, which can labor the engine.", 1);
            }
            else if (currentRPM > shiftUpTooLateRPM) 
            {
                Debug.LogWarning($"[SHIFT UP - TOO LATE] Gear {lastRecordedGear}->{currentGear} | Landing RPM: {currentRPM:F0} | Max Allowed: {shiftUpTooLateRPM:F0}");
            showGenNotice("You changed up too late, causing unnecessary engine strain.", 1);
            }
            else // Safe RPM Shifted Up
            {
                Debug.Log($"<color=green>[SHIFT UP - PERFECT]</color> Gear {lastRecordedGear}->{currentGear} | Landing RPM: {currentRPM:F0} | Safe Zone: {minSafeRPMUp:F0} - {shiftUpTooLateRPM:F0}");
            }
        }
        else if (currentGear < lastRecordedGear)  // Shifting Down
        {
            // ONLY trigger if revving above the absolute max threshold
            if (currentRPM > shiftUpTooLateRPM) 
            {
                Debug.LogWarning($"[SHIFT DOWN - OVER REVVING] Gear {lastRecordedGear}->{currentGear} | Landing RPM: {currentRPM:F0} | Max Allowed: {shiftUpTooLateRPM:F0}");
                showGenNotice("Incorrect gear for speed. You are racing the engine!", 1);
            }
            else // Safe RPM Shifted Down
            {
                Debug.Log($"<color=green>[SHIFT DOWN - SAFE]</color> Gear {lastRecordedGear}->{currentGear} | Landing RPM: {currentRPM:F0} | Max Allowed: {shiftUpTooLateRPM:F0}");
            }
        }

        // Update tracking memory for next shift
        lastRecordedGear = currentGear;
    }
    /// <summary>
    /// Clears isLaboringCooldownActive after laboringNoticeCooldown seconds.
    /// </summary>
    IEnumerator LaboringCooldown()
    {
        yield return new WaitForSeconds(laboringNoticeCooldown);
        isLaboringCooldownActive = false;
    }

    /// <summary>
    /// Runs while isApproachingTurn is set. Braking above 0.1 must come first, and only after it
    /// does a gear change count as the downshift. Only Difficulty 2 enforces the sequence: inside
    /// an intersection or isStartEnd, outside a mini circle, with steer input above 0.5 in size.
    /// failed360 excuses one missing blind-spot check and is then cleared.
    /// </summary>
    void HandleTurningSequence()
    {
        if (!isApproachingTurn || playerVeh == null) return;

        // 1. Braking Detection
        if (!brakingPhaseOneComplete && playerVeh.brakeInput > 0.1f && !downshiftComplete)
        {
            brakingPhaseOneComplete = true;
        }

        // 2. Downshift Detection
        if (brakingPhaseOneComplete && !downshiftComplete && playerVeh.changingGear)
        {
            downshiftComplete = true;
        }

        // 3. Violation Enforcement
        if (Difficulty.value == 2)
        {
            // Only enforce mirror checks if actually in an intersection or U-turn (isStartEnd)
            if (inIntersection || isStartEnd)
            {
                // Ignore if the car is stopped while waiting to enter
                if (!inMiniCircle && Mathf.Abs(playerVeh.steerInput) > 0.5f)
                {
                    // Blind spot check for the side being steered to
                    bool correctSideChecked = (playerVeh.steerInput > 0) ? rightBlindSpotChecked : leftBlindSpotChecked;
                    if (!correctSideChecked && !failed360)
                    {
                        showGenNotice("You must check your Blind Spot before steering.", 5);
                        ResetObservationState();

                    }
                    else if (failed360)
                    {
                        failed360 = false;
                    }
                    if (playerVeh.changingGear) showGenNotice("Do not change gears while steering.",2);

                    // 2. Speed Check (900 RPM for 1st, 1200 RPM otherwise)
                    float requiredRPM = (playerVeh.currentGear == 1) ? 900f : 1200f;
                    bool rpmSafe = playerVeh.engineRPM >= requiredRPM;

                    if (!brakingPhaseOneComplete) showGenNotice("You must brake before the turn.", 2);
                    else if (!downshiftComplete && !rpmSafe && playerVeh.currentGear > 0)
                        showGenNotice("Speed too low for this gear. Downshift before turning.", 2);

                    // Reset the sequence so it doesn't spam every frame of the turn
                    ResetTurnSequence();
                }
            }
        }

        // Safety: If indicator is off and we aren't at a stop, clear the sequence
        if (!indicated && !inStopZone)
        {
            ResetTurnSequence();
        }
    }

    /// <summary>
    /// The blind-spot flags are cleared too, so every turn approach needs fresh shoulder checks.
    /// </summary>
    void ResetTurnSequence()
    {
        isApproachingTurn = false;
        brakingPhaseOneComplete = false;
        downshiftComplete = false;
        leftBlindSpotChecked = false;
        rightBlindSpotChecked = false;
    }

    /// Check options for each difficulty: Beginner, Intermediate and Advanced.
    void ApplyBeginnerChecks()
    {
        // Beginner turns every one of these checks off, including the coasting check that
        // accuseCoast depends on.
        keyToOnFirst = false;
        stopTheCarTest = false;
        rearViewBeforeStop = false;
        stationaryWhileOnGearChecking = false;
        observeHalfOrFull = false;
        useTriangles = false;
        hazardAtTouble = false;
        aiHoot = false;
        engineLightCanComeOn = false;

        fiveSecondsPB = false;

        checkOvertakeIndicate = false;
    }
    void ApplyIntermediateChecks()
    {
        // Intermediate turns on hazard use, AI hooting, the coasting check and the half or full
        // observation check. The rest stay off.
        keyToOnFirst = false;

        stopTheCarTest = false;
        useTriangles = false;
        hazardAtTouble = true;
        rearViewBeforeStop = false;
        engineLightCanComeOn = false;
        aiHoot = true;
        stationaryWhileOnGearChecking = true;
        observeHalfOrFull = true;

        fiveSecondsPB = false;
        checkOvertakeIndicate = false;
    }

    void ApplyAdvancedChecks()
    {
        // Advanced turns every check on. useTriangles is set only for huge vehicles; otherwise it
        // keeps its earlier value.
        checkOvertakeIndicate = true;
        engineLightCanComeOn = true;
        keyToOnFirst = true;

        stopTheCarTest = true;
        rearViewBeforeStop = true;
        stationaryWhileOnGearChecking = true;
        observeHalfOrFull = true;
        if (isHuge)
        {
            useTriangles = true;
        }

        aiHoot = true;

        hazardAtTouble = true;

        fiveSecondsPB = true;
    }

    void accuseWaitTurnFourWays(int index)
    {
        // Index 0 means it was the player's turn. The index is 0-based, so the queue place shown is one higher.
        if (index > 0)
        {
            showGenNotice("You please need to wait your turn in a four ways stop intersection - you were number " + (index + 1).ToString());
        }
    }
    /// <summary>
    /// Puts the belt back off. The slider shows only for a non-wheel setup in mode 1. beltChecked
    /// becomes false, so checkBelt and NoSeatBeltBeforeIgnition report again until the belt is
    /// fastened.
    /// </summary>
    public void resetSBelt()
    {
        if (!physicalSteeringWheel && mode == 1) // Hide in Arcade Mode, show only for Standard (Keyboard/Touch)
            beltSlider.gameObject.SetActive(true);
        else
            beltSlider.gameObject.SetActive(false);


        beltSlider.value = retractValue;

        beltSlider.interactable = true;
        beltChecked = false;
        // With the key at On or beyond (stateValue 3 or more), the lamp is lit red.
        // SeatBeltSystemOn stays true while the belt is off, which lets the key-state methods light
        // the lamp and clear it as the key turns.
        SeatBeltSystem.color = (stateValue >= 3) ? Color.red : offWLight;
        SeatBeltSystemOn = true;
        if (PCcontrols)
        {
            pcbeltup = false;
        }
    }

    /// <summary>
    /// The check click plays only until the observation is complete.
    /// </summary>
    void showEye()
    {
        if (!Observed)
        {
            audioSource.clip = checkedClick;
            audioSource.Play();

        }
    }

    /// <summary>
    /// Recomputed on every call. isThreePoint needs the car moving, a lane reference and overtaking
    /// not allowed. isFivePoint is true whenever the car is stationary.
    /// </summary>
    void UpdateObservationStateFlags()
    {
        if (isMoving && laneTrans != null && !canOverTake)
        {
            isThreePoint = true;
        }
        else
        {
            isThreePoint = false;
        }

        if (!isMoving)
        {
            isFivePoint = true;

        }
        else
        {
            isFivePoint = false;
        }
    }
    void CheckObservationComplete()
    {
        // Observed latches only when checkedSideCount is exactly 2. A count of 3 never sets it.
        // resetAfterGameOver clears it again.
        if (checkedSideCount == 2 && !Observed) Observed = true;
    }

    /// <summary>
    /// Does nothing while manualCancelSig is set. Otherwise it turns the indicators off and centres
    /// the switch: scroll value 0.5 and the middle sprite. canMonitor3pointTurnSequence is enabled
    /// only when a signal had actually been given.
    /// </summary>
    public void cancelSignal()
    {
        if (!manualCancelSig)
        {
            playerVeh.indicatorsOn = RCC_CarControllerV3.IndicatorsOn.Off;
            canCancelSignal = false;
            theSwitch.sprite = middleSprite;
            indiScroll.value = 0.5f;
            if (!gameEnded || rescueTime)

            {
                audioSource.clip = turnOff;
                audioSource.Play();
            }
            if (indicated)
            {
                indicated = false;
                canMonitor3pointTurnSequence = true;
            }
            if (failedToAutoCancelIndicator) failedToAutoCancelIndicator = false;
        }
    }
    void accuseCoast()
    {
        // Off at Beginner difficulty, because ApplyBeginnerChecks clears
        // stationaryWhileOnGearChecking.
        if (stationaryWhileOnGearChecking)
        {
            showGenNotice("You should avoid unjustified coasting of the clutch", 3);
            accusedCoast = true;
        }
    }

    public void checkBelt()
    {
        if (!beltChecked)
        {
            showGenNotice("You please need to have the seatbelt on when driving forward on the public road!");
        }
    }

    void notifyFuel()
    {
        // Only in mode 1 and away from a refill point. A tank above 0 gets the low-fuel text; an
        // empty tank gets the towing text.
        if (mode==1 && !canFill)
        {
            string message = (playerVeh.fuelTank > 0) ? "Note: Your fuel is running low - refill at the yellow map marker." : "Note: Your vehicle is out of fuel - call for towing help to the gas station.";
            showGenNoticeFree(message);
        }
    }
    public void greatTimes()
    {
        showGenNoticeFree("Nicely parked! Proceed to the next spot.");
    }

    ///<summary>Sets the PlayerPrefs for mobile control value 
    ///which stores the index of the selected control type and calls SetMobileController from RCC_Demo.cs passing the index</summary>
    public void switchMobileControl()
    {
        if (rccdemo != null)
        {
            // The dropdown index is saved under "mobcon" before it is applied, so the choice
            // persists between sessions.
            int index = mddown.value;
            PlayerPrefs.SetInt("mobcon", index);
            rccdemo.SetMobileController(index);
        }
        else
        {
            Debug.LogWarning("RCC_Demo reference is not set in GameManager. Cannot switch mobile controls.");
        }
    }

    public void damegeIsZero()
    {
        showGenNoticeFree("Note:Your vehicle does not appear to require service.");
    }

    /// <summary>
    /// The repair is applied once per fixedNow. It deducts repairFee from score, zeroes damage and
    /// its slider, clears the warning light and miniFix, and sets the key to On through
    /// OnStateAfterFix. repairBtn is disabled even when the car was already fixed.
    /// </summary>
    void repairMe()
    {
        if (!fixedNow)
        {
            playerVeh.Repair();
            score -= repairFee;
            damage = 0f;
            damageSlider.value = damage;
            handleScore();
            if (wLightOn)
            {
                wLightOn = false;
                clearWarningLight();
            }
            if (miniFix.enabled)
            {
                miniFix.enabled = false;
            }
            beenToGas = true;
            OnStateAfterFix();
            fixedNow = true;
            isMalfunctioning = false;
            malfunctionInt = 0;
        }
        repairBtn.enabled = false;
    }
    void accuseLane()
    {
        // A negative dot product means the car faces more than 90 degrees away from the lane
        // direction. Driving straight against it gives -1.
        if (Vector3.Dot(playerTransform.forward, laneTrans.forward) < 0)
        {
            showGenNotice("You need to keep left on a two-way roadway!");
            accusedStrandle = true;
        }
    }
    public void stopBeforeLine()
    {
        showGenNotice("You need to come to a full stop before the stop line!");
    }
    void accuseStartGear()
    {
        // Reported once until canCheckStartGear is set again.
        if (canCheckStartGear)
        {
            showGenNotice("Always select gear 1 to take off from a stationary position!",1);
            canCheckStartGear = false;
        }
    }

    public void accuseHumpGear()
    {
        // Silent at Difficulty 0. Near a level crossing, the tracks message replaces the
        // speed-hump one.
        if (Difficulty.value > 0)
        {

            if (playerNearlevelCrossing)
            {
                showGenNotice("You should be on gear 2 at most when going over train tracks!", 5);
            }
            else
                showGenNotice("You should be on gear 2 at most when going over a speed hump!", 5);
        }
    }
    public void accuseHumpSpeed()
    {
        if (Difficulty.value > 0)
        {
            showGenNotice("Too fast speed for going over a speed hump. Keep below 25 km/h at best!", 5);

        }
    }

    /// <summary>
    /// Checked every frame. A roll counts when the car moves against its selected direction faster
    /// than 0.1 along its forward axis. In neutral without the parking brake, either way counts.
    /// The roll must last maxRollbackTime without a break, because any frame without it resets the
    /// timer. For example, with maxRollbackTime 1 that is 50 frames at 0.02 s.
    /// </summary>
    private void CheckForRollBack()
    {
        // This return comes before the timer reset, so time already gathered is kept while
        // clutchcontrol is set.
        if (clutchcontrol) return; 
        if (playerVeh == null || gameEnded || !playerVeh.engineRunning || rollAccused)
        {
            currentRollbackTime = 0f;
            return;
        }

        // 1. Calculate movement relative to the car's facing direction
        float forwardRelativeVelocity = Vector3.Dot(playerTransform.forward, playerVeh.Rigid.linearVelocity);

        // 2. Determine if the car is actually rolling "the wrong way" for its gear
        bool isRollingBack = false;
        float movementThreshold = 0.1f; // Sensitivity: how fast it must move before we care

        if (playerVeh.direction == 1 && forwardRelativeVelocity < -movementThreshold)
        {
            isRollingBack = true; // Rolling backward while in Drive
        }
        else if (playerVeh.direction == -1 && forwardRelativeVelocity > movementThreshold)
        {
            isRollingBack = true; // Rolling forward while in Reverse
        }
        else if (playerVeh.direction == 0 && Mathf.Abs(forwardRelativeVelocity) > movementThreshold && !playerVeh.pbrakeon)
        {
            isRollingBack = true; // Rolling in Neutral without the parking brake
        }

        // 3. The Integration Timer
        if (isRollingBack)
        {
            currentRollbackTime += Time.deltaTime;

            if (currentRollbackTime >= maxRollbackTime)
            {
                // Tailor the message based on direction
                string msg = (forwardRelativeVelocity > movementThreshold) ? "You rolled forward!" : "You rolled backwards!";

                // In mode 2 with inclinestart, a roll fails the test at once. Elsewhere,
                // rollAccused latches after one notice and stops further checks.
                if (mode == 2 && inclinestart)
                {
                    subTextPanel.text = msg;
                    testFailed();
                }
                else
                {
                    showGenNotice(msg,240);
                    subTextPanel.text = msg;
                    rollAccused = true;
                }
                currentRollbackTime = 0f;
            }
        }
        else
        {
            currentRollbackTime = 0f;
        }
    }
}
