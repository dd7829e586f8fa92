/*
 * Decides whether the player has parked at this trigger's spot and writes the result to
 * gameManager.atTheSpot. While the player stays inside the trigger, the squared distance to the
 * spot is checked against a threshold chosen by gameManager.isHuge. A close enough player is
 * handed to HandlePlayerArrival, which may also require the player's facing to match the spot's.
 * Leaving the trigger clears the flag and sets gameManager.arriveCD to 3.
 */
using UnityEngine;

public class arrivedSC : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    /// <summary>
    /// Compared against the dot product of two unit forward vectors, so the default 0.98 allows a
    /// heading difference of about 11 degrees.
    /// </summary>
    [SerializeField] private float alignmentThreshold = 0.98f;
    [SerializeField] private bool isYardTestSidePark;
    [SerializeField] private float goodEnough = 1.2f;
    [SerializeField] private float goodEnoughHuge = 2.0f;
    [SerializeField] private float dist;
    private float squaredGoodEnoughThreshold;
    private float squaredGoodEnoughHugeThreshold;

    void Awake()
    {
        // Squared once here because distances are compared as sqrMagnitude, so the default 1.2
        // becomes 1.44 and 2.0 becomes 4.
        squaredGoodEnoughThreshold = goodEnough * goodEnough;
        squaredGoodEnoughHugeThreshold = goodEnoughHuge * goodEnoughHuge;
    }

    private void OnTriggerStay(Collider col)
    {
        if (col.CompareTag("Player") && !gameManager.gameEnded)
        {
            dist = (transform.position - gameManager.playerTransform.position).sqrMagnitude;
            float threshold = gameManager.isHuge ? squaredGoodEnoughHugeThreshold : squaredGoodEnoughThreshold;

            if (dist < threshold)
            {
                HandlePlayerArrival();
            }
            else if (gameManager.atTheSpot)
            {
                gameManager.atTheSpot = false;
            }
        }
    }

    private void HandlePlayerArrival()
    {
        bool isRotAligned = Vector3.Dot(gameManager.playerTransform.forward, transform.forward) > alignmentThreshold;
        
        if (isYardTestSidePark)
        {
            // For a side-park spot, alignment alone decides the result, whatever the mode.
            gameManager.atTheSpot = isRotAligned;
            return;
        }

        // Modes other than 1 and 2 leave atTheSpot unchanged, and in mode 2 clutch control skips
        // the alignment check.
        switch (gameManager.mode)
        {
            case 1:
                gameManager.atTheSpot = true;
                break;
                
            case 2:
                if (gameManager.clutchcontrol)
                {
                    gameManager.atTheSpot = true;
                }
                else
                {
                    gameManager.atTheSpot = isRotAligned;
                }
                break;
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Player") && gameManager.atTheSpot)
        {
            gameManager.atTheSpot = false;
            gameManager.arriveCD = 3.0f;
        }
    }
}
