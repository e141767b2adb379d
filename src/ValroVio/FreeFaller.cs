/*
 * Player body for the free-fall stage: it rides a FollowSpline and shifts sideways from it
 * according to device tilt. Update adds the tilt to splineOffset and clamps it, and LateUpdate
 * then places the transform at the follower's position plus that offset and copies the follower's
 * rotation. The instance registers itself as the static Singleton that FreeFallGenerator reads,
 * and the pre-game event resets the offset and the follower.
 */
using UnityEngine;

namespace ValroVio
{
    [RequireComponent(typeof(Collider), typeof(Rigidbody))]
    public class FreeFaller : GameEnt
    {
        public FluffyUnderware.Curvy.FollowSpline follow;

        public float maxSplineOffset = 5.0f;
        public float tiltSensitivity = 80f;

        public Animator anim;
        public Transform cameraTransform;

        private Vector3 splineOffset;

        private static FreeFaller faller;

        public static FreeFaller Singleton { get { return faller; } set { faller = value; } }

        protected override void Awake()
        {
            base.Awake();
			EventManager.OnPreGame += OnPreGame;
			EventManager.OnGameStart += OnGameStart;

            Singleton = this;
            entType = EntType.Player;
            damageOnImpact = false;

            if(anim != null)
            {
                anim.Play("Falling");
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
			EventManager.OnPreGame -= OnPreGame;
			EventManager.OnGameStart -= OnGameStart;

            Singleton = null;
        }

        protected override void Update()
        {
            base.Update();

            float tiltValue = Input.acceleration.x;

            // Tilting right moves the offset left. With sensitivity 80, a tilt of 0.5 and a 0.02 s
            // frame, x drops by 0.8.
            splineOffset -= tiltSensitivity * Time.deltaTime * tiltValue * Vector3.right;

            // splineOffset starts at zero and only x changes here, so this clamp keeps x within
            // plus or minus maxSplineOffset.
            if(splineOffset.magnitude > maxSplineOffset)
            {
                splineOffset = splineOffset.normalized * maxSplineOffset;
            }
        }

        /// <summary>
        /// LateUpdate runs after every Update, so the follower has already moved this frame when
        /// the offset is applied on top.
        /// </summary>
        private void LateUpdate()
        {
            if(follow != null)
            {
                Vector3 move = follow.Transform.right * splineOffset.x + follow.Transform.up * splineOffset.y;

                cachedTransform.position = follow.Transform.position + move;
                
                cachedTransform.rotation = follow.Transform.rotation;
            }
        }

        protected void Reset()
        {
            if(follow != null)
			{
				splineOffset = Vector3.zero;
                follow.Initialize();
			}
        }

		private void OnPreGame()
		{
			Reset();
		}

        protected override void OnDeath(GameEnt attacker, bool showEffect, bool bonusMultiplier)
        {
            base.OnDeath(attacker, showEffect, bonusMultiplier);

            EventManager.TriggerPlayerKilled();

			// Deactivate rigidbody
			cachedRigidbody.gameObject.SetActive(false);
			// Death is reported in two steps: the kill event fires at once, and the death event
			// follows two seconds later through NotifyDeath.
			Invoke("NotifyDeath", 2.0f); // Give the player chance to see the explosion
        }
        
        private void NotifyDeath()
        {
            EventManager.TriggerPlayerDeath();
        }

        private void OnGameStart()
        {
        }
    }
}
