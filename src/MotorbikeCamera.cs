/*
 * Drives a camera that trails a target transform in LateUpdate, after the bike has moved, and
 * switches between an orbiting follow view and two side views fixed to the bike. Start checks both
 * references, caches the camera and the target's Rigidbody, subscribes to the vehicle's collision
 * event and starts AutoFocus, which a second later sizes the follow distance and height from the
 * bike's renderer bounds. Each frame the field of view eases toward a speed-based value, and a
 * collision jolt stored as Euler angles decays toward zero, before the active state places the
 * camera. Look and reset events from the input manager and the bike reset event are wired in
 * OnEnable and unwired in OnDisable.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A polished, dynamic chase camera for motorbikes, inspired by the quality of RCC_Camera.
/// Includes cinematic effects, dynamic FOV, collision handling, and blind spot views.
/// </summary>
[RequireComponent(typeof(Camera))]
public class MotorbikeCamera : MonoBehaviour
{
    /// <summary>
    /// Following is the default value; a look event switches to a side view while its button is
    /// held and back when it is released.
    /// </summary>
    private enum CameraState { Following, LookingLeft, LookingRight }

    #region Inspector Fields

    [Header("Target & Vehicle")]
    [Tooltip("The main transform the camera will follow (usually the root of the bike).")]
    [SerializeField] private Transform target;
    [Tooltip("The MotorcycleController script for accessing speed and lean data.")]
    [SerializeField] private MotorcycleController vehicle;

    [Header("Positioning")]
    [Tooltip("Base distance from the bike.")]
    [SerializeField] private float distance = 5f;
    [Tooltip("Base height from the bike.")]
    [SerializeField] private float height = 2f;
    [Tooltip("How quickly the camera catches up to the bike's position. Higher is faster.")]
    [SerializeField] private float positionDamping = 8f;

    [Header("Rotation & Look")]
    [Tooltip("How quickly the camera rotates to match the bike's orientation.")]
    [SerializeField] private float rotationDamping = 6f;
    [Tooltip("Mouse/controller look sensitivity.")]
    [SerializeField] private float lookSensitivity = 1f;
    [Tooltip("Clamps the vertical look angle.")]
    [SerializeField] private Vector2 verticalLookMinMax = new Vector2(-20f, 80f);

    [Header("Dynamic Effects (from RCC_Camera)")]
    [Tooltip("How much the camera tilts side-to-side when turning.")]
    [Range(0f, 25f)]
    public float TPSTiltMaximum = 15f;
    [Tooltip("Multiplier for the camera tilt effect.")]
    [Range(0f, 10f)]
    public float TPSTiltMultiplier = 2f;
    [Tooltip("How much the camera pulls back on acceleration.")]
    [SerializeField] private float accelerationEffect = 0.05f;

    [Header("Field of View (FOV)")]
    [SerializeField] private float minFOV = 60f;
    [SerializeField] private float maxFOV = 75f;
    [SerializeField] private float speedForMaxFOV = 100f;

    [Header("Blind Spot Look")]
    [SerializeField] private Vector3 leftBlindSpotOffset = new Vector3(-1.5f, 1.2f, 0.5f);
    [SerializeField] private Vector3 rightBlindSpotOffset = new Vector3(1.5f, 1.2f, 0.5f);
    [SerializeField] private float blindSpotTransitionSpeed = 8f;

    [Header("Collision")]
    [SerializeField] private LayerMask collisionLayers = -1;
    [SerializeField] private float collisionPadding = 0.3f;
    [Tooltip("How strongly the camera jolts on impact.")]
    [SerializeField] private float collisionImpactFactor = 5f;
    /// <summary>
    /// Pitch, yaw and roll in degrees that impacts push away from zero and that LateUpdate eases
    /// back; it is applied on top of the follow rotation.
    /// </summary>
    private Vector3 collisionDisplacement = Vector3.zero;
    #endregion

    #region Private Variables
    private Camera cam;
    private Rigidbody targetRigidbody;
    private CameraState currentState;
    private float lookX, lookY;
    private float targetFOV;
    /// <summary>
    /// The lambdas are kept in fields so OnDisable removes the same delegate instances it added; a
    /// new lambda written there would not match, and the subscription would stay.
    /// </summary>
    private RCC_InputManager.BoolEvent lookBehindHandler;
    private RCC_InputManager.BoolEvent lookBackHandler;
    #endregion

    #region Unity Lifecycle

    void Start()
    {
        if (target == null || vehicle == null)
        {
            Debug.LogError("MotorbikeCamera needs a Target and a MotorcycleController reference!", this);
            // OnEnable has already run before Start, so the OnDisable caused by this line removes
            // those event subscriptions again, and LateUpdate stops.
            enabled = false;
            return;
        }

        cam = GetComponent<Camera>();
        targetRigidbody = target.GetComponent<Rigidbody>();
        targetFOV = minFOV;
        Vector3 angles = transform.eulerAngles;
        lookX = angles.y;
        lookY = angles.x;

        // Replaces the angles read above with a yaw offset of 0 and a pitch of 15 degrees.
        ResetCameraLook();
        if (vehicle != null)
        {
            vehicle.OnCollision += HandleCollision;
        }

        StartCoroutine(AutoFocus());
    }

    void OnEnable()
    {
        lookBehindHandler = (state) => HandleLookStateChange(CameraState.LookingLeft, state);
        lookBackHandler = (state) => HandleLookStateChange(CameraState.LookingRight, state);
        RCC_InputManager.OnLookBehind += lookBehindHandler;
        RCC_InputManager.OnLookBack += lookBackHandler;
        RCC_InputManager.OnResetCamera += ResetCameraLook;
        MotorcycleController.OnBikeReset += ResetCameraLook;
    }

    void OnDisable()
    {
        RCC_InputManager.OnLookBehind -= lookBehindHandler;
        RCC_InputManager.OnLookBack -= lookBackHandler;
        RCC_InputManager.OnResetCamera -= ResetCameraLook;
        MotorcycleController.OnBikeReset -= ResetCameraLook;
    }

    void OnDestroy()
    {
        if (vehicle != null)
        {
            vehicle.OnCollision -= HandleCollision;
        }
    }

    void LateUpdate()
    {
        if (target == null || vehicle == null) return;

        AdjustFOV();
        UpdateCollisionDisplacement();

        switch (currentState)
        {
            case CameraState.Following:
                HandleFollowingState();
                break;
            case CameraState.LookingLeft:
                HandleBlindSpotState(leftBlindSpotOffset);
                break;
            case CameraState.LookingRight:
                HandleBlindSpotState(rightBlindSpotOffset);
                break;
        }
    }
    #endregion

    #region State Logic

    private void HandleFollowingState()
    {
        float lookInputX = 0f;
        float lookInputY = 0f;

        if (RCC_InputManager.Instance != null)
        {
            lookInputX = RCC_InputManager.Instance.inputs.orbitX;
            lookInputY = RCC_InputManager.Instance.inputs.orbitY;
        }
        lookX += lookInputX * lookSensitivity;
        lookY -= lookInputY * lookSensitivity;
        // lookX is a yaw offset added to the bike's heading, and lookY is an absolute pitch kept
        // within verticalLookMinMax. Vertical input is subtracted, so pushing up lowers the pitch.
        lookY = Mathf.Clamp(lookY, verticalLookMinMax.x, verticalLookMinMax.y);

        var rotation = Quaternion.Euler(lookY, target.eulerAngles.y + lookX, 0);
        // The camera sits distance units back along the look direction, plus height straight up.
        // With yaw offset 0, pitch 15, distance 5 and height 2, it ends up about 4.8 behind and
        // 1.3 + 2 = 3.3 above the target.
        Vector3 desiredPosition = target.position - rotation * Vector3.forward * distance + Vector3.up * height;

        if (Physics.Raycast(target.position, (desiredPosition - target.position).normalized, out var hit, (desiredPosition - target.position).magnitude, collisionLayers, QueryTriggerInteraction.Ignore))
        {
            // Hits on the target or its children are ignored, so the bike's own colliders do not
            // pull the camera in. Any other hit moves the goal to the hit point, pushed out along
            // the surface normal by collisionPadding.
            if (!hit.transform.IsChildOf(target))
                desiredPosition = hit.point + hit.normal * collisionPadding;
        }

        // Closes deltaTime * positionDamping of the remaining gap each frame, about 13 percent at
        // 60 fps with damping 8. Lerp clamps this fraction at 1 on very long frames.
        transform.position = Vector3.Lerp(transform.position, desiredPosition, Time.deltaTime * positionDamping);

        Vector3 relativeVelocity = target.InverseTransformDirection(targetRigidbody.linearVelocity);
        // Roll comes from sideways speed in the bike's local frame. With the defaults, 10 units
        // per second sideways gives 15 * (1 * 10 / 50) * 2 = 6 degrees.
        float tiltAngle = TPSTiltMaximum * ((Mathf.Clamp(relativeVelocity.x, -1f, 1f) * Mathf.Abs(relativeVelocity.x)) / 50f) * TPSTiltMultiplier;

        Quaternion desiredRotation = Quaternion.LookRotation((target.position - transform.position).normalized);
        transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation * Quaternion.Euler(0, 0, tiltAngle), Time.deltaTime * rotationDamping);

        // This is applied after the Slerp, so the jolt is not damped this frame; the next Slerp
        // then starts from the jolted rotation.
        transform.rotation *= Quaternion.Euler(collisionDisplacement);
    }

    private void HandleBlindSpotState(Vector3 offset)
    {
        // The offset is in the bike's local space, so the side view follows the bike's heading and
        // lean. The obstacle raycast and the collision jolt are applied only in the follow state.
        Vector3 desiredPosition = target.TransformPoint(offset);
        Quaternion desiredRotation = Quaternion.LookRotation(target.position - desiredPosition);
        transform.position = Vector3.Lerp(transform.position, desiredPosition, Time.deltaTime * blindSpotTransitionSpeed);
        transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, Time.deltaTime * blindSpotTransitionSpeed);
    }
    #endregion

    #region Helper Methods

    private void AdjustFOV()
    {
        if (targetRigidbody == null) return;

        // For example, CurrentSpeed 50 with speedForMaxFOV 100 gives 0.5 and a target FOV of 67.5;
        // any speed above speedForMaxFOV stays at maxFOV.
        float speedFactor = Mathf.Clamp01(vehicle.CurrentSpeed / speedForMaxFOV);
        targetFOV = Mathf.Lerp(minFOV, maxFOV, speedFactor);

        // The fixed easing rate also recovers the FOV dip made by HandleCollision.
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, targetFOV, Time.deltaTime * 5f);
    }

    private void HandleCollision(Collision collision)
    {
        if (collision.relativeVelocity.magnitude < 5f) return;
        // Scaling by 1 - |dot(up, normal)| means a contact whose normal lies along the camera's up
        // axis has almost no effect, while a contact with a sideways normal passes the full
        // relative velocity.
        var impact = collision.relativeVelocity * (1f - Mathf.Abs(Vector3.Dot(transform.up, collision.GetContact(0).normal)));
        // Dividing by 10 / collisionImpactFactor is the same as multiplying by factor / 10, so the
        // default 5 halves the impact.
        var localImpact = transform.InverseTransformDirection(impact) / (10f / collisionImpactFactor);
        // Local forward impact becomes pitch, vertical impact becomes yaw and sideways impact
        // becomes roll, each doubled. For example, a scaled forward component of 4 adds -8 degrees
        // of pitch.
        collisionDisplacement -= new Vector3(localImpact.z * 2, localImpact.y * 2, localImpact.x * 2);
        // Narrows the view by the impact speed, by at most 15 degrees.
        cam.fieldOfView -= Mathf.Clamp(collision.relativeVelocity.magnitude, 0f, 15f);
    }

    private void UpdateCollisionDisplacement()
    {
        // Moves 5 * deltaTime of the way to zero each frame, about 8 percent at 60 fps.
        collisionDisplacement = Vector3.Lerp(collisionDisplacement, Vector3.zero, Time.deltaTime * 5f);
    }

    private void HandleLookStateChange(CameraState lookState, bool isPressed)
    {
        // Releasing either look button returns to Following, even if the other one is still held.
        currentState = isPressed ? lookState : CameraState.Following;
    }

    public void ResetCameraLook()
    {
        if (target == null) return;
        lookX = 0f;
        lookY = 15f;
        Debug.Log("Camera look has been reset by event (Bike Reset or 'X' key).");
    }

    public IEnumerator AutoFocus()
    {
        yield return new WaitForSeconds(1f);

        float maxSize = GetMaxBounds(target.gameObject);
        // For example, a half-diagonal of 1.5 gives distance 4.2 and height 1.125. The values set
        // here replace the inspector values.
        distance = Mathf.Clamp(maxSize * 2.8f, 4f, 10f);
        height = Mathf.Clamp(maxSize * 0.75f, 1f, 3f);

        Debug.Log($"Camera AutoFocus complete: Distance set to {distance}, Height set to {height}");
    }

    private float GetMaxBounds(GameObject obj)
    {
        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0) return 1f;

        Bounds bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }
        // Returns the half-diagonal of the merged world-space box. With no renderers it returns 1,
        // which the clamps turn into distance 4 and height 1.
        return bounds.extents.magnitude;
    }
    #endregion
}
