/*
 * Spawns one pooled AI car at a fixed spot when the player comes near. Update measures the squared
 * distance to the player: entering the minDist radius sets playerHere, and leaving it clears
 * playerHere and re-arms the spawner by clearing fired. While the player is near, spawnDspAISpot
 * runs at most once per visit and only if every gate condition holds. The spawn takes a random car
 * out of gameManager.AIcars, gives it one of the two segments as its custom route, places it at
 * the spot and adds it to gameManager.spawnedAICars.
 */
using UnityEngine;
using TrafficSimulation;

public class dspSpawnAI : MonoBehaviour
{
    [SerializeField] private Transform spot;

    [SerializeField] private TrafficSimulation.Segment sgSpot1;
    [SerializeField] private TrafficSimulation.Segment sgSpot2;
    [SerializeField] private GameManager gameManager;
    [SerializeField] private GameObject myLane;
    [SerializeField] private string myLaneName;
    [SerializeField] private float dist;
    [SerializeField] private float minDist = 150f;
    [SerializeField] private bool playerHere;
    private float squaredMinDistThreshold;
    private float squaredSpawnDistanceThreshold;
    [SerializeField] private bool fired;
    public VehicleAI vehicleAI;

    void Awake()
    {
        squaredMinDistThreshold = minDist * minDist;
        // The player must be farther than 15 units from the spawner, so the car is not placed on
        // top of them; compared as a squared distance of 225.
        squaredSpawnDistanceThreshold = 15f * 15f;
    }

    void Start()
    {
        myLaneName = myLane.gameObject.name;
    }

    public void ResetSpawner()
    {
        fired = false;
    }

    void Update()
    {
        // Setting fired blocks spawning; it is cleared again by ResetSpawner or when the player
        // leaves the radius.
        if (gameManager.gameEnded)
        {
            if (!fired)
            {
                fired = true;
            }
            return;
        }

        if (RCC_Singleton<RCC_SceneManager>.Instance != null && RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle != null && gameManager.playerTransform != null)
        {
             dist = (transform.position - gameManager.playerTransform.position).sqrMagnitude;
            
            if (dist < squaredMinDistThreshold)
            {
                if(!playerHere) playerHere = true;
            }
            else
            {
                if (playerHere)
                {
                    playerHere = false;
                    
                    if (fired)
                    {
                        fired = false;
                    }
                }
            }

            if (playerHere)
            {
                // Spawns only when the pool has cars, the live AI count is below
                // gameManager.minNumberOfAICars, the first spawn is done, the game has not just
                // started, traffic is toggled on, and the player is between 15 and minDist units
                // away.
                if (myLaneName != "" && gameManager.spawnedAICars.Count < gameManager.minNumberOfAICars && !gameManager.gameJustStarted && !fired && dist > squaredSpawnDistanceThreshold && gameManager.firstSpawnDone && gameManager.AIcars.Count > 0 && gameManager.trafficToggle.isOn)
                {
                    spawnDspAISpot();
                    fired = true;
                }
            }
        }
    }

    public void spawnDspAISpot()
    {
        int carIndex = Random.Range(0, gameManager.AIcars.Count);
        if (gameManager.AIcars.Count == 0)
        {
            Debug.LogWarning("No AI cars available to spawn.");
            return;
        }
        
        GameObject car = gameManager.AIcars[carIndex];
        // The car leaves the pool before the checks below, so each failure path must insert it
        // back.
        gameManager.AIcars.RemoveAt(carIndex);

        vehicleAI = car.GetComponent<VehicleAI>();
        if (vehicleAI == null)
        {
            Debug.LogError("VehicleAI component not found on spawned AI car: " + car.name);
            // Reinserting at the same index restores the pool's order.
            gameManager.AIcars.Insert(carIndex, car); // Put it back if failed
            return;
        }

        if (sgSpot2 == null && sgSpot1 == null)
        {
             Debug.LogWarning("Both sgSpot1 and sgSpot2 are null. Cannot assign custom segment.");
             gameManager.AIcars.Insert(carIndex, car); // Put it back if failed
             return;
        }

        if (sgSpot2 == null)
        {
            vehicleAI.customSegment = sgSpot1;
        }
        else if (sgSpot1 == null)
        {
            vehicleAI.customSegment = sgSpot2;
        }
        else
        {
            // With int bounds Random.Range excludes the upper bound, so the result is 0 or 1 and
            // each segment is picked with equal chance.
            int randomize = Random.Range(0, 2);
            if (randomize == 0)
            {
                vehicleAI.customSegment = sgSpot1;
            }
            else
            {
                vehicleAI.customSegment = sgSpot2;
            }
        }
        // Keeps the car's own height and takes only the spot's x and z.
        car.transform.position = new Vector3(spot.position.x, car.transform.position.y, spot.position.z);
        car.transform.rotation = spot.rotation;
        Debug.Log("SpawnAIcar " + car.name + " by " + gameObject.name);
        gameManager.spawnedAICars.Add(car);
        car.SetActive(true);
        
        Debug.Log("DSP spawning " + car.name + " seated on " + gameObject.name);
    }
}
