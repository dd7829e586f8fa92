/*
 * Calls gameManager.checkBelt each time an object tagged Player enters this trigger.
 */
using UnityEngine;

public class checkBelt : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;

    private void OnTriggerEnter(Collider col)
    {
        if(col.gameObject.tag=="Player")
        {
            gameManager.checkBelt();
        }
    }
}
