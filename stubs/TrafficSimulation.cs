// Stand-in for the traffic asset (namespace TrafficSimulation) in the project's modified form: AI cars that
// follow waypoint segments kinematically, stop for intersections, stop signs, cars ahead and external
// overrides; intersections with a four-way-stop queue or two alternating light groups; a traffic system
// that saves and resumes the cars' progress. Own code, written from how src uses it.
// Units: speeds in km/h in the inspector fields, distances in metres. Cars keep their own height.
using System.Collections.Generic;
using UnityEngine;

namespace TrafficSimulation
{
    public enum Status { GO, SLOW_DOWN, STOP }

    public enum IntersectionType { STOP, TRAFFIC_LIGHT }

    /// <summary>A road piece: waypoints in driving order and the segments a car may take next.</summary>
    public class Segment : MonoBehaviour
    {
        public int id;
        public List<Segment> nextSegments = new List<Segment>();
        /// <summary>Left empty, it is filled from the segment's children (in order) on first use.</summary>
        public List<Transform> waypoints = new List<Transform>();

        public List<Transform> Points()
        {
            if (waypoints.Count == 0)
                for (int i = 0; i < transform.childCount; i++) waypoints.Add(transform.GetChild(i));
            return waypoints;
        }
    }

    /// <summary>
    /// Lists the cars inside it (AI cars through its trigger; the game adds the player, handed on by the trigger).
    /// STOP: each AI car stands still for stopTime, then waits until it is first in vehiclesInIntersection.
    /// TRAFFIC_LIGHT: groups 1 and 2 (segments in lightsNbr1 / lightsNbr2) take turns at red every
    /// lightsDuration seconds; a car arriving on a red segment waits for green.
    /// </summary>
    public class Intersection : MonoBehaviour
    {
        public int id;
        public IntersectionType intersectionType = IntersectionType.STOP;
        public float stopTime = 2f;
        public float lightsDuration = 10f;
        public List<Segment> lightsNbr1 = new List<Segment>();
        public List<Segment> lightsNbr2 = new List<Segment>();
        public int currentRedLightsGroup = 1;
        public float turnLength;
        public bool turnTaken;
        public List<GameObject> vehiclesInIntersection = new List<GameObject>();

        private float lightTimer;
        private readonly Dictionary<VehicleAI, float> stoppedFor = new Dictionary<VehicleAI, float>();
        private readonly HashSet<VehicleAI> released = new HashSet<VehicleAI>();

        void Update()
        {
            if (intersectionType != IntersectionType.TRAFFIC_LIGHT) return;
            lightTimer += Time.deltaTime;
            if (lightTimer >= lightsDuration)
            {
                lightTimer = 0f;
                currentRedLightsGroup = currentRedLightsGroup == 1 ? 2 : 1;
            }
        }

        /// <summary>Project addition: the player's car is handed to the game, which lists it itself (gotInIntersection).</summary>
        void OnTriggerEnter(Collider col)
        {
            VehicleAI car = col.GetComponentInParent<VehicleAI>();
            if (car != null) Enter(car);
            else if (col.CompareTag("Player") && FindObjectOfType<GameManager>() is GameManager game)
            {
                game.intersectionSC = this;
                game.gotInIntersection();
            }
        }

        /// <summary>Project addition: on the player's leaving, the game unlists it, and the junction state
        /// gotInIntersection set (which nothing in the game clears) ends.</summary>
        void OnTriggerExit(Collider col)
        {
            VehicleAI car = col.GetComponentInParent<VehicleAI>();
            if (car != null) Exit(car);
            else if (col.CompareTag("Player") && FindObjectOfType<GameManager>() is GameManager game)
            {
                game.leavingPriorityInstersection();
                game.inIntersection = false;
                game.intersectionIndi.enabled = false;
            }
        }

        public void Enter(VehicleAI car)
        {
            if (car.intersection != null && car.intersection != this) car.intersection.Exit(car);
            if (!vehiclesInIntersection.Contains(car.gameObject)) vehiclesInIntersection.Add(car.gameObject);
            car.intersection = this;
            car.inIntersection = true;
        }

