/*
 * Runs an enemy that shadows the player and bombards the floor beneath them. A repeating ReadyFire
 * call, started on enable and restarted on the pre-game event, finds the wall point below the
 * player, shows a shrinking crosshair there and starts the Fire coroutine. After fireDelay, Fire
 * flashes a trail from the left and right weapons in turn and spawns impact effects. LateUpdate
 * moves the object and stops firing once the player is too far past the start position.
 */
using UnityEngine;
using System.Collections;

namespace ValroVio
{
	public class SpacePigAttack : MonoBehaviour {
		
		public Vector3 playerFireOffset;
		public Vector3 playerFollowOffset;
		public Vector3 exitOffset;
		public Transform leftWeapon;
		public Transform rightWeapon;
		public GameObject fireEffectPrefab;
		public GameObject crosshairPrefab;
		public LineRenderer fireTrail;
		public GameObject fireImpactPrefab;
		
		public float followSpeed = 5.0f;
		public float followDistance = 20.0f;
		public float fireDelay = 0.5f;
		public float fireRate = 1.0f;
		
		private Vector3 startPos;
		private Transform cachedTransform;	
		/// <summary>
		/// This alternates between 0 and 1. Fire increments it before use, so the first shot comes
		/// from the right weapon.
		/// </summary>
		private int side;
		private Vector3 targetPos;
		
		void Awake()
		{
			cachedTransform = transform;
			startPos = cachedTransform.position;
			EventManager.OnPreGame += OnPreGame;
		}
		
		void Start()
		{
			if(ObjectPreloader.Singleton != null)
			{
				ObjectPreloader.Singleton.Preload("effects", crosshairPrefab);
				ObjectPreloader.Singleton.Preload("effects", fireEffectPrefab);
				ObjectPreloader.Singleton.Preload("effects", fireImpactPrefab);
			}
		}
		
		void OnDestroy()
	    {
			EventManager.OnPreGame -= OnPreGame;
		}		
	
		void OnPreGame()
		{
			cachedTransform.position = startPos;
			// Stopping first keeps the restarted repeat from running alongside an earlier one.
			StopFiring();
			InvokeRepeating("ReadyFire", 1, 1 / fireRate);
		}
		
		void OnEnable() 
		{
			// The first shot is attempted one second after enabling, then every 1/fireRate
			// seconds; for example, fireRate 2 gives two attempts per second.
			InvokeRepeating("ReadyFire", 1, 1 / fireRate);
		}
		
		void OnDisable()
		{
		 	StopFiring();	
		}
		
		void StopFiring()
		{
			CancelInvoke("ReadyFire");
			StopCoroutine("Fire");							
		}
		
		void LateUpdate ()
		{	
			if(Player.Singleton == null) return;
			
			Vector3 playerPos = Player.Singleton.cachedTransform.position;
			
			// Once the player is past followDistance in x from the start position, the object
			// drifts to the last follow point plus exitOffset, and firing is cancelled every
			// frame.
			if(playerPos.x - startPos.x < followDistance)
			{
				targetPos = playerPos + playerFollowOffset;
				cachedTransform.position = Vector3.Lerp(cachedTransform.position, targetPos, followSpeed * Time.deltaTime);	
			}
			else
			{
				cachedTransform.position = Vector3.Lerp(cachedTransform.position, targetPos + exitOffset, followSpeed * Time.deltaTime);	
				StopFiring();
			}			
			
				cachedTransform.LookAt(playerPos);
		}
		
		void ReadyFire()
		{
			if(Player.Singleton == null) return;
			
			// Casts straight down from the player's position plus playerFireOffset, and uses the
			// first hit in the returned array that has a Wall component.
			RaycastHit[] hits = Physics.RaycastAll(Player.Singleton.cachedTransform.position + playerFireOffset, Vector3.down);
			
			for(int i = 0; i < hits.Length; i++)
			{
				if(hits[i].collider.gameObject.GetComponent<Wall>() != null)
				{
					Vector3 impactPos = hits[i].point + 0.1f * Vector3.up;
					
					if(crosshairPrefab != null)
					{
						Transform crosshairInstance = PathologicalGames.PoolManager.Pools["effects"].Spawn(crosshairPrefab);						
						PathologicalGames.PoolManager.Pools["effects"].Despawn(crosshairInstance, 3.0f);
						
						if(crosshairInstance != null)
						{
							crosshairInstance.position = impactPos;		
							
							// The tween shrinks the crosshair from ten times unit scale to zero
							// over fireDelay, after waiting fireDelay, using scaled time.
							TweenScale ts = TweenScale.Begin(crosshairInstance.gameObject, fireDelay, Vector3.zero);
							ts.delay = fireDelay;
							ts.from = 10 * Vector3.one;
							ts.ignoreTimeScale = false;
						}
					}
					
					StartCoroutine("Fire", impactPos);	
					break;
				}
			}			
		}
		
		IEnumerator Fire(Vector3 impactPos)
		{				
			yield return new WaitForSeconds(fireDelay);			
			
			side = (side + 1) % 2;
			
			Transform weaponTransform;
			
			if(side == 0)
			{
				weaponTransform = leftWeapon;	
			}
			else
			{
				weaponTransform = rightWeapon;
			}
			
			if(weaponTransform != null)
			{
				fireTrail.SetPosition(0, weaponTransform.position);	
				
				Transform fireInstance = PathologicalGames.PoolManager.Pools["effects"].Spawn(fireEffectPrefab, weaponTransform.position, weaponTransform.rotation, weaponTransform);
				PathologicalGames.PoolManager.Pools["effects"].Despawn(fireInstance, 2.0f);
			}
				
			fireTrail.SetPosition(1, impactPos);							
			EventManager.TriggerShake(0.05f, 0.005f);
			
			fireTrail.gameObject.SetActive(true);		
			
			// The trail stays visible only until the end of the frame in which it was turned on.
			yield return new WaitForEndOfFrame();
			
			fireTrail.gameObject.SetActive(false);	
			
			Transform impactInstance = PathologicalGames.PoolManager.Pools["effects"].Spawn(fireImpactPrefab, impactPos, Quaternion.identity);			
			PathologicalGames.PoolManager.Pools["effects"].Despawn(impactInstance, 2.0f);
			
		}				
	}
}
