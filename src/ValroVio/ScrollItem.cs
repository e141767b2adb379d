/*
 * On each EventManager page change, waits startDelay seconds and then fires the Animator's Pressed
 * and Release triggers. A new page change cancels a pending bounce and restarts the delay; it
 * listens only while enabled.
 */
namespace ValroVio {
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;

  public class ScrollItem : MonoBehaviour {
    public float startDelay = .5f;
    
    private Animator itemAnimator;

    void OnEnable () {
      itemAnimator = gameObject.GetComponent<Animator>();
      EventManager.OnPageChanged += OnPageChanged;
    }

    void OnDisable () {
      EventManager.OnPageChanged -= OnPageChanged;
    }

    void OnPageChanged () {
      StopAllCoroutines();
      StartCoroutine("Bounce");
    }

    IEnumerator Bounce () {
      yield return new WaitForSeconds(startDelay);

      itemAnimator.SetTrigger("Pressed");
      itemAnimator.SetTrigger("Release");
    }
  }
}
