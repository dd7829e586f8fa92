/*
 * Defines a component whose Start and Update methods do nothing.
 */
using UnityEngine;

public class indiCheck : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }

}
