using UnityEngine;
using System;

// The motorbike controller, a component on the bike's GameObject
public class MotorcycleController : MonoBehaviour
{
    // --- Inspector Settings ---
    [Header("Lights Status")]
    public IndicatorState currentIndicatorState;
    public WheelSetup WheelConfig;
    public MotorcycleSettings Settings;

    // --- Runtime Status ---
    [Header("Runtime Status")]
    public float CurrentSpeed;
    public float MotorRPM;
    public int CurrentGear;
    public float CurrentLeanAngle;
    [Space]
    public bool IsLeaningDangerously;
    public bool IsBrakingWhileLeaningDangerously;

    // --- Private Components & State ---
    public Rigidbody _rigidbody;
    RCC_InputManager _inputManager;
    WheelComponent[] _wheels;

    // State Variables
    private Quaternion _initialSteerRotation;
    bool _shifting = false;
    private float _steerInput;
    private float _smoothSteerInput;
    private float _throttleInput;
    private bool _brakeInput;
    float _shiftInput;
    float _wheelieAngle;
    private float _currentTorque;
    private float _shiftDelay;
    private float _steerYaw;

    // --- Extension Variables ---
    public bool IsInNeutral = true;
    float _powerShiftAmount = 100;
    bool _useBikePower = true;

    // Engine Efficiency Table (Mapping RPM to Torque multiplier)
    private readonly float[] _efficiencyTable = new float[] { 0.6f, 0.65f, 0.7f, 0.75f, 0.8f, 0.85f, 0.9f, 1f, 1f, 0.95f, 0.8f, 0.7f, 0.6f, 0.5f, 0.45f, 0.4f, 0.36f, 0.33f, 0.3f, 0.2f, 0.1f, 0.05f };

    // Large RPM step size assumption for the efficiency table lookup
    private const float EfficiencyTableStep = 250;

    // --- Enums and Structs ---
    public enum IndicatorState
    {
        Off,
        Left,
        Right,
        Hazard
    }

    [System.Serializable]
    public class WheelSetup
    {
        [Header("Wheel Transforms")]
        public Transform WheelFront;
        public Transform WheelBack;
        public Transform AxleFront;
        public Transform AxleBack;

        [Header("Wheel Collider Settings")]
        public float Radius = 0.3f;
        public float Weight = 1000f;
        [Tooltip("The length of the suspension travel.")]
        public float SuspensionDistance = 0.2f;
    }

    [System.Serializable]
    public class MotorcycleSettings
    {
        [Header("Model Transforms")]
        [Tooltip("The main body GameObject for visual lean/wheelie animation.")]
        public Transform MainBody;
        [Tooltip("The steering handlebar GameObject.")]
        public Transform BikeSteer;
        [Tooltip("Target Transform defining the Center of Mass position locally. This position is used as the base CoM for the Rigidbody.")]
        public Transform CenterOfMassTarget;
        public GameObject mirrors;

        [Header("Visuals & Debug")]
        [Tooltip("If checked, disables visual lean and CoM shift for steering debug, forcing the bike to steer like a car.")]
        public bool DisableLeanAndCoM;
        public bool ShowNormalGizmos;
        [Tooltip("Optional: The Transform of an empty GameObject defining the exact reset location (position and rotation). If null, the bike resets to its current position, uprighted.")]
        public Transform ResetPoint;

        [Header("Engine & Transmission")]
        [Tooltip("Maximum engine torque applied to the drive wheel(s) in the current gear. Used for acceleration.")]
        public float BikePower = 120f;
        [Tooltip("Temporary boost torque (e.g., NOS) applied during the 'Shift' input. Generally higher than BikePower.")]
        public float ShiftPower = 150f;
        [Tooltip("Maximum brake torque applied to the wheels for full braking.")]
        public float BrakePower = 8000f;
        [Tooltip("If true, the bike shifts gears automatically based on RPM.")]
        public bool AutomaticGear = true;
        [Tooltip("Gear ratios. Index 0 is Reverse.")]
        public float[] Gears = { -10, 9, 6, 4.5f, 3, 2.5f };
        [Tooltip("The RPM at which the engine will shift down automatically.")]
        public float ShiftDownRPM = 1500f;
        [Tooltip("The RPM at which the engine will shift up automatically.")]
        public float ShiftUpRPM = 4000f;
        [Tooltip("The engine RPM when the throttle is zero and the gear is neutral or low.")]
        public float IdleRPM = 700f;
        [Tooltip("How much the engine resists wheel movement when throttle is released (engine braking).")]
        public float CoastingDragMultiplier = 0.08f;

        [Space(5)]
        [Tooltip("The maximum speed (km/h) the bike can reach in forward gears.")]
        public float LimitForwardSpeed = 200f;
        [Tooltip("The maximum speed (km/h) the bike can reach in reverse gear.")]
        public float LimitBackwardSpeed = 25f;

