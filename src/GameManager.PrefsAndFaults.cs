using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;
using MalbersAnimations.Controller.AI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XR.Haptics;

public partial class GameManager : MonoBehaviour
{
    private void LoadPlayerPrefs()
    {
        clutchcontrol = (PlayerPrefs.GetInt("test") == 99) ? true : false;

        LoadMonitoringPreference();
        LoadShiftArrowsPreference();

        enableRpmMonitoring = PlayerPrefs.GetInt("RpmMonitoringPref", 0) == 1; //default value is off - 0
        if (rpmMonitorToggle != null)
        {
            rpmMonitorToggle.isOn = enableRpmMonitoring;
        }

        LoadIndicatorSwitchPrefs();

        if (clutchcontrol)
        { // full obsevation for clutch mode
            observeHalfOrFull = false;
            PlayerPrefs.SetInt("ObservationPref", 0);

            observationCheckToggle.isOn = false;
            observationCheckToggle.interactable = false;
        }
        else
        {
            observeHalfOrFull = PlayerPrefs.GetInt("ObservationPref", 1) == 1; // 1(full) as a default - so kids get a smooth experience
            observationCheckToggle.isOn = observeHalfOrFull;
        }

        enableTTS = PlayerPrefs.GetInt("enableTTS", 1) == 1;
        if (enableTTSToggle != null)
        {
            enableTTSToggle.isOn = enableTTS;
        }

        if (PCcontrols)
        {
            if(!isGamePad)
            {
                StallToggle.interactable = false;
                canStall = false;
            }
            else
            {
                if (isEthan)
                {
                    StallToggle.interactable = true;
                    canStall = (PlayerPrefs.GetInt("CanStallPref", 0) == 1);
                }
                else
                {
                    StallToggle.interactable = true;
                    canStall = (PlayerPrefs.GetInt("CanStallPref", 1) == 1);
                }

            }

        }
        else
        {
            canStall = (PlayerPrefs.GetInt("CanStallPref", 1) == 1);
        }

        if (StallToggle != null)
        {
            StallToggle.isOn = canStall;
        }

        int trafficSetting;
        if (PlayerPrefs.HasKey("traf"))
        {
            trafficSetting = PlayerPrefs.GetInt("traf", 0);
        }
        else
        {
            // No preference set, figure out default
            if (!monthlySub)
                trafficSetting = PlayerPrefs.GetInt("traf", 1); // default to enabled
            else
                trafficSetting = PlayerPrefs.GetInt("traf", 0); // default to disabled
        }

        // off if reversestraight
        if (mode == 2)
        {
            if (reversestraight)
            {
                trafficSetting = 0;
            }
            else if (movingoff)
            {
                trafficSetting = 1;
            }
        }

        if (trafficToggle != null)
        {
            trafficToggle.isOn = (trafficSetting == 1); // 1 = on, turn on traffic
            toggleTraffic();
        }

        if (pretripinspection)
        {
            startInCar = false;
            StartInCarToggle.isOn = startInCar;
        }
        else
        {
            startInCar = PlayerPrefs.GetInt("startincar", 1) == 1;
            StartInCarToggle.isOn = startInCar;
        }

        if (playerFPS)
        {
            playerFPS.playerStartsAsInVehicle = startInCar;
        }

        if (Difficulty.value == 0 || clutchcontrol)
        {
            useWarningToggle.isOn = PlayerPrefs.GetInt("usewarn", 0) == 1;
            toggleAccCount();
        }
        else
        {
            useWarningToggle.isOn = PlayerPrefs.GetInt("usewarn", 1) == 1;
            toggleAccCount();
        }

        if (useWarningToggle.isOn)
        {
            handleAccCount();
        }

        minNumberOfAICars = PlayerPrefs.GetInt("numberofaicars", 10);
        numberOfAIcarsSlider.value = minNumberOfAICars;

        if (clutchcontrol)
        {
            PlayerPrefs.SetInt("dif", 0);
            Difficulty.value = 0;
        }
        else if (RCC_Settings.Instance.mobileControllerEnabled)
        {
            Difficulty.value = PlayerPrefs.GetInt("dif", 0);
        }
        else
        {
            Difficulty.value = PlayerPrefs.GetInt("dif", 2);
        }

        DifficultyChange();

        LoadShowFeedbackState(); // gets player pref and sets up show feedback boolean
        LoadMainControllerState(); // gets player pref and sets up controller style

        selectedVehicle = PlayerPrefs.GetInt("PlayerVehicleIndex", 0);

        // RestoreVehicleType
        if ( selectedVehicle == 11)
        {
            AssignActiveVehicleType(2);
        }
        else
        {
            AssignActiveVehicleType(1);
        }

        numgears = PlayerPrefs.GetInt("numgears");

        isHuge = PlayerPrefs.GetInt("size") == 1;

        if (testing)
        {
            PCcontrols = (PlayerPrefs.GetInt("mcon", 1) == 1);
        }
        else
        {
            PCcontrols = true;
        }

        if (PCcontrols && BCG_EnterExitSettings.Instance != null)
        {
            BCG_EnterExitSettings.Instance.mobileController = false;
        }

        if (PlayerPrefs.GetInt("life") == 1)
        {
            monthlySub = false;
        }

        if (monthlySub)
        {
            tempsub = false;
            tempsubTime = PlayerPrefs.GetFloat("tempsubtime", tempsubStartTime);
        }
        else
        {
            storeBtn.SetActive(false);
        }

            if (physicalSteeringWheel)
            {
                k53Start = true;
                IgnImage.gameObject.SetActive(false);
            }
            else if (clutchcontrol)
            {
                k53Start = false;
            }
            else
            {
                k53Start = PlayerPrefs.GetInt("k53start", 0) == 1;
                if (k53Start) { lockedState(); }
            }

        ignitionToggle.isOn = k53Start;
        if (k53Start)
        {
            IgnImage.sprite = ignSprite;
            lockedState();
        }
        else
        {
            updateUI = true;
            ignitionState = IgnitionState.OnState;
            stateValue = 3;
        }

            gastoggle.isOn = PlayerPrefs.GetInt("gastype", 1) == 1;
            gasToggle();

        // Handle car mirror preference
        renderMirrors = PlayerPrefs.GetInt("mirrors", 0) == 1;
        carMirrorsToggle.isOn = renderMirrors; // This visually updates the toggle
        RefreshMirrorVisuals(renderMirrors); // Manually trigger the visual refresh

        hideDistTraffic = PlayerPrefs.GetInt("disttraf", 1) == 1;
        distantTrafficHideToggle.isOn = hideDistTraffic;

       if ( (!monthlySub) || isEthan)
       {
            autoTranny.isOn = PlayerPrefs.GetInt("auto", 0) == 1;

                if (autoTranny.isOn)
                {
                    StallToggle.isOn = false;
                    canStall = false;
                    StallToggle.interactable = false;
                }
                else
                {
                    StallToggle.interactable = true;
                }

       }
       else
       {
            autoTranny.isOn = PlayerPrefs.GetInt("auto", 1) == 1;

                if (autoTranny.isOn)
                {
                    StallToggle.isOn = false;
                    canStall = false;
                    StallToggle.interactable = false;
                }
                else
                {
                    StallToggle.interactable = true;
                }

       }

       if (!isEthan)
       {
            mddown.value = PlayerPrefs.GetInt("mobcon", 2); // 2 - a default
            switchMobileControl();
       }

    }

