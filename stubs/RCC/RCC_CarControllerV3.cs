// Stand-in for the car controller asset's vehicle (RCC_CarControllerV3) with this project's additions (neutral flag,
// parking brake, stall, manual gear requests). Engine, clutch, gearbox, brakes and fuel are a plain longitudinal model,
// steering is a bicycle model, and the result is written to the Rigidbody's velocities. No wheel physics, damage or audio.
using System.Collections;
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public enum IndicatorsOn { Off, Right, Left, All }
    public enum EngineType { Petrol, Diesel }
    [System.Serializable] public class Gear { public float maxRatio; }

    public Rigidbody rigid;
    public Rigidbody Rigid { get { if (!rigid) rigid = GetComponent<Rigidbody>() ?? gameObject.AddComponent<Rigidbody>(); return rigid; } }

    /// <summary>When set (or when this is not the scene's active player vehicle) the inputs are not read from RCC_InputManager.</summary>
    public bool externalController;
    public bool runEngineAtAwake = true, engineRunning, isStalled;
    /// <summary>
    /// The engine stalls when the clutch is up in gear and the wheels turn the engine too slowly (manual clutch only), if
    /// the game's stall setting (GameManager.canStall) allows it: the scripts keep that setting and never pass it to the car.
    /// </summary>
    bool CanStall => game && game.canStall;
    GameManager game;
    public float throttleInput, brakeInput, steerInput, handbrakeInput;
    /// <summary>Clutch pedal: 0 = released (engaged), 1 = pressed (disengaged). Driven by the car when the clutch is automatic.</summary>
    public float clutchInput;
    public bool pbrakeon, appliedBrake, NGear = true, changingGear, UseAutomaticClutch, automaticGear, semiAutomaticGear, AutoReverse = true;
    public bool useGearSplitter, useFuelConsumption;
    public bool AutomaticGear { get => automaticGear; set => automaticGear = value; }

    /// <summary>currentGear is 0-based (0 = first); direction is 1 forward, -1 reverse, 0 no drive (project use). Starts in neutral.</summary>
    public int currentGear, direction, totalGears = 6;
    public Gear[] gears;
    public float finalRatio = 3.9f, gearShiftingDelay = 0.15f, gearShiftUpRPM = 4500f, gearShiftDownRPM = 1600f;
    public EngineType engineType = EngineType.Petrol;
    /// <summary>Torque fraction against engine speed as a fraction of maxEngineRPM.</summary>
    public AnimationCurve engineTorqueCurve = new AnimationCurve(new Keyframe(0f, 0.6f), new Keyframe(0.45f, 1f), new Keyframe(1f, 0.75f));
    public float maxEngineTorque = 250f, minEngineRPM = 800f, maxEngineRPM = 6500f, engineRPM;
    /// <summary>Engine-side speed of the driven wheels (wheel rpm times the total ratio), or the engine speed while they spin.</summary>
    public float tractionRPM;
    public float maxspeed = 220f, speed, brakeTorque = 2000f, handbrakeDeceleration = 4f, maxTraction = 6f;
    public float maxSteerAngle = 40f, steeringSensitivityFactor = 1f, maxLateralAcceleration = 8f;
    /// <summary>Seconds for the throttle/brake to travel fully toward the input; 0 = instant.</summary>
    public float keyboardThrottleSmoothing = 0.3f, keyboardBrakeSmoothing = 0.3f;
    public float fuelTankCapacity = 62f, fuelTank = 62f, fuelConsumptionRate = 0.0015f;
    public IndicatorsOn indicatorsOn;
    public bool lowBeamHeadLightsOn, highBeamHeadLightsOn;
    public RCC_TruckTrailer attachedTrailer;

    float stallTimer;
    int gearRequest;
    float spin;

    void Awake()
    {
        game = FindObjectOfType<GameManager>();
        if (Rigid.mass <= 1f) rigid.mass = 1350f;
        if (gears == null || gears.Length == 0) InitGears();
        totalGears = gears.Length;
        engineRunning = runEngineAtAwake;
        if (engineRunning) engineRPM = minEngineRPM;
    }

    /// <summary>Builds totalGears ratios from 3.6 down to 0.72.</summary>
    public void InitGears()
    {
        int n = Mathf.Max(1, totalGears);
        gears = new Gear[n];
        for (int i = 0; i < n; i++) gears[i] = new Gear { maxRatio = 3.6f * Mathf.Pow(0.2f, n > 1 ? i / (float)(n - 1) : 0f) };
        totalGears = n;
    }

    void OnEnable()
    {
        changingGear = false;
        RCC_InputManager.OnStartStopEngine += InputStartStop;
        RCC_InputManager.OnIndicatorLeft += InputLeft;
        RCC_InputManager.OnIndicatorRight += InputRight;
        RCC_InputManager.OnIndicatorHazard += InputHazard;
        RCC_InputManager.OnGearShiftUp += InputGearUp;
        RCC_InputManager.OnGearShiftDown += InputGearDown;
        RCC_InputManager.OnHandbrake += InputHandbrake;
        RCC_InputManager.OnTrailerDetach += InputDetach;
        RCC_InputManager.OnLowBeamHeadlights += InputLowBeam;
        RCC_InputManager.OnHighBeamHeadlights += InputHighBeam;
    }

    void OnDisable()
    {
        RCC_InputManager.OnStartStopEngine -= InputStartStop;
        RCC_InputManager.OnIndicatorLeft -= InputLeft;
        RCC_InputManager.OnIndicatorRight -= InputRight;
        RCC_InputManager.OnIndicatorHazard -= InputHazard;
        RCC_InputManager.OnGearShiftUp -= InputGearUp;
        RCC_InputManager.OnGearShiftDown -= InputGearDown;
        RCC_InputManager.OnHandbrake -= InputHandbrake;
        RCC_InputManager.OnTrailerDetach -= InputDetach;
        RCC_InputManager.OnLowBeamHeadlights -= InputLowBeam;
        RCC_InputManager.OnHighBeamHeadlights -= InputHighBeam;
    }

    bool IsPlayer => !externalController && RCC_SceneManager.Instance.activePlayerVehicle == this;
    void InputStartStop() { if (!IsPlayer) return; if (engineRunning) KillEngine(); else StartEngine(); }
    void InputLeft() { if (IsPlayer) Signal(indicatorsOn = indicatorsOn == IndicatorsOn.Left ? IndicatorsOn.Off : IndicatorsOn.Left); }
    void InputRight() { if (IsPlayer) Signal(indicatorsOn = indicatorsOn == IndicatorsOn.Right ? IndicatorsOn.Off : IndicatorsOn.Right); }
    /// <summary>Project addition: the player's indicator keys reach the game's indicator handlers, as its on-screen stalk does.</summary>
    void Signal(IndicatorsOn on) { if (!game) return; if (on == IndicatorsOn.Left) game.leftIndicate(); else if (on == IndicatorsOn.Right) game.rightIndicate(); else game.cancelSignal(); }
    void InputHazard() { if (IsPlayer) indicatorsOn = indicatorsOn == IndicatorsOn.All ? IndicatorsOn.Off : IndicatorsOn.All; }
    void InputGearUp() { if (IsPlayer && !automaticGear && (NGear || direction <= 0 || currentGear < gears.Length - 1)) RequestManualGear(NGear || direction <= 0 ? 0 : currentGear + 1); }
    void InputGearDown() { if (IsPlayer && !automaticGear && !NGear && direction > 0 && currentGear > 0) RequestManualGear(currentGear - 1); }
    void InputHandbrake() { if (!IsPlayer) return; pbrakeon = !pbrakeon; handbrakeInput = pbrakeon ? 1f : 0f; }
    void InputDetach() { if (IsPlayer) DetachTrailer(); }
    void InputLowBeam() { if (IsPlayer) lowBeamHeadLightsOn = !lowBeamHeadLightsOn; }
    void InputHighBeam() { if (IsPlayer) highBeamHeadLightsOn = !highBeamHeadLightsOn; }

    /// <summary>Project addition: the player's car hands what it hits to the game's judges, the vehicle judge first (its
    /// cool-off then mutes collided's general notice, so a car hit gives one notice). A pole carrying poleHit judges
    /// the hit itself.</summary>
    void OnCollisionEnter(Collision collision)
    {
        if (!IsPlayer || !game || collision.gameObject.GetComponent<poleHit>()) return;
        game.collidedPoleCheck(collision.gameObject);
        game.collided(collision.gameObject);
    }

    public void StartEngine()
    {
        if (useFuelConsumption && fuelTank <= 0f) return;
        engineRunning = true; isStalled = false; stallTimer = 0f;
        engineRPM = Mathf.Max(engineRPM, minEngineRPM);
    }
    public void KillEngine() => engineRunning = false;
    /// <summary>No damage is modelled, so there is nothing to repair.</summary>
    public void Repair() { }
    public void TurnOffHazardLights() { if (indicatorsOn == IndicatorsOn.All) indicatorsOn = IndicatorsOn.Off; }
    public void DetachTrailer() { if (attachedTrailer) attachedTrailer.DetachTrailer(); attachedTrailer = null; }

    /// <summary>Immediate change: -2 neutral, -1 reverse, 0.. forward gear (0 = first). Cancels a pending ChangeGear.</summary>
    public void ShiftGear(int gear) { gearRequest++; changingGear = false; ApplyGear(gear); }

    /// <summary>Gear lever request: -2 neutral (immediate), -1 reverse, 0.. forward gear, applied after gearShiftingDelay.</summary>
    public void RequestManualGear(int gear)
    {
        if (gear <= -2) { ShiftGear(gear); return; }
        NGear = false;
        StartCoroutine(ChangeGear(gear));
    }

    /// <summary>Started by name from the scripts: -1 = reverse, 0.. = forward gear. changingGear is set while it waits.</summary>
    public IEnumerator ChangeGear(int gear)
    {
        int token = ++gearRequest;
        changingGear = true;
        yield return new WaitForSeconds(gearShiftingDelay);
        if (token != gearRequest) yield break;
        ApplyGear(gear);
        changingGear = false;
    }

    void ApplyGear(int gear)
    {
        if (gear <= -2) { NGear = true; direction = 0; currentGear = 0; }
        else if (gear == -1) { currentGear = 0; direction = -1; }
        else { currentGear = Mathf.Clamp(gear, 0, gears.Length - 1); direction = 1; }
    }

    static float Smooth(float cur, float target, float time, float dt) => time <= 0f ? target : Mathf.MoveTowards(cur, target, dt / time);

    void ReadInputs(float dt)
    {
        var inp = RCC_InputManager.Instance.inputs;
        if (inp == null) return;
        throttleInput = Smooth(throttleInput, Mathf.Clamp01(inp.throttleInput), keyboardThrottleSmoothing, dt);
        brakeInput = Smooth(brakeInput, Mathf.Clamp01(inp.brakeInput), keyboardBrakeSmoothing, dt);
        steerInput = Mathf.Clamp(inp.steerInput, -1f, 1f);
        if (!UseAutomaticClutch && !automaticGear) clutchInput = Mathf.Clamp01(inp.clutchInput);
    }

    float WheelRadius()
    {
        var w = GetComponentInChildren<RCC_WheelCollider>();
        var wc = w ? w.wheelCollider : null;
        return wc ? Mathf.Max(wc.radius, 0.05f) : 0.34f;
    }

    float WheelBase()
    {
        float lo = float.MaxValue, hi = float.MinValue;
        foreach (var w in GetComponentsInChildren<RCC_WheelCollider>())
        {
            float along = Vector3.Dot(w.transform.position - transform.position, transform.forward);
            lo = Mathf.Min(lo, along); hi = Mathf.Max(hi, along);
        }
        return hi - lo > 0.5f ? hi - lo : 2.6f;
    }

    void FixedUpdate()
    {
        var rb = Rigid;
        float dt = Time.fixedDeltaTime;
        if (gears == null || gears.Length == 0) InitGears();
        if (IsPlayer) ReadInputs(dt);
        appliedBrake = brakeInput > 0.1f;

        Transform t = transform;
        Vector3 fwd = t.forward, v = rb.linearVelocity;
        float vf = Vector3.Dot(v, fwd), r = WheelRadius(), m = Mathf.Max(rb.mass, 1f);
        bool inGear = !NGear && direction != 0;
        float ratio = inGear ? gears[direction < 0 ? 0 : Mathf.Clamp(currentGear, 0, gears.Length - 1)].maxRatio * finalRatio : 0f;
        float drivelineRPM = Mathf.Abs(vf) / (2f * Mathf.PI * r) * 60f * ratio;

        bool autoClutch = UseAutomaticClutch || automaticGear;
        if (autoClutch)
        {
            float target = 1f;
            if (inGear && !changingGear && engineRunning)
                target = drivelineRPM >= minEngineRPM ? 0f : throttleInput > 0.05f ? 1f - Mathf.Lerp(0.3f, 0.75f, throttleInput) : 1f;
            clutchInput = Mathf.MoveTowards(clutchInput, target, dt * 4f);
        }
        float c = inGear && !changingGear ? 1f - Mathf.Clamp01(clutchInput) : 0f;

        // Engine speed: free revving follows the throttle, an engaged clutch ties it to the wheels.
        float free = Mathf.Lerp(minEngineRPM, maxEngineRPM, changingGear && autoClutch ? 0f : throttleInput);
        float rpmTarget = engineRunning ? Mathf.Lerp(Mathf.Lerp(free, drivelineRPM, c), free, spin) : 0f;
        engineRPM = Mathf.Clamp(Mathf.Lerp(engineRPM, rpmTarget, dt * 8f), 0f, maxEngineRPM);
        tractionRPM = spin > 0f ? Mathf.Max(drivelineRPM, engineRPM) : drivelineRPM;

        // Stall: clutch mostly up in gear while the wheels turn the engine far below idle for too long.
        if (engineRunning && CanStall && !autoClutch && inGear && c > 0.8f && drivelineRPM < minEngineRPM * 0.4f)
        {
            stallTimer += dt;
            if (stallTimer > 0.25f + throttleInput * 0.75f) { KillEngine(); isStalled = true; }
        }
        else stallTimer = 0f;

        // Drive: idle governor below idle speed, rev limiter and top speed cut the throttle.
        float throttle = engineRunning ? Mathf.Max(throttleInput, engineRPM < minEngineRPM ? 0.25f : 0f) : 0f;
        if (engineRPM >= maxEngineRPM * 0.99f || speed >= maxspeed) throttle = 0f;
        float torque = maxEngineTorque * (engineTorqueCurve != null && engineTorqueCurve.length > 0 ? engineTorqueCurve.Evaluate(engineRPM / maxEngineRPM) : 1f);
        float accel = throttle * torque * ratio * c * Mathf.Sign(direction) / r / m;
        spin = Mathf.Abs(accel) > maxTraction ? 1f - maxTraction / Mathf.Abs(accel) : 0f; // share of torque the tyres cannot take
        accel = Mathf.Clamp(accel, -maxTraction, maxTraction);
        if (rb.useGravity) accel += Physics.gravity.y * fwd.y;
        vf += accel * dt;

        // Brakes and resistance slow the car toward rest, never past it.
        float hb = Mathf.Max(handbrakeInput, pbrakeon ? 1f : 0f);
        float engineBrake = throttleInput <= 0f ? c * 0.1f * maxEngineTorque * ratio / r / m * Mathf.Clamp01(drivelineRPM / maxEngineRPM) : 0f;
        float decel = brakeInput * brakeTorque * 2f / (r * m) + hb * handbrakeDeceleration + 0.15f + 0.0004f * vf * vf + engineBrake;
        vf = Mathf.MoveTowards(vf, 0f, decel * dt);

        speed = Mathf.Abs(vf) * 3.6f;
        float steer = steerInput * maxSteerAngle * Mathf.Lerp(1f, 0.3f, speed * steeringSensitivityFactor / 120f);
        float yawLimit = maxLateralAcceleration / Mathf.Max(Mathf.Abs(vf), 0.1f);
        rb.linearVelocity = new Vector3(fwd.x * vf, v.y, fwd.z * vf);
        rb.angularVelocity = t.up * Mathf.Clamp(vf * Mathf.Tan(steer * Mathf.Deg2Rad) / WheelBase(), -yawLimit, yawLimit);

        if (useFuelConsumption && engineRunning)
        {
            fuelTank = Mathf.Max(0f, fuelTank - fuelConsumptionRate * engineRPM / 1000f * dt);
            if (fuelTank <= 0f) KillEngine();
        }

        if (automaticGear && engineRunning && !NGear && direction == 1 && !changingGear)
        {
            if (drivelineRPM >= gearShiftUpRPM && currentGear < gears.Length - 1 && throttleInput > 0.05f) StartCoroutine(ChangeGear(currentGear + 1));
            else if (drivelineRPM <= gearShiftDownRPM && currentGear > 0) StartCoroutine(ChangeGear(currentGear - 1));
        }
    }
}
