/*
 * Passes a player entry to the yield manager's check only while playerWasHere is set, and clears
 * that flag when the player leaves.
 */
using UnityEngine;

public class YieldcrossTrigger : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private yieldManager YieldManager;
    public bool playerWasHere;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (playerWasHere == true)
            {
                YieldManager.checkIfYieded();
            }
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (playerWasHere == true)
            {
                playerWasHere = false;
            }
        }
    }
}