    private void retriveUseFuelPref(){
    if (fuelConsumptionToggle != null)
        {
            // In clutch mode the toggle is locked; otherwise the saved preference stays editable.
            bool useFuel;

            if (clutchcontrol)
            {
                useFuel = PlayerPrefs.GetInt("FuelConsumptionPref", 0) == 1;
                fuelConsumptionToggle.interactable = false;
            }
            else
            {
                useFuel = PlayerPrefs.GetInt("FuelConsumptionPref", 0) == 1;
            }

                // Apply to UI and Vehicle
                fuelConsumptionToggle.isOn = useFuel;
                    if (playerVeh != null)
                        playerVeh.useFuelConsumption = useFuel;

        }
    }

    private void ActivatePlayerVehicleClass()
    {
        // Now, activate the specific car(s) based on the saved index
            // Ensure selectedVehicle is derived from the same authoritative source if needed,
            // or rely on PlayerPrefs.GetInt("PlayerVehicleIndex") which should be correct.

        selectedVehicle = PlayerPrefs.GetInt("PlayerVehicleIndex", 0);

            if (PlayerPrefs.GetInt("mode") == 2) // Yard mode
            {
                int chosenCarCode = PlayerPrefs.GetInt("code", 0);  // this is integer containing the code from the start screen
                int vehicleArrayIndex = -1;

                switch (chosenCarCode)  // my own figured codes
                {
                    case 8:      // progresss mini/VW Golf
                        vehicleArrayIndex = 0;
                        break;
                    case 10:    // datsun/ toyota
                        vehicleArrayIndex = 6;
                        break;
                    case 14:    // weird pop and go
                        vehicleArrayIndex = 10;
                        break;
                    default:
                        vehicleArrayIndex = 0; // Default or fallback if code is unexpected
                        break;
                }

                // Validate the index before array access
                if (vehicleArrayIndex != -1 && vehicleArrayIndex < Cars.Count && Cars[vehicleArrayIndex] != null)
                {
                    Cars[vehicleArrayIndex].SetActive(true);
                }
                else
                {
                    Debug.LogError($"[GameManager] Yard Mode: Car at index {vehicleArrayIndex} is missing or out of range! (cose: {chosenCarCode})");
                }
            }
    }