        [Header("Handling & Suspension")]
        [Tooltip("The maximum angle (in degrees) the front wheel is allowed to steer at low speed.")]
        public float MaxSteerAngle = 30f;
        [Tooltip("Stiffness of the wheel suspension springs. Higher is stiffer.")]
        public float SuspensionSprings = 35000f;
        [Tooltip("Damping rate of the suspension. Controls how quickly oscillations die down.")]
        public float SuspensionDampers = 4000f;
        [Tooltip("Multiplier for the WheelCollider's friction curves (both forward and sideways). Lower values make the bike drift more easily.")]
        public float TireStiffness = 1f;
        [Tooltip("Multiplier applied to the steer input at very low speeds (near 0 km/h) to prevent twitchiness.")]
        public float LowSpeedSteeringDamping = 0.5f;

        [Header("Input Smoothing")]
        [Tooltip("How quickly the steering moves towards the target input (e.g., keyboard press). Higher is faster/more responsive.")]
        public float SteeringSensitivity = 3f;
        [Tooltip("How quickly the steering returns to center when the input is released. Higher is faster.")]
        public float SteeringReturnSpeed = 4f;
        [Tooltip("The torque applied to forcibly return the bike to the upright position. Simulates gyroscopic stability. Increase this if the bike tips over easily.")]
        public float AutoBalanceForce = 200f;

        [Header("Lean & CoM")]
        [Tooltip("The maximum visual and physical lean angle (in degrees) the bike can reach at maximum speed/factor. If the bike hits the ground while turning, reduce this.")]
        public float MaxLeanAngle = 35f;
        [Tooltip("The X-axis offset (in local space) applied to the CoM when leaning. Negative value shifts CoM into the turn, aiding stability.")]
        public float LeanCenterOfMassShift = -0.3f;
        [Tooltip("The speed at which the visual lean angle and CoM shift animate/lerp towards their target values. Higher is more responsive.")]
        public float LeanSpeedFactor = 8f;
        [Tooltip("Determines the maximum available lean factor (0-1) based on speed (X-axis: CurrentSpeed/LimitForwardSpeed, Y-axis: Lean Factor). Set to 1.0 at speed 0 if you want full lean potential immediately.")]
        public AnimationCurve LeanAngleVsSpeed = AnimationCurve.Linear(0, 0.5f, 1, 1f); // Starts at 0.5 factor

        [Tooltip("The maximum angle (in degrees) the MainBody tilts back during a wheelie.")]
        public float maxWheelie = 15f;
        [Tooltip("The speed at which the MainBody rotates to the wheelie angle.")]
        public float speedWheelie = 10f;

        [Header("Driving School Limits")]
        [Tooltip("Speed below which the bike is considered 'slow' for steering damping and shifting logic.")]
        public float LowSpeedThreshold = 10f;
        [Tooltip("Lean angle threshold (in degrees) that triggers a 'DANGER' message for the player (driving school feature).")]
        public float MaxAllowedLeanAngle = 20f;
        [Tooltip("Lean angle threshold (in degrees) that reduces brake force when exceeded (to prevent lowsiding).")]
        public float MaxBrakeForceAngle = 10f;

        [Header("Crash & Reset")]
        [Tooltip("If the bike's Z-rotation exceeds this (in local Euler angles), it is considered crashed and constraints are removed.")]
        public float CrashAngleThreshold = 45f;
        [Tooltip("How far above the ground to respawn the bike when resetting.")]
        public float ResetHeightOffset = 1f;
    }

    private class WheelComponent
    {
        public Transform Wheel;
        public Transform Axle;
        public WheelCollider Collider;
        public Vector3 StartPos;
        public float Rotation;
        public float MaxSteer;
        public bool IsDriveWheel;
        public float PosY;
    }

    public delegate void DrivingSchoolEvent(string message);
    public static event DrivingSchoolEvent OnDrivingMistake;
    
    public delegate void BikeResetEvent();
    public static event BikeResetEvent OnBikeReset;

    public bool isBraking { get; private set; }
    public float indicatorTimer { get; private set; }

    // --- Lifecycle Methods ---
    private  void Awake()
    {
        // Get components from the same GameObject
        _rigidbody = GetComponent<Rigidbody>();

        try
        {
            _inputManager = RCC_Singleton<RCC_InputManager>.Instance;
        }
        catch
        {
            Debug.LogError("Could not access RCC_InputManager.Instance. Check if it exists and is correctly implemented.");
        }

        if (Settings.BikeSteer)
        {
            _initialSteerRotation = Settings.BikeSteer.localRotation;
        }

        SetupWheels();
        
        // Initial state setup
        CurrentGear = 1;
        IsInNeutral = false;
    }

