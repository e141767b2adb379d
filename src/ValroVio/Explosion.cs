/*
 * Area-damage effect that explodes 0.01 s after being enabled or spawned from a pool, provided
 * isReady is set. Explode damages each GameEnt in the radius whose height is within tolerance and
 * whose type matches target. It can push non-kinematic rigidbodies and requests a camera shake,
 * then clears isReady. Disabling the object or the game-start event sets isReady again, so each
 * enable or spawn schedules at most one explosion. Nothing happens while the game is in the Menu
 * state.
 */
using UnityEngine;
using PathologicalGames;

namespace ValroVio
{
	public class Explosion : MonoBehaviour
	{
		public enum Behavior
		{
			Direct = 0,
		}

		public enum Target
		{
			Player = 0,
			Enemy,
			All,
			NotPlayer
		}
		
		[Tooltip("radius of explosion force")]
		public float radius = 1.0f;

		[Tooltip("type of ents damaged")]
		public Target target = Target.All;

		[Tooltip("damage dealt to entities in blast volume")]
		public int damage = 1;
		
		[Tooltip("height range for dealing damage")]
		public float damageHeightTolerance = 2.0f;
		
		[Tooltip("min stength of force applied to nearby rigidbodies")]
		public float powerMin;
		
		[Tooltip("max stength of force applied to nearby rigidbodies")]
		public float powerMax;

		[Tooltip("additional upward force applied to nearby rigidbodies")]
		public float lift;
		
		[Tooltip("apply force to rigidbodies")]
		public bool applyForce = false;

		[Tooltip("trigger camera shake")]
		public float shakeIntensity = 0.2f;

		public float shakeDecay = 0.005f;

		private bool isReady;

		void Awake()
		{			
			isReady = true;
			EventManager.OnGameStart += OnGameStart;			
		}

		void OnDestroy()
		{
			EventManager.OnGameStart -= OnGameStart;
		}

		void OnDisable()
		{
			CancelInvoke("Explode");
			isReady = true;
		}
		
		void OnGameStart()
		{
			isReady = true;
		}
		
		void OnEnable()
		{
			if (isReady)
			{
				CancelInvoke("Explode");
				// CancelInvoke runs first so that OnEnable and OnSpawned, which may both fire for
				// one pooled spawn, do not queue two explosions.
				Invoke("Explode", 0.01f);
			}
		}		

		void OnSpawned()
		{
			if (isReady)
			{
				CancelInvoke("Explode");
				Invoke("Explode", 0.01f);
			}
		}
		
		public void Explode()
		{
			if (GameManager.Singleton != null)
			{
				GameManager.GameState gameState = GameManager.Singleton.State;
				
				// Returning here leaves isReady set, so the next enable or spawn still schedules
				// an explosion.
				if (gameState == GameManager.GameState.Menu)
				{
					// we do not want to trigger explosions when we havn't even started playing...
					return;
				}
			}
			
			Collider[] cols = Physics.OverlapSphere(transform.position, radius);

			foreach (Collider col in cols)		
			{
				GameEnt hit = col.gameObject.GetComponent<GameEnt>();
				
				if (hit != null)
				{
					// only damge entity if it is at the same height as the explosion
					float yDiff = hit.cachedTransform.position.y - transform.position.y;
					// With a tolerance of 2, an ent 1.5 units above or below is hit; one exactly 2
					// units away is not.
					float absY = (yDiff > 0.0f ? yDiff : -yDiff);
					
					if (absY < damageHeightTolerance)
					{
						// Player hits ents with the Player flag, Enemy hits ents with the Enemy
						// flag, NotPlayer hits any ent without the Player flag, and All hits every
						// ent.
						if ((hit.Type & GameEnt.EntType.Player) != 0 && target == Target.Player || 
						    (hit.Type & GameEnt.EntType.Enemy) != 0 && target == Target.Enemy ||
						    (hit.Type & GameEnt.EntType.Player) == 0 && target == Target.NotPlayer || target == Target.All)
						{
							// The damaged ent is passed as its own attacker.
							hit.TakeDamage(damage, hit);
						}
					}
				}
				
				// Force goes to every non-kinematic rigidbody in the sphere, GameEnt or not. Power
				// is random between powerMin and powerMax, and the falloff radius is twice the
				// query radius.
				if (applyForce && col.rigidbody != null && !col.rigidbody.isKinematic)
				{
					float power = Random.Range(powerMin, powerMax);
					col.rigidbody.AddExplosionForce(power, transform.position, 2.0f * radius, lift);				
				}
			}

			if (shakeIntensity > 0.0f)
			{
				EventManager.TriggerShake(shakeIntensity, shakeDecay);
			}

			isReady = false;
		}
	}
}
