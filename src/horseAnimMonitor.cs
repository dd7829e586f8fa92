/*
 * Activates AIobj while it is within minDist of playerPos and deactivates it when it is farther,
 * comparing squared distances, so the default 100 becomes 10000. After the game has ended the
 * distance is no longer updated, so the object keeps its last state.
 */
using UnityEngine;

public class horseAnimMonitor : MonoBehaviour
{
  public GameObject AIobj;
  public Transform playerPos;
  [SerializeField] private GameManager gameManager;
  [SerializeField] private float minDist = 100;
  [SerializeField] private float dist;
  private float squaredMinDistThreshold;

  void Awake()
  {
      squaredMinDistThreshold = minDist * minDist;
  }

 void Update()
  {
      if (!gameManager.gameEnded)
      {
            dist = (AIobj.transform.position - playerPos.position).sqrMagnitude;
      }

      if (dist < squaredMinDistThreshold)
      {
            if (!AIobj.activeSelf)
            {
                AIobj.SetActive(true);
            }
      }
      else
      {
          if (AIobj.activeSelf)
            {
                AIobj.SetActive(false);
            }     
      }
  }
}