    private void OnEnable()
    {
        // Gear events are only hooked in manual mode. In automatic mode HandleAutomaticShifting
        // drives the gears instead.
        if (!Settings.AutomaticGear)
        {
            if (_inputManager != null)
            {
                RCC_InputManager.OnGearShiftUp += ShiftUp;
                RCC_InputManager.OnGearShiftDown += ShiftDown;
            }
        }
        // These events are static, so the handlers must be removed on disable to keep them off a
        // disabled or destroyed bike.
        RCC_InputManager.OnIndicatorLeft += ToggleLeftIndicator;
        RCC_InputManager.OnIndicatorRight += ToggleRightIndicator;
        RCC_InputManager.OnIndicatorHazard += ToggleHazardIndicator;
    }

    private void OnDisable()
    {
        if (!Settings.AutomaticGear)
        {
            if (_inputManager != null)
            {
                RCC_InputManager.OnGearShiftUp -= ShiftUp;
                RCC_InputManager.OnGearShiftDown -= ShiftDown;
            }
        }
        RCC_InputManager.OnIndicatorLeft -= ToggleLeftIndicator;
        RCC_InputManager.OnIndicatorRight -= ToggleRightIndicator;
        RCC_InputManager.OnIndicatorHazard -= ToggleHazardIndicator;
    }

    private void OnDestroy()
    {
        // Ensure unsubscription happens even if disabled before destruction
        if (!Settings.AutomaticGear)
        {
            if (_inputManager != null)
            {
                RCC_InputManager.OnGearShiftUp -= ShiftUp;
                RCC_InputManager.OnGearShiftDown -= ShiftDown;
            }
        }
        if (_inputManager != null)
        {
            RCC_InputManager.OnHooter -= ResetBike;
        }
        RCC_InputManager.OnIndicatorLeft -= ToggleLeftIndicator;
        RCC_InputManager.OnIndicatorRight -= ToggleRightIndicator;
        RCC_InputManager.OnIndicatorHazard -= ToggleHazardIndicator;
    }
    
    // --- Update Loop ---

    private void Update()
    {
        UpdateSteeringVisuals();
        HandleBodyRotation();
        UpdateIndicatorTimer();
    }
    
    void UpdateIndicatorTimer()
    {
        if (currentIndicatorState != IndicatorState.Off)
        {
            indicatorTimer += Time.deltaTime;
            // Wraps every 1 s while any indicator is on, giving readers a repeating blink phase.
            // It is held at 0 when off.
            if (indicatorTimer >= 1f)
            {
                indicatorTimer = 0f;
            }
        }
        else
        {
            indicatorTimer = 0f;
        }
    }
    
    void ToggleLeftIndicator()
    {
        // Pressing the same side again turns it off. Pressing another one switches directly to it.
        currentIndicatorState = (currentIndicatorState == IndicatorState.Left) ? IndicatorState.Off : IndicatorState.Left;
    }

    void ToggleRightIndicator()
    {
        currentIndicatorState = (currentIndicatorState == IndicatorState.Right) ? IndicatorState.Off : IndicatorState.Right;
    }

    void ToggleHazardIndicator()
    {
        currentIndicatorState = (currentIndicatorState == IndicatorState.Hazard) ? IndicatorState.Off : IndicatorState.Hazard;
    }
    
    private void FixedUpdate()
    {
        // Runs before HandleInput, so the CoM shift uses the smoothed steer from the previous
        // physics step.
        UpdateCenterOfMassAndConstraints();
        HandleInput();
        ProcessSteering();
        ApplyAutoBalance();
        // Shifting runs before the RPM and torque step so the torque for this step is computed
        // from the gear just chosen.
        HandleAutomaticShifting();
        CalculateEngineRPMAndTorque();
        // Wheel forces come last because they use the torque, RPM and speed computed above in this
        // step.
        ApplyForcesToWheels();
        // Copied after the wheel step so readers outside see the brake state that was actually
        // applied this step.
        isBraking = _brakeInput;
    }

    // --- Setup Methods ---

    private void SetupWheels()
    {
        // Index 0 must be the front wheel. The handlebar visuals read _wheels[0] directly.
        _wheels = new WheelComponent[2];
        
        // Initialize Front Wheel (Steering, No Drive)
        _wheels[0] = InitializeWheelCollider(WheelConfig.WheelFront, WheelConfig.AxleFront, false, Settings.MaxSteerAngle);
        
        // Initialize Back Wheel (Motor Drive, No Steering)
        _wheels[1] = InitializeWheelCollider(WheelConfig.WheelBack, WheelConfig.AxleBack, true, 0f);

        // Apply common properties
        foreach (var w in _wheels)
        {
            w.Collider.suspensionDistance = WheelConfig.SuspensionDistance;
            w.Collider.radius = WheelConfig.Radius;
            w.Collider.mass = WheelConfig.Weight;

            // Apply Suspension Spring settings using JointSpring struct
            JointSpring spring = w.Collider.suspensionSpring;
            spring.spring = Settings.SuspensionSprings;
            spring.damper = Settings.SuspensionDampers;
            w.Collider.suspensionSpring = spring;

            // Apply Friction Curves
            UpdateFriction(w.Collider);
        }
    }

