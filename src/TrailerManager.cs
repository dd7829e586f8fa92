using UnityEngine;

/// <summary>
/// Scene singleton; a duplicate destroys its own GameObject, but that happens after Awake has
/// already run, so other components on it still start.
/// </summary>
public class TrailerManager : MonoBehaviour
{
    public static TrailerManager Instance { get; private set; }

    void Awake()
    {
        // Singleton pattern to make it accessible from anywhere
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Moves the trailer onto the target point's X/Z and rotation, keeping its current height.
    /// </summary>
    public void PositionAndActivateTrailer(GameObject trailerToPosition, Transform targetPoint)
    {
        if (trailerToPosition == null || targetPoint == null)
        {
            Debug.LogError("Trailer or Target Point is null. Cannot position the trailer.");
            return;
        }

        // Use the Rigidbody to move the trailer for accurate docking.
        Rigidbody trailerRb = trailerToPosition.GetComponent<Rigidbody>();
        if (trailerRb != null)
        {
            // Preserve the trailer's original Y-axis position (height) to keep it on the ground.
            Vector3 targetPosition = new Vector3(targetPoint.position.x, trailerToPosition.transform.position.y, targetPoint.position.z);
            
            // Set the Rigidbody's position and rotation
            trailerRb.position = targetPosition;
            // Velocities are cleared after the move so motion left over from before is not carried
            // into the new pose.
            trailerRb.rotation = targetPoint.rotation;

            // Reset velocity to prevent weird physics behavior from a previous reset
            trailerRb.linearVelocity = Vector3.zero;
            trailerRb.angularVelocity = Vector3.zero;
        }
        else
        {
            // Fallback for non-physics objects or prefabs without a Rigidbody
            Vector3 targetPosition = new Vector3(targetPoint.position.x, trailerToPosition.transform.position.y, targetPoint.position.z);
            trailerToPosition.transform.position = targetPosition;
            trailerToPosition.transform.rotation = targetPoint.rotation;
            Debug.LogWarning("Trailer '" + trailerToPosition.name + "' is missing a Rigidbody. Moving via Transform.");
        }

        // Ensure the trailer is visible and in the world
        trailerToPosition.SetActive(true);

        // Detach from any parent to ensure it's an independent object
        trailerToPosition.transform.parent = null;
    }
}
