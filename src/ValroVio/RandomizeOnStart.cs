/*
 * On each game start, places every item at this object's position and rotation and makes it a
 * child of this object, then leaves exactly one item, chosen at random, active.
 */
using UnityEngine;

namespace ValroVio {
  /// <summary>
  /// Randomizes a set of objects on GameStart.
  /// </summary>
  public class RandomizeOnStart : MonoBehaviour {
    public Transform[] items;

    private void Awake () {
      EventManager.OnGameStart += OnGameStart;
    }

    private void OnDestroy () {
      EventManager.OnGameStart -= OnGameStart;
    }

    private void OnGameStart() {
      // The integer Random.Range excludes the upper bound, so each index from 0 to Length - 1 can
      // be chosen.
      int activeItem = Random.Range(0, items.Length);
      for (int i = 0; i < items.Length; ++i) {
        items[i].gameObject.SetActive(i == activeItem);
        items[i].parent = transform;
        items[i].transform.position = transform.position;
        items[i].transform.rotation = transform.rotation;
      }
    }
  }
}
