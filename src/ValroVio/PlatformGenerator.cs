/*
 * Builds a chain of platform instances ahead of the player along +x. Start fills the level up to
 * generateAheadDistance, then CheckNext runs every 0.5 seconds to extend it. Each platform starts
 * at the end of the previous one, shifted by a random amount, and endPos moves to its right edge.
 */
using UnityEngine;

namespace ValroVio {
  /// <summary>
  /// Simple platform generator.
  /// </summary>
  public class PlatformGenerator : MonoBehaviour {
    public Transform platformPrefab;
    public float maxHorizontalOffset = 5;
    public float minHorizontalOffset = 1;
    public float minVerticalOffset = -5;
    public float maxVerticalOffset = 5;
    public float generateAheadDistance = 100;
    
    private Vector3 endPos;

    private void Awake () {
      endPos = transform.position;
    }

    private void Start () {
      // generate initial platforms
      while (CheckNext()) {}
      InvokeRepeating("CheckNext", 0.5F, 0.5F);
    }

    private bool CheckNext () {
      if (Player.Singleton != null) {
        // Adds one platform while the player is within generateAheadDistance of endPos; with no
        // player, nothing is generated.
        if (Player.Singleton.cachedTransform.position.x > endPos.x - generateAheadDistance) {
          GenerateNext();
          return true;
        }
      }

      return false;
    }

    private void GenerateNext () {
      Transform next = Instantiate(platformPrefab, endPos, Quaternion.identity) as Transform;
      next.position += Vector3.right * Random.Range(minHorizontalOffset, maxHorizontalOffset) +
        Vector3.up * Random.Range(minVerticalOffset, maxVerticalOffset);
      endPos = next.position;

      if (next.collider != null) {
        // Moves endPos past the platform's collider width, so the next gap is measured from its
        // right edge.
        endPos += Vector3.right * next.collider.bounds.size.x;
      }
    }
  }
}
