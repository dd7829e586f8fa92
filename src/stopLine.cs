/*
 * Trigger on the stop line itself, paired with a stopCheck. When the player enters facing dir, has
 * not stopped and the stopCheck can still check, it calls stopBeforeLine and switches that check
 * off. Entering also hides the distance slider and turns off slider tracking; leaving turns both
 * back on.
 */
using UnityEngine;

public class stopLine : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private Transform dir;
    public bool playerhere;
    public stopCheck stopcheck;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            playerhere = true;
            if (gameManager.stopLineSlider.gameObject.activeSelf)
                gameManager.stopLineSlider.gameObject.SetActive(false);

            if (!gameManager.stopped && stopcheck.canCheck && Vector3.Dot(col.transform.forward, dir.forward) > 0.85f)
            {
                gameManager.stopBeforeLine();
                stopcheck.canCheck = false;
            }

            gameManager.canTrackStopSign = false;
        }

    }
    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            playerhere = false;
            stopcheck.canCheck = true;
            gameManager.canTrackStopSign = true;
        }
    }
}
