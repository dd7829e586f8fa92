/*
 * Shows and hides every vehicle tagged AutonomousVehicle each time the space key is pressed. The
 * traffic system's state is saved before the vehicles are hidden and resumed after they are shown
 * again. The list is gathered once in Start, so it holds only the vehicles that were active then.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using TrafficSimulation;

public class Deactivate : MonoBehaviour
{

    GameObject[] vehicles;
    TrafficSystem ts;
    bool isActive = true;
    void Start()
    {
        vehicles = GameObject.FindGameObjectsWithTag("AutonomousVehicle");
        ts = FindObjectOfType<TrafficSystem>();
    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (isActive)
            {
                isActive = false;

                ts.SaveTrafficSystem();
                foreach (GameObject vehicle in vehicles)
                {
                    vehicle.SetActive(false);
                }
            }
            else
            {
                isActive = true;
                foreach (GameObject vehicle in vehicles)
                {
                    vehicle.SetActive(true);
                    
                }
                ts.ResumeTrafficSystem();
            }
        }
    }
}
