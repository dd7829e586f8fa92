/*
 * Keeps GameManager.playerNearlevelCrossing true while the player is inside this trigger and
 * clears it on exit.
 */
using UnityEngine;

public class trainTrigger : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    void OnTriggerStay(Collider col)
    {
        if (col.gameObject.tag == "Player" && !gameManager.playerNearlevelCrossing)
            gameManager.playerNearlevelCrossing = true;
    }
    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            gameManager.playerNearlevelCrossing = false;
        }
    }
}
