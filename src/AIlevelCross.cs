/*
 * Lets AI vehicles over a level crossing one at a time, and none while a train is inside the
 * trigger. Each queued vehicle is held with a STOP override for stopDuration seconds before it
 * becomes ready. ReleaseNextVehicle then lets the earliest-queued ready vehicle go by clearing its
 * override. A train entering stops the vehicle that is currently crossing. A train leaving, or a
 * vehicle reporting its exit through OnVehicleExited, triggers the next release.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIlevelCross : MonoBehaviour
{
    public bool isTrainPresent = false;
    [Tooltip("The mandatory time in seconds a vehicle must wait, even if the crossing is clear.")]
    public float stopDuration = 2.0f;
    public List<TrafficSimulation.VehicleAI> vehiclesQueue = new List<TrafficSimulation.VehicleAI>();
    /// <summary>
    /// Holds vehicles whose mandatory stop has run out and that are waiting for their turn; it is
    /// always a subset of vehiclesQueue.
    /// </summary>
    private List<TrafficSimulation.VehicleAI> vehiclesReadyToGo = new List<TrafficSimulation.VehicleAI>();
    private TrafficSimulation.VehicleAI currentVehicleInCrossing;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.CompareTag("train"))
        {
            isTrainPresent = true;
            if (currentVehicleInCrossing != null)
            {
                currentVehicleInCrossing.SetExternalStatusOverride(TrafficSimulation.Status.STOP, "AI_Level_TrainApproaching");
            }
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.CompareTag("train"))
        {
            isTrainPresent = false;
            if (currentVehicleInCrossing != null) currentVehicleInCrossing.ClearExternalStatusOverride();
            ReleaseNextVehicle();
        }
    }

    public void AddVehicleToQueue(TrafficSimulation.VehicleAI aiCar)
    {
        // Repeat calls for a car that is already queued are ignored, so it never runs two stop
        // timers.
        if (!vehiclesQueue.Contains(aiCar))
        {
            vehiclesQueue.Add(aiCar);
            StartCoroutine(HandleMandatoryStop(aiCar));
        }
    }

    public void OnVehicleExited(TrafficSimulation.VehicleAI aiCar)
    {
        if (currentVehicleInCrossing == aiCar)
        {
            currentVehicleInCrossing = null;
        }

        // Entferne das Fahrzeug aus allen Listen und starte die Freigabe des nächsten
        vehiclesReadyToGo.Remove(aiCar);
        vehiclesQueue.Remove(aiCar);
        if (!isTrainPresent)
        {
            ReleaseNextVehicle();
        }
    }

    private IEnumerator HandleMandatoryStop(TrafficSimulation.VehicleAI aiCar)
    {
        aiCar.SetExternalStatusOverride(TrafficSimulation.Status.STOP, "AI_Level_MandatoryStop");
        yield return new WaitForSeconds(stopDuration);
        // This uses Unity's null check: the car may have been destroyed during the wait.
        if (aiCar != null)
        {
            if (!vehiclesReadyToGo.Contains(aiCar))
            {
                vehiclesReadyToGo.Add(aiCar);
            }
            ReleaseNextVehicle();
        }
    }

    private void ReleaseNextVehicle()
    {
        if (currentVehicleInCrossing == null && !isTrainPresent && vehiclesQueue.Count > 0)
        {
            // Queue order wins among ready cars. If car A was queued before B, B only goes while A
            // is still serving its stop.
            TrafficSimulation.VehicleAI nextVehicleInLine = vehiclesQueue.FirstOrDefault(v => vehiclesReadyToGo.Contains(v));
            if (nextVehicleInLine != null)
            {
                currentVehicleInCrossing = nextVehicleInLine;
                vehiclesReadyToGo.Remove(nextVehicleInLine);
                nextVehicleInLine.ClearExternalStatusOverride();
            }
        }
    }
}
