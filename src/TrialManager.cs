/*
 * Runs the free-trial activation flow in the Drive scene when GameManager.monthlySub is true.
 * Outside Drive, or when that flag is false, it hides its UI and destroys itself. Otherwise it
 * refreshes the UI from a stored PlayerPrefs flag and, on the first launch only, asks the server
 * to register this device. The reply's status decides the outcome: success and exists both set the
 * flag, but only success unlocks by writing tempsub 0, while locking writes tempsub 1. After every
 * change, GameManager and LevelChanger are told to re-read the subscription state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;

public class TrialManager : MonoBehaviour
{
    private const string ActivationBaseURL = "https://trial-activation.example/wp-admin/admin-ajax.php"; 
    /// <summary>
    /// Holds 1 once activation has finished with a success or exists reply, or after TrialStart.
    /// </summary>
    private const string TrialStatusKey = "K53TrialActivated"; 
    /// <summary>
    /// Set before the first automatic attempt, so a failed auto activation is not retried on later
    /// launches; the button can still retry.
    /// </summary>
    private const string AutoTrialAttemptKey = "HasAttemptedAutoTrial"; 
    private const string TargetSceneName = "Drive";

    private const string LogicActionKey = "k53_trial_activation";

    /// <summary>
    /// Shape of the JSON reply for JsonUtility; status is compared against success and exists.
    /// </summary>
    [System.Serializable]
    private class ServerResponse { public string status; public string message; }

    [Header("UI References")]
    public Button activateTrialButton;
    public Text statusText;

    public static TrialManager Instance { get; private set; }

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
    }

    void Start()
    {
        if (SceneManager.GetActiveScene().name != TargetSceneName)
        {
            UnityEngine.Debug.Log("TrialManager: Not in 'Drive' scene. Shutting down.");
            Destroy(gameObject);
            return;
        }

        // Without a GameManager, the trial logic still runs; only the subscription check is
        // skipped.
        GameManager gm = FindObjectOfType<GameManager>();
        if (gm != null)
        {
            if (!gm.monthlySub)
            {
                UnityEngine.Debug.Log("TrialManager: monthlySub is false. Trial logic disabled.");
                if (activateTrialButton != null) activateTrialButton.gameObject.SetActive(false);
                if (statusText != null) statusText.gameObject.SetActive(false);
                Destroy(gameObject);
                return;
            }
        }
        else { UnityEngine.Debug.LogWarning("TrialManager: GameManager not found. Cannot verify subscription status."); }

        // Runs first so the UI reflects the stored state before any automatic activation changes
        // it.
        CheckTrialState();

        // Auto-trigger on first launch only
        if (!IsTrialActiveLocally() && PlayerPrefs.GetInt(AutoTrialAttemptKey, 0) == 0)
        {
            UnityEngine.Debug.Log("TrialManager: First run detected. Auto-activating trial...");
            PlayerPrefs.SetInt(AutoTrialAttemptKey, 1);
            PlayerPrefs.Save();
            ActivateTrial(); 
        }
    }

    private void CheckTrialState()
    {
        if (IsTrialActiveLocally())
        {
            if (activateTrialButton != null) activateTrialButton.interactable = false;

            // The flag alone does not show the active text: tempsub must be 0 and tempsubtime
            // positive. A missing tempsubtime reads as 0, so it shows the upgrade message.
            if (PlayerPrefs.GetInt("tempsub") == 0 && PlayerPrefs.GetFloat("tempsubtime") > 0)
            {
                if (statusText != null) statusText.text = "Trial is active.";
            }
            else
            {
                 if (statusText != null) statusText.text = "Trial ended - Kindly Upgrade";
            }

            // Leaves tempsub untouched and only asks the managers to refresh from what is stored.
            ApplyLoadedTrialState();
        }
        else
        {
            if (activateTrialButton != null) activateTrialButton.interactable = true;
            if (statusText != null) statusText.text = "Activate your free trial.";
            LockTrialFeatures();
        }
    }

    private void ApplyLoadedTrialState()
    {
        UnityEngine.Debug.Log("Trial is active. Applying loaded trial state.");
        
        GameManager gm = FindObjectOfType<GameManager>();
        if (gm != null) gm.CheckSubscriptionStatus();

        LevelChanger lc = FindObjectOfType<LevelChanger>();
        if (lc != null) lc.UpdateVehicleUIState();        
    }

    public void ActivateTrial()
    {
        // A device that is already flagged never contacts the server again from here.
        if (IsTrialActiveLocally()) return;

        if (activateTrialButton != null) activateTrialButton.interactable = false;
        if (statusText != null) statusText.text = "Connecting to server...";

        StartCoroutine(CheckTrialStatusOnServer());
    }

    IEnumerator CheckTrialStatusOnServer()
    {
        // With no network, the button is restored and PlayerPrefs stays untouched.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (statusText != null) statusText.text = "No internet connection. Please connect to activate your trial.";
            if (activateTrialButton != null) activateTrialButton.interactable = true;
            yield break;
        }

        string uniqueDeviceId = SystemInfo.deviceUniqueIdentifier;

        WWWForm form = new WWWForm();
        form.AddField("device_id", uniqueDeviceId);
        form.AddField("action", LogicActionKey);

        // Appends Time.time so each request URL differs, for example ?t=12.5; the device id and
        // action travel in the form body.
        string finalURL = ActivationBaseURL + "?t=" + Time.time.ToString();

        using (UnityWebRequest www = UnityWebRequest.Post(finalURL, form))
        {
            // In seconds; a timeout ends as a non-success result and takes the connection-failed
            // branch.
            www.timeout = 10;
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                UnityEngine.Debug.LogError($"Error: {www.error} | Response Code: {www.responseCode} | URL: {finalURL}");
                string errorMessage = "Connection failed. Please check internet.";
                if (statusText != null) statusText.text = errorMessage;
                if (activateTrialButton != null) activateTrialButton.interactable = true;
            }
            else
            {
                string jsonResponse = www.downloadHandler.text;

                try
                {
                    // Malformed JSON makes JsonUtility throw ArgumentException, which the catch
                    // below turns into a retryable error.
                    ServerResponse response = JsonUtility.FromJson<ServerResponse>(jsonResponse);

                    if (response.status == "success")
                    {
                        UnityEngine.Debug.Log("Server Response: " + response.message);
                        if (statusText != null) statusText.text = "Trial activated!";
                        
                        PlayerPrefs.SetInt(TrialStatusKey, 1);
                        PlayerPrefs.Save();
                        UnlockTrialFeatures(); 
                    }
                    else if (response.status == "exists")
                    {
                         UnityEngine.Debug.LogWarning("Server Response: " + response.message);
                         if (statusText != null) statusText.text = "This device has already used a trial.";
                         // The flag is set even though the trial is refused, so later launches
                         // skip the server and CheckTrialState shows the ended text.
                         PlayerPrefs.SetInt(TrialStatusKey, 1); 
                         PlayerPrefs.Save();
                         LockTrialFeatures();
                    }
                    else
                    {
                        // Any other status leaves the flag unset and re-enables the button for a
                        // retry.
                        UnityEngine.Debug.LogError($"Server Logic Error: {response.message}");
                        if (statusText != null) statusText.text = $"Server error: {response.message}";
                        if (activateTrialButton != null) activateTrialButton.interactable = true;
                    }
                }
                catch (ArgumentException)
                {
                    UnityEngine.Debug.LogError("JSON Parse Error: Server returned non-JSON data.");
                    if (statusText != null) statusText.text = "Server returned invalid data. Check server logs.";
                    if (activateTrialButton != null) activateTrialButton.interactable = true;
                }
            }
        }
    }
    
    /// <summary>
    /// Grants the trial locally without a server call; the effect matches a success reply.
    /// </summary>
    public void TrialStart() 
    {
        if (statusText != null) statusText.text = "Trial activated!";
        PlayerPrefs.SetInt(TrialStatusKey, 1);
        PlayerPrefs.Save();
        UnlockTrialFeatures();
    }

    public bool IsTrialActiveLocally() { return PlayerPrefs.GetInt(TrialStatusKey, 0) == 1; }

    private void UnlockTrialFeatures()
    {
        UnityEngine.Debug.Log("TRIAL FEATURES UNLOCKED!"); 
        // 0 is the value CheckTrialState reads as active, together with a positive tempsubtime.
        PlayerPrefs.SetInt("tempsub", 0);
        
        GameManager gm = FindObjectOfType<GameManager>();
        // Only unlocking triggers a restart through GameManager; locking only refreshes state.
        if (gm != null) { gm.CheckSubscriptionStatus(); gm.InvokeRestartForTrial(); }

        LevelChanger lc = FindObjectOfType<LevelChanger>();
        if (lc != null) lc.UpdateVehicleUIState();
    }

    private void LockTrialFeatures()
    {
        UnityEngine.Debug.Log("TRIAL FEATURES LOCKED.");
        PlayerPrefs.SetInt("tempsub", 1);

        GameManager gm = FindObjectOfType<GameManager>();
        if (gm != null) gm.CheckSubscriptionStatus();

        LevelChanger lc = FindObjectOfType<LevelChanger>();
        if (lc != null) lc.UpdateVehicleUIState();
    }
}
