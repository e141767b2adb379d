/*
 * Base for boss entities. It marks the entity as a boss and reports health changes through
 * EventManager on damage and on Restart. On death it announces the end of the fight and activates
 * the level end if one is assigned. Subclasses react to the fight intro and fight start through
 * the two virtual hooks, which are subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider))]
	public class Boss : GameEnt 
	{
		[Tooltip("Boss' starting and max health")]
		public int maxHealth;
		[Tooltip("Ending cinematic camera view")]
		public Transform view;
		[Tooltip("Boss name displayed in game")]
		public string displayName;

		public LevelContinued levelEnd;

		protected override void Awake()
		{	
			base.Awake();

			EventManager.OnBossFightIntro += OnBossFightIntro;
			EventManager.OnBossFightStarted += OnBossFightStarted;

			// Store max health.
			maxHealth = health;
			// Any value set for maxHealth in the inspector is replaced here by the starting
			// health, so the health field decides both.
			entType = EntType.Boss;
		}

		protected override void OnDestroy()
		{
			EventManager.OnBossFightIntro -= OnBossFightIntro;
			EventManager.OnBossFightStarted -= OnBossFightStarted;

			base.OnDestroy();
		}

		public override void Restart()
		{
			base.Restart();

			// Drops every pending Invoke on this behaviour, including the AI timers that
			// subclasses schedule.
			CancelInvoke();

			EventManager.TriggerBossHealthChanged(this);
		}

		protected override void OnDamage(int damage, GameEnt attacker)
		{
			base.OnDamage(damage, attacker);

			// Boss health changed.
			EventManager.TriggerBossHealthChanged(this);
		}

		protected override void OnDeath(GameEnt attacker, bool showEffect, bool bonusMultiplier)
		{
			//	Triggered when Boss gets killed.
			EventManager.TriggerBossFightEnded(this);

			// The fight-ended event fires before the level end is activated and before base death
			// handling runs.
			if (levelEnd != null)
			{
				levelEnd.Activate();
			}

			base.OnDeath(attacker, showEffect, bonusMultiplier);
		}

		protected virtual void OnBossFightIntro(Boss boss) { }
		protected virtual void OnBossFightStarted(Boss boss) { }
	}

}