    // Separated wheel initialization logic
    WheelComponent InitializeWheelCollider(Transform wheel, Transform axle, bool isDrive, float maxSteer)
    {
        WheelComponent wheelComp = new WheelComponent();
        // The collider sits on a child object created at the wheel's position and aligned with the
        // bike's rotation.
        GameObject wheelColliderObj = new GameObject(wheel.name + "WheelCollider");
        wheelColliderObj.transform.parent = transform;
        wheelColliderObj.transform.position = wheel.position;
        wheelColliderObj.transform.eulerAngles = transform.eulerAngles;

        wheelComp.IsDriveWheel = isDrive;
        wheelComp.Wheel = wheel;
        wheelComp.Axle = axle;
        wheelComp.Collider = wheelColliderObj.AddComponent<WheelCollider>();
        wheelComp.MaxSteer = maxSteer;
        // Captured before any visual update. UpdateWheelVisuals keeps this X and Z for the axle.
        wheelComp.StartPos = wheelComp.Axle.transform.localPosition;
        wheelComp.PosY = wheelColliderObj.transform.localPosition.y;
        // Local X is forced to 0 so the collider lies on the bike's centreline, whatever the wheel
        // model's offset.
        wheelColliderObj.transform.localPosition = new Vector3(0, wheelComp.PosY, wheelColliderObj.transform.localPosition.z);

        return wheelComp;
    }

    void UpdateFriction(WheelCollider col)
    {
        // Forward Friction Curve
        WheelFrictionCurve forwardFriction = col.forwardFriction;
        forwardFriction.asymptoteValue = 0.5f;
        forwardFriction.extremumSlip = 0.4f;
        forwardFriction.asymptoteSlip = 0.8f;
        forwardFriction.stiffness = Settings.TireStiffness; // Apply tire stiffness setting
        col.forwardFriction = forwardFriction;

        // Sideways Friction Curve
        WheelFrictionCurve sidewaysFriction = col.sidewaysFriction;
        sidewaysFriction.asymptoteValue = 0.75f;
        sidewaysFriction.extremumSlip = 0.2f;
        sidewaysFriction.asymptoteSlip = 0.5f;
        sidewaysFriction.stiffness = Settings.TireStiffness; // Apply tire stiffness setting
        col.sidewaysFriction = sidewaysFriction;
    }

    // --- Core Physics & Input Methods ---

    private void HandleInput()
    {
        // Speed in KM/h
        CurrentSpeed = _rigidbody.linearVelocity.magnitude * 3.6f;

        if (_inputManager == null)
        {
            _steerInput = 0f;
            _throttleInput = 0f;
            _brakeInput = false;
            _shiftInput = 0f;
            return;
        }

        _steerInput = _inputManager.inputs.steerInput;
        _throttleInput = _inputManager.inputs.throttleInput;
        // Analog brake is treated as on/off with a 0.1 dead zone.
        _brakeInput = _inputManager.inputs.brakeInput > 0.1f;
        _shiftInput = _inputManager.inputs.boostInput;

        // Handle neutral gear engagement if handbrake is pressed while in reverse
        if (_inputManager.inputs.handbrakeInput > 0.1f)
        {
            if (CurrentGear == 0 && IsInNeutral)
            {
                IsInNeutral = false;
                CurrentGear = 1;
            }
        }
    }

    private void ProcessSteering()
    {
        // Input under 0.01 counts as released, so the return speed applies.
        if (Mathf.Abs(_steerInput) > 0.01f)
        {
            // MoveTowards limits the change to sensitivity times the step. At 3 per second, a full
            // swing from 0 to 1 takes about 0.33 s.
            _smoothSteerInput = Mathf.MoveTowards(_smoothSteerInput, _steerInput, Time.fixedDeltaTime * Settings.SteeringSensitivity);
        }
        else
        {
            _smoothSteerInput = Mathf.MoveTowards(_smoothSteerInput, 0, Time.fixedDeltaTime * Settings.SteeringReturnSpeed);
        }
    }

