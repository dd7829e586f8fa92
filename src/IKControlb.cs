using UnityEngine;

/// <summary>
/// Drives hand, foot and look-at IK goals. The hand targets are moved each IK pass so they follow
/// the wheel rim as it turns.
/// </summary>
[RequireComponent(typeof(Animator))]
public class IKControlb : MonoBehaviour
{
    protected Animator animator;

    [Header("MASTER SWITCH")]
    [Tooltip("Master switch to enable/disable all IK goals defined below.")]
    public bool ikActive = false;

    [Header("IK Goal Objects")]
    [Tooltip("Transform the character should look at. Assign null if not used.")]
    public Transform lookObj = null;
    [Tooltip("IK Target for the Right Hand. This should be an empty object parented to the steering wheel.")]
    public Transform rightHandObj = null;
    [Tooltip("IK Target for the Left Hand. This should be an empty object parented to the steering wheel.")]
    public Transform leftHandObj = null;
    [Tooltip("IK Target for the Right Foot (e.g., accelerator pedal). Assign null if not used.")]
    public Transform rightFootObj = null;
    [Tooltip("IK Target for the Left Foot (e.g., clutch or footrest). Assign null if not used.")]
    public Transform leftFootObj = null;

    [Header("K53 Steering Simulation")]
    [Tooltip("A reference to the steering wheel Transform. The script reads its rotation.")]
    public Transform steeringWheel;
    [Tooltip("The radius of the steering wheel in local units (distance from center to rim).")]
    public float wheelRadius = 0.25f;
    [Tooltip("The maximum angle the steering wheel can turn in one direction.")]
    public float maxSteeringAngle = 450f; // Many steering wheels allow more than 360 degrees of rotation (wrapping around)
    [Tooltip("Neutral position for the left hand on the wheel in degrees (e.g., 150 for 10 o'clock).")]
    public float leftHandNeutralAngle = 150f;
    [Tooltip("Neutral position for the right hand on the wheel in degrees (e.g., 30 for 2 o'clock).")]
    public float rightHandNeutralAngle = 30f;
    [Tooltip("How far the hands slide up/down from their neutral point during the push-pull action.")]
    public float handSlideAngle = 90f;

    [Header("IK Goal Weights (Fine-tuning)")]
    [Range(0, 1)]
    public float lookAtWeight = 1.0f;
    [Range(0, 1)]
    public float leftHandPosWeight = 1.0f, leftHandRotWeight = 1.0f;
    [Range(0, 1)]
    public float rightHandPosWeight = 1.0f, rightHandRotWeight = 1.0f;
    [Range(0, 1)]
    public float leftFootPosWeight = 1.0f, leftFootRotWeight = 1.0f;
    [Range(0, 1)]
    public float rightFootPosWeight = 1.0f, rightFootRotWeight = 1.0f;

    // This is the accumulated rotation of the wheel, allowing us to track more than 360 degrees.
    private float totalSteeringRotation = 0f;
    // The wheel's rotation in the previous frame.
    private float lastSteeringAngle = 0f;

    void Start()
    {
        animator = GetComponent<Animator>();
        // GetComponent is used in Start, so IK callbacks before Start find animator null and
        // return at the guard below.
        if (animator == null)
        {
            Debug.LogError("IKControl requires an Animator component on the same GameObject.", this);
            this.enabled = false;
            return;
        }

        // Seeds the previous angle so the first delta measures from the start pose rather than
        // from 0, which would add a spurious turn.
        if (steeringWheel != null)
        {
            // Initialize the last angle
            lastSteeringAngle = steeringWheel.localEulerAngles.z;
        }
    }

    // This callback is called by Unity after the Animator has been updated.
    void OnAnimatorIK(int layerIndex)
    {
        // Guards against OnAnimatorIK running before Start has assigned the animator.
        if (!animator) return;

        // Check if the IK system is turned on.
        if (!ikActive)
        {
            // If IK is off, ensure all weights are set to 0 and exit.
            SetAllIKWeights(0f);
            // Zero weights are set each pass while off, so the animation alone poses the body.
            return;
        }

        // --- 1. UPDATE DYNAMIC HAND TARGETS ---
        // This is the core of the K53 simulation. We calculate the current position
        // of the hand IK targets based on how much the wheel has rotated.
        UpdateSteeringHandTargets();

        // --- 2. APPLY IK ---
        // Apply the LookAt IK
        ApplyLookAtIK();

        // Apply IK for the limbs by passing the target Transforms to the animator methods.
        ApplyLimbIK(AvatarIKGoal.RightHand, rightHandObj, rightHandPosWeight, rightHandRotWeight);
        // The hands read their targets after UpdateSteeringHandTargets has moved them in this same
        // pass.
        ApplyLimbIK(AvatarIKGoal.LeftHand, leftHandObj, leftHandPosWeight, leftHandRotWeight);
        ApplyLimbIK(AvatarIKGoal.RightFoot, rightFootObj, rightFootPosWeight, rightFootRotWeight);
        ApplyLimbIK(AvatarIKGoal.LeftFoot, leftFootObj, leftFootPosWeight, leftFootRotWeight);
    }