    private void ActivatePlayerVehicle()
    {
        selectedVehicle = PlayerPrefs.GetInt("PlayerVehicleIndex", 0);

            // assign vehicle given curerent mode
            if (PlayerPrefs.GetInt("mode") == 2) //yard mode
            {

            if (Cars.Count > 0 && Cars[0] != null)
            {
                ActivatePlayerVehicleClass();

            }
            else
            {
                Debug.LogError("[GameManager.Start] Yard Mode: Cars[0] is missing or list empty!");
            }

        }

            else

            {

                // looks clunky but k53 cars match their index
                //so activate the variable placed car
                if (selectedVehicle >= 0 && selectedVehicle < Cars.Count && Cars[selectedVehicle] != null)
                {
                    Cars[selectedVehicle].SetActive(true);

                    if (selectedVehicle == 11)
                    {
                        Cars[0].SetActive(true);
                        RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.gameObject.SetActive(false); // turn off drivers cam
                        bikeCamera.SetActive(true);
                        leftMirrorCameraObject.SetActive(true);
                        rightMirrorCameraObject.SetActive(true);
                        rearMirrorCameraBorder.SetActive(false);
                        rearMirrorCameraObject.SetActive(false);
                        beltUp();
                    }
                    else if (selectedVehicle == 10)
                    {
                        rearMirrorCameraBorder.SetActive(false);
                    }

                }
                else
                {
                    Debug.LogError($"[GameManager.Start] Driving Mode: Invalid PlayerVehicleIndex ({selectedVehicle}) or car missing. Activating fallback Cars[0].");

                    // Fallback: try to activate Cars[0] if the retrieved index was bad, to prevent no car.
                    // This ensures SOME vehicle might be active even on error.
                    if (Cars.Count > 0 && Cars[0] != null)
                    {
                        Cars[0].SetActive(true);
                    }
                    else
                    {
                        Debug.LogError("[GameManager.Start] Fallback Cars[0] is also missing or list empty!");
                    }
                }

            }
    }

    private void OnDeviceChanged(InputDevice device, InputDeviceChange change)
    {
        // We only care about controllers here
        if (!(device is Gamepad) && !(device is Joystick)) return;

        switch (change)
        {
            case InputDeviceChange.Added:
                isGamePad = true;
                showGenNoticeFree($"Controller connected: {device.displayName}");

                // Set smoothing to zero to disable the effect instantly.

                playerVeh.keyboardThrottleSmoothing = 0f;
                playerVeh.keyboardBrakeSmoothing = 0f;
                break;
            case InputDeviceChange.Removed:
                showGenNoticeFree($"Controller disconnected: {device.displayName}");

                isGamePad = false;
                StopVehicleHaptics(); //as a gamepad was used previously for practice
                playerVeh.keyboardThrottleSmoothing = savedKeyboardThrottleSmoothingValue;
                playerVeh.keyboardBrakeSmoothing = savedKeyboardBrakeSmoothingValue;
                break;

            case InputDeviceChange.Reconnected:

                showGenNoticeFree($"Controller reconnected: {device.displayName}");
                isGamePad = true;

                playerVeh.keyboardThrottleSmoothing = 0f;
                playerVeh.keyboardBrakeSmoothing = 0f;

                break;
        }
    }

