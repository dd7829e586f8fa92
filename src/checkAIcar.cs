/*
 * Tracks whether an autonomous vehicle occupies this spawn point and keeps this transform in an
 * occupied-point list while it does. The first stay after the area was free sets aiCarhere and
 * adds the transform to lanecheck.AICarsps or aiSpawner.mySPs, chosen by laneSpawner. Exit clears
 * the flag and removes the transform from the same list.
 */
using UnityEngine;

public class checkAIcar : MonoBehaviour
{
    public AISpawner aiSpawner;
    public bool aiCarhere;
    public laneCheck lanecheck;
    [SerializeField] private bool laneSpawner = true;

    private void OnTriggerStay(Collider col)
    {
        if (col.gameObject.tag == "AutonomousVehicle")
        {
            // The flag stops OnTriggerStay from adding the same transform on every physics step
            // while the car stays.
            if (!aiCarhere)
            {
                aiCarhere = true;
                // Either list is touched only when lanecheck is assigned, including the aiSpawner
                // branch.
                if (lanecheck)
                {
                    if (laneSpawner)
                    {
                        lanecheck.AICarsps.Add(transform);
                    }
                    else
                    {
                        aiSpawner.mySPs.Add(transform);
                    }
                }
            }
        }
    }
    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "AutonomousVehicle")
        {
            aiCarhere = false;
            if (lanecheck)
            {
                if (laneSpawner)
                {
                    lanecheck.AICarsps.Remove(transform);
                }
                else
                {
                    aiSpawner.mySPs.Remove(transform);
                }
            }
        }
    }
    
}
