/*
 * Sets up the per-level object pools and a preloader, then bends the playlist music's pitch as the
 * level progresses. Awake must run before anything spawns from the effects pool. Start prepares
 * collectables and caches the level end and boss used for progress. It also moves a death marker
 * to the player's last death and plays intro effects and sound on request.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using PathologicalGames;

namespace ValroVio
{
	public class Level : MonoBehaviour
	{
		[Tooltip("Effect created in screen space when the level starts")]
		public GameObject introEffectPrefab;

		[Tooltip("Effect created at the player's starting transform when the level starts")]
		public GameObject introPlayerEffectPrefab;

		[Tooltip("Sound played when the level starts")]
		public AudioClip introClip;

		[Tooltip("Marker for the last place the player died")]
		public GameObject deathMarker;

		private LevelContinued levelEnd;
		private Boss boss;

		public float timeRate = 1;
		public float pitchStart = 1;
		public float pitchEnd = 1.3f;
		public float lerpMultiplier = 2;

		public Vector3 LevelStartPosition { get { return transform.position; } }
		public Quaternion LevelStartRotation { get { return transform.rotation; } }

		void Awake()
		{
			PoolManager.Pools.Create("effects");
			PoolManager.Pools.Create("ents");
			PoolManager.Pools.Create("gear");
			PoolManager.Pools.Create("world");

			gameObject.AddComponent<ObjectPreloader>();

			// subscribe for player death
			EventManager.OnPlayerKilled += OnPlayerKilled;
			
			if(deathMarker != null)
			{
				// Hidden until the first death moves it into place.
				deathMarker.SetActive(false);
			}
		}

		void Start()
		{
			Collectable.InitializeAll();
			UpdateLevelEnd();
			UpdateBoss();
		}
	
		void OnDestroy()
		{
			// unsubscribe
			EventManager.OnPlayerKilled -= OnPlayerKilled;
		}
		
		void Update()
		{
			UpdateMusicPitch();
		}
		
		void UpdateMusicPitch()
		{
			if(MasterAudio.OnlyPlaylistController == null || MasterAudio.OnlyPlaylistController.audio == null)
				return;
			
			if(LevelManager.Singleton == null)
				return;

			float _percent = 0f;

			// Progress comes from the boss when Start found one. Otherwise it is how far the
			// camera has moved along x from this object toward the level end.
			if(boss != null)
			{
				// For example, Health 75 of MaxHealth 100 gives progress 0.25.
				if(boss.MaxHealth > 0)
					_percent = 1f - (float) boss.Health / (float) boss.MaxHealth;
			}
			else
			{
				// Retried every frame until a level end exists; once it is cached, the lookup
				// returns at once.
				UpdateLevelEnd();
				if(levelEnd == null)
					return;

				if(Camera.main == null) return;
	
				float _startX = transform.position.x;
				float _endX = levelEnd.transform.position.x;
				float _dist = Mathf.Abs (_endX - _startX);
	
				float _curX = Camera.main.transform.position.x;
				float _curDist = Mathf.Abs(_curX - _startX);
	
				// A level end at the start x leaves progress at 0 rather than dividing by zero.
				if(_dist > 0)
					_percent = _curDist / _dist;
	
			}

			// SmoothStep clamps its third argument to 0..1, so with lerpMultiplier 2 the pitch
			// reaches pitchEnd at half progress. Progress 0.25 gives 0.5 and, with the defaults,
			// pitch 1.15.
			float pitch = Mathf.SmoothStep(pitchStart, pitchEnd, lerpMultiplier * _percent);
			
			MasterAudio.OnlyPlaylistController.audio.pitch = pitch;
		}
		
		void UpdateLevelEnd()
		{
			if(levelEnd != null)
				return;

			levelEnd = FindObjectOfType (typeof(LevelContinued)) as LevelContinued;
		}

		void UpdateBoss()
		{
			if(boss != null)
				return;
			
			// Called only from Start, so a Boss that appears later is not picked up.
			boss = FindObjectOfType (typeof(Boss)) as Boss;
		}
		
		void OnPlayerKilled()
		{
			// update the death marker to show the player's last death location
			if(deathMarker != null)
			{
				Transform _player = FindPlayerTransform();
				// With neither a player nor a hyperspace ship present, the marker stays where it
				// was.
				if(_player != null)
				{
					deathMarker.transform.position = _player.position;
					deathMarker.SetActive(true);
				}
			}
		}
		
		public void ShowSpawnEffect()
		{
			// spawn screen effect
			if(introEffectPrefab != null)
			{
				GameInterface gameInterface = FindObjectOfType<GameInterface>();
				if(gameInterface != null)
				{
					Camera uiCamera = gameInterface.uiCamera;
					if(uiCamera != null)
					{
						Transform t = PoolManager.Pools["effects"].Spawn(introEffectPrefab);
						PoolManager.Pools["effects"].Despawn(t, 2f);
						
						if(t != null)
						{
							// The screen effect sits at the UI camera's origin and goes back to
							// the pool after two seconds.
							t.parent = uiCamera.transform;
							t.localPosition = Vector3.zero;
						}
					}
				}
			}
			
			// spawn world effect
			if(introPlayerEffectPrefab != null)
			{
				Transform t = PoolManager.Pools["effects"].Spawn(introPlayerEffectPrefab, LevelStartPosition, Quaternion.identity);
				PoolManager.Pools["effects"].Despawn(t, 2f);
			}
			
			// play intro audio, if given
			if(introClip != null)
			{
				MasterAudio.PlaySoundAndForget(introClip.name);
			}
		}
		
		// find the player transform
		// may be the player or may be the hyperspace path
		Transform FindPlayerTransform()
		{
			// A Player takes precedence; the ship is searched for only when no Player exists.
			Player player = FindObjectOfType<Player>();
			if(player != null)
			{
				return player.transform;
			}
			else
			{
				HyperspaceShip ship = FindObjectOfType<HyperspaceShip>();
				if(ship != null)
				{
					return ship.transform;
				}
			}
			return null;
		}
	}
}
