/*
 * Extends UIButton so that while it is held down, OnButtonDown fires on every Update frame rather
 * than once per press.
 */
namespace ValroVio {
  using UnityEngine;

  public class PressDownButton : UIButton {

    private bool isPressed = false;

    public delegate void ButtonDown();
    public event ButtonDown OnButtonDown;

    protected override void OnPress(bool pressed) {
      base.OnPress(pressed);
      isPressed = pressed;
    }

    public new void Update() {
      if (isPressed) {
        if (OnButtonDown != null) {
          OnButtonDown.Invoke();
        }
      }
    }
  }

}
