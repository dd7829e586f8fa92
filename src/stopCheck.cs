/*
 * Stop-zone trigger that drives the stop-line distance slider and gives stop points to autonomous
 * vehicles. While the player stays, it marks GameManager as in a stop zone. When stop-sign
 * tracking is on, it measures the gap along one world axis between this trigger and the car's
 * front tip, shows it on the slider and colours the fill. On exit it reports through exitStopZ
 * whether the player left facing direTrans and whether this is a level crossing, unless checking
 * was switched off. The paired stopLine sets canCheck and canTrackStopSign while the player is on
 * the line.
 */
using TMPro;
using TrafficSimulation;
using UnityEngine;
using UnityEngine.UI;

public class stopCheck : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    /// <summary>
    /// Set false when the player enters while already on the stop line, or by stopLine after
    /// stopBeforeLine; while false, leaving skips exitStopZ. It is reset to true on every player
    /// exit.
    /// </summary>
    public bool canCheck = true;
    [SerializeField] private Transform direTrans;
    [Tooltip("The exact point where the AI should stop (e.g. the white line)")]
    [SerializeField] private Transform stopSignTransform;
    [SerializeField] private float dist;
    [SerializeField] private bool isLevelCross;
    public bool beenHere;
    public stopLine stopline;
    /// <summary>
    /// Only one world coordinate is compared, so the margin is the real distance only when the
    /// approach runs along that world axis.
    /// </summary>
    [SerializeField] private AxisType checkAxis = AxisType.Z;

    [Header("Slider Color Settings")]
    [SerializeField] private Image sliderFillImage;
    [SerializeField] private Color normalColor = Color.green;
    [SerializeField] private Color warningColor = Color.red;
    /// <summary>
    /// Compared with the slider's normalizedValue, the fraction of its min–max range. For example,
    /// with a range of 0 to 10, a distance of 1.5 gives 0.15 and a red fill.
    /// </summary>
    private const float WARNING_THRESHOLD = 0.2f;

    void OnTriggerStay(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (canCheck && !gameManager.inStopZone)
                gameManager.inStopZone = true;

            if (gameManager.carFrontTip != null && gameManager.canTrackStopSign)
            {
                Vector3 frontTipPos = gameManager.carFrontTip.position;
                float signedMargin = 0f;

                if (checkAxis == AxisType.X)
                {
                    // Left to right: negative means car front has passed the line (past car)
                    signedMargin = this.transform.position.x - frontTipPos.x;
                }
                else
                {
                    // Forth to back: negative means car front has passed the line (past car)
                    signedMargin = this.transform.position.z - frontTipPos.z;
                }

                // Slider value is the absolute distance between the car front and this trigger
                float sliderValue = Mathf.Abs(signedMargin);
                // A margin of exactly zero leaves the slider at its previous value.
                if (sliderValue > 0f)
                {
                    gameManager.stopLineSlider.value = sliderValue;
                }

                // Change slider fill color based on distance threshold
                if (gameManager.stopLineSlider != null && sliderFillImage != null)
                {
                    if (gameManager.stopLineSlider.normalizedValue < WARNING_THRESHOLD)
                    {
                        sliderFillImage.color = warningColor;
                    }
                    else
                    {
                        sliderFillImage.color = normalColor;
                    }
                }

                // Hide slider once the car front tip passes the line or has stopped at the point of breaking the traffic sign
                if (signedMargin <= 0f || (sliderValue < 1f && gameManager.stopped))
                {
                    gameManager.stopLineSlider.gameObject.SetActive(false);
                }
                else
                {
                    gameManager.stopLineSlider.gameObject.SetActive(true);
                }
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("AutonomousVehicle"))
        {
            // Autonomous vehicles get the stop point while inside and lose it again in
            // OnTriggerExit.
            TrafficSimulation.VehicleAI ai = col.GetComponent<TrafficSimulation.VehicleAI>();
            if (ai != null)
                ai.SetStopSignTarget(stopSignTransform);
        }

        if (col.gameObject.tag == "Player")
        {
            if (stopline.playerhere && canCheck)
            {
                canCheck = false;
            }

            // The slider appears only for an entry heading within about 41 degrees of direTrans.
            if (Vector3.Dot(col.transform.forward, direTrans.forward) > 0.75f)
            {
                gameManager.stopLineSlider.gameObject.SetActive(true);
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("AutonomousVehicle"))
        {
            TrafficSimulation.VehicleAI ai = col.GetComponent<TrafficSimulation.VehicleAI>();
            if (ai != null)
                ai.SetStopSignTarget(null);
        }

        if (col.gameObject.tag == "Player")
        {
            if (canCheck)
            {
                // Uses a stricter 0.85, about 32 degrees, than the entry check; the first argument
                // tells exitStopZ whether the player left facing direTrans.
                if (Vector3.Dot(col.gameObject.transform.forward, direTrans.forward) > 0.85f)
                {
                    if (isLevelCross)
                        gameManager.exitStopZ(true, true);
                    else
                        gameManager.exitStopZ(true, false);
                }
                else
                {
                    if (isLevelCross)
                        gameManager.exitStopZ(false, true);
                    else
                        gameManager.exitStopZ(false, false);
                }
            }
            else if (gameManager.stopped)
            {
                gameManager.stopped = false;
            }

            // Reset slider color back to normal when leaving
            if (sliderFillImage != null)
                sliderFillImage.color = normalColor;

            gameManager.stopLineSlider.gameObject.SetActive(false);
            gameManager.inStopZone = false;
            canCheck = true;
        }
    }

}
