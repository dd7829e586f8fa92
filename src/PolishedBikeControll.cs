/*
 * Drives a motorbike Rigidbody on two WheelColliders. Awake applies bikeSetting to both wheels and
 * places the center of mass. Update reads the keyboard axes, measures speed and lean, and syncs
 * the handlebar, wheel meshes and brake light. FixedUpdate runs a three-state machine: Driving
 * applies steering, engine torque with automatic gears, lean and self-righting torques, the center
 * of mass and a crash test; Crashed holds the brakes; Resetting waits out a short timer. The
 * input, speed and lean values written in Update are what the physics step reads. ResetVehicle,
 * triggered by the R key or called directly, stands the bike upright and enters Resetting.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PolishedBikeControll : MonoBehaviour
{
    public enum VehicleState { Driving, Crashed, Resetting }

    [System.Serializable]
    public class BikeWheels
    {
        public WheelCollider wheelFront, wheelBack;
        public Transform wheelFrontTransform, wheelBackTransform;
    }

    [System.Serializable]
    public class BikeSetting
    {
        [Header("Object References")]
        public Transform MainBody;
        public Transform bikeSteer;
        public Transform centerOfMassObject;

        [Header("Physics & Handling")]
        public float springs = 20000f;
        public float dampers = 2500f;
        public float damperRatio = 2f;
        public float maxSteerAngle = 45f;
        public float stiffness = 1f;

        [Space]
        public float maxLeanAngle = 38f;      // How far the bike will lean into a turn.
        public float leanTorque = 1200f;      // How powerful the leaning force is.
        public float selfRightingFactor = 25f; // How strongly the bike tries to stay upright.

        [Header("Powertrain")]
        public float bikePower = 35f;
        public float brakePower = 8000f;
        public bool automaticGear = true;
        public float shiftDownRPM = 1000f;
        public float shiftUpRPM = 2500f;
        public float idleRPM = 700f;
        /// <summary>
        /// Index 0 holds a negative ratio and serves as reverse. currentGear starts at 1, and with
        /// these two entries gear 1 is the only forward gear.
        /// </summary>
        public float[] gears = { -4f, 7f, };
        public float LimitForwardSpeed = 100f;
    }

    /// <summary>
    /// When false, Update stops reading input, so steerInput, accelInput and brakeInput keep their
    /// last values.
    /// </summary>
    public bool activeControl = true;
    public BikeWheels bikeWheels;
    public BikeSetting bikeSetting;

    [Header("State & Gameplay")]
    [SerializeField] private VehicleState currentState = VehicleState.Driving;
    [SerializeField] private Transform resetPositionMarker;

    [Header("Indicators & Effects")]
    [SerializeField] private Light brakeLight;

    // Private variables
    private Rigidbody myRigidbody;
    private float steerInput, accelInput;
    private bool brakeInput;
    private int currentGear = 1;
    private float motorRPM, speedKPH;
    private float currentLeanAngle;
    private float wheelSpinAngle = 0f;
    /// <summary>
    /// Seconds left in the Resetting state; ResetVehicle sets it to 0.5.
    /// </summary>
    private float resetGracePeriodTimer = 0f;
    private Quaternion initialSteerRotation;

    // Public properties for other scripts to access
    public float CurrentLeanAngle { get { return currentLeanAngle; } }
    /// <summary>
    /// Degrees of lean, compared with the absolute value of currentLeanAngle.
    /// </summary>
    [SerializeField] private float crashAngle = 80f;
    [SerializeField] private bool isCrashDetectionEnabled = true;

    /// <summary>
    /// Indexed by motorRPM / 250, truncated and clamped to the last entry. So 1800 RPM reads index
    /// 7, and anything from 5250 RPM up reads the final entry.
    /// </summary>
    private readonly float[] efficiencyTable = { 0.6f, 0.65f, 0.7f, 0.75f, 0.8f, 0.85f, 0.9f, 1f, 1f, 0.95f, 0.8f, 0.7f, 0.6f, 0.5f, 0.45f, 0.4f, 0.36f, 0.33f, 0.3f, 0.2f, 0.1f, 0.05f };
    private readonly float efficiencyTableStep = 250f;

    void Awake()
    {
        myRigidbody = GetComponent<Rigidbody>();
        SetupWheel(bikeWheels.wheelFront);
        SetupWheel(bikeWheels.wheelBack);

        if (bikeSetting.centerOfMassObject != null)
        {
            // centerOfMass is in the body's local space, hence the conversion from the marker's
            // world position.
            myRigidbody.centerOfMass = transform.InverseTransformPoint(bikeSetting.centerOfMassObject.position);
        }
    }

    void Start()
    {
        if (bikeSetting.bikeSteer != null)
        {
            // Captured once so UpdateSteeringVisuals can add the steer angle on top of the mesh's
            // authored rotation.
            initialSteerRotation = bikeSetting.bikeSteer.localRotation;
        }
    }

    void Update()
    {
        UpdateSteeringVisuals();
        UpdateSuspensionAndSpin();
        UpdateEffects();

        // Multiplying by 3.6 gives km/h if a unit is a metre. Because this is a magnitude, it also
        // counts sideways and reverse motion.
        speedKPH = myRigidbody.linearVelocity.magnitude * 3.6f;
        // The signed angle from world up to the bike's up, measured around its forward axis, in
        // the range -180 to 180; 0 means upright.
        currentLeanAngle = Vector3.SignedAngle(Vector3.up, transform.up, transform.forward);

        if (activeControl)
        {
            steerInput = Input.GetAxis("Horizontal");
            float verticalInput = Input.GetAxis("Vertical");
            // accelInput is never negative. A backward stick stores its magnitude and sets
            // brakeInput, and values within 0.1 of zero count as released.
            if (verticalInput > 0.1f) { accelInput = verticalInput; brakeInput = false; }
            else if (verticalInput < -0.1f) { accelInput = Mathf.Abs(verticalInput); brakeInput = true; }
            else { accelInput = 0f; brakeInput = false; }

            // Key-down state lasts for a single frame, so it is read here and not in FixedUpdate.
            if (Input.GetKeyDown(KeyCode.R)) { ResetVehicle(); }
        }
    }

    void FixedUpdate()
    {
        switch (currentState)
        {
            case VehicleState.Driving:
                HandleSteering();
                HandleEngineAndGears();
                HandleLeaning();
                HandleCenterOfMass();
                CheckForCrash();
                break;

            // While Crashed only the brakes act; in this class, only ResetVehicle leaves this
            // state.
            case VehicleState.Crashed:
                ApplyBrakeTorque(bikeSetting.brakePower);
                break;

            case VehicleState.Resetting:
                // No drive, steering, lean or crash logic runs during the grace period.
                if (resetGracePeriodTimer > 0) { resetGracePeriodTimer -= Time.fixedDeltaTime; }
                else { currentState = VehicleState.Driving; }
                break;
        }
    }

    /// <summary>
    /// Handles the bike's turning and lean-back-up physics based on speed and steering input.
    /// </summary>
    private void HandleLeaning()
    {
        // --- HANDLEBAR LEANING ---
        float handleBar = Mathf.Clamp(bikeWheels.wheelFront.steerAngle / bikeSetting.maxSteerAngle, -1f, 1f);
        // Lean grows from zero at rest to its full amount at 50 km/h. For example, a steer angle
        // of 15 out of 45 degrees gives handleBar 0.33, and at 25 km/h the target lean is -0.33 *
        // 38 * 0.5, about -6.3 degrees.
        float speedFactor = Mathf.Clamp01(speedKPH / 50f);
        float targetLeanAngle = -handleBar * bikeSetting.maxLeanAngle * speedFactor;
        float errorToTargetLean = Mathf.DeltaAngle(currentLeanAngle, targetLeanAngle);
        // The torque around the local forward axis is proportional to the remaining lean error, so
        // it fades as the bike reaches the target lean.
        myRigidbody.AddRelativeTorque(Vector3.forward * errorToTargetLean * bikeSetting.leanTorque * Time.fixedDeltaTime);

        // --- SELF-RIGHTING ---
        float errorToUpright = Mathf.DeltaAngle(currentLeanAngle, 0f);
        // Righting is strongest at rest and falls to 20 percent at 50 km/h and above.
        float stabilityFactor = Mathf.Lerp(1f, 0.2f, speedFactor);
        // Multiplied by the body's mass, so a heavier body gets proportionally more righting
        // torque.
        float normalizedRighting = bikeSetting.selfRightingFactor * myRigidbody.mass;
        myRigidbody.AddRelativeTorque(Vector3.forward * errorToUpright * normalizedRighting * stabilityFactor * Time.fixedDeltaTime);
    }

    public void ResetVehicle()
    {
        // Without a marker, the bike is lifted 0.5 in place. Only the heading is kept, so pitch
        // and roll return to zero.
        Vector3 resetPos = resetPositionMarker ? resetPositionMarker.position : transform.position + Vector3.up * 0.5f;
        Quaternion resetRot = Quaternion.Euler(0, transform.eulerAngles.y, 0);
        myRigidbody.position = resetPos;
        myRigidbody.rotation = resetRot;
        myRigidbody.linearVelocity = Vector3.zero;
        myRigidbody.angularVelocity = Vector3.zero;
        myRigidbody.WakeUp();
        steerInput = 0f; accelInput = 0f; brakeInput = false;
        // Gear 1 and zero RPM restart the engine state; the idle floor in HandleEngineAndGears
        // raises the RPM again on the next step.
        motorRPM = 0f; currentGear = 1;
        if (bikeWheels.wheelFront != null)
        {
            bikeWheels.wheelFront.steerAngle = 0f;
            bikeWheels.wheelFront.motorTorque = 0f;
            bikeWheels.wheelFront.brakeTorque = 0f;
        }
        if (bikeWheels.wheelBack != null)
        {
            bikeWheels.wheelBack.motorTorque = 0f;
            bikeWheels.wheelBack.brakeTorque = 0f;
        }
        resetGracePeriodTimer = 0.5f;
        // Entering Resetting stops all driving forces for the 0.5 second grace period.
        currentState = VehicleState.Resetting;
    }

    private void CheckForCrash()
    {
        if (!isCrashDetectionEnabled) return;
        if (Mathf.Abs(currentLeanAngle) > crashAngle) { currentState = VehicleState.Crashed; }
    }

    /// <summary>
    /// Sets a fixed wheel mass, damping and suspension travel, and takes the spring, damper and
    /// friction stiffness from bikeSetting. With the defaults, the damper is 2500 * 2 = 5000.
    /// </summary>
    private void SetupWheel(WheelCollider col)
    {
        if (col == null) return;
        col.mass = 20f;
        col.wheelDampingRate = 0.25f;
        col.suspensionDistance = 0.15f;
        col.forceAppPointDistance = 0f;
        // JointSpring and WheelFrictionCurve are structs, so each one is copied, edited and
        // assigned back for the change to reach the collider.
        JointSpring spring = col.suspensionSpring;
        spring.spring = bikeSetting.springs;
        spring.damper = bikeSetting.dampers * bikeSetting.damperRatio;
        spring.targetPosition = 1f;
        col.suspensionSpring = spring;
        WheelFrictionCurve sideway = col.sidewaysFriction;
        sideway.stiffness = bikeSetting.stiffness;
        col.sidewaysFriction = sideway;
        WheelFrictionCurve forward = col.forwardFriction;
        forward.stiffness = bikeSetting.stiffness;
        col.forwardFriction = forward;
    }

    private void HandleEngineAndGears()
    {
        if (bikeSetting.automaticGear)
        {
            // Below 1 km/h, throttle in gear 0 selects gear 1, and the brake input in a forward
            // gear selects gear 0. Otherwise, the gearbox shifts up above shiftUpRPM with more
            // than half throttle, and shifts down below shiftDownRPM but never below gear 1.
            if (accelInput > 0 && !brakeInput && speedKPH < 1f && currentGear == 0) { ShiftUp(); }
            else if (brakeInput && speedKPH < 1f && currentGear > 0) { currentGear = 0; }
            else if (accelInput > 0.5f && motorRPM > bikeSetting.shiftUpRPM && currentGear < bikeSetting.gears.Length - 1) { ShiftUp(); }
            else if (motorRPM < bikeSetting.shiftDownRPM && currentGear > 1) { ShiftDown(); }
        }
        // Engine RPM follows the rear-wheel RPM times the gear ratio, closing 5 percent of the gap
        // each physics step. For example, 300 wheel RPM in gear 1 (ratio 7) pulls it toward 2100.
        motorRPM = 0.95f * motorRPM + 0.05f * Mathf.Abs(bikeWheels.wheelBack.rpm * bikeSetting.gears[currentGear]);
        if (motorRPM < bikeSetting.idleRPM) { motorRPM = bikeSetting.idleRPM; }
        int tableIndex = (int)(motorRPM / efficiencyTableStep);
        tableIndex = Mathf.Clamp(tableIndex, 0, efficiencyTable.Length - 1);
        // In gear 0 the ratio is negative, so this torque drives the bike backwards. With the
        // defaults, gear 1 gives 35 * 7 = 245 times the table entry.
        float torque = bikeSetting.bikePower * bikeSetting.gears[currentGear] * efficiencyTable[tableIndex];
        // In forward gears the brake input brakes; in gear 0 the throttle does, while the brake
        // input goes to the else branch and drives the bike backwards.
        if (accelInput > 0 && brakeInput == (currentGear > 0))
        {
            // Brakes both wheels at full power and cuts the drive.
            ApplyBrakeTorque(bikeSetting.brakePower);
            bikeWheels.wheelBack.motorTorque = 0;
        }
        else
        {
            ApplyBrakeTorque(0);
            // speedKPH is a magnitude, so this limit caps reverse speed as well.
            if (speedKPH < bikeSetting.LimitForwardSpeed) { bikeWheels.wheelBack.motorTorque = accelInput * torque; }
            else { bikeWheels.wheelBack.motorTorque = 0; }
        }
    }

    private void ApplyBrakeTorque(float torque)
    {
        bikeWheels.wheelFront.brakeTorque = torque;
        bikeWheels.wheelBack.brakeTorque = torque;
    }

    public void ShiftUp() { if (currentGear < bikeSetting.gears.Length - 1) { currentGear++; } }
    /// <summary>
    /// Unlike automatic down-shifting, a direct call can select gear 0.
    /// </summary>
    public void ShiftDown() { if (currentGear > 0) { currentGear--; } }

    private void HandleSteering()
    {
        // The divisor stays at 1 up to 50 km/h and then rises linearly. At 100 km/h it is 2, which
        // halves the usable steer angle to 22.5 degrees.
        float speedMultiplier = Mathf.Clamp(speedKPH / 50f, 1f, 10f);
        bikeWheels.wheelFront.steerAngle = steerInput * (bikeSetting.maxSteerAngle / speedMultiplier);
    }

    private void HandleCenterOfMass()
    {
        // Recomputed every physics step so that a moving marker takes effect. Without a marker,
        // the center of mass is the body's local origin.
        Vector3 localCoM = bikeSetting.centerOfMassObject ? transform.InverseTransformPoint(bikeSetting.centerOfMassObject.position) : Vector3.zero;
        myRigidbody.centerOfMass = localCoM;
    }

    private void UpdateSteeringVisuals()
    {
        if (bikeSetting.bikeSteer == null) return;
        bikeSetting.bikeSteer.localRotation = initialSteerRotation * Quaternion.Euler(0, bikeWheels.wheelFront.steerAngle, 0);
    }

    private void UpdateSuspensionAndSpin()
    {
        UpdateSingleWheelVisuals(bikeWheels.wheelFront, bikeWheels.wheelFrontTransform);
        UpdateSingleWheelVisuals(bikeWheels.wheelBack, bikeWheels.wheelBackTransform);
    }

    private void UpdateSingleWheelVisuals(WheelCollider wheelCollider, Transform wheelTransform)
    {
        if (wheelCollider == null || wheelTransform == null) return;
        // The world pose includes suspension travel, steering and spin, so the mesh copies both
        // its position and rotation from it.
        wheelCollider.GetWorldPose(out var wheelPosition, out var wheelRotation);
        wheelTransform.position = wheelPosition;
        wheelSpinAngle = Mathf.Repeat(wheelSpinAngle + wheelCollider.rpm * 6f * Time.deltaTime, 360f);
        wheelTransform.rotation = wheelRotation;
    }

    private void UpdateEffects()
    {
        // Lit only while braking in a forward gear; in gear 0 the same input drives the bike
        // backwards.
        if (brakeLight != null) { brakeLight.enabled = brakeInput && currentGear > 0; }
    }
}
