/*
 * A creature that stays idle until `Flee` is called. It then plays its fly animation and tweens
 * from its starting position toward `endOffset`, while its rotation tween starts from the starting
 * rotation. The pose captured in `Start` is restored on every pre-game event, and the `escaped`
 * flag makes `Flee` act once per game.
 */
using UnityEngine;

namespace ValroVio
{
	public class ZiplineCreature : MonoBehaviour
	{
		public Animator animator;
		private Vector3 startPos;
		public Vector3 endOffset;
		private Quaternion startRot;
		public TweenPosition tweenPos;
		public TweenRotation tweenRot;
		bool escaped = false;

		void Start ()
		{
			startPos = transform.position;
			startRot = transform.rotation;
			EventManager.OnPreGame += OnPreGame;
		}

		void OnDestroy ()
		{
			EventManager.OnPreGame -= OnPreGame;
		}

		void OnPreGame ()
		{
			transform.position = startPos;
			transform.rotation = startRot;
			escaped = false;
			animator.enabled = false;
			tweenPos.enabled = false;
			tweenRot.enabled = false;
			animator.CrossFade ("idle", 0.25f);
		}

		public void Flee ()
		{
			if (!escaped) {
				animator.enabled = true;
				animator.CrossFade ("flyforward", 0.25f);
				tweenPos.from = startPos;
				tweenPos.to = startPos + endOffset;
				tweenPos.enabled = true;
				tweenPos.ResetToBeginning ();
				tweenPos.PlayForward ();
				tweenRot.from = startRot.eulerAngles;
				tweenRot.enabled = true;
				tweenRot.ResetToBeginning ();
				tweenRot.PlayForward ();
				escaped = true;
			}
		}
	}
}
