/*
 * Drives the player in the cannon minigame. It registers itself as the singleton, keeps the follow
 * camera's target level with its x position, and on touching a cannon stops and hands itself to
 * Cannon.Attach. Pre-game events put it back at the origin, and death deactivates it and reports
 * the death two seconds later.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider), typeof(Rigidbody))]
	public class CannonFirePlayer : GameEnt
	{
		public Vector3 viewOffset = new Vector3(10f, 0f, -30f);
		public Animator anim;
		public GameFollowCamera gameCamera;
		
		private Cannon lastCannon;
		
		private static CannonFirePlayer player;
		
		public static CannonFirePlayer Singleton
		{
			get {return player;}
			set {player = value;}
		}
		
		protected override void Awake()
		{
			base.Awake();
			EventManager.OnPreGame += OnPreGame;
			EventManager.OnGameStart += OnGameStart;
			Singleton = this;
			entType = EntType.Player;
			damageOnImpact = false;
			
			if (anim != null) {anim.Play("Falling");}
		}

		protected override void Update() 
		{
			base.Update();
			
			// Only x is tracked, so the camera keeps the fixed height and depth given by
			// viewOffset.
			gameCamera.target.transform.position = Vector3.right*cachedTransform.position.x + viewOffset;
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			EventManager.OnPreGame -= OnPreGame;
			EventManager.OnGameStart -= OnGameStart;
			Singleton = null;
		}
		
		protected override void OnTriggerEnter(Collider collider)
		{
			Cannon cannon = collider.GetComponent<Cannon>();
			// Entering a new cannon halts the player and loads it into the cannon; the same cannon
			// twice is ignored.
			if (cannon != null && cannon != lastCannon)
			{
				lastCannon = cannon;
				cachedRigidbody.velocity = Vector3.zero;
				cannon.Attach(this);
			}
		}
		
		/// <summary>
		/// Leaving a LevelBoundary collider is reported as going outside the level.
		/// </summary>
		private void OnTriggerExit(Collider collider)
		{
			if (collider.gameObject.GetComponent<LevelBoundary>() != null)
			{
				EventManager.TriggerOutsideLevelBoundary();
			}
		}

		protected void Reset()
		{
			lastCannon = null;
			cachedRigidbody.velocity = Vector3.zero;
			// Clearing lastCannon lets the first cannon be entered again after a reset.
			cachedTransform.position = Vector3.zero;
		}
		
		private void OnPreGame()
		{
			Reset();
		}
		
		protected override void OnDeath(GameEnt attacker, bool showEffect, bool bonusMultiplier)
		{
			base.OnDeath(attacker, showEffect, bonusMultiplier);
			EventManager.TriggerPlayerKilled();

			cachedRigidbody.gameObject.SetActive(false);

			// The delay separates PlayerKilled, raised at once, from PlayerDeath.
			Invoke("NotifyDeath", 2f);
		}
		
		private void NotifyDeath()
		{
			EventManager.TriggerPlayerDeath();
		}
		
		private void OnGameStart()
		{
			rigidbody.velocity = Vector3.zero;
		}
	}
}
