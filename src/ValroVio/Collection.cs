/*
 * Pickup entity that collects itself when a GameEnt with the Player flag enters its trigger.
 * Collecting spawns a pooled effect that is despawned after two seconds, plays the clip through
 * MasterAudio, reports the collection through EventManager and deactivates the object. Restart
 * clears the collected flag so a pooled instance can be picked up again. LateUpdate removes the
 * pickup through OnDeath once its movement is outside the level or its Distance has reached zero.
 */
using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace ValroVio
{
	[RequireComponent(typeof(Collider))]
	public class Collection : GameEnt
	{
		public enum Rarity
		{
			Common,
			Uncommon,
			Rare,
			NumTypes
		}
		
		[Tooltip("Sound played when the item is collected")]
		public AudioClip collectionClip;

		[Tooltip("Effect spawned when the item is collected")]
		public GameObject collectEffectPrefab;

		[Tooltip("Effect spawned and animated when the item is collected")]
		public GameObject collectedPrefab;

		public Rarity rarity;

		public int amount = 1;
		public int boostAmount = 1;

		protected bool collected = false;

		protected override void Awake()
		{
			base.Awake();

			entType = EntType.Collectable;
			canAttack = false;
			movement = GetComponent<EntMovement>();
		}

		protected override void Start()
		{
			base.Start();

			// Preloading into the "effects" pool lets Collect spawn its effect from that pool.
			ObjectPreloader.Singleton.Preload("effects", collectEffectPrefab);
			ObjectPreloader.Singleton.Preload("effects", collectedPrefab);

		}

		public override void Restart()
		{
			base.Restart();

			collected = false;
		}
		
		protected override void OnTriggerEnter(Collider collider)
		{
			// Blocks repeated collection until Restart clears the flag.
			if (collected)
				return;
				
			GameEnt ent = collider.GetComponent<GameEnt>();
			
			// Type is tested as a bit mask, so any entity whose flags include Player counts.
			if (ent && (ent.Type & EntType.Player) != 0)
			{
				Collect(false);					
			}
		}

		public virtual void Collect(bool useMultiplier)
		{
			collected = true;
						
			if (collectEffectPrefab != null)
			{
				Transform effect = PoolManager.Pools["effects"].Spawn(collectEffectPrefab, cachedTransform.position, Quaternion.identity);
				PoolManager.Pools["effects"].Despawn(effect, 2);
			}

			if (collectionClip)
			{
				MasterAudio.PlaySoundAndForget(collectionClip.name);
			}

			// The event is raised before the object is deactivated.
			EventManager.TriggerCollection(this, useMultiplier);

			gameObject.SetActive(false);
		}

		void LateUpdate()
		{
			// if we are passed the player, kill self
			if (movement != null)
			{
				if (movement.IsOutsideLevel() || movement.Distance <= 0)
				{
					OnDeath(null, true, false);
				}
			}
		}
	}
}
