/*
 * Checks that the player finishes at a marked spot with the vehicle secured. While the player is
 * inside, within minDistanceThreshold of this object and facing spot's direction, it calls
 * applyPBrake once, and only if genNotices is disabled. It then sends testFeedback once the active
 * RCC vehicle has the parking brake on, the engine off and NGear set. Both one-shot flags are
 * cleared when the player leaves, so the check can run again on the next visit.
 */
using TrafficSimulation;
using UnityEngine;

public class reverseInStraight : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private float minDistanceThreshold = 0.5f;
    [SerializeField] private bool noticeDone;
    [SerializeField] private Transform spot;
    private bool done;
    private float squaredMinDistanceThreshold; // Precalculated

    private void Awake()
    {
        // Precalculate squared distance threshold
        squaredMinDistanceThreshold = minDistanceThreshold * minDistanceThreshold;
    }
    void OnTriggerStay(Collider col)
    {
        if (col.gameObject.CompareTag("Player") && !done)
        {
            // Squared distances are compared, so the default 0.5 threshold becomes 0.25 and the
            // player transform must be within half a unit of this object.
            if ((this.transform.position - gameManager.playerTransform.position).sqrMagnitude < squaredMinDistanceThreshold &&
                Vector3.Dot(gameManager.playerTransform.forward, spot.forward) > 0.9f)
            {
                if (!gameManager.genNotices.enabled && !noticeDone)
                {
                    gameManager.applyPBrake();
                    noticeDone = true;
                }

                // Every link in the chain is null-checked before the vehicle's state is read.
                if (RCC_Singleton<RCC_SceneManager>.Instance != null && RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle != null &&
                    RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.pbrakeon &&
                    !RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.engineRunning &&
                    RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.NGear)
                {
                    gameManager.testFeedback();
                    done = true;
                }

            }
        }
    }
    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.CompareTag("Player"))
        {
            done = false;
            noticeDone = false;
        }
    }
}
