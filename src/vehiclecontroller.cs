/*
 * Each frame, passes the vertical and horizontal input axes and a 0-or-1 space-key brake to the
 * WheelDrive found on this object at Start.
 */
using UnityEngine;

public class VehicleController : MonoBehaviour
{
    private TrafficSimulation.WheelDrive wheelDrive;

    private void Start()
    {
        wheelDrive = GetComponent<TrafficSimulation.WheelDrive>();
    }

    private void Update()
    {
        float forward = Input.GetAxis("Vertical");
        float turn = Input.GetAxis("Horizontal");
        float brake = Input.GetKey(KeyCode.Space) ? 1 : 0;

        wheelDrive.Move(forward, turn, brake);
    }
}
