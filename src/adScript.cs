using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds one subscription ad's countdown text and close button, which GameManager takes over when
/// it shows the ad.
/// </summary>
public class adScript : MonoBehaviour
{
    public Text timerText;
    public GameObject closeButton;
}
