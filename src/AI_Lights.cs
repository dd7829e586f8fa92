/*
 * Each frame, reads the indicator flags of the VehicleAI found on this object or its parents.
 */
using UnityEngine;

public class AI_Lights : MonoBehaviour
{
    private TrafficSimulation.VehicleAI _carController;
    public TrafficSimulation.VehicleAI CarController {
        get {
            // The controller is looked up on first access and then cached; the setter lets another
            // script supply it directly.
            if (_carController == null) {
                _carController = GetComponentInParent<TrafficSimulation.VehicleAI>();
            }
            return _carController;
        } set {
            _carController = value;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!CarController.indicatingLeft)
        {
            _ = CarController.indicatingRight;
        }
    }
}
