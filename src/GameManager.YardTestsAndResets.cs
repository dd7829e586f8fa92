/*
 * Sets up, scores and resets the yard-test manoeuvres, and also handles rescues, repairs,
 * indicator events, mirror toggles, stop-zone exits and premium purchase flags. Each yard test
 * method moves the player vehicle's rigidbody to a spot transform, keeping Y from myYpos, then
 * calls yardTest(), raises its own test flag (sidepark, turninroad, starprocedure and so on) and
 * schedules its instruction text by name with Invoke. testFeedback later reads those flags in a
 * fixed order and calls either Arrived or testFailed. The drive and yard resets, and both rescue
 * paths, go through PerformCommonReset; the resets pass true and the rescues pass false. Many
 * delays use Invoke with method-name strings, so renaming a target method silently stops that
 * delayed step from running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using RCC;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using RCC.Singleton;
using System;
using UnityEngine.EventSystems;
using System.Threading.Tasks;
using UnityEngine;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Keeps mirror cameras and the on-screen mirror buttons in step with one flag.
    /// </summary>
    private void RefreshMirrorVisuals(bool shouldShow)
    {
        // 1. Sync Cameras
        foreach (Camera cam in allMirrors)
        {
            if (!shouldShow) 
            {
                 // Render() draws one last frame by hand before the camera is disabled, so the
                 // mirror image is refreshed once and then stops updating.
                 cam.Render();
                 cam.enabled = false; 
            }
            else cam.enabled = true;
        }

        // 2. Sync Buttons
        if (!PCcontrols)
        {
            // The mirror buttons are only used with touch controls, so PC layouts leave them as
            // they are.
            leftMirrorBtn.SetActive(shouldShow);
            rightMirrorBtn.SetActive(shouldShow);
        }
    }
    
    public void toogleRenderMirrors()
    {
        // Reads the UI toggle, applies it at once and stores it under "mirrors" as 1 or 0. Save()
        // writes it out immediately so the choice survives a crash.
        renderMirrors = carMirrorsToggle.isOn;
        RefreshMirrorVisuals(renderMirrors);
        PlayerPrefs.SetInt("mirrors", renderMirrors ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void toggleRoadPatches()
    {
        // Shows or hides the road patches to match the toggle. The value is not stored, so it
        // resets on the next load.
        roadPatchesObj.SetActive(patchesToggler.isOn);
    }

    public void StartFivePointObservation()
    {
        // isAutoObserving is raised as the coroutine's first step, so a second call during a run
        // does nothing. canBlindSpot must also allow the check.
        if (!isAutoObserving)
        {
            if (canBlindSpot)
            {
                StartCoroutine(FivePointObservationCoroutine());
            }
        }
    }

    /// <summary>
    /// Plays the observation as a timed sequence: a 0.8 s look-back, left mirror, 1 s, right
    /// mirror, 0.5 s, a 0.8 s look-behind. That is 3.1 s in total, or 3.6 s when the mirrors are
    /// switched off again at the end.
    /// </summary>
    public IEnumerator FivePointObservationCoroutine()
    {
        isAutoObserving = true;

        // 1. SHOULDER CHECK BEFORE MOVING
        RCC_Camera playerCam = RCC_SceneManager.Instance.activePlayerCamera;
        // SendMessage calls the named method on the camera's GameObject. Sending true and then
        // false after the wait holds the look-back view for 0.8 s.
        playerCam.SendMessage("RCC_InputManager_OnLookBack", true);
        yield return new WaitForSeconds(0.8f); // Simulate glance duration
        playerCam.SendMessage("RCC_InputManager_OnLookBack", false);

        // 2. CHECK LEFT MIRROR
        SetLeftMirrorActive(true);
        // The two 0.5 s waits give the left mirror 1 s on screen before the right mirror opens.
        yield return new WaitForSeconds(0.5f); // Reaction time
        yield return new WaitForSeconds(0.5f); // Reaction time

        // 3. CHECK RIGHT MIRROR
        SetRightMirrorActive(true);
        yield return new WaitForSeconds(0.5f); // Reaction time

        // 4. SHOULDER CHECK BEFORE MOVING (Post)
        playerCam.SendMessage("RCC_InputManager_OnLookBehind", true);
        yield return new WaitForSeconds(0.8f); // Reaction time
        playerCam.SendMessage("RCC_InputManager_OnLookBehind", false);

        // Mirrors opened for the check close again after another 0.5 s, unless the keep-mirrors
        // toggle is on.
        if (!keepMirrorsOnToggler.isOn)
        {
            yield return new WaitForSeconds(0.5f); // Reaction time
            SetRightMirrorActive(false);
            SetLeftMirrorActive(false);
        }

        // isFivePoint is set only once every step has finished. isAutoObserving is cleared last,
        // which lets StartFivePointObservation run again.
        isFivePoint = true; // Mark as done
        isAutoObserving = false;
    }

    /// <summary>
    /// Restarts drive mode. It clears the gauge-jitter flags and the per-run accusation latches,
    /// runs the common reset, reassigns lanes and places the vehicle. It then refreshes the
    /// accident count, the destination distance and the arrival flags, and on the hardest
    /// difficulty may leave a manual gearbox in gear.
    /// </summary>
    public void resetDriveMode()
    {
        // Reset jitter-specific vars
        isRPMJitter = false;
        isKMHJitter = false;
        isHeatJitter = false;
        isFuelJitter = false;

        // Reset test-specific vars
        assignTurnLanes(false);
        if (accusedSpeed) accusedSpeed = false;
        if (startIndiChecked) startIndiChecked = false;
        if (hooted) hooted = false;

        // Run common reset
        PerformCommonReset(true);

        // assign traffic lanes based on drive mode
        driveMode();

        // position the vehicle
        if (code14SavedValue == 0)
        {
            // A code14SavedValue of 0 takes the normal player reset. Any other value takes the
            // truck repositioning path.
            resetPlayerDrive();
        }
        else
        {
            repositionTruck();
        }

        handleAccCount();

        setDestDist();

        greatdone = false;

        arrivedone = false;

        // Applies only with the K53 start, on-screen gears and a manual gearbox, at Difficulty
        // value 2. Neutral is always cleared here, even when no gear is then chosen.
        if (k53Start && !physicalSteeringWheel && !playerVeh.AutomaticGear && Difficulty.value == 2)
        {
            playerVeh.NGear = false;

            // Integer Random.Range leaves out its upper bound, so this draws 1, 2 or 3 and is true
            // for one draw in three.
            if (UnityEngine.Random.Range(1, 4) == 3)
            {
                // randomGear is 1, 2 or 3, and the knob image is moved to the matching gear slot.
                int randomGear = UnityEngine.Random.Range(1, 4);

                playerVeh.ShiftGear(randomGear);

                if (randomGear == 1)
                {
                    theKnob.position = g1Sprite.transform.position;
                }
                else if (randomGear == 2)
                {
                    theKnob.position = g2Sprite.transform.position;
                }
                else if (randomGear == 3)
                {
                    theKnob.position = g3Sprite.transform.position;
                }
                else
                {
                    theKnob.position = g4Sprite.transform.position;
                }
            }
        }
    }

    /// <summary>
    /// Restarts the current yard attempt. It clears the manoeuvre flags, refuels to full capacity,
    /// sets the timer back to 60 when the yard timer is on, and resets the belt and camera. After
    /// the common reset, chooseYardTest sets the test up again, and the gear knob is redrawn last
    /// so it matches the gear state the test leaves.
    /// </summary>
    public void resetYardTest()
    {
        forwardDriveDetected = false;

        rightstart = true;

        if (sidepark)
        {
            parallelParkMovements = 0;
            // Resets the move counter and its label before ResetParkingTest, so the next attempt
            // starts at "0/3 Moves" on the other parking spot.
            parallelParkMovementsText.text = parallelParkMovements.ToString() + "/3 Moves";
            ResetParkingTest();
        }

        alleyDocking.currentState = 0;

        greatdone = false;

        lastDirection = 0;

        arrivedone = false;

        checkedBothSides = false;

        // Tops the tank up to fuelTankCapacity so a run that ended on empty does not carry over.
        playerVeh.fuelTank = playerVeh.fuelTankCapacity;

        if (useYardTimer) timerCount = 60;

        resetSBelt();

        resetCamera();

        // Run common reset
        PerformCommonReset(true);

        // Non-common vars
        if (!starprocedure)
        {
            // Every test except the starting procedure gets doneStarting re-armed with a
            // startedTimer of 3. The starting procedure keeps both as they are.
            doneStarting = false;
            startedTimer = 3;
        }

        // re-assign yard test
        chooseYardTest();

        // append the pertinent common gauge updates
        UpdateKnobPosition();
    }

    /// <summary>
    /// Runs about 1 s after InvokeRescueNow when the tank is empty. It opens the 3 s rescue window,
    /// ends any observation window, and for a large vehicle on a lane warns about missing triangles
    /// or hazards and returns the triangles to their holders. It then moves the vehicle to the gas
    /// rescue spot and deducts rescueFee from the score.
    /// </summary>
    public void fuelRescue()
    {
        rescueTime = true;

        gotRescued = true;

        // While rescueTime is true, exitStopZ raises no stop-line or cross-traffic accusations.
        // RescueTimeFalse is invoked by name after 3 s.
        Invoke("RescueTimeFalse", 3);

        cancelCanObserve();

        if (laneTrans != null && isHuge)
        {
            // These notices only fire while the vehicle is on a lane (laneTrans set) and isHuge is
            // true.
            if (useTriangles && !inIntersection && !trianglePlaced) showGenNotice("You need to place triangles if your vehicle breaks on the public road!", 240);

            tri1Obj.SetActive(false);
            tri2Obj.SetActive(false);

            // The triangles are hidden, re-parented to their holder transforms and moved onto
            // them, so a later placement starts from the holders.
            tri1Obj.transform.parent = tri1Pos;
            tri2Obj.transform.parent = tri2Pos;

            tri1Obj.transform.position = tri1Pos.position;
            tri2Obj.transform.position = tri2Pos.position;

            if (hazardAtTouble && !hazardUsed) showGenNotice("You did not have hazard lights on when you called for towing!", 240);
        }

        // Run common reset
        PerformCommonReset(false);

        playerVeh.rigid.position = new Vector3(gasSpotRescue.position.x, myYpos.y, gasSpotRescue.position.z);
        // Range(1, 3) returns 1 or 2. Half the time the vehicle faces gasSpotRescue's yaw plus 270
        // degrees, with X and Z angles taken from this GameManager's transform; otherwise it
        // copies gasSpotRescue's rotation.
        playerVeh.rigid.rotation = (UnityEngine.Random.Range(1, 3) == 2) ? Quaternion.Euler(transform.eulerAngles.x, gasSpotRescue.eulerAngles.y + 270, transform.eulerAngles.z) : gasSpotRescue.rotation;
        
        // Penalty
        score -= rescueFee;
        // Called after the fee is taken so the shown score includes the penalty.
        handleScore();
    }

    /// <summary>
    /// Runs about 1 s after InvokeRescueNow when fuel is not the cause. Triangle handling depends
    /// on useTriangles, isHuge and being outside an intersection. The missing-triangle notice also
    /// needs a lane. The vehicle is then returned to the start spot or has its trailer released,
    /// the fee is charged and the observation state is reset.
    /// </summary>
    public void spotRescue()
    {
        rescueTime = true;

        gotRescued = true;

        Invoke("RescueTimeFalse", 3);

        if (useTriangles && !inIntersection && isHuge)
        {
            if (!trianglePlaced)
            { 
                if (laneTrans != null)
                {
                    showGenNotice("You need to place triangles while arranging on-road assistance!", 240);
                } 
            }

            tri1Obj.SetActive(false);
            tri2Obj.SetActive(false);

            tri1Obj.transform.parent = tri1Pos;
            tri2Obj.transform.parent = tri2Pos;

            tri1Obj.transform.position = tri1Pos.position;
            tri2Obj.transform.position = tri2Pos.position;
        }

        // Run common reset
        PerformCommonReset(false);

        if (code14SavedValue == 0)
        {
             // Linear and angular velocity are cleared first so the vehicle does not carry its
             // earlier motion into the start spot.
             playerVeh.Rigid.linearVelocity = Vector3.zero;
             playerVeh.Rigid.angularVelocity = Vector3.zero;

             playerVeh.transform.position = new Vector3(currentStartSpot.position.x, myYpos.y,
                 currentStartSpot.position.z);

             playerVeh.transform.rotation = currentStartSpot.rotation;

             // Force physics sync to prevent collision explosion on detach
             Physics.SyncTransforms();
        }
        else
        {
             // With a non-zero code14SavedValue the vehicle is not moved; only an attached trailer
             // is released.
             if (playerVeh.attachedTrailer) playerVeh.DetachTrailer();
        }
        
        // Penalty
        score -= rescueFee;
        handleScore();

        // Observation flags are cleared after the move and the penalty, so the next junction
        // starts with no checks done.
        ResetObservationState();
    }

    /// <summary>
    /// Closes an open observation window. It hides the eye icon and clears both side checks. It
    /// does nothing when no window is open.
    /// </summary>
    public void cancelCanObserve()
    {
        if (canCheckObserve)
        {
            canCheckObserve = false;
            eyeImg.enabled = false;

            checkedLeft = false;
            checkedRight = false;
        }
    }

    public void InvoFix()
    {
        // The indicator state is read from the scene manager's active vehicle, while the engine
        // state below is read from playerVeh.
        bool rightCheck = RCC_SceneManager.Instance.activePlayerVehicle.indicatorsOn == RCC_CarControllerV3.IndicatorsOn.Right;
        bool leftCheck = RCC_SceneManager.Instance.activePlayerVehicle.indicatorsOn == RCC_CarControllerV3.IndicatorsOn.Left;

        // A repair needs the engine off and neither the left nor the right indicator on. It only
        // goes ahead when there is damage or a warning light. The fader covers the 1 s before
        // repairMe runs.
        if (!playerVeh.engineRunning && !(leftCheck || rightCheck))
        {
            if(damage > 0 || wLightOn)
            {
                fader.SetActive(true);
                Invoke("repairMe", 1);
            }
            else
            {
                showGenNoticeFree("Note:Your vehicle does not appear to require service!");
            }
        }
        else
        {
            showGenNoticeFree("Note: Please turn off the engine && indicator(s) first");
        }
    }

    public void InvokeRescue()
    {

        // Rescue can only be armed when the speed is under 0.2 (velocity magnitude). In both
        // branches resetRescue is scheduled 3 s later.
        if (playerVeh.Rigid.linearVelocity.magnitude < 0.2f)
        {
            if (PCcontrols)
            {
                showGenNoticeFree("Press Submit/Enter to confirm rescue");
                Invoke("resetRescue", 3);
            }
            else
            {
                showGenNoticeFree("Confirm rescue");
                // With touch controls, doneBtn is the confirm button. DoneStarting in mode 1 calls
                // InvokeRescueNow while canRescue is still set.
                doneBtn.SetActive(true);
                Invoke("resetRescue", 3);
            }

            canRescue = true;
        }
        else
        {
            showGenNoticeFree("Tip: Please stop the vehicle first!");
        }
    }

    public void enterCustmisationMode()
    {
        // This local variable hides the playerVeh field and reads the scene manager's active
        // vehicle instead.
        RCC_CarControllerV3 playerVeh = RCC_SceneManager.Instance.activePlayerVehicle;

        if (RCC_CustomizationDemo.Instance != null && playerVeh != null)
        {
            RCC_CustomizationDemo.Instance.EnableCustomization(playerVeh);
        }
        else
        {
            Debug.LogWarning("Could not bring up customization. Ensure RCC_CustomizationDemo is in the scene and a vehicle is active.");
        }
    }

    public void InvokeRescueNow()
    {
        // The fader goes up straight away. The rescue itself runs 1 s later so the teleport
        // happens behind it.
        fader.SetActive(true);

        // The fuel rescue is chosen only when fuel consumption is on and the tank is at or below
        // zero. Any other case uses the spot rescue and shows the start spot marker.
        if(playerVeh.useFuelConsumption && playerVeh.fuelTank <= 0)
        {
            Invoke("fuelRescue", 1);
        }
        else
        {
            Invoke("spotRescue", 1);
            currentStartSpot.gameObject.SetActive(true);
        }

        // Observation progress is cleared at once rather than after the delayed rescue.
        Observed = false;
        checkedLeft = false;
        checkedRight = false;
        checkedSideCount = 0;
    }

    public void saveVeh()
    {
        // Stores the dropdown index under "veh" without calling Save, so it is written at the next
        // PlayerPrefs save or on quit.
        PlayerPrefs.SetInt("veh", demoSelectDD.value);
    }

    public void leavingPriorityInstersection()
    {
        // The player is removed from the intersection's list only if this manager added it and it
        // is still listed. turnTaken is released with it.
        if(intersectionSC != null && added && intersectionSC.vehiclesInIntersection.Contains(playerTransform.gameObject))
        {
            intersectionSC.vehiclesInIntersection.Remove(playerTransform.gameObject);

            added = false;

            if (intersectionSC.turnTaken) intersectionSC.turnTaken = false;
        }

        // Priority, lane and intersection references are cleared in every case, even when nothing
        // was removed.
        priority = false;

        laneTrans = null;

        intersectionSC = null;
    }

    public void checkWrongLane()
    {
    }

    public void readyTheEndTrigger()
    {
        // Acts only when missionsCompleted is exactly 1. The increased alleyCount is read by
        // AlleyDocking: a value of 1 there restores the alley-docking timer.
        if(missionsCompleted == 1)
        {
            fader.SetActive(true);
            alleyCount++;
        }
    }

    /// <summary>
    /// Decides pass or fail for the active yard test. The flags are checked in a fixed order and
    /// only the first matching branch runs. Alley docking and forward driving come first, so
    /// forward driving fails a straight-reversing run before its own branch is reached.
    /// SetCursorForUI runs at the end whatever the result.
    /// </summary>
    public void testFeedback()
    {

        if (alleydock || forwardDriveDetected)
        {
            if (forwardDriveDetected)
            {
                if (reversestraight)
                {
                    testFailed();
                    subTextPanel.text = "Forward driving not permitted when doing the Straight Line Reversing";
                }
                else
                {
                    testFailed();
                    subTextPanel.text = "Forward driving not permitted until parked at the first demacated area";
                }
            }
            else
            {
                Arrived();

                showGenNoticeFree("Congratulations! You have successfully completed the driving test!");

                alleyCount = 0;
            }
        }
        else if (reversestraight)
        {
            Arrived();
            subTextPanel.text = "Reversing in a straight line completed successfully!";
        }
        else if (sidepark)
        {
            // More than 3 moves fails: 3 moves passes and 4 or more fails.
            if (parallelParkMovements >= 4)
            {
                testFailed();
                subTextPanel.text = "You exceeded the maximum of 3 forward/backward movements!";
            }
            else
            {
                Arrived();

                subTextPanel.text = "Parallel parking completed successfully!";
            }
        }
        else if (turninroad)
        {
            if (parallelParkMovements >= 4)
            {
                testFailed();
                subTextPanel.text = "3-Point Turn must be completed in no more than 3 movements!";
            }
            else
            {
                // threePointCounter must be exactly 2. ThreePointTurn sets it back to 0 at the
                // start.
                if (threePointCounter != 2)
                {
                    testFailed();
                    subTextPanel.text = "You did not complete all point-turning manuever(s) in their order";
                }
                else
                {
                    Arrived();

                    subTextPanel.text = "3 point turn completed successfully!";
                }
            }
        }
        else if (starprocedure)
        {
            // A lit warning light takes priority. stateValue 1 passes and 4 fails; with any other
            // stateValue this branch neither passes nor fails. Without the light, neutral, the
            // parking brake, ignition-on-first and engine running are checked in that order, and
            // the first one missing fails.
            if (wLightOn)
            {
                if(stateValue == 1)
                {
                    Arrived();
                    subTextPanel.text = "Great, you took notice of the lit dashboard warning light";
                }
                else if (stateValue == 4)
                {
                    testFailed();
                    subTextPanel.text = "You have a dashboard warning light that is lit!";
                }
            }
            else if (!playerVeh.NGear)
            {
                testFailed();
                subTextPanel.text = "You did not adjust the gearshift to neutral position";
            }
            else if (!playerVeh.pbrakeon)
            {
                testFailed();
                subTextPanel.text = "You did not adjust the parking brake to up/engaged position";
            }
            else if (!turnedOnOnly)
            {
                testFailed();
                subTextPanel.text = "You did not first turn the ignition to on position to check gauges & possible dashboard warning lights!";
            }
            else if (!playerVeh.engineRunning)
            {
                testFailed();
                subTextPanel.text = "You did not start the engine up - to then check gauges & warning lights";
            }
            else
            {
                Arrived();

                subTextPanel.text = "Starting procedure completed successfully!";
            }
        }
        else if (movingoff)
        {
            // The warning light is checked first, then the belt, then the upshift, then the lane.
            // playerHere being true means the vehicle strayed from its lane.
            if (wLightOn && stateValue == 1)
            {
                Arrived();
                subTextPanel.text = "Great, you took notice of the lit dashboard warning light";
            }
            else if (wLightOn && stateValue == 4)
            {
                testFailed();
                subTextPanel.text = "You have a dashboard warning light that is lit!";
            }
            else if (!beltChecked)
            {
                testFailed();
                subTextPanel.text = "You did not put on your safety belf!";
            }
            else if (!acceleratedChangeGear)
            {
                testFailed();
                subTextPanel.text = "You need to have shifted up to atleast gear 2 by the time you reach the junction!";
            }
            else if (playerHere)
            {
                testFailed();
                subTextPanel.text = "You did not entirely keep to your lane as you enter the instersection!";
            }
            else
            {
                Arrived();
                subTextPanel.text = "Moving off steps completed successfully!";
            }
        }
        else if (inclinestart)
        {
            Arrived();
            subTextPanel.text = "Incline start completed successfully!";
        }

        SetCursorForUI();
    }

    public void ToggleIgnitionLight()
    {
        // Shows startC while the engine runs and offC otherwise.
        ignitionLight.color = (playerVeh.engineRunning) ? startC : offC;
    }

    public void uTurnTime()
    {
        // While lane checks are paused the U-turn is not offered. Otherwise the marker is placed
        // at the player's current position and uturnTime is set.
        if (!pauseLaneCheck)
        {
            uTurnObj.transform.position = playerTransform.position;
            uTurnObj.SetActive(true);
            uTurnIcon.enabled = true;
            showGenNoticeFree("You may now perform a U-Turn.");
            uturnTime = true;
        }
    }

    public void Arrived()
    {
        // arrivedNow runs 1.5 s later. The result text set straight after this call in
        // testFeedback is already in place by then.
        Invoke("arrivedNow", 1.5f);
    }

    public void showGear()
    {
        gearText.enabled = true;
        // The gear label stays visible for 1 s and clearGearText then hides it.
        Invoke("clearGearText", 1);
    }

    public void clearGearText()
    {
        gearText.enabled = false;
    }

    public void closeAd()
    {
        // Puts the FPS canvas back at sorting order 1 and hides the close button.
        fpsCanvas.sortingOrder = 1;
        closeButton.SetActive(false);
    }

    public void purchaseSuccessful()
    {
        // A temporary subscription is converted into a stored "tempsub" flag before the full
        // unlock is recorded.
        if (tempsub)
        {
            tempsub = false;

            PlayerPrefs.SetInt("tempsub", 1);
        }

        // Sets "subd", "gastype" and "traf" to 1 and saves at once, then hides the purchase
        // buttons. Restart runs after 4 s so the unlocked state is loaded fresh.
        PlayerPrefs.SetInt("subd", 1);

        PlayerPrefs.SetInt("gastype", 1);

        PlayerPrefs.SetInt("traf", 1);

        PlayerPrefs.Save();

        subBtn.SetActive(false);
        buyBtn.SetActive(false);
        buyBtn2.SetActive(false);
        restoreBtn.SetActive(false);
        restoreBtn.SetActive(false);
        subBtnTxt.text = "Manage";
        subdDiscription.text = "Great! You now have access to all premium fetures - reloading shortly...";

        Invoke("Restart", 4);
    }

    public void purchaseSuccessfulLife()
    {
        if(PlayerPrefs.GetInt("life", 0) == 0)
        {
            return;
        }

        if (tempsub)
        {
            tempsub = false;

            PlayerPrefs.SetInt("tempsub", 1);
        }

        // The lifetime path records "life" and "gastype" but not "subd" or "traf". It then hides
        // the same buttons and restarts after 4 s.
        PlayerPrefs.SetInt("life", 1);

        PlayerPrefs.SetInt("gastype", 1);

        PlayerPrefs.Save();

        subBtn.SetActive(false);
        buyBtn2.SetActive(false);
        restoreBtn.SetActive(false);
        buyBtn.SetActive(false);
        subBtnTxt.text = "Manage";
        subdDiscription.text = "Great! You now have permanent access to all premium fetures - reloading shortly...";

        Invoke("Restart", 4);
    }

    public void subCancelled()
    {
        // Clears "subd" and saves at once. LockPremiumFeatures takes effect straight away, while
        // the restart waits 7 s so the cancel panel can be read.
        PlayerPrefs.SetInt("subd", 0);

        PlayerPrefs.Save();

        canceSubPanel.SetActive(true);

        Invoke("Restart", 7);

        LockPremiumFeatures();
    }

    public void purchaseUnsuccessful()
    {
        subdDiscription.text = "Sorry, the subscription attempt was unsuccessful. But you may try again of cause.";
    }

    public void PurchaseFetched()
    {
        // Shows the purchase and restore buttons once products are fetched, and hides the fetching
        // message.
        subBtn.SetActive(true);
        buyBtn.SetActive(true);
        buyBtn2.SetActive(true);
        restoreBtn.SetActive(true);
        fetchingText.SetActive(false);
    }

    public void goleft()
    {
        // goleft, gocenter and goright set the rigidbody pose to one of the alley start spots,
        // keeping the Y value from myYpos.
        playerVeh.rigid.position = new Vector3(alleyLeftStart.position.x, myYpos.y, alleyLeftStart.position.z);
        playerVeh.rigid.rotation = alleyLeftStart.rotation;
    }

    public void gocenter()
    {
        playerVeh.rigid.position = new Vector3(alleyCenterStart.position.x, myYpos.y, alleyCenterStart.position.z);
        playerVeh.rigid.rotation = alleyCenterStart.rotation;
    }

    public void goright()
    {
        playerVeh.rigid.position = new Vector3(alleyRightStart.position.x, myYpos.y, alleyRightStart.position.z);
        playerVeh.rigid.rotation = alleyRightStart.rotation;
    }

    /// <summary>
    /// Sets up alley docking. The start alternates between the right and left spots through
    /// rightstart. The timer is reset to alleydockTime only when alleyCount is 1, and alleyCount is
    /// then cleared. The engine is started and the ignition gauge is set to its on state.
    /// </summary>
    public void AlleyDocking()
    {
        alleyDocking.currentState = 0;
        SetTriggerStates();

        if (rightstart)
        {
            playerVeh.rigid.position = new Vector3(alleyRightStart.position.x, myYpos.y, alleyRightStart.position.z);
            playerVeh.rigid.rotation = alleyRightStart.rotation;
            rightstart = false;
        }
        else
        {
            playerVeh.rigid.position = new Vector3(alleyLeftStart.position.x, myYpos.y, alleyLeftStart.position.z);
            playerVeh.rigid.rotation = alleyLeftStart.rotation;
            rightstart = true;
        }

        if (alleyCount == 1)
        {
            timerCount = alleydockTime;
        }

        alleyCount = 0;

        yardTest();
        Invoke("alleyDockText", 1.0f);

        YardTestName.text = "Alley Docking";
        alleydock = true;
        playerVeh.StartEngine();
        updateUI = true;
        ignitionState = IgnitionState.OnState;
        stateValue = 3;

        // maxRotation, isRotatingPositive and rotTime start the gauge needle sweep toward onSRot.
        // The sweep is positive when currentRotation is below the target.
        maxRotation = onSRot;

        isRotatingPositive = currentRotation < maxRotation;

        rotTime = true;

        alleyDockObj.SetActive(true);
    }

    public void MovingOff()
    {
        // Mirrors ON for Moving Off
        SetMirrorState(true);
        // Mirrors are forced on and the toggle is synced so the UI matches.
        if (mirrorsToggler != null) mirrorsToggler.isOn = true; 

        movingoff = true;
        accCount = 0;
        handleAccCount();
        // With the K53 start the ignition is shown through its sprite; otherwise the ignition
        // toggle is turned on.
        if (k53Start)
        {
            IgnImage.sprite = ignSprite;
        }
        else
        {
            ignitionToggle.isOn = true;
        }

        playerVeh.rigid.position = new Vector3(moveOffSpot.position.x, myYpos.y, moveOffSpot.position.z);
        playerVeh.rigid.rotation = moveOffSpot.rotation;
        yardTest();

        // Any running engine is stopped so the learner has to start it as part of the moving-off
        // steps.
        if (playerVeh.engineRunning)
        {
            playerVeh.KillEngine();
        }

        Invoke("movingOffText", 1f);
        // The mirror counters are cleared so mirror checks from an earlier attempt do not count.
        mirrorCount = 0;
        checkedMirrors = false;

        YardTestName.text = "Moving Off";
        movingOffObj.SetActive(true);
    }

    public void ThreePointTurn()
    {
        // isResetting makes exitStopZ skip its cross-traffic notice. Both counters that
        // testFeedback reads for this test start at 0.
        isResetting = true;

        threePointCounter = 0;
        parallelParkMovements = 0;

        YardTestName.text = "Turning In Road";

        playerVeh.rigid.position = new Vector3(turnInRoadSpot.position.x, myYpos.y, turnInRoadSpot.position.z);

        playerVeh.rigid.rotation = turnInRoadSpot.rotation;
        yardTest();
        Invoke("threePointTurnText", 1f);

        turninroad = true;

        playerVeh.StartEngine();

        updateUI = true;

        stateValue = 3;

        ignitionState = IgnitionState.OnState;

        maxRotation = onSRot;

        isRotatingPositive = currentRotation < maxRotation;

        rotTime = true;

        turnInRoadObj.SetActive(true);
    }

    public void InvokeClutchControlText()
    {
        // Waits 0.3 s before ClutchControlText runs.
        Invoke("ClutchControlText", 0.3f);
    }

    /// <summary>
    /// Sets up tutorial mode: it hides the score, turns traffic and pedestrians off through their
    /// toggles and disables the incline triggers.
    /// </summary>
    public void ClutchControl()
    {
        inclineTriggers.SetActive(false);

        YardTestName.text = "Tutorial Mode";

        scoreTxt.gameObject.SetActive(false);

        trafficToggle.isOn = false;

        pedToggle.isOn = false;

        playerVeh.rigid.position = new Vector3(CcStartSpot.position.x, myYpos.y, CcStartSpot.position.z);

        playerVeh.rigid.rotation = CcStartSpot.rotation;
        yardTest();

        clutchcontrol = true;

        // The obstacle takes CcOBspot's X and Z, with its Y taken from inclineObj.
        inclineObjClutch.transform.position = new Vector3(CcOBspot.position.x, inclineObj.transform.position.y, CcOBspot.position.z);
    }

    public void preTripInspection()
    {

        // The answer index restarts at 0 and the test is marked active before the inspection panel
        // opens. The minimap and both shifters are hidden.
        currentAnswerIndex = 0;

        isTestActive = true;

        preTripInspeStuff.SetActive(true);

        YardTestName.text = "Pre-Trip Inspection";

        playerVeh.rigid.position = new Vector3(ptInspectionSpot.position.x, myYpos.y, ptInspectionSpot.position.z);

        playerVeh.rigid.rotation = ptInspectionSpot.rotation;
        yardTest();
        Invoke("preTripInspectionText", 1.0f);

        pretripinspection = true;

        ptiPanel.SetActive(true);

        minimapObject.SetActive(false);

        manualShifter.gameObject.SetActive(false);

        autoShifter.gameObject.SetActive(false);
    }

    public void reverseInStraightLine()
    {
        YardTestName.text = "Straight line reversing";

        Transform straightPoint;

        // Integer Range(1, 4) gives 1, 2 or 3, and each value picks one of the three reversing
        // spots.
        int randomSpot = UnityEngine.Random.Range(1, 4);

        if(randomSpot == 1)
        {
            straightPoint = reverseSSpot1;
        }
        else if(randomSpot == 2)
        {
            straightPoint = reverseSSpot2;
        }
        else
        {
            straightPoint = reverseSSpot3;
        }

        playerVeh.rigid.position = new Vector3(straightPoint.position.x, myYpos.y, straightPoint.position.z);

        playerVeh.rigid.rotation = straightPoint.rotation;
        yardTest();
        Invoke("reversestraightText", 1.0f);

        reversestraight = true;

        // Mirrors are kept on both by flag and by toggle, so the five-point observation does not
        // switch them off during reversing.
        keepScreenMirrorsOn = true;

        keepMirrorsOnToggler.isOn = true;

        playerVeh.StartEngine();

        updateUI = true;

        stateValue = 3;

        ignitionState = IgnitionState.OnState;

        maxRotation = onSRot;

        isRotatingPositive = currentRotation < maxRotation;

        rotTime = true;

        reversestraightObj.SetActive(true);
    }

    /// <summary>
    /// Sets up the starting-procedure test with a random starting state. The parking brake is on or
    /// off with equal chance, and its lever is rotated to 60 or 20 degrees on Z. Without a physical
    /// wheel, half the time a random gear is engaged, otherwise neutral is shown for a manual
    /// gearbox. doneBtn then lets DoneStarting send the result to testFeedback.
    /// </summary>
    public void StartProcedure()
    {
        YardTestName.text = "Start Up Preocedure";
        playerVeh.rigid.position = new Vector3(yardSpot.position.x, myYpos.y, yardSpot.position.z);
        playerVeh.rigid.rotation = yardSpot.rotation;
        yardTest();

        if (UnityEngine.Random.Range(1, 3) == 1)
        {
            playerVeh.pbrakeon = false;
            playerVeh.handbrakeInput = 0;
            pbrakeObj.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 20f);
            pbrakeImage.sprite = pbOffSprite;
        }
        else
        {
            playerVeh.pbrakeon = true;
            playerVeh.handbrakeInput = 1;
            pbrakeObj.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 60f);
            pbrakeImage.sprite = pbOnSprite;
        }

        if (!physicalSteeringWheel)
        {

            if (UnityEngine.Random.Range(1, 3) == 1)
            {
                // Range(0, 3) gives 0, 1 or 2 for SetGearState.
                int randomPrank = UnityEngine.Random.Range(0, 3);
                playerVeh.NGear = false;
                SetGearState(randomPrank);
            }
            else
            {
                // Visual prank: If not auto, make sure knob is visually at Neutral.
                if (!autoTranny.isOn)
                {
                    engageNeutral();
                }
            }
        }

        lockedState();

        Invoke("startUpText", 1f);

        doneBtn.SetActive(true);
        IgnImage.sprite = ignSprite;
        starprocedure = true;

        // When k53Start is off it is turned on, and lockedState runs again so gear changes are
        // locked under the K53 rules as well.
        if(k53Start == false) //Just to standardize deactivating gear transitions if platform is PC...driving mode in this case
        {
            k53Start = true;
            lockedState();
        }
    }

    public void DoneStarting()
    {
        // In mode 1 the button confirms an armed rescue. In other modes it submits the yard test,
        // but only once the engine is running.
        if (mode == 1)
        {
            if (canRescue)
            { 
                InvokeRescueNow(); 
                doneBtn.SetActive(false); 
            }
        }
        else
        {
            if (playerVeh.engineRunning)
            {
                testFeedback();
            }
            else
            {
                showGenNoticeFree("You have not started the vehicle's engine");
            }
        }
    }

    public void ParallelParking()
    {
        SetupParkingSession();
    }

    public void ResetParkingTest()
    {
        // Alternates between the two parking spots, so spotIndex goes 0, 1, 0 and so on.
        spotIndex = (spotIndex + 1) % 2;

        SetupParkingSession();
    }

    private void CheckSideParkIndicate()
    {
        // A missing indication takes priority. The kerb-side notice is shown only when the player
        // did indicate and the current spot is sideParkSpot1.
        if (!indicated)
            showGenNotice("You did not indicate your intention to turn", 5);
        else if (currentSpot == sideParkSpot1)
            showGenNotice("You did not indicate the kerb's side!", 3);
    }

    private void SetupParkingSession()
    {
        Transform activeSpot;

        // spotIndex 0 selects sideParkSpot1; any other value selects sideParkSpot2.
        if(spotIndex == 0)
        {
            activeSpot = sideParkSpot1;
        }
        else
        {
            activeSpot = sideParkSpot2;
        }
        // Teleport to starting position
        YardTestName.text = "Parallel Parking";
        playerVeh.rigid.position = new Vector3(activeSpot.position.x, myYpos.y, activeSpot.position.z);
        playerVeh.rigid.rotation = activeSpot.rotation;

        // Velocities are cleared after the teleport so the car does not keep its earlier motion at
        // the new spot.
        playerVeh.rigid.linearVelocity = Vector3.zero;
        playerVeh.rigid.angularVelocity = Vector3.zero;

        yardTest();
        Invoke("sideParkText", 1f);

        // Set test flags
        atTheSpot = false;
        // atTheSpot is cleared so arrival has to be detected again for this attempt.
        sidepark = true;

        // Sync gauges
        updateUI = true;
        stateValue = 3;
        playerVeh.StartEngine();

        ignitionState = IgnitionState.OnState;
        maxRotation = onSRot;
        isRotatingPositive = currentRotation < maxRotation;
        rotTime = true;

        parallelParkObj.SetActive(true);
    }

    public void InclineStarting()
    {
        togglerIndicator.SetActive(false);

        // The incline state is cleared before the teleport: the counter goes back to 3 and enough
        // and stopped are both false.
        StopIncline.counter = 3;

        inclineStart.enough = false;

        inclineStart.stopped = false;

        YardTestName.text = "Incline Starting";

        playerVeh.rigid.position = new Vector3(inclineStartSpot.position.x, myYpos.y, inclineStartSpot.position.z);

        playerVeh.rigid.rotation = inclineStartSpot.rotation;
        yardTest();
        Invoke("inclineStartText", 1f);

        inclinestart = true;

        playerVeh.StartEngine();

        updateUI = true;

        stateValue = 3;

        ignitionState = IgnitionState.OnState;

        maxRotation = onSRot;

        isRotatingPositive = currentRotation < maxRotation;

        rotTime = true;
    }

    public void rightIndicate() // Right Indicator Event
    {
        // The blind-spot check runs only when overtaking is off, the vehicle is on a lane,
        // Difficulty is above 0 and isThreePoint is set.
        if (!canOverTake && laneTrans != null && Difficulty.value > 0 && isThreePoint)
        {
            rightMonitorIndiBlindSpotCheck();
        }

        audioSource.clip = indiClip;//indicator sound clip

        audioSource.Play();//indicator sound working

        if (inIntersection)// right indicator inside a junction
        {
            // Indicating inside a junction counts as late: both accusation flags are set and
            // lateIndi(true) is called.
            indicated = true;

            indicateIntersectionAccused = true;

            lateIndi(true);

            accusedIndicate = true;
        }
        else
        {
            // MONITORING: Start braking sequence monitoring when indicating to turn
            if (enableBrakingSequenceMonitoring && !canOverTake)
            {
                // Starts tracking the braking sequence for the coming turn, with both of its
                // phases reset.
                isApproachingTurn = true;
                brakingPhaseOneComplete = false;
                downshiftComplete = false;
            }

            // indicateSpot records where the signal began. wasOutOfTheRoad records whether there
            // was no lane at that moment.
            indicateSpot = playerTransform.position;

            indicated = true;

            rightIndicator = true;

            if (laneTrans == null)
            {
                wasOutOfTheRoad = true;
            }
            else wasOutOfTheRoad = false;
        }

        // Any running signal timeout is stopped so the new indication is not cancelled by an
        // earlier timer.
        if (signalTimeoutCoroutine != null) StopCoroutine(signalTimeoutCoroutine);

        // The switch sprite is only reassigned when it differs from the target sprite.
        if (theSwitch.sprite != leftSprite)
        {
            theSwitch.sprite = leftSprite;
        }
    }

    public void leftIndicate() // Indicator Event
    {
        if (!canOverTake && laneTrans != null && Difficulty.value > 0 && isThreePoint)// canoverTake is basically for when it was disabled and test relied on a lane-change
        {
            leftMonitorIndiBlindSpotCheck();
        }

        audioSource.clip = indiClip;//indicator sound clip

        audioSource.Play();//indicator sound working

        if (inIntersection)// left indicator inside a junction
        {

            indicateIntersectionAccused = true;

            indicated = true;

            lateIndi(true);

            accusedIndicate = true;
        }
        else
        {
            // MONITORING: Start braking sequence monitoring when indicating to turn
            if (enableBrakingSequenceMonitoring && !canOverTake)
            {
                isApproachingTurn = true;
                brakingPhaseOneComplete = false;
                downshiftComplete = false;
            }

            indicateSpot = playerTransform.position;

            indicated = true;

            // indicated is shared by both sides. rightIndicator set to false is what marks this as
            // a left signal.
            rightIndicator = false;

            if (laneTrans == null)
            {
                wasOutOfTheRoad = true;
            }
            else wasOutOfTheRoad = false;
        }

        if (signalTimeoutCoroutine != null) StopCoroutine(signalTimeoutCoroutine);

        if (theSwitch.sprite != rightSprite)
        {
            theSwitch.sprite = rightSprite;
        }
    }

    public void OpenYard()
    {
        // Stores "yards" as 1 and saves at once.
        PlayerPrefs.SetInt("yards", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Handles leaving a stop zone. After a proper stop it clears the stop state, then either warns
    /// about missing cross-traffic checks or uses up checkedBothSides for the next junction.
    /// Without a stop it raises a stop accusation when allowed, unless the vehicle is reversing. A
    /// level crossing also sets the camera's auto-look targets, right to lookLeftCamera and left to
    /// lookRightCamera.
    /// </summary>
    public void exitStopZ(bool canAccuseStop, bool isLevelCross)
    {
        if (stopped)
        {
            stopped = false;

            hooted = false;

            stopTime = 0;

            if (pushed) pushed = false;

            // Skipped at Difficulty 0, after the game has ended and while a reset is in progress.
            if (Difficulty.value > 0 && !gameEnded && !isResetting)
            {
                if (!checkedBothSides && !accusedLevelCross && !rescueTime && !isLevelCross)// the left/right observation must be complete before entering the intersection
                {
                    showGenNotice("You need to check cross traffic (right & left) before entering the intersection", 1);
                }
                else if (!isLevelCross)
                {

                    // checkedBothSides is used up here, so each junction needs its own pair of
                    // checks.
                    checkedBothSides = false;
                }

            }

        }
        else// right/left observation before crossing a stop-line
        {
            if (canAccuseStop && !rescueTime)
            {

                // A direction of -1 means reversing, which never raises a stop accusation.
                if (playerVeh.direction != -1)
                {
                    accuseStop();
                }

                eyeImg.enabled = false;
            }
        }

        if (isLevelCross)
        {
            RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.checkRightOnAutoLook = lookLeftCamera;
            RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.checkLeftOnAutoLook = lookRightCamera;
        }

        distText.text = "";
    }

    public void checkStops()
    {
        showGenNotice("You did not stop at the stop sign!", 240);
    }

    public void checkSpeed()
    {
        // Latches one accusation per time over the limit. For example, with a limit of 60,
        // reaching 65 accuses once, staying at 65 adds nothing, and dropping to 59 re-arms it. At
        // exactly the limit neither branch changes the latch.
        if (!accusedSpeed && playerVeh.speed > speedLimit)
        {
            accuseSpeed();
            accusedSpeed = true;
        }

        if (accusedSpeed && playerVeh.speed < speedLimit)
        {
            accusedSpeed = false;
        }
    }

    public void ThreePointCount(string point)
    {
        // Only shows the given text as a free notice.
        showGenNoticeFree(point);
    }

    //Hood opening reset old game functionality
    public void closeHood()
    {
        // Hides the bonnet view, gives the cursor back to gameplay and unpauses if the game is
        // paused.
        hoodBonnetObj.SetActive(false);
        SetCursorForGameplay();
        if (isPaused) togglePause();
    }
    
    public void openHood()
    {
        // Shows the bonnet view and switches the cursor to UI mode. It does not pause the game.
        hoodBonnetObj.SetActive(true);
        SetCursorForUI();
    }
}
