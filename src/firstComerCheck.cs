/*
 * Sets the public pedHere flag when an object tagged Animal enters this trigger and clears it when
 * one leaves; with several such objects inside, the first exit clears it.
 */
using UnityEngine;

public class firstComerCheck : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    public bool pedHere;
    public bool horozontal = true;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Animal")
        {
            pedHere = true;
        }
    }
    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Animal")
        {
            pedHere = false;
        }
    }
}
