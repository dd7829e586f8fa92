/*
 * Holds autonomous vehicles that enter this trigger while the player is near and moves them to a
 * fixed spot once the player is far. On entry, a car within delayMin of the player, or one
 * arriving during the cool-off, gets a STOP override and joins heldCars; any other car is
 * teleported to spotRot with a short burst of damping. OnTriggerStay releases held cars one at a
 * time once the player is beyond delayMin and no cool-off is running, and Update counts the
 * cool-off down.
 */
using System.Collections.Generic;
using UnityEngine;
using TrafficSimulation;

public class hideAI : MonoBehaviour
{
  Rigidbody rb;
  [SerializeField] private GameManager gameManager;
  [SerializeField] private Transform spotRot;
  [SerializeField] private Vector3 v3 = new Vector3(0, 0, -2);
  [SerializeField] private float dragValue = 100;
  private float dist;
  [SerializeField] private float delayMin = 50f;
  private float squaredDelayMinThreshold;
  [SerializeField] private bool delaying;
  /// <summary>
  /// Counts down from coolOff in Update, and when it reaches zero waitTime is cleared, which allows
  /// releases and direct moves again.
  /// </summary>
  [SerializeField] private float waitTimer = 7;
  [SerializeField] private bool waitTime;
  [SerializeField] private float coolOff = 7;
  private VehicleAI vehicleAI;
  private List<VehicleAI> heldCars = new List<VehicleAI>();

  void Awake()
  {
      squaredDelayMinThreshold = delayMin * delayMin;
  }
    private void OnTriggerStay(Collider col)
    {
        if (col.gameObject.CompareTag("AutonomousVehicle") && delaying)
        {
            dist = (transform.position - gameManager.playerTransform.position).sqrMagnitude;
            // Release only after the cool-off, so cars are not moved back to back; each held car
            // is released in turn.
            if (dist > squaredDelayMinThreshold && !waitTime)
            {
                vehicleAI = col.gameObject.GetComponent<VehicleAI>();
                if (vehicleAI != null)
                {
                    vehicleAI.ClearExternalStatusOverride();
                    heldCars.Remove(vehicleAI);
                }
                // Stays true until the held list is empty, so later stays keep releasing the
                // remaining cars.
                delaying = heldCars.Count > 0;
                rb = col.gameObject.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    rb.rotation = spotRot.rotation;
                    // v3 offsets the placement from spotRot along world axes, by default 2 units
                    // along negative z.
                    rb.position = spotRot.position + v3;
                    // High damping, 100 by default, stops the moved car quickly; resetDrag sets it
                    // back to 0 one second later.
                    rb.linearDamping = dragValue;
                    Invoke("resetDrag", 1);
                }
                
                waitTimer = coolOff;
                waitTime = true;
            }
       }
    }

    void Update()
    {
        if (waitTime && waitTimer > 0)
        {
            waitTimer -= Time.deltaTime;
            return;
        }
        else if (waitTime && waitTimer <= 0)
        {
            waitTime = false;
            waitTimer = 0;
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.CompareTag("AutonomousVehicle"))
        {
            // Use Sqr distance since delayMin is being squared
            dist = (transform.position - gameManager.playerTransform.position).sqrMagnitude;
            
            // Arriving during a cool-off also holds the car, so moves stay at least coolOff
            // seconds apart.
            if (dist < squaredDelayMinThreshold || waitTime)
            {
                vehicleAI = col.gameObject.GetComponent<VehicleAI>();
                if (vehicleAI != null)
                {
                    vehicleAI.SetExternalStatusOverride(Status.STOP, "hideAI_PlayerProximity");
                    heldCars.Add(vehicleAI);
                }
                delaying = true;
            }
            else
            {
                rb = col.gameObject.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    rb.rotation = spotRot.rotation;
                    rb.position = spotRot.position + v3;
                    // Uses a fixed damping of 4 here instead of dragValue.
                    rb.linearDamping = 4f;
                    Invoke("resetDrag", 1);
                }
                
                waitTimer = coolOff;
                waitTime = true;
            }
        }
    }

    /// <summary>
    /// Resets damping on the Rigidbody most recently stored in rb.
    /// </summary>
    private void resetDrag()
    {
        if (rb != null)
        {
            rb.linearDamping = 0;
        }
    }
}
