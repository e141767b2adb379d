using UnityEngine;
using System.Collections.Generic;

namespace ValroVio {
	public class ForegroundElement : MonoBehaviour {
		/// <summary>
		/// Registry of all live elements searched by FindNearest.
		/// </summary>
		static List<ForegroundElement> targets = new List<ForegroundElement>();

		// designer tweaked variables
		public GameObject foregroundModel;
		public float targetDistance = 35;
		public bool orientForeground;

		// start and end position for our tween actions
		public Vector3 foregroundStartOffset = new Vector3(-15, 2, 2);
		public Vector3 foregroundEndOffset = new Vector3(15, 2, 2);

		// speed of animation from start to end offset
		public float foregroundDuration = 1.5f;

		// start position for our background tween action
		public Vector3 backgroundOffset = new Vector3(15, 0, 0);
		
		// speed of animation from start to end offset
		public float backgroundDuration = 0.5f;

		public Vector3 foregroundOrientation = new Vector3(1,0,0);
		public Vector3 foregroundStretch = Vector3.one;
		public Vector3 backgroundStretch = Vector3.one;

		public Transform cachedTransform;
		float startDir = 1;
		TweenPosition transition;
		Vector3 startPos;
		Vector3 startScale;
		Quaternion startRotation;

		bool completed;
		bool started;

		public bool Started { get { return started; } }

		void Awake() {
			EventManager.OnGameStart += OnGameStart;
			cachedTransform = transform;
			SetForegroundModelActive(false);
			startPos = cachedTransform.position;
			startRotation = cachedTransform.rotation;
			startScale = cachedTransform.localScale;
			// Registered in Awake, so disabled-at-start elements are still listed and FindNearest
			// filters by activeInHierarchy.
			targets.Add(this);
		}

		void OnDestroy() {
			targets.Remove(this);
			EventManager.OnGameStart -= OnGameStart;
		}

		void OnGameStart() {
			SetForegroundModelActive(false);
			cachedTransform.position = startPos;
			cachedTransform.localScale = startScale;
			cachedTransform.rotation = startRotation;

			if (collider != null) collider.enabled = true;
			started = false;
			completed = false;
			if (transition != null) {
				// An unfinished tween is destroyed so its finish callback cannot run after the
				// reset.
				Destroy(transition);
				transition = null;
			}
		}

		public void TransitionForeground() {
			// avoid duplicated calls from checks elsewhere
			if (started) return;

			if (Player.Singleton == null) {
				return;
			}
			if (foregroundModel == null) {
				// early out for case where no foreground model was set
				return;
			}

			var ge = GetComponent<GameEnt>();
			// Entity behaviour and collider stay off until the background slide finishes.
			if (ge != null) ge.enabled = false;

			// Offsets flip on x so the model sweeps the same way relative to which side of the
			// player this element sits.
			startDir = PlayerDirection;

			// Positions are relative to the Foreground singleton's transform, which must exist
			// here.
			Vector3 playerRelative = Foreground.Singleton.cachedTransform.position;

			// final rendering position for foreground element
			Vector3 foregroundTarget = playerRelative + Foreground.Singleton.cachedTransform.rotation*MultiplyX(foregroundEndOffset, startDir);

			// place foreground element into initial position
			foregroundModel.transform.parent = null;
			foregroundModel.transform.position = playerRelative + Foreground.Singleton.cachedTransform.rotation*MultiplyX(foregroundStartOffset, startDir);
			if (orientForeground) foregroundModel.transform.rotation = Quaternion.LookRotation(foregroundOrientation.normalized);
			
			// start tween transition
			TweenPosition tween = TweenPosition.Begin(foregroundModel, foregroundDuration, foregroundTarget);
			tween.method = UITweener.Method.Linear;
			tween.style = UITweener.Style.Once;
			tween.ignoreTimeScale = false;
			tween.worldSpace = true;
			transition = tween;

			// add callback to finish action after tween has completed
			EventDelegate.Add(tween.onFinished, FinishedForegroundTransition);

			if (collider != null) collider.enabled = false;
			SetForegroundModelActive(true);
			started = true;
		}

		/// <summary>
		/// An element exactly level with the player counts as behind, giving -1.
		/// </summary>
		float PlayerDirection { get { return (cachedTransform.position.x - Player.Singleton.cachedTransform.position.x > 0)?1:-1; } }
		Vector3 MultiplyX(Vector3 v, float s) { return new Vector3(v.x*s, v.y, v.z); }

		void TransitionBackground() {
			if (completed) return;

			// move object back to original position
			cachedTransform.position = startPos + MultiplyX(backgroundOffset,startDir);
			cachedTransform.rotation = startRotation;
			Vector3 backgroundScale;
			backgroundScale.x = backgroundStretch.x*startScale.x;
			backgroundScale.y = backgroundStretch.y*startScale.y;
			backgroundScale.z = backgroundStretch.z*startScale.z;
			cachedTransform.localScale = backgroundScale;

			// start tween transition
			TweenPosition tween = TweenPosition.Begin(gameObject, backgroundDuration, startPos, true);
			tween.method = UITweener.Method.EaseIn;
			tween.style = UITweener.Style.Once;
			tween.ignoreTimeScale = false;
			transition = tween;

			// add callback to finish action after tween has completed
			EventDelegate.Add(tween.onFinished, FinishedBackgroundTransition);
		}

		void FinishedForegroundTransition() {
			// hide foreground model
			SetForegroundModelActive(false);

			// start reverse tween
			if (started) TransitionBackground();
		}

		void FinishedBackgroundTransition() {
			// normalize state when transition has finished
			if (started) {
				if (collider != null) collider.enabled = true;
				// completed stops the background slide running again before the next game start.
				completed = true;
				cachedTransform.localScale = startScale;
				var ge = GetComponent<GameEnt>();
				if (ge != null) ge.enabled = true;
			}
		}

		void SetForegroundModelActive(bool active) {
			// don't disable if object is the same as parent - code relies on ForegroundElement staying alive
			if (foregroundModel != null && foregroundModel != gameObject) foregroundModel.SetActive(active);
		}

		/// <summary>
		/// Returns the element with the smallest x gap from pos that lies within minDistance..its
		/// own targetDistance and under 10 units away in y, or null.
		/// </summary>
		public static ForegroundElement FindNearest(Vector3 pos, float minDistance = 0, float maxDistance = Mathf.Infinity) {
			float distance = maxDistance;
			ForegroundElement target = null;

			int count = targets.Count;
			for (int i = 0; i < count; ++i) {
				var elem = targets[i];
				if (elem.gameObject.activeInHierarchy && !elem.started) {
					float xDiff = Mathf.Abs(elem.cachedTransform.position.x - pos.x);
					float yDiff = Mathf.Abs(elem.cachedTransform.position.y - pos.y);
					if (xDiff >= 0 && yDiff < 10 && xDiff < distance && xDiff >= minDistance && xDiff <= elem.targetDistance) {
						distance = xDiff;
						target = elem;
					}
				}
			}

			return target;
		}
	}
}
