using UnityEngine;

/// <summary>
/// Draggable gear shifter on the HUD. GameManager calls Initialize() once the vehicle and gearbox
/// are set up.
/// </summary>
public class DraggableShifter : MonoBehaviour
{
    /// <summary>
    /// Nothing to prepare yet: no caller relies on any state set here.
    /// </summary>
    public void Initialize()
    {
    }
}
