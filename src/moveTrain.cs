using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shuttles the train along world Z between minPos and maxPos; GameManager owns the waiting flag,
/// wait time and target end.
/// </summary>
public class moveTrain : MonoBehaviour
{
    // Game Manager for checking trainWaiting status
    [Header("Game Manager Reference")]
    [SerializeField]
    private GameManager gameManager;


    // --- Movement Settings ---
    [Header("Movement Settings")]
    [SerializeField]
    private float speed = 10f;
    [SerializeField]
    private float maxPos = -250f; // The Z position for the right end of the track
    [SerializeField]
    private float minPos = -470f; // The Z position for the left end of the track

    // --- Timing Settings ---
    [Header("Timing Settings")]
    [Tooltip("The minimum time in seconds the train will wait at the station.")]
    public float waitMin = 15f;
    [Tooltip("The maximum time in seconds the train will wait at the station.")]
    public float waitMax = 30f;
    [Tooltip("The time in seconds between the horn sounding and the train starting to move.")]
    public float hornToMoveDelay = 2.5f;

    // --- Component References ---
    [SerializeField]
    private Rigidbody rb;

    // --- Audio Settings ---
    [Header("Audio Settings")]
    [Tooltip("Assign the stationary AudioSource at the max position end of the track.")]
    public AudioSource hornSourceAtMaxPos;
    [Tooltip("Assign the stationary AudioSource at the min position end of the track.")]
    public AudioSource hornSourceAtMinPos;

    // --- Internal State ---
    private bool isMoving = false;

    /// <summary>
    /// Seeds the first wait so GameManager can count down before the first departure.
    /// </summary>
    void Start()
    {
        // At the start of the game, give the train an initial random wait time.
        // This ensures the train doesn't always start moving immediately in every game session.
        if (gameManager != null)
        {
            gameManager.trainWaitTime = Random.Range(waitMin, waitMax);
        }
    }

    /// <summary>
    /// isMoving stops a second coroutine starting while one is still running.
    /// </summary>
    void Update()
    {
        // The train only moves if the GameManager signals it's ready AND the train isn't already in the process of moving.
        if (gameManager != null && !gameManager.trainWaiting && !isMoving)
        {
            // Each frame with trainWaiting false and no trip running begins exactly one trip.
            StartCoroutine(ApproachSequence());
        }
    }

    /// <summary>
    /// This coroutine manages the entire lifecycle of the train's journey.
    /// It plays the horn, waits, and then moves the train along its track until it reaches a destination.
    /// </summary>
    private IEnumerator ApproachSequence()
    {
        // Lock the movement sequence
        isMoving = true;

        // 1. Play the stationary horn at the correct location
        if (gameManager.leftEnd)
        {
            // The horn sounds at the end the train heads toward, as a warning at the far crossing.
            if (hornSourceAtMaxPos != null) hornSourceAtMaxPos.Play();
        }
        else
        {
            if (hornSourceAtMinPos != null) hornSourceAtMinPos.Play();
        }

        // 2. Wait for the horn to finish before starting to move
        yield return new WaitForSeconds(hornToMoveDelay);

        // 3. Start moving
        while (true)
        {
            // Setting trainWaiting elsewhere halts the train mid-track; isMoving is cleared so the
            // next trip can start.
            if (gameManager == null || gameManager.trainWaiting)
            {
                isMoving = false;
                yield break; // Exit this coroutine
            }

            // Check which direction the train should move
            if (gameManager.leftEnd)
            {
                // Moving towards the Maximum Position
                if (this.transform.position.z < maxPos)
                {
                    Vector3 direction = new Vector3(0, 0, 1);
                    // Step per physics tick is speed times fixedDeltaTime, e.g. 10 x 0.02 = 0.2
                    // units.
                    rb.MovePosition(this.transform.position + direction * Time.fixedDeltaTime * speed);
                }
                else
                {
                    // --- REACHED DESTINATION ---
                    // Flip the target direction for the next trip
                    gameManager.leftEnd = false;
                    // Tell the GameManager the train is now waiting
                    gameManager.trainWaiting = true;
                    // Set a new random waiting time for the next departure
                    gameManager.trainWaitTime = Random.Range(waitMin, waitMax);
                    // Arrival flips leftEnd and starts a new wait of waitMin to waitMax seconds,
                    // 15 to 30 by default.
                    isMoving = false;
                    yield break; // Exit the coroutine completely
                }
            }
            else
            {
                // Moving towards the Minimum Position
                if (this.transform.position.z > minPos)
                {
                    Vector3 direction = new Vector3(0, 0, 1);
                    rb.MovePosition(this.transform.position - direction * Time.fixedDeltaTime * speed);
                }
                else
                {
                    // --- REACHED DESTINATION ---
                    // Flip the target direction for the next trip
                    gameManager.leftEnd = true;
                    // Tell the GameManager the train is now waiting
                    gameManager.trainWaiting = true;
                    // Set a new random waiting time for the next departure
                    gameManager.trainWaitTime = Random.Range(waitMin, waitMax);
                    isMoving = false;
                    yield break; // Exit the coroutine completely
                }
            }

            // Wait for the next physics update before moving again
            yield return new WaitForFixedUpdate();
        }
    }
}
