/*
 * Zone trigger whose role is set by flags such as isStart, isEnd, isGas, isUturn and park.
 * Entering takes the player out of town, resets the turn lanes and marks start or end zones. On a
 * first entry, before observation can be checked, it resets the observation state if the player
 * faces this zone's forward. While the player or a trailer stays inside, lane checking is paused,
 * and end and gas zones may run the indicator check. Leaving restores lane checking, runs the
 * start checks once and can deactivate this zone.
 */
using UnityEngine;

public class startScript : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private bool playerHere;
    [SerializeField] private bool isEnd;
    [SerializeField] private bool isGas;
    [SerializeField] private bool isStart;
    [SerializeField] private bool isUturn;
    [SerializeField] private bool canBeHidden;
    [SerializeField] private bool park;
    [SerializeField] private bool inTown;
    /// <summary>
    /// Kept in the opposite active state to this zone by OnEnable and OnDisable.
    /// </summary>
    [SerializeField] private GameObject another;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            gameManager.inTown = false;

            gameManager.assignTurnLanes(false);

            if (gameManager.firstEntry && !gameManager.canCheckObserve)
            {
                // A threshold of 0.8 accepts headings within about 37 degrees of this zone's
                // forward.
                float dot = Vector3.Dot(gameManager.playerTransform.forward, this.transform.forward);
                float threshold = .8f;

                if (dot > threshold)
                {
                    gameManager.ResetObservationState();
                }
            }

            if (isEnd || isStart)
            {
                gameManager.isStartEnd = true;
            }

        }
    }

    void OnTriggerStay(Collider col)
    {
        if (col.gameObject.tag == "Player" || col.gameObject.tag == "trailer")
        {
            if (playerHere == false)
                playerHere = true;

            if (!gameManager.pauseLaneCheck)
                gameManager.pauseLaneCheck = true;

            if (isEnd || isGas)
            {
                // Uses the colliding object's own heading, so a trailer can also start the check;
                // 0.85 allows about 32 degrees.
                if ((gameManager.laneTrans == null) && !gameManager.indicated && !gameManager.accusedIndicate && Vector3.Dot(col.transform.forward, this.transform.forward) > 0.85f)
                {
                    gameManager.checkIndicator();
                }
            }
        }
    }

    void OnEnable()
    {
        if (another != null)
        {
            another.SetActive(false);
        }
    }

    void OnDisable()
    {
        if (another != null)
        {
            another.SetActive(true);
        }
    }
    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (isEnd || isStart)
            {
                gameManager.isStartEnd = false;

            }
            playerHere = false;
            if (park)
                gameManager.isPark = false;

            // startIndiChecked and clearing isIn make the start-indicator and both-sides checks
            // run once per isIn cycle.
            if (isStart && !gameManager.startIndiChecked && !gameManager.rescueTime && gameManager.isIn)
            {

                gameManager.checkStartIndi();
                gameManager.CheckedBothSidesStart();
                gameManager.startIndiChecked = true;
                gameManager.isIn = false;
            }

            gameManager.pauseLaneCheck = false;
            gameManager.laneTrans = null;

            // Deactivating this zone also runs OnDisable, which reactivates another before the
            // other spots are hidden.
            if (this.gameObject.transform == gameManager.currentStartSpot)
            {
                this.gameObject.SetActive(false);
                gameManager.hideAllOthers();
            }

            // U-turn zones work only once: after the player leaves, the zone turns itself off.
            if (isUturn)
            {
                gameManager.uturnTime = false;
                gameManager.uTurnIcon.enabled = false;
                this.gameObject.SetActive(false);
            }
        }

    }
}
