/*
 * Holds lane checking paused while the player is inside this trigger. On exit it clears the pause
 * and laneTrans.
 */
using UnityEngine;

public class pauseLaneCheckIntersection : MonoBehaviour
{
    // Game Manager
    [SerializeField]
    private GameManager gameManager;
    [SerializeField]
    bool traffic;
    /// <summary>
    /// Runs every physics step, so a pause cleared elsewhere returns while the player stays inside.
    /// </summary>
    void OnTriggerStay(Collider col)
    {
        if (col.gameObject.tag == "Player" && gameManager.pauseLaneCheck == false)
        {
            gameManager.pauseLaneCheck = true;
        }

    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            gameManager.pauseLaneCheck = false;
            gameManager.laneTrans = null;
        }

    }
}
