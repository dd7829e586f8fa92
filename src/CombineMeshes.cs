/*
 * Merges the meshes of this object and its children into one mesh in world space, assigns it to
 * this object's MeshFilter, and hides the source objects.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]

public class CombineMeshes : MonoBehaviour
{
    void Start()
    {
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[meshFilters.Length];

        int i = 0;
        while (i < meshFilters.Length)
        {
            combine[i].mesh = meshFilters[i].sharedMesh;
            combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
            // GetComponentsInChildren includes this object's own MeshFilter, so this loop also
            // deactivates this object.
            meshFilters[i].gameObject.SetActive(false);

            i++;
        }

        Mesh combinedMesh = new Mesh();
        combinedMesh.CombineMeshes(combine);
        transform.GetComponent<MeshFilter>().sharedMesh = combinedMesh;
        // Turns this object back on after the loop deactivated it, so the combined mesh is
        // visible.
        transform.gameObject.SetActive(true);
    }
}
