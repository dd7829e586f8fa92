/*
 * Drives the driving-test feedback for this GameManager part. Task and fault messages go out
 * through showGenNotice and showGenNoticeFree, while the lane, intersection, indicator and
 * observation methods judge the player's signalling against lane data. assignTurnLanes and
 * checkDirection fill lane fields that CheckIndicatedTurn and checkIndicator read later, and
 * InvokeLaneTransNull clears laneTrans and correctLane 0.3 seconds after an indicator check.
 * Traffic methods move AI cars out of pooled lists into spawnedAICars and switch them on and off.
 * The remaining methods handle dashboard malfunctions, getting in and out, UI panels, links and
 * settings saved through PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.EventSystems;

public partial class GameManager : MonoBehaviour
{
    public void  accuseNoCrossMiniCCenter()
    {
        // Shown only above difficulty 0; the lowest level skips this notice.
        if (Difficulty.value > 0)
        {
            showGenNotice("You should not crossed off the center of a mini circle", 240);
        }
    }
    public void startAndGo ()
    {
        // Sets the vehicle's finalRatio to 3 before prompting the player to drive on.
        playerVeh.finalRatio = 3;

          showGenNoticeFree("Great! Release the parking brake and drive on without rolling backwards");
    }

    void gasNoEngine()
    {
        showGenNoticeFree("Tip: The engine is off - and this modern vehicle does not need priming as it self-primes");
    }

    void  accuseIndicateStart()
    {
        showGenNotice("You should indicate when entering a public road!", 240);
    }

    public void  AccuseRedLight()
    {
        showGenNotice("You crossed while the light was red!", 240);
    }

    void  testText()
    {
        // Runs 1 second after driveMode through Invoke by method name, so renaming this method
        // breaks that call; the task text appears only at difficulty 0.
        if (Difficulty.value == 0)
        {
            showGenNoticeFree("Task: Defensively drive to and park at the blue marker spot on the map");

        }


    }

    void inclineStartText()
    {
        showGenNoticeFree("Task: Drive up the incline and park just before the stop sign");

    }

    void  startUpText()
    {

        showGenNoticeFree("Task: Start up this vehicle following the K53 starting procedure");


    }

    void  threePointTurnText()
    {
        showGenNoticeFree("Task: Use the 3 point turn to turn the vehicle around");

        // Clears isResetting once the three-point-turn task text is shown.
        isResetting = false;
    }

    void  ClutchControlText()
    {
        showGenNoticeFree("Task: Explore basic vehicle controls");


    }

    void preTripInspectionText()
    {
        showGenNoticeFree("Task: Perform a full K53 pre-trip inspection in the correct order");

    }

    void movingOffText ()
     {		showGenNoticeFree("Task: Move off and drive to the T-Junction by the left");

    }

    void sideParkText ()
     {		showGenNoticeFree("Task: Reverse into and side park without colliding the poles behind you");

    }

    void reversestraightText()
     {		showGenNoticeFree("Task: Reverse in a straight line over to the white block behind you");

    }

    public void AlleyCenterParkedText()
     {
        string message;
        // isReversedMission picks the exit end of the alley: the left end when reversed, the right
        // end otherwise.
        if (alleyDocking.isReversedMission)
        {
            message = "There! Now drive out to the block by the left end of the alley.";
        }
        else
        {
            message = "There! Now drive out to the block by the right end of the alley.";
        }
        showGenNoticeFree(message);
    }

    void alleyDockText ()
     {
        // The reverse-in prompt appears only while missionsCompleted is 0 or 1; later missions get
        // no text here.
        if (missionsCompleted==0 || missionsCompleted==1)
        {
            showGenNoticeFree("Reverse into the alley and park at the center spot.");

        }

    }

    void forgottenHB ()
    {		showGenNotice("You forgot to release the parking brake!", 1);

        // Unlike the other notices here, a forgotten parking brake also ends the test through
        // testFailed, after the notice is queued.
        testFailed();
    }

    void  forgottenStartVeh()
    {
        showGenNotice("You have not started the vehicle's engine!", 1);
    }

    void  hbPakingAccuse()
    {
        showGenNotice("You forgot to engage the hand brake!", 2);
    }


    public void  accuseYield ()
    {
        showGenNotice("You did not yield to traffic already near or in the intersection!", 240);

    }

    public void  AccuseStopNoTraffic()
    {
        showGenNotice("You do not have to stop at yield signs if there are no other road users in or near the intersection!", 1);

    }

    void  accuseReleaseThrottle()
    {
        showGenNotice("You should release the gas pedal when changing gears!", 1);

    }

    /// <summary>
    /// Tracks whether the player faces along laneTrans. The dot product of two unit forward vectors
    /// is the cosine of the angle between them, so 0.85 accepts roughly 32 degrees either way, and
    /// inside an intersection the result is forced false. Only a change of state is acted on. The
    /// first time the player lines up with a lane while correctLane is null, that lane and its
    /// laneCheck become the reference until InvokeLaneTransNull clears correctLane.
    /// </summary>
    void  checkDirection()
    {
        if (laneTrans != null)
        {
            bool shouldBeFacingSameDirection = (!inIntersection) &&
                                             (Vector3.Dot(playerTransform.forward, laneTrans.forward) > 0.85f);

            if (shouldBeFacingSameDirection != facingTheSameDirection)
            {
                facingTheSameDirection = shouldBeFacingSameDirection;

                if (facingTheSameDirection && (correctLane == null))
                {
                    correctLane = laneTrans;
                    laneCheckOT = correctLane.gameObject.GetComponent<laneCheck>();
                }
            }
        }
    }

    /// <summary>
    /// Reads the lanes reachable from laneTrans for CheckIndicatedTurn. For a side with no lane,
    /// the camera's auto-look check for that side follows hasDepot; for a side that has a lane, the
    /// flag keeps whatever value it had. The final flags are copied into lookLeftCamera and
    /// lookRightCamera. With no laneTrans, both auto-look checks are set true and the look fields
    /// keep their old values.
    /// </summary>
    public void  assignTurnLanes(bool  hasDepot)
    {
        // Cleared first so that a missing laneTrans leaves no lanes behind from a previous
        // junction.
        rightLane = null;
        leftLane = null;

        if (laneTrans != null)
        {
            lanecheck = laneTrans.GetComponent<laneCheck>();
            rightLane = lanecheck.myrightLane;
            leftLane = lanecheck.myleftLane;

            if (rightLane == null)
            {
                if (hasDepot == false)
                {
                    RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.checkRightOnAutoLook = false;
                }
                else
                {
                    RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.checkRightOnAutoLook = true;
                }
            }
            if (leftLane == null)
            {
                if (hasDepot == false)
                {
                    RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.checkLeftOnAutoLook = false;
                }
                else
                {
                    RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.checkLeftOnAutoLook = true;
                }
            }
            lookLeftCamera = RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.checkLeftOnAutoLook;
            lookRightCamera = RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.checkRightOnAutoLook;

        }
        else
        {
            lanecheck = null;
            RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.checkRightOnAutoLook=true;
            RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.checkLeftOnAutoLook = true;
        }
    }
    public void  resetCamera()
    {
        // Both the scene manager and its active camera are checked, so this does nothing before a
        // camera exists.
        if (RCC_Singleton<RCC_SceneManager>.Instance && RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera)
        {
            RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.ResetCameraVariables();
        }
    }

    public void SetCanStall(bool value)
    {
        // Stores the choice as 1 or 0 under CanStallPref and saves it at once.
        canStall = value;
        PlayerPrefs.SetInt("CanStallPref", canStall ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Rolls for a needle malfunction unless one is already active or mode is 2. Range(1, 7)
    /// returns 1 to 6, so the hit chance is 1 in 6. Within a hit, Range(0, 2) makes the needle
    /// stuck half the time, and malfunctionInt is drawn from 1 to 4. wLightOn is also set, which
    /// keeps tryWarningLight from rolling again while it stays set.
    /// </summary>
    void tryNeedlesMulfunction ()
     {
		if (isMalfunctioning==true || mode==2)
		{
			return;
		}

        if (UnityEngine.Random.Range(1, 7) == 3)
        {
			if (UnityEngine.Random.Range(0, 2) == 0)
            {
                stuckNeedle = true;
            }

            isMalfunctioning = true;
            malfunctionInt = UnityEngine.Random.Range(1, 5);
            fixedNow = false;
            wLightOn = true;


        }
    }

    /// <summary>
    /// Only one fault is rolled at a time: the method returns while wLightOn is set, when there are
    /// no warning lights, or in mode 2. Range(1, 5) gives 1 to 4, so a warning light comes on 1
    /// time in 4. The other 3 in 4 fall through to the needle roll, whose own 1 in 6 makes a needle
    /// fault 3/4 × 1/6 = 1 in 8 per call.
    /// </summary>
    public void  tryWarningLight()
    {
        if (wLightOn == true || warningLights.Count==0 || mode==2)
        {
            return;
        }

        if (UnityEngine.Random.Range(1, 5) == 4)
        {
            warningLightIndex = UnityEngine.Random.Range(0, warningLights.Count);
            fixedNow = false;
            wLightOn = true;
            // The chosen light is flagged as on either way, but it turns red only when the K53
            // start procedure is not in use or the ignition is already on.
            if (k53Start == false || ignitionState==IgnitionState.OnState)
            {
                warningLights[warningLightIndex].color = Color.red;

            }

            // miniFix is enabled so the player has a way to clear the fault; it is left alone when
            // already enabled.
            if (miniFix.enabled == false)
            {
                miniFix.enabled = true;
            }
        }
        else
        {
            tryNeedlesMulfunction();
        }
    }

    /// <summary>
    /// Returns every mirror, blind-spot and side-look flag to its unchecked state and empties the
    /// mirror sequence, so the next manoeuvre is judged from scratch. The list is null-checked
    /// because it may not exist yet, and the eye image is hidden only when it is present and shown.
    /// </summary>
    public void ResetObservationState()
    {

        leftBlindSpotChecked = false;
        rightBlindSpotChecked = false;

        isFivePoint = false;
        isThreePoint = false;
        checkedLeftMirror = false;
        checkedRightMirror = false;
        if (mirrorsCheckSequenceList != null)
        {
            mirrorsCheckSequenceList.Clear();
        }
        Observed = false;
        ObservedInPart = false;
        checkedMirrors = false;
        checkedLeft = false;
        checkedRight = false;
        checkedSideCount = 0;
        isLookingSideToSide = false;

        if (eyeImg != null && eyeImg.enabled)
        {
            eyeImg.enabled = false;
        }
    }

    /// <summary>
    /// Judges the observation done before indicating right in a 3-point turn, once each time
    /// canMonitor3pointTurnSequence is armed. Only the first failing rule is reported: a left
    /// blind-spot check, then a missing right blind-spot check, then a mirror sequence whose last
    /// entry is not CheckedRightMirror. For example, a sequence ending CheckedLeftMirror,
    /// CheckedRightMirror passes, while one ending CheckedRightMirror, CheckedLeftMirror fails.
    /// </summary>
    void rightMonitorIndiBlindSpotCheck()
    {
        if (!canMonitor3pointTurnSequence) return;

        bool needsSideMirrorCheck = false;
        // The mirror rule applies only when the keep-mirrors toggle is off and mirrors are
        // visible. In TPS camera mode visibility comes from the screen mirrors object; in any
        // other mode it comes from renderMirrors.
        if (!keepMirrorsOnToggler.isOn)
        {
            needsSideMirrorCheck = (RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.cameraMode == RCC_Camera.CameraMode.TPS)
                                    ? screenMirrors.activeSelf
                                    : renderMirrors;
        }

        if (leftBlindSpotChecked && canBlindSpot)
        {
            showGenNotice("You should only check the blind spot to the side you are turning!", 3);
        }
        else if (!(rightBlindSpotChecked && canBlindSpot))
        {
            showGenNotice("Incomplete 3-point observation: Right blind spot was not checked before indicating.", 3);
        }
        else if (needsSideMirrorCheck)
        {
            if (!(mirrorsCheckSequenceList.Count > 0 && mirrorsCheckSequenceList[mirrorsCheckSequenceList.Count - 1] == "CheckedRightMirror"))
            {
                showGenNotice("Incomplete 3-point observation: Check the right mirror just before the right blind spot.", 3);
            }
        }

        // Disarmed and reset whatever the outcome, so a second flick of the indicator does not
        // repeat the judgement.
        canMonitor3pointTurnSequence = false;
        ResetObservationState();
    }

    /// <summary>
    /// Mirror image of rightMonitorIndiBlindSpotCheck for a left indication; here the skip of the
    /// mirror rule is driven by the keepScreenMirrorsOn field.
    /// </summary>
    void leftMonitorIndiBlindSpotCheck()
    {
        if (!canMonitor3pointTurnSequence) return;

        bool needsSideMirrorCheck = false;
        if (!keepScreenMirrorsOn)
        {
            needsSideMirrorCheck = (RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.cameraMode == RCC_Camera.CameraMode.TPS)
                                    ? screenMirrors.activeSelf
                                    : renderMirrors;
        }

        if (rightBlindSpotChecked && canBlindSpot)
        {
            showGenNotice("You should only check the blind spot to the side you are turning!", 3);
        }
        else if (!(leftBlindSpotChecked && canBlindSpot))
        {
            showGenNotice("Incomplete 3-point observation: Left blind spot was not checked before indicating.", 3);
        }
        else if (needsSideMirrorCheck)
        {
            // The last recorded mirror must be CheckedLeftMirror, and an empty list fails as well.
            if (!(mirrorsCheckSequenceList.Count > 0 && mirrorsCheckSequenceList[mirrorsCheckSequenceList.Count - 1] == "CheckedLeftMirror"))
            {
                showGenNotice("Incomplete 3-point observation: Check the left mirror just before the left blind spot.", 3);
            }
        }

        canMonitor3pointTurnSequence = false;
        ResetObservationState();
    }

    public void  resetCheckBothSidesBools()
    {
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.checkLeftOnAutoLook = true;
        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.checkRightOnAutoLook = true;
    }

    public void gotInIntersection()
    {
        // Ignored while gameJustStarted. The heading is stored and checkPositioning runs before
        // inIntersection becomes true; from then on checkDirection reports the player as not
        // facing the lane.
        if (gameJustStarted)
            return;

        StoreCurrentDirection(playerTransform.forward);
        checkPositioning();
        inIntersection = true;
        intersectionIndi.enabled = true;
        if (intersectionSC!=null)
        {
            // The player is added to the intersection's list only once. Add appends, so the list
            // order is the arrival order that the queue notice below reads.
            if (!intersectionSC.vehiclesInIntersection.Contains(playerTransform.gameObject))
            {
                intersectionSC.vehiclesInIntersection.Add(playerTransform.gameObject);

                added = true;
            }
        }

        // At four-way stops on difficulty 0 or 1, the player's queue place is announced. Index 0
        // means the player arrived first and enables the wait-time check; otherwise the place
        // shown is the index plus one, so index 2 reads as number 3.
        if (playerInFourWaysStop ==true && Difficulty.value<2)
        {
            if (intersectionSC.vehiclesInIntersection[0] == playerTransform.gameObject)
            {
                showGenNoticeFree("You arrived first");
                canCheckFoursWaitTime = true;
            }
            else
            {
                showGenNoticeFree("You are number " + (1 + intersectionSC.vehiclesInIntersection.IndexOf(playerTransform.gameObject)).ToString() + " on the queue");
            }
        }

 
    }

    /// <summary>
    /// Marks the signal as given. The timing notices appear only on difficulty 2 with a lane set:
    /// indicating inside an intersection is reported first, and otherwise the early warning shows
    /// unless the player had been off the road.
    /// </summary>
    void earlyIndi (bool  inIntersect)
    {
        indicated = true;

        if (laneTrans!=null)
        {
            if (Difficulty.value == 2)
            {
                if (inIntersect==true)
                {
                    showGenNoticeFree("Note: You started indicating inside an intersection - which is too late!");
                    inIntersect = false;
                }
                else if (wasOutOfTheRoad==false)
                {
                    showGenNoticeFree("Mind you do not start indicating too early");
                }
            }
        
        }
        
    }

    /// <summary>
    /// Same rules as earlyIndi, but the non-intersection case uses the too-late wording.
    /// </summary>
    void  lateIndi(bool  inIntersect)
    {
        indicated = true;

        if (laneTrans!=null)
        {
            if (Difficulty.value == 2)
            {
                if (inIntersect == true)
                {
                    showGenNoticeFree("You started indicating inside an intersection - which is too late!");
                    inIntersect = false;
                }
                else if (wasOutOfTheRoad == false)
                {
                    showGenNoticeFree("Mind you do not start indicating too late");
                }
            }
        
        }
        
    }

    /// <summary>
    /// changedToRight true means the lane change was to the right. An indicator on the other
    /// side is misleading, and no indicator at all is a plain miss.
    /// </summary>
    public void checkLaneChangeIndicator(bool changedToRight)
    {
        // With no indicator at all, the lane change counts as a plain miss and accusedIndicate is
        // set.
        if (!indicated)
        {
            accusedIndicate = true;
            accuseIndicateLaneChange();
        }
        else
        {
            // The live indicator state on the active vehicle decides the rest. The opposite signal
            // is misleading, an indicated flag with no matching signal is a miss, and only a
            // matching signal lets the signal be cancelled. For a change to the right, Left on
            // gives a mislead, Off gives a miss, and Right on sets canCancelSignal.
            bool rightSignalOn = RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.indicatorsOn == RCC_CarControllerV3.IndicatorsOn.Right;
            bool leftSignalOn = RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.indicatorsOn == RCC_CarControllerV3.IndicatorsOn.Left;
            if (changedToRight && (leftSignalOn))
            {
                accuseIndicateMislead();
            }
            else if (!changedToRight && (rightSignalOn))
            {
                accuseIndicateMislead();
            }
            else if ((changedToRight && !rightSignalOn) || (!changedToRight && !leftSignalOn))
            {
                accuseIndicate();

            }
            else
            {
                canCancelSignal = true;
            }


        }

    }

    /// <summary>
    /// Judges the signal for a turn at the junction ahead. Both paths set accusedIndicate, run
    /// CheckIndicatedTurn, clear firstIndiCheck, zero indicateDist and schedule InvokeLaneTransNull
    /// by method name 0.3 seconds later, so laneTrans and correctLane are dropped shortly after the
    /// check.
    /// </summary>
    public void  checkIndicator()
    {
        if (!indicated)
        {
            accusedIndicate = true;
            accuseIndicate();

            Invoke("InvokeLaneTransNull", 0.3f);

            indicateDist = 0;

            CheckIndicatedTurn();

            if (firstIndiCheck == true)
            {
                firstIndiCheck = false;
            }

        }

        else
        {

            accusedIndicate = true;
            // A signal already faulted as given inside the intersection is not judged again: the
            // flag is consumed and the method returns before the distance check and the lane
            // clearing.
            if (indicateIntersectionAccused)
            {
                indicateIntersectionAccused = false;

                return;
            }

            // Squared distances avoid a square root, so a limit of 30 units would be stored as
            // 900. If the distance between indicateSpot and the player's current position is
            // beyond the maximum, the signal was early; if it is under the minimum, it was late.
            // Neither remark is made on the first check.
            indicateDist = (indicateSpot - playerTransform.position).sqrMagnitude;
            if (indicateDist > squaredIndicateMaxThreshold)
            {
                if (!firstIndiCheck)
                {
                    showGenNoticeFree("Mind you do not start indicating too early.");
                }
            }
            else
            if (indicateDist < squaredMinDistToDestThreshold)
            {

                if (!firstIndiCheck)
                {
                    showGenNoticeFree("Mind you do not start indicating too late.");
                }
            }


            if (firstIndiCheck == true)
            {
                firstIndiCheck = false;
            }

            CheckIndicatedTurn();

            canCancelSignal = true;


            Invoke("InvokeLaneTransNull", 0.3f);

            indicateDist = 0;

        }
    }

    /// <summary>
    /// Compares the lane the player entered, newLane, with the lanes assignTurnLanes found; it is
    /// skipped when isIn is set or no lanecheck was read. With the right indicator, entering the
    /// left lane is a wrong-way turn, and any lane other than the right one is an intersection
    /// fault. The left indicator applies the same rules mirrored, and a right turn under a left
    /// signal also runs the right-turn yield check. A side with no lane is not judged.
    /// </summary>
    void CheckIndicatedTurn()
    {
        if (lanecheck != null && !isIn)
        {
            if (rightIndicator)
            {
                if (rightLane != null && (newLane != rightLane))
                {
                    if (newLane == leftLane)
                    {
                        accuseIndiRTurnL();
                    }
                    else
                    {
                        accuseIntersectTurn();
                    }
                }
            }
            else
            {
                if (leftLane != null && (newLane != leftLane))
                {
                    if (newLane == rightLane)
                    {
                        accuseIndiLTurnR();
                        checkRightTurnYield();
                    }
                    else
                    {
                        accuseIntersectTurn();
                    }
                }
            }
        }

        // lanecheck is always cleared, so the next check needs a fresh assignTurnLanes.
        lanecheck = null;
    }

    /// <summary>
    /// Judges the signal for an overtake: no signal is a miss, and any signal other than right
    /// draws the right-indicator notice. canCancelSignal is set on every path except the early
    /// return for a signal already faulted inside an intersection.
    /// </summary>
    public void  checkIndicateOT()
    {
        if (!indicated)
        {
            accusedIndicate = true;
            accuseIndicateOT();
        }

        else
        {

            if (indicateIntersectionAccused)
            {
                indicateIntersectionAccused = false;

                return;
            }

            if (!rightIndicator)
            {
                showGenNotice("You need to indicate right to initiate overtake.", 1);

            }


        }
        canCancelSignal = true;


    }

    void checkRightTurnYield()
    {
        // Gives the yield notice once; rightTurnYielded then stays true, so repeated calls are
        // silent.
        if (rightTurnYielded == false)
        {
            showGenNotice("You need to yield to oncoming priority traffic that is closeby before turning right", 240);

            rightTurnYielded = true;
        }

    }

    /// <summary>
    /// Target of the delayed Invoke calls in checkIndicator; it is called by name, so the name must
    /// stay as it is.
    /// </summary>
    void  InvokeLaneTransNull()
    {
        laneTrans = null;
        correctLane = null;


    }

    public void toggleDistantTrafficHide()
    {
        // Copies the toggle into hideDistTraffic and stores it under disttraf as 1 or 0.
        hideDistTraffic = distantTrafficHideToggle.isOn;
        PlayerPrefs.SetInt("disttraf", hideDistTraffic ? 1 : 0);
    }

    public void gotIn()
    {
        // Parenting the triangles object to the vehicle makes it move with the car from now on.
        // The player marker is re-parented through ParentPlayerMarker, and the door icon is hidden
        // on PC controls.
        trianglesObj.transform.parent = playerVeh.transform;
        driver.SetActive(true);
        if (PCcontrols)
        {
            doorIcon.gameObject.SetActive(false);
        }

        ParentPlayerMarker();

        audioSource.clip = doorClose;
        audioSource.Play();

    }

    public void gotOut()
    {
        // Each leaving rule is judged on its own, so several notices can show at once: engine left
        // running, no neutral unless on a slope, and parking brake off. The seatbelt is then
        // reset, and the player marker moves to the first-person transform, taking its parent,
        // position and rotation.
        audioSource.clip = doorClose;
        audioSource.Play();
        if (playerVeh.engineRunning == true)
        {
            showGenNotice("You should not leave the engine running unattended!", 1);
        }

        if (!playerVeh.NGear)
        {
            if (isSlope == false)
            {
                showGenNotice("You did not select the neutral gear before leaving the vehicle!", 1);
            }

        }

        if (playerVeh.pbrakeon == false)
        {
            showGenNotice("You did not apply the parking brake before leaving the vehicle!", 2);
        }

        driver.SetActive(false);
        resetSBelt();
        if (PCcontrols)
        {
            doorIcon.gameObject.SetActive(true);
        }

        playerMarker.parent = fpsTrans;
        playerMarker.position = fpsTrans.position;
        playerMarker.rotation = fpsTrans.rotation;

    }

    public void  pbClicks ()
    {
        if (gameEnded==false && rescueTime==false)
        {
            // The click matches the brake's current state; no sound plays after the game ends or
            // during a rescue.
            audioSource.clip = (playerVeh.pbrakeon == true) ? pBrakeClickOn : pBrakeClickOff;
            audioSource.Play();

        }

        
    }

    public void resetFPS ()
     {
        // The GetInPos child is looked up once and cached. The rigidbody is moved only when both
        // exist, but overTakeAttempted is cleared either way.
        if (getInPos == null)
        {


            getInPos = playerTransform.Find("GetInPos");
        }

        if (fpsRigid != null && getInPos != null)
                {
            fpsRigid.position = getInPos.position;
            fpsRigid.rotation = getInPos.rotation;

        }
            

        overTakeAttempted = false;
    }

    public void  resetIndiToggler ()
    {

        // Only restores the switch sprite from the swipe detector and plays the off sound; the
        // vehicle's indicators are not changed here.
        theSwitch.sprite = swipeDetector.middleSprite;
        audioSource.clip = turnOff;
        audioSource.Play();
    }

    public void ResetIndiTogglerBtn()
    {
        // Unlike resetIndiToggler, this also turns the vehicle's indicators off and clears
        // failedToAutoCancelIndicator.
        theSwitch.sprite = middleSprite;
        playerVeh.indicatorsOn = RCC_CarControllerV3.IndicatorsOn.Off;
        audioSource.clip = turnOff;
        audioSource.Play();

        if (failedToAutoCancelIndicator == true)
        {
            failedToAutoCancelIndicator = false;
        }
      
    }

    public void shareThis()
    {
        // Each link method here opens the URL stored in its field through Application.OpenURL.
        Application.OpenURL(whatsAppStrings);


    }

    public void likeChristLink()
    {
        Application.OpenURL(selnoNoReconcileURL);
    }

    public void openLernersLink()
    {
        Application.OpenURL(learnersHelpeURL);
    }

    public void openPCversionLink()
    {
        Application.OpenURL(pcURL);
    }

    public void k53SIM()
    {
        
        Application.OpenURL(k53sim);
    }
    
    public void sendFeedBack()
    {
        Application.OpenURL(whatsAppStringsFeedback);


    }

    public void driveMode()
    {
        // Delayed by 1 second through Invoke by name, so testText must keep its name.
        Invoke("testText", 1);
    }

    public void lockSigns ()
    {
        // Each sign is hidden and replaced by a fresh, active copy of lockedSign at the same
        // position and rotation; every billboard is then shown.
        foreach (GameObject sign in signObjs)
        {
            sign.SetActive(false);

            Instantiate(lockedSign, sign.transform.position, sign.transform.rotation).SetActive(true);
        }

        foreach (GameObject board in billBoards)
        {
            board.SetActive(true);
        }
    }

    public void togglePedestrians()
    {
        // At game start the toggle only triggers a spawn attempt. Later, turning it off hides each
        // pedestrian's root object and remembers it in hiddenPeds.
        if (gameJustStarted)
        {
            TrySpawnPedestrian();
        }
        else if (!pedToggle.isOn) // switched on, TrySpawnPedestrian places them at the spawn points
        {
            // FindObjectsOfType returns only active objects by default, so pedestrians hidden
            // earlier are not collected again.
            foreach (var ped in FindObjectsOfType<pedScript>())
            {
                hiddenPeds.Add(ped.transform.root.gameObject);
                ped.transform.root.gameObject.SetActive(false);
            }
        }
        // Saved whichever branch ran, as 1 or 0 under pedest.
        PlayerPrefs.SetInt("pedest", pedToggle.isOn ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void toggleEngineStall()
    {
        canStall = StallToggle.isOn;
        // SetCanStall assigns the same value again and persists it.
        SetCanStall(canStall);
    }

    public void  subscribeToUnock()
    {
        showGenNoticeFree("You may kindly upgrade to unlock that sign");
    }

    public void  checkPBrakeUsage()
    {
        // Called when the parking brake is used. Above 0.2 units per second, the car was being
        // stopped with the parking brake. With no service brake held, the second notice shows only
        // once, because canCheckUsageStill is cleared. Afterwards pushed is reset, and the stop
        // line slider is hidden when the player is in a stop zone.
        if (playerVeh.Rigid.linearVelocity.magnitude > 0.2f)
        {
            showGenNotice("You need to use service brakes instead to bring a vehicle to halt",2);
        }

        if (playerVeh.brakeInput == 0 && canCheckUsageStill==true)
        {

            showGenNotice("You must still have the service brake depressed when applying the parking brake.", 1);
            canCheckUsageStill = false;

        }

        if (pushed == true)
        {
            pushed = false;
        }


        if (inStopZone==true)
        {
            if (stopLineSlider.gameObject.activeSelf)
            {
                stopLineSlider.gameObject.SetActive(false);
            }
        }
    }


    void spawnAIcars(string caller)
    {
        // Runs once, on the first call while traffic is enabled. Each pass takes a random spot out
        // of AIspawnSpots, records it in aiRespawnPoints and places a pooled car there, keeping
        // the car's own height. Spots and cars are removed as they are used, so none is reused,
        // and the loop stops early when either list runs dry: with initialNumberOfAICars at 5 but
        // only 3 spots, 3 cars spawn.
        if (firstSpawnDone == false && trafficToggle.isOn)
        {
            firstSpawnDone = true;

            for (int i = 0; i < initialNumberOfAICars; i++)
            {
                if (AIcars.Count == 0 || AIspawnSpots.Count == 0) break;

                int randomIndex = UnityEngine.Random.Range(0, AIspawnSpots.Count);
                Transform chosenSpawnSpot = AIspawnSpots[randomIndex];
                AIspawnSpots.RemoveAt(randomIndex);

                aiRespawnPoints.Add(chosenSpawnSpot);

                // AIcars[0] is removed at the end of the pass, so the next pass takes the
                // following car.
                GameObject carToActivate = AIcars[0];

                carToActivate.transform.position = new Vector3(chosenSpawnSpot.position.x, carToActivate.transform.position.y, chosenSpawnSpot.position.z);
                carToActivate.transform.rotation = chosenSpawnSpot.rotation;
                carToActivate.SetActive(true);

                spawnedAICars.Add(carToActivate);
                carToActivate.GetComponent<TrafficSimulation.VehicleAI>().mySpawnInfo = ("By SpawnAICars at " + chosenSpawnSpot.name);
                carToActivate.GetComponent<TrafficSimulation.VehicleAI>().callerOfme = caller;
                AIcars.Remove(carToActivate);

            }
        }
    }

    public void  adjustNumberOfAIcars()
    {
        // The slider value is kept unchanged in minNumberOfAICars but stored truncated to an int
        // under numberofaicars.
        minNumberOfAICars = numberOfAIcarsSlider.value;
        PlayerPrefs.SetInt("numberofaicars", (int)numberOfAIcarsSlider.value);
    }

    public void spawnMoreAICars()
    {
        // Spawns one car at a random nearby spot. It gives up when there are no spots or no pooled
        // cars, when the spot lies within the squared minimum spawn distance of the player, or
        // when a heavy-lane spot already holds a car.
        if (nearestSPlist == null || nearestSPlist.Count == 0 || (AIcars.Count == 0 && HeavyAIcarsList.Count == 0)) return;

        chosenSpawnSpot = nearestSPlist[UnityEngine.Random.Range(0, nearestSPlist.Count)];

        if (playerTransform != null && chosenSpawnSpot != null)
        {
            if ((chosenSpawnSpot.position - playerTransform.position).sqrMagnitude < squaredMinSpawnDistance)
            {
                return;
            }
        }

        if (chosenSpawnSpot.gameObject.tag == "heavyLane")
        {
            if (chosenSpawnSpot.GetComponent<checkAIcar>().aiCarhere) return;

            // On heavy lanes Range(1, 3) returns 1 or 2, so a heavy vehicle is picked half the
            // time when any remain; otherwise, or when none remain, a normal car is used.
            if (UnityEngine.Random.Range(1, 3) == 2 && HeavyAIcarsList.Count > 0)
            {
                int randomIndex = UnityEngine.Random.Range(0, HeavyAIcarsList.Count);
                carToActivate = HeavyAIcarsList[randomIndex];
                HeavyAIcarsList.RemoveAt(randomIndex);
            }
            else if (AIcars.Count > 0)
            {
                aiIndexSpawnMore = UnityEngine.Random.Range(0, AIcars.Count);
                carToActivate = AIcars[aiIndexSpawnMore];
                AIcars.RemoveAt(aiIndexSpawnMore);
            }
            else return;
        }
        else if (AIcars.Count > 0)
        {
            aiIndexSpawnMore = UnityEngine.Random.Range(0, AIcars.Count);
            carToActivate = AIcars[aiIndexSpawnMore];
            AIcars.RemoveAt(aiIndexSpawnMore);
        }
        else return;

        // Unlike spawnAIcars, the car takes the spot's full position, height included.
        carToActivate.transform.position = new Vector3(chosenSpawnSpot.position.x, chosenSpawnSpot.position.y, chosenSpawnSpot.position.z);
        carToActivate.transform.rotation = chosenSpawnSpot.rotation;
        carToActivate.SetActive(true);

        spawnedAICars.Add(carToActivate);
        carToActivate.GetComponent<TrafficSimulation.VehicleAI>().mySpawnInfo = ("By SpawnMore at " + chosenSpawnSpot.name);
        carToActivate.GetComponent<TrafficSimulation.VehicleAI>().callerOfme = "spwnMore";
    }

    /// <summary>
    /// Linear scan for the nearest pedestrian spawn point by squared distance. Null entries are
    /// skipped, and null is returned when the player or the list is missing or every entry is null.
    /// </summary>
    public Transform FindClosestPedSpawnSpot()
    {
        if (playerTransform == null)
        {
            Debug.LogError("PlayerTransform is not assigned in GameManager. Cannot find closest ped spawn spot.");
            return null;
        }
        if (pedsSpawnPoints == null || pedsSpawnPoints.Count == 0)
        {
            Debug.LogWarning("No pedestrian spawn points defined in GameManager. Cannot find closest spot.");
            return null;
        }

        Transform closestSpot = null;
        float minSqrDistance = Mathf.Infinity;
        Vector3 currentPosition = playerTransform.position;

        foreach (Transform spot in pedsSpawnPoints)
        {
            if (spot == null) continue;

            float sqrDistance = (spot.position - currentPosition).sqrMagnitude;
            if (sqrDistance < minSqrDistance)
            {
                minSqrDistance = sqrDistance;
                closestSpot = spot;
            }
        }

        return closestSpot;
    }

    public void toggleTraffic()
    {
        // The first time traffic is switched on, the initial wave spawns; after that the toggle
        // only activates or deactivates the cars already in spawnedAICars. Turning it off before
        // any spawn does nothing.
        trafEnabled = trafficToggle.isOn;
        PlayerPrefs.SetInt("traf", trafEnabled ? 1 : 0);
        if (trafEnabled == true)
        {
            if (firstSpawnDone==false)
            {
                spawnAIcars("GameManager.toggleTraffic");
            }
            else
            {
                foreach (GameObject AIcar in spawnedAICars)
                {
                    AIcar.SetActive(true);
                }
            }
            
        }
        else
        {
            if (firstSpawnDone==true)
            {
                foreach (GameObject AIcar in spawnedAICars)
                {
                    AIcar.SetActive(false);
                }
            }
            
        }
    }

    public void hooterUp()
    {
        // Assigns the hooter clip. The misuse notice shows only when hooting is not allowed right
        // now, a lane is known and no horse is near.
        audioSource.clip = hooter;

        if (canHooter == false && laneTrans!=null && horseHere==false)
        {
            showGenNotice("You should only use the hooter to warn of immediate danger", 1);
        }
    }

    public void ClearAllPlayerPrefs()
    {
        // Deletes every saved preference, including the traffic, pedestrian, stall and clutch
        // settings above, then restarts.
        PlayerPrefs.DeleteAll();
        Restart();
    }

    public void showModificationPanel()
    {
        RCC_CarControllerV3 carSettings = RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle;

        // Opens customization only when the demo instance and an active player vehicle both exist.
        if (RCC_CustomizationDemo.Instance && carSettings)
        {
            RCC_CustomizationDemo.Instance.EnableCustomization(carSettings);
        }

    }

    public void toggleClutchType()
    {
        if (playerVeh != null)
        {
            // Automatic clutch forces stalling off and locks its toggle. In manual mode the toggle
            // is unlocked, and every branch also resets stalling to off, so the player must switch
            // it on again.
            playerVeh.UseAutomaticClutch = AutomaticClutchToggle.isOn;


            if (AutomaticClutchToggle.isOn)
            {
                canStall = false; // Disable stalling in automatic mode
                StallToggle.isOn = canStall; // Update the toggle UI
                StallToggle.interactable = false;
            }
            else
            {
                if (PCcontrols == true)
                {
                    if (isGamePad == false || isEthan == false || physicalSteeringWheel == false)
                    {
                        StallToggle.interactable = true;
                        canStall = false;
                        StallToggle.isOn = canStall; // Update the toggle UI
                    }
                    else
                    {
                        StallToggle.interactable = true; // Enable the stall toggle in manual mode
                        canStall = false;
                        StallToggle.isOn = canStall; // Update the toggle UI
                    }
                }
                else
                {
                    StallToggle.interactable = true; // Enable the stall toggle in manual mode
                    canStall = false;
                    StallToggle.isOn = canStall; // Update the toggle UI
                }


            }

            // The on-screen clutch pedal is used only with touch controls and a manual gearbox; it
            // is hidden for automatic clutch and shown otherwise.
            if (PCcontrols == false)
            {
                if (clutchPedal != null)
                {
                    if (autoTranny.isOn==false)
                    {
                        clutchPedal.SetActive(!AutomaticClutchToggle.isOn); // Hide clutch pedal if automatic

                    }
                   
                }
            }

            // Saved as 1 or 0 under automaticclutchy, only when a vehicle exists.
            PlayerPrefs.SetInt("automaticclutchy", AutomaticClutchToggle.isOn ? 1 : 0);
            PlayerPrefs.Save();

        }
    }

    public void clearPause()
    {
        // Only unpauses; calling it while not paused changes nothing.
        if (isPaused == true)
        {
            togglePause();
        }
    }

    public void ToggleCursor()
    {
        // Visibility and lock mode change together: hidden means locked to the centre of the game
        // view, and shown means free with the default cursor.
        if (Cursor.visible)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }

    public void OpenStartPanel()
    {
        // Shows the start panel and gives it keyboard and gamepad focus. The first active Button
        // found in the panel, the panel itself included, is selected, and the cursor is freed when
        // RCC settings exist. The vehicle and camera input maps are then disabled so that only UI
        // input is read while the panel is open.
        if (StartPanel == null) 
        { 
            Debug.LogError("StartPanel is not assigned in GameManager!"); 
            return; 
        }
        
        StartPanel.SetActive(true);
        
        // Select first interactable button for keyboard/gamepad navigation
        Button firstButton = StartPanel.GetComponentInChildren<Button>(false);
        if (firstButton != null && EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(firstButton.gameObject);
        }
        
        // Enable mouse cursor over the UI panel
        if (RCC_Settings.Instance != null)
        {
            RCC_Settings.Instance.lockAndUnlockCursor = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
        
        // Switch input maps to UI so keyboard/gamepad navigate the menu
        var actions = RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance();
        if (actions != null)
        {
            actions.Vehicle.Disable();
            actions.Camera.Disable();
            actions.UI.Enable();
        }
        else
        {
            Debug.LogError("Input Actions instance is not available from RCC_InputManager!");
        }
    }

    public void OpenPCcontrolsPanel()
    {
        // Same steps as OpenStartPanel, applied to the PC controls panel.
        if (PCcontrolsPanel == null) 
        { 
            Debug.LogError("PCcontrolsPanel is not assigned in GameManager!"); 
            return; 
        }
        
        PCcontrolsPanel.SetActive(true);
        
        // Select first interactable button for keyboard/gamepad navigation
        Button firstButton = PCcontrolsPanel.GetComponentInChildren<Button>(false);
        if (firstButton != null && EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(firstButton.gameObject);
        }
        
        // Enable mouse cursor over the UI panel
        if (RCC_Settings.Instance != null)
        {
            RCC_Settings.Instance.lockAndUnlockCursor = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
        
        // Switch input maps to UI so keyboard/gamepad navigate the menu
        var actions = RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance();
        if (actions != null)
        {
            actions.Vehicle.Disable();
            actions.Camera.Disable();
            actions.UI.Enable();
        }
        else
        {
            Debug.LogError("Input Actions instance is not available from RCC_InputManager!");
        }
    }
}
