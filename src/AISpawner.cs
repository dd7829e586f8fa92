/*
 * Spawns pooled AI cars or pedestrians at its spawn points the first time the player passes
 * through its trigger while facing roughly the trigger's own direction. Cars are picked at random
 * from GameManager.AIcars and moved into spawnedAICars. Pedestrians are taken from the front of
 * hiddenPeds and removed after they are activated. Each pedestrian gets mySpot as its target, and
 * GameManager.spawnedPed is left holding the last one spawned. If the traffic or pedestrian toggle
 * is off, or no pedestrians are hidden, done stays false, so a later pass can still spawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class AISpawner : MonoBehaviour
{
    [SerializeField]
    private GameManager gameManager;
    public List<Transform> mySPs;
    [SerializeField]
    private Transform mySpot;
    [SerializeField]
    private Transform playerTrans;
    [SerializeField]
    private bool done;
    [SerializeField]
    private bool laneEntry;
    /// <summary>
    /// Chooses between the car branch and the pedestrian branch in trySpawn.
    /// </summary>
    [SerializeField] bool AIcar = true;

    private void OnTriggerEnter(Collider col)
    {
        // A dot product above 0.85 means the two forward vectors are within about 31.8 degrees of
        // each other, so driving through in the opposite direction spawns nothing.
        if (col.gameObject.tag == "Player" && done == false && Vector3.Dot(col.transform.forward, transform.forward) > 0.85f)
            trySpawn();
    }

    void trySpawn()
    {
        if (AIcar)
        {
            if (gameManager.trafficToggle.isOn)
            {
                for (int i = 0; i < mySPs.Count; i++)
                {
                    // With fewer pooled cars than spawn points, the remaining points stay empty,
                    // but done is still set.
                    if (gameManager.AIcars.Count == 0) break;
                    int random = Random.Range(0, gameManager.AIcars.Count);
                    GameObject car = gameManager.AIcars[random];
                    gameManager.AIcars.Remove(car);
                    car.transform.position = mySPs[i].position;
                    car.transform.rotation = mySPs[i].rotation;
                    gameManager.spawnedAICars.Add(car);
                    car.SetActive(true);
                    Debug.Log("SpawnAIcar " + car.name + " by " + gameObject.name);
                    car.GetComponent<TrafficSimulation.VehicleAI>().mySpawnInfo = "SpawnOnComingTrafficNow at " + mySPs[i].name;
                }
                done = true;
            }
        }
        else
        {
            if (gameManager.pedToggle.isOn)
            {
                if (gameManager.hiddenPeds.Count > 0)
                {
                    for (int i = 0; i < mySPs.Count; i++)
                    {
                        if (gameManager.hiddenPeds.Count == 0) break;
                        GameObject ped = gameManager.hiddenPeds[0];
                        // Only x and z come from the spawn point; the pedestrian keeps its current
                        // height.
                        ped.transform.position = new Vector3(mySPs[i].position.x, ped.transform.position.y, mySPs[i].position.z);
                        GameObject pedestrianAIObject = ped.transform.GetChild(0).GetChild(0).gameObject;
                        gameManager.spawnedPed = pedestrianAIObject.GetComponent<MalbersAnimations.Controller.AI.MAnimalAIControl>();
                        gameManager.spawnedPed.Target = mySpot; //The Target of the NPC
                        ped.SetActive(true);
                        Debug.Log(gameObject.name + " and " + ped.name);
                        gameManager.hiddenPeds.Remove(ped);
                    }
                    done = true;
                }
            }
        }
    }
}
