/*
 * Reports a pole hit to GameManager when the player collides with this object before the game has
 * ended.
 */
using UnityEngine;

public class poleHit : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    private void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Player" && !gameManager.gameEnded)
        {
            gameManager.poleHit();
        }
    }
}
