/*
 * Shows an on-screen arrow for a HyperspaceMovement target once the ship's Distance exceeds the
 * target's. The arrow sits on an ellipse around the screen centre, at the angle between the ship's
 * and the target's Offset, and its scale pulses. LateUpdate asks IsOutsideView, toggles the arrow,
 * then positions, rotates and scales it.
 */
namespace ValroVio {
  using UnityEngine;

  public class RadialWorldObjectIndicator : MonoBehaviour {
    public Transform indicator;
    public HyperspaceMovement worldTarget;

    public float minScale = 0.5f;
    public float maxScale = 1.0f;
    public float bounceSpeed = 100f;

    /// <summary>
    /// Phase fed to Mathf.Sin; taking its absolute value keeps the scale between minScale and
    /// maxScale.
    /// </summary>
    private float t = 0f;

    void Awake() {
      if (indicator != null) {
        indicator.gameObject.SetActive(false);
      }
    }

    void LateUpdate() {
      bool isVisible = IsOutsideView();
      // IsOutsideView returns false when indicator is null, so nothing below this check runs
      // without one.
      if (indicator != null) {
        indicator.gameObject.SetActive(isVisible);
      }

      if (!isVisible) {
        return;
      }

      // update indicator position on screen
      float angle = Mathf.DeltaAngle(HyperspaceShip.Singleton.Offset, this.worldTarget.Offset);
      Camera curCamera = GameInterface.Singleton.uiCamera;
      Vector3 displayVector = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
      // The ellipse radii are 0.75*aspect across and 0.65 up, raised by 0.125; e.g. angle 90 gives
      // (0, 0.775).
      Vector3 indicatorPosition = new Vector3(0.75f * curCamera.aspect * displayVector.x, 0.125f + 0.65f * displayVector.y, 0f);
      indicator.position = indicatorPosition;
      indicator.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

      float distFromTarget = (HyperspaceShip.Singleton.Distance - this.worldTarget.Distance);
      // The pulse slows as the distance grows: at a distance of 10 the rate halves (1 + 0.1*10 =
      // 2).
      this.t += bounceSpeed * Time.deltaTime / (1f + 0.1f * distFromTarget);
      this.indicator.localScale = Vector3.one * (minScale + (maxScale - minScale) * Mathf.Abs(Mathf.Sin(this.t)));
    }

    private bool IsOutsideView() {
      if (this.worldTarget == null) {
        return false;
      }

      GameInterface curGameInterface = GameInterface.Singleton;
      if (curGameInterface == null) {
        return false;
      }

      Camera curCamera = curGameInterface.uiCamera;
      if (curCamera == null) {
        return false;
      }

      if (indicator == null) {
        return false;
      }
      
      HyperspaceShip ship = HyperspaceShip.Singleton;
      if (ship == null) {
        return false;
      }

      // Every missing reference above yields false, so the arrow hides instead of failing.
      return ship.Distance > this.worldTarget.Distance;
    }
  }
}
