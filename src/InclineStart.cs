/*
 * Fails the driving test when the Player enters this trigger without both stopped and enough being
 * true, and asks the GameManager for feedback when the Player leaves with enough true.
 */
using UnityEngine;

public class InclineStart : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;

    public bool stopped;
    public bool enough;
    private Rigidbody rb;
    [SerializeField] private string dir;
    [SerializeField] private float dist;
    [SerializeField] private bool ccTrigger;
    [SerializeField] private float rollTime;
    [SerializeField] private Transform rollMonitor;
    [SerializeField] private Transform stopSign;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            // With ccTrigger on, entering is ignored until gameManager.correctMe is true.
            if(ccTrigger && !gameManager.correctMe)
            {
                return;
            }
            else
            {
                if (!stopped || !enough)
                {
                    gameManager.subTextPanel.text = "You did not stop before the stop sign";
                    gameManager.testFailed();
                }
            }
            
        }
    }

    private void OnTriggerExit(Collider col)
    {
        // Exit feedback depends only on enough, not on stopped.
        if (col.gameObject.tag == "Player" && enough)
        {
            gameManager.testFeedback();
        }
    }

    void Update()
    {
    }
}
