/*
 * Calls the game manager's subscribeToUnock when the player enters this trigger while lane
 * checking is not paused.
 */
using UnityEngine;

public class lockedSign : MonoBehaviour
{
    // Game Manager
    [SerializeField]
    private GameManager gameManager;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player" && gameManager.pauseLaneCheck == false)
        {
            gameManager.subscribeToUnock();
        }
    }
}
