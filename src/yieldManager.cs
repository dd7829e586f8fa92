/*
 * Tracks who reached a yield zone first. Autonomous vehicles and Animal-tagged pedestrians set
 * presence flags, which yieldScript triggers can also set. The player gets gotInFirst only when
 * entering while neither kind is present. While the player stays, the zone sets GameManager's
 * stop-zone state and accuses stopping with no traffic at most once per visit. checkIfYieded
 * accuses a yield fault when traffic is present and the player was not first.
 */
using UnityEngine;

public class yieldManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private GameManager gameManager;
    [SerializeField] private YieldcrossTrigger yieldcrossTrigger;

    [Header("Status")]
    public bool AIhere;
    public bool AIPedhere;
    public bool gotInFirst;
    /// <summary>
    /// Limits AccuseStopNoTraffic to one call per player visit; it is cleared in ResetPlayerState.
    /// </summary>
    private bool _accusedStopNoTraffic;

    void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("AutonomousVehicle"))
        {
            AIhere = true;

            TrafficSimulation.VehicleAI ai = col.GetComponent<TrafficSimulation.VehicleAI>();
            // Autonomous vehicles inside are given this transform as their stop point until they
            // leave.
            if (ai != null)
                ai.SetStopSignTarget(this.transform);
        }

        if (col.CompareTag("Animal"))
            AIPedhere = true;

        if (col.CompareTag("Player") && !AIhere && !AIPedhere && !gotInFirst)
            gotInFirst = true;
    }

    void OnTriggerStay(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            yieldcrossTrigger.playerWasHere = true;

            // yieldChecked is cleared only at the start of a visit, so GameManager's yield check
            // can run again for this zone but not every frame.
            if (!gameManager.inStopZone)
            {
                gameManager.inStopZone = true;
                gameManager.yieldChecked = false;
            }

            // "Stop with No Traffic" check — runs whenever player got in first
            // and has stopped in the yield zone
            if (gotInFirst && !_accusedStopNoTraffic && gameManager.stopped)
            {
                gameManager.AccuseStopNoTraffic();
                _accusedStopNoTraffic = true;
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("AutonomousVehicle"))
        {
            AIhere = false;

            TrafficSimulation.VehicleAI ai = col.GetComponent<TrafficSimulation.VehicleAI>();
            if (ai != null)
                ai.SetStopSignTarget(null);
        }

        if (col.CompareTag("Animal"))
            AIPedhere = false;

        if (col.CompareTag("Player"))
            ResetPlayerState();
    }

    /// <summary>
    /// Also clears GameManager.stopped, so a stop made here doesn't carry over to the next zone.
    /// </summary>
    private void ResetPlayerState()
    {
        gotInFirst = false;
        _accusedStopNoTraffic = false;
        gameManager.inStopZone = false;
        gameManager.stopped = false;
    }

    /// <summary>
    /// Example: AIhere true and gotInFirst false calls accuseYield; with gotInFirst true, or with
    /// no vehicle or pedestrian present, nothing is accused.
    /// </summary>
    public void checkIfYieded()
    {
        if (AIhere || AIPedhere)
        {
            if (!gotInFirst)
                gameManager.accuseYield();
        }
    }
}
