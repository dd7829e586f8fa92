/*
 * Tracks the player's place in an intersection's vehicle list. On entering, if GameManager's index
 * holds 999 and the player is listed, the player's index goes to checkCrossTurn and is stored;
 * leaving restores 999.
 */
using TrafficSimulation;
using UnityEngine;

public class FWcrossTrigger : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private Intersection intersection;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player" && gameManager.indexOnFWQueue == 999 && intersection.vehiclesInIntersection.Contains(gameManager.playerTransform.gameObject))
        {
            // IndexOf looks up the collider's object, not playerTransform, and gives -1 if they
            // differ.
            gameManager.checkCrossTurn(intersection.vehiclesInIntersection.IndexOf(col.transform.gameObject));
            gameManager.indexOnFWQueue = intersection.vehiclesInIntersection.IndexOf(col.transform.gameObject);
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player" && gameManager.indexOnFWQueue != 999)
        {
            gameManager.indexOnFWQueue = 999;
        }
    }
}
