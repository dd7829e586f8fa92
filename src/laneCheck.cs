/*
 * Tracks the player car and AI cars inside a lane's trigger volume and passes lane state to a
 * shared GameManager. When the player enters, the lane pushes its priority, speed limit, turn
 * lanes and orientation into the manager and runs its lane-change, indicator, wrong-lane and
 * positioning checks. While the player stays, the lane keeps the manager's current-lane reference
 * and intersection-speed warning up to date. On exit it clears that state and may run a kerb
 * check. AI cars are counted, and a lone AI car may be picked to break down at random when the
 * player arrives.
 */
using System.Collections.Generic;
using TrafficSimulation;
using TMPro;
using UnityEngine;

public class laneCheck : MonoBehaviour
{
    [Header("Dependencies")]
    [SerializeField] private GameManager gameManager;
    public Intersection intersection;
    public Transform myrightLane;
    public Transform myleftLane;
    /// <summary>
    /// Spawn points that are handed to gameManager.carsAIsps when the player enters this lane
    /// during an intersection.
    /// </summary>
    public List<Transform> AICarsps;
    public List<Transform> AIPedsp;
    /// <summary>
    /// Only kept up to date when priority is set; it can hold AI cars and the player's object.
    /// </summary>
    public List<GameObject> approachingTrafficList;

    [Header("Lane Settings")]
    [SerializeField] private int speedLimit = 30;
    [SerializeField] private float myLength;
    [SerializeField] public bool oneOfMultiple;
    [SerializeField] public bool quietLane;
    public bool hasDepot = false;
    public bool LinesLane = false;
    [SerializeField] private bool miniCircleEnterLane;
    [SerializeField] private bool additionalLane;
    [SerializeField] private bool regionalRoute;
    [SerializeField] private bool ignoreIndi;
    [SerializeField] private bool canPercentSpawn;
    [SerializeField] private bool priority;
    [SerializeField] private bool minilane;
    [SerializeField] private bool depotLane;
    public bool isLeft = true;
    public bool isHorizontalLane = true;
    public float edgeLeanThreshold = 0.5f;

    [Header("Lane Attributes")]
    [SerializeField] private bool IndicateZone = true;

    [Header("Current State (Debug)")]
    public bool playerHere;
    public bool aiCarHere;
    /// <summary>
    /// Lets this lane mark the manager as able to emergency stop, and offer an AI car as the
    /// manager's AIToBreak.
    /// </summary>
    public bool canEmergencyStop;
    public bool justLeftMe;
    [SerializeField] private bool spawned;

    /// <summary>
    /// The AI car that may be broken down, chosen either by HandleAIEnter or by OnTriggerStay.
    /// </summary>
    private VehicleAI vehCanBreak;
    /// <summary>
    /// Net count of AI enters minus exits. OnTriggerExit clamps it at zero.
    /// </summary>
    private int AIsOnLane = 0;
    private Transform myTransform;

    private void Awake()
    {
        // Cached because it is compared against the manager's lane on every physics step while the
        // player stays.
        myTransform = transform;
    }

    private void OnEnable()
    {
    }

