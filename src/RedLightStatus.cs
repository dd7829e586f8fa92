/*
 * Each frame, compares this signal's group id with the intersection's current red group, sets the
 * status flags and then lights the red, yellow or green bulbs to match, copying them onto the
 * arrow bulbs when isArrowSignal is set. A switch to red while green is lit runs a coroutine:
 * yellow for yellowDuration, then red held for allRedClearance.
 */
using UnityEngine;
using System.Collections;

public class RedLightStatus : MonoBehaviour
{
    [Header("Intersection References")]
    public int lightGroupId;
    public TrafficSimulation.Intersection intersection;

    [Header("Standard Signal Mesh Renderers")]
    public Renderer tLightR;
    public Renderer tLightY;
    public Renderer tLightG;

    [Header("Optional Arrow Mesh Renderers")]
    [Tooltip("If checked, this signal acts as a directional arrow light.")]
    public bool isArrowSignal;
    public Renderer tArrowR;
    public Renderer tArrowY;
    public Renderer tArrowG;

    [Header("Timing (Adjust for Slow Users)")]
    [Tooltip("How long the light stays Yellow before turning Red. Increased for slower reactions.")]
    public float yellowDuration = 5.0f;

    [Tooltip("The 'Dead Time' where BOTH ways are Red. Allows intersection to clear safely.")]
    public float allRedClearance = 3.0f;

    [Header("Materials")]
    [SerializeField] private Material redMat;
    [SerializeField] private Material yellowMat;
    [SerializeField] private Material greenMat;
    public Material bulbOffMat;

    [Header("Status Flags (For redLightCheck.cs)")]
    public bool isRedActive;
    public bool isYellowActive;
    /// <summary>
    /// Set during the last 30% of the yellow phase and cleared once red begins.
    /// </summary>
    public bool isYellowLate;

    private float yellowTimer = 0f;
    /// <summary>
    /// Stays true from the start of yellow until the clearance ends, which blocks a second
    /// coroutine and freezes the per-frame flag updates.
    /// </summary>
    private bool isTransitioning = false;

    void Update()
    {
        if (intersection == null) return;

        UpdateTrafficLightLogic();
        UpdateVisuals();
    }

    private void UpdateTrafficLightLogic()
    {
        bool shouldBeRed = (lightGroupId == intersection.currentRedLightsGroup);

        // Yellow only runs if the green bulb shows the green material; otherwise the red flag is
        // set directly below.
        if (shouldBeRed && !isTransitioning && IsGreenVisually())
        {
            StartCoroutine(TransitionToRedSequence());
        }

        // Outside a transition, the flags follow the group directly, so leaving the red group goes
        // straight to green.
        if (!isTransitioning)
        {
            isRedActive = shouldBeRed;
            isYellowActive = false;
        }
    }

    private IEnumerator TransitionToRedSequence()
    {
        isTransitioning = true;
        isYellowActive = true;
        isRedActive = false;
        isYellowLate = false;

        yellowTimer = yellowDuration;

        while (yellowTimer > 0f)
        {
            yellowTimer -= Time.deltaTime;
            // With the default 5 seconds, isYellowLate becomes true once under 1.5 seconds remain.
            if (yellowTimer < (yellowDuration * 0.3f))
            {
                isYellowLate = true;
            }
            yield return null;
        }

        isYellowActive = false;
        isRedActive = true;
        isYellowLate = false;

        // Wait for the intersection to clear completely before letting cross-traffic go
        yield return new WaitForSeconds(allRedClearance);

        // If the group is no longer red at this point, the next Update turns the light green.
        isTransitioning = false;
    }

    private void UpdateVisuals()
    {
        // Yellow takes precedence over red, and any state with neither flag shows green.
        if (isYellowActive) { SetLights(false, true, false); }
        else if (isRedActive) { SetLights(true, false, false); }
        else { SetLights(false, false, true); }
    }

    private void SetLights(bool redOn, bool yellowOn, bool greenOn)
    {
        if (tLightR) tLightR.material = redOn ? redMat : bulbOffMat;
        if (tLightY) tLightY.material = yellowOn ? yellowMat : bulbOffMat;
        if (tLightG) tLightG.material = greenOn ? greenMat : bulbOffMat;

        if (isArrowSignal)
        {
            if (tArrowR) tArrowR.material = redOn ? redMat : bulbOffMat;
            if (tArrowY) tArrowY.material = yellowOn ? yellowMat : bulbOffMat;
            if (tArrowG) tArrowG.material = greenOn ? greenMat : bulbOffMat;
        }
    }

    private bool IsGreenVisually()
    {
        if (tLightG == null) return false;
        return tLightG.sharedMaterial == greenMat;
    }
}
