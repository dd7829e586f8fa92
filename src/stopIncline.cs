/*
 * Times a hold on an incline. Once the player's vehicle in the trigger slows below 0.2,
 * InclineStart.stopped is set. While the handbrake input is fully on, a 3-second counter then runs
 * down on GameManager.countDown. When it reaches zero, enough is set and startAndGo is called
 * once. Leaving resets the counter and hides the countdown.
 */
using TMPro;
using UnityEngine;

public class stopIncline : MonoBehaviour
{
    public float counter = 3f;
    [SerializeField] private InclineStart inclineStart;
    [SerializeField] private GameManager gameManager;

    void OnTriggerStay(Collider col)
    {
        if (col.CompareTag("Player") && !inclineStart.stopped)
        {
            if (RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.Rigid.linearVelocity.magnitude < 0.2f)
            {
                inclineStart.stopped = true;
            }
        }

        if (col.CompareTag("Player") && !inclineStart.enough)
        {
            // Releasing the handbrake pauses the counter without resetting it; only leaving the
            // trigger restarts it from 3.
            if (inclineStart.stopped && counter > 0f && RCC_Singleton<RCC_SceneManager>.Instance.activePlayerVehicle.handbrakeInput == 1)
            {
                if (!gameManager.countText.gameObject.activeSelf)
                {
                    gameManager.countDown.text = "";
                    gameManager.countDown.enabled = true;
                }
                counter -= Time.deltaTime;
                // F0 rounds, so 2.6 seconds left shows as 3.
                gameManager.countDown.text = counter.ToString("F0");

            }
            else if (counter <= 0f)
            {
                inclineStart.enough = true;
                gameManager.startAndGo();
                gameManager.countDown.enabled = false;
            }

        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            counter = 3f;
            gameManager.countDown.enabled = false;
        }
    }
}
