/*
 * Keeps a creature at its start pose and reacts to the player's horizontal distance while the
 * creature is on screen. Within moveProximity it starts its movement tween once. Within
 * startledProximity it also flees once, playing the startled animation and tweens. LateUpdate
 * rebuilds the pose every frame from the stored start position plus the tween values, so the
 * tweens act as offsets rather than absolute positions. The OnPreGame event puts pose, flags and
 * tweens back to their starting state, and Start must run first to cache the transform and
 * subscribe.
 */
using UnityEngine;

namespace ValroVio
{
	public class AvoidanceCreature : MonoBehaviour 
	{
		public float moveProximity = 30;
		public float startledProximity = 5;
		public float startledSpeed = 10;
		public Renderer mainRenderer;
		public Animation creatureAnimation;
		public string normalAnimationName;
		public string startledAnimationName;
		public TweenPosition movementTweenPos;
		public TweenPosition startledTweenPos;
		public TweenRotation startledTweenRot;

		protected Transform cachedTransform;
		/// <summary>
		/// Base point that LateUpdate adds the tween offsets to each frame, and where OnPreGame
		/// puts the creature back.
		/// </summary>
		Vector3 startPos;
		Quaternion startRot;

		bool startled;
		bool moving;

		protected virtual void Start()
		{
			startPos = transform.position;
			startRot = transform.rotation;
			cachedTransform = transform;

			// Renderer lookup order is the assigned field, then this object's own renderer, then
			// the first renderer found among the children.
			if (mainRenderer == null && renderer == null)
			{
				mainRenderer = GetComponentInChildren<Renderer>();
			}
			else if (mainRenderer == null)
			{
				mainRenderer = renderer;
			}

			// Subscribed in Start and removed in OnDestroy, so a destroyed creature no longer
			// receives the reset.
			EventManager.OnPreGame += OnPreGame;
		}

		void OnDestroy()
		{
			EventManager.OnPreGame -= OnPreGame;
		}

		void OnPreGame()
		{
			transform.position = startPos;
			transform.rotation = startRot;

			startled = false;
			moving = false;

			if (movementTweenPos != null)
			{
				movementTweenPos.enabled = false;
				movementTweenPos.ResetToBeginning();
			}
			if (startledTweenPos != null)
			{
				startledTweenPos.enabled = false;
				startledTweenPos.ResetToBeginning();
			}
			if (startledTweenRot != null)
			{
				startledTweenRot.enabled = false;
				startledTweenRot.ResetToBeginning();
			}
			if (creatureAnimation != null && normalAnimationName != string.Empty)
			{
				creatureAnimation.Play(normalAnimationName);
			}
		}

		protected virtual void Update()
		{
			if (Player.Singleton == null)
			{
				return;
			}

			// A creature that is off screen ignores the player; with no renderer found, this check
			// is skipped and the creature always reacts.
			if (mainRenderer != null && !mainRenderer.isVisible)
			{
				return;
			}

			// Only x is compared. For example, creature x=100 and player x=80 give deltaX=20,
			// which is inside the default 30, so Move runs; it is not under 5, so Flee does not.
			float deltaX = (cachedTransform.position.x - Player.Singleton.cachedTransform.position.x);
			if (deltaX < moveProximity && deltaX > -moveProximity)
			{
				Move();

				if (Mathf.Abs(deltaX) < startledProximity)
				{
					Flee();
				}
			}
		}

		void LateUpdate()
		{
			// Runs after the tweens have updated and overwrites their transform changes, giving
			// startPos + movement offset + startled offset.
			cachedTransform.position = startPos;

			if (movementTweenPos != null)
			{
				cachedTransform.position += movementTweenPos.value;
			}
			if (startledTweenPos != null)
			{
				cachedTransform.position += startledTweenPos.value;
			}
			if (startledTweenRot != null)
			{
				// When a startled rotation tween is assigned, its value replaces the rotation
				// outright every frame.
				cachedTransform.rotation = startledTweenRot.value;
			}
		}

		void Move()
		{
			// The moving flag makes Move a one-shot until OnPreGame clears it.
			if (moving)
			{
				return;
			}

			if (movementTweenPos != null)
			{
				PlayTween(movementTweenPos);
			}

			moving = true;
		}

		public void Flee()
		{
			// The startled flag lets the flee play only once per reset, even though Update calls
			// this every frame while the player is close.
			if (startled)
			{
				return;
			}

			if (creatureAnimation != null && startledAnimationName != string.Empty)
			{
				creatureAnimation.Play(startledAnimationName);
			}
			if (startledTweenPos != null)
			{
				PlayTween(startledTweenPos);
			}
			if (startledTweenRot != null)
			{
				PlayTween(startledTweenRot);
			}

			startled = true;
		}

		void PlayTween(UITweener tween)
		{
			tween.enabled = true;
			// Rewinding before PlayForward restarts the tween from its start value, even if it had
			// already finished.
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}

}