        public void Exit(VehicleAI car)
        {
            vehiclesInIntersection.Remove(car.gameObject);
            stoppedFor.Remove(car);
            released.Remove(car);
            if (car.intersection == this) car.intersection = null;
            car.inIntersection = false;
        }

        /// <summary>Asked by a listed car every physics step; once let go, a car is not held again.</summary>
        public bool MustStop(VehicleAI car, float dt)
        {
            if (released.Contains(car)) return false;
            bool hold;
            if (intersectionType == IntersectionType.TRAFFIC_LIGHT)
            {
                List<Segment> red = currentRedLightsGroup == 1 ? lightsNbr1 : lightsNbr2;
                hold = red.Contains(car.currentTarget.segment);
            }
            else
            {
                stoppedFor.TryGetValue(car, out float waited);
                if (car.speed < 0.1f) stoppedFor[car] = waited += dt;
                hold = waited < stopTime || vehiclesInIntersection.Count > 0 && vehiclesInIntersection[0] != car.gameObject;
            }
            if (!hold) released.Add(car);
            return hold;
        }
    }

    /// <summary>Scene registry of segments; saves and resumes the cars' progress.</summary>
    public class TrafficSystem : MonoBehaviour
    {
        public List<Segment> segments = new List<Segment>();

        private readonly List<(VehicleAI car, VehicleAI.Target target, float speed, Intersection at)> saved =
            new List<(VehicleAI, VehicleAI.Target, float, Intersection)>();

        public void SaveTrafficSystem()
        {
            saved.Clear();
            foreach (VehicleAI car in VehicleAI.Active) saved.Add((car, car.currentTarget, car.speed, car.intersection));
        }

        public void ResumeTrafficSystem()
        {
            foreach (var s in saved)
            {
                if (s.car == null || !s.car.isActiveAndEnabled) continue;
                s.car.Resume(s.target, s.speed);
                if (s.at != null) s.at.Enter(s.car);
            }
            saved.Clear();
        }
    }

    /// <summary>
    /// An AI car. Each physics step it decides its status (external override, breakdown, stop sign,
    /// intersection, car ahead), eases its speed toward that status and drives its transform along the
    /// waypoints of its segment, taking a random next segment at the end. It indicates the coming turn
    /// while on the last waypoint of a segment. Moved away by another script, it picks its path again.
    /// </summary>
    public class VehicleAI : MonoBehaviour
    {
        [System.Serializable]
        public struct Target
        {
            public Segment segment;
            public int waypoint;
        }

        internal static readonly List<VehicleAI> Active = new List<VehicleAI>();

        public TrafficSystem trafficSystem;
        public Status vehicleStatus = Status.GO;
        public float maxSpeed = 40f;
        public float slowSpeed = 15f;
        public float acceleration = 3f;
        public float braking = 6f;
        public float waypointThreshold = 1.5f;
        public float safeDistance = 8f;
        public float stopSignWait = 2f;
        public Target currentTarget;
        /// <summary>Current speed in m/s.</summary>
        public float speed;

        // Project additions
        public Segment customSegment;
        public laneCheck lanecheck;
        public laneCheck myLaneNow;
        public bool approchingListHandled;
        public bool broken;
        public bool canBeBroken;
        public bool inIntersection;
        public bool indicatingLeft;
        public bool indicatingRight;
        public bool IndicateZone;
        public string callerOfme;
        public string mySpawnInfo;
        public GameObject sfx;

        public string overrideReason;
        internal Intersection intersection;
        private Status? statusOverride;
        private Transform stopSignTarget;
        private float stopSignWaited;
        private bool stopSignDone;
        private Segment nextSegment;
        private bool placed;
        private Vector3 lastPlaced;

        public void SetExternalStatusOverride(Status status, string reason)
        {
            statusOverride = status;
            overrideReason = reason;
        }

        public void ClearExternalStatusOverride()
        {
            statusOverride = null;
            overrideReason = null;
        }

        /// <summary>The car halts at the target for stopSignWait seconds, then drives on; null clears it.</summary>
        public void SetStopSignTarget(Transform target)
        {
            if (target == stopSignTarget) return;
            stopSignTarget = target;
            stopSignWaited = 0f;
            stopSignDone = false;
        }

        public void mendAI()
        {
            broken = false;
            canBeBroken = false;
            ClearExternalStatusOverride();
        }

