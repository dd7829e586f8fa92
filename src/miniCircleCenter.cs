/*
 * Calls the game manager's accuseNoCrossMiniCCenter each time an object tagged Player enters this
 * trigger, with no other condition.
 */
using UnityEngine;

public class miniCircleCenter : MonoBehaviour
{
    // Game Manager
    [SerializeField]
    private GameManager gameManager;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            gameManager.accuseNoCrossMiniCCenter();
        }
    }
}