    private void UpdateCenterOfMassAndConstraints()
    {
        // 1. CoM Validation and Calculation
        if (Settings.CenterOfMassTarget == null)
        {
            Debug.LogError("Center of Mass Target is not assigned in MotorcycleSettings!");
            return;
        }

        Vector3 baseCenterOfMass = Settings.CenterOfMassTarget.localPosition;

        // Check if the bike is significantly crashed (Z-axis local rotation threshold)
        bool crashed = Mathf.Abs(transform.localEulerAngles.z > 180 ? transform.localEulerAngles.z - 360 : transform.localEulerAngles.z) > Settings.CrashAngleThreshold;

        // 2. Set Rigidbody Constraints and State
        if (crashed)
        {
            // Allow free movement if crashed
            _rigidbody.constraints = RigidbodyConstraints.None;
        }
        else if (Settings.DisableLeanAndCoM)
        {
            // Restrict X/Z rotation if visually leaning is disabled
            _rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX;
        }
        else
        {
            // Default constraints for normal gameplay
            _rigidbody.constraints = RigidbodyConstraints.None;
        }

        // 3. Apply CoM based on state (Debug/Crashed or Normal/Lean)
        if (Settings.DisableLeanAndCoM || crashed)
        {
            // If lean is disabled or crashed, the CoM is fixed to the base position
            _rigidbody.centerOfMass = baseCenterOfMass;
        }
        else
        {
            // Normal gameplay CoM shift for stability/lean into turns
            
            // X-offset is based on smoothed steer input (positive steer reduces offset, aiding lean)
            float targetXOffset = -_smoothSteerInput * Settings.LeanCenterOfMassShift; 
            float currentXOffset = Mathf.Lerp(_rigidbody.centerOfMass.x, targetXOffset, Time.fixedDeltaTime * Settings.LeanSpeedFactor);
            
            // Apply the shifted CoM (X offset is dynamic, Y/Z use base values)
            _rigidbody.centerOfMass = new Vector3(currentXOffset, baseCenterOfMass.y, baseCenterOfMass.z);
        }
    }

    private void CalculateEngineRPMAndTorque()
    {
        // Calculate average RPM from drive wheels
        float averageWheelRPM = 0f;
        int driveWheelCount = 0;

        foreach (var w in _wheels)
        {
            if (w.IsDriveWheel)
            {
                // If in neutral, derive the engine RPM from IdleRPM and throttle
                averageWheelRPM += IsInNeutral ? Settings.IdleRPM * 2f * _throttleInput : w.Collider.rpm;
                
                driveWheelCount++;
            }
        }
        
        // Guards the division when no wheel is marked as a drive wheel.
        if (driveWheelCount > 0)
        {
            averageWheelRPM /= driveWheelCount;
        }

        // Smooth RPM calculation
        MotorRPM = Mathf.Lerp(MotorRPM, Mathf.Abs(averageWheelRPM * Settings.Gears[CurrentGear]), 0.05f);

        // Power Shift Logic (Torque Cut during shift input)
        if (_shiftInput > 0.1f && CurrentGear > 1 && CurrentSpeed > 50f) // Only cut power above low speeds/not in first gear
        {
            _shifting = true;
            _powerShiftAmount = Mathf.MoveTowards(_powerShiftAmount, 0f, Time.fixedDeltaTime * 10f);
            if (_powerShiftAmount <= 0f) _useBikePower = false; // Switch to shift power
        }
        else
        {
            _shifting = false;
            _powerShiftAmount = Mathf.MoveTowards(_powerShiftAmount, 100f, Time.fixedDeltaTime * 5f);
            if (_powerShiftAmount >= 20) _useBikePower = true; // Revert to bike power
        }

        float powerToApply = _useBikePower ? Settings.BikePower : Settings.ShiftPower;
        // Index 0 is reverse with a negative ratio, so torque, and later motor torque, flips sign
        // in reverse.
        _currentTorque = powerToApply * Settings.Gears[CurrentGear];

        // Engine Efficiency Curve lookup
        int index = (int)(MotorRPM / EfficiencyTableStep);
        // Clamp index to prevent errors if RPM exceeds table limits (22 * 250 = 5500 RPM max)
        index = Mathf.Clamp(index, 0, _efficiencyTable.Length - 1); 
        _currentTorque *= _efficiencyTable[index];
    }

