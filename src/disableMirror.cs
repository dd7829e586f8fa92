/*
 * Registers up to three mirror cameras in gameManager.allMirrors when the object is first enabled,
 * skipping any that are unassigned.
 */
using UnityEngine;

public class disableMirror : MonoBehaviour
{
    [SerializeField] private GameManager gameManager;
    [SerializeField] private Camera mirror1;
    [SerializeField] private Camera mirror2;
    [SerializeField] private Camera mirror3;

    /// <summary>
    /// Set after the first OnEnable, so later re-enables do not add the same cameras to the list
    /// again.
    /// </summary>
    private bool done;

    private void OnEnable()
    {
        if (!done)
        {
            if (mirror1 != null)
            {
                gameManager.allMirrors.Add(mirror1);
            }
            if (mirror2 != null)
            {
                gameManager.allMirrors.Add(mirror2);
            }
            if (mirror3 != null)
            {
                gameManager.allMirrors.Add(mirror3);
            }
            done = true;
        }
        

    }
}
