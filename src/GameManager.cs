/*
 * Declares the state of a Unity component, split into two kinds of fields. The first kind is
 * references and settings wired in the inspector: UI controls, scene transforms, cameras, audio
 * clips, vehicle and pedestrian controller components, and spawn-point lists. The second kind is
 * private runtime fields that start at their initializers and are not saved with the scene. Public
 * fields and fields marked SerializeField are stored with the scene or prefab, so a saved value
 * replaces the initializer written here when the object loads. Header and Tooltip attributes only
 * shape the inspector display and change nothing at runtime.
 */
using System;
using System.Collections.Generic;
using BCG_EnterExit;
using MalbersAnimations.Controller.AI;
using RCCP.Core;
using TMPro;
using TrafficSimulation;
using UnityEngine;
using UnityEngine.UI;
using RCCP.Licenses;
using RCCP.WebGL;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.PlayerLoop;
using Random = UnityEngine.Random;
using System.IO;
using BOGE.EZdocRPG;
using UnityEngine.Animations.Rigging;
using UnityEngine.Animations;
using Unity.Services.Core;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Header only draws a labeled heading in the inspector above the field it decorates. Fields
    /// after it appear under that heading until the next Header.
    /// </summary>
    [Header("General Settings")]
    public bool testing = false;
    /// <summary>
    /// SerializeField exposes this private field to the inspector and saves it with the scene, so
    /// the saved inspector value, not this false initializer, is what loads at runtime.
    /// </summary>
    [SerializeField] private bool huaweiLite = false;
    [SerializeField] public bool helperClutchActive = false;
    [SerializeField] bool canCheckUsageStill = false;
    /// <summary>
    /// The true initializer only sets the starting value when the component is first added or reset
    /// in the editor. After that, the value saved in the inspector wins on every load.
    /// </summary>
    [SerializeField] bool lockCursor = true;
    [SerializeField] bool showFeedback = false;
    /// <summary>
    /// An attribute on a declaration with several variables applies to each of them, so all three
    /// transforms are serialized and assignable in the inspector.
    /// </summary>
    [SerializeField] Transform sideParkSpot1, sideParkSpot2,currentSpot;
    /// <summary>
    /// Private and not serialized, so each new instance starts at 0.5 and the value cannot be tuned
    /// in the inspector; only code can change it.
    /// </summary>
    float dotTransformMultiplier = 0.5f;
    int spotIndex = 0;
    private Transform currentDotReference;
    bool isInverted = false;
    [SerializeField] private bool isDemoPC = false;
    [SerializeField] public bool isStartEnd = false;
    [SerializeField] private int parallelParkMovements = 0;
    [SerializeField] private int sideparkInt = 0;
    /// <summary>
    /// Typed as the legacy UnityEngine.UI.Text, so a TextMeshProUGUI label cannot be assigned to
    /// this slot.
    /// </summary>
    [SerializeField] private Text parallelParkMovementsText;
    [SerializeField] private int lastDirection;
    [SerializeField] public bool stuckNeedle;
    [SerializeField] private bool useYardTimer = false;
    [SerializeField] public bool ITurned = false;
    [SerializeField] public bool atTollGate;
    [SerializeField] private bool atDepot;
    [SerializeField] private GameObject inclineStopTrigger;
    [SerializeField] private Toggle SoundEffectsToggle;
    /// <summary>
    /// A TextMeshPro label, unlike the legacy Text fields nearby. The two component types are not
    /// interchangeable, so the inspector only accepts a TextMeshProUGUI here.
    /// </summary>
    [SerializeField] public TextMeshProUGUI clutchControlObtained;
    [SerializeField] private GameObject hoodBonnetObj;
    [SerializeField] public bool isCrossingSolidLine;
    /// <summary>
    /// Not serialized, so all three flags start false for each instance and nothing about them is
    /// saved between sessions.
    /// </summary>
    private bool isHandling1Line, isHandling2Lines, isHandling3Lines;
    public TextMeshProUGUI countDown;
    /// <summary>
    /// Six legacy Text references share one declaration, but each is its own field and must be
    /// assigned separately in the inspector.
    /// </summary>
    public Text gear1Text, gear2Text, gear3Text, gear4Text, gear5Text, gear6Text;
    public GameObject gear6Obj;
    public GameObject gearRObj;
    public Transform gearRNewSpost;
    [SerializeField] private Image GearRangeSprite;
    [SerializeField] private Sprite grHighSprite;
    [SerializeField] private Sprite grLowSprite;
    public GameObject GearRangeBtn;
    public Text genNotices;
    private bool isEvaluatingShift;
    private float postShiftTimer;
    [Header("Shift Arrow Settings")]
    [SerializeField] private Toggle ShiftArrowsToggler;
    private int lastRecordedGear;
    public bool showShiftArrows;
    public GameObject mainUI;
    /// <summary>
    /// A const is implicitly static and never serialized. Its text is fixed at compile time and
    /// cannot be edited from the inspector.
    /// </summary>
    private const string ShiftArrowsKey = "Setting_ShowShiftArrows";
    private float shiftCooldownTimer;
    [SerializeField] private GameObject Anchor;
    public Dropdown Difficulty;
    private float maxRotation;
    [SerializeField] private bool rotTime;
    [SerializeField] private Toggle buttonStartToggler;
    private bool buttonStartProtocols;
    [SerializeField] private bool toAccuseAdjustFail;
    [SerializeField] private Image shiftUpArrow;
    [SerializeField] private Image shiftDownArrow;
    [SerializeField] private GameObject storeBtn;
    [SerializeField] private GameObject noticeBackgroundPanel;
    [SerializeField] private GameObject inclineObjClutch;
    [SerializeField] public bool horseHere;
    [SerializeField] public bool correctMe;
    [SerializeField] private bool failed360;
    [SerializeField] private bool botStarted;
    [SerializeField] private Toggle RandomStartSpotToggler;
    /// <summary>
    /// Each declarator carries its own initializer, so both timers start at 0.
    /// </summary>
    private float lastPedSpawnCheckTime = 0f, CoastTime = 0f;
    public float GenStopTime = 0f;
    /// <summary>
    /// Only laneAccuseCoolOff has an initializer, and its int literal 0 converts implicitly to
    /// float. alleyCount and lastTapTime get the default 0 anyway, so all three start at 0.
    /// </summary>
    private float alleyCount, laneAccuseCoolOff = 0, lastTapTime;
    /// <summary>
    /// A Vector2 field defaults to (0, 0) until assigned.
    /// </summary>
    private Vector2 lastTapPosition;
    /// <summary>
    /// No initializer and not serialized, so all four thresholds hold 0 until code assigns them.
    /// Any comparison made before then compares against zero.
    /// </summary>
    private float squaredIndicateMinThreshold, squaredIndicateMaxThreshold, squaredMinDistToDestThreshold, squaredMinSpawnDistance;
    [SerializeField] List<dspSpawnAI> dspSpawnAIscripts;
    public List<GameObject> hiddenPeds;
    [SerializeField] List<GameObject> pedestrianPrefabs;
    public List<Transform> nearestSPlist;
    public List<GameObject> HeavyAIcarsList;
    private int aiIndexSpawnMore = 0;
    private GameObject carToActivate;
    /// <summary>
    /// The empty-list initializer applies only when no saved list exists. A list saved with the
    /// scene or prefab replaces it when the object loads.
    /// </summary>
    public List<GameObject> prefabCars = new List<GameObject>();
    public List<GameObject> prefabsHeavyMotor;
    private Transform chosenSpawnSpot;
    /// <summary>
    /// Starts far in the past rather than at 0, so an elapsed time measured against it at game
    /// start is already large: at time 0, 0 − (−999) gives 999 seconds.
    /// </summary>
    private float lastSpawnAttemptTime = -999f;
    public List<GameObject> spawnedAICars;
    public List<Transform> carsAIsps;
    public List<GameObject> AIcars;
    /// <summary>
    /// Entries in these serialized lists are filled slot by slot in the inspector. A slot left
    /// empty holds null.
    /// </summary>
    [SerializeField] List<Transform> aiRespawnPoints;
    [SerializeField] List<Transform> pedsSpawnPoints;
    [SerializeField] List<Transform> AIspawnSpots;
    [SerializeField] List<Transform> hazardSpots;
    bool NGearState;
    /// <summary>
    /// Each of the two flags has its own false initializer.
    /// </summary>
    bool greatdone = false, arrivedone = false;
    [SerializeField] private bool accusedStrandle;
    [SerializeField] private bool accusedNeutral;
    bool canRescue;
    /// <summary>
    /// One SerializeField covers both floats, so both are saved and editable in the inspector.
    /// </summary>
    [SerializeField] private float strandleTime, gaugesTime;
    /// <summary>
    /// Private and not serialized, so this reference is null until code assigns it.
    /// </summary>
    private laneCheck lanecheck;

    [SerializeField] bool accusedStaticSteering;
    /// <summary>
    /// A Color with no initializer is the struct default (0, 0, 0, 0), which is black with zero
    /// alpha, that is, fully transparent. A new component therefore shows an invisible color until
    /// one is picked in the inspector.
    /// </summary>
    public Color offWLight;
    bool checkEngineOn;
    bool oilPressureOn, batteryWarningOn, AirbagSystemOn;
    bool resetTime = false;
    float iniLookSpeed = 0f;
    [SerializeField] bool accusedCoast;
    bool accusedNoPBfiveSec;
    bool cantClose = false;
    float distToDest = 0f;
    [SerializeField] private float stopTime = 0f;
    [SerializeField] private bool slideShift;
    bool trianglePlaced = false;
    bool useAutClutch = false;
    [SerializeField] bool accusedOvertakeSignal;
    [SerializeField] Transform correctLane;

    /// <summary>
    /// Two strings under one SerializeField; both are edited and saved in the inspector.
    /// </summary>
    [SerializeField] private string whatsAppStrings, whatsAppStringsFeedback;
    [Header("Notification Flags (physicalSteeringWheel)")]
    [SerializeField] private bool isNotified_ThrottleWithHandbrake = false;
    [SerializeField] private bool isNotified_StaticSteering = false;
    [SerializeField] private bool isNotified_Coasting = false;
    public float data = 0f;
    // Tracks the current gear state
    public int currentGearState = 0; // 0 = Neutral, 1+ = Forward gears, -1 or negative = Reverse gears
    [SerializeField] bool turnedRight = false;
    int numgears = 0;
    [SerializeField] bool forwardDriveDetected;
    [SerializeField] int noticecount;
    [SerializeField] bool trafEnabled = false;
    public int callCount;
    public float damage;
    bool speedCoolOff = false;
    bool coolOff = false;
    [SerializeField] public bool PCcontrols;
    /// <summary>
    /// A Vector3 with no initializer is (0, 0, 0) until code assigns it.
    /// </summary>
    Vector3 vector3Rotation;
    public bool added;
    bool indicateIntersectionAccused;
    [SerializeField] int dest;
    [SerializeField] int StartCount;
    [SerializeField] bool cancelledSignal;
    public int threePointCounter;

    [SerializeField] bool alleydock = false;
    [SerializeField] bool turninroad = false;
    [SerializeField] bool sidepark = false;
    [SerializeField] bool starprocedure = false;
    [SerializeField] bool movingoff = false;
    [SerializeField] public bool clutchcontrol = false;
    public bool inclinestart = false;
    [SerializeField] bool reversestraight = false;
    bool gasNotified;
    private bool pedEnabled;
    private Transform rightLane;
    private Transform leftLane;
    private bool manualCancelSig = false;
    bool canCancelSignal = false;

    public bool isHorizontalLane;
    /// <summary>
    /// Like offWLight, an unset Color here starts as (0, 0, 0, 0), which is transparent black.
    /// </summary>
    public Color startC;
    bool engineStartAccused;
    public bool pauseLaneCheck;
    bool hbAccused;
    bool accusedSpeed = false;
    public bool accusedSkid;
    public bool accusedIndicate;

    bool triangled = false;
    int accCount = 0;
    float overtakeMax = 0f;
    float indicateDist = 0f;
    float overtakeCount = 0f;
    bool offLane;
     bool facingT;
    bool facingD;
    bool facingLeft;
    bool facingRight ;
    private bool fetched;
    public Transform currentStartSpot;

    #region UI Difficulty

    [Header("UI & Scene Object References")]
    public Camera targetCamera;
    /// <summary>
    /// HideInInspector removes the field from the inspector, but as a public field it is still
    /// serialized, so a value saved earlier is still restored on load.
    /// </summary>
    [HideInInspector] public ActiveVehicleType currentVehicleType;
    [SerializeField] private Transform reverseSSpot1, reverseSSpot2;
	/// <summary>
	/// Declared separately from the two spots above, but also serialized.
	/// </summary>
	[SerializeField] private Transform reverseSSpot3;
    [SerializeField] private Toggle distantTrafficHideToggle;
    [SerializeField] private Slider numberOfAIcarsSlider;
    [SerializeField] private Toggle toggleOrbit;
    [SerializeField] private GameObject triangleBtn;
    [SerializeField] private CarTweakerUI carTweakerUI;
    [SerializeField] GameObject doneBtn;
    [SerializeField] private GameObject PauseMenuPanel;
    /// <summary>
    /// Seven public Image references share one declaration. Each is a separate field assigned on
    /// its own.
    /// </summary>
    public Image canOverTakeImg, eyeImg, checkEngine, oilPressure, batteryWarning, SeatBeltSystem, AirbagSystem;

    [SerializeField] GameObject roadPatchesObj;
    private const string ProtocolStorageKey = "ProtocolStorageKey"; // Key for PlayerPrefs
    public Image uTurnIcon;
    [SerializeField] Toggle patchesToggler;
    [SerializeField] GameObject trianglesObj;
    [SerializeField] Transform pbrakeObj;
    [SerializeField] Image pbrakeImage;
    [SerializeField] private Sprite pbOnSprite;
    [SerializeField] private Sprite pbOffSprite;
    [SerializeField] private bool sliderPBrake;
     [SerializeField] private Toggle sliderPBrakeToggle;
    [SerializeField] private Slider pbrakeSlider;
    [SerializeField] Text distText;
    public Canvas fpsCanvas;
    public BCG_EnterExitPlayer playerFPS;
    public BCG_EnterExitVehicle playerVehicle;
    public Image doorIcon;
    [SerializeField] private Toggle StartInCarToggle;
    [SerializeField] private Transform tri1Pos, tri2Pos;
    [SerializeField] private GameObject tri1Obj, tri2Obj;
    [SerializeField] private List<GameObject> ads;
    [SerializeField] public Toggle StallToggle;
    [SerializeField] private GameObject subAd;
    [SerializeField] private Rigidbody fpsRigid;
    [SerializeField] Transform fpsTrans; // Transform to the FPS character's model
    public Transform getInPos; // Position of the door handle to get in
    [SerializeField] Scrollbar autoShifter;
    public Transform theKnob;
    [SerializeField] Image theSwitch;
    /// <summary>
    /// Four Sprite asset references. Sprites are assets rather than scene components, so these
    /// slots take files from the project, not objects from the hierarchy.
    /// </summary>
    public Sprite leftSprite, middleSprite, rightSprite, knobSprite;
    [SerializeField] private Rigidbody cone1RB;
    [SerializeField] private Scrollbar indiScroll;
    [SerializeField] private Rigidbody cone2RB;
    [SerializeField] Transform cone1Spot;
    [SerializeField] Transform cone2Spot;
    [SerializeField] List<Transform> arriveSpots;
    [SerializeField] List<Transform> arriveSpots2;
    [SerializeField] private SwipeDetector swipeDetector;
    [SerializeField] GameObject btnIndicators;
    [SerializeField] GameObject togglerIndicator;
    public Text priceTxt2;
    public Text adprice2; // UI Text to display the subscription price
    public Text priceTxt3;
    public Text adprice3;
    public Toggle AutomaticClutchToggle;
    [SerializeField] private GameObject buyBtn, buyBtn2;
    /// <summary>
    /// Three RCC_UIController references share one declaration. Each needs its own inspector
    /// assignment.
    /// </summary>
    public RCC_UIController lookBackBtn, lfButton, lrButton;
    [SerializeField] Slider beltSlider;
    public List<Image> warningLights;


    [SerializeField] GameObject clutchPedal;
    public Text adprice;
    [SerializeField] GameObject trainObj;
    public RCCP_AwakeWheels rccpAwakeWh;
    public Toggle pedToggle, trafficToggle;
    [SerializeField] Toggle useWarningToggle;
    [SerializeField] GameObject Gear5Obj;
    public Image repairBtn;
    [SerializeField] GameObject warningOb,KPMobj, RPMobj;
    [SerializeField] MiniMapComponent miniFix;
    [SerializeField] GameObject hazardOBJ;
    public GameObject driver;
    [SerializeField] Slider damageSlider;
    public Image intersectionIndi;
    public GameObject optionsPanel;
    [SerializeField] GameObject reversestraightObj, cameraResetBtn;
    [SerializeField] Text tempsubText;
    /// <summary>
    /// Three Collider references under one SerializeField; the attribute serializes all three.
    /// </summary>
    [SerializeField] Collider leftTrigger, rightTrigger, centerTrigger;
    [SerializeField] Toggle carMirrorsToggle;

    [SerializeField] private GameObject canceSubPanel;

    [Header("Settings State")]
    public bool isSeatAndMirrorMonitoringEnabled = false;
    private const string MonitorPrefsKey = "User_SeatMirrorMonitor_Enabled";

    public bool isMonitoringActive = false;
    [SerializeField] private Toggle seatAndMirrorToggle;

    const string SaveKey = "RandomStartSpot";
    public GameObject doorBtn;
    Quaternion correctLeftTPS;
    Quaternion correctRightTPS;
    Quaternion correctRearTPS;
    [SerializeField] GameObject seatAdjustedBtn, mirrorAdjustedBtn, warnPanel;
    [SerializeField] Transform manualShifterVisualPC;
    [SerializeField] Toggle ignitionToggle;
    [SerializeField] LevelChanger levelChanger;

    bool initializedInTPS = false;
    public bool randomStart;
    public bool areMirrorsMisaligned;
    /// <summary>
    /// Fully qualified, but with UnityEngine.UI imported this is the same Dropdown type used
    /// unqualified by the Difficulty field.
    /// </summary>
    [SerializeField] UnityEngine.UI.Dropdown controller;
    public GameObject lockedSign;
    [SerializeField] Transform gasSpotRescue;
    public Text priceTxt;
    public Image IgnImage, clutchImg;
    public Collider overtakeTrigger;
    public List<GameObject> billBoards;
    public List<GameObject> MountainsList;
    public GameObject uTurnObj;
    [SerializeField] bool accusedDepressSB, toAccuseBeltIgnition;
     [SerializeField] private bool seatAdjusted;
    /// <summary>
    /// Being public already makes these four flags serialized, so all four are saved and editable.
    /// </summary>
    [SerializeField] public bool isRPMJitter, isKMHJitter, isFuelJitter, isHeatJitter;
    [SerializeField] Image targetImage;
    public Text countText;
    public stopIncline StopIncline;
    [SerializeField] Text ignitionNotes;
    [SerializeField] GameObject fader;
    [SerializeField] GameObject yardButton;
    public Intersection intersectionSC;
    [SerializeField] GameObject movingOffObj;
    [SerializeField] GameObject arrivedYardPanel;
    [SerializeField] GameObject HazardObj;
    [SerializeField] List<GameObject> NeededForYard;
    [SerializeField] Transform moveOffSpot;
    [SerializeField] InclineStart inclineStart;
    [SerializeField] movingOffEnd movingoffend;
    [SerializeField] List<GameObject> Cars;
    [SerializeField] bool isMirror, isSeat;
    /// <summary>
    /// Two serialized GameObject lists in one declaration; each holds its own entries.
    /// </summary>
    [SerializeField] List<GameObject> unneededForPC, unneededForYard;

    [Header("K53 Seat Adjustment (Camera Comfort)")]
    public bool isSeatMisaligned;
    /// <summary>
    /// Private and not serialized. These floats start at 0, the transform reference at null and the
    /// Vector3 at (0, 0, 0) until code fills them.
    /// </summary>
    private float perfectTPSDistance;
    private float perfectTPSHeight;
    private Transform hoodCamTransform;
    private Vector3 perfectHoodPos;
    public GameObject MirrorImgObj, SeatImgObj, MirrorImgObjMark, SeatImgObjMark;
    public Image startKey;
    public Sprite ignSprite, keySprite;
    [SerializeField] public Text why;
    [SerializeField] public Toggle correctMeToggle;
    [SerializeField] public GameObject PCcontrolsPanel;
    [SerializeField] public Toggle clutchForMeToggle;
    [SerializeField] public Toggle showNamesToggle;
    [SerializeField] private GameObject closeButton;
    
    [SerializeField] Text timerText, YardTestName;
    [SerializeField] List<GameObject> playerVehicles;
    [SerializeField] GameObject storePanel;
    [SerializeField] GameObject alleyDockObj, parallelParkObj, turnInRoadObj, inclineObj;
    /// <summary>
    /// Six serialized Transforms share one declaration, from inclineStartSpot through arriveTrans.
    /// Each left unassigned is null.
    /// </summary>
    [SerializeField] Transform inclineStartSpot, turnInRoadSpot, yardSpot, roadTestSpot, keyObject, arriveTrans;
    public GameObject ignitionPanel;
    [SerializeField] Text arriveAwardText;
    [SerializeField] Dropdown demoSelectDD;

    [SerializeField] Image ignitionLight;
    [SerializeField] GameObject pedTra;
    [SerializeField] GameObject fetchingText;
    [SerializeField] Text subdDiscription;
    [SerializeField] GameObject subBtn;
    [SerializeField] Text subBtnTxt;
    public Transform gasSpot;
    [SerializeField] GameObject deadPed;
    /// <summary>
    /// Names the MAnimalAIControl type in full even though its namespace is imported. It is the
    /// same type an unqualified MAnimalAIControl would resolve to.
    /// </summary>
    [SerializeField] MalbersAnimations.Controller.AI.MAnimalAIControl hitPedestrian;
    public MalbersAnimations.Controller.AI.MAnimalAIControl spawnedPed;
    public MalbersAnimations.Controller.AI.MAnimalAIControl pedScript;
    public RCC_Demo rccdemo;
    [SerializeField] UnityEngine.UI.Dropdown mddown;
    [SerializeField] Transform playerMarker;
    public Text subTextPanel;
    public Transform steerDir;
    public Transform playerTransform;
    public RCC_CarControllerV3 playerVeh;

    [SerializeField] List<Transform> destinations;
    [SerializeField] List<Transform> startposi, startposi2;
    public List<GameObject> cars;
    [SerializeField] RCC_MobileButtons mobUIbtns;
    [SerializeField] GameObject gameOverPanel;
    [SerializeField] GameObject arrivedPanel, autoT;
    public GameObject screenMirrors;
    /// <summary>
    /// The same type as the unqualified Button used by the vehicle actions menu fields.
    /// </summary>
    [SerializeField] UnityEngine.UI.Button gas;
    [SerializeField] UnityEngine.UI.Slider smoothGas;
    [SerializeField] public UnityEngine.UI.Toggle gastoggle;
    [SerializeField] UnityEngine.UI.Toggle autoTranny;
    [SerializeField] UnityEngine.UI.Toggle beltBtn;
      public UnityEngine.UI.Toggle keyBtn;
    public UnityEngine.UI.Text scoreTxt;
    [SerializeField] UnityEngine.UI.Text adTimeText;
    [SerializeField] UnityEngine.UI.Text accCountText;
    [SerializeField] UnityEngine.UI.Text gameoveGenText;
    [SerializeField] GameObject arrivedPanelClutchC;
    public int malfunctionInt;
    [SerializeField] GameObject CcGround;
    [SerializeField] GameObject highWayBlock1,highWayBlock2,tempTurnRightNo;
    /// <summary>
    /// Two serialized ints in one declaration. Both are 0 until set in the inspector.
    /// </summary>
    [SerializeField] int arriveAward, speedLimitFee;
    [SerializeField] Transform CcOBspot;
    [SerializeField] CcManager ccManager;
    [SerializeField] Transform CcStartSpot;
    [SerializeField] Slider wholeGameTimeScaleSlider;
    [Header("Vehicle Actions Menu")]
    public GameObject vehicleActionsMenuPanel;
    public Button rescueButtonMenuOpt;
    public Button repairButtonMenuOpt;
    public Button refuelButtonMenuOpt;
    public Button uTurnButtonMenuOpt;
    public Button rccMirrorsToggleButtonMenuOpt;
    public Button closeVehicleActionsMenuButton;
    /// <summary>
    /// Private and not saved, so each new instance starts false.
    /// </summary>
    private bool isVehicleMenuOpen = false;

    bool shouldCheckBrakeRelease;
    bool isLookingSideToSide;
    float lookTransitionTimer;
    public GameObject carMirrors;
    [SerializeField] Vector3 myYpos;
    public bool primeCoolOff;
    public float primeTime;
    bool warn360CoolOff = false;
    bool isAutoObserving = false;
    /// <summary>
    /// A Coroutine handle stays null until a started coroutine is stored here. Holding the handle
    /// lets exactly that run be stopped with StopCoroutine.
    /// </summary>
    Coroutine automaticSideViewCoroutine;
    float warn360Time = 0;
    [SerializeField] GameObject interioBtn;

    public bool isEthan, isMalfunctioning;
    public bool isSynoro;
    [SerializeField] private int warningLightIndex;

    public GameObject sideViewWindows;
    public Toggle  experimentsToggle;
    public bool experimentalsOn;
    public bool canCheckLaneChange;
    public bool engineJustStarted;
    [SerializeField] GameObject restoreBtn;
    [SerializeField] float throttleInputMultiplier;
    public Slider clutchSlider;
    public GameObject inclineTriggers;
    [SerializeField] Transform initialPBspot;
    [SerializeField] Transform newPBspot;
    [SerializeField] Transform initialMSspot;
    [SerializeField] Transform newMSspot;
    [SerializeField] Camera rightSideViewCamera;
    [SerializeField] Camera leftSideViewCamera;
    [SerializeField] Transform rightSideViewSpot;
    [SerializeField] Transform leftSideViewSpot;
    [SerializeField] Transform rightSideView;
    [SerializeField] Transform leftSideView;
    public GameObject rearMirrorCameraBorder;
    [SerializeField] GameObject leftMirrorCameraBorder;
    [SerializeField] GameObject rightMirrorCameraBorder;
    public GameObject leftMirrorCameraMask, rightMirrorCameraMask;
    /// <summary>
    /// Private float that starts at 0 for each instance.
    /// </summary>
    private float laboringTimer = 0;

    #endregion

    #region File create/write

    public AudioSource gasAudioSource;
    public AudioSource audioSource;
    /// <summary>
    /// Private and not serialized, so it cannot be assigned in the inspector and stays null until
    /// code sets it.
    /// </summary>
    AudioSource TrainAudioSource;
    /// <summary>
    /// One SerializeField covers all twelve clips in this declaration. Any clip left unassigned in
    /// the inspector is null.
    /// </summary>
    [SerializeField] AudioClip hooter, doorClose, keyOff, indiClip, turnOff, pBrakeClickOn, pBrakeClickOff, turnKey, checkedClick,trainHorn, trainRattle,beltClick;
    #endregion

    [Header("License / Trial Settings")]
    public bool isTrialMode = false;
    [SerializeField] private GameObject trialBtn;
    [SerializeField] public bool trialActivated = false;
    public bool  inSharp;
    public bool lookLeftCamera, lookRightCamera;
    public bool beltChecked, Observed;
    [Header("K53 Gear Selection Logic")]
    int lastGear = 0;
    [SerializeField] public bool tempsub;
    [SerializeField] float tempsubTime;
    public UnityEngine.UI.Toggle showFeedbackToggle;
    public UnityEngine.UI.Toggle physicalSteeringWheelToggle;
    public UnityEngine.UI.Toggle physicalShifterToggle;

    [Header("Tutorial")]
    public TutorialHandController tutorialHand;

    /// <summary>
    /// Private and not serialized, so this input actions instance is null until code creates or
    /// assigns one.
    /// </summary>
    private RCC_InputActions rccInputActions;
    private InputActionMap vehicleActionMap; // Kept for potential future use
    private InputActionMap cameraActionMap;  // Kept for potential future use
    [SerializeField] private GameObject bikeCamera;
    // --- Ignition State Machine ---
    /// <summary>
    /// An unassigned field starts at the first enum member, LockState.
    /// </summary>
    public IgnitionState ignitionState;
    /// <summary>
    /// Private and not serialized, so it stays null until code assigns it.
    /// </summary>
    private TrialManager trialManager;
    private bool isLaboringCooldownActive = false;
    public GameObject parkingBrakeDisc; // The audio will play when the pbrake activates or deactivates
    public Transform nativeLeftSpot;   // Restoring to the good native left view
    public Transform nativeRightSpot;   // Restoring to the good native right view
    public Transform newLeftSpot;      // Placing at new mirror left spot 2 names of spots mix-up
    public Transform newRightSpot;      // Placing at new mirror right spot 2 names of spots mix-up
    public Text gearText;
    /// <summary>
    /// Despite their names, all nine are Image component references, not Sprite assets. Only scene
    /// objects carrying an Image can be assigned to them.
    /// </summary>
    public Image gNSprite, lastGSprite, g1Sprite, g2Sprite, g3Sprite, g4Sprite, g5Sprite, g6Sprite, gRSprite;
    public Toggle fuelConsumptionToggle;
    public Toggle swipeToIndicate;
    public Toggle enableTTSToggle;
    [Header("Settings Toggles")]
    public Toggle rpmMonitorToggle;
    public Toggle observationCheckToggle;
    public bool checkedBothSides;

    #region K53 Observation Audits

    /// <summary>
    /// Starts as an empty list; because it is public and serialized, a list saved with the scene
    /// replaces this initializer on load.
    /// </summary>
    [SerializeField] public List<GameObject> lanesIamIn = new List<GameObject>();

    #endregion
    [SerializeField] public bool physicalSteeringWheel;
     [SerializeField] Transform KPMposEthan, RPMposEthan;
    [SerializeField] Transform KPMposSynoro, RPMposSynoro, KPMposKyle, RPMposKyle;
    [SerializeField] Transform pcRPMspot, pcKPMspot;
    bool isBeltingUp = false; // Flag to prevent restarting the coroutine if it's already running
    Coroutine beltUpCoroutine; // To store a reference to the coroutine
    bool wheelSpinFailureLogged;
    [SerializeField] bool monitorStopProcedureAccused;
    [SerializeField] GameObject bikeHood,carHood;
    [SerializeField] bool mockTest = false;

    [Header("Vehicle & Player State")]
    public bool isMoving;
    bool isSteepHill;
    bool isSlope;
    public bool hasTrailer;
    public int inspectInt; // For PTI
    /// <summary>
    /// Private float that starts at 0 and is not saved.
    /// </summary>
    float canCheckUsageStillTime;
    private int currentAnswerIndex;  //PTI 
    public bool isTestActive = false;
    public Transform laneTrans;
    public bool gameEnded;
    public bool isPaused;
    public bool canFill;
    public bool canFix;
    public bool fillUP;
    public bool filling;
    public bool isPark;
    public bool ignited;
    public bool miniCircleTurnHandled;
    public bool inMiniCircle;
    public bool canOverTake;
    public bool overTakeAttempted;
    public Transform AIToOvertake;
    public bool useHazardOnRoadAccused;
    public bool overtook;
    public bool passingHazard;
    public bool canEmergencyStop;
    public bool solidCrossed, whiteCrossed, inLinesLane;
    public bool useFlicks;
    public bool solidCrossAccused;
    public bool whiteCrossAccused;
    public Transform AIotOBJ;
    public bool checkingBlindSpot;
    public bool isIn;
    public bool beenToGas;
    public bool gotRescued;
    /// <summary>
    /// A const float is implicitly static and fixed at compile time. Its value of 10 can only be
    /// changed in code, not in the inspector.
    /// </summary>
    const float MAX_INTERACT_DISTANCE = 10f;
    /// <summary>
    /// Private int that starts at 0 until code assigns it.
    /// </summary>
    int pretripLayerMask;
    private int selectedVehicle; // The index of our chosen vehicle
    private int buttonIndex;
    public bool atTrafficSpot, startIndiChecked;
    public bool canHooter = false;
    public bool hooted;
    public bool rescueTime;
    public bool uturnTime;
    public bool emergencyStopped;
    public bool shouldBeEmergencyStopped;
    /// <summary>
    /// The explicit false matches the bool default. As a public field, the saved inspector value
    /// still decides what loads.
    /// </summary>
    public bool blindSpotChecked=false;
    public bool lookLeftTime, lookRightTime;
    public float sideViewX;
    [SerializeField] Camera fpsCamera;     // Reference for screenpoint raycasts
    [SerializeField] GameObject preTripInspeStuff;
    public bool leftOverTakeWarned;
    [SerializeField] List<string> ptiOptions;
    [SerializeField] GameObject ptiPanel;
    private string detectedItemName; // Stores the name of the object we are looking at
    public Text text1;
    [SerializeField] bool pretripinspection;
    public List<GameObject> signObjs;
    public TrafficSimulation.VehicleAI AIToBreak;
    public bool clutchCoolOff;
    public bool AIbroken;
    public bool canBreakAI;
    public bool accusedSharpTurnIndicate, rightIndicator, firstEntry;
    [SerializeField] GameObject minimapObject;
    [SerializeField] Transform ptInspectionSpot;
    /// <summary>
    /// Two separate public declarations share this line: a bool and a string.
    /// </summary>
    public bool hazardUsed; public string myLane;
    public int checkedSideCount;
    public bool ObservedInPart;
    public bool firstSpawnDone;
    public bool checkedLeft, checkedRight;
    public Transform nearestSpawnSpot;
    public Intersection nearestIntersection;
    public bool accusedWaitTooLongFourWays;
    public bool canCheckFoursWaitTime;
    public bool playerNear;
    public bool playerInFourWaysStop;
    public bool indicated;
    public bool canUseRCCMirrors;
    public bool pushed;
    public bool rightExit, leftExit;
    public laneCheck laneCheckOT;
    public bool gasNeedleWorking;
    public bool checkedSide;
    public bool yieldChecked;
    public bool intersectionFirst;
    public bool wLightOn;
    public Transform newLane;
    public bool leftEnd;
    public bool trainWaiting;
    public bool isFront, clearIntersectLists;
    /// <summary>
    /// Four public bools in one declaration; each is saved and defaults to false.
    /// </summary>
    public bool subd, lockedBrakesCoff, gradualModB, gradualModT;
    public bool acceleratedChangeGear;
    public bool k53Start;
    public bool canCheckWrongLane;
    public bool laneAccused;
    public bool inStopZone;
    public bool atTheSpot;
    public bool facingTheSameDirection;
    public bool left, righ;
    public bool priority;
    public bool inIntersection;
    public Vector3 indicateSpot;
    /// <summary>
    /// These three private fields are not saved. The bools start false and the string starts null.
    /// </summary>
    private bool accusedSafeDistance;
    private bool isDisplayingNotice;
    private string lastNoticeMessage;

    [Header("Motorcycle System References")]
    public MotorcycleController bikeController;
    public GameObject bike1;
    public bool isHuge, detectedLL;
    [SerializeField] bool needsTrailer;
    public Collider carCollider;
    public Transform carFrontTip;
    public Transform pcMiniMapSpot;
    public int mirrorCount;
    [SerializeField] GameObject StartPanel;
    public bool updateUI;
    public Toggle keepMirrorsOnToggler;
    public bool keepScreenMirrorsOn;
    public UnityEngine.UI.Slider stopLineSlider;
    public float stopLineDist;
    public bool playerNearlevelCrossing;
    [SerializeField] GameObject manualShifter;
    [SerializeField] Transform alleyCenterStart, alleyRightStart, alleyLeftStart;
    [SerializeField] int missionsCompleted;
    public bool trailerInIntersection;
    public bool isGamePad;
    [SerializeField] Transform testSPspot, testAVspot;
    [SerializeField] Button retestGameOverBtn;
    [SerializeField] bool gasNoEngineAccused;
    public bool accusedLevelCross;
    public bool turnedOnOnly;
    public bool checkedMirrors;
    public bool playerHere;
    /// <summary>
    /// Public and serialized, so 0.1 is only the starting value when the component is first added
    /// or reset. The saved inspector value replaces it on load, and the same holds for the throttle
    /// value below.
    /// </summary>
    public float savedKeyboardBrakeSmoothingValue = 0.1f;
    public float savedKeyboardThrottleSmoothingValue = 0.1f;
    public bool canBlindSpot;
    [SerializeField] bool isFivePoint;
    [SerializeField] Text bonusText;
    [SerializeField] bool rollAccused;
    /// <summary>
    /// Private and not saved, unlike code10SavedValue below, which is public and therefore
    /// serialized.
    /// </summary>
    private int code14SavedValue;
    public int code10SavedValue;
    [SerializeField] bool isThreePoint;
    [SerializeField] List<string> mirrorsCheckSequenceList;
    public bool checkedLeftMirror, checkedRightMirror;
    bool areMirrorsEnabled;
    public Toggle mirrorsToggler;
    [SerializeField] bool failedToAutoCancelIndicator;
    public GameObject leftMirrorCamera;
    /// <summary>
    /// Six public GameObject references in one declaration. They hold GameObjects, while allMirrors
    /// below holds Camera components.
    /// </summary>
    public GameObject rightMirrorBtn, rightMirrorCamera, rearMirrorCamera, rearMirrorCameraObject, leftMirrorCameraObject, rightMirrorCameraObject;
    public GameObject leftMirrorBtn;
    public Text gasText;
    /// <summary>
    /// Holds Camera components rather than GameObjects. The list starts empty, and as a public
    /// serialized field a saved list replaces that initializer.
    /// </summary>
    public List<Camera> allMirrors = new List<Camera>();
    /// <summary>
    /// Not serialized; starts at (0, 0, 0), and halfXExtent below starts at 0.
    /// </summary>
    Vector3 localPlayerPosition;
    float halfXExtent;
    public bool leftBlindSpotChecked;
    public bool rightBlindSpotChecked;
    public bool monitorIndiBlindSpotCheck;
    public bool wasPositioned;
    public Transform truckSpot;
    public GameObject trailerPrefab;
    public bool isLeaningLeft;
    public bool isLeaningRight;
    /// <summary>
    /// Two separate public declarations share this line: a Transform and a bool.
    /// </summary>
    public Transform carAttachPoint; public bool inTown;
    [SerializeField] DraggableShifter draggableShifter;
    [SerializeField] bool canCheckSteer;
    [SerializeField] bool subscribed;
    [SerializeField] bool renderMirrors;
    [SerializeField] bool pcbeltup;
    /// <summary>
    /// Two public bools in one declaration; both are serialized.
    /// </summary>
    public bool hideDistTraffic, canStall;
    [SerializeField] bool doneStarting;
    [SerializeField] bool gradualGasPC = false;
    [Header("K53 Stop Procedure Monitoring")]
    [Tooltip("If true, the player is currently being evaluated for the correct K53 stationary stop sequence.")]
    private bool isStopProcedureActive = false;
    /// <summary>
    /// These three step flags and the completion flag below are private and not saved. Each new
    /// instance therefore starts with all four false.
    /// </summary>
    private bool step1_stationary_footBrake_done = false;
    private bool step2_parkingBrake_done = false;
    private bool step3_neutral_done = false;
    private bool procedureSuccessfullyCompleted = false;

    [Header("Parking Mission Settings")]
    [SerializeField] List<Collider> parkingTriggers;
    /// <summary>
    /// Like the other Coroutine handle field, this is null until a running coroutine is stored
    /// here.
    /// </summary>
    Coroutine signalTimeoutCoroutine;

    public int minRange = 200; // The start (in meters) of the K53 range first number
    [Header("Difficulty Settings")]
    [SerializeField] private bool keyToOnFirst, stopTheCarTest, hazardAtTouble, useTriangles, rearViewBeforeStop, stationaryWhileOnGearChecking, observeHalfOrFull,fiveSecondsPB;
    public bool aiHoot;
    /// <summary>
    /// Two serialized bools on one declaration.
    /// </summary>
    [SerializeField] bool checkOvertakeIndicate, engineLightCanComeOn;
    
    [Tooltip("An empty GameObject placed at the front of your vehicle to act as the ray's starting point. This is highly recommended.")]
    public Transform raycastOrigin;
    [Tooltip("Set this to the layer your AI vehicles are on. This makes the raycast more efficient.")]
    public LayerMask aiVehicleLayer;
    /// <summary>
    /// Private float that starts at 0 for each instance.
    /// </summary>
    float currentRollbackTime;

    [Header("K53 Turn Sequence Monitoring")]
    bool isApproachingTurn = false;
    bool brakingPhaseOneComplete = false;
    bool downshiftComplete = false;
}
