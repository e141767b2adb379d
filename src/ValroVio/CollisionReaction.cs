using UnityEngine;

namespace ValroVio {
	[RequireComponent(typeof(Collider))]
	public class CollisionReaction : MonoBehaviour {
		public UITweener tween;
		public bool updateLocalPosition = true;
		public Transform localTarget;

		TweenPosition tweenPos;
		Vector3 startPos;

		void Start() {
			tween.enabled = false;
			
			if (updateLocalPosition) {
				tweenPos = tween as TweenPosition;
				if (localTarget != null) startPos = localTarget.localPosition;
			}

			EventManager.OnGameStart += OnGameStart;
		}

		void OnDestroy() {
			EventManager.OnGameStart -= OnGameStart;
		}

		void OnGameStart() {
			if (updateLocalPosition && localTarget != null) {
				localTarget.localPosition = startPos;
			}
		}

		void Update() {
			if (localTarget == null) return;
			if (tweenPos == null) return;

			if (updateLocalPosition && tweenPos.isActiveAndEnabled) {
				localTarget.localPosition = startPos + tweenPos.value;
			}
		}

		void OnCollisionEnter(Collision col) {
			if (col.gameObject.GetComponent<Player>() != null) {
				// The resting position is taken at a contact while the tween rests, so the offset
				// adds to where the target is now and never to an offset still being played.
				if (localTarget != null && !tween.enabled) startPos = localTarget.localPosition;
				tween.PlayForward();
			}
		}

		void OnCollisionExit(Collision col) {
			if (col.gameObject.GetComponent<Player>() != null) {
				tween.PlayReverse();
			}
		}
	}
}
