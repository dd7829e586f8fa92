/*
 * Runs the main menu and the vehicle-selection scene from one component. Awake works out which of
 * the two scenes is loaded, and OnEnable binds hotkeys from the shared UI input map to the same
 * handlers the on-screen buttons use. Choices such as mode, test, vehicle index, gears, size,
 * licence code and purchase flags are written to PlayerPrefs, where later scenes read them;
 * FadeToLevel then plays the fade and loads the scene. Access depends on edition flags and
 * subscription state: Start reads stored flags, store receipts or a server-checked code can raise
 * access, and a coroutine re-checks trial expiry every five seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.InputSystem; 
using UnityEngine.Networking; // <-- REQUIRED FOR SERVER VALIDATION

public class LevelChanger : MonoBehaviour
{
    /// <summary>
    /// FadeToLevel fills this with one random entry from k53Tips each time it shows the load
    /// screen.
    /// </summary>
    [Header("Loading Screen")]
    [SerializeField] private Text loadingTipText; 
    [SerializeField] private TextMeshProUGUI subText;

    /// <summary>
    /// Start overwrites this from the stored subd, life and driving-school expiry flags, so the
    /// Inspector value only lasts until Start runs. UpdatePersistentAuth sets it to true, and the
    /// class lock and trial checks read it.
    /// </summary>
    [Header("Microsoft B2B Restriction")]
    public bool isSubscribed;

    [SerializeField] private Text ESCtext;
    [SerializeField] private GameObject fullVersionBtn;

    [SerializeField] private GameObject upgradePanel;
    [SerializeField] private GameObject UpgradeToSchools;
    [SerializeField] private GameObject SchoolsEdition;
    [SerializeField] private GameObject PersonalEdition;
    
    [SerializeField] private Toggle YardTimerToggle;

    [Header("License Code Selection (Yard Mode)")]
    [SerializeField] private Toggle Code8;
    [SerializeField] private Toggle Code10;
    [SerializeField] private Toggle Code14;
    
    /// <summary>
    /// Stores the selected licence code as 8, 10 or 14. InitializeLicenseToggles treats a missing
    /// key as 8.
    /// </summary>
    private const string PREF_CODE_VALUE = "code";

    /// <summary>
    /// UpdateLicenseCode writes these gear/size pairs to the numgears and size prefs. The index in
    /// each tooltip is the Cars position that the code switches to: 0, 6 and 10.
    /// </summary>
    [Header("Default Vehicle Metadata")]
    [Tooltip("Gears for Code 8 (Index 0)")]
    public int code8_Gears = 5;
    public bool code8_isHuge = false;
    
    [Tooltip("Gears for Code 10 (Index 6)")]
    public int code10_Gears = 6;
    public bool code10_isHuge = true; 
    
    [Tooltip("Gears for Code 14 (Index 10)")]
    public int code14_Gears = 10;
    public bool code14_isHuge = true;

    [SerializeField] private GameObject pedLockIco;

    /// <summary>
    /// Awake replaces this with the stored isDrivingSchool pref once that key exists, and code
    /// activations rewrite it. After the first run on a device, changing it in the Inspector has no
    /// effect there.
    /// </summary>
    [Header("Driving School Edition")]
    public bool isDrivingSchool;
    public GameObject drivingSchoolBuyLinkObject;
    public string drivingSchoolBuyURL = "https://www.sim-vendor.example/"; 

    [Header("Online API Settings")]
    public string activationApiUrl = "https://sim-vendor.example/api/consume_code.php";

    /// <summary>
    /// A cafe build expires 24 hours after its first recorded launch. A demo build expires
    /// demoDurationMinutes after its first recorded launch. Both times are written once, in Awake.
    /// </summary>
    [Header("Demo & Cafe Edition")]
    public bool isCafe;
    public bool isDemo;
    [Tooltip("Duration of the demo in minutes")]
    public float demoDurationMinutes = 60f;
    public Text restrictionMessageText;
    public TextMeshProUGUI demoStatusText;
    public GameObject demoBuyLinkObject;
    public GameObject freeTrialButtonObject; 
    public string demoBuyURL = "https://sim-vendor.example/product/executive-edition/";

    /// <summary>
    /// Every stored date is written with DateTime.Now.ToString() and read back with
    /// DateTime.TryParse. Both use the current culture, so text that fails to parse takes the "no
    /// date" branch in each reader.
    /// </summary>
    private const string PREF_WEEKLY_CLASS_ID = "WeeklyClassID";
    private const string PREF_WEEKLY_CLASS_DATE = "WeeklyClassDate";
    private const string PREF_CAFE_START_TIME = "CafeStartTime";
    private const string PREF_DEMO_START_TIME = "DemoStartTime";
    private const string PREF_DS_EXPIRATION_DATE = "DSExpirationDate"; 

    /// <summary>
    /// SubmitSubscriptionCode reads this label's text, trims it, and sends it to the server.
    /// </summary>
    [SerializeField] private Text adminInputField;

    /// <summary>
    /// Only used by FadeToLevel, which picks one entry at random with Random.Range(0, Count); the
    /// upper bound is exclusive, so every entry can come up.
    /// </summary>
    private List<string> k53Tips = new List<string>
    {
        "Always check your interior rear-view mirror before applying the footbrake.",
        "Remember to check your rear-view mirrors every 5 to 8 seconds.",
        "Always check your blind spot by looking over your shoulder before changing lanes or turning.",
        "The strict sequence for a lane change is: Mirrors, Blind Spot, Indicator, Mirrors, Blind Spot, then Steer.",
        "When coming to a full stop, pull up the handbrake, select neutral, and only then release the footbrake.",
        "Avoid changing gears while cornering; establish your gear before entering the turn.",
        "Do not ride the clutch. Rest your left foot on the floorboard when not changing gears.",
        "Never coast with the clutch depressed or the gear in neutral, as you lose engine control.",
        "Prevent rolling back on inclines by mastering your clutch control and handbrake timing.",
        "If your vehicle stalls, immediately apply the handbrake, select neutral, and restart the engine.",
        "Use the push-and-pull method for steering. Never cross your arms over the steering wheel.",
        "Keep both hands on the steering wheel in the 10-and-2 or 9-and-3 position unless changing gears.",
        "Maintain a safe following distance using the 2 to 3-second rule. Increase this in wet conditions.",
        "At a four-way stop, the first vehicle to arrive and stop is the first to proceed.",
        "Always yield to traffic approaching from the right at a roundabout.",
        "Indicate your intention to turn or change lanes well in advance to warn other drivers.",
        "Always yield the right of way to pedestrians at a marked pedestrian crossing.",
        "Perform a comprehensive exterior and interior pre-trip inspection before beginning the test.",
        "Ensure your vehicle is perfectly roadworthy and in good working order before arriving at the testing center.",
        "Always obey all traffic signs, signals, and road markings without exception."
    };

    /// <summary>
    /// SetIsCode14Enabled and SetIsCode10Enabled mirror these two flags to PlayerPrefs.
    /// UpdateLicenseCode leaves at most one of them true: code 10 sets only the first, code 14 only
    /// the second, and code 8 clears both.
    /// </summary>
    [Header("Custom Persisted Settings")]
    [Tooltip("This boolean will be saved to PlayerPrefs for Code 14.")]
    public bool isCode14Enabled = false; 
    private const string IsCode14EnabledKey = "isCode14Enabled";

    [Tooltip("This boolean will be saved to PlayerPrefs for Code 10.")]
    public bool isCode10Enabled = false;
    private const string IsCode10EnabledKey = "isCode10Enabled";

    [Header("Build & Store Configuration")]
    [SerializeField] private string k53simSite = "https://sim-vendor.example";
    [SerializeField] private string fullVersion = "https://appgallery.cloud.huawei.com/uowap/index.html#/detailApp/YOUR_APP_ID?appId=YOUR_APP_ID";
    /// <summary>
    /// When both isIAPEnabled and hLite are false, the vehicle scene treats every user as
    /// subscribed. The menu scene looks only at isIAPEnabled.
    /// </summary>
    [SerializeField] private bool isIAPEnabled;
    /// <summary>
    /// When true, skips the weekly class lock, premium vehicle gating and store prompts.
    /// </summary>
    [SerializeField] public bool isNamibia; 
    [SerializeField] private bool hLite;
    /// <summary>
    /// Shown in place of storePanel when hLite is set, and the two panels are never shown together.
    /// </summary>
    [SerializeField] private GameObject storePanelDummy;
    public Text LicenceCodeText;
    public bool hasTrailer;
    public Toggle trailerNeededToggle;

    [Header("Store Panel UI")]
    [SerializeField] private GameObject subBtnDay;
    [SerializeField] private GameObject priceObjDay;
    public Text storePriceTextDay;
    [SerializeField] private GameObject subBtn2;
    [SerializeField] private GameObject buyBtn;
    [SerializeField] private GameObject subBtn;
    [SerializeField] private GameObject priceObj;
    [SerializeField] private GameObject priceObj2;
    [SerializeField] private GameObject priceObj3;
    [SerializeField] private GameObject restoreBtn;
    public Text storePriceText;
    public Text storePriceText2;
    public Text storePriceText3;
    [SerializeField] private GameObject storePanel;
    [SerializeField] private Text PremiumText;
    [SerializeField] private Text subscribeFirstText;
    [SerializeField] private Text subInviteText;
    [SerializeField] private Text subdDiscription;
    [SerializeField] private Text subBtnTxt;
    [SerializeField] private GameObject fetchingText;

    [Header("Vehicle Selection UI")]
    public Text vehicleName;
    public Text GearsN;
    public Text SpeedMx;
    public Text Weight;
    public Text priceText;
    public Text noiceText;
    public Text scoreText;
    [SerializeField] private GameObject buyVehBtn;
    [SerializeField] private GameObject DriveBtn;
    [SerializeField] private GameObject UnlockBtn;
    [SerializeField] private GameObject unlockBtnHLite;

    [Header("Mode & Test Selection UI")]
    [SerializeField] private GameObject modesPanel;
    [SerializeField] private GameObject testsObject;
    [SerializeField] private Dropdown ddown;
    [SerializeField] private Text goYardBtnText;

    [Header("General UI & System")]
    [SerializeField] private List<GameObject> Cars;
    [SerializeField] private Toggle mainConToggler;
    
    [Header("Yard Test Vehicles")]
    [SerializeField] public Toggle hatchbackToggle;      
    [SerializeField] public Toggle truckToggle;

    [SerializeField] private AudioSource aSource;
    [SerializeField] private AudioClip btnClick;
    [SerializeField] private AudioClip startEngineSound;
    [SerializeField] private GameObject faderObj;
    [SerializeField] private Animator animator;
    [SerializeField] private GameObject loadscreen;
    [SerializeField] private GameObject mobileCon;
    [SerializeField] private bool canShowModes;
    [SerializeField] private bool fader;

    /// <summary>
    /// Seeds the score pref the first time the vehicle scene opens. From then on, score holds the
    /// point balance that buyVeh spends.
    /// </summary>
    [SerializeField] private int defaultScore = 200;
    private int score = 200;
    [SerializeField] private int mm;
    [SerializeField] private int mmh;
    [SerializeField] private int con;
    [SerializeField] private int conInt;

    /// <summary>
    /// Position in Cars of the one car currently shown. It is saved as PlayerVehicleIndex whenever
    /// a vehicle is selected or a licence code is chosen.
    /// </summary>
    private int index = 0;
    /// <summary>
    /// FadeToLevel sets this, and OnFadeComplete reads it to load the scene after the fade
    /// animation.
    /// </summary>
    private int levelToLoad;

    [HideInInspector] public int price = 0;
    [HideInInspector] public int numGears = 5;
    [HideInInspector] public bool isHuge = false;
    /// <summary>
    /// The access flag that the gates actually check. It can be forced true when no store is
    /// configured, while isSubscribed reflects stored purchases or activations.
    /// </summary>
    private bool subscribed = false;

    [Header("Menu Scene Controls (Assign if on Menu scene)")]
    public Button menuStartButton;
    public Button menuQuitButton;
    public Button menuAboutUsButton;
    public GameObject aboutUsPanel;

    [Header("Vehicles Scene - Mode Panel Buttons")]
    public Button vehicleSceneMode1Button;
    public Button vehicleSceneMode2Button;
    public Button vehicleSceneModePanelBackButton;

    [Header("Vehicles Scene - Vehicle Nav/Drive Buttons")]
    public GameObject vehicleNavigationAndDrivePanel;
    public Button vehicleSceneNextVehicleButton;
    public Button vehicleScenePreviousVehicleButton;
    public Button vehicleSceneDriveNowButton;

    /// <summary>
    /// Taken from RCC_InputManager when that singleton has an instance; otherwise
    /// InitializeInputsForScene creates a local copy.
    /// </summary>
    RCC_InputActions inputActions;
    InputActionMap uiActionMap;

    InputAction menuStart_Action;
    InputAction menuQuit_Action;
    InputAction menuAbout_Action;

    InputAction vehicleSelectDriveMode_Action;
    InputAction vehicleSelectYardTestMode_Action;
    InputAction vehicleModePanelBack_Action;

    InputAction vehicleNext_Action;
    InputAction vehiclePrevious_Action;
    InputAction vehicleConfirmDrive_Action;

    InputAction cursor_lockunlock;

    /// <summary>
    /// Set once in Awake from the active scene name. Every handler checks these flags instead of
    /// querying the scene again, and any other scene leaves both false.
    /// </summary>
    private bool isMenuSceneActive = false;
    private bool isVehiclesSceneActive = false;
    private bool isVehicleModePanelShowing = false;

    private const string MENU_SCENE_NAME = "Menu";
    private const string VEHICLES_SCENE_NAME = "Vehicles";
    private const string UI_ACTION_MAP_NAME = "UI";
    private const string LastSelectedTestKey = "lastSelectedTest";

    /// <summary>
    /// Must finish before OnEnable and Start: both depend on the scene flags and input actions set
    /// here, and the trial checks depend on the start times written here.
    /// </summary>
    void Awake()
    {
        // On the first run the Inspector value is saved; on every later run the saved value wins.
        if (PlayerPrefs.HasKey("isDrivingSchool")) {
            isDrivingSchool = PlayerPrefs.GetInt("isDrivingSchool") == 1;
        } else {
            PlayerPrefs.SetInt("isDrivingSchool", isDrivingSchool ? 1 : 0);
            PlayerPrefs.Save();
        }

        // The start time is written only when empty, so the cafe and demo windows count from the
        // first launch with the flag set, not from each launch.
        if (isCafe && string.IsNullOrEmpty(PlayerPrefs.GetString(PREF_CAFE_START_TIME))) {
            PlayerPrefs.SetString(PREF_CAFE_START_TIME, DateTime.Now.ToString());
            PlayerPrefs.Save();
        }
        if (isDemo && string.IsNullOrEmpty(PlayerPrefs.GetString(PREF_DEMO_START_TIME))) {
            PlayerPrefs.SetString(PREF_DEMO_START_TIME, DateTime.Now.ToString());
            PlayerPrefs.Save();
        }

        // CheckTrialExpirationRoutine reads "neither flag true" as being in a gameplay scene.
        string currentSceneName = SceneManager.GetActiveScene().name;
        isMenuSceneActive = (currentSceneName == MENU_SCENE_NAME);
        isVehiclesSceneActive = (currentSceneName == VEHICLES_SCENE_NAME);
        
        InitializeInputsForScene();
    }

    /// <summary>
    /// Called by name through Invoke three seconds after a successful code activation. It shows the
    /// schools-edition panel and closes the upgrade panels, so renaming the method breaks that
    /// Invoke.
    /// </summary>
    private void closeThis()
    {
        if (SchoolsEdition != null) SchoolsEdition.SetActive(true);
        if (PersonalEdition != null) PersonalEdition.SetActive(false);
        if (upgradePanel != null) upgradePanel.SetActive(false);
        if (UpgradeToSchools != null) UpgradeToSchools.SetActive(false);
    }

    /// <summary>
    /// Shows the trailer toggle only when hasTrailer is set. It is called after each car switch and
    /// needs trailerNeededToggle assigned.
    /// </summary>
    void handleHasTrailer()
    {
        if (hasTrailer)
            trailerNeededToggle.gameObject.SetActive(true);
        else
            trailerNeededToggle.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns whether a vehicle of this licence class may be driven. Namibia builds pass, an
    /// expired trial fails, and subscribers pass. Otherwise the first class used is locked for
    /// seven days. Example: class 1 is locked and class 2 is requested 3.5 days later, so daysLeft
    /// is 7 - 3 = 4, a message is shown and the result is false. A stored date that fails to parse
    /// lets the request through without relocking.
    /// </summary>
    public bool TryEnforceClassRestriction(int classID)
    {
        if (isNamibia) return true;
        if (IsTrialExpired()) return false;
        if (isSubscribed) return true;

        int lockedClassID = PlayerPrefs.GetInt(PREF_WEEKLY_CLASS_ID, -1);
        string lockedDateStr = PlayerPrefs.GetString(PREF_WEEKLY_CLASS_DATE, "");

        // No lock stored yet (-1), so this class becomes the locked one and is allowed.
        if (lockedClassID == -1) { LockClass(classID); return true; }
        if (lockedClassID == classID) { return true; }

        DateTime lockDate;
        if (DateTime.TryParse(lockedDateStr, out lockDate))
        {
            // After seven or more days, the requested class replaces the old one and a new
            // seven-day window starts from now.
            double totalDays = (DateTime.Now - lockDate).TotalDays;
            if (totalDays >= 7) { LockClass(classID); return true; }
            else
            {
                // The cast truncates, so 6.2 elapsed days gives 7 - 6 = 1 day left, and 0.5 days
                // gives 7.
                int daysLeft = 7 - (int)totalDays;
                string lockedClassName = GetClassName(lockedClassID);
                Debug.Log("Blocked: Locked to " + lockedClassName);
                ShowRestrictionMessage($"Trial Limitation: You are locked to {lockedClassName} for {daysLeft} more days.\nSubscribe to unlock all classes immediately.");
                return false; 
            }
        }
        return true;
    }

    /// <summary>
    /// Saves the class id with the current time, so each relock restarts the seven-day count.
    /// </summary>
    private void LockClass(int id) { PlayerPrefs.SetInt(PREF_WEEKLY_CLASS_ID, id); PlayerPrefs.SetString(PREF_WEEKLY_CLASS_DATE, DateTime.Now.ToString()); PlayerPrefs.Save(); }
    /// <summary>
    /// Ids 1 to 3 get named licence classes, and any other id gets a generic phrase for the
    /// message.
    /// </summary>
    private string GetClassName(int id) { if (id == 1) return "Code 8 (Light Vehicles)"; if (id == 2) return "Code 10 (Trucks)"; if (id == 3) return "Code 14 (Heavy Articulated)"; return "this class"; }
    /// <summary>
    /// Started and stopped by name from ShowRestrictionMessage, and clears the message four seconds
    /// after the last call.
    /// </summary>
    private IEnumerator ClearWarning() { yield return new WaitForSeconds(4f); if (restrictionMessageText != null) restrictionMessageText.text = ""; }

    /// <summary>
    /// False when no expiry is stored or it fails to parse, so a driving-school install without an
    /// activated code counts as expired.
    /// </summary>
    private bool IsDrivingSchoolTimeValid()
    {
        DateTime expDate;
        string expStr = PlayerPrefs.GetString(PREF_DS_EXPIRATION_DATE, "");
        if (DateTime.TryParse(expStr, out expDate))
        {
            return DateTime.Now < expDate;
        }
        return false;
    }

    /// <summary>
    /// TimeSpan.Days truncates, so 2 days 23 hours left shows as 2. Past expiry, Days is zero or
    /// negative, and the method returns 0.
    /// </summary>
    private int GetDrivingSchoolDaysLeft()
    {
        DateTime expDate;
        string expStr = PlayerPrefs.GetString(PREF_DS_EXPIRATION_DATE, "");
        if (DateTime.TryParse(expStr, out expDate))
        {
            TimeSpan timeLeft = expDate - DateTime.Now;
            if (timeLeft.Days <= 0) return 0;
            return timeLeft.Days;
        }
        return 0;
    }

    // Silent check for UI states without throwing popups
    private bool IsTrialExpiredSilent()
    {
        if (isDrivingSchool) {
            if (PlayerPrefs.GetInt("life", 0) == 1) return false;
            return !IsDrivingSchoolTimeValid();
        }
        if (isSubscribed) return false;

        if (isCafe) {
            DateTime startDate;
            if (DateTime.TryParse(PlayerPrefs.GetString(PREF_CAFE_START_TIME, ""), out startDate)) {
                // Example: a cafe start at 09:00 expires once 24 hours have passed, at 09:00 the
                // next day.
                if ((DateTime.Now - startDate).TotalHours >= 24.0) return true;
            }
        }
        if (isDemo) {
            float limit = demoDurationMinutes;
            DateTime startDate;
            if (DateTime.TryParse(PlayerPrefs.GetString(PREF_DEMO_START_TIME, ""), out startDate)) {
                // With the default of 60, the demo expires once 60 minutes have passed since the
                // stored start.
                if ((DateTime.Now - startDate).TotalMinutes >= limit) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Callers stop their action when this returns true. On each blocking branch it also shows the
    /// restriction message, so opening screens without a user action should use the silent variant.
    /// </summary>
    private bool IsTrialExpired()
    {
        if (isDrivingSchool) {
            if (PlayerPrefs.GetInt("life", 0) == 1) return false;
            if (!IsDrivingSchoolTimeValid()) {
                ShowRestrictionMessage("Activation Required or Code Expired."); return true;
            }
            return false;
        }

        if (isSubscribed) return false;

        if (isCafe) {
            DateTime startDate;
            if (DateTime.TryParse(PlayerPrefs.GetString(PREF_CAFE_START_TIME, ""), out startDate)) {
                if ((DateTime.Now - startDate).TotalHours >= 24.0) {
                    ShowRestrictionMessage("Cafe Trial Expired. Please contact administrator."); return true;
                }
            }
        }
        if (isDemo) {
            float limit = demoDurationMinutes;
            DateTime startDate;
            if (DateTime.TryParse(PlayerPrefs.GetString(PREF_DEMO_START_TIME, ""), out startDate)) {
                if ((DateTime.Now - startDate).TotalMinutes >= limit) {
                    ShowRestrictionMessage($"Demo Expired. Your {limit}-minute trial has ended."); return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the string forms of StartCoroutine and StopCoroutine, because StopCoroutine by name
    /// only stops coroutines that were started by name. This way a new message restarts the
    /// four-second clear timer.
    /// </summary>
    private void ShowRestrictionMessage(string msg) { if (restrictionMessageText != null) { restrictionMessageText.text = msg; StopCoroutine("ClearWarning"); StartCoroutine("ClearWarning"); } }

    /// <summary>
    /// Saves the trailer toggle as needTrailer (1 on, 0 off). OnDisable also calls it, so the last
    /// state is saved when the vehicle scene closes.
    /// </summary>
    public void trailerToggleOnValueChange()
    {
        int value = trailerNeededToggle.isOn ? 1 : 0;
        PlayerPrefs.SetInt("needTrailer", value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Shows the saved code and makes its toggle non-interactable, so it cannot be switched off and
    /// one code always stays selected. Any stored value other than 8 or 10 locks Code14. If any of
    /// the three toggles is unassigned, nothing is done.
    /// </summary>
    private void InitializeLicenseToggles()
    {
        if (Code8 == null || Code10 == null || Code14 == null) return;

        int currentCode = PlayerPrefs.GetInt(PREF_CODE_VALUE, 8); 

        Code8.SetIsOnWithoutNotify(currentCode == 8);
        Code10.SetIsOnWithoutNotify(currentCode == 10);
        Code14.SetIsOnWithoutNotify(currentCode == 14);
        
        if (currentCode == 8) Code8.interactable = false;
        else if (currentCode == 10) Code10.interactable = false;
        else Code14.interactable = false;
    }

    /// <summary>
    /// Reacts only when this toggle turns on. SetIsOnWithoutNotify turns the other two off without
    /// firing their callbacks, which would otherwise save those codes as well. Re-enabling them
    /// lets the user pick them again.
    /// </summary>
    public void OnCode8ToggleChanged()
    {
        if (Code8.isOn)
        {
            UpdateLicenseCode(8);
            if (Code10) Code10.SetIsOnWithoutNotify(false);
            Code10.interactable = true;
            if (Code14) Code14.SetIsOnWithoutNotify(false);
            Code14.interactable = true;
        }
    }

    public void OnCode10ToggleChanged()
    {
        if (Code10.isOn)
        {
            UpdateLicenseCode(10);
            if (Code8) Code8.SetIsOnWithoutNotify(false);
            Code8.interactable = true;
            if (Code14) Code14.SetIsOnWithoutNotify(false);
            Code14.interactable = true;
        }
    }

    public void OnCode14ToggleChanged()
    {
        if (Code14.isOn)
        {
            UpdateLicenseCode(14);
            if (Code8) Code8.SetIsOnWithoutNotify(false);
            Code8.interactable = true;
            if (Code10) Code10.SetIsOnWithoutNotify(false);
            Code10.interactable = true;
        }
    }

    /// <summary>
    /// Maps a licence code to a car slot and vehicle data, then saves it. Code 8 maps to slot 0, 10
    /// to slot 6 and 14 to slot 10, with the matching gear and size fields. Any other value falls
    /// back to slot 0 with 5 gears and a normal size.
    /// </summary>
    private void UpdateLicenseCode(int codeValue)
    {
        PlayerPrefs.SetInt(PREF_CODE_VALUE, codeValue); 
        int inspectionIndex;
        int gears;
        int isHugeInt;

        switch (codeValue)
        {
            case 8:
                inspectionIndex = 0; 
                gears = code8_Gears;
                isHugeInt = code8_isHuge ? 1 : 0;
                Code8.interactable = false;
                SetIsCode10Enabled(false);
                SetIsCode14Enabled(false);
                break;

            case 10:
                inspectionIndex = 6; 
                gears = code10_Gears;
                isHugeInt = code10_isHuge ? 1 : 0;
                Code10.interactable = false;
                SetIsCode10Enabled(true);
                SetIsCode14Enabled(false);
                break;

            case 14:
                inspectionIndex = 10; 
                gears = code14_Gears;
                isHugeInt = code14_isHuge ? 1 : 0;
                Code14.interactable = false;
                // For code 14 only, the RandomStartSpot pref is set to 0.
                PlayerPrefs.SetInt("RandomStartSpot", 0);
                SetIsCode10Enabled(false);
                SetIsCode14Enabled(true);
                break;

            default:
                inspectionIndex = 0;
                gears = 5;
                isHugeInt = 0;
                break;
        }

        // The shown car changes only when the target slot exists. The index and prefs below are
        // still updated when it does not.
        if (Cars != null && inspectionIndex < Cars.Count && Cars[inspectionIndex] != null) { if (Cars[index] != null) Cars[index].SetActive(false); Cars[inspectionIndex].SetActive(true); handleHasTrailer(); }
        index = inspectionIndex;
        PlayerPrefs.SetInt("PlayerVehicleIndex", index);
        PlayerPrefs.SetInt("numgears", gears);
        PlayerPrefs.SetInt("size", isHugeInt);
        PlayerPrefs.Save();
        PlayButtonClickSound();
    }

    /// <summary>
    /// Driving-school builds count only a lifetime flag or an unexpired activation, not the subd
    /// flag. Other builds accept either subd or life.
    /// </summary>
    void Start()
    {
        bool hasSubdFlag = PlayerPrefs.GetInt("subd", 0) == 1;
        bool hasLifetimeFlag = PlayerPrefs.GetInt("life", 0) == 1;
        
        if (isDrivingSchool) {
            isSubscribed = hasLifetimeFlag || IsDrivingSchoolTimeValid(); 
        } else {
            isSubscribed = hasSubdFlag || hasLifetimeFlag;
        }
        subscribed = isSubscribed;

        InitializeLicenseToggles();

        // Runs in every scene and can only raise access, never remove it.
        StartCoroutine(ProactiveStoreValidation());

        // The expiry watcher only starts for limited editions. Full builds never poll.
        if (isDemo || isCafe || isDrivingSchool) StartCoroutine(CheckTrialExpirationRoutine());

        if (isMenuSceneActive)
        {
            // The watcher sets ShowDemoExpired before it forces the return to the menu.
            // IsTrialExpired is called here only to show its restriction message, and the flag is
            // cleared first so the message shows once.
            if (PlayerPrefs.GetInt("ShowDemoExpired", 0) == 1)
            {
                PlayerPrefs.SetInt("ShowDemoExpired", 0); 
                PlayerPrefs.Save();
                IsTrialExpired(); 
            }
        }

        if (isVehiclesSceneActive)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            if (RCC_Settings.Instance != null) RCC_Settings.Instance.lockAndUnlockCursor = false;

            // Creates the score pref with defaultScore on the first visit.
            if (PlayerPrefs.HasKey("score")) score = PlayerPrefs.GetInt("score");
            else { score = defaultScore; PlayerPrefs.SetInt("score", defaultScore); }
            if (scoreText != null) scoreText.text = score.ToString(); 
            
            // The yards pref is reset to 0 whenever the vehicle scene starts.
            if (PlayerPrefs.GetInt("yards") == 1) PlayerPrefs.SetInt("yards", 0);

            if (Cars != null && Cars.Count > 0)
            {
                // Hides every car and shows only the saved one. A saved index that is out of range
                // or points to an empty slot is reset to 0 and saved back.
                for (int i = 0; i < Cars.Count; i++) { if (Cars[i] != null) Cars[i].SetActive(false); }
                index = PlayerPrefs.GetInt("PlayerVehicleIndex", 0);
                if (index < 0 || index >= Cars.Count || Cars[index] == null) { index = 0; PlayerPrefs.SetInt("PlayerVehicleIndex", index); }
                if (Cars[index] != null) Cars[index].SetActive(true);
                else if (Cars.Count > 0 && Cars[0] != null) { Cars[0].SetActive(true); index = 0; PlayerPrefs.SetInt("PlayerVehicleIndex", index); }
                else Debug.LogError("No valid cars.");
            }
            else Debug.LogError("Cars list empty.");
            
            // Marks the first vehicle as owned unless the key already exists.
            if (!PlayerPrefs.HasKey("veh0")) PlayerPrefs.SetInt("veh0", 1);

            // The mobile controller is switched off each time this scene starts. Errors from
            // either settings singleton are swallowed so the rest of Start still runs.
            bool isCurrentlyMobile = false;
            if (mainConToggler != null) mainConToggler.isOn = isCurrentlyMobile;
            
            try { if (RCC_Settings.Instance != null) RCC_Settings.Instance.mobileControllerEnabled = isCurrentlyMobile; } catch {}
            try { if (BCG_EnterExitSettings.Instance != null) BCG_EnterExitSettings.Instance.mobileController = isCurrentlyMobile; } catch {}

            // Without IAP or hLite there is no store to buy from, so everyone gets subscriber
            // access in this scene.
            if (!isIAPEnabled && !hLite) { subscribed = true; }
            else { subscribed = isSubscribed; }

            // Restores the last chosen test when its index still fits the dropdown options, and
            // otherwise falls back to the first option.
            if (ddown != null) { int lastTest = PlayerPrefs.GetInt(LastSelectedTestKey, 0); if (lastTest >= 0 && lastTest < ddown.options.Count) ddown.value = lastTest; else ddown.value = 0; ddown.RefreshShownValue(); }
            PlayerPrefs.Save();
            SetStorePanelButtonVisibility(hasLifetimeFlag, subscribed, isIAPEnabled);
            UpdateVehicleUIState();

            // canShowModes decides whether the scene opens on the mode panel or directly on
            // vehicle navigation.
            if (modesPanel != null && canShowModes) { ShowModeSelectionPanel(); }
            else
            {
                if (modesPanel != null) modesPanel.SetActive(false);
                isVehicleModePanelShowing = false;
                if (vehicleNavigationAndDrivePanel != null) vehicleNavigationAndDrivePanel.SetActive(true);
                SetInitialFocusForVehicleNavPanel();
            }
        }
        else if (isMenuSceneActive)
        {
            // In the menu, only isIAPEnabled forces access on. With IAP disabled, subscribed is
            // true and the start button is never disabled.
            if (!isIAPEnabled) { subscribed = true; }
            else { subscribed = isSubscribed; }

            // Computed silently because the menu opens without a user action. The result sets the
            // start button here and the status widgets below.
            bool trialExpired = IsTrialExpiredSilent();

            if (!subscribed && trialExpired)
            {
                if (menuStartButton) menuStartButton.interactable = false;
            }
            else
            {
                if (menuStartButton) menuStartButton.interactable = true;
                if (subText) subText.text = "Uses last saved vehicle or the default hatchback";
            }
            
            if (aboutUsPanel != null) aboutUsPanel.SetActive(false);
            if (menuStartButton != null && menuStartButton.gameObject.activeInHierarchy && menuStartButton.interactable && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(menuStartButton.gameObject);
            }

            // Demo and driving-school builds show a status label: red text plus the matching buy
            // link when expired, and green text with no links when active.
            if (isDemo || isDrivingSchool) {
                if (isDemo && PersonalEdition != null) PersonalEdition.SetActive(true);
                if (isDrivingSchool && SchoolsEdition != null) SchoolsEdition.SetActive(true);
                if (demoStatusText != null) demoStatusText.gameObject.SetActive(true);

                if (trialExpired) {
                    if (demoStatusText != null) demoStatusText.text = isDrivingSchool 
                        ? "<color=red>Activation Required</color>" 
                        : "<color=red>Trial Expired</color>";
                    
                    if (demoBuyLinkObject != null) demoBuyLinkObject.SetActive(!isDrivingSchool);
                    if (drivingSchoolBuyLinkObject != null) drivingSchoolBuyLinkObject.SetActive(isDrivingSchool);

                    if (freeTrialButtonObject != null) {
                        // The free-trial button appears only for driving-school builds with no
                        // DemoExpiry stored. Demo activation writes DemoExpiry, so the button
                        // hides after one trial.
                        freeTrialButtonObject.SetActive(isDrivingSchool && !PlayerPrefs.HasKey("DemoExpiry")); 
                    }
                } else {
                    if (isDrivingSchool) {
                        int days = GetDrivingSchoolDaysLeft();
                        if (demoStatusText != null) demoStatusText.text = $"<color=green>Activated ({days} days left)</color>";
                    } else {
                        if (demoStatusText != null) demoStatusText.text = "<color=green>Trial Active</color>";
                    }
                    if (demoBuyLinkObject != null) demoBuyLinkObject.SetActive(false);
                    if (drivingSchoolBuyLinkObject != null) drivingSchoolBuyLinkObject.SetActive(false);
                    if (freeTrialButtonObject != null) freeTrialButtonObject.SetActive(false);
                }
            }
            else {
                if (PersonalEdition != null) PersonalEdition.SetActive(true);
                if (demoStatusText != null) demoStatusText.gameObject.SetActive(false);
                if (demoBuyLinkObject != null) demoBuyLinkObject.SetActive(false);
                if (drivingSchoolBuyLinkObject != null) drivingSchoolBuyLinkObject.SetActive(false);
            }
        }

        // On build index 0, when no subscription, lifetime or demo-expiry key is stored, a
        // driving-school build that is not a demo opens the upgrade panel.
        if (SceneManager.GetActiveScene().buildIndex == 0 && PlayerPrefs.GetInt("subd", 0) == 0 && PlayerPrefs.GetInt("life", 0) == 0 && !PlayerPrefs.HasKey("DemoExpiry"))
        {
            if (!isDemo && isDrivingSchool)
            {
                if (upgradePanel != null) upgradePanel.SetActive(true);
            }
            if (freeTrialButtonObject != null) freeTrialButtonObject.SetActive(isDrivingSchool && !PlayerPrefs.HasKey("DemoExpiry"));
        }
    }

    /// <summary>
    /// Saves the yard timer toggle as useyardtime (1 on, 0 off).
    /// </summary>
    public void ToggleUseYardTimer()
    {
        if (YardTimerToggle.isOn)
        {
            PlayerPrefs.SetInt("useyardtime", 1);
            PlayerPrefs.Save();
        }
        else
        {
            PlayerPrefs.SetInt("useyardtime", 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Polls every five seconds for as long as this component runs. In a scene that is neither menu
    /// nor vehicles, an expiry sends the player to the menu with ShowDemoExpired set. In the menu
    /// it refreshes the status label and links in both directions. In the vehicle scene it changes
    /// nothing.
    /// </summary>
    private IEnumerator CheckTrialExpirationRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(5f);
            
            if (IsTrialExpiredSilent())
            {
                if (!isMenuSceneActive && !isVehiclesSceneActive)
                {
                    // Resets pause and cursor state before loading, so the menu is not frozen or
                    // left with a hidden cursor.
                    Time.timeScale = 1f;
                    if (RCC_Settings.Instance != null) RCC_Settings.Instance.lockAndUnlockCursor = false;
                    Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
                    PlayerPrefs.SetInt("ShowDemoExpired", 1); PlayerPrefs.Save();
                    SceneManager.LoadScene(MENU_SCENE_NAME); 
                }
                else if (isMenuSceneActive) 
                {
                    if (isDemo || isDrivingSchool)
                    {
                        if (demoStatusText != null) {
                            demoStatusText.gameObject.SetActive(true);
                            demoStatusText.text = isDrivingSchool 
                                ? "<color=red>Activation Required</color>" 
                                : "<color=red>Trial Expired</color>";
                        }
                        if (demoBuyLinkObject != null) demoBuyLinkObject.SetActive(!isDrivingSchool);
                        if (drivingSchoolBuyLinkObject != null) drivingSchoolBuyLinkObject.SetActive(isDrivingSchool);
                        
                        if (freeTrialButtonObject != null) {
                            freeTrialButtonObject.SetActive(isDrivingSchool && !PlayerPrefs.HasKey("DemoExpiry"));
                        }
                    }
                }
            }
            else 
            {
                if (isMenuSceneActive)
                {
                    if (isDrivingSchool) {
                        if (demoStatusText != null) {
                            int days = GetDrivingSchoolDaysLeft();
                            demoStatusText.gameObject.SetActive(true);
                            demoStatusText.text = $"<color=green>Activated ({days} days left)</color>";
                        }
                        if (drivingSchoolBuyLinkObject != null) drivingSchoolBuyLinkObject.SetActive(false);
                        if (freeTrialButtonObject != null) freeTrialButtonObject.SetActive(false);
                    }
                    else if (isDemo) {
                        if (demoStatusText != null) {
                            demoStatusText.gameObject.SetActive(true);
                            demoStatusText.text = "<color=green>Trial Active</color>";
                        }
                        if (demoBuyLinkObject != null) demoBuyLinkObject.SetActive(false);
                        if (freeTrialButtonObject != null) freeTrialButtonObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits 1.5 seconds before reading the codeless IAP store controller, and skips the check if
    /// it is not ready by then. A receipt on any subscription or day product counts as subd, and
    /// one on the life product counts as lifetime. Nothing is cleared when receipts are missing.
    /// </summary>
    private IEnumerator ProactiveStoreValidation()
    {
        yield return new WaitForSeconds(1.5f); 
        
        if (CodelessIAPStoreListener.Instance != null && CodelessIAPStoreListener.Instance.StoreController != null)
        {
            IStoreController controller = CodelessIAPStoreListener.Instance.StoreController;
            Product dayPass = controller.products.WithID("day");
            Product monthlyPass = controller.products.WithID("com.mycompany.mygame.my_vip_pass_subscription");
            Product banticPass = controller.products.WithID("com.mycompany.mygame.my_vip_pass_subscription");
            Product lifetimePass = controller.products.WithID("life");

            bool hasSubd = (monthlyPass != null && monthlyPass.hasReceipt) || (banticPass != null && banticPass.hasReceipt) || (dayPass != null && dayPass.hasReceipt);
            bool hasLife = (lifetimePass != null && lifetimePass.hasReceipt);

            if (hasSubd || hasLife)
            {
                UpdatePersistentAuth(hasSubd, hasLife); 
            }
        }
    }
    
    /// <summary>
    /// Only ever sets flags and never clears them. Called with false, false by demo activation, it
    /// still grants in-memory access for the current session without saving subd or life.
    /// </summary>
    public void UpdatePersistentAuth(bool sub, bool life)
    {
        if (sub) PlayerPrefs.SetInt("subd", 1);
        if (life) PlayerPrefs.SetInt("life", 1);
        PlayerPrefs.Save();

        isSubscribed = true; 
        subscribed = true;

        if (subText != null) subText.text = "Premium Active";
        if (menuStartButton != null) menuStartButton.interactable = true;

        // In the vehicle scene, the store buttons and the vehicle panel are refreshed at once so
        // new access shows without reloading.
        if (isVehiclesSceneActive) { SetStorePanelButtonVisibility(life, true, isIAPEnabled); UpdateVehicleUIState(); }
    }

    /// <summary>
    /// Unity calls this right after Awake, so the actions normally exist already; the retry covers
    /// the case where they do not. Handlers added here must match the removals in OnDisable, and
    /// both depend on the same scene flags. In the vehicle scene, the about hotkey is bound too.
    /// </summary>
    void OnEnable()
    {
        if (inputActions == null || uiActionMap == null) { if (isMenuSceneActive || isVehiclesSceneActive) InitializeInputsForScene(); if (inputActions == null || uiActionMap == null) return; }
        if (isMenuSceneActive || isVehiclesSceneActive) uiActionMap.Enable();

        if (isMenuSceneActive)
        {
            if (menuStart_Action != null) menuStart_Action.performed += OnMenuStartHotkeyPressed;
            if (menuQuit_Action != null) menuQuit_Action.performed += OnMenuQuitHotkeyPressed;
            if (menuAbout_Action != null) menuAbout_Action.performed += OnMenuAboutHotkeyPressed;
        }
        if (isVehiclesSceneActive)
        {
            if (vehicleSelectDriveMode_Action != null) vehicleSelectDriveMode_Action.performed += OnVehicleSelectDriveModeHotkeyPressed;
            if (vehicleSelectYardTestMode_Action != null) vehicleSelectYardTestMode_Action.performed += OnVehicleSelectYardTestModeHotkeyPressed;
            if (vehicleModePanelBack_Action != null) vehicleModePanelBack_Action.performed += OnVehicleModePanelBackHotkeyPressed;
            if (vehicleNext_Action != null) vehicleNext_Action.performed += OnVehicleNextHotkeyPressed;
            if (vehiclePrevious_Action != null) vehiclePrevious_Action.performed += OnVehiclePreviousHotkeyPressed;
            if (vehicleConfirmDrive_Action != null) vehicleConfirmDrive_Action.performed += OnVehicleConfirmDriveHotkeyPressed;
            if (menuAbout_Action != null) menuAbout_Action.performed += OnMenuAboutHotkeyPressed; 
        }
    }

    /// <summary>
    /// In the vehicle scene this also saves the trailer toggle state, which needs
    /// trailerNeededToggle assigned.
    /// </summary>
    void OnDisable()
    {
        if (inputActions != null && uiActionMap != null)
        {
            if (isMenuSceneActive)
            {
                if (menuStart_Action != null) menuStart_Action.performed -= OnMenuStartHotkeyPressed;
                if (menuQuit_Action != null) menuQuit_Action.performed -= OnMenuQuitHotkeyPressed;
                if (menuAbout_Action != null) menuAbout_Action.performed -= OnMenuAboutHotkeyPressed;
            }
            if (isVehiclesSceneActive)
            {
                if (vehicleSelectDriveMode_Action != null) vehicleSelectDriveMode_Action.performed -= OnVehicleSelectDriveModeHotkeyPressed;
                if (vehicleSelectYardTestMode_Action != null) vehicleSelectYardTestMode_Action.performed -= OnVehicleSelectYardTestModeHotkeyPressed;
                if (vehicleModePanelBack_Action != null) vehicleModePanelBack_Action.performed -= OnVehicleModePanelBackHotkeyPressed;
                if (vehicleNext_Action != null) vehicleNext_Action.performed -= OnVehicleNextHotkeyPressed;
                if (vehiclePrevious_Action != null) vehiclePrevious_Action.performed -= OnVehiclePreviousHotkeyPressed;
                if (vehicleConfirmDrive_Action != null) vehicleConfirmDrive_Action.performed -= OnVehicleConfirmDriveHotkeyPressed;
                if (menuAbout_Action != null) menuAbout_Action.performed -= OnMenuAboutHotkeyPressed;
                trailerToggleOnValueChange(); 
            }
        }
    }

    /// <summary>
    /// Updates the field and the saved key together, so other scenes read the same value.
    /// </summary>
    public void SetIsCode14Enabled(bool value)
    {
        isCode14Enabled = value;
        PlayerPrefs.SetInt(IsCode14EnabledKey, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void SetIsCode10Enabled(bool value)
    {
        isCode10Enabled = value;
        PlayerPrefs.SetInt(IsCode10EnabledKey, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Prefers the input actions shared by RCC_InputManager so bindings match the rest of the game,
    /// and otherwise creates a local instance. FindAction returns null for a missing name, and each
    /// handler binding below checks for null. Only the actions for the current scene are looked up.
    /// </summary>
    void InitializeInputsForScene()
    {
        if (inputActions == null) {
            if (RCC_Singleton<RCC_InputManager>.Instance != null && RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance() != null) inputActions = RCC_Singleton<RCC_InputManager>.Instance.GetInputActionsInstance();
            else { inputActions = new RCC_InputActions(); Debug.LogWarning("LevelChanger: RCC_InputManager not found/ready. Created local InputActions."); }
        }

        uiActionMap = inputActions.UI.Get();
        if (uiActionMap == null) { Debug.LogError("LevelChanger: Action Map 'UI' not found!"); return; }

        if (isMenuSceneActive)
        {
            menuStart_Action = uiActionMap.FindAction("MenuStart");
            menuQuit_Action = uiActionMap.FindAction("MenuQuit");
            menuAbout_Action = uiActionMap.FindAction("MenuAbout");
        }

        if (isVehiclesSceneActive)
        {
            vehicleSelectDriveMode_Action = uiActionMap.FindAction("Vehicle_SelectDriveMode");
            vehicleSelectYardTestMode_Action = uiActionMap.FindAction("Vehicle_SelectYardTestMode");
            vehicleModePanelBack_Action = uiActionMap.FindAction("Vehicle_ModePanel_Back");
            vehicleNext_Action = uiActionMap.FindAction("VehicleSelectNext");
            vehiclePrevious_Action = uiActionMap.FindAction("VehicleSelectPrevious");
            vehicleConfirmDrive_Action = uiActionMap.FindAction("Vehicle_ConfirmDrive");
            menuAbout_Action = uiActionMap.FindAction("MenuAbout");
        }
        
        cursor_lockunlock = uiActionMap.FindAction("CursorLockUnock");
    }

    /// <summary>
    /// Hotkey handlers forward to the matching button's onClick, so a keyboard or controller press
    /// follows the same path as a click, including that button's interactable state. Start is
    /// ignored while the about panel is open.
    /// </summary>
    void OnMenuStartHotkeyPressed(InputAction.CallbackContext context)
    {
        if (!isMenuSceneActive || (aboutUsPanel != null && aboutUsPanel.activeSelf)) return; 
        if (menuStartButton != null && menuStartButton.interactable) { PlayButtonClickSound(); menuStartButton.onClick.Invoke(); }
    }
    /// <summary>
    /// When the about panel is open, Quit closes it instead of quitting. Without a usable quit
    /// button it calls quitGame directly.
    /// </summary>
    void OnMenuQuitHotkeyPressed(InputAction.CallbackContext context)
    {
        if (!isMenuSceneActive) return;
        PlayButtonClickSound();
        if (aboutUsPanel != null && aboutUsPanel.activeSelf) { ToggleAboutPanelLogic(); return; }
        if (menuQuitButton != null && menuQuitButton.interactable) { menuQuitButton.onClick.Invoke(); }
        else quitGame();
    }
    /// <summary>
    /// Falls back in order: the about button, then the about panel itself, then flipping the
    /// mobile-controller toggle when neither exists.
    /// </summary>
    void OnMenuAboutHotkeyPressed(InputAction.CallbackContext context)
    {
        if (!isMenuSceneActive && !isVehiclesSceneActive) return;
        PlayButtonClickSound();
        if (menuAboutUsButton != null && menuAboutUsButton.interactable) { menuAboutUsButton.onClick.Invoke(); }
        else if (aboutUsPanel != null) ToggleAboutPanelLogic();
        else if (mainConToggler != null) mainConToggler.isOn = !mainConToggler.isOn;
    }

    /// <summary>
    /// Mode hotkeys work only while the mode panel is showing. Navigation and drive hotkeys work
    /// only while it is hidden, so a key never acts on a hidden panel.
    /// </summary>
    void OnVehicleSelectDriveModeHotkeyPressed(InputAction.CallbackContext context)
    {
        if (!isVehiclesSceneActive || !isVehicleModePanelShowing) return; 
        if (vehicleSceneMode1Button != null && vehicleSceneMode1Button.interactable) { PlayButtonClickSound(); vehicleSceneMode1Button.onClick.Invoke(); }
    }
    void OnVehicleSelectYardTestModeHotkeyPressed(InputAction.CallbackContext context)
    {
        if (!isVehiclesSceneActive || !isVehicleModePanelShowing) return; 
        if (vehicleSceneMode2Button != null && vehicleSceneMode2Button.interactable) { PlayButtonClickSound(); vehicleSceneMode2Button.onClick.Invoke(); }
    }
    void OnVehicleModePanelBackHotkeyPressed(InputAction.CallbackContext context)
    {
        if (!isVehiclesSceneActive) return;
        if (vehicleSceneModePanelBackButton != null && vehicleSceneModePanelBackButton.interactable) { PlayButtonClickSound(); vehicleSceneModePanelBackButton.onClick.Invoke(); }
    }

    void OnVehicleNextHotkeyPressed(InputAction.CallbackContext context)
    {
        if (!isVehiclesSceneActive || isVehicleModePanelShowing) return; 
        if (vehicleSceneNextVehicleButton != null && vehicleSceneNextVehicleButton.interactable) { PlayButtonClickSound(); vehicleSceneNextVehicleButton.onClick.Invoke(); }
    }
    void OnVehiclePreviousHotkeyPressed(InputAction.CallbackContext context)
    {
        if (!isVehiclesSceneActive || isVehicleModePanelShowing) return; 
        if (vehicleScenePreviousVehicleButton != null && vehicleScenePreviousVehicleButton.interactable) { PlayButtonClickSound(); vehicleScenePreviousVehicleButton.onClick.Invoke(); }
    }
    void OnVehicleConfirmDriveHotkeyPressed(InputAction.CallbackContext context)
    {
        if (!isVehiclesSceneActive || isVehicleModePanelShowing) return; 
        // Also requires the drive button to be active, because UpdateVehicleUIState hides DriveBtn
        // for locked premium vehicles.
        if (vehicleSceneDriveNowButton != null && vehicleSceneDriveNowButton.IsActive() && vehicleSceneDriveNowButton.interactable) { PlayButtonClickSound(); vehicleSceneDriveNowButton.onClick.Invoke(); }
    }

    /// <summary>
    /// The on-screen buttons call these Handle methods. Each plays the click sound and then runs
    /// the matching action.
    /// </summary>
    public void HandleMenuStartButton() { PlayButtonClickSound(); driveNow(); }
    public void HandleMenuQuitButton() { PlayButtonClickSound(); quitGame(); }
    public void HandleMenuAboutButton() { PlayButtonClickSound(); ToggleAboutPanelLogic(); }
    /// <summary>
    /// The trial check comes first, so an expired trial leaves both the mode pref and the panel
    /// unchanged.
    /// </summary>
    public void HandleVehicleMode1Button() { if (IsTrialExpired()) return; PlayButtonClickSound(); Mode1Drive(); HideModeSelectionAndShowVehicleNav(); }

    /// <summary>
    /// Mode 2 is saved before the access check. Non-subscribers therefore stay in yard mode, and
    /// the next refresh labels the go button "Store" while a store panel opens.
    /// </summary>
    public void HandleVehicleMode2Button()
    { 
        if (IsTrialExpired()) return;
        PlayButtonClickSound(); 
        Mode2Yard(); 
        if (subscribed || isNamibia) 
        { 
            HideModeSelectionAndShowVehicleNav(true); 
        }
        else 
        { 
            if (hLite) { if (storePanelDummy != null) { storePanelDummy.SetActive(true); if(storePanel != null) storePanel.SetActive(false); } }
            else { if (storePanel != null) storePanel.SetActive(true); if(storePanelDummy != null) storePanelDummy.SetActive(false); }
        } 
    }

    public void HandleVehicleModePanelBackButton() { PlayButtonClickSound(); FadeToMainMenu(); }
    public void HandleVehicleNextButton() { PlayButtonClickSound(); NextVeh(); }
    public void HandleVehiclePreviousButton() { PlayButtonClickSound(); PreviousVeh(); }
    public void HandleVehicleDriveNowButton() { PlayButtonClickSound(); driveNow(); }
    public void HandleBuyVehicleButton() { PlayButtonClickSound(); buyVeh(); }

    /// <summary>
    /// This and OnTruckSelected work as a radio pair: the chosen toggle is locked on and the other
    /// is released. Only PlayerVehicleIndex is saved; index and the shown car do not change.
    /// </summary>
    public void OnHatchbackSelected()
    {
        if (hatchbackToggle != null && hatchbackToggle.isOn)
        {
            hatchbackToggle.interactable = false;
            truckToggle.interactable = true;
            truckToggle.isOn = false;
            PlayerPrefs.SetInt("PlayerVehicleIndex", 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Sends a fixed code through the normal server check. On success its TRIAL- prefix routes it
    /// to OnDemoCodeActivated.
    /// </summary>
    public void ActivateFreeTrial()
    {
        PlayButtonClickSound();
        if (noiceText != null) noiceText.text = "Activating Free Trial...";
        if (subText != null) subText.text = "Connecting to server...";

        // Standard demo/trial code (passed over as-is for logic processing)
        StartCoroutine(VerifyCodeOnServerRoutine("TRIAL-K53-SIM"));
    }

    /// <summary>
    /// Requires adminInputField assigned. A blank code after trimming only shows a prompt and sends
    /// nothing.
    /// </summary>
    public void SubmitSubscriptionCode()
    {
        string inputCode = adminInputField.text.Trim();

        if (string.IsNullOrEmpty(inputCode))
        {
            if (noiceText != null) noiceText.text = "Please enter a code.";
            return;
        }

        // Triggers automatically regardless of input length or prefix
        if (noiceText != null) noiceText.text = "Verifying online...";
        StartCoroutine(VerifyCodeOnServerRoutine(inputCode));
    }

    /// <summary>
    /// Posts the code with this device's unique id. The reply is read by plain substring search,
    /// not a JSON parser, so it matches only the exact text "status":"success" with no spaces. A
    /// failed request or any other reply shows a notice that restNotice clears after three seconds.
    /// </summary>
    private IEnumerator VerifyCodeOnServerRoutine(string code)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        form.AddField("device_id", SystemInfo.deviceUniqueIdentifier);

        string validationServerUrl = "https://sim-vendor.example/validate_license.php";

        using (UnityWebRequest www = UnityWebRequest.Post(validationServerUrl, form))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Verification Error: " + www.error);
                if (noiceText != null) noiceText.text = "Connection Error. Check Internet.";
                Invoke("restNotice", 3f);
            }
            else
            {
                string response = www.downloadHandler.text;
                Debug.Log("Server Response: " + response);

                if (response.Contains("\"status\":\"success\""))
                {
                    // This local isDemo holds the type from the server reply and hides the isDemo
                    // field for the rest of the method.
                    bool isPermanent = response.Contains("\"type\":\"permanent\"");
                    bool isDemo = response.Contains("\"type\":\"demo\"");
                    string expiry = "";

                    if (response.Contains("\"expiry\":\""))
                    {
                        // Takes the text between "expiry":" and the next quote. Example: a reply
                        // containing "expiry":"X" gives expiry X. When the key is absent, expiry
                        // stays empty.
                        string[] splitResponse = response.Split(new string[] { "\"expiry\":\"" }, StringSplitOptions.None);
                        if (splitResponse.Length > 1)
                        {
                            expiry = splitResponse[1].Split('"')[0];
                        }
                    }

                    // The edition is chosen from the code's prefix, compared case-insensitively
                    // through ToUpper. This is separate from the type the server reports.
                    string upperCode = code.ToUpper();
                    if (upperCode.StartsWith("STU-"))
                    {
                        OnStudentCodeActivated();
                    }
                    else if (upperCode.StartsWith("SCH-"))
                    {
                        OnSchoolCodeActivated();
                    }
                    else if (upperCode.StartsWith("FREE-") || upperCode.StartsWith("TRIAL-") || upperCode.StartsWith("DEMO-"))
                    {
                        OnDemoCodeActivated();
                    }
                    else
                    {
                        OnCustomCodeActivated(code);
                    }

                    // A demo reply stores DemoExpiry and grants session access only. A
                    // non-permanent, non-demo reply stores its expiry as the driving-school
                    // expiration that IsDrivingSchoolTimeValid checks. A permanent reply sets the
                    // life flag, which every trial check accepts first.
                    if (isDemo)
                    {
                        PlayerPrefs.SetString("DemoExpiry", expiry);
                        UpdatePersistentAuth(false, false);
                        if (noiceText != null) noiceText.text = "1-Hour Demo Activated!";
                    }
                    else
                    {
                        UpdatePersistentAuth(false, isPermanent);
                        if (!isPermanent)
                        {
                            PlayerPrefs.SetString(PREF_DS_EXPIRATION_DATE, expiry);
                        }
                        if (noiceText != null) noiceText.text = "Successfully Upgraded!";
                    }

                    PlayerPrefs.Save();
                    // closeThis runs three seconds later and shows the schools-edition panel,
                    // whatever the code's prefix was.
                    Invoke("closeThis", 3f);
                    if (adminInputField != null) adminInputField.text = ""; 
                }
                else
                {
                    if (noiceText != null) noiceText.text = "Invalid or Used Code.";
                    Invoke("restNotice", 3f);
                }
            }
        }
    }
    
    /// <summary>
    /// Each prefix handler saves the edition flag, so the next Awake starts in the same edition. It
    /// then swaps the edition panels straight away.
    /// </summary>
    private void OnStudentCodeActivated()
    {
        Debug.Log("STU");
        isDrivingSchool = false;
        PlayerPrefs.SetInt("isDrivingSchool", 0);
        PlayerPrefs.Save();

        if (SchoolsEdition != null) SchoolsEdition.SetActive(false);
        if (PersonalEdition != null) PersonalEdition.SetActive(true);
        if (drivingSchoolBuyLinkObject != null) drivingSchoolBuyLinkObject.SetActive(false);
    }

    /// <summary>
    /// A school code turns on driving-school mode, which from then on is governed by the stored
    /// expiration date or the life flag.
    /// </summary>
    private void OnSchoolCodeActivated()
    {
        Debug.Log("SCH");
        isDrivingSchool = true;
        PlayerPrefs.SetInt("isDrivingSchool", 1);
        PlayerPrefs.Save();

        if (SchoolsEdition != null) SchoolsEdition.SetActive(true);
        if (PersonalEdition != null) PersonalEdition.SetActive(false);
        if (demoBuyLinkObject != null) demoBuyLinkObject.SetActive(false);
    }

    /// <summary>
    /// Demo-type codes also hide the free-trial button and show a green activation label.
    /// </summary>
    private void OnDemoCodeActivated()
    {
        Debug.Log("DEM");
        isDrivingSchool = false;
        PlayerPrefs.SetInt("isDrivingSchool", 0);
        PlayerPrefs.Save();

        if (SchoolsEdition != null) SchoolsEdition.SetActive(false);
        if (PersonalEdition != null) PersonalEdition.SetActive(true);
        
        if (drivingSchoolBuyLinkObject != null) drivingSchoolBuyLinkObject.SetActive(false);
        if (freeTrialButtonObject != null) freeTrialButtonObject.SetActive(false);
        if (demoStatusText != null) {
            demoStatusText.gameObject.SetActive(true);
            demoStatusText.text = "<color=green>Trial Activated!</color>";
        }
    }

    /// <summary>
    /// Codes without a known prefix change nothing here apart from the log. Access still follows
    /// the server type handled after this call.
    /// </summary>
    private void OnCustomCodeActivated(string exactCode)
    {
        Debug.Log("A custom code without standard prefixes was activated: " + exactCode);
    }

    /// <summary>
    /// Saves slot 6 as the vehicle, the same slot that UpdateLicenseCode uses for code 10.
    /// </summary>
    public void OnTruckSelected()
    {
        if (truckToggle != null && truckToggle.isOn)
        {
            hatchbackToggle.interactable = true;
            truckToggle.interactable = false;
            hatchbackToggle.isOn = false;
            PlayerPrefs.SetInt("PlayerVehicleIndex", 6);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Closes the mode panel and opens vehicle navigation. The test list is shown only for yard
    /// mode, with the dropdown focused for controller navigation, and the buttons are refreshed for
    /// the chosen mode.
    /// </summary>
    void HideModeSelectionAndShowVehicleNav(bool isYardModeSelected = false)
    {
        if (modesPanel != null) modesPanel.SetActive(false);
        isVehicleModePanelShowing = false; 

        if (isYardModeSelected)
        {
            if (testsObject != null) testsObject.SetActive(true);
            if (ddown != null && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(ddown.gameObject);
        }
        else
        {
            if (testsObject != null) testsObject.SetActive(false);
        }
        if (vehicleNavigationAndDrivePanel != null) vehicleNavigationAndDrivePanel.SetActive(true);
        UpdateVehicleUIState();
    }

    /// <summary>
    /// Marking the mode panel as showing switches the hotkeys from navigation to mode selection.
    /// </summary>
    void ShowModeSelectionPanel()
    {
        if (modesPanel != null) modesPanel.SetActive(true);
        isVehicleModePanelShowing = true; 
        if (vehicleNavigationAndDrivePanel != null) vehicleNavigationAndDrivePanel.SetActive(false);
        if (testsObject != null) testsObject.SetActive(false);
    }

    void SetInitialFocusForVehicleNavPanel() { }

    /// <summary>
    /// Needs upgradePanel assigned, and does nothing while the upgrade panel is open. Opening the
    /// panel focuses its first child Button for controller navigation. Closing it returns focus to
    /// the about button, or to the start button.
    /// </summary>
    void ToggleAboutPanelLogic()
    {
        if (aboutUsPanel != null && !upgradePanel.activeSelf)
        {
            bool isActive = !aboutUsPanel.activeSelf;
            aboutUsPanel.SetActive(isActive);
            if (EventSystem.current != null)
            {
                if (isActive)
                {
                    Button aboutPanelBackButton = aboutUsPanel.GetComponentInChildren<Button>(); 
                    if (aboutPanelBackButton != null && aboutPanelBackButton.interactable)
                        EventSystem.current.SetSelectedGameObject(aboutPanelBackButton.gameObject);
                    else EventSystem.current.SetSelectedGameObject(null); 
                }
                else 
                {
                     if (menuAboutUsButton != null && menuAboutUsButton.interactable)
                        EventSystem.current.SetSelectedGameObject(menuAboutUsButton.gameObject);
                     else if (menuStartButton != null && menuStartButton.interactable) 
                        EventSystem.current.SetSelectedGameObject(menuStartButton.gameObject);
                }
            }
        }
    }

    void PlayButtonClickSound()
    {
        if (aSource != null && btnClick != null)
        {
            aSource.PlayOneShot(btnClick);
        }
    }

    /// <summary>
    /// The central refresh for the vehicle panel: it reads the shown car's nameScript, updates the
    /// mode labels and enables or disables the trial-gated buttons. It then picks which of drive,
    /// unlock and buy to show. An invalid index falls back to 0.
    /// </summary>
    public void UpdateVehicleUIState()
    {
        if (Cars == null || Cars.Count == 0) return;
        if (index < 0 || index >= Cars.Count || Cars[index] == null)
        {
            if (Cars.Count > 0 && Cars[0] != null) index = 0; else return;
        }

        nameScript currentCarMetadata = Cars[index].GetComponent<nameScript>();
        bool vehicleIsPremium = false;

        if (currentCarMetadata != null)
        {
            vehicleIsPremium = !isNamibia && currentCarMetadata.premium; 
            
            price = currentCarMetadata.myPrice;
            numGears = currentCarMetadata.numGears; 
            isHuge = currentCarMetadata.isHuge;

            if (GearsN != null) GearsN.text = "Gears: " + numGears.ToString();
        }
        else
        {
            if (vehicleName != null) vehicleName.text = Cars[index].name;
            // A car with no nameScript is treated as premium with a price of 99999.
            price = 99999; 
            vehicleIsPremium = true; 
        }

        string vehDataKey = "veh" + index;
        // Only slot 0 counts as owned by default. For example, veh3 reads 0 until buyVeh stores 1.
        int defaultFreeVal = (index == 0) ? 1 : 0; 
        bool alreadyBought = PlayerPrefs.GetInt(vehDataKey, defaultFreeVal) == 1;

        // Without these button references the method stops before changing any button state.
        if (DriveBtn == null || UnlockBtn == null || buyVehBtn == null || (hLite && unlockBtnHLite == null)) return;
        if (vehicleSceneDriveNowButton == null && DriveBtn != null) vehicleSceneDriveNowButton = DriveBtn.GetComponent<Button>();
        
        bool trialExpired = IsTrialExpiredSilent();
        if (vehicleSceneMode1Button != null) vehicleSceneMode1Button.interactable = !trialExpired;
        if (vehicleSceneMode2Button != null) vehicleSceneMode2Button.interactable = !trialExpired;
        if (vehicleSceneDriveNowButton != null) vehicleSceneDriveNowButton.interactable = !trialExpired;

        // Mode 2 (yard) shows "Start Test" for users with access and "Store" otherwise. Every
        // other mode shows "Drive".
        if (PlayerPrefs.GetInt("mode", 1) == 2)
        {
            if (subscribed || isNamibia) { if (goYardBtnText != null) goYardBtnText.text = "Start Test"; }
            else { if (goYardBtnText != null) goYardBtnText.text = "Store"; }
        }
        else { if (goYardBtnText != null) goYardBtnText.text = "Drive"; }

        // Without access, premium cars show an unlock button, or its hLite variant, in place of
        // drive or buy. Points cannot be spent until the user subscribes.
        if (!subscribed && !isNamibia)
        {
            if (!vehicleIsPremium) 
            {
                DriveBtn.SetActive(true); UnlockBtn.SetActive(false);
                if (unlockBtnHLite != null) unlockBtnHLite.SetActive(false);
                buyVehBtn.SetActive(false); 
                if (priceText != null) priceText.text = "Standard."; if (subInviteText != null) subInviteText.enabled = false;
            }
            else 
            {
                DriveBtn.SetActive(false); buyVehBtn.SetActive(false);
                if (priceText != null) priceText.text = "Premium Access Required"; 
                if (subInviteText != null) subInviteText.enabled = true;

                if (hLite) { if (unlockBtnHLite != null) unlockBtnHLite.SetActive(true); if (UnlockBtn != null) UnlockBtn.SetActive(false); }
                else { if (UnlockBtn != null) UnlockBtn.SetActive(true); if (unlockBtnHLite != null) unlockBtnHLite.SetActive(false); }
            }
        }
        else 
        {
            if (subInviteText != null) subInviteText.enabled = false;
            if (unlockBtnHLite != null) unlockBtnHLite.SetActive(false);
            if (UnlockBtn != null) UnlockBtn.SetActive(false);

            // With access, a premium car still needs a points purchase unless it is already bought
            // or this is a Namibia build.
            if (!vehicleIsPremium || alreadyBought || isNamibia)
            {
                DriveBtn.SetActive(true); buyVehBtn.SetActive(false);
                if (priceText != null) { if (!vehicleIsPremium || isNamibia) priceText.text = "Standard."; else priceText.text = "Accessible"; }
            }
            else
            {
                DriveBtn.SetActive(false); buyVehBtn.SetActive(true);
                if (priceText != null) priceText.text = "Price: " + price.ToString() + "pts";
            }
        }
    }

    /// <summary>
    /// Wraps around the list. With 12 cars, going next from index 11 returns to 0.
    /// </summary>
    public void NextVeh()
    {
        if (Cars == null || Cars.Count == 0) return;
        if (Cars[index] != null) Cars[index].SetActive(false);
        index++;
        if (index >= Cars.Count) index = 0;
        if (Cars[index] != null) { Cars[index].SetActive(true); handleHasTrailer(); }
        UpdateVehicleUIState();
        if (noiceText != null && !string.IsNullOrEmpty(noiceText.text)) restNotice(); 
        PlayButtonClickSound();
    }

    /// <summary>
    /// Wraps backward, so going back from index 0 reaches Count - 1.
    /// </summary>
    public void PreviousVeh()
    {
        if (Cars == null || Cars.Count == 0) return;
        if (Cars[index] != null) Cars[index].SetActive(false);
        index--;
        if (index < 0) index = Cars.Count - 1;
        if (Cars[index] != null) { Cars[index].SetActive(true); handleHasTrailer(); }
        UpdateVehicleUIState();
        if (noiceText != null && !string.IsNullOrEmpty(noiceText.text)) restNotice();
        PlayButtonClickSound();
    }

    /// <summary>
    /// Spends points on the current premium car. Example: a score of 200 and a price of 150 leaves
    /// 50, saved together with veh{index} = 1. Standard cars are refused with a notice.
    /// </summary>
    public void buyVeh()
    {
        if (Cars == null || index < 0 || index >= Cars.Count || Cars[index] == null) return;
        
        nameScript currentCarMetadata = Cars[index].GetComponent<nameScript>();
        int actualCost = (currentCarMetadata != null) ? currentCarMetadata.myPrice : price;

        if (currentCarMetadata != null && !currentCarMetadata.premium) 
        {
             if (noiceText != null) noiceText.text = "Standard. No purchase."; Invoke("restNotice", 3f); return;
        }

        if (score >= actualCost)
        {
            score = score - actualCost;
            if (scoreText != null) scoreText.text = score.ToString();
            PlayerPrefs.SetInt("score", score);
            PlayerPrefs.SetInt("veh" + index, 1);
            PlayerPrefs.Save();
            if (noiceText != null) noiceText.text = "Unlocked!";
            Invoke("restNotice", 3f); UpdateVehicleUIState(); 
        }
        else
        {
            if (noiceText != null) noiceText.text = "Not enough points."; Invoke("restNotice", 3f);
        }
        PlayButtonClickSound();
    }

    /// <summary>
    /// Hides every store control first, then shows only what applies, so earlier states never
    /// linger. The premium banner needs a store mode, no active subscription and a non-Namibia
    /// build.
    /// </summary>
    void SetStorePanelButtonVisibility(bool isLifetimeActive, bool isAnySubActive, bool iapEnabled)
    {
        subBtnDay?.SetActive(false); priceObjDay?.SetActive(false); 
        subBtn?.SetActive(false); priceObj?.SetActive(false);       
        subBtn2?.SetActive(false); priceObj2?.SetActive(false);     
        buyBtn?.SetActive(false); priceObj3?.SetActive(false);       
        restoreBtn?.SetActive(false);                               
        if (subscribeFirstText != null) subscribeFirstText.text = "";

        if (PremiumText != null) PremiumText.gameObject.SetActive((iapEnabled || hLite) && !isAnySubActive && !isNamibia);

        if (subBtn != null && subBtnTxt != null)
        {
            // With subBtn assigned, the button reads Subscribed and hides for lifetime users,
            // reads Manage when a stored subscription exists, and otherwise reads Pay Monthly and
            // shows only with IAP.
            if (isLifetimeActive) { subBtnTxt.text = "Subscribed"; subBtn.SetActive(false); }
            else if (iapEnabled && PlayerPrefs.GetInt("subd", 0) == 1) { subBtnTxt.text = "Manage"; subBtn.SetActive(true); }
            else { subBtnTxt.text = "Pay Monthly"; subBtn.SetActive(iapEnabled); }
        }
        else if (subBtnTxt != null)
        {
            if (isLifetimeActive) subBtnTxt.text = "Subscribed";
            else if (isAnySubActive) subBtnTxt.text = "Manage";
            else subBtnTxt.text = "Pay Monthly";
        }

        if (subdDiscription != null)
        {
            if (isLifetimeActive) subdDiscription.text = "Permanent premium access.";
            else if (isAnySubActive) subdDiscription.text = "Subscribed.";
            else if (iapEnabled || hLite) subdDiscription.text = "Unlock all with subscription or lifetime purchase.";
            else subdDiscription.text = "Full version features are available.";
        }

        // With IAP and no lifetime purchase, the day pass, buy, restore and second subscription
        // controls are shown again.
        if (iapEnabled && !isLifetimeActive)
        {
            subBtnDay?.SetActive(true); priceObjDay?.SetActive(true); buyBtn?.SetActive(true); 
            priceObj3?.SetActive(true); restoreBtn?.SetActive(true); subBtn2?.SetActive(true); priceObj2?.SetActive(true);     
        }
    }

    /// <summary>
    /// Saves the lifetime flag, then reloads the current scene four seconds later through Restart.
    /// </summary>
    public void purchaseSuccessfulLife()
    {
        UpdatePersistentAuth(false, true);
        if (subdDiscription != null) subdDiscription.text = "Permanent premium! Reloading...";
        Invoke("Restart", 4f);
    }
    
    /// <summary>
    /// Saves the subd flag and refreshes the panel in place, without reloading.
    /// </summary>
    public void purchaseSuccessful()
    {
        UpdatePersistentAuth(true, false);

        if (subscribeFirstText != null) subscribeFirstText.text = "";
        if (subInviteText != null) subInviteText.gameObject.SetActive(false); 
        if (subdDiscription != null) subdDiscription.text = "Premium unlocked.";
        UpdateVehicleUIState(); 
    }
    
    /// <summary>
    /// Clears only the subscription flag. Access falls back to the lifetime flag, or stays on when
    /// there is no store.
    /// </summary>
    public void subCancelled()
    {
        PlayerPrefs.SetInt("subd", 0);
        PlayerPrefs.Save();
        bool stillHasLifetime = (PlayerPrefs.GetInt("life", 0) == 1);

        if (!isIAPEnabled && !hLite) { subscribed = true; }
        else { subscribed = stillHasLifetime; }
        SetStorePanelButtonVisibility(stillHasLifetime, subscribed, isIAPEnabled);
        UpdateVehicleUIState();
    }

    public void purchaseUnsuccessful()
    {
        PurchaseFetched(); 
        if (subdDiscription != null) subdDiscription.text = "Purchase unsuccessful."; 
    }

    /// <summary>
    /// Recomputes access from the stored flags once store data arrives. A subd flag counts only
    /// when IAP is enabled.
    /// </summary>
    public void PurchaseFetched() 
    {
        if (fetchingText != null) fetchingText.SetActive(false);
        
        bool hasSubdFlag = PlayerPrefs.GetInt("subd", 0) == 1;
        bool hasLifetimeFlag = PlayerPrefs.GetInt("life", 0) == 1;

        if (!isIAPEnabled && !hLite) { subscribed = true; }
        else { subscribed = hasLifetimeFlag || (isIAPEnabled && hasSubdFlag); }

        SetStorePanelButtonVisibility(hasLifetimeFlag, subscribed, isIAPEnabled);
    }

    public void restNotice()
    {
        if (noiceText != null) noiceText.text = "";
    }

    /// <summary>
    /// The mode pref chooses between free driving (1) and yard tests (2), which the next scene
    /// reads.
    /// </summary>
    public void Mode1Drive()
    {
        PlayerPrefs.SetInt("mode", 1); PlayerPrefs.Save();
    }
    public void Mode2Yard() { PlayerPrefs.SetInt("mode", 2); PlayerPrefs.Save(); }
    /// <summary>
    /// Test 99 marks beginner practice. driveNow and FadeToNextLevelDrive reset it to 0 when
    /// starting from the menu.
    /// </summary>
    public void Beginner()
    {
        PlayButtonClickSound();
        if (IsTrialExpired()) return;
        PlayerPrefs.SetInt("mode", 2); PlayerPrefs.SetInt("test", 99); PlayerPrefs.Save();
        if (RCC_Settings.Instance != null) RCC_Settings.Instance.mobileControllerEnabled = false;
        FadeToLevel(2); 
    }

    /// <summary>
    /// From the menu it goes to build index 1, with mode 1. From the vehicle scene it saves the
    /// vehicle first. Yard mode then needs access or opens a store panel, while free driving goes
    /// through the weekly class lock before loading build index 2.
    /// </summary>
    public void driveNow()
    {
        PlayButtonClickSound();
        if (IsTrialExpired()) return;
        
        if (isMenuSceneActive)
        {
            if (PlayerPrefs.GetInt("test", 0) == 99) PlayerPrefs.SetInt("test", 0);
            PlayerPrefs.SetInt("mode", 1); PlayerPrefs.Save();
            if (RCC_Settings.Instance != null) RCC_Settings.Instance.mobileControllerEnabled = false;
            FadeToLevel(1); 
        }
        else if (isVehiclesSceneActive)
        {
            selectVehicle();
            if (PlayerPrefs.GetInt("mode", 1) == 2) 
            {
                if (subscribed || isNamibia) { setTestNumber(); FadeToLevel(2); }
                else 
                {
                    if (hLite) { if (storePanelDummy != null) { storePanelDummy.SetActive(true); if(storePanel != null) storePanel.SetActive(false); } }
                    else { if (storePanel != null) storePanel.SetActive(true); if(storePanelDummy != null) storePanelDummy.SetActive(false); }
                }
            }
            else 
            { 
                if (Cars != null && index >= 0 && index < Cars.Count && Cars[index] != null)
                {
                    nameScript vehicleMeta = Cars[index].GetComponent<nameScript>();
                    if (vehicleMeta != null)
                    {
                        if (TryEnforceClassRestriction(vehicleMeta.GetLicenseClassID())) FadeToLevel(2);
                    }
                    else FadeToLevel(2); 
                }
                else FadeToLevel(2); 
            }
        }
    }

    /// <summary>
    /// Saves the current slot with its gears and size; without a nameScript it saves 5 gears and a
    /// normal size.
    /// </summary>
    public void selectVehicle()
    {
        PlayerPrefs.SetInt("PlayerVehicleIndex", index);
        nameScript currentCarMetadata = (Cars != null && index >= 0 && index < Cars.Count && Cars[index] != null) ? Cars[index].GetComponent<nameScript>() : null;
        if (currentCarMetadata != null)
        {
            PlayerPrefs.SetInt("numgears", currentCarMetadata.numGears);
            PlayerPrefs.SetInt("size", currentCarMetadata.isHuge ? 1 : 0);
        }
        else { PlayerPrefs.SetInt("numgears", 5); PlayerPrefs.SetInt("size", 0); }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Saves the dropdown test both as the active test and as the remembered choice. Test 1 also
    /// forces the hatchback in slot 0.
    /// </summary>
    public void setTestNumber()
    {
        if (ddown != null) 
        {
            PlayerPrefs.SetInt("test", ddown.value);
            PlayerPrefs.SetInt(LastSelectedTestKey, ddown.value);
            if (ddown.value == 1) 
            { 
                PlayerPrefs.SetInt("PlayerVehicleIndex", 0); index = 0; 
                if (hatchbackToggle != null) hatchbackToggle.isOn = true;
                if (truckToggle != null) truckToggle.isOn = false;
            }
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Saves vehicle, test and yard mode before loading build index 2. Without access, a store
    /// panel opens instead.
    /// </summary>
    public void tryToGoYard()
    {
        PlayButtonClickSound();
        if (IsTrialExpired()) return;
        if (subscribed || isNamibia) { selectVehicle(); setTestNumber(); PlayerPrefs.SetInt("mode", 2); PlayerPrefs.Save(); FadeToLevel(2); }
        else 
        {
            if (hLite) { if (storePanelDummy != null) { storePanelDummy.SetActive(true); if(storePanel != null) storePanel.SetActive(false); } }
            else { if (storePanel != null) storePanel.SetActive(true); if(storePanelDummy != null) storePanelDummy.SetActive(false); }
        }
    }

    public void showMobCon() { if (mobileCon != null) mobileCon.SetActive(true); }
    public void startTone() { if(aSource != null && startEngineSound != null) { aSource.clip = startEngineSound; aSource.Play(); }}

    /// <summary>
    /// The mcon pref is saved inverted: 0 when the mobile controller is on and 1 when it is off.
    /// </summary>
    public void ToggleMainController()
    {
        if (mainConToggler == null) return;
        bool enableMobileController = mainConToggler.isOn;
        try { if (RCC_Settings.Instance != null) RCC_Settings.Instance.mobileControllerEnabled = enableMobileController; } catch {}
        try { if (BCG_EnterExitSettings.Instance != null) BCG_EnterExitSettings.Instance.mobileController = enableMobileController; } catch {}
        PlayerPrefs.SetInt("mcon", enableMobileController ? 0 : 1); PlayerPrefs.Save();
    }

    /// <summary>
    /// Saves the ddown value as conVal. A value of 1 also shows the mobile controls.
    /// </summary>
    public void conSet()
    {
        if (ddown != null)
        {
            int conVal = ddown.value; PlayerPrefs.SetInt("conVal", conVal);
            if (conVal == 1 && mobileCon != null) mobileCon.SetActive(true);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Reloads the active scene with the fade.
    /// </summary>
    public void Restart() { PlayButtonClickSound(); FadeToLevel(SceneManager.GetActiveScene().buildIndex); }
    public void quitGame() { Application.Quit(); }
    public void FadeToNextLevel() { FadeToLevel(SceneManager.GetActiveScene().buildIndex + 1); }
    public void FadeToVehicleSelection() { FadeToLevel(1); }

    public void FadeToMainMenu() 
    {
        // 1. From the vehicle navigation, go back to the mode selection panel
        if (!isVehicleModePanelShowing)
        {
            ShowModeSelectionPanel(); // Re-opens the mode selection panel
        }
        // 2. With the test selection still open, close it
        else if (testsObject != null && testsObject.activeSelf)
        {
            testsObject.SetActive(false); // Hides the test selection panel
            UpdateVehicleUIState(); // Refreshes the buttons appropriately
        }
        // 3. Otherwise load the main menu scene
        else
        {
            FadeToLevel(0); 
        }
    }
    /// <summary>
    /// These load scenes relative to the current build index, so they depend on the build order.
    /// </summary>
    public void FadeToNextLevelD() { FadeToLevel(SceneManager.GetActiveScene().buildIndex - 1); }
    public void FadeToNextLevelDDD() { FadeToLevel(SceneManager.GetActiveScene().buildIndex - 2); }

    /// <summary>
    /// From the menu it starts free driving at build index 2. Otherwise it skips one scene ahead
    /// (+2) when any listed condition holds, and moves +1 only when none does. tempsubb is true
    /// whenever tempsub is 0 or missing, so in that case the result is always +2.
    /// </summary>
    public void FadeToNextLevelDrive()
    {
        PlayButtonClickSound();
        if (IsTrialExpired()) return;

        if (isMenuSceneActive)
        {
            if (PlayerPrefs.GetInt("test", 0) == 99) PlayerPrefs.SetInt("test", 0);
            PlayerPrefs.SetInt("mode", 1); PlayerPrefs.Save();
            if (RCC_Settings.Instance != null) RCC_Settings.Instance.mobileControllerEnabled = false;
            FadeToLevel(2); 
        }
        else
        {
            bool tempsubb = PlayerPrefs.GetInt("tempsub", 0) == 0;
            bool hasLocalSubFlag = PlayerPrefs.GetInt("isSubscribed", 0) == 1; 

            if ((subscribed || isNamibia) || hasLocalSubFlag || tempsubb || !isIAPEnabled) FadeToLevel(SceneManager.GetActiveScene().buildIndex + 2); 
            else FadeToLevel(SceneManager.GetActiveScene().buildIndex + 1); 
        }
    }
    public void FadeToNextLevelDD() { FadeToLevel(SceneManager.GetActiveScene().buildIndex); } 

    /// <summary>
    /// Resets time scale and cursor before leaving. With an animator it triggers FadeOut and shows
    /// the load screen, and OnFadeComplete does the actual load. Without one, the scene loads at
    /// once.
    /// </summary>
    public void FadeToLevel(int levelIndex)
    {
        Time.timeScale = 1f; 
        if (RCC_Settings.Instance != null) RCC_Settings.Instance.lockAndUnlockCursor = false;
        Cursor.visible = true; Cursor.lockState = CursorLockMode.None;

        levelToLoad = levelIndex;
        
        if (animator != null) 
        {
            animator.SetTrigger("FadeOut");
            if (loadscreen != null) 
            {
                loadscreen.SetActive(true);
                if (loadingTipText != null && k53Tips.Count > 0)
                {
                    loadingTipText.text = k53Tips[UnityEngine.Random.Range(0, k53Tips.Count)];
                }
            }
        } 
        else SceneManager.LoadScene(levelToLoad);
    }

    /// <summary>
    /// When fader is set and faderObj is assigned, only the fader object is hidden and no scene
    /// loads. Otherwise it loads the scene saved by FadeToLevel.
    /// </summary>
    public void OnFadeComplete()
    {
        if (fader && faderObj != null) faderObj.SetActive(false);
        else SceneManager.LoadScene(levelToLoad);
    }

    /// <summary>
    /// Each of these opens its configured link in the system browser.
    /// </summary>
    public void k53SIMSite() { Application.OpenURL(k53simSite); }
    public void downloadFullVers() { Application.OpenURL(fullVersion); }
    public void OpenDemoBuyLink() { Application.OpenURL(demoBuyURL); }
    public void OpenDrivingSchoolBuyLink() { Application.OpenURL(drivingSchoolBuyURL); }
} 
