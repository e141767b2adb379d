// Stand-in for NGUI's UIButtonColor: keeps the button state (normal, pressed, disabled); tints nothing.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Pressed,
		Disabled,
	}

	public State state { get; set; }

	protected virtual void OnPress(bool isPressed)
	{
		if (!enabled || state == State.Disabled)
		{
			return;
		}
		state = isPressed ? State.Pressed : State.Normal;
	}
}
