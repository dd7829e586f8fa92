/*
 * Holds the Inspector-tunable settings of the partial GameManager. These cover K53 test thresholds
 * for gears, RPM, braking, mirrors, wheel spin, rollback and signal cancellation, countdowns for
 * the manoeuvre exercises, and AI car and pedestrian spawn limits. They also include fees, help
 * links, and the enum types for vehicle kind and ignition position. For public and
 * [SerializeField] fields, values saved in the scene replace the initializers shown here, so
 * changing a default does not change existing scenes. The one method, ParkGear, passes gear state
 * 1 to SetGearState, marks park as engaged and applies the parking brake in a single call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using TMPro;
using ArabicSupport;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using System.Linq;
using Cinemachine;

/// <summary>
/// Controls general game functions
/// </summary>
public partial class GameManager : MonoBehaviour
{

    /// <summary>
    /// parkEngaged is set before ToggleParkingBrakeOn runs, so any read of it during that call
    /// already sees true.
    /// </summary>
    public void ParkGear()
    {
        SetGearState(1);
        parkEngaged = true; // also engage park brake
        ToggleParkingBrakeOn(); // apply park brake
    }
    [SerializeField]
    public bool monthlySub = true;

    [SerializeField]
    bool onNeutral = true;
    // K53 TOGGLES
    [Header("K53 Monitoring Toggles")]
    [Tooltip("Enable or disable all K53 RPM-based checks (shifting too early/late, engine laboring).")]
    public bool enableRpmMonitoring = true;
    [Tooltip("Enable or disable the K53 check for the braking-then-shifting sequence before a turn.")]
    public bool enableBrakingSequenceMonitoring = true;
    [SerializeField]
    int labouringOffset = 50;
    [SerializeField]
    bool canMonitorTakeOff = false;
    [Header("K53 Gear Logic Settings")]
    int lastManualGear = 1;

    /// <summary>
    /// The Range attribute only clamps the Inspector slider to 0.1–1; a value assigned from code is
    /// not clamped.
    /// </summary>
    [Range(0.1f, 1f)]
    public float overRevPercentage = 0.5f; // e.g., 0.5 means wait until 50% of the way through the band
    public float maxSpeedFor2nd = 35f;
    public float maxSpeedFor1st = 15f;

    [Header("K53 Gear Shift Monitoring")]
    [Tooltip("The RPM below which shifting up is considered 'laboring the engine'.")]
    public float shiftUpTooEarlyRPM = 2000f;
    [Tooltip("The RPM above which shifting up is considered 'over-revving'.")]
    public float shiftUpTooLateRPM = 3500f;
    [Tooltip("The RPM below which the current gear is considered 'laboring'.")]
    public float laboringRPM = 1500f;
    public float takeoffSpeedLimit = 5f;
    [Tooltip("Cooldown in seconds before the 'engine laboring' notice can be shown again.")]
    public float laboringNoticeCooldown = 10f;
    public float shiftCooldownDuration = 1f;


    /// <summary>
    /// Stored squared so it can be compared with a squared distance such as sqrMagnitude without a
    /// square root; to require 3 m, enter 9, not 3.
    /// </summary>
    [SerializeField]
    float minSafeSpawnDistanceSqr = 4f; // (2m)^2


    #region FLOATS
    //  Animation rotation
    public float rotationSpeed = 100f; // Rotation speed (degrees per second)
    public float currentRotation = -90f; // Start rotation
    private bool isRotatingPositive = true; // Direction indicator
    public float lockSRot = 360f, acSRot = 360f, startSRot = 360f, onSRot = 360f;

    [SerializeField]
    float adTimeMin = 4f, adTime = 10f;

    //URL
    [SerializeField]
    string learnersHelpeURL = "https://drivingsim.example/learners-license-help/";

    [SerializeField]
    string pcURL = "https://drivingsim.example/product/simulator-executive-exe/";

    /// <summary>
    /// A probability on 0–1 from the Inspector slider, so 0.7 means a 70% chance; like the other
    /// Range fields, code can assign values outside that range.
    /// </summary>
    [Range(0f, 1f)]
    public float misalignmentChance = 0.7f;
    [Range(0f, 1f)] // Min and Max probability
    public float mirrorMisalignmentChance = 0.5f;
    /// <summary>
    /// The Header labels this list, but the list is private and unserialized, so it never shows in
    /// the Inspector and starts empty on every run.
    /// </summary>
    [Header("K53 Mirror Adjustment")]
    List<Quaternion> correctMirrorRotations = new List<Quaternion>();
    [SerializeField]
    bool mirrorAdjusted = true; // initial true to avoid false checks initially


    [SerializeField]
    bool canMonitor3pointTurnSequence = true;


    //misc
    public float engineJustStartedTime = 2f;
    [SerializeField]
    int stateValue = 1;
    int lastStateValue = 1;
    float maxLaboringTime = 1.5f;
    [SerializeField]
    bool isResetting;


    [Tooltip("Check this to test Trial limitations inside the Unity Editor")]
    public bool editorSimulateTrial = true;

    #endregion
    float collidedCoolTime = 20;
    bool collidedCoolOff = true;


    [SerializeField]
    float maxSpeedForGear1 = 15f;
    [SerializeField]
    float maxSpeedForGear2 = 35f;

    [Header("Android TTS Settings")]
    public bool enableTTS = true;

    [SerializeField]
    int accMax = 7;

    [SerializeField]
    float tempsubStartTime = 1300f;

    [SerializeField]
    float strandleMax = 4.5f;

    #region INTEGERS
    // Mock step points for the gas slider... Editible in the inspector
    public float divisor = 1f; //1f for cars, 10f for bikes
    [SerializeField]
    int mockPoints = 50;
    public float gradualThrottle = 0.3f;
    private UnityEngine.Vector3 previousDirection = UnityEngine.Vector3.forward;
    /// <summary>
    /// forward is a unit vector, so its y equals the sine of the pitch angle: 0.2 would mean about
    /// 11.5 degrees and 0.05 about 2.9 degrees.
    /// </summary>
    [Tooltip("The minimum slope (transform.forward.y) to be considered a 'steep hill' for a hill start. 0.1 is ~5.7 degrees.")]
    [SerializeField]
    private float steepHillThreshold = 0.1f;
    [SerializeField]
    float slopeThreshold = -0.1f; // Tolerance for floating-point inconsistencies when on a steep incline
    public float edgeLeanThreshold = 0.5f;

    /// <summary>
    /// Checks if stop sign is already tracked
    /// </summary>
    public bool canTrackStopSign = true;
    List<string> fiveAnswersList = new List<string>();
    [Header("Safe Following Distance")]
    public float safeTimeGap = 3f;
    /// <summary>
    /// Player vehicle speed variable
    /// </summary>
    public float speed = 1f;

    public float timeToStop = 20;
    public bool canCheckObserve = true;

    public float nextBreakTime = 5;
    public bool stopped;
    public bool startInCar = true;
    public int speedLimit = 30;
    public int score = 200;
    [SerializeField]
    private int rescueFee = 50;
    [SerializeField]
    private int repairFee = 80;
    [SerializeField]
    private int trafficCollideFee = 50;

    [Header("Pedestrian Spawning")]
    [SerializeField] private int maxActivePeds = 5;
    [SerializeField] private float pedSpawnInterval = 10f;
    private List<GameObject> activePeds = new List<GameObject>();
    private float retractValue = 43.4f, clutchCoolOffTime = 5f, maxCoastTime = 5f;

    private float GenStopMax = 6f;

    [SerializeField]
    float pushSpeed = 3;
    [SerializeField]
    float beltUpSpeed = 10;
    public float trainWaitTime = 40f;

    #endregion

    [SerializeField]
    float beltCoolOff = 20f;
    public float minNumberOfAICars = 10f;

    public float spawnInterval = 10f; //the normal spawn interval variable

    [SerializeField]
    float coolOffTime = 1.3f;

    bool SeatBeltSystemOn = true;
    float speedCoolTime = 5;

    /// <summary>
    /// Starts as the text of IgnitionState.LockState but is a plain string, so renaming an
    /// IgnitionState member does not update it.
    /// </summary>
    string previousState = "LockState";
    [SerializeField]
    float alleydockTime = 200f;
    [SerializeField]
    float startedTimer = 3f;
    [SerializeField]
    float reversestraightTime = 200, preTripTime = 200, startOffTime = 60, timerCount = 999;
    [SerializeField]
    float inclinestartTime = 200f;
    [SerializeField]
    float parallelTime = 200f; //Countdown Timer for parallel parking
    [SerializeField]
    float movingOffTime = 200f;
    [SerializeField]
    float turninroadTime = 200f;
    float doubleTapTime = 0.3f; // Maximum time gap for a double-tap
    float tapThreshold = 10f; // Minimum distance to register as a drag
    /// <summary>
    /// To disable accident after screen melt
    /// </summary>
    public float arriveCD = 3f;
    [SerializeField]
    float emegStopTime = 4f, startedTime = 10f, indicateMin = 5f, indicateMax = 10, minDistToDest = 200f;
    private int townPedestriansMax = 5;
    [SerializeField]
    int initialNumberOfAICars = 10; //number of ai cars the simulation starts with
    /// <summary>
    /// Given in plain metres, unlike minSafeSpawnDistanceSqr above, which is squared.
    /// </summary>
    [Tooltip("The minimum distance (in meters) from the player that an AI car is allowed to spawn.")]
    [SerializeField] private float minSpawnDistanceToPlayer = 50f; // Default to 50 meters

    #region INTEGERS
    public float lookSpeed = 3;
    [SerializeField]
    float lookTransitionDelay = 1.15f;
    [SerializeField]
    int lookMax = 100;

    #endregion

    /// <summary>
    /// parkEngaged starts true, the same value ParkGear leaves it at; the other flags in this
    /// declaration are separate fields that also start true.
    /// </summary>
    public bool justStarted = true, gameJustStarted = true, parkEngaged = true, rightTurnYielded = true;

    public float stationaryTimeCheck = 7f;
    [SerializeField]
    bool useWarning = true;

    public int indexOnFWQueue = 999;
    
    [SerializeField]
    bool paused = true;
    [SerializeField]
    bool canCheckStartGear = true;
    public int mode = 1;
    int currentStartSpotID = 1;
    #region BOOLEAN
    [SerializeField]
    bool rightstart = true;
    #endregion


    #region COLOURS
    Color offC = Color.grey;
    bool firstIndiCheck = true;

    #endregion
    [SerializeField]
    string selnoNoReconcileURL =
        "https://faith-site.example/?p=38";
    [SerializeField]
    string keyboardControls= "https://drivingsim.example/keyboard-controls/";
    [SerializeField]
    string mobileControlButtons = "https://drivingsim.example/mobile-control-buttons/";
    [SerializeField]
    string gamepadControls = "https://drivingsim.example/gamepad-controls/";
    [SerializeField]
    string k53sim = "https://drivingsim.example/simulator-trial-demo/";

    #region NemGameManager
    [Header("Seatbelt Settings")]
    [Tooltip("How long a user must hold the belt button (PC or non-sub mobile)")]
    public float beltUpTime = 1.5f;

    #endregion

    /// <summary>
    /// Together with the next two tooltips, speed is in km/h, RPM is summed over the wheels and
    /// throttle is on 0–1. So 0.8 means 80% pedal, and two wheels at 750 RPM each already reach
    /// 1500.
    /// </summary>
    [Header("K53 Wheel Spin Test")]
    [Tooltip("Max speed (KPH) to be considered 'taking off'.")]
    public float spinSpeedThreshold = 10f;
    [Tooltip("Combined wheel RPM threshold to be considered 'spinning'.")]
    public float spinRpmThreshold = 1500f;
    [Tooltip("Throttle input (0-1) required to trigger the check.")]
    public float spinThrottleThreshold = 0.8f;

    /// <summary>
    /// With the defaults, the pick is 0–9 and only 7 fails, so auto-cancellation fails one time in
    /// ten; a failure digit at or above the range can never be picked, so cancellation would then
    /// never fail.
    /// </summary>
    [Header("Signal Cancellation Settings")]
    [Tooltip("The random number generator will pick a number from 0 up to (but not including) this value.")]
    public int cancellationRandomRange = 10;
    [Tooltip("If the random number matches this digit, the auto-cancellation will fail.")]
    public int cancellationFailureDigit = 7;
    [Tooltip("Time in seconds before the player is accused for not cancelling a signal.")]
    public float signalTimeout = 5f;
    public int maxRange = 10;
    public int failureDigit = 7;

    [Tooltip("The distance in meters the player must be from a broken AI before it resumes its journey.")]
    public float brokenAiResumeDistance = 50f;


    [Header("Raycast Settings")]
    [Tooltip("The distance the ray will travel forward from the player vehicle.")]
    public float raycastDistance = 100f; // The distance the ray will travel

    /// <summary>
    /// This field is private and unserialized, so its Tooltip never appears and the 0.5 s limit can
    /// only be changed in code.
    /// </summary>
    [Header("K53 Penalties")]
    [Tooltip("Maximum allowed time in seconds to roll backward before being penalized.")]
    float maxRollbackTime = 0.5f;

    [SerializeField]
    bool wasOutOfTheRoad = true;

    [SerializeField]
    bool fixedNow = true;

    public bool monitorPositioning = true;
    [SerializeField]
    float code10Height = 4, code14Distance = 13.5f, petrolDownshiftLimit = 4500f, dieselDownshiftLimit = 3000f;
    public float maxWaitTimeFourWays = 5f;

    /// <summary>
    /// readonly fixes which queue this field refers to, but items can still be enqueued and
    /// dequeued in first-in, first-out order.
    /// </summary>
    private readonly Queue<NoticeItem> noticeQueue = new Queue<NoticeItem>();

    /// <summary>
    /// The shader property ID is looked up once and shared by every GameManager, so setting the
    /// property later needs no string lookup.
    /// </summary>
    private static readonly int CullProperty = Shader.PropertyToID("_Cull");

    /// <summary>
    /// Type of vehicle the player is driving
    /// </summary>
    public enum ActiveVehicleType
    {
        /// <summary>
        /// Implicit values are Car = 0 and Bike = 1; Unity stores enum fields as these integers, so
        /// reordering members changes which value saved scenes select.
        /// </summary>
        Car,
        Bike
    }

    /// <summary>
    /// Represents the state of the ignition system (LOCK, ACC, ON)
    /// </summary>
    public enum IgnitionState
    {
        /// <summary>
        /// Implicit values are 0, 1 and 2 in this order, so any numeric comparison or saved value
        /// depends on the members staying in this sequence.
        /// </summary>
        LockState,
        ACState,
        OnState
    }
}
