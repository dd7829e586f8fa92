/*
 * Calls GameManager.AtDepot when an object tagged Player enters this trigger.
 */
using UnityEngine;

public class AtDepotTrigger : MonoBehaviour
{
    public GameManager gameManager;

    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            gameManager.AtDepot();
        }
    }
}
