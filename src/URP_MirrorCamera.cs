using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

/// <summary>
/// Rear-view camera whose image is flipped left to right by its projection matrix.
/// </summary>
[RequireComponent(typeof(Camera))]
public class URP_MirrorCamera : MonoBehaviour
{
    [Tooltip("Set the layers that the mirror camera should render.")]
    public LayerMask cullingMask = -1; // -1 = Everything

    [Tooltip("Defines the position and size of the mirror on the screen. X and Y are position from the bottom-left, W and H are width and height.")]
    public Rect viewportRect = new Rect(0f, 0f, 1f, 1f);

    private Camera cam;

    void Awake()
    {
        // Get the camera component
        cam = GetComponent<Camera>();

        // Set initial camera properties
        cam.cullingMask = cullingMask;
        cam.rect = viewportRect;

        // Ensure this script's GameObject has the correct tag for the mirror effect to work
        if (!CompareTag("MirrorCamera"))
        {
            Debug.LogWarning("Mirror Camera is missing the 'MirrorCamera' tag! Please add it in the Inspector for the mirror effect to work.", this);
        }
    }

    // URP sends no OnPreRender, so the flip runs from the pipeline's per-camera callbacks.
    void OnEnable()
    {
        RenderPipelineManager.beginCameraRendering += OnBeginCameraRendering;
        RenderPipelineManager.endCameraRendering += OnEndCameraRendering;
    }

    void OnDisable()
    {
        RenderPipelineManager.beginCameraRendering -= OnBeginCameraRendering;
        RenderPipelineManager.endCameraRendering -= OnEndCameraRendering;
    }

    /// <summary>
    /// The matrices are reset every frame before flipping; without the reset, multiplying by -1
    /// each frame would undo the flip every other frame. The flip reverses the triangle winding,
    /// so culling is inverted while this camera renders.
    /// </summary>
    void OnBeginCameraRendering(ScriptableRenderContext context, Camera camera)
    {
        if (camera != cam) return;

        // Return the camera to its automatically calculated view and projection matrices.
        cam.ResetWorldToCameraMatrix();
        cam.ResetProjectionMatrix();

        // Multiply the projection matrix by a scaling matrix.
        // This horizontally flips the image without changing the camera's physical location.
        cam.projectionMatrix *= Matrix4x4.Scale(new Vector3(-1, 1, 1));
        GL.invertCulling = true;
    }

    void OnEndCameraRendering(ScriptableRenderContext context, Camera camera)
    {
        if (camera == cam) GL.invertCulling = false;
    }

    // This ensures that if you change the viewport rect in the editor, it takes effect immediately.
    void OnValidate()
    {
        if (cam == null)
        {
            cam = GetComponent<Camera>();
        }
        // OnValidate can run in the editor before Awake, so the camera is fetched here when
        // needed.
        cam.rect = viewportRect;
    }
}
