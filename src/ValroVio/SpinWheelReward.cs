/*
 * Describes one wheel slot: its reward Type, id, amount and collect prefabs, plus active and
 * inactive visuals that Activate toggles opposite each other. Each slot starts inactive from
 * Awake.
 */
namespace ValroVio {
  using System;
  using UnityEngine;

  [RequireComponent(typeof(Collider))]
  public class SpinWheelReward : MonoBehaviour {
    public Transform activeState;
    public Transform inactiveState;
    public Type type;

    public string id;

    public int amount;

    public GameObject collectedPrefab;
    public GameObject collectedEndPrefab;
    public float collectDuration = 1f;

    void Awake() {
      Activate(false);
    }

    public void Activate(bool active) {
      if(activeState != null) {
        activeState.gameObject.SetActive(active);
      }
      if(inactiveState != null) { 
        inactiveState.gameObject.SetActive(!active);
      }
    }

    public enum Type {
      Star,
      Gem,
      Hat,
      SpinAgain
    }
  }
}
