using UnityEngine;

/// <summary>
/// Component on the repair prompt (GameManager's miniFix); GameManager only turns it on and off.
/// </summary>
public class MiniMapComponent : MonoBehaviour
{
}