    private void ApplyForcesToWheels()
    {
        // How much does low speed damping modify steering?
        float lowSpeedFactor = Mathf.InverseLerp(Settings.LowSpeedThreshold, 0, CurrentSpeed); // 1.0 at 0 speed, 0.0 at threshold speed
        float dampedSteerInput = _smoothSteerInput * Mathf.Lerp(1f, Settings.LowSpeedSteeringDamping, lowSpeedFactor);

        // Throttle application check
        bool applyingThrottle = Mathf.Abs(_throttleInput) > 0.01f;
        
        float speedFactor;
        
        // Calculate speed-based steering reduction factor
        if (Settings.DisableLeanAndCoM)
        {
             // Heavy steering reduction at high speeds when lean is disabled (simulates car handling)
            speedFactor = Mathf.Clamp(1 + (CurrentSpeed / 20f), 1, 5);
        }
        else
        {
             // Less steering reduction at high speeds during normal gameplay
            speedFactor = Mathf.Clamp(1 + (CurrentSpeed / 20f), 1, 4);
        }
        
        // Max steer angle adjusted by speed (steeringReductionFactor)
        float steeringAngle = dampedSteerInput * (Settings.MaxSteerAngle / speedFactor);

        foreach (var w in _wheels)
        {
            // Base Braking
            float brakePower = _brakeInput ? Settings.BrakePower : 0f;

            // Apply braking lean logic (Driving School Rule)
            IsBrakingWhileLeaningDangerously = _brakeInput && Mathf.Abs(CurrentLeanAngle) > Settings.MaxBrakeForceAngle;
            if (IsBrakingWhileLeaningDangerously && !Settings.DisableLeanAndCoM)
            {
                // With the default 8000 brake this leaves 1600 on each wheel.
                brakePower *= 0.2f; // Reduce brake force significantly if leaning heavily
                OnDrivingMistake?.Invoke("DANGER: Heavy braking while leaned. Reduce speed or straighten up before braking!");
            }

            // Coasting drag (engine braking) - only when moving and not actively braking/shifting into neutral
            if (!applyingThrottle)
            {
                if (!_brakeInput && !IsInNeutral)
                {
                    // Engine drag proportional to RPM and multiplier
                    brakePower += MotorRPM * Settings.CoastingDragMultiplier * Time.fixedDeltaTime;
                }
                
                // Anti-rollback assistance at very low speed
                if (CurrentSpeed < 2f)
                {
                    brakePower += 300f; // Constant low-speed held brake
                }
            }

            // Set before the motor block so the speed-limit branch can overwrite it with a quarter
            // of BrakePower, 2000 by default.
            w.Collider.brakeTorque = brakePower;

            // Apply Motor Torque (Only for drive wheels)
            if (w.IsDriveWheel && !IsInNeutral && !_brakeInput && applyingThrottle)
            {
                // Speed limit check
                bool maxSpeedReached = (CurrentGear > 0 && CurrentSpeed >= Settings.LimitForwardSpeed) || (CurrentGear == 0 && CurrentSpeed >= Settings.LimitBackwardSpeed);

                if (!maxSpeedReached)
                {
                    float torqueToApply = _currentTorque * (CurrentGear == 0 ? Mathf.Abs(_throttleInput) : _throttleInput);
                    w.Collider.motorTorque = Mathf.Lerp(w.Collider.motorTorque, torqueToApply, 1f);
                }
                else
                {
                    // Cut throttle and apply reduced brake when max speed is reached
                    w.Collider.motorTorque = 0;
                    w.Collider.brakeTorque = Settings.BrakePower / 4f;
                }
            }
            else
            {
                // If not applying throttle, decelerate by cutting torque
                w.Collider.motorTorque = 0;
            }

            // Front wheel steering
            w.Collider.steerAngle = (w.MaxSteer > 0) ? steeringAngle : 0f;

            UpdateWheelVisuals(w);
        }
    }

    private void ApplyAutoBalance()
    {
        // Disable auto-balance if visual lean is disabled
        if (Settings.DisableLeanAndCoM) return;

        // Stop auto-balance if bike is crashed (prevents unnatural recovery)
        if (Mathf.Abs(transform.localEulerAngles.z > 180 ? transform.localEulerAngles.z - 360 : transform.localEulerAngles.z) > Settings.CrashAngleThreshold)
        {
            return;
        }

        // Reduce balance force strength as speed increases (gyroscopic effect)
        float speedFactor = Mathf.Clamp01(CurrentSpeed / (Settings.LowSpeedThreshold * 2));
        float balanceForceScale = Mathf.Lerp(Settings.AutoBalanceForce, Settings.AutoBalanceForce / 4f, speedFactor);

        // Force the torque to keep the bike's up vector aligned with world up
        Vector3 balanceTorque = Vector3.Cross(transform.up, Vector3.up) * balanceForceScale;

        // Apply damping torque to reduce oscillations
        balanceTorque -= _rigidbody.angularVelocity * (_rigidbody.mass * 0.05f);

        _rigidbody.AddTorque(balanceTorque);
    }

    // --- Visual and Animation Methods ---

