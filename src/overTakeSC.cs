using UnityEngine;

/// <summary>
/// Sensor trigger around the player: hazards pause lane checks, animals allow the hooter, and a
/// same-direction AI ahead opens an overtake window.
/// </summary>
public class overTakeSC : MonoBehaviour
{
    // Game Manager
    [SerializeField]
    private GameManager gameManager;
    // Animals now inside the sensor, so closing an overtake window leaves their hooter permission.
    private int animalsInside;
    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "hazard")
        {
            gameManager.pauseLaneCheck = true;
        }
        if (col.gameObject.tag == "Animal")
        {
            gameManager.canHooter = true;
            animalsInside++;
        }

        // Overtaking Logic
        if (col.gameObject.tag == "AutonomousVehicle")
        {
            if (gameManager.laneTrans != null)
            {
                // Stored before the front check, but not while a window is open, so another AI
                // entering then does not replace the target.
                if (!gameManager.canOverTake)
                    gameManager.AIToOvertake = col.gameObject.transform;
                // Check if the AI vehicle is in a 'Front' position relative to the player
                if (IsAIInFrontPosition(col.gameObject.transform))
                {
                    // If all conditions are met, allow overtaking
                    if (!gameManager.canOverTake)
                    {
                        // Overtaking is never offered inside an intersection.
                        if (!gameManager.inIntersection)
                        {
                            gameManager.canOverTake = true;
                            gameManager.canHooter = true;
                            gameManager.canOverTakeImg.enabled = true; // Enable an image to indicate overtaking is allowed
                            // Attaches the AIotOBJ marker to the AI being overtaken.
                            AttachMarkerToOvertakeTarget();
                        }
                    }

                }

            }
        }
    }

    /// <summary>
    /// Checks if the target AI vehicle is in a 'Front' position relative to the player
    /// using a dot product method.
    /// </summary>
    /// <param name="aiTransform">The transform of the target AI vehicle.</param>
    /// <returns>True if the AI is in the front position (ahead of the player), false otherwise.</returns>
    bool IsAIInFrontPosition(Transform aiTransform)
    {
        // Ensure GameManager and Player Transform are valid.
        if (gameManager == null)
        {
            Debug.LogError("GameManager is not assigned in OvertakingLogic.");
            return false;
        }
        if (gameManager.playerTransform == null)
        {
            Debug.LogWarning("Player Transform not assigned in GameManager.");
            return false;
        }
        if (aiTransform == null)
        {
            Debug.LogWarning("AI Transform passed to IsAIInFrontPosition is null.");
            return false;
        }

        Vector3 directionToAI = aiTransform.position - gameManager.playerTransform.position; // Direction from Player to AI
        Vector3 playerForward = gameManager.playerTransform.forward; // Player's forward direction

        // Normalize the direction to AI for accurate dot product calculation
        directionToAI.Normalize();

        // Calculate the dot product
        float dotProduct = Vector3.Dot(playerForward, directionToAI);

        // Positive means the AI is generally in the forward hemisphere.
        if (dotProduct <= 0)
        {
            // A dot of exactly 0, AI directly beside the player, counts as not in front.
            return false; // AI is not in the forward hemisphere, so it's not in front.
        }

        // We need the AI's forward vector as well
        Vector3 aiForward = aiTransform.forward;

        // Calculate the dot product between the player's forward and the AI's forward.
        // A large positive value means the AI is facing generally in the same direction as the player.
        float aiForwardDotProduct = Vector3.Dot(aiForward, playerForward);

        // Only return true if the AI is facing roughly the *same* way as the player is facing
        // This filters out cars coming towards the player in the opposite lane.
        return aiForwardDotProduct > 0.7f;
    }
    /// <summary>
    /// Mirror of the front check: behind the player and heading the same way, same 0.7 threshold.
    /// </summary>
    bool IsAIBehindPlayer(Transform aiTransform)
    {
        // Ensure GameManager and Player Transform are valid.
        if (gameManager == null)
        {
            Debug.LogError("GameManager is not assigned in OvertakingLogic.");
            return false;
        }
        if (gameManager.playerTransform == null)
        {
            Debug.LogWarning("Player Transform not assigned in GameManager.");
            return false;
        }
        if (aiTransform == null)
        {
            Debug.LogWarning("AI Transform passed to IsAIBehindPlayer is null.");
            return false;
        }

        Vector3 directionToAI = aiTransform.position - gameManager.playerTransform.position; // Direction from Player to AI
        Vector3 playerForward = gameManager.playerTransform.forward; // Player's forward direction

        // Normalize the direction to AI
        directionToAI.Normalize();

        // Calculate the dot product
        float dotProduct = Vector3.Dot(playerForward, directionToAI);

        // Negative means the AI is generally in the backward hemisphere.
        if (dotProduct >= 0) // If dot product is 0 or positive, the AI is not in the backward hemisphere.
        {
            return false; // AI is not behind the player.
        }

        // We need the AI's forward vector as well
        Vector3 aiForward = aiTransform.forward;

        // Calculate the dot product between the player's forward and the AI's forward.
        // A large positive value means the AI is facing generally in the same direction as the player (e.g., driving alongside or catching up).
        float aiForwardDotProduct = Vector3.Dot(aiForward, playerForward);

        // Only return true if the AI is facing roughly the *same* way as the player is facing
        // This ensures we are only checking for cars that are behind and driving in the same direction.
        return aiForwardDotProduct > 0.7f; // Use the same threshold as the 'front' check for consistency.
    }

    /// <summary>
    /// Leaving reverses the enter flags; an AI exit only matters while an overtake window is open.
    /// </summary>
    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "hazard")
        {
            gameManager.pauseLaneCheck = false;
        }
        if (col.gameObject.tag == "Animal")
        {
            gameManager.canHooter = false;
            animalsInside--;
        }
        if (col.gameObject.tag == "AutonomousVehicle")
        {
            // Only proceed if an overtake is currently possible (i.e., player was close) and the
            // AI leaving is the one being overtaken
            if (gameManager.canOverTake && col.gameObject.transform == gameManager.AIToOvertake)
            {
                // --- Check if the exiting AI was the one that was initially in Front Position ---
                // We use the transform of the AI stored during OnTriggerEnter
                if (gameManager.overTakeAttempted)
                {
                    // The AI leaving is the stored target.
                    if (IsAIBehindPlayer(gameManager.AIToOvertake))
                    {
                        // The AI that triggered the overtake window has now exited the collider AND is behind the player.

                        gameManager.canOverTake = false;
                        gameManager.canOverTakeImg.enabled = false;

                        // Overtake counts as done only when an attempt was made and the target
                        // ended behind the player.
                        gameManager.overtook = true;

                    }
                    else
                    {
                        // The AI exited the trigger but is NOT behind the player: just close the overtake window.
                        gameManager.canOverTake = false;
                        gameManager.canOverTakeImg.enabled = false;

                    }
                    // Cleared whatever the result so the next window starts with no attempt.
                    gameManager.overTakeAttempted = false;
                }
                else
                {
                    gameManager.canOverTake = false;
                    gameManager.canOverTakeImg.enabled = false;
                }
                // Keeps the hooter while an animal is still inside the trigger.
                gameManager.canHooter = animalsInside > 0;
            }
        }
    }

    void AttachMarkerToOvertakeTarget()
    {
        // Parenting makes the marker follow the AI; position and rotation are then snapped onto
        // it.
        gameManager.AIotOBJ.parent = gameManager.AIToOvertake;
        gameManager.AIotOBJ.position = gameManager.AIToOvertake.position;
        gameManager.AIotOBJ.rotation = gameManager.AIToOvertake.rotation;
        gameManager.AIotOBJ.gameObject.SetActive(true);
    }
}
