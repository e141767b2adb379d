using UnityEngine;
using System.Collections;

namespace ValroVio {

  /// <summary>
  /// Turns off near-far clipping planes while rendering.
  /// </summary>
  [RequireComponent (typeof (Camera))]
  public class PreRenderNoClipping : MonoBehaviour {
    private IEnumerator Start () {
      Camera cam = GetComponent<Camera>();
      float farDefault = cam.farClipPlane;
      // The far plane is raised only for the first rendered frame, then restored.
      cam.farClipPlane = 99999;
      yield return new WaitForEndOfFrame();
      cam.farClipPlane = farDefault;
    }
  }
}