    void UpdateSteeringVisuals()
    {
        if (Settings.DisableLeanAndCoM)
        {
            CurrentLeanAngle = 0f;
            _steerYaw = 0;
            return;
        }

        // Handlebar visual turn
        _steerYaw = Mathf.Lerp(_steerYaw, _smoothSteerInput * -Settings.MaxSteerAngle, Time.deltaTime * 10f);

        // Dynamic Lean Angle calculation
        float speedRatio = Mathf.Clamp01(CurrentSpeed / Settings.LimitForwardSpeed);
        
        // 1. Get the dynamic lean potential factor from the curve (0 to MaxFactor)
        float speedFactor = Settings.LeanAngleVsSpeed.Evaluate(speedRatio);
        
        // 2. Calculate the theoretical max lean angle based on speed
        float dynamicMaxLean = Settings.MaxLeanAngle * speedFactor;
        
        // 3. Calculate the target lean angle, clamped by the dynamic max lean
        float targetLean = Mathf.Clamp(_smoothSteerInput * -Settings.MaxLeanAngle, -dynamicMaxLean, dynamicMaxLean);
        
        CurrentLeanAngle = Mathf.Lerp(CurrentLeanAngle, targetLean, Time.deltaTime * Settings.LeanSpeedFactor);
    }

    void HandleBodyRotation()
    {
        // Wheelie logic
        _wheelieAngle = Mathf.MoveTowards(_wheelieAngle, _shiftInput > .1f ? Settings.maxWheelie : 0, Time.deltaTime * Settings.speedWheelie * (_shiftInput > .1f ? 1.3f : 2f));

        // Apply visual rotation (lean and wheelie) to the MainBody
        if (Settings.MainBody)
        {
            if (!Settings.DisableLeanAndCoM)
            {
                // Normal visual lean and wheelie
                 Quaternion targetRotation = Quaternion.Euler(-_wheelieAngle, 0, CurrentLeanAngle);
                 Settings.MainBody.localRotation = targetRotation;
            }
            else
            {
                Quaternion targetRotation = Quaternion.Euler(-_wheelieAngle, 0, CurrentLeanAngle);
                Settings.MainBody.localRotation = targetRotation;
            }
        }

        // Apply handlebar visual steer rotation
        // The handlebar rotation is relative to its initial local rotation
        if (Settings.BikeSteer)
        {
            // Built from the initial local rotation so the handlebar model's own rest orientation
            // is kept. _wheels[0] is always the front wheel.
            Settings.BikeSteer.localRotation = _initialSteerRotation * Quaternion.Euler(0f, _wheels[0].Collider.steerAngle, 0f);
        }

        // Driving School Rule: Lean limit warning
        if (!Settings.DisableLeanAndCoM)
        {
            // Raised every rendered frame while the lean stays past the limit, so listeners
            // receive repeated messages.
            IsLeaningDangerously = Mathf.Abs(CurrentLeanAngle) > Settings.MaxAllowedLeanAngle;
            if (IsLeaningDangerously)
            {
                OnDrivingMistake?.Invoke("WARNING: Excessive lean angle for a safe maneuver.");
            }
        }
    }

    // Updates the wheel transforms to match the WheelCollider's simulated movement
    void UpdateWheelVisuals(WheelComponent w)
    {
        Vector3 location;
        var quat = new Quaternion();

        // Get position and rotation from the WheelCollider
        w.Collider.GetWorldPose(out location, out quat);

        // Position the axle relative to its parent
        Vector3 localLocation = w.Axle.parent.InverseTransformPoint(location);
        // Only the axle height follows the suspension. X and Z are kept at their start positions
        // so the wheel never slides sideways or lengthwise.
        w.Axle.localPosition = new Vector3(w.StartPos.x, localLocation.y, w.StartPos.z);

        // Apply wheel rotation based on RPM
        w.Rotation += (w.Collider.rpm * 6f) * Time.deltaTime;
        w.Wheel.localRotation = Quaternion.Euler(w.Rotation, 0, 0);
    }

    // --- Gear and Utility Methods ---

    private void HandleAutomaticShifting()
    {
        if (!Settings.AutomaticGear) return;

        // Logic to shift to Neutral/First/Reverse at very low speed when braking/holding throttle
        if (CurrentSpeed < Settings.LowSpeedThreshold)
        {
            // Below the low-speed threshold, negative throttle in first gear engages reverse and
            // positive throttle in reverse engages first.
            if (_throttleInput < 0f && CurrentGear == 1)
            {
                ShiftDown(); // Engage Reverse
            }
            else if (_throttleInput > 0f && CurrentGear == 0)
            {
                ShiftUp(); // Engage First
            }
        }

        // General RPM-based shifting
        if (MotorRPM > Settings.ShiftUpRPM && _throttleInput > 0f)
        {
            ShiftUp();
        }
        else if (MotorRPM < Settings.ShiftDownRPM && CurrentGear > 1)
        {
             // Only downshift for gearing purposes, not engaging reverse/neutral automatically
            ShiftDown();
        }
    }

