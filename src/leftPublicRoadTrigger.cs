using UnityEngine;

/// <summary>
/// Fires once on entry; raises the offence only while the game runs, no indicator is on and the
/// player's heading differs from this trigger's forward.
/// </summary>
public class leftPublicRoadTrigger : MonoBehaviour
{
    // Game Manager
    [SerializeField]
    private GameManager gameManager;

    void OnTriggerEnter(Collider col)
    {
        // If the player leaves the road without indicating, accuse
        if (col.gameObject.tag == "Player" && gameManager.gameEnded == false && Vector3.Dot(gameManager.playerTransform.forward, this.transform.forward) < 0.97f && gameManager.indicated == false)
        {
            // Dot below 0.97 means roughly more than 14 degrees off this trigger's forward.
            gameManager.accuseLeavePublicroad();
        }
    }
}
