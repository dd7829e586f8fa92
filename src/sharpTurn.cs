/*
 * Marks the player as inside a sharp turn on entry and accuses an indicator fault if GameManager
 * reports indicated. On exit it clears the accused flag so a later pass can be accused again.
 */
using UnityEngine;

public class sharpTurn : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            gameManager.inSharp = true;

            if (gameManager.indicated)
            {
                gameManager.accuseSharpTurnIndicate();
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (gameManager.accusedSharpTurnIndicate)
                gameManager.accusedSharpTurnIndicate = false;
        }
    }
}