    public void ShiftUp()
    {
        // Cooldown check
        if (Time.time < _shiftDelay) return;

        // Allow shifting up only if not in the highest forward gear
        if (CurrentGear < Settings.Gears.Length - 1)
        {
            // Manual transmission logic (car style: Reverse/Neutral/1st)
            if (!Settings.AutomaticGear)
            {
                // Manual order going up: reverse, then neutral (gear 0 with IsInNeutral), then
                // first.
                if (CurrentGear == 0) // Up from Reverse
                {
                    if (IsInNeutral)
                    {
                        CurrentGear++; // Go to 1st
                        IsInNeutral = false;
                    }
                    else
                    {
                        IsInNeutral = true; // Go to Neutral
                    }
                }
                else
                {
                    CurrentGear++; // Standard shift up
                }
            }
            else // Automatic transmission logic
            {
                CurrentGear++;
            }

            _shiftDelay = Time.time + 1f; // Cooldown for shifting sound/effect
            _shifting = true;
        }
    }

    public void ShiftDown()
    {
        // Cooldown check
        if (Time.time < _shiftDelay) return;

        // Allow shifting down only if not in Reverse/Neutral
        if (CurrentGear > 0 || IsInNeutral)
        {
            // Manual transmission logic (car style: 1st/Neutral/Reverse)
            if (!Settings.AutomaticGear)
            {
                // Manual order going down: first, then neutral (gear 0 with IsInNeutral), then
                // reverse.
                if (CurrentGear == 1) // Down from 1st
                {
                    if (!IsInNeutral)
                    {
                        CurrentGear--; // Go to Reverse
                        IsInNeutral = true;
                    }
                }
                else if (CurrentGear == 0) // Down from Reverse (already in Neutral)
                {
                    IsInNeutral = false; // Engage Reverse
                }
                else
                {
                    CurrentGear--; // Standard shift down
                }
            }
            else // Automatic transmission logic
            {
                // Automatic mode steps straight from first to gear 0 with IsInNeutral unchanged.
                CurrentGear--;
            }

            _shiftDelay = Time.time + 0.1f; // Faster cooldown for downshift
            _shifting = true;
        }
    }

    public void ResetBike()
    {
        // Check if the GameObject is still valid before resetting (e.g., if it was destroyed or set inactive)
        if (this._rigidbody == null)
        {
            Debug.LogWarning("Attempted to reset bike, but Rigidbody was already destroyed.");
            return;
        }

        // Stop all movement
        this._rigidbody.linearVelocity = Vector3.zero;
        this._rigidbody.angularVelocity = Vector3.zero;

        // Reset position and rotation
        if (Settings.ResetPoint != null)
        {
            // Use defined reset point
            this._rigidbody.position = Settings.ResetPoint.position;
            this._rigidbody.rotation = Settings.ResetPoint.rotation;
        }
        else
        {
            // Reset next to current location, uprighted, maintaining the current yaw (Y-axis rotation)
            this._rigidbody.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
            
            // Move up slightly above the ground to prevent sinking
            if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, 5f, Physics.AllLayers, QueryTriggerInteraction.Ignore)) // Use distance check
            {
                this._rigidbody.position = new Vector3(transform.position.x, hit.point.y + Settings.ResetHeightOffset, transform.position.z);
            }
        }

        // Reset constraints after reset to ensure full movement is possible
        UpdateCenterOfMassAndConstraints();
        
        // Reset gear state
        this.CurrentGear = 1;
        this.IsInNeutral = false;
        
        // Reset input state (optional but good practice)
        this._steerInput = 0f;
        this._smoothSteerInput = 0f;
        this._throttleInput = 0f;
        this._brakeInput = false;
        this._shiftInput = 0f;

        // Raised after gear and input state are cleared, so listeners see the bike already in
        // first gear.
        OnBikeReset?.Invoke();
    }

    // --- Debugging & Collision Methods ---
    
    public delegate void BikeCollisionEvent(Collision collision);
    public event BikeCollisionEvent OnCollision;

    private void OnCollisionEnter(Collision collision)
    {
        OnCollision?.Invoke(collision);
    }

    private void OnDrawGizmos()
    {
        if (Settings.ShowNormalGizmos && _rigidbody != null)
        {
            // Draw the actual center of mass position in world space
            Gizmos.color = Color.red;
            // Rigidbody centerOfMass is local, so it is converted to world space for drawing.
            Gizmos.DrawSphere(transform.TransformPoint(_rigidbody.centerOfMass), 0.1f);

            // Draw the center of mass target position
            Gizmos.color = Color.cyan;
            if (Settings.CenterOfMassTarget != null)
            {
                 Gizmos.DrawWireSphere(Settings.CenterOfMassTarget.position, 0.15f);
            }
        }
    }
}
