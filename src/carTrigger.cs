/*
 * Forwards autonomous vehicles to the assigned AIlevelCross: entering this trigger calls
 * AddVehicleToQueue and leaving it calls OnVehicleExited. Objects with that tag but no VehicleAI
 * component are ignored, and so is every vehicle when aIlevelCross is unassigned.
 */
using UnityEngine;
using TrafficSimulation;

public class carTrigger : MonoBehaviour
{
    [SerializeField] private AIlevelCross aIlevelCross;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.CompareTag("AutonomousVehicle"))
        {
            VehicleAI vehicleAI = col.gameObject.GetComponent<VehicleAI>();
            if (vehicleAI != null && aIlevelCross != null)
            {
                aIlevelCross.AddVehicleToQueue(vehicleAI);
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.CompareTag("AutonomousVehicle"))
        {
            VehicleAI vehicleAI = col.gameObject.GetComponent<VehicleAI>();
            if (vehicleAI != null && aIlevelCross != null)
            {
                aIlevelCross.OnVehicleExited(vehicleAI);
            }
        }
    }
}
