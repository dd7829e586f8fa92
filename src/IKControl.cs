using UnityEngine;

// Note: This script assumes you are using Unity's Animator component and its "Avatar" IK system.
[RequireComponent(typeof(Animator))]
public class IKControl : MonoBehaviour
{
    protected Animator animator;

    [Header("IK Activation")]
    [Tooltip("Master switch to enable/disable all IK goals defined below.")]
    public bool ikActive = false;

    [Header("IK Goal Objects")]
    [Tooltip("Transform the character should look at. Assign null if not used.")]
    public Transform lookObj = null;

    [Tooltip("IK Target for the Right Hand. For steering, assign the target object parented TO the steering wheel.")]
    public Transform rightHandObj = null;
    [Tooltip("IK Target for the Left Hand. For steering, assign the target object parented TO the steering wheel.")]
    public Transform leftHandObj = null;

    [Tooltip("IK Target for the Right Foot. Assign null if not used.")]
    public Transform rightFootObj = null;
    [Tooltip("IK Target for the Left Foot. Assign null if not used.")]
    public Transform leftFootObj = null;

    // Weights for fine-tuning (0: none, 1: full IK)
    [Header("IK Weights (Optional Fine-tuning)")]
    [Range(0f, 1f)] public float lookAtWeight = 1f;
    /// <summary>
    /// Range limits these weights only in the Inspector. Values set from script are not clamped.
    /// </summary>
    [Range(0f, 1f)] public float leftHandPosWeight = 1f;
    [Range(0f, 1f)] public float leftHandRotWeight = 1f;
    [Range(0f, 1f)] public float rightHandPosWeight = 1f;
    [Range(0f, 1f)] public float rightHandRotWeight = 1f;
    [Range(0f, 1f)] public float leftFootPosWeight = 1f;
    [Range(0f, 1f)] public float leftFootRotWeight = 1f;
    [Range(0f, 1f)] public float rightFootPosWeight = 1f;
    [Range(0f, 1f)] public float rightFootRotWeight = 1f;

    void Start()
    {
        animator = GetComponent<Animator>();
        // RequireComponent normally guarantees the Animator, but the script still disables itself
        // rather than failing on every IK pass.
        if (animator == null)
        {
            Debug.LogError("IKControl requires an Animator component on the same GameObject.", this);
            enabled = false; // Disable the script if Animator is missing
        }
    }

    /// <summary>
    /// Callback function that is called by Unity during the IK pass of the animation system.
    /// </summary>
    /// <param name="layerIndex">The index of the animation layer for which IK is being evaluated.</param>
    void OnAnimatorIK(int layerIndex)
    {
        if (animator == null) return;

        // Set IK active state based on master switch
        if (!ikActive)
        {
            // Clear weights if IK is globally disabled
            animator.SetLookAtWeight(0f);
            // Every goal is zeroed explicitly so that turning ikActive off releases all limbs,
            // whatever weights earlier passes set.
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0f);
            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0f);
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0f);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 0f);
            animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 0f);
            animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 0f);
            animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 0f);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 0f);
            return;
        }

        // A. Look At
        if (lookObj != null)
        {
            // Setting the weight tells Unity how much to activate the IK.
            animator.SetLookAtWeight(lookAtWeight);
            // Setting the position tells the Animator what point to turn its head towards.
            animator.SetLookAtPosition(lookObj.position);
        }
        else
        {
            // A missing target gets zero weight, so the head does not keep aiming at an old
            // position.
            animator.SetLookAtWeight(0f);
        }

        // B. Right Hand
        if (rightHandObj != null)
        {
            // 1. Set Weights
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, rightHandPosWeight);
            // Position and rotation are weighted separately. For example, 1 and 0 pins the hand to
            // the target but keeps the animated hand rotation.
            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, rightHandRotWeight);

            // 2. Set Target Position and Rotation (World Space)
            // Uses the world position and rotation of the target object (which should be a child of the steering wheel)
            animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandObj.position);
            animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandObj.rotation);
        }
        else
        {
            // Without a target, the hand falls back fully to the animated pose.
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0f);
            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0f);
        }

        // C. Left Hand
        if (leftHandObj != null)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftHandPosWeight);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, leftHandRotWeight);
            animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandObj.position);
            animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandObj.rotation);
        }
        else
        {
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0f);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 0f);
        }

        // D. Right Foot
        if (rightFootObj != null)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, rightFootPosWeight);
            animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, rightFootRotWeight);
            animator.SetIKPosition(AvatarIKGoal.RightFoot, rightFootObj.position);
            animator.SetIKRotation(AvatarIKGoal.RightFoot, rightFootObj.rotation);
        }
        else
        {
            animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 0f);
            animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 0f);
        }

        // E. Left Foot
        if (leftFootObj != null)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, leftFootPosWeight);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, leftFootRotWeight);
            animator.SetIKPosition(AvatarIKGoal.LeftFoot, leftFootObj.position);
            animator.SetIKRotation(AvatarIKGoal.LeftFoot, leftFootObj.rotation);
        }
        else
        {
            animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 0f);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 0f);
        }
    }
}
