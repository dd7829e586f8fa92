/*
 * Places the player and AI traffic, ends a drive with a score, and turns input events into game
 * actions. Start spots are drawn at random from a list chosen by vehicle size, and the chosen spot
 * is taken out of arriveSpots. AI cars and pedestrians are instantiated up front into pools, and
 * SpawnOnComingTrafficNow later moves pooled cars onto spawn points, using up both lists as it
 * goes. arrivedNow stops the car and sets its damping to 10, a value that RescueTimeFalse checks
 * for before it restores low damping. The vehicle actions menu enables its buttons on the same
 * conditions that its MenuAction_ handlers check again when clicked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Cinemachine;
using TMPro;
using RCC;
using TrafficSimulation;
using UnityEngine.EventSystems;
using System.Linq;
using static VehicleFX.WheelEffectsManager;
using UnityEngine.InputSystem;
using UnityEngine.Audio;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Sets every image in warningLights to the offWLight colour, so no warning shows as lit; an
    /// empty list leaves nothing to change.
    /// </summary>
    void clearWarningLight()
    {
        // Iterate through each warning light
        foreach (Image wLight in warningLights)
        {
            // Reset the color to a non-glowing state
            wLight.color = offWLight;
        }
    }

    void resetPlayerPos()
    {
        

        // Testing mode and a switched-off random-start toggle both use the fixed testSPspot;
        // otherwise a random spot is drawn from startposi2 for huge or trailer vehicles and from
        // startposi for the rest.
        if (testing || RandomStartSpotToggler.isOn == false)
        {
            currentStartSpot = testSPspot;
        }

        else
        {
            if (isHuge || hasTrailer)
            {
                // Large vehicles draw a new spot only while code14SavedValue is 0; for any other
                // value currentStartSpot keeps whatever it already held.
                if(code14SavedValue == 0)
                {
                    // The int overload of Random.Range excludes its upper bound, so dest falls in
                    // 0..Count-1; with an empty list Range returns 0 and the indexing throws.
                    dest = UnityEngine.Random.Range(0, startposi2.Count);
                    currentStartSpot = startposi2[dest];
                }

            }

            else
            {
                dest = UnityEngine.Random.Range(0, startposi.Count);


                currentStartSpot = startposi[dest];
            }
            
        }

        UnityEngine.Random.Range(1, 3);

        if (!testing)
        {
            // Outside testing, the start spot is removed from arriveSpots, so a later pick from
            // that list can't land on the spot the drive began at.
            if (arriveSpots.Contains(currentStartSpot))
            {
                arriveSpots.Remove(currentStartSpot);
            }
        }
        

    }

    public void hideAllOthers()
    {
        // Only non-huge vehicles hide the startposi markers; for huge vehicles neither this method
        // nor showAllOthers changes anything, and startposi2 is not toggled here.
        if (!isHuge)
        {
            foreach (Transform spot in startposi)
            {
                spot.gameObject.SetActive(false);
            }

        }
    }

    public void warnPlayerOfObstruction()
    {
        showGenNotice("You please need to stop before the pedestrian crossing", 1);
    }

    public void showAllOthers()
    {
        // Reverses hideAllOthers under the same non-huge condition by reactivating every startposi
        // marker.
        if (!isHuge)
        {
            foreach (Transform spot in startposi)
            {
                spot.gameObject.SetActive(true);
            }
        }

    }

    void instantiateLightAICars()
    {

        // Fills the AIcars pool with numberOfAIcarsSlider.maxValue cars, so the pool is sized for
        // the slider's maximum rather than its current value. Each car is a random prefab from
        // prefabCars, created at that prefab's own position and rotation. SpawnOnComingTrafficNow
        // takes cars from the front of this list.
        for (int i = 0; i < numberOfAIcarsSlider.maxValue; i++)
        {
            int prefabIndex = UnityEngine.Random.Range(0, prefabCars.Count);
            GameObject AIobj = Instantiate(prefabCars[prefabIndex], prefabCars[prefabIndex].transform.position, prefabCars[prefabIndex].transform.rotation);
            AIcars.Add(AIobj);
        }
    }

    void instantiatePeds()
    {
        // Creates townPedestriansMax pedestrians from random entries of pedestrianPrefabs, each at
        // its prefab's stored pose, and collects them in hiddenPeds.
        for (int i = 0; i < townPedestriansMax; i++)
        {
            int prefabIndex = UnityEngine.Random.Range(0, pedestrianPrefabs.Count);
            GameObject pedObj = Instantiate(pedestrianPrefabs[prefabIndex], pedestrianPrefabs[prefabIndex].transform.position, pedestrianPrefabs[prefabIndex].transform.rotation);
            hiddenPeds.Add(pedObj);
        }
    }

    void instantiateHeavyAICars()
    {

        // Creates exactly 10 heavy vehicles, each a random prefab from prefabsHeavyMotor, into
        // HeavyAIcarsList.
        for (int i = 0; i < 10; i++)
        {
            int prefabIndex = UnityEngine.Random.Range(0, prefabsHeavyMotor.Count);
            GameObject AIobj = Instantiate(prefabsHeavyMotor[prefabIndex], prefabsHeavyMotor[prefabIndex].transform.position, prefabsHeavyMotor[prefabIndex].transform.rotation);
            HeavyAIcarsList.Add(AIobj);
        }
    }

    void resetRescue()
    {
        // Clears a pending rescue offer and hides doneBtn with it; with no offer active nothing
        // changes.
        if (canRescue)
        {
            canRescue = false;
            doneBtn.SetActive(false);

        }
    }

    void resetPlayerDrive()
    {

        // X and Z come from the start spot but the height comes from myYpos.y, so the car is
        // placed at a known height whatever the marker's Y is.
        playerVeh.rigid.position = new Vector3(currentStartSpot.position.x, myYpos.y, currentStartSpot.position.z);
        playerVeh.rigid.rotation = currentStartSpot.rotation;

        // The parking brake is set both as the pbrakeon flag and as full handbrakeInput 1.
        playerVeh.pbrakeon = true;
        playerVeh.handbrakeInput = 1;

        if (!RCC_SceneManager.Instance.activePlayerVehicle)
        {
            // Invoke calls resetFPS by name after 0.2 s, so the string must match the method name
            // exactly.
            Invoke("resetFPS", 0.2f);
        }

    }

    void turnKeyUp()
    {

        // The turnKey clip plays only when this audio source is idle and the drive is neither
        // ended nor in rescue, so it never cuts off another clip on the same source.
        if (!audioSource.isPlaying && !gameEnded && !rescueTime)
        {
            audioSource.clip = turnKey;
            audioSource.Play();
        }

    }

    void HideUnneeded()
    {

        // Ordinary yard tests hide every object in unneededForYard; the moving-off test hides only
        // the penalty counter text instead.
        if (!movingoff)
        {
            foreach (GameObject obj in unneededForYard)
            {
                obj.SetActive(false);
            }
        }
        else
        {
            accCountText.gameObject.SetActive(false);
        }

    }

    void yardTest()
    {
        // HideUnneeded runs 0.2 s later, after the NeededForYard objects below have already been
        // switched on in this call.
        Invoke("HideUnneeded", 0.2f);
        mode = 2;
        if (!clutchcontrol)
        {
            // Yard tests run at difficulty 2 unless clutch control is active; the fuel tank is
            // then filled to capacity.
            Difficulty.value = 2;
        }
        playerVeh.fuelTank = playerVeh.fuelTankCapacity;
        // Outside moving off the seat belt counts as already checked and its light is off; in
        // moving off the belt is reset so the player has to fasten it.
        if (!movingoff)
        {
            beltChecked = true;
            SeatBeltSystem.color = offWLight;
            SeatBeltSystemOn = false;

        }
        else
        {
            resetSBelt();
            // With stateValue 3 or higher the belt light turns red at once; below 3 the system is
            // marked on and the light stays off.
            if(stateValue >= 3)
            {
                SeatBeltSystem.color = Color.red;
            }
            else
            {
                SeatBeltSystemOn = true;
                SeatBeltSystem.color = offWLight;
            }


            HazardObj.SetActive(true);
        }


        foreach (GameObject obj in NeededForYard)
        {
            obj.SetActive(true);
        }

        if (!RCC_SceneManager.Instance.activePlayerVehicle)
        {
            Invoke("resetFPS", 0.2f);
        }

    }

    void notifyTrial()
    {
        // With no demo time left, tempsub is stored as 1; otherwise the remaining whole minutes
        // are shown.
        if (tempsubTime <= 0)
        {
            PlayerPrefs.SetInt("tempsub", 1);

        }
        else
        {
            // The cast applies before the division, so 125.7 seconds becomes 125 / 60 = 2 minutes.
            int tempsubValue = (int)tempsubTime / 60;

            showGenNoticeFree("You have " + tempsubValue + " demo minutes left");
        }

    }

    void notifyTrialFirstUse()
    {

        // Shows the same minutes notice as notifyTrial but skips the expiry check; for example 59
        // seconds shows 0 minutes.
        int tempsubValue = (int)tempsubTime / 60;

        showGenNoticeFree("You have " + tempsubValue + " demo minutes left");

    }

    void HideUnneededPC()
    {

        // Deactivates every object in unneededForPC.
        foreach (GameObject obj in unneededForPC)
        {
            obj.SetActive(false);
        }

    }

    void PositionWithinBounds(Rigidbody rigidbodyToMove, BoxCollider boundsCollider)
    {
        // Logs an error and returns without moving anything when either argument is null.
        if (rigidbodyToMove == null || boundsCollider == null)
        {
            Debug.LogError("Rigidbody or BoxCollider is null.");
            return;
        }

        // Collider.bounds is the world-space axis-aligned box, so for a rotated BoxCollider the
        // clamping region is larger than the box itself.
        Bounds bounds = boundsCollider.bounds;
        Vector3 currentPos = rigidbodyToMove.position;

        // Clamp each axis inside the collider's bounds
        float clampedX = Mathf.Clamp(currentPos.x, bounds.min.x, bounds.max.x);
        float clampedY = Mathf.Clamp(currentPos.y, bounds.min.y, bounds.max.y);
        float clampedZ = Mathf.Clamp(currentPos.z, bounds.min.z, bounds.max.z);

        // A point already inside is unchanged; for example x = 12 with bounds 0..10 becomes 10
        // while y and z stay put.
        rigidbodyToMove.position = new Vector3(clampedX, clampedY, clampedZ);
    }

    void RescueTimeFalse()
    {
        // Ends rescue time and clears the start indicator check.
        rescueTime = false;
        startIndiChecked = false;

        // Damping values other than 10 are left as they are.
        if (playerVeh.rigid.linearDamping == 10f)
        {
            playerVeh.rigid.linearDamping = 0.01f;
        }
    }

    void PerformAICheck()
    {
        Vector3 rayOrigin;
        Vector3 rayDirection;

        // The ray starts from raycastOrigin when it is set, and from this object's own transform
        // otherwise.
        if (raycastOrigin != null)
        {
            rayOrigin = raycastOrigin.position;
            rayDirection = raycastOrigin.forward;
        }
        else
        {
            Debug.LogWarning("Raycast Origin is not set. The ray may be blocked by the player's own collider.");
            rayOrigin = transform.position;
            rayDirection = transform.forward;
        }

        // The cyan debug ray stays visible in the Scene view for 2 s.
        Debug.DrawRay(rayOrigin, rayDirection * raycastDistance, Color.cyan, 2f);

        RaycastHit hit;

        // Only the first collider hit on aiVehicleLayer within raycastDistance is examined.
        if (Physics.Raycast(rayOrigin, rayDirection, out hit, raycastDistance, aiVehicleLayer))
        {
            // TryGetComponent looks only at the hit collider's own GameObject, so a VehicleAI on a
            // parent object is not found and the hit is logged instead.
            if (hit.collider.TryGetComponent<TrafficSimulation.VehicleAI>(out var aiVehicleScript))
            {

                // mySpawnInfo holds the text that SpawnOnComingTrafficNow writes, naming the spawn
                // point the car came from.
                showGenNoticeFree(aiVehicleScript.mySpawnInfo);
            }
            else
            {
                Debug.Log($"Ray hit '{hit.collider.gameObject.name}', but it has no VehicleAI script.");
            }
        }
        else
        {
            Debug.Log("No AI vehicle detected in front.");
        }
    }


    void showSubAd()
    {
        // No ad is shown with huaweiLite or PC controls.
        if (huaweiLite || PCcontrols)
        {
            return;
        }

        // One random ad from ads is switched on and its own timer text and close button are used
        // for the countdown.
        int adChosen = UnityEngine.Random.Range(0, ads.Count);

        ads[adChosen].SetActive(true);

        adScript ourAdScript = ads[adChosen].GetComponent<adScript>();

        adTimeText = ourAdScript.timerText;
        closeButton = ourAdScript.closeButton;


        // The countdown starts at adTimeMin with closing blocked and the close button hidden.
        adTime = adTimeMin;
        cantClose = true;
        closeButton.SetActive(false);

        // fpsCanvas drops to sorting order 0; closeIgnPanel and closing the options panel set it
        // back to 1.
        fpsCanvas.sortingOrder = 0;
    }

    void arrivedNow()
    {
        SetCursorForUI();

        if (!subscribed && monthlySub)
        {
            UnityEngine.Random.Range(1, 4);
        }

        // Determine award and display arrival panel
        if (mode == 2)
        {
            if (clutchcontrol)
            {
                arrivedPanelClutchC.SetActive(true);

                // Select the first button inside this panel
                Button _clutchButton = arrivedPanelClutchC.GetComponentInChildren<Button>(false);
                if (_clutchButton != null && EventSystem.current != null)
                {
                    EventSystem.current.SetSelectedGameObject(_clutchButton.gameObject);
                }

            }

            else
            {
                arrivedYardPanel.SetActive(true);

                // Select the first button inside the pause menu panel
                Button _pauseMenuButton = PauseMenuPanel.GetComponentInChildren<Button>(false);
                if (_pauseMenuButton != null && EventSystem.current != null)
                {
                    EventSystem.current.SetSelectedGameObject(_pauseMenuButton.gameObject);
                }

            }
        }

        else
        {
            arrivedPanel.SetActive(true);

            // Select the first button inside this panel
            Button _arrivedButton = arrivedPanel.GetComponentInChildren<Button>(false);
            if (_arrivedButton != null && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(_arrivedButton.gameObject);
            }

        }

        // Closes the ignition panel if present, turns off the indicators and clears the pending
        // auto-cancel flag.
        if (ignitionPanel != null)
        {
            ignitionPanel.SetActive(false);
        }


        playerVeh.indicatorsOn = RCC_CarControllerV3.IndicatorsOn.Off;

        if (failedToAutoCancelIndicator)
        {
            failedToAutoCancelIndicator = false;
        }

        // The start marker is hidden, since the drive it belonged to is over.
        if (currentStartSpot != null)
        {
            currentStartSpot.gameObject.SetActive(false);
        }


        // Velocity is zeroed before the damping is raised, so the car stops at once instead of
        // coasting down.
        playerVeh.rigid.linearVelocity = Vector3.zero;
        // Damping is set to 10 so the car stays pinned after arrival;
        // RescueTimeFalse looks for this exact value and only then restores normal damping.
        playerVeh.rigid.linearDamping = 10f;

        gameEnded = true;
        // Arrival points are distToDest divided by 3 and truncated, so 100 gives 33.
        int arrival = (int)(distToDest / 3);
        // A drive with no penalties (accCount 0) earns a bonus by difficulty: 50 at 0, 150 at 1,
        // and 250 at any other value. For example, distToDest 300 on difficulty 1 adds 100 + 150 =
        // 250 to score.
        if (accCount == 0)
        {
            int penaltyBonus = Difficulty.value == 0 ? 50 : (Difficulty.value == 1 ? 150 : 250);
            score = score + arrival + penaltyBonus;
            arriveAwardText.text = string.Format("{0}", arrival);
            bonusText.text = string.Format(" + {0} 'no penalty' bonus!", penaltyBonus);
            bonusText.enabled = true;
        }
        else
        {
            score = score + arrival;
            arriveAwardText.text = arrival.ToString();
        }

        // handleScore runs only after score has been updated above.
        handleScore();


    }

    void Restart()
    {

        levelChanger.Restart();

    }

    void chooseYardTest()
    {
        // The stored test index decides which yard test starts and loads its time limit into
        // timerCount; a missing key reads as 0, which gives alley docking. Index 99 starts clutch
        // control without setting a time, and any other value starts no test.
        int test = PlayerPrefs.GetInt("test");
        if (test == 0)
        {
            AlleyDocking();
            timerCount = alleydockTime;

        }
        else if (test == 1)
        {
            ParallelParking();
            timerCount = parallelTime;
        }
        else if (test == 2)
        {
            ThreePointTurn();
            timerCount = turninroadTime;
        }
        else if (test == 3)
        {
            InclineStarting();
            timerCount = inclinestartTime;
        }
        else if (test == 4)
        {
            reverseInStraightLine();
            timerCount = reversestraightTime;
        }
        else if (test == 5)
        {
            preTripInspection();
            timerCount = preTripTime;
        }
        else if (test == 6)
        {
            MovingOff();
            timerCount = movingOffTime;
        }
        else if (test == 7)
        {
            StartProcedure();
            timerCount = startOffTime;
        }
        else if (test == 99)
        {
            ClutchControl();
        }

        // The timer text is shown unless clutch control or isSynoro is active.
        if (!clutchcontrol)
        {
            if (!isSynoro)
            {
                timerText.gameObject.SetActive(true);
            }
           
        }

        // With the yard timer preference off, timerCount is set to 5400 seconds, which is 90
        // minutes in the format DisplayTime uses, and the timer text is hidden.
        useYardTimer = PlayerPrefs.GetInt("useyardtime") == 1;

        if (!useYardTimer)
        {
            timerCount = 5400;
            timerText.gameObject.SetActive(false);
        }
    }

    void onStateDash()
    {
        ignitionState = IgnitionState.OnState;
    }

    void turnOfblindSpotChecked()
    {
        blindSpotChecked = false;
    }

    void resetKey()
    {
        // Points the key back at the On rotation; the direction flag is true when the current
        // rotation is below onSRot, and rotTime marks that a rotation is due.
        maxRotation = onSRot;
        isRotatingPositive = currentRotation < maxRotation;
        rotTime = true;
    }

    public void SaveShiftArrowsPreference()
    {
        if (ShiftArrowsToggler == null) { return; }

        showShiftArrows = ShiftArrowsToggler.isOn;
        int valueToSave = showShiftArrows ? 1 : 0;
        // The toggle is stored as 1 or 0, and PlayerPrefs.Save writes it to disk now rather than
        // when the application quits.
        PlayerPrefs.SetInt(ShiftArrowsKey, valueToSave);
        PlayerPrefs.Save(); // Ensure it's saved immediately
        Debug.Log("Shift Arrows Visibility Saved: " + showShiftArrows);
    }

    private void LoadShiftArrowsPreference()
    {
        int savedValue = PlayerPrefs.GetInt(ShiftArrowsKey, 1); // Default to 1 (visible)
        // Any stored value other than 1 hides the arrows.
        showShiftArrows = (savedValue == 1);

        if (ShiftArrowsToggler != null)
        {
            ShiftArrowsToggler.isOn = showShiftArrows; // Update UI to match saved/default
        }
    }

    // Shift RPM marks
    void HandleVehicleShiftRPMMarks()
    {
        // Player vehicle reference check & clutch logic
        if (playerVeh == null || (!playerVeh.UseAutomaticClutch && playerVeh.clutchInput > 0.1f))
        {
            // With no vehicle, or a manual clutch pressed past 0.1, both arrows are switched off
            // and nothing else is evaluated.
            if (shiftUpArrow.enabled) shiftUpArrow.enabled = false;
            if (shiftDownArrow.enabled) shiftDownArrow.enabled = false;
            return;
        }

        // Cooldown check
        if (shiftCooldownTimer > 0f)
        {
            // While shiftCooldownTimer is above zero no advice is shown.
            shiftUpArrow.enabled = false;
            shiftDownArrow.enabled = false;
            return;
        }

        // Cornering check
        bool isEffectivelyCorning = inIntersection && Mathf.Abs(playerVeh.steerInput) > 0.2f; // Cornering threshold

        // RPM settings
        float vehicleMaxRPM = playerVeh.maxEngineRPM;
        // Both thresholds are raised by 5% of max RPM. Example: maxEngineRPM 6000 adds 300, so
        // with shiftUpTooEarlyRPM 2500 the up arrow needs more than 2800 rpm.
        float vehicleRevLimit = vehicleMaxRPM * 0.05f; // 5% rev limit
        float shiftUpRPMWithRevLimit = shiftUpTooEarlyRPM + vehicleRevLimit;
        float laboringRPMWithRevLimit = laboringRPM + vehicleRevLimit;

        // Shift up logic
        if (playerVeh.engineRPM > shiftUpRPMWithRevLimit && isMoving && !isEffectivelyCorning && !gameEnded && playerVeh.currentGear < playerVeh.totalGears - 1)
        {
            // The up arrow also needs a gear below the top one (currentGear < totalGears - 1),
            // movement, no cornering in an intersection and an unfinished drive; each arrow is
            // written only when its state actually changes.
            if (!shiftUpArrow.enabled)
                shiftUpArrow.enabled = true;
        }
        else
        {
            if (shiftUpArrow.enabled)
                shiftUpArrow.enabled = false;
        }

        // Shift down logic
        if (playerVeh.engineRPM < laboringRPMWithRevLimit && playerVeh.currentGear > 1 && isMoving && !isEffectivelyCorning)
        {
            // The down arrow needs a gear above 1, so gears 0 and 1 never show it, and unlike the
            // up arrow it does not check gameEnded.
            if (!shiftDownArrow.enabled)
                shiftDownArrow.enabled = true;
        }
        else
        {
            if (shiftDownArrow.enabled)
                shiftDownArrow.enabled = false;
        }
    }

    void closeIgnPanel()
    {
        // An already closed panel returns at once, so the checks below run only once per real
        // close.
        if (!ignitionPanel.activeSelf)
        {
            return;
        }
        ignitionPanel.SetActive(false);
        // The seat belt check is skipped on the very first start and while a reset is in progress.
        if (!gameJustStarted && !isResetting)
        {
            NoSeatBeltBeforeIgnition();
        }
        

        ignitionNotes.text = "";
        // These starting-procedure notices apply only in K53 start mode 1.
        if (k53Start && mode == 1)
        {

            // On difficulty 2, reaching stateValue 4 when the previous close was not at 3 gives
            // the 'On first' notice once, and turnedOnOnly stops it from repeating.
            if (lastStateValue != 3 && stateValue == 4 && Difficulty.value == 2 && !turnedOnOnly)
            {
                showGenNotice("You should turn the key to 'On' first - then check gauges and warning lights for mulfunctions!", 1);
                turnedOnOnly = true;
            }

            // At stateValue 4 on difficulty 1 or higher with NGearState false, a just-started
            // engine gets a gear notice and ResetStopProcedureState runs whether or not the notice
            // was shown; in every other case NGearState is cleared.
            if (stateValue == 4 && Difficulty.value >= 1 && NGearState == false)
            {
                // Automatic gearboxes accept park or neutral; manual ones are told to use neutral.
                if (playerVeh.AutomaticGear)
                {
                    if (parkEngaged == false && engineJustStarted)
                    {
                        showGenNotice("Be sure to select neutral or park gear before starting the engine", 1);
                        
                    }

                }
                else
                {
                    if (engineJustStarted)
                    {
                        showGenNotice("Be sure to selected neutral gear before starting the engine", 1);
                    }
                    

                }

                ResetStopProcedureState();
            }

            else
            {
                NGearState = false;

            }

            // Stores this close's state so the next close can tell whether 3 came before 4.
            lastStateValue = stateValue;
        }

        fpsCanvas.sortingOrder = 1;

    }

    IEnumerator EmergencyStopCheckCoroutine()
    {
        // Waits 5 s after EmergencyStop's prompt, then checks in order: still moving, parking
        // brake off, and on a manual gearbox not in neutral. The first failing check shows its
        // notice, and praise shows only when all three pass.
        yield return new WaitForSeconds(5f);
        if (isMoving)
        {
            showGenNotice("You did not manage to stop in time!", 5);

        }
        else
        {
            if (playerVeh.pbrakeon == false)
            {
                showGenNotice("You did not secure the vehicle by applying the parking brake", 2);

            }
            else
            {
                if (autoTranny.isOn == false && !playerVeh.NGear)
                {
                    showGenNotice("You should have the neutral seleted by this time!", 1);
                }
                else
                {
                    showGenNoticeFree("Great! You may continue on your journey again");
                }

            }

        }
    }


    void DisplayTime(float timeToDisplay)
    {
        // One second is taken off before formatting and the result is clamped at 0. Example: 125.4
        // becomes 124.4 and shows as 02:04.
        timeToDisplay = timeToDisplay - 1;
        if (timeToDisplay < 0)
        {
            timeToDisplay = 0;
        }

        float minutes = Mathf.FloorToInt(timeToDisplay / 60);
        float seconds = Mathf.FloorToInt(timeToDisplay % 60);

        timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    IEnumerator ResetWithSafety(Transform targetSpot)
    {
        // isResetting stays true for the 0.5 s settle time; closeIgnPanel reads it to skip its
        // seat belt check. This method must be started with StartCoroutine.
        isResetting = true;

        // Hard reset
        playerVeh.rigid.position = targetSpot.position;
        playerVeh.rigid.rotation = targetSpot.rotation;
        // Clearing both linear and angular velocity stops the car from carrying its old motion
        // into the new pose.
        playerVeh.rigid.linearVelocity = Vector3.zero;
        playerVeh.rigid.angularVelocity = Vector3.zero;

        // Wait a bit so physics can settle
        yield return new WaitForSeconds(0.5f);

        isResetting = false;
    }

    void EmergencyStop()
    {
        // Emergency stops happen only on difficulty 2.
        if (Difficulty.value != 2)
        {
            return;
        }

        // The prompt needs laneTrans set and a speed strictly between 20 and 40; this method never
        // clears emergencyStopped, so it fires at most once per run of this code.
        if (laneTrans != null && playerVeh.speed > 20 && playerVeh.speed < 40 && !emergencyStopped)
        {
            emergencyStopped = true;
            showGenNoticeFree("Safely stop the vehicle at once!");
            // Start the coroutine to delay the check for 5 seconds
            StartCoroutine(EmergencyStopCheckCoroutine());
        }
    }

    public void CheckForExcessiveWheelSpin()
    {
        // Wheel spin counts when speed, throttle and traction RPM all pass their thresholds
        // together; the flag stops the notice from repeating.
        if (playerVeh == null || wheelSpinFailureLogged) return; // No vehicle or already logged this start

        bool veryLowSpeed = playerVeh.speed < spinSpeedThreshold;
        bool highThrottle = playerVeh.throttleInput > spinThrottleThreshold;
        bool highRpm = playerVeh.tractionRPM > spinRpmThreshold;

        if (veryLowSpeed && highThrottle && highRpm)
        {
            showGenNotice("Failed to move off smoothly fromstationary position!", 1);
            wheelSpinFailureLogged = true; // Ensure it's logged only once per attempt

        }

        // Reset the flag if the vehicle starts moving significantly
        if (playerVeh.speed > spinSpeedThreshold + 5f) // Use slightly higher speed to reset to avoid flickering
        {
            wheelSpinFailureLogged = false;
        }
    }

    void SpawnOnComingTrafficNow()
    {
        // Runs only while traffic is toggled on and both the spawn points and the car pool are
        // non-empty.
        if (trafficToggle.isOn && carsAIsps.Count > 0 && AIcars.Count > 0)
        {
            // Each pass removes the chosen point and the first pooled car, so no point is used
            // twice. The method calls itself until either list runs out; for example 5 points and
            // 3 cars place 3 cars and leave 2 points.
            int spawnIndex = UnityEngine.Random.Range(0, carsAIsps.Count);
            Transform spawn = carsAIsps[spawnIndex];
            carsAIsps.Remove(spawn);
            GameObject AIobj = AIcars[0];
            // The car keeps its own Y and takes only X and Z from the spawn point.
            AIobj.transform.position = new Vector3(spawn.position.x, AIobj.transform.position.y, spawn.position.z);
            AIobj.transform.rotation = spawn.rotation;
            AIcars.Remove(AIobj);
            spawnedAICars.Add(AIobj);
            AIobj.SetActive(true);
            // The spawn point's name is recorded for PerformAICheck to show.
            AIobj.GetComponent<VehicleAI>().mySpawnInfo = "SpawnOnComingTrafficNow at " + spawn.name;

            if (carsAIsps.Count > 0 && AIcars.Count > 0)
            {
                SpawnOnComingTrafficNow();

            }
        }

    }

    void SpawnHazard()
    {
        // Difficulty 2 only: a random hazard spot is switched on and the single hazardOBJ is moved
        // onto its position and rotation.
        if (Difficulty.value == 2)
        {
            int hazardIndex = UnityEngine.Random.Range(0, hazardSpots.Count);

            hazardSpots[hazardIndex].gameObject.SetActive(true);


            hazardOBJ.transform.position = hazardSpots[hazardIndex].position;
            hazardOBJ.transform.rotation = hazardSpots[hazardIndex].rotation;

            hazardOBJ.SetActive(true);
        }
    }

    void resetTraffic()
    {
    }

    void coolItOff()
    {
        // Sets coolOff along with a duration of 1.3 in coolOffTime.
        coolOff = true;
        coolOffTime = 1.3f;
    }

    public void turnOffObserveds()
    {

        // Observation checks are re-armed only outside intersections, so a left/right check under
        // way at a junction is kept. Re-arming clears both side flags and the count and shows the
        // eye icon.
        if (!inIntersection)
        {
            canCheckObserve = true;
            eyeImg.enabled = true;
            Observed = false;
            checkedLeft = false;
            checkedRight = false;
            checkedSideCount = 0;
        }

    }

    void setFiredFalseDSPSpawns()
    {
        // Calls ResetSpawner on every entry of dspSpawnAIscripts.
        foreach (dspSpawnAI spawner in dspSpawnAIscripts)
        {
            spawner.ResetSpawner();
        }
    }

    void ToggleIndiControllers()
    {
        // False only when monthlySub is set and neither tempsub nor subscribed is.
        bool justDashPCframrVersion = tempsub || !monthlySub || subscribed;

        // Touch controls only, and skipped in the clutch-control yard test (mode 2, test 99); the
        // second half of the condition amounts to 'not mode 2 with test 99'.
        if (!PCcontrols)
        {
            if (PlayerPrefs.GetInt("mode") != 2 || (PlayerPrefs.GetInt("mode") == 2 && PlayerPrefs.GetInt("test") != 99))
            {


                // Without inclinestart, restricted users get swipe-to-indicate switched off and
                // locked; with inclinestart the toggle object is hidden instead. In both cases the
                // indicator buttons are shown.
                if (!inclinestart)
                {
                    if (!justDashPCframrVersion)
                    {
                        swipeToIndicate.isOn = false;
                        OnSwipeToggleChanged();
                        swipeToIndicate.interactable = false;
                    }

                }
                else
                {
                    togglerIndicator.SetActive(false);
                }

                btnIndicators.SetActive(true);
            }
        }


    }

    private void RCC_InputManager_OnOptions()
    {
        // Flips mainUI between shown and hidden.
        if (!mainUI.activeSelf)
        {
            mainUI.SetActive(true);
        }
        else
        {
            mainUI.SetActive(false);
        }
    }

    private void RCC_InputManager_btn1()
    {
        // Buttons 1 to 4 map to the locked, accessory, on and start ignition states, and act only
        // while the ignition panel is open.
        if (ignitionPanel.activeSelf)
        {
            lockedState();
        }
    }
    private void RCC_InputManager_btn2()
    {
        if (ignitionPanel.activeSelf)
        {
            ACState();
        }
    }
    private void RCC_InputManager_btn3()
    {
        if (ignitionPanel.activeSelf)
        {
            OnState();
        }
    }
    private void RCC_InputManager_btn4()
    {
        if (ignitionPanel.activeSelf)
        {
            StartNow();
        }
    }

    private void RCC_InputManager_btn5()
    {
    }


    private void RCC_InputManager_btn6()
    {
        // Buttons 6 to 8 set fixed clutch positions of 0.3, 0.5 and 0.8.
        playerVeh.clutchInput = 0.3f;
    }

    private void RCC_InputManager_btn7()
    {
        playerVeh.clutchInput = 0.5f;
    }

    private void RCC_InputManager_btn8()
    {
        playerVeh.clutchInput = 0.8f;
    }

    private void RCC_InputManager_btn9()
    {
        reshowInfo();

        // ToggleCursor is called only when the cursor is hidden, so this button never hides it.
        if (!Cursor.visible)
        {
            ToggleCursor();
        }
    }

    void EndMovingOff()
    {
        // Moving off can be finished only when wLightOn is set; testFeedback then runs, otherwise
        // a notice says the manoeuvre is incomplete.
        if (wLightOn)
        {
            testFeedback();
        }
        else
        {
            showGenNoticeFree("You have not completed the moving off manoeuvre");
        }
    }

    private void RCC_InputManager_Enter()
    {
        // Enter is checked in priority order: start procedure, then moving off, then confirming on
        // a paused or ended screen, then a pending rescue; with none of these Enter does nothing.
        if (starprocedure)
        {
            DoneStarting();
        }
        else
        {
            if (movingoff)
            {
                EndMovingOff();
            }
            else
            {
                if (isPaused)
                {
                    ConfirmSelection();
                }
                else
                {
                    if (gameEnded)
                    {
                        ConfirmSelection();
                    }
                    else
                    {
                        if (canRescue)
                        {
                            InvokeRescueNow();
                        }
                                                
                    }

                }

            }
        }


    }

    private void RCC_InputManager_OnHooter()
    {
        hooterUp();
        // Every horn press also calls showSubAd, and with throttle above 0.5 it runs
        // PerformAICheck to show the spawn info of the AI car ahead.
        showSubAd();

        if (playerVeh.throttleInput > 0.5f)
        {
            PerformAICheck();
        }
    }

    private void RCC_InputManager_OnReverseGear()
    {
        GearReverse();
    }

    private void HandleContextualActionButtonPressed()
    {
        if (playerVeh == null) return;

        // The contextual button refuels at a pump, repairs where fixing is possible, and otherwise
        // calls a rescue.
        if (canFill)
        {
            fillUp();
        }
        else if (canFix)
        {
            InvoFix();
        }
        else
        {
            InvokeRescue();
        }
    }

    private void RCC_InputManager_Esc()
    {
        // Esc closes the topmost open layer first: the ignition panel, then the vehicle menu, then
        // options, where fpsCanvas goes back to order 1. Pause toggles only when none of these is
        // open.
        if (ignitionPanel != null && ignitionPanel.activeSelf)
        {
            closeIgnPanel();
        }
        else if (isVehicleMenuOpen)
        {
            CloseVehicleActionsMenu();
        }
        else if (optionsPanel != null && optionsPanel.activeSelf)
        {
            optionsPanel.SetActive(false);
            if (fpsCanvas != null)
            {
                fpsCanvas.sortingOrder = 1;
            }
        }
        else
        {
            togglePause();
        }
    }

    // Handles input to open the vehicle actions menu
    private void HandleOpenVehicleActionsMenuInput()
    {
        // Don't open menu if game is paused, ended, or another menu is active
        if (gameEnded || (optionsPanel != null && optionsPanel.activeSelf) || (ignitionPanel != null && ignitionPanel.activeSelf) || isPaused)
        {
            return;
        }

        // The same input opens the menu when it is closed and closes it when it is open.
        if (!isVehicleMenuOpen)
        {
            OpenVehicleActionsMenu();
        }
        else
        {
            CloseVehicleActionsMenu();
        }
    }

    // Opens the vehicle actions menu
    public void OpenVehicleActionsMenu()
    {
        if (vehicleActionsMenuPanel == null) return;
        if (playerVeh == null) return;

        isVehicleMenuOpen = true;
        vehicleActionsMenuPanel.SetActive(true);
        // Button states are refreshed after isVehicleMenuOpen is set, since
        // UpdateActionMenuButtonStates returns early while that flag is false.
        UpdateActionMenuButtonStates(); // Update button availability when opening

        Button _firstButton = vehicleActionsMenuPanel.GetComponentInChildren<Button>(false);
        if (_firstButton != null && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(_firstButton.gameObject);

        SetCursorForUI();
        // Vehicle and camera input maps are disabled while the menu is open;
        // CloseVehicleActionsMenu enables both again and restores the gameplay cursor.
        vehicleActionMap?.Disable(); // Disable gameplay inputs
        cameraActionMap?.Disable();

    }

    // Closes the vehicle actions menu
    public void CloseVehicleActionsMenu()
    {
        if (vehicleActionsMenuPanel == null) return;

        isVehicleMenuOpen = false;
        vehicleActionsMenuPanel.SetActive(false);

        SetCursorForGameplay(); // Return to gameplay cursor state
        vehicleActionMap?.Enable(); // Re-enable gameplay inputs
        cameraActionMap?.Enable();

    }

    // Updates button states based on game conditions for the menu
    private void UpdateActionMenuButtonStates()
    {
        // Only sets interactable flags; the MenuAction_ handlers repeat the same checks at click
        // time.
        if (!isVehicleMenuOpen || vehicleActionsMenuPanel == null || playerVeh == null) return;

        if (rescueButtonMenuOpt != null)
        {
            // Rescue is available when out of fuel or nearly stationary
            rescueButtonMenuOpt.interactable = (playerVeh.fuelTank <= 0.1f || playerVeh.Rigid.linearVelocity.magnitude < 0.5f);
        }
        if (repairButtonMenuOpt != null)
        {
            // Repair is available at a fix station with damage or a warning light, engine off
            repairButtonMenuOpt.interactable = (canFix && (damage > 0.1f || wLightOn) && !playerVeh.engineRunning);
        }
        if (refuelButtonMenuOpt != null)
        {
            // Refuel is available at a pump with the engine off
            refuelButtonMenuOpt.interactable = (canFill && !playerVeh.engineRunning);
        }

        if (uTurnButtonMenuOpt != null)
        {
            // U-turn is available when lane checks are active and the vehicle is slow
            uTurnButtonMenuOpt.interactable = (pauseLaneCheck == false && playerVeh.speed < 5);
        }

        if (rccMirrorsToggleButtonMenuOpt != null)
        {
            rccMirrorsToggleButtonMenuOpt.interactable = true; // Always available

        }
    }

    // Methods for Vehicle Actions Menu Buttons (called by Button OnClick)
    public void MenuAction_CallRescue()
    {
        // Every MenuAction_ handler closes the menu afterwards, whether the action ran or a notice
        // explained why it could not.
        if (playerVeh != null && (playerVeh.fuelTank <= 0.1f || playerVeh.Rigid.linearVelocity.magnitude < 0.5f))
        {
            InvokeRescue();
        }
        else
        {
            showGenNoticeFree("Note: you cannot rescue at this time.");
        }
        CloseVehicleActionsMenu(); // Close menu after action
    }

    public void MenuAction_CallInvoFix()
    {
        if (playerVeh != null && canFix && (damage > 0.1f || wLightOn) && !playerVeh.engineRunning) // Check canFix condition
        {
            InvoFix();
        }
        else
        {
            showGenNoticeFree("Cannot repair at this time (check conditions: damage, engine off).");
        }
        CloseVehicleActionsMenu(); // Close menu after action
    }

    public void MenuAction_CallFillUp()
    {
        if (playerVeh != null && canFill && !playerVeh.engineRunning) // Check canFill condition
        {
            fillUp();
        }
        else
        {
            showGenNoticeFree("Cannot refuel at this time (check conditions: at pump, engine off).");
        }
        CloseVehicleActionsMenu(); // Close menu after action
    }

    public void MenuAction_CallUTurnTime()
    {
        if (playerVeh != null && pauseLaneCheck == false && playerVeh.speed < 5) // Check U-turn condition
        {
            uTurnTime();
        }
        else
        {
            showGenNoticeFree("Cannot initiate U-Turn now.");
        }
        CloseVehicleActionsMenu(); // Close menu after action
    }

    public void MenuAction_CloseThisMenu() // Could be an explicit close button
    {
        CloseVehicleActionsMenu();
    }

    public void ShiftManualGear(int gearIndex)
    {
        // Touch controls ignore a repeat request for the current gear, unless the car is reversing
        // or in neutral; PC controls shift on every call. Neutral is cleared before ShiftGear is
        // called.
        if (PCcontrols || playerVeh.currentGear != gearIndex || playerVeh.direction == -1 || playerVeh.NGear)
        {
            // Ensure car is in correct state for gear shift
            if (playerVeh.NGear) { playerVeh.NGear = false; }

            playerVeh.ShiftGear(gearIndex);

            // In moving off, the first shift into a gear above 0 sets acceleratedChangeGear.
            // Shifting with throttle above 0 calls accuseReleaseThrottle, and clutchCoolOff is set
            // on every shift that runs.
            if (!acceleratedChangeGear && movingoff && gearIndex > 0)
            {
                acceleratedChangeGear = true;
            }
            if (playerVeh.throttleInput > 0)
            {
                accuseReleaseThrottle();
            }
            clutchCoolOff = true;
        }
    }

    // Semi-automatic gear state
    public void SetGearState(int state) // 0 = Drive, 1 = Neutral, 2 = Reverse
    {
        // Selecting the current state again is ignored, except while park is engaged, when the
        // call is still processed.
        if (!parkEngaged && currentGearState == state) return; // No change needed if already in this state (and parking isn't engaged)

        currentGearState = state;
        playerVeh.semiAutomaticGear = true;

        switch (state)
        {
            case 0: // Drive
                playerVeh.AutoReverse = false;
                // Drive engages from neutral or from reverse below speed 5. It sets direction 1
                // and starts the vehicle's own ChangeGear coroutine by name for gear 0, then
                // clears park and, on an automatic, releases the parking brake.
                if (playerVeh.NGear || (playerVeh.direction == -1 && playerVeh.speed < 5f)) // If coming from neutral or starting from a slow reverse
                {

                    playerVeh.NGear = false;
                    playerVeh.direction = 1;
                    playerVeh.StartCoroutine("ChangeGear", 0); // Request gear 0 for drive
                    parkEngaged = false; // If we're going into drive, we're definitely not in P anymore

                    if (autoTranny.isOn)
                    {
                        ToggleParkingBrakeOff();
                    }
                }
                else if (playerVeh.direction == -1) // Trying to shift to Drive while rolling backwards
                {
                    currentGearState = 2; // Revert UI to Reverse to prevent grinding
                }
                else // Already in drive
                {
                    playerVeh.direction = 1; // Ensure forward motion intent
                    playerVeh.NGear = false;
                }
                break;

            case 1: // Neutral
                parkEngaged = false; // If we explicitly select N, P is off
                // Neutral shifts to gear 0, sets NGear and sets direction 0, and it also clears
                // park.
                playerVeh.ShiftGear(0);
                playerVeh.NGear = true;
                playerVeh.direction = 0; // No directional intent

                break;

            case 2: // Reverse
                playerVeh.AutoReverse = false; // RCC specific for auto gearbox

                // Reverse engages only below speed 5; at 5 or more the stored state becomes Drive
                // (0) and only AutoReverse has changed on the car.
                if (playerVeh.speed < 5f) // Only allow shift to reverse if speed is low
                {
                    playerVeh.direction = -1;
                    playerVeh.NGear = false;
                    playerVeh.StartCoroutine("ChangeGear", -1); // Gear -1 for reverse
                    parkEngaged = false; // If we're going into reverse, we're definitely not in P anymore

                    if (autoTranny.isOn)
                    {
                        ToggleParkingBrakeOff();
                    }
                }
                else // Trying to shift to Reverse while moving forward
                {
                    currentGearState = 0; // Revert UI to Drive (D)
                }
                break;
        }
    }

}
