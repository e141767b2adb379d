/*
 * Shows a value as a row of slot transforms, each scaled to full size when its index is below the
 * value and to zero otherwise, with TweenScale tweens. Start sets the value to the slot count,
 * SetUnitValue grows or shrinks slots, BeatSlots pulses a range, and StopBeating disables the
 * scale tweens on every slot.
 */
using UnityEngine;

public class UnitProgressBar : MonoBehaviour {

	public Transform[] slots;
	private int currentValue;
	public int CurrentValue 
	{
		get
		{
			return currentValue;
		}
	}
	
	void Start () 
	{
		// Starts full: the value equals the slot count, without touching any slot's scale.
		this.currentValue = slots.Length;
	}
	
	/// <summary>
	/// Pulses slots from start up to but not including end, so start 1 and end 3 beats slots 1 and
	/// 2; each ping-pongs between 0.75 and full scale every 0.25 seconds after the delay.
	/// </summary>
	public void BeatSlots(int start, int end, float delay)
	{
		for(int i = start; i < end ; i++)
		{
			TweenScale tween = TweenScale.Begin(slots[i].gameObject, 0.25f, Vector3.one);
			tween.from = Vector3.one * 0.75f;
			tween.style = UITweener.Style.PingPong;
			tween.method = UITweener.Method.EaseInOut;
			tween.delay = delay;
		}
	}
	
	public void StopBeating()
	{
		for(int i = 0; i < slots.Length ; i++)
		{
			DisableTweens(slots[i].gameObject);
		}
	}
	
	/// <summary>
	/// With five slots and value 3, slots 0–2 grow and 3–4 shrink; slots already at their target
	/// start no tween, and the value is stored as given, not clamped.
	/// </summary>
	public void SetUnitValue(int value)
	{
		currentValue = value;
		for(int i = 0; i < slots.Length; i++)
		{
			if(i < value)
			{
				if(slots[i].localScale != Vector3.one)
				{
					TweenScale.Begin(slots[i].gameObject, 0.25f, Vector3.one);
				}
			}
			else
			{
				if(slots[i].localScale != Vector3.zero)
				{
					TweenScale.Begin(slots[i].gameObject, 0.25f, Vector3.zero);		
				}
			} 
		}
	}

	/// <summary>
	/// Disabled components get no more Update calls, so a running scale tween stops at whatever
	/// scale it reached.
	/// </summary>
	private void DisableTweens(GameObject target)
	{
		TweenScale[] tweenArray = target.GetComponents<TweenScale>();
		for(int i = 0; i < tweenArray.Length; i++)
		{
			tweenArray[i].enabled = false;
		}
	}
}
