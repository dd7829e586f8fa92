/*
 * Counts mirrors the player has looked at in mode 2. Each frame, if this renderer's bounds are
 * inside mainCamera's frustum while the RCC camera is in FPS mode, gameManager.mirrorCount goes up
 * once, and when it reaches exactly 3 checkedMirrors is set. The added flag blocks a recount until
 * mirrorCount is reset to 0.
 */
using UnityEngine;

public class k53mirror : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private Camera mainCamera;
    [SerializeField] private bool added;

    private void Update()
    {
        if (gameManager.mirrorCount == 0 && added)
        {
            added = false;
        }
        if (gameManager.mode == 2)
        {
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(mainCamera);
            Bounds bounds = GetComponent<Renderer>().bounds;
            if (GeometryUtility.TestPlanesAABB(planes, bounds) && !added && (RCC_Singleton<RCC_SceneManager>.Instance.activePlayerCamera.cameraMode == RCC_Camera.CameraMode.FPS))
            {
                gameManager.mirrorCount++;
                if (gameManager.mirrorCount == 3)
                {
                    gameManager.checkedMirrors = true;
                }
                added = true;
            }
        }

    }
}
