/*
 * On enable, reroutes traffic from normalSM1 to specialSM1 and swaps the active object from
 * normalSM to specialSM.
 */
using UnityEngine;
using TrafficSimulation;

public class hazardSP : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private GameObject laneOff;
    [SerializeField] private GameObject normalSM;
    [SerializeField] private Segment normalSM1;
    [SerializeField] private GameObject specialSM;
    [SerializeField] private Segment specialSM1;

    void OnEnable()
    {
        // The first entry is removed before specialSM1 is added, so specialSM1 goes to the end of
        // the list and other next segments stay ahead of it.
        normalSM1.nextSegments.Remove(normalSM1.nextSegments[0]);
        normalSM1.nextSegments.Add(specialSM1);
        normalSM.SetActive(false);
        specialSM.SetActive(true);
        laneOff = null;
    }
}
