using UnityEngine;

/// <summary>
/// One of the alley docking bays, told apart by parkingSpotID. The phase is static, so every
/// instance shares one progress value.
/// </summary>
public class alleyDocking : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private float minDistanceThreshold = 1f;
    [SerializeField] private int parkingSpotID;
    [SerializeField] private Transform spot;

    public static bool isReversedMission;
    /// <summary>
    /// 0 means not yet at the centre, 1 means centre done and waiting for a bay, 2 means docked.
    /// Being static, it stays set across scene loads until something resets it.
    /// </summary>
    public static int currentState;

    private float squaredMinDistanceThreshold;
    [SerializeField] private float dist;

    private void Awake()
    {
        // Cache the squared distance to avoid expensive square root calculations every frame
        squaredMinDistanceThreshold = minDistanceThreshold * minDistanceThreshold;
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.CompareTag("Player"))
        {
            gameManager.atTheSpot = false;
        }
    }

    private void OnTriggerStay(Collider col)
    {
        if (col.gameObject.CompareTag("Player"))
        {
            // Verify the player vehicle still exists in the scene before reading its transform
            if (gameManager.playerVeh == null) return;

            // Use the high-performance Unity Squared Magnitude method
            dist = (transform.position - gameManager.playerVeh.transform.position).sqrMagnitude;

            // Validate alignment
            float alignment = Vector3.Dot(gameManager.playerVeh.transform.forward, spot.forward);

            if (dist < squaredMinDistanceThreshold && alignment > 0.85f && gameManager.playerVeh != null)
            {
                if (!gameManager.atTheSpot)
                {
                    gameManager.atTheSpot = true;
                }

                // Optimized explicit boolean evaluations regardless of input device or control layout
                bool isHandbraking = gameManager.playerVeh.handbrakeInput == 1f;
                bool isNeutralGear = gameManager.playerVeh.NGear;

                // Phase 0: Settle vehicle at center alley marker
                if (currentState == 0 && parkingSpotID == 2)
                {
                    // Handbrake input must be exactly 1, so a partly applied analog handbrake does
                    // not count.
                    if (isHandbraking && isNeutralGear)
                    {
                        gameManager.AlleyCenterParkedText();
                        currentState = 1;
                        // The trigger is turned off after success so the same phase change cannot
                        // fire again while the car stays inside.
                        GetComponent<Collider>().enabled = false; // Disable only after success 
                        gameManager.arriveCD = 3f;
                    }
                }
                // Phase 1: Decide final destination based on mission type 
                else if (currentState == 1)
                {
                    // Normal Mission: Bottom bay dock
                    if (!isReversedMission && parkingSpotID == 3)
                    {
                        if (isHandbraking && isNeutralGear)
                        {
                            gameManager.readyTheEndTrigger();
                            currentState = 2;
                            gameManager.CompleteParking();
                            GetComponent<Collider>().enabled = false;
                            gameManager.arriveCD = 3f;
                        }
                    }
                    // Reversed Mission: Top bay dock
                    else if (isReversedMission && parkingSpotID == 1)
                    {
                        if (isHandbraking && isNeutralGear)
                        {
                            gameManager.readyTheEndTrigger();
                            currentState = 2;
                            gameManager.CompleteParking();
                            GetComponent<Collider>().enabled = false;
                            gameManager.arriveCD = 3f;
                        }
                    }
                }
            }
        }
    }
}