        void Awake()
        {
            if (trafficSystem == null) trafficSystem = FindObjectOfType<TrafficSystem>();
        }

        void OnEnable()
        {
            Active.Add(this);
            AcquireTarget();
        }

        void OnDisable()
        {
            Active.Remove(this);
            if (intersection != null) intersection.Exit(this);
            speed = 0f;
            placed = false;
        }

        internal void Resume(Target target, float atSpeed)
        {
            currentTarget = target;
            speed = atSpeed;
            nextSegment = null;
            placed = true;
            lastPlaced = transform.position;
        }

        void FixedUpdate()
        {
            if (!placed || (transform.position - lastPlaced).sqrMagnitude > 4f)
            {
                if (placed && intersection != null) intersection.Exit(this);
                AcquireTarget();
            }
            float dt = Time.fixedDeltaTime;
            vehicleStatus = currentTarget.segment == null ? Status.STOP : DecideStatus(dt);
            float wanted = vehicleStatus == Status.GO ? maxSpeed / 3.6f : vehicleStatus == Status.SLOW_DOWN ? slowSpeed / 3.6f : 0f;
            speed = Mathf.MoveTowards(speed, wanted, (wanted > speed ? acceleration : braking) * dt);
            if (speed > 0f) Drive(speed * dt);
            lastPlaced = transform.position;
        }

        private Status DecideStatus(float dt)
        {
            if (statusOverride.HasValue) return statusOverride.Value;
            if (broken) return Status.STOP;
            Status s = Status.GO;
            if (stopSignTarget != null && !stopSignDone)
            {
                Vector3 to = Flat(stopSignTarget.position - transform.position);
                float ahead = Vector3.Dot(to, transform.forward);
                if (ahead < 3f)
                {
                    if (speed < 0.1f) stopSignWaited += dt;
                    if (stopSignWaited >= stopSignWait) stopSignDone = true;
                    else return Status.STOP;
                }
                else if (ahead < 15f) s = Status.SLOW_DOWN;
            }
            if (intersection != null && intersection.MustStop(this, dt)) return Status.STOP;
            foreach (VehicleAI other in Active)
            {
                if (other == this) continue;
                Vector3 rel = Flat(other.transform.position - transform.position);
                float ahead = Vector3.Dot(rel, transform.forward);
                if (ahead <= 0f || (rel - transform.forward * ahead).sqrMagnitude > 2.5f * 2.5f) continue;
                if (ahead < safeDistance) return Status.STOP;
                if (ahead < 2.5f * safeDistance && other.speed < speed) s = Status.SLOW_DOWN;
            }
            return s;
        }

