/*
 * Binds an autonomous vehicle entering this trigger to its current lane check and marks its
 * approaching list handled. On exit it clears the leaving vehicle's lane check and that flag.
 * vehicleAI only ever holds the last vehicle that entered or left.
 */
using UnityEngine;

public class stopLineAI : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    public laneCheck lanecheck;
    TrafficSimulation.VehicleAI vehicleAI;
    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "AutonomousVehicle")
        {
            vehicleAI = col.GetComponent<TrafficSimulation.VehicleAI>();
            // The lane comes from the vehicle's own myLaneNow, so each entering vehicle overwrites
            // the shared lanecheck field.
            lanecheck = vehicleAI.myLaneNow;
            vehicleAI.lanecheck = lanecheck;
            vehicleAI.approchingListHandled = true;
        }

    }

    void OnTriggerExit(Collider col)
    {
        // The traffic car leaving is unbound, whichever car entered last.
        vehicleAI = col.GetComponent<TrafficSimulation.VehicleAI>();
        if (col.gameObject.tag == "AutonomousVehicle" && vehicleAI != null)
        {
            if (vehicleAI.lanecheck != null)
            {
                vehicleAI.lanecheck = null;
            }

            vehicleAI.approchingListHandled = false;
            vehicleAI = null;
        }
    }

}
