/*
 * Holds a GameEnt as cargo and launches it. Attach takes the entering entity, freezes its
 * rigidbody and moves to the Entered state, which starts the conveyor tween and lights the fuse.
 * While loaded, LateUpdate pins the cargo to the cannon's position each frame. Fire releases the
 * cargo along the cannon's up axis at force and switches to Exited; it is reached from a
 * burned-out fuse, an auto-fire timer or an outside call. SetState toggles the conveyor, the three
 * state visuals and the fuse, and Start, Restart, Attach and Fire all go through it; an optional
 * Spin loop swings the barrel back and forth around its base rotation.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider))]
	public class Cannon : GameEnt
	{
		public bool autoFire;
		public bool conveyorHasLoop;
		public bool autoStartConveyor;
		public Vector3 conveyorOffset = Vector3.zero;
		public float conveyorDuration = 1f;
		public float force = 20f;

		public float spinAngle;
		public int spinTurns;
		public float spinDelay = 0.5f;
		
		public Transform startPrefab;
		public Transform enteredPrefab;
		public Transform exitedPrefab;
		
		public Fuse fuse;

		/// <summary>
		/// Starts at infinity so the first Attach passes the half-second refire guard; Fire sets it
		/// to 0 and LateUpdate adds elapsed time.
		/// </summary>
		private float lastFire = Mathf.Infinity;
		private GameEnt cargo;
		private Transform startState;
		private Transform enteredState;
		private Transform exitedState;
		private State state;
		private TweenPosition tweenPosition;
		private int currentSpin;
		private float autoFireDelay = 0.25f;

		private enum State
		{
			Start,
			Entered,
			Exited
		}

		/// <summary>
		/// Prepares a disabled conveyor tween toward the start position plus conveyorOffset;
		/// conveyorHasLoop makes it ping-pong. A cannon without an offset has no conveyor tween.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			if (conveyorOffset != Vector3.zero)
			{
				tweenPosition = TweenPosition.Begin(gameObject, conveyorDuration, cachedTransform.position+conveyorOffset);
				tweenPosition.method = UITweener.Method.EaseInOut;
				tweenPosition.enabled = false;
				tweenPosition.cachedTransform.parent = cachedTransform;
				tweenPosition.style = (conveyorHasLoop ? UITweener.Style.PingPong : UITweener.Style.Once);
				tweenPosition.SetOnFinished(OnConveyorEnd);
			}
			canAttack = false;

			// A burned-out fuse fires the cannon; this subscription is made once here, so Restart
			// only resets the fuse.
			if (fuse != null) fuse.OnCompleted += Fire;
			
			if (spinTurns > 0)
			{
				// Spin repeats every spinDelay seconds for the life of the component; Restart does
				// not cancel it.
				InvokeRepeating("Spin", spinDelay, spinDelay);
			}
		}

		protected override void Start() 
		{
			if (startPrefab != null)
			{
				// Each state visual is spawned as a child centred on the cannon, and SetState
				// shows only the one matching the current state.
				startState = Instantiate(startPrefab) as Transform;
				startState.parent = cachedTransform;
				startState.localPosition = Vector3.zero;
				startState.rotation = transform.rotation;
			}
			if (enteredPrefab != null)
			{
				enteredState = Instantiate(enteredPrefab) as Transform;
				enteredState.parent = cachedTransform;
				enteredState.localPosition = Vector3.zero;
				enteredState.rotation = transform.rotation;
			}
			if (exitedPrefab != null)
			{
				exitedState = Instantiate(exitedPrefab) as Transform;
				exitedState.parent = cachedTransform;
				exitedState.localPosition = Vector3.zero;
				exitedState.rotation = transform.rotation;
			}
			SetState(State.Start);
		}
		
		private void Spin()
		{
			currentSpin++;
			// With spinAngle 90 and spinTurns 3, angleDelta is 30 and successive calls give -15,
			// 15, 45, 15, -15, -45, -15, ...: the remainder walks the angle across the range, and
			// the parity of currentSpin/spinTurns flips the sweep every spinTurns steps.
			float angleDelta = spinAngle/spinTurns;
			int curRemainder = currentSpin%spinTurns;
			float finalAngle = 0.5f*spinAngle - curRemainder*angleDelta;
			
			if ((currentSpin/spinTurns)%2 == 0) finalAngle *= -1f;
			
			// The swing is applied on top of startRot about the local z axis, so it replaces any
			// other rotation each tick.
			cachedTransform.rotation = startRot*Quaternion.Euler(0f,0f,finalAngle);
		}
		
		public override void Restart()
		{
			base.Restart();
			// Cancels a pending auto-fire so that cargo loaded before the restart is not launched
			// afterwards.
			CancelInvoke("Fire");
			StopConveyor();
			
			SetState(State.Start);
			cargo = null;
			if (startPrefab != null)
			{
				startState.localPosition = Vector3.zero;
				startState.rotation = transform.rotation;
			}
			if (enteredPrefab != null)
			{
				enteredState.localPosition = Vector3.zero;
				enteredState.rotation = transform.rotation;
			}
			if (exitedPrefab != null)
			{
				exitedState.localPosition = Vector3.zero;
				exitedState.rotation = transform.rotation;
			}
			
			if (fuse != null)
			{
				fuse.Reset();
			}
			
			// Cannons flagged autoStartConveyor are already moving before any cargo arrives;
			// BeginConveyor does nothing when there is no conveyor offset.
			if (autoStartConveyor)
			{
				BeginConveyor();
			}
		}

		public void Attach(GameEnt cargo)
		{
			// Ignores a repeat of the current cargo and any attach within half a second of the
			// last launch, so a just-fired entity still overlapping the trigger is not caught
			// again.
			if (cargo != this.cargo && lastFire > .5f)
			{
				this.cargo = cargo;
				// this.cargo is set even when the cargo lacks a rigidbody, but only a cargo with a
				// rigidbody is frozen, hidden and changes the state.
				if (cargo != null && cargo.cachedRigidbody != null)
				{
					cargo.cachedRigidbody.isKinematic = true;
					cargo.cachedRigidbody.interpolation = RigidbodyInterpolation.None;
					cargo.SendMessage("ShowPlayer", false, SendMessageOptions.DontRequireReceiver);

					SetState(State.Entered);

					TweenScale tweenScale = GetComponent<TweenScale>();
					if (tweenScale != null)
					{
						tweenScale.ResetToBeginning();
						tweenScale.PlayForward();
					}
					
					// With a conveyor, auto-fire waits for OnConveyorEnd instead.
					if (conveyorOffset == Vector3.zero && autoFire)
					{
						Invoke("Fire", autoFireDelay);
					}
					EventManager.TriggerEnteredCannon(this);
					UpdateCargoFacing();
				}
			}
		}

		private void LateUpdate() 
		{
			lastFire += Time.deltaTime;
			if (cargo != null)
			{
				cargo.cachedTransform.position = cachedTransform.position;
			}
		}

		public void Fire()
		{
			// Does nothing without a cargo that has a rigidbody, so a fuse finishing on an empty
			// cannon is ignored.
			if (cargo != null && cargo.cachedRigidbody != null)
			{
				TweenScale tweenScale = GetComponent<TweenScale>();
				if (tweenScale != null)
				{
					tweenScale.ResetToBeginning();
					tweenScale.PlayForward();
				}

				cargo.cachedRigidbody.isKinematic = false;
				cargo.cachedRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
				// Gravity stays off after launch, so the cargo travels at a fixed velocity of
				// force along the barrel, for example 20 units per second with the default.
				cargo.cachedRigidbody.useGravity = false;
				cargo.cachedTransform.position = cachedTransform.position;
				cargo.cachedRigidbody.velocity = cachedTransform.up*force;
				UpdateCargoFacing();
				cargo.SendMessage("ShowPlayer", true, SendMessageOptions.DontRequireReceiver);

				// cargo is cleared before SetState so LateUpdate stops pinning the launched
				// entity.
				cargo = null;

				SetState(State.Exited);

				lastFire = 0f;

				EventManager.TriggerExitedCannon(this);
			}
		}

		private void UpdateCargoFacing()
		{
			if (cargo != null)
			{
				// Only the sign of the barrel's x direction matters: a barrel pointing right or
				// straight up faces the cargo right, otherwise left.
				cargo.SendMessage("FaceDirection", Vector3.right * (cachedTransform.up.x >= 0f ? 1f : -1f), SendMessageOptions.DontRequireReceiver);
			}
		}
		
		private void SetState(State s)
		{
			state = s;
			switch (state)
			{
			case State.Start:
				StopConveyor();
				break;
			case State.Entered:
				BeginConveyor();
				break;
			case State.Exited:
				StopConveyor();
				break;
			}
			if (startState != null) {startState.gameObject.SetActive(state == State.Start);}
			if (enteredState != null) {enteredState.gameObject.SetActive(state == State.Entered);}
			if (exitedState != null) {exitedState.gameObject.SetActive(state == State.Exited);}
			// The fuse is visible in Start and Entered but hidden once fired; it only starts
			// burning on Entered.
			if (fuse != null) {fuse.gameObject.SetActive(state != State.Exited); if (state == State.Entered) fuse.Activate();}
		}
		
		private void StopConveyor()
		{
			if (tweenPosition != null) {tweenPosition.enabled = false;}
		}
		
		private void BeginConveyor()
		{
			// The enabled check keeps a running conveyor from restarting when cargo enters a
			// cannon that autoStartConveyor already set moving.
			if (conveyorOffset != Vector3.zero && !tweenPosition.enabled)
			{
				tweenPosition.enabled = true;
				tweenPosition.ResetToBeginning();
				tweenPosition.PlayForward();
			}
		}
		
		private void OnConveyorEnd()
		{
			// On a looping conveyor this callback never auto-fires, so those cannons rely on the
			// fuse or an outside Fire call.
			if (!conveyorHasLoop)
			{
				if (autoFire)
				{
					Invoke("Fire", autoFireDelay);
				}
			}
		}
	}
}
