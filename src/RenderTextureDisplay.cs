using UnityEngine;
using UnityEngine.UI; // Required for RawImage

/// <summary>
/// Shows a render texture through a UI RawImage; the texture is assigned once in Start, so swapping
/// either field later has no effect.
/// </summary>
public class RenderTextureDisplay : MonoBehaviour
{
    // Assign the UI RawImage component here
    public RawImage targetRawImage; 

    // Assign the Render Texture asset here
    public RenderTexture displayRenderTexture;

    void Start()
    {
        if (targetRawImage != null && displayRenderTexture != null)
        {
            // Set the texture of the RawImage to the Render Texture
            targetRawImage.texture = displayRenderTexture;
            Debug.Log($"Assigned Render Texture '{displayRenderTexture.name}' to Raw Image '{targetRawImage.name}'.");
        }
        else
        {
            // Both fields must be set; with either missing nothing is assigned and the image keeps
            // its old texture.
            Debug.LogError("Raw Image or Render Texture not assigned!");
        }
    }
}
