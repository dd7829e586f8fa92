/*
 * When an autonomous vehicle enters this trigger, copies this trigger's isFront setting to
 * gameManager.isFront.
 */
using UnityEngine;

public class colDetectSc : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private bool isFront;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "AutonomousVehicle")
        {
              gameManager.isFront = isFront;
        }
    }

}
