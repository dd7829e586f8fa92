/*
 * Switches a pedestrian's AI object on or off at a light-controlled crossing while GameManager's
 * pedestrian toggle is on. Only Animal colliders facing nearly the same way as this trigger count.
 * On red the AI object is activated and the pedestrian's inTrafficLights flag is set; otherwise
 * the object is deactivated and the flag cleared. The cached AIobj is replaced whenever it doesn't
 * belong to the current collider, and it is dropped when an Animal leaves.
 */
using UnityEngine;

public class pedTLcross : MonoBehaviour
{
    public RedLightStatus RS;
    bool facingTheSameDirection;
    public GameManager gameManager;
    public GameObject AIobj;
    void OnTriggerStay(Collider col)
    {
        if (gameManager.pedToggle.isOn && col.CompareTag("Animal"))
        {
            // A dot product under 0.9 means the pedestrian faces more than about 26 degrees away
            // from this trigger's forward.
            if (Vector3.Dot(col.gameObject.transform.forward, this.gameObject.transform.forward) < 0.9f)
            {
                return;
            }

            if (RS.isRedActive)
            {
                if (AIobj == null || !AIobj.transform.IsChildOf(col.transform))
                {
                    // The AI object is expected two children deep under the collider; each
                    // pedestrian inside uses its own.
                    AIobj = col.gameObject.transform.GetChild(0).transform.GetChild(0).gameObject;
                }

                if (!AIobj.activeSelf)
                {
                    AIobj.SetActive(true);
                    col.gameObject.GetComponentInChildren<pedScript>().inTrafficLights = true;
                }
            }
            else
            {
                if (AIobj != null && AIobj.activeSelf && AIobj.transform.IsChildOf(col.transform))
                {
                    AIobj.SetActive(false);
                    col.gameObject.GetComponentInChildren<pedScript>().inTrafficLights = false;
                }
                else
                {
                    AIobj = col.gameObject.transform.GetChild(0).transform.GetChild(0).gameObject;
                    col.gameObject.GetComponentInChildren<pedScript>().inTrafficLights = false;
                    AIobj.SetActive(false);
                }
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Animal" && AIobj != null)
            AIobj = null;
    }
}