    /// <summary>
    /// Calculates the new world positions and rotations for the hand IK targets to simulate K53 steering.
    /// </summary>
    void UpdateSteeringHandTargets()
    {
        // The hands then keep their last placed targets, or their scene positions if never placed.
        // Also prevents the divide by maxSteeringAngle on this path, although zero would still
        // give NaN further on.
        if (steeringWheel == null || rightHandObj == null || leftHandObj == null)
        {
            return;
        }

        // Calculate how much the wheel has turned since the last frame.
        float currentSteeringAngle = steeringWheel.localEulerAngles.z;
        // Mathf.DeltaAngle returns the shortest signed difference in -180..180, so the wrap of
        // localEulerAngles from 359 to 0 counts as +1 rather than -359. A turn of more than 180
        // degrees in one frame would be read as the opposite direction.
        float deltaAngle = Mathf.DeltaAngle(lastSteeringAngle, currentSteeringAngle);
        
        // Add the change to our total rotation.
        totalSteeringRotation += deltaAngle;
        // Must be stored every frame, even when the clamp below applies, or the next delta would
        // count the same turn again.
        lastSteeringAngle = currentSteeringAngle;

        // Clamp the total rotation to our max steering angle (e.g., 450 degrees).
        totalSteeringRotation = Mathf.Clamp(totalSteeringRotation, -maxSteeringAngle, maxSteeringAngle);

        // The "pushing" and "pulling" motion is calculated using a Sine wave.
        // This creates the smooth, oscillating movement where the total rotation corresponds to a smooth
        // push-pull cycle. The sine wave makes the rotation value oscillate between -1 and 1.
        float oscillation = Mathf.Sin((totalSteeringRotation / maxSteeringAngle) * Mathf.PI);

        // This value determines how much the hands slide on the wheel at any given moment.
        float currentSlideAngle = oscillation * handSlideAngle;

        // Calculate the target angles on the wheel's rim for each hand.
        // As the wheel turns left (oscillation becomes negative), one hand pulls down and the other pushes up, and vice-versa.
        // The slide angle is subtracted from one hand's neutral position and added to the other.
        float targetAngleForLeftHand = leftHandNeutralAngle - currentSlideAngle;
        // The signs are opposite, so the hands slide against each other. With a 90 degree slide at
        // full oscillation, the left target moves from 150 to 60 and the right from 30 to 120.
        float targetAngleForRightHand = rightHandNeutralAngle + currentSlideAngle;

        // --- Update Left Hand IK Target ---
        Vector3 leftHandWheelPos = GetPositionOnWheelRim(targetAngleForLeftHand);
        // Convert the local position on the wheel to a world position so the IK target moves with the wheel.
        leftHandObj.position = steeringWheel.TransformPoint(leftHandWheelPos);
        // The hand's rotation should typically face the wheel's center. This can be adjusted based on your model's rig.
        leftHandObj.rotation = steeringWheel.rotation * Quaternion.Euler(0, 0, targetAngleForLeftHand + 90);

        // --- Update Right Hand IK Target ---
        Vector3 rightHandWheelPos = GetPositionOnWheelRim(targetAngleForRightHand);
        // Convert the local position to a world position.
        rightHandObj.position = steeringWheel.TransformPoint(rightHandWheelPos);
        // The hand's rotation should typically face the wheel's center.
        rightHandObj.rotation = steeringWheel.rotation * Quaternion.Euler(0, 0, targetAngleForRightHand + 90);
    }

    /// <summary>
    /// Calculates a position vector on the circumference (rim) of the steering wheel.
    /// </summary>
    /// <param name="angleInDegrees">The angle on the wheel's face, in degrees.</param>
    /// <returns>A local Vector3 position on the wheel's rim.</returns>
    Vector3 GetPositionOnWheelRim(float angleInDegrees)
    {
        // Convert angle to radians for trigonometric functions.
        float angleInRadians = angleInDegrees * Mathf.Deg2Rad;

        // Use trigonometry to find the X and Y coordinates on a circle with the calculated wheelRadius.
        // We are working in the wheel's local 2D plane (X, Y), where Z is 0.
        float x = wheelRadius * Mathf.Cos(angleInRadians);
        // Angle 0 lies on the wheel's local +X axis, and angles increase toward +Y.
        float y = wheelRadius * Mathf.Sin(angleInRadians);
        
        // Z is 0, so the point lies in the wheel's local XY plane. Its radius is scaled by the
        // wheel transform when converted to world space.
        return new Vector3(x, y, 0);
    }

    void ApplyLookAtIK()
    {
        if (lookObj != null)
        {
            animator.SetLookAtWeight(lookAtWeight);
            animator.SetLookAtPosition(lookObj.position);
        }
        else
        {
            animator.SetLookAtWeight(0f);
        }
    }

    /// <summary>
    /// Applies IK to a specific limb using direct Transform targeting.
    /// </summary>
    void ApplyLimbIK(AvatarIKGoal goal, Transform target, float posWeight, float rotWeight)
    {
        if (target != null)
        {
            // Weights are set with the position and rotation on every call, because Animator IK
            // goals do not carry over between passes.
            animator.SetIKPositionWeight(goal, posWeight);
            animator.SetIKRotationWeight(goal, rotWeight);
            animator.SetIKPosition(goal, target.position);
            animator.SetIKRotation(goal, target.rotation);
        }
        else
        {
            // A missing target is released with zero weights rather than held at a stale position.
            animator.SetIKPositionWeight(goal, 0f);
            animator.SetIKRotationWeight(goal, 0f);
        }
    }
    
    /// <summary>
    /// Takes one weight for all goals and for look-at. The caller uses 0 to switch IK off.
    /// </summary>
    void SetAllIKWeights(float weight)
    {
        animator.SetLookAtWeight(weight);
        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, weight);
        animator.SetIKRotationWeight(AvatarIKGoal.RightHand, weight);
        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, weight);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, weight);
        animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, weight);
        animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, weight);
        animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, weight);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, weight);
    }
}
