// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget or panel on the same object (kept here if neither).
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float ownAlpha = 1f;

	public float value
	{
		get
		{
			UIRect rect = GetComponent<UIRect>();
			return rect != null ? rect.alpha : ownAlpha;
		}
		set
		{
			UIRect rect = GetComponent<UIRect>();
			if (rect != null)
			{
				rect.alpha = value;
			}
			else
			{
				ownAlpha = value;
			}
		}
	}

	protected override void OnUpdate(float f, bool isFinished)
	{
		value = Mathf.Lerp(from, to, f);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.FinishAtOnce();
		}
		return comp;
	}
}