    public void SetAuthStatus(bool isSubscribed, bool isLifetime)
    {
        // 1. Save the new status to PlayerPrefs if the purchase was confirmed successfully
        if (isSubscribed)
        {
            PlayerPrefs.SetInt("subd", 1);
        }

        if (isLifetime)
        {
            PlayerPrefs.SetInt("life", 1);
        }

        // FORCE the save to disk immediately so the data persists even if the app is killed
        PlayerPrefs.Save();

        // 2. Run the subscription check, which reads the new status and updates the game state (unlocks features).
        CheckSubscriptionStatus();
    }

    public void CheckSubscriptionStatus()
    {
        // 1. Determine local trial status (does not depend on IAP auth)
        bool isLocallyActiveTrial = (TrialManager.Instance != null && TrialManager.Instance.IsTrialActiveLocally());

        // 2. Get authoritative IAP purchase status
        bool isSubscribedIAP = PlayerPrefs.GetInt("subd", 0) == 1;
        bool isLifetimeIAP = PlayerPrefs.GetInt("life", 0) == 1;

        if (isLifetimeIAP || isSubscribedIAP || (isLocallyActiveTrial && PlayerPrefs.GetInt("tempsub", 0) == 0) || !monthlySub)
        {
            if (isLifetimeIAP || isSubscribedIAP)
            {
                // --- Case 1: Official IAP Purchase (Highest Priority) ---
                tempsub = false;

                if (subdDiscription != null) subdDiscription.text = "Premium features active. Manage your subscriptions in the Store app.";
                if (tempsubText != null) tempsubText.gameObject.SetActive(false);
            }
            else if (isLocallyActiveTrial)
            {
                // --- Case 2: Local 1-Hour Trial Active ---
                tempsub = true;

                if (subdDiscription != null) subdDiscription.text = "You are currently on a 1-hour trial. Upgrade for permanent access.";

                // Resume countdown timer from saved value or initialize it if this is the first time we see it
                if (PlayerPrefs.HasKey("tempsubtime"))
                {
                    tempsubTime = PlayerPrefs.GetFloat("tempsubtime");
                }
                else
                {
                    tempsubTime = tempsubStartTime;
                    PlayerPrefs.SetFloat("tempsubtime", tempsubTime);
                }

                if (tempsubText != null) tempsubText.gameObject.SetActive(true);


                Invoke("notifyTrial", 7);
            }

            // Common unlocks for Subscribed or Trial Status
            if (trainObj != null) trainObj.SetActive(true);


            if (!PCcontrols && interioBtn != null) interioBtn.SetActive(true);


            subscribed = true;

            // Hide all purchase buttons
            if (subBtn != null) subBtn.SetActive(false);
            if (buyBtn != null) buyBtn.SetActive(false);
            if (buyBtn2 != null) buyBtn2.SetActive(false);
            if (trialBtn != null) trialBtn.SetActive(false);
        }
        else
        {
            // Case 3: Free User OR Expired Local Trial (neither IAP nor local trial active)

            subscribed = false;
            LockPremiumFeatures();



            // Only show trial button if the local trial is NOT currently active
            if (trialBtn != null && !isLocallyActiveTrial)
            {
                trialBtn.SetActive(true);
            }


        }

        PlayerPrefs.Save();
    }

    // Flow 2
    public void ResetBeginnerMOde()
    {

        fader.SetActive(true);
        greatdone = false; // a new lesson was just initiated

        arrivedone = false;  // alert the player that they have finished the first lesson

        Invoke("gameEndedFalse", 1); // to make a smooth non abrupt transittion
    }

    public void InvokeRestartForTrial()
    {
        UnlockPremiumFeaturesForTrial(); // Unlock ALL premium features

        Invoke("Restart", 1); // restart the game the smooth way
    }

