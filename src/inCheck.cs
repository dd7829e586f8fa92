/*
 * Sets gameManager.isIn when the player enters this trigger, unless gameManager.rescueTime is set.
 */
using UnityEngine;

public class inCheck : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player" && !gameManager.rescueTime)
        {
            gameManager.isIn = true;
        }
    }

}
