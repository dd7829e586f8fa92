/*
 * When the player enters, accuses a red-light fault only if the light is red without yellow and
 * the player faces this trigger's forward. Otherwise it accuses a late yellow when yellow is
 * active and flagged late, with no direction check in that case.
 */
using UnityEngine;

public class redLightCheck : MonoBehaviour
{
    public RedLightStatus RS;
    [SerializeField] private GameManager gameManager;

    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            if (RS.isRedActive && !RS.isYellowActive)
            {
                if (Vector3.Dot(col.gameObject.transform.forward, this.transform.forward) > 0.9f)
                {
                    gameManager.AccuseRedLight();
                }
            }
            else if (RS.isYellowActive && RS.isYellowLate)
            {
                gameManager.AccuseYellowLate();
            }
        }
    }
}
