/*
 * When the player enters, reuses a pooled object at spot. For vehicles, the first entry of
 * GameManager.AIcars is moved there, activated and moved into spawnedAICars. Otherwise the first
 * pedestrian in hiddenPeds, which pedScript fills, is moved there, activated and removed from the
 * list. At most one object is spawned per entry, and nothing happens when the chosen list is
 * empty.
 */
using System.Collections.Generic;
using TrafficSimulation;
using UnityEngine;

public class spawnAI : MonoBehaviour
{
    [SerializeField] private Transform spot;
    [SerializeField] private GameManager gameManager;
    [SerializeField] private bool forVehicle;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (forVehicle)
            {
                if (gameManager.AIcars.Count > 0)
                {
                    GameObject car = gameManager.AIcars[0];
                    car.transform.position = spot.position;
                    car.SetActive(true);
                    gameManager.AIcars.Remove(car);
                    gameManager.spawnedAICars.Add(car);
                    Debug.Log("SpawnAIcar" + car.name + " by " + this.gameObject.name);
                }
            }
            else
            {
                if (gameManager.hiddenPeds.Count > 0)
                {
                    GameObject ped = gameManager.hiddenPeds[0];
                    ped.transform.position = spot.position;
                    ped.SetActive(true);
                    gameManager.hiddenPeds.Remove(ped);
                    Debug.Log(this.gameObject.name + " and " + ped.name);
                }
            }
        }
    }
}