    private void TrySpawnPedestrian()
    {
        // Only when pedestrians are on and the spawn interval has passed.

        if (pedToggle.isOn && Time.time > lastPedSpawnCheckTime + pedSpawnInterval)
        {
            lastPedSpawnCheckTime = Time.time;

            // Clean up the list (remove nulls and pedestrians pedScript has hidden, but NEVER remove by index from the element list)
            activePeds.RemoveAll(item => item == null || !item.activeSelf);

            if (activePeds.Count < maxActivePeds && hiddenPeds.Count > 0)
            {
                Transform validSpot = null;
                float closestValidDistance = float.PositiveInfinity;
                Vector3 playerPos = playerTransform.position;

                // 3. Find a valid spot
                foreach (var spot in pedsSpawnPoints)
                {
                    // Check distance from other active peds
                    bool isSafe = true;
                    foreach (var ped in activePeds)
                    {
                        if ((spot.position - ped.transform.position).sqrMagnitude < minSafeSpawnDistanceSqr)
                        {
                            isSafe = false;
                            break;
                        }
                    }

                    if (isSafe)// and the spot is close to player
                    {
                        float dist = (spot.position - playerPos).sqrMagnitude;
                        if (dist < closestValidDistance)
                        {
                            closestValidDistance = dist;
                            validSpot = spot;
                        }
                    }
                }

                // 4. Spawn
                if (validSpot != null)
                {
                    GameObject pedToSpawn = hiddenPeds[0];
                    hiddenPeds.RemoveAt(0);

                    pedToSpawn.transform.position = validSpot.position;
                    pedToSpawn.transform.rotation = validSpot.rotation;
                    pedToSpawn.SetActive(true);

                    // Assign target if needed

                    var pedAnimalAIMounter = pedToSpawn.transform.GetChild(0);
                    if (pedAnimalAIMounter != null && pedAnimalAIMounter.childCount > 0)
                    {
                        GameObject human = pedAnimalAIMounter.GetChild(0).gameObject;
                        pedScript = human.GetComponent<MAnimalAIControl>();
                        if (pedScript != null) pedScript.Target = validSpot;
                    }

                    activePeds.Add(pedToSpawn);
                }
            }
        }
    }

    public void LockPremiumFeatures()

    {

        BlockHighWay(); // block highway
        mirrorsToggler.isOn = false; // Disable real mirror for free users

        autoTranny.interactable = false;

        

        Difficulty.interactable = false;
        if (Difficulty.value != 0)
            Difficulty.value = 0; // Easy

        if (!autoTranny.isOn)
            PlayerPrefs.SetInt("auto", 1); // Automatic

        

        pedToggle.interactable = false;
        if (pedToggle.isOn)
            pedToggle.isOn = false; // Off

        

        if ( !AutomaticClutchToggle.isOn)
        {
            AutomaticClutchToggle.isOn = true;
            PlayerPrefs.SetInt("automaticclutchy", 1); // to automatic
        }

        
        trafficToggle.interactable = false;
        if (trafficToggle.isOn)
            trafficToggle.isOn = false;



        lockSigns();

        controller.interactable = false;

        mddown.value = 2; // Set to slider value
        switchMobileControl();

        ignitionToggle.interactable = false;
        interioBtn.SetActive(false);

    }

    private void UnlockPremiumFeaturesForTrial()

    {

        PlayerPrefs.SetInt("gastype", 1); // Real gas for trial

        gastoggle.interactable = true;

        

        controller.interactable = true;

        ignitionToggle.interactable = true;

        pedToggle.interactable = true;

        Difficulty.interactable = true;

        AutomaticClutchToggle.interactable = true;

        trafficToggle.interactable = true;

        PlayerPrefs.SetInt("mobcon", 2); // Set to hybrid

        PlayerPrefs.SetInt("auto", 0); // manual

        interioBtn.SetActive(true);
    }

    private void LoadFuelLevel()
    {

        if(playerVeh == null)
        {
            return;
        }
        // for premium, contrary to deafults on playervehicle - nofuel, 20L tank
        if (subscribed || !monthlySub || tempsub) // Adjusted subscription condition
        {
            playerVeh.fuelTank = PlayerPrefs.GetInt("gasLevel", (int)playerVeh.fuelTankCapacity);
        }
        else // Free user configuration
        {
            playerVeh.fuelTankCapacity = 20; // Restrict to 20L
            playerVeh.fuelTank = PlayerPrefs.GetInt("gasLevel", 20); // Default to 20L if not set

            // Ensure saved fuelTank does not exceed the free limit
            if (playerVeh.fuelTank > 20)
            {
                playerVeh.fuelTank = 20;
            }
        }

    }

