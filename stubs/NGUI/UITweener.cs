// Stand-in for NGUI's UITweener: moves a factor 0..1 over frames and hands the eased value to the subclass.
using System.Collections.Generic;
using UnityEngine;
using AnimationOrTween;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float factor;
	float sign = 1f;
	bool begun;
	float waited;

	public Direction direction
	{
		get { return sign < 0f ? Direction.Reverse : Direction.Forward; }
	}

	void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!begun)
		{
			begun = true;
			waited = 0f;
		}
		if (waited < delay)
		{
			waited += dt;
			if (waited < delay)
			{
				return;
			}
		}

		factor += (duration > 0f ? 1f / duration : 1000f) * sign * dt;

		if (style == Style.Loop)
		{
			if (factor > 1f)
			{
				factor -= Mathf.Floor(factor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (factor > 1f)
			{
				factor = 1f - (factor - Mathf.Floor(factor));
				sign = -sign;
			}
			else if (factor < 0f)
			{
				factor = -factor;
				factor -= Mathf.Floor(factor);
				sign = -sign;
			}
		}

		if (style == Style.Once && (duration <= 0f || (sign > 0f && factor >= 1f) || (sign < 0f && factor <= 0f)))
		{
			factor = Mathf.Clamp01(factor);
			Sample(factor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			Sample(factor, false);
		}
	}

	protected void Sample(float f, bool isFinished)
	{
		float val = Mathf.Clamp01(f);
		switch (method)
		{
			case Method.EaseIn:
				val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
				break;
			case Method.EaseOut:
				val = Mathf.Sin(0.5f * Mathf.PI * val);
				break;
			case Method.EaseInOut:
				val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
				break;
			case Method.BounceIn:
				val = Bounce(val);
				break;
			case Method.BounceOut:
				val = 1f - Bounce(1f - val);
				break;
		}
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
	}

	// The usual bounce curve: four falling arcs that reach 1 at t = 1.
	static float Bounce(float t)
	{
		const float k = 7.5625f;
		if (t < 1f / 2.75f)
		{
			return k * t * t;
		}
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return k * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return k * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return k * t * t + 0.984375f;
	}

	protected abstract void OnUpdate(float f, bool isFinished);

	/// <summary>
	/// Play only re-enables the tween and leaves the first step to the next frame's Update, whereas
	/// NGUI's UITweener calls Update inside Play so the first sample is taken at once.
	/// </summary>
	void Play(bool forward)
	{
		sign = forward ? 1f : -1f;
		if (!enabled)
		{
			enabled = true;
			begun = false;
		}
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void ResetToBeginning()
	{
		begun = false;
		factor = sign < 0f ? 1f : 0f;
		Sample(factor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		onFinished.Clear();
		onFinished.Add(new EventDelegate(del));
	}

	// Starts a fresh Once tween of type T on go (reusing one already there), as the subclasses' Begin helpers do.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		// The animationCurve and method set earlier on a reused tweener are kept here, unlike
		// NGUI's Begin, which puts animationCurve back to its default curve.
		comp.begun = false;
		comp.duration = duration;
		comp.factor = 0f;
		comp.sign = 1f;
		comp.style = Style.Once;
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}

	protected void FinishAtOnce()
	{
		Sample(1f, true);
		enabled = false;
	}
}
