/*
 * Marks which exit the player is at: entering sets gameManager.leftExit or gameManager.rightExit,
 * chosen by this trigger's leftExit setting. On leaving, only one flag is cleared, leftExit first
 * if it is set, so rightExit stays set when both were set.
 */
using UnityEngine;

public class indiCheckStart : MonoBehaviour
{
  [SerializeField] private GameManager gameManager;
  [SerializeField] private bool leftExit;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (leftExit)
            {
                gameManager.leftExit = true;
            }
            else
            {
               gameManager.rightExit = true;
            }

        }
    }
    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (gameManager.leftExit)
            {
                gameManager.leftExit = false;
            }
            else if (gameManager.rightExit)
            {
                gameManager.rightExit = false;
            }

        }
    }

}
