using UnityEngine;

namespace ValroVio
{
	/// <summary>
	/// On first player touch, plays target's TweenPosition from startOffset below its placed spot
	/// up to where it sits.
	/// </summary>
	[RequireComponent (typeof(Collider))]
	public class MoveTrigger : MonoBehaviour
	{
		public Transform target;
		public Vector3 startOffset = new Vector3(0.0f, -25.0f, 0.0f);

		TweenPosition tween;
		bool started;
		
		void Awake ()
		{
			if (target != null) {
				tween = (TweenPosition)target.GetComponent(typeof(TweenPosition));
				if (tween != null) {
					// Both ends are world positions; from must be set before SetEndToCurrentValue
					// captures the placed position as the end.
					tween.worldSpace = true;
					tween.from = target.position + startOffset;
					tween.SetEndToCurrentValue();
					// Snaps target to the start offset so it is hidden until triggered.
					tween.ResetToBeginning();
				}
			}
			
			EventManager.OnGameStart += OnGameStart;
		}
		
		void OnDestroy ()
		{
			EventManager.OnGameStart -= OnGameStart;
		}
		
		void OnGameStart ()
		{
			started = false;
			if (tween != null) {
				tween.ResetToBeginning();
			}
		}
		
		void OnTriggerEnter (Collider otherCollider)
		{
			Player player = (Player)otherCollider.GetComponent(typeof(Player));
			if (player != null) {
				Begin();
			}
		}
		
		void Begin ()
		{
			// Plays once per run; game start clears started and resets the tween.
			if (!started && tween != null) {
				tween.PlayForward();
				started = true;
			}
		}
	}
}
