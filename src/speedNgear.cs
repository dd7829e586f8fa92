/*
 * When the player enters, accuses a hump gear fault for any gear above 1 and a hump speed fault
 * for speed above 25; both can fire on the same entry.
 */
using UnityEngine;

public class speedNgear : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (gameManager.playerVeh.currentGear > 1)
            {
                gameManager.accuseHumpGear();
            }

            if (gameManager.playerVeh.speed > 25)
            {
                gameManager.accuseHumpSpeed();
            }
        }
    }
}
