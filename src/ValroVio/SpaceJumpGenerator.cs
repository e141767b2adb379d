/*
 * Builds a vertical jump level over time: a starting platform, then platforms at random x and
 * rising y with stars above them, then a finish object at maxHeight. Each platform slides in from
 * the side edge and each spawn grows to its target scale by tween. Difficulty narrows the
 * platforms before the coroutine starts.
 */
using UnityEngine;
using System.Collections;

namespace ValroVio {
  
  /// <summary>
  /// Simple platform generator.
  /// </summary>
  public class SpaceJumpGenerator : MonoBehaviour {
    public Transform endPrefab;
    public Transform starPrefab;
    public Transform platformPrefab;
    public int minStarsPerPlatform;
    public float maxHeight = 200;
    public float minPlatformWidth = 2;
    public float maxPlatformWidth = 4;
    public float maxHorizontalOffset = 10;
    public float minVerticalOffset = 5;
    public float maxVerticalOffset = 10;
    public int maxStarsPerPlatform = 3;
    
    private void Start () {
      // adjust for difficulty
      if (LevelManager.Singleton != null) {
        // With CurrentDifficulty 0.25, the width range 2 to 4 becomes 1.5 to 3.
        minPlatformWidth *= 1F - LevelManager.Singleton.CurrentDifficulty;
        maxPlatformWidth *= 1F - LevelManager.Singleton.CurrentDifficulty;
      }
      
      StartCoroutine(Create());
    }
    
    private IEnumerator Create() {
      // add a starting platform
      Spawn(platformPrefab, 0, -2, 4, 1, 5);
      yield return new WaitForSeconds(0.5F);

      int totalStars = 0;
      
      float y = 10;
      // With maxHeight 200, rows stop before y reaches 190; each row is 5 to 10 units above the
      // last.
      while (y < maxHeight - 10) {
        float x = Random.Range(-maxHorizontalOffset, maxHorizontalOffset);
        // The half width is used directly as the x scale of the platform.
        float halfWidth = Random.Range(minPlatformWidth, maxPlatformWidth) / 2;
        var platform = Spawn(platformPrefab, x, y, halfWidth, 1, 5);
        
        // add some stars above the platform
        var stars = Random.Range(minStarsPerPlatform, maxStarsPerPlatform);
        float starGap = 2;
        float starY = y + starGap;
        for (var i = 0; i < stars; ++i) {
          // Caps stars for the whole level at StarsPerMinigame; without a LevelManager there is
          // no cap, as Start allows.
          if (LevelManager.Singleton == null || totalStars < LevelManager.Singleton.StarsPerMinigame) {
            Spawn(starPrefab, x, starY, 0.5F, 0.5F, 0.5F);
            starY += starGap;
            ++totalStars;
          }
        }
        
        // tween platform sliding into position
        Vector3 targetPos = platform.position;
        // The platform starts at the edge on its own side and slides to its random x over 0.5
        // seconds.
        if (targetPos.x < 0) {
          platform.position = new Vector3(-maxHorizontalOffset, targetPos.y, targetPos.z);
        } else {
          platform.position = new Vector3(maxHorizontalOffset, targetPos.y, targetPos.z);
        }
        
        TweenPosition.Begin(platform.gameObject, 0.5F, targetPos);

        // wait for object to come into view to start preventing stars
        yield return new WaitForSeconds(0.25F);
        y += Random.Range(minVerticalOffset, maxVerticalOffset);
      }
      
      // add finish
      Instantiate(endPrefab, Vector3.up * maxHeight, Quaternion.LookRotation(Vector3.up, Vector3.right));
    }

    /// <summary>
    /// Spawns at the given x and y with z 0, then tweens the scale to the given half sizes over
    /// 0.25 seconds.
    /// </summary>
    private Transform Spawn (Transform prefab, float x, float y, float halfWidth, float halfHeight, float halfDepth) {
      Vector3 pos = x * Vector3.right + y * Vector3.up;
      Transform spawned = Instantiate(prefab, pos, Quaternion.identity) as Transform;

      Vector3 scale = new Vector3(halfWidth, halfHeight, halfDepth);
      TweenScale.Begin(spawned.gameObject, 0.25F, scale);
      return spawned;
    }
  }
}
