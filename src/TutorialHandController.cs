/*
 * Guides a first-time driver by moving a hand pointer over five UI controls in a fixed order, then
 * hides itself. StartTutorialSequence activates the object and starts a coroutine that waits for
 * each FocusOnTarget step, pausing 2 seconds between steps. Each step slides the hand toward the
 * target plus offset, then bobs it for 2.5 seconds. Unassigned targets are skipped with a warning.
 */
using System.Collections;
using UnityEngine;

public class TutorialHandController : MonoBehaviour
{
    [Header("Tutorial Targets (Assign in Inspector)")]
    public RectTransform ignitionTarget;      // Start Engine Button
    public RectTransform seatbeltTarget;      // Seatbelt Button
    public RectTransform gear1Target;         // Gear '1' Button
    public RectTransform parkingBrakeTarget;  // Parking Brake Toggle
    public RectTransform gasPedalTarget;      // The Gas Pedal

    [Header("Settings")]
    public float moveSpeed = 800f;
    public float bobSpeed = 10f;
    public float bobAmount = 15f;
    /// <summary>
    /// Added to the target's position for both the approach and the bob centre; a target at
    /// (400,300) puts the hand at (450,250).
    /// </summary>
    public Vector3 offset = new Vector3(50f, -50f, 0f); // The hand tip offset

    private RectTransform handRect;
    private RectTransform currentTarget;
    private bool isAnimating = false;

    void Awake()
    {
        handRect = GetComponent<RectTransform>();
    }

    public void StartTutorialSequence()
    {
        // Activated before StartCoroutine, because coroutines cannot start on an inactive object.
        gameObject.SetActive(true);
        StartCoroutine(RunFirstTimeUserSequence());
    }

    IEnumerator RunFirstTimeUserSequence()
    {
        // Step 1: Ignition
        yield return StartCoroutine(FocusOnTarget(ignitionTarget, "Tap to Start Engine"));
        // A skipped step takes no time, but the 2-second pause after it still runs.
        yield return new WaitForSeconds(2f);

        // Step 2: Seatbelt
        yield return StartCoroutine(FocusOnTarget(seatbeltTarget, "Fasten Seatbelt"));
        yield return new WaitForSeconds(2f);

        // Step 3: Gear 1
        yield return StartCoroutine(FocusOnTarget(gear1Target, "Shift to Gear 1"));
        yield return new WaitForSeconds(2f);

        // Step 4: Parking Brake
        yield return StartCoroutine(FocusOnTarget(parkingBrakeTarget, "Release Parking Brake"));
        yield return new WaitForSeconds(2f);

        // Step 5: Gas
        yield return StartCoroutine(FocusOnTarget(gasPedalTarget, "Press Gas gently"));
        yield return new WaitForSeconds(2f);

        gameObject.SetActive(false);
    }

    IEnumerator FocusOnTarget(RectTransform target, string instructionText)
    {
        if (target == null)
        {
            Debug.LogWarning($"TutorialHand: Missing Target for '{instructionText}'. Skipping step.");
            yield break;
        }

        currentTarget = target;
        isAnimating = true;

        // Move towards target
        while (Vector3.Distance(handRect.position, target.position + offset) > 5f)
        {
            handRect.position = Vector3.MoveTowards(handRect.position, target.position + offset, moveSpeed * Time.deltaTime);
            yield return null;
        }

        // Bobbing Animation (Hold for 2.5 seconds)
        float timer = 0;
        float elapsed = 0;
        Vector3 basePos = target.position + offset;

        while (elapsed < 2.5f)
        {
            elapsed += Time.deltaTime;
            // bobSpeed scales the sine phase, so at 10 one full cycle takes about 0.63 seconds
            // (2π/10); bobAmount is the peak offset.
            timer += Time.deltaTime * bobSpeed;

            // Sine wave bobbing on Y axis
            Vector3 bobOffset = new Vector3(0, Mathf.Sin(timer) * bobAmount, 0);
            handRect.position = basePos + bobOffset;

            yield return null;
        }

        isAnimating = false;
    }
}
