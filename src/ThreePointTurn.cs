/*
 * Checks one stage of a three-point turn when the player's car enters this trigger; myNumber
 * selects stage 1, 2 or 3. Progress lives in gameManager.threePointCounter, which every stage
 * trigger shares. Stage 1 needs forward direction and alignment with this trigger, stage 2 needs
 * counter 1 and reverse, and stage 3 needs counter 2 and forward. A stage 1 success swaps trigger1
 * off and trigger2 on, and a failed stage 3 resets the counter and both triggers.
 */
using UnityEngine;

public class ThreePointTurn : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private GameObject trigger1; 
    [SerializeField] private GameObject trigger2; 
    [SerializeField] private float myNumber = 1f;
    /// <summary>
    /// Minimum dot product of the car and trigger forward vectors for stage 1; 0.95 allows roughly
    /// 18 degrees of misalignment.
    /// </summary>
    [SerializeField] private float alignmentThreshold = 0.95f; 

    /// <summary>
    /// Only restores the triggers after the game ends and leaves threePointCounter unchanged;
    /// ResetSequence is the path that also zeroes it.
    /// </summary>
    void Update() 
    { 
        // Resets the sequence once the game ends so it can be repeated
        if (gameManager.gameEnded && !trigger1.activeSelf)
        {
            trigger1.SetActive(true);
            trigger2.SetActive(false);
        }
    }
    
    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            RCC_CarControllerV3 vController = col.gameObject.GetComponentInParent<RCC_CarControllerV3>();
            if (vController == null) return;

            // 1 when the car faces the trigger's forward, -1 when it faces the opposite way. At
            // 0.9, stage 1 reports misalignment even in forward gear.
            float alignment = Vector3.Dot(vController.transform.forward, transform.forward);

            // STEP 1: FORWARD CHECK
            if (myNumber == 1f)
            {
                // Alignment is judged before gear, so a misaligned car in reverse gets the
                // alignment notice, not the gear notice.
                if (vController.direction == 1 && alignment >= alignmentThreshold)
                {
                    gameManager.threePointCounter = 1;
                    trigger1.SetActive(false);
                    trigger2.SetActive(true);
                    gameManager.ThreePointCount("Point 1: Forward Movement Complete");
                }
                else if (alignment < alignmentThreshold)
                {
                    gameManager.showGenNotice("Vehicle not aligned! Face the curb more squarely.", 5);
                }
                else
                {
                    gameManager.showGenNotice("Wrong gear! Use 1st gear for Point 1.", 5);
                }
            }
            // STEP 2: REVERSE CHECK
            else if (myNumber == 2f)
            {
                // Reaching stage 2 before stage 1 calls testFeedback instead of showing a gear
                // notice.
                if (gameManager.threePointCounter == 1)
                {
                    if (vController.direction == -1)
                    {
                        gameManager.threePointCounter = 2;
                        gameManager.ThreePointCount("Point 2: Reverse Movement Complete");
                    }
                    else
                    {
                        gameManager.showGenNotice("Wrong gear! Use Reverse gear for Point 2.", 5);
                    }
                }
                else { gameManager.testFeedback(); }
            }
            // STEP 3: FINAL TURN CHECK
            else if (myNumber == 3f)
            {
                // Any failure here, including arriving out of order, resets the whole sequence.
                if (gameManager.threePointCounter == 2 && vController.direction == 1)
                {
                    trigger2.SetActive(false);
                    gameManager.ThreePointCount("Point 3: Turn Complete");
                    gameManager.testFeedback();
                }
                else
                {
                    gameManager.showGenNotice("Test Failed: Follow the correct sequence.", 5);
                    ResetSequence();
                }
            }
        }
    } 

    private void ResetSequence()
    {
        gameManager.threePointCounter = 0;
        trigger1.SetActive(true);
        trigger2.SetActive(false);
    }
}
