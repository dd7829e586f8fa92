/*
 * Extra trigger that feeds presence flags into a yieldManager. With isPed set it marks Animal
 * colliders through AIPedhere, otherwise AutonomousVehicle colliders through AIhere. On exit it
 * clears whichever flag matches the leaving collider's tag, whatever isPed is set to.
 */
using UnityEngine;

public class yieldScript : MonoBehaviour
{

    [SerializeField] private yieldManager yManager;
    [SerializeField] private bool isPed;
    void OnTriggerStay(Collider col)
    {
        if (isPed)
        {
            if (col.gameObject.tag == "Animal")
            {
                if (!yManager.AIPedhere)
                {
                    yManager.AIPedhere = true;
                }
            }
        }
        else if (col.gameObject.tag == "AutonomousVehicle")
        {
            if (!yManager.AIhere)
            {
                yManager.AIhere = true;
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "AutonomousVehicle")
        {
            yManager.AIhere = false;
        }

        if (col.gameObject.tag == "Animal")
        {
            yManager.AIPedhere = false;
        }
    }
}