    private void OnTriggerStay(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            if (gameManager.mode == 1 && !gameManager.gameJustStarted)
            {
                // OnTriggerStay fires each physics step, so the lane data is rewritten only when
                // the manager points at a different lane.
                if (gameManager.laneTrans != myTransform)
                {
                    UpdateGameManagerLaneData();
                }
                HandlePlayerContinuousChecks();
            }
        }
        else if (col.CompareTag("AutonomousVehicle") && vehCanBreak == null && canEmergencyStop)
        {
            // Once vehCanBreak is set this branch stops running, so the first AI car seen staying
            // on an emergency-stop lane is kept.
            VehicleAI aiVeh = col.GetComponent<VehicleAI>();
            if (aiVeh != null)
            {
                vehCanBreak = aiVeh;
                gameManager.AIToBreak = vehCanBreak;
                gameManager.canBreakAI = true;
            }
        }
    }

    private void UpdateGameManagerLaneData()
    {
        if (canEmergencyStop && !gameManager.canEmergencyStop)
        {
            gameManager.canEmergencyStop = true;
        }
        if (LinesLane && !gameManager.inLinesLane)
        {
            gameManager.inLinesLane = true;
        }

        // Unity's implicit Transform-to-bool conversion is false for null. This branch covers a
        // player arriving from no lane, such as after HandlePlayerExit cleared laneTrans outside
        // an intersection.
        if (!gameManager.laneTrans)
        {
            // Random.Range(1, 6) returns 1 to 5 with the max excluded, so matching 3 schedules an
            // emergency stop 20 percent of the time.
            if (gameManager.mode == 1 && !gameManager.emergencyStopped && Random.Range(1, 6) == 3 && canEmergencyStop && !gameManager.shouldBeEmergencyStopped)
            {
                gameManager.shouldBeEmergencyStopped = true;
                gameManager.timeToStop = 20;
            }
            gameManager.laneTrans = myTransform;
            gameManager.inSharp = false;

            if (!gameManager.playerNearlevelCrossing) gameManager.assignTurnLanes(hasDepot);
            if (gameManager.solidCrossed)
            {
                gameManager.solidCrossed = false;
                gameManager.solidCrossAccused = false;
            }
            if (gameManager.overtook) gameManager.IsOTDone();
            else gameManager.overTakeAttempted = false;
            gameManager.overTakeAttempted = false;
            gameManager.myLane = gameObject.name;

            if (gameManager.beenToGas)
            {
                gameManager.checkIndicator();
                gameManager.beenToGas = false;
            }
        }
        else
        {
            // The player came straight from another lane, so only the lane reference and turn
            // lanes are refreshed.
            gameManager.laneTrans = myTransform;
            gameManager.assignTurnLanes(hasDepot);
        }

        // A priority lane overrides laneTrans and sets the nearest intersection, but only while
        // the manager is not already in priority mode.
        if (priority && !gameManager.priority)
        {
            gameManager.priority = true;
            gameManager.laneTrans = myTransform;
            gameManager.nearestIntersection = intersection;
        }
    }

    private void HandlePlayerContinuousChecks()
    {
        if (gameManager.justStarted && RCC_SceneManager.Instance.activePlayerVehicle != null)
        {
            var curCar = RCC_SceneManager.Instance.activePlayerVehicle;
            // justStarted clears the first time the car has throttle and a direction other than
            // -1, so checkBelt runs once per start.
            if (curCar.direction != -1 && curCar.throttleInput > 0)
            {
                gameManager.justStarted = false;
                gameManager.checkBelt();
            }
        }

        if (gameManager.nearestSpawnSpot != null)
        {
            // A spawn spot counts as this lane's when it shares this lane's parent transform.
            if (gameManager.nearestSpawnSpot.parent == myTransform.parent)
            {
                gameManager.playerNear = true;
                gameManager.playerHere = true;
            }
            else if (gameManager.playerNear)
            {
                gameManager.playerNear = false;
                gameManager.playerHere = false;
            }
        }

        CheckIntersectionApproach();
    }

    private void CheckIntersectionApproach()
    {
        if (intersection == null || RCC_SceneManager.Instance.activePlayerVehicle == null) return;

        RCC_CarControllerV3 playerCar = RCC_SceneManager.Instance.activePlayerVehicle;
        float playerSpeed = playerCar.speed;
        // Squared distances avoid a square root: 40 and 15 become 1600 and 225.
        Vector3 toIntersection = intersection.transform.position - playerCar.transform.position;
        float sqrDistanceToIntersection = toIntersection.sqrMagnitude;

        float warningDistanceSqr = 40f * 40f;
        float criticalDistanceSqr = 15f * 15f;

        // For example, 10 units away at speed 35 gives 100 < 225 and 35 > 30, so the warning is
        // critical. 30 units away at speed 50 gives 900 < 1600 and 50 > 45, so the warning is
        // non-critical.
        if (sqrDistanceToIntersection < criticalDistanceSqr && playerSpeed > 30f)
        {
            TriggerIntersectionWarning(true);
        }
        else if (sqrDistanceToIntersection < warningDistanceSqr && playerSpeed > 45f)
        {
            TriggerIntersectionWarning(false);
        }
    }

    private void TriggerIntersectionWarning(bool isCritical)
    {
        // Only the critical case acts; a non-critical call currently produces nothing.
        if (isCritical)
        {
            Debug.Log("CRITICAL PENALTY: Approaching intersection too fast! Slow down!");
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("AutonomousVehicle"))
        {
            HandleAIEnter(col);
        }
        else if (col.CompareTag("Player") && gameManager.mode == 1)
        {
            HandlePlayerEnter(col);
        }
    }

    private void HandleAIEnter(Collider col)
    {
        if (!aiCarHere)
        {
            aiCarHere = true;
            if (priority)
            {
                if (!approachingTrafficList.Contains(col.gameObject)) approachingTrafficList.Add(col.gameObject);
                VehicleAI veh = col.GetComponent<VehicleAI>();
                if (veh != null) veh.myLaneNow = this;
            }
        }

        // Every entry is counted, even when aiCarHere was already true.
        AIsOnLane++;
        VehicleAI vehicle = col.GetComponent<VehicleAI>();

        if (vehicle != null)
        {
            // The candidate is picked only when it is the sole AI car on the lane and is not
            // inside an intersection.
            if (AIsOnLane == 1 && !vehicle.inIntersection)
            {
                vehCanBreak = vehicle;
                vehCanBreak.canBeBroken = true;
            }
            vehicle.IndicateZone = IndicateZone;
        }
    }

    private void HandlePlayerEnter(Collider col)
    {
        if (aiCarHere && AIsOnLane == 1 && vehCanBreak != null)
        {
            // Random.Range(1, 15) yields 1 to 14, so the breakdown happens with a 1 in 14 chance
            // per player entry.
            if (Random.Range(1, 15) == 5)
            {
                vehCanBreak.broken = true;
                vehCanBreak.SetExternalStatusOverride(Status.STOP, "laneCheck_RandomBreakdown");
                gameManager.AIbroken = true;
                gameManager.AIToBreak = vehCanBreak;
                if (vehCanBreak.sfx != null) vehCanBreak.sfx.SetActive(true);
            }
        }

        if (!gameManager.lanesIamIn.Contains(gameObject)) gameManager.lanesIamIn.Add(gameObject);

        if (!IndicateZone)
        {
            if (gameManager.accusedSharpTurnIndicate) gameManager.accusedSharpTurnIndicate = false;
        }
        // A lane change between parallel multi-lane segments of the same orientation calls for a
        // lane-change indicator check.
        if (oneOfMultiple && gameManager.laneTrans != null && gameManager.laneTrans != myTransform)
        {
            laneCheck oldCheck = gameManager.laneTrans.GetComponent<laneCheck>();
            
            if (oldCheck != null && oldCheck.oneOfMultiple && isHorizontalLane == oldCheck.isHorizontalLane)
            {
                if (gameManager.isCrossingSolidLine)
                {
                    Debug.Log("Illegal crossing detected: Skipping standard indicator check.");
                }
                else
                {
                    // A positive local x means this lane lies to the old lane's right, which tells
                    // the manager which indicator was due.
                    bool isJoiningOnRight = oldCheck.transform.InverseTransformPoint(myTransform.position).x > 0;
                    gameManager.checkLaneChangeIndicator(isJoiningOnRight);
                }
            }
        }

        // Written on every entry, so a non-priority lane clears the flag that a previous lane set.
        gameManager.priority = priority;
        gameManager.assignTurnLanes(hasDepot);
        if (priority && !approachingTrafficList.Contains(col.gameObject)) approachingTrafficList.Add(col.gameObject);

        playerHere = true;

        if (gameManager.inIntersection) gameManager.newLane = myTransform;

        if (gameManager.speedLimit != speedLimit) gameManager.speedLimit = speedLimit;

        // While in an intersection, entering a lane with spawn points queues oncoming traffic from
        // them.
        if (gameManager.inIntersection && AICarsps.Count > 0)
        {
            foreach (Transform spawnPoint in AICarsps) gameManager.carsAIsps.Add(spawnPoint);
            gameManager.SpawnOnComingTraffic();
        }

        if (gameManager.canCheckWrongLane) gameManager.checkWrongLane();

        // gameManager.isHorizontalLane holds the orientation of the last lane exited. A change
        // inside an intersection is treated as a turn and triggers the indicator and positioning
        // checks.
        if (gameManager.isHorizontalLane != isHorizontalLane)
        {
            if (gameManager.inIntersection && RCC_SceneManager.Instance.activePlayerVehicle.direction != -1)
            {
                gameManager.ITurned = false;
                gameManager.checkIndicator();
                if (gameManager.monitorPositioning) gameManager.checkPositioningNow();
            }
        }
        else if (gameManager.indicated && gameManager.inIntersection)
        {
            gameManager.ITurned = false;
            gameManager.accuseIndicateMislead();
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("AutonomousVehicle"))
        {
            // Exits are only counted while aiCarHere is true, and the count never goes negative.
            if (aiCarHere)
            {
                AIsOnLane--;
                if (AIsOnLane <= 0)
                {
                    AIsOnLane = 0;
                    aiCarHere = false;
                }

                VehicleAI vehicle = col.GetComponent<VehicleAI>();
                // Only the chosen candidate loses canBeBroken; other AI cars leaving are ignored.
                if (vehCanBreak == vehicle && vehicle != null) vehicle.canBeBroken = false;
            }

            if (priority) approachingTrafficList.Remove(col.gameObject);
        }
        else if (col.CompareTag("Player"))
        {
            HandlePlayerExit(col);
        }
    }

    private void HandlePlayerExit(Collider col)
    {
        if (gameManager.lanesIamIn.Contains(gameObject))
        {
            gameManager.lanesIamIn.Remove(gameObject);
            // Depot lanes skip the straddle-reset check.
            if (!depotLane) gameManager.checkIfResetStraddle();
        }
        if (miniCircleEnterLane) justLeftMe = true;
        if (priority) approachingTrafficList.Remove(col.gameObject);
        if (canEmergencyStop) gameManager.canEmergencyStop = false;
        if (LinesLane) gameManager.inLinesLane = false;

        // Outside an intersection the player is now on no lane. The next OnTriggerStay on any lane
        // then takes the fresh-lane path in UpdateGameManagerLaneData.
        if (!gameManager.inIntersection)
        {
            bool playerWasOnMyLeft = false;
            if (gameManager.playerTransform != null)
            {
                // A negative local x means the player left over this lane's left edge, which
                // triggers a kerb check unless the lane is an additional lane.
                playerWasOnMyLeft = myTransform.InverseTransformPoint(gameManager.playerTransform.position).x < 0;
            }

            gameManager.laneTrans = null;
            gameManager.resetCheckBothSidesBools();
            gameManager.playerHere = false;
            if (playerWasOnMyLeft && !additionalLane)
            {
                gameManager.checkKerb();
            }
        }

        spawned = false;
        // Stored so that the next lane's HandlePlayerEnter can tell whether the player turned.
        gameManager.isHorizontalLane = isHorizontalLane;
        gameManager.canCheckWrongLane = true;

        if (gameManager.accusedIndicate) gameManager.accusedIndicate = false;
        playerHere = false;
        if (gameManager.inIntersection) gameManager.newLane = null;

        // Leaving a priority lane while the manager is still in priority mode ends that
        // intersection state.
        if (priority && gameManager.priority) gameManager.leavingPriorityInstersection();

        gameManager.playerNear = false;
        gameManager.playerHere = false;
    }
}
