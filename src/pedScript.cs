/*
 * Controls one pedestrian's AI object and whether the pedestrian is shown, based on the player and
 * on traffic. While a player or autonomous vehicle stays in its trigger, the AI object is switched
 * off, and it is switched back on when they leave. Player contact also sets GameManager's hooter,
 * yield and obstruction state. Each frame it measures the squared distance from the AI object to
 * the player and moves a pedestrian that has stood still too long to its AI target. Once the
 * pedestrian is far enough away and canHide is set, it hides the whole root object into
 * GameManager.hiddenPeds.
 */
using MalbersAnimations.Controller.AI;
using TrafficSimulation;
using UnityEngine;
using UnityEngine.UI;

public class pedScript : MonoBehaviour
{
    public Transform myFellowLanes;

    public bool canHide;
    public bool inTrafficLights;
    private bool warnedPlayer;
    public GameObject AIobj;
    public Transform playerPos;
    [SerializeField] private Vector3 offSet = new Vector3(0.3f, 0, 0.3f);

    [SerializeField] private Rigidbody meRB;

    [SerializeField] private MAnimalAIControl pedSC;

    [SerializeField] private GameManager gameManager;

    [SerializeField] private float dist;

    [SerializeField] private float minDist = 200.0f;
    [SerializeField] private float minWaitTime = 5.0f; // wait for 5 seconds to check if animal is stuck
    [SerializeField] private float waitTime = 5.0f;
    /// <summary>
    /// Squared so it can be compared with dist, which holds a squared distance; the default minDist
    /// of 200 gives 40000.
    /// </summary>
    private float minHideDistanceSquared; // Store precalculated squared distance

    private void Awake()
    {
        // Precalculate to avoid expensive multiplications at runtime
        minHideDistanceSquared = minDist * minDist;
    }


    /// <summary>
    /// Runs every physics step, so the warning is limited to once per visit by warnedPlayer, and
    /// the yield check by GameManager's yieldChecked.
    /// </summary>
    private void OnTriggerStay(Collider col)
    {
        if (col.gameObject.tag == "AutonomousVehicle")
            AIobj.SetActive(false);

        if (col.gameObject.tag == "Player")
        {
            if (!gameManager.canHooter)
                gameManager.canHooter = true;

            if (gameManager.inStopZone && !gameManager.yieldChecked)
                gameManager.checkForYield();

            if (inTrafficLights && !warnedPlayer)
            {
                gameManager.warnPlayerOfObstruction();
                warnedPlayer = true;
            }


            if (AIobj.activeSelf)
                AIobj.SetActive(false);
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "AutonomousVehicle")
            AIobj.SetActive(true);

        if (col.gameObject.tag == "Player")
        {
            AIobj.SetActive(true);
            if (warnedPlayer)
                warnedPlayer = false;
        }
        // Cleared when any collider leaves, not only the player.
        gameManager.canHooter = false;
    }

    void Update()
    {
        if (meRB != null && AIobj.activeSelf)
        {
            // Counts as stuck when the speed is under 0.2 and dist is above half the squared
            // threshold; with minDist 200 that is 20000, about 141 units away.
            if (meRB.linearVelocity.magnitude < 0.2f && dist > minHideDistanceSquared / 2)
            {
                if (waitTime > 0)
                {
                    waitTime -= Time.deltaTime;
                    if (waitTime <= 0)
                    {
                        // After waitTime runs out, snaps the body to the AI target plus offSet and
                        // restarts the timer; moving again resets the timer in the else branch.
                        meRB.position = pedSC.Target.position + offSet;
                        meRB.rotation = pedSC.Target.rotation;
                        waitTime = minWaitTime;
                    }
                }
            }
            else
            {
                if (waitTime != minWaitTime)
                    waitTime = minWaitTime;
            }
        }

        if (!gameManager.gameEnded)
        {
            // After the game ends, dist is no longer updated and keeps its last value.
            dist = (AIobj.transform.position - playerPos.position).sqrMagnitude;
        }
        // Hidden pedestrians are kept in hiddenPeds so spawnAI can reactivate them later; dist is
        // zeroed so a reactivated one isn't hidden again at once while gameEnded keeps dist from
        // being refreshed.
        if (dist > minHideDistanceSquared && canHide)
        {
            GameObject me = this.transform.root.gameObject;
            gameManager.hiddenPeds.Add(me);
            me.SetActive(false);
            dist = 0f;
        }
    }
}
