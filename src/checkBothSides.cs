/*
 * Toggles the both-sides check on each player entry: if gameManager.checkedBothSides is already
 * set it is cleared, otherwise CheckedBothSides is called. Leaving the trigger clears
 * gameManager.accusedLevelCross.
 */
using UnityEngine;

public class checkBothSides : MonoBehaviour
{
  [SerializeField] private GameManager gameManager;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if(gameManager.checkedBothSides)
            {
                gameManager.checkedBothSides = false;
            }
            else
            {
                gameManager.CheckedBothSides();
            }
        }
    }
    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag==  "Player")
        {
            gameManager.accusedLevelCross = false;
        }
    }

}