    private void LoadScore()
    {
        score = PlayerPrefs.GetInt("score", 200); // more the open lesson

            if (testing)
            {
                score = 5000;
            }
            handleScore();

    }

    public void accuseMiniCwrongturn()
    {
        showGenNotice("You are to ever proceed left of the mini circle center", 240);
    }

    public void ToggleOrbit()
    {
    }

    public void PlayerFailedToYield()
    {
        showGenNotice("You must yield to oncoming traffic before turning!", 240);
    }

    public void blindSpotUp()
    {
        if (targetCamera != null)
        {
            Rect cameraRect = targetCamera.rect;
            cameraRect.x = 0f; // Start at left edge
            cameraRect.y = 0.5f; // Start at middle height (adjust as needed)
            cameraRect.width = 1f; // Full width
            cameraRect.height = 0.5f; // Half height (adjust as needed)
            targetCamera.rect = cameraRect;
        }
    }

    public void blindSpotOff()
    {
        if (targetCamera != null)
        {
            Rect cameraRect = targetCamera.rect;
            cameraRect.x = 0.3f; // Center horizontally
            cameraRect.y = 0.8f; // Near the top
            cameraRect.width = 0.4f;
            cameraRect.height = 0.2f;
            targetCamera.rect = cameraRect;
        }
    }

    public void DifficultyChange()

    {

        // Safety Check: Beginner cannot use Monitoring or Observation checks.
        if (Difficulty.value == 0) // or clutch
        {
            ApplyBeginnerChecks();
        }

        else if (Difficulty.value == 1)
        {
            ApplyIntermediateChecks();
        }
        else // hard
        {
            ApplyAdvancedChecks();
        }

        if (Difficulty.value <= 1)
        {
            if (rpmMonitorToggle != null) enableRpmMonitoring = false;
            if (observationCheckToggle != null) observeHalfOrFull = false;
        }
        else
        {
            // Only read from UI if on Hard

            if (rpmMonitorToggle != null) enableRpmMonitoring = rpmMonitorToggle.isOn;
            if (observationCheckToggle != null) observeHalfOrFull = observationCheckToggle.isOn;
        }

        PlayerPrefs.SetInt("dif", Difficulty.value);

    }
    public void checkCrossTurn(int index) // Cross traffic triggers an alert given index
    {
        if (playerInFourWaysStop && indexOnFWQueue > 0) // Check if player is at a 4-way stop and not first in queue
        {
            accuseWaitTurnFourWays(index);
        }

    }

    public void accuseSharpTurnIndicate()

    {
        showGenNotice("You do not have to indicate when approaching sharp turns", 1);
        accusedSharpTurnIndicate = true;
        AttemptToCancelIndicator();
    }

    public void accuseWaitTooLongFourWays()
    {
        if (!hazardUsed)
        {
            showGenNotice("Please do not wait anylonger once your safe turn comes", 1);
        }
    }
    public void startInCarToggle()
    {
        startInCar = StartInCarToggle.isOn;

        PlayerPrefs.SetInt("startincar", startInCar ? 1 : 0);
    }

    public void placeTriangles()
    {
        if (isHuge)
        {
            if (!inIntersection)
            {
                if (!hazardUsed && hazardAtTouble)
                {
                    showGenNotice("You should have hazard lights on by the time you place triangles!", 240 );
                }
                if (!RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle)
                {
                    tri1Obj.SetActive(true);
                    tri2Obj.SetActive(true);

                    tri1Obj.transform.parent = null;
                    tri2Obj.transform.parent = null;

                    trianglePlaced = true;
                }
                else
                {
                    if (PCcontrols)
                    {
                        showGenNoticeFree("Tip: You need to get off the vehicle to place triangles!");
                    }

                }

            }
            else // hazards acknowledged, also placed triangles are much rhetorical
            {
                showGenNoticeFree("Tip: Hazard lights alone are enough when you are near or inside an intersection");
                trianglePlaced = true;

            }

        }
    }
    public void accNoPBfiveSec()
    {
        if (mode == 1)
        {
            showGenNotice("You need to apply the parking brake when stationary for any length of time", 2);
            return;
        }

        if (!starprocedure)
        {
            showGenNotice("You need to apply the parking brake if stationary for any length of time", 5);
        }
    }

