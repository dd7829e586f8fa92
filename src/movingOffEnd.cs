/*
 * When the player enters, copies the linked lane checker's playerHere flag into the game manager
 * and then calls its testFeedback.
 */
using UnityEngine;

public class movingOffEnd : MonoBehaviour
{
    // Game Manager
    [SerializeField]
    private GameManager gameManager;
    [SerializeField]
    private laneCheck theOtherLane;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            gameManager.playerHere = theOtherLane.playerHere;
            gameManager.testFeedback();
        }
    }    
}
