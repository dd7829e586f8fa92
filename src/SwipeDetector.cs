using UnityEngine;

/// <summary>
/// Swipe control for the indicator switch. GameManager takes its centre (off) sprite when the
/// switch is reset.
/// </summary>
public class SwipeDetector : MonoBehaviour
{
    public Sprite middleSprite;
}