        private void Drive(float step)
        {
            List<Transform> pts = currentTarget.segment.Points();
            Vector3 pos = transform.position;
            Vector3 to = Flat(pts[currentTarget.waypoint].position - pos);
            for (int guard = 0; guard < 8 && to.magnitude <= Mathf.Max(waypointThreshold, step); guard++)
            {
                if (!Advance()) { speed = 0f; vehicleStatus = Status.STOP; return; }
                pts = currentTarget.segment.Points();
                to = Flat(pts[currentTarget.waypoint].position - pos);
            }
            if (to.sqrMagnitude < 1e-6f) return;
            Vector3 dir = to.normalized;
            transform.position = pos + dir * Mathf.Min(step, to.magnitude);
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), Mathf.Clamp01(6f * Time.fixedDeltaTime));
        }

        /// <summary>Moves the target on one waypoint; false at a dead end.</summary>
        private bool Advance()
        {
            List<Transform> pts = currentTarget.segment.Points();
            if (currentTarget.waypoint + 1 < pts.Count)
            {
                currentTarget.waypoint++;
                if (currentTarget.waypoint == pts.Count - 1) PlanNextSegment(pts);
                return true;
            }
            if (nextSegment == null) PlanNextSegment(pts);
            if (nextSegment == null || nextSegment.Points().Count == 0) return false;
            currentTarget = new Target { segment = nextSegment, waypoint = 0 };
            nextSegment = null;
            indicatingLeft = indicatingRight = false;
            return true;
        }

        private void PlanNextSegment(List<Transform> pts)
        {
            List<Segment> next = currentTarget.segment.nextSegments;
            next.RemoveAll(n => n == null);
            nextSegment = next.Count == 0 ? null : next[Random.Range(0, next.Count)];
            indicatingLeft = indicatingRight = false;
            if (nextSegment == null) return;
            List<Transform> np = nextSegment.Points();
            if (np.Count == 0 || pts.Count < 2) return;
            Vector3 from = Flat(pts[pts.Count - 1].position - pts[pts.Count - 2].position);
            Vector3 onto = Flat((np.Count > 1 ? np[1].position : np[0].position) - (np.Count > 1 ? np[0].position : pts[pts.Count - 1].position));
            float angle = Vector3.SignedAngle(from, onto, Vector3.up);
            indicatingRight = angle > 25f;
            indicatingLeft = angle < -25f;
        }

        /// <summary>
        /// Picks the path from where the car stands: customSegment if set (used once), otherwise the
        /// nearest waypoint ahead whose segment runs the way the car faces.
        /// </summary>
        private void AcquireTarget()
        {
            placed = true;
            lastPlaced = transform.position;
            nextSegment = null;
            indicatingLeft = indicatingRight = false;
            currentTarget = new Target();
            Segment only = customSegment;
            customSegment = null;
            IEnumerable<Segment> segments = only != null ? new[] { only }
                : trafficSystem != null && trafficSystem.segments.Count > 0 ? trafficSystem.segments
                : (IEnumerable<Segment>)FindObjectsOfType<Segment>();
            Vector3 pos = transform.position;
            Vector3 fwd = Flat(transform.forward).normalized;
            float best = float.MaxValue;
            foreach (Segment seg in segments)
            {
                if (seg == null) continue;
                List<Transform> pts = seg.Points();
                for (int i = 0; i < pts.Count; i++)
                {
                    Vector3 rel = Flat(pts[i].position - pos);
                    float d = rel.magnitude;
                    if (only == null)
                    {
                        if (d < 0.5f || Vector3.Dot(rel, fwd) < 0.2f * d) continue;
                        Vector3 run = pts.Count < 2 ? rel : i + 1 < pts.Count ? pts[i + 1].position - pts[i].position : pts[i].position - pts[i - 1].position;
                        if (Vector3.Dot(Flat(run), fwd) < 0f) continue;
                    }
                    else if (d > 0.5f && Vector3.Dot(rel, fwd) < 0f) continue;
                    if (d < best) { best = d; currentTarget = new Target { segment = seg, waypoint = i }; }
                }
            }
            if (only != null && currentTarget.segment == null && only.Points().Count > 0)
                currentTarget = new Target { segment = only, waypoint = only.Points().Count - 1 };
        }

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);
    }

    /// <summary>Drives its object by plain kinematics (bicycle model): Move(throttle, steering, handbrake), each in -1..1 / 0..1.</summary>
    public class WheelDrive : MonoBehaviour
    {
        public float maxSpeed = 60f;
        public float acceleration = 4f;
        public float brakeDeceleration = 8f;
        public float maxAngle = 30f;
        public float wheelBase = 2.6f;
        /// <summary>Signed speed in m/s along the object's forward.</summary>
        public float speed;

        public void Move(float accel, float steering, float handbrake)
        {
            float dt = Time.deltaTime;
            accel = Mathf.Clamp(accel, -1f, 1f);
            steering = Mathf.Clamp(steering, -1f, 1f);
            handbrake = Mathf.Clamp01(handbrake);
            float top = maxSpeed / 3.6f;
            speed += accel * acceleration * dt;
            if (accel == 0f) speed = Mathf.MoveTowards(speed, 0f, 0.5f * dt);
            if (handbrake > 0f) speed = Mathf.MoveTowards(speed, 0f, handbrake * brakeDeceleration * dt);
            speed = Mathf.Clamp(speed, -0.3f * top, top);
            float yawDegrees = speed * System.MathF.Tan(steering * maxAngle * Mathf.Deg2Rad) / wheelBase * (180f / Mathf.PI) * dt;
            transform.rotation = transform.rotation * Quaternion.Euler(0f, yawDegrees, 0f);
            transform.position = transform.position + transform.forward * (speed * dt);
        }
    }
}