    public void IsOTDone()
    {
        if (checkOvertakeIndicate)
        {
            if (laneTrans != null) // mini circle, pass left checks
            {
                if (indicated)
                {
                    canCancelSignal = true;
                }
                else
                {
                    showGenNotice("You did not indicate your intention to return to lane!", 5);
                    accusedOvertakeSignal = true;
                }
            }

            overtook = false;
        }

    }

    public void HandleSolidWhiteCrossed()
    {
        if (isHandling1Line) return;

        StartCoroutine(SolidWhiteLineCooldownCoroutine());
    }

    public void Handle2WhiteSolidLinesCrossed()
    {
        if (isHandling2Lines) return;

        StartCoroutine(White2SolidLineCooldownCoroutine());
    }

    public void Handle3WhiteLinesCrossed()
    {
        if (isHandling3Lines) return;

        StartCoroutine(White3LinesCooldownCoroutine());
    }

    private IEnumerator SolidWhiteLineCooldownCoroutine()
    {
        isHandling1Line = true;
        solidCrossed = true;
        solidCrossAccused = true;

        if (canOverTake)
        {
            showGenNotice("You are not to cross these yellow lines for the purpose of overtaking!", 240);
        }
        else
        {
            showGenNotice("You are to only cross this solid line when passing a stationary object or accessing a property on the other side!", 240);
        }
        yield return new WaitForSeconds(15); // this cooldown gives the defliection time to rightfully happen
        solidCrossed = false;
        solidCrossAccused = false; // Reset accused flag once same road detected
        isHandling1Line = false;
    }

    private IEnumerator White2SolidLineCooldownCoroutine()
    {
        isHandling2Lines = true;
        solidCrossed = true;
        solidCrossAccused = true;

        if (canOverTake)
        {
            showGenNotice("Careful! You are not to cross these two solid lines for the purpose of overtaking!", 240);
        }
        else
        {
            showGenNotice("You are to only cross these two solid lines when passing a stationary object or accessing a property on the other side!", 240);
        }

        yield return new WaitForSeconds(15);
        solidCrossed = false;
        solidCrossAccused = false; // Reset accused flag once same road detected
        isHandling2Lines = false;
    }

    private IEnumerator White3LinesCooldownCoroutine()
    {
        isHandling3Lines = true;
        whiteCrossed = true;
        whiteCrossAccused = true;
        accusedStrandle = true;

        if (canOverTake)
        {
            showGenNotice("Careful! You may only cross these lines to overtake when the broken line is on your side and it is safe to do so.", 240);
        }
        else
        {
            showGenNotice("You may not cross or straddle the lines when the solid line is on your side!", 240);
        }

        yield return new WaitForSeconds(15);
        whiteCrossed = false;
        whiteCrossAccused = false; // Reset accused flag once same road detected
        isHandling3Lines = false;
    }

    public void checkStartIndi()
    {
        if (indicated)
        {
            if (rightExit && !rightIndicator)
            {
                accuseIndicateMislead();
                rightExit = false;

                if (movingoff)
                {
                    subTextPanel.text = "You did not acurately indicate your intention to enter the public road"; testFailed();
                }
            }
            else if (leftExit && rightIndicator)
            {
                accuseIndicateMislead();
                leftExit = false;

                if (movingoff)
                {
                    subTextPanel.text = "You did not acurately indicate your intention to enter the public road"; testFailed();
                }
            }
            canCancelSignal = true;
        }
        else // not indicated, and left or right exit is true
        {
            if (leftExit || rightExit)
            {
                accuseIndEnterPR();
                if (movingoff)
                {
                    subTextPanel.text = "You did not indicate your intention to enter the public road"; testFailed();
                }
                leftExit = false;
                rightExit = false;
            }

        }
    }

