using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Logs whether an Inspector-assigned sprite is present, and if so puts it on an Image at Start.
/// </summary>
public class ImageTester : MonoBehaviour
{
    // This is the most direct way to assign a sprite. Drag the asset here.
    [Header("Drag 'sign_yield.png' from Project Window here")]
    public Sprite mySprite;
    
    public Image targetImage;

    void Start()
    {
        Debug.Log("--- DIRECT REFERENCE TEST RUNNING ---");

        // Check if the variable is NOT null.
        if (mySprite != null)
        {
            Debug.Log("SUCCESS! The 'mySprite' variable is not null. Assigning it now.");
            // targetImage is not checked, so an unassigned Image throws here.
            targetImage.sprite = mySprite;
        }
        else
        {
            Debug.LogError("FAILURE! The 'mySprite' variable is null. This means you either didn't drag the sprite into the Inspector slot, or Unity is failing to recognize the asset as a Sprite at a fundamental level.");
        }
    }
}