    public void indiToggler()
    {
        if (indiScroll.value == 1)
        {
            theSwitch.sprite = leftSprite;
            playerVeh.indicatorsOn = RCC_CarControllerV3.IndicatorsOn.Left;
            leftIndicate();
        }
        else if (indiScroll.value == 0)
        {
            theSwitch.sprite = rightSprite;
            playerVeh.indicatorsOn = RCC_CarControllerV3.IndicatorsOn.Right;
            rightIndicate();
        }
        else
        {
            theSwitch.sprite = middleSprite;
            playerVeh.indicatorsOn = RCC_CarControllerV3.IndicatorsOn.Off;

            // Clear a failed auto-cancel of the indicator
            if (failedToAutoCancelIndicator) {
                failedToAutoCancelIndicator = false;
            }

            cancelledSignal = true; indicated = false;

            canMonitor3pointTurnSequence = true; // when player stops indicating, we can atleast check for the first condition of three point turn
            audioSource.clip = turnOff;
            audioSource.Play();
        }
    }

    public void playTrainHorn()
    {
        TrainAudioSource.clip = trainHorn;
        TrainAudioSource.Play();
    }

    public void SpawnOnComingTraffic() // just now being invoked
    {
        Invoke("SpawnOnComingTrafficNow", 1);
    }

    public void showAnchor()
    {
        Anchor.SetActive(true);
    }
    public void hideAnchor()
    {
        if (!beltChecked && !PCcontrols)
        {
            Anchor.SetActive(false);
        }
    }

    public void AccuseYellowLate()
    {
        showGenNotice("Yellow light crossing is only allowed if stopping was unsafe - which was not the case now!", 240);
    }

    public void checkForYield()
    {
        yieldChecked = true;

        if (!stopped)
        {
            showGenNotice("You did not yield pedestrians already at the pedestrian crossing!", 240);
        }
    }

    public void accuseIndEnterPR()
    {
        showGenNotice("You did not indicate your intention to enter the public road!", 5);
    }

    public void fillUp()

    {
        if (canFill) // if the trigger bool is true, which it has to be
        {
            if (!playerVeh.engineRunning)

            {

                fillUP = true; // go fill up
            }
            else
            {
                accuseGas(); // approached with engine running
            }
            beenToGas = true;
        }

    }

    public void effectDamage(float damageValue, bool hasDevisor)
    {
        if (!coolOff)
        {
            if (!gameJustStarted)
            {
                if (Difficulty.value > 0) // not beginner
                {

                    // 1. Force enable the script if it's off
                    if (!miniFix.enabled)
                    {
                        miniFix.enabled = true;
                    }

                    if (!hasDevisor)
                    {
                        damage += (Difficulty.value < 2) ? (damageValue / 2) : damageValue; // more damage on hard mode

                    }
                    else
                    {
                        float halfDamage = (damageValue / 2);
                        damage += (Difficulty.value < 2) ? (halfDamage / divisor) : (damageValue / divisor);
                    }

                    damageSlider.value = damage;

                    fixedNow = false; // will be true if player takes wheel to fixing garage
                    coolItOff();

                    // Damage became so much and car too dazed 
                    if (damage > 100)
                    {
                        subTextPanel.text = "The test vehicle is sadly wrecked!";
                        testFailed();
                    }

                }
            }

        }
    }

    public void applyPBrake() //takes into account two modes - automatic or manual
    {
        string tipText = autoTranny.isOn ? "Tip: Apply the parking brake, select park and turn off the engine" : "Tip: Apply the parking brake, select neutral and turn off the engine";
        showGenNoticeFree(tipText);
    }
    public void pbrakeCkickSprite()
    {
        pbrakeImage.sprite = (playerVeh.pbrakeon) ? pbOnSprite : pbOffSprite;
        audioSource.clip = (playerVeh.pbrakeon) ? pBrakeClickOn : pBrakeClickOff;
        audioSource.Play();
    }
    public void accuseGas()
    {
        showGenNotice("You need to turn the engine off first before refilling fuel!", 5);
    }
    public void InvokeResetDriveMode()
    {
        fader.SetActive(true);
        Invoke("resetDriveMode", 1);
    }

    public void invokeRealMirrors()
    {
        Invoke("toggleReaMirrors", 0.5f);
    }
    public void emailShare()
    {
        sendEmail("", "Do have a look at K53 Simulator", "Hi, You may want to have a look at K53 Simulator, a new, ever evolving 3D game/simulation based on SA's K53 driving manual. Link: https://play.google.com/store/apps/details?id=com.examplestudio.simulator");

    }

}
