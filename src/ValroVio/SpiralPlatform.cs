using UnityEngine;
using System;
using System.Collections.Generic;

namespace ValroVio
{
	[RequireComponent (typeof(Collider))]
	[RequireComponent (typeof(Rigidbody))]
	public class SpiralPlatform : MonoBehaviour
	{
		/* KEYS:
		- Space ' ' or underscore '_' = no ent generated
		- Newline '\n' or ('\r') = go to next level up (see heightSpacing)
		- Any other char = corresponding ent prefab */
		public string layout;
		
		// Radius from center to ents
		public float radius = 5.0f;
		// X distance needed to travel to stop
		public float endDistance = 30.0f;
		// Delta angle between ents in the same row
		public float angleSpacing = 32.0f;
		
		// Lists to serialize and set in the inspector
		public List<string> keys = new List<string>();
		public List<Transform> values = new List<Transform>();
		
		// Private vars
		private List<Transform> ents = new List<Transform>();
		private Transform cachedTransform;
		private Vector3 startPos;
		private bool started;
		
		// variables for height calculation
		private float startHeight = 0.0f;
		public float heightSpacing = 2.0f;
		
		void Awake()
		{
			if (collider != null)
			{
				// Starts the bottom row half the collider height below the origin, e.g. a
				// 4-unit-tall collider puts the first row at -2.
				startHeight = -0.5f * collider.bounds.size.y;
			}
		}
		
		void Start()
		{
			cachedTransform = transform;
			startPos = cachedTransform.position;
			
			ValroVio.EventManager.OnGameStart += new ValroVio.EventManager.GameStart(OnGameStart);
		}
		
		void OnDestroy()
		{
			ValroVio.EventManager.OnGameStart -= new ValroVio.EventManager.GameStart(OnGameStart);
		}
		
		/// <summary>
		/// Each game start resets position and rotation before regenerating, so ents are laid out
		/// from the same pose every run.
		/// </summary>
		void OnGameStart()
		{
			started = false;
			cachedTransform.position = startPos;
			cachedTransform.rotation = Quaternion.identity;
			Generate();
		}
		
		void OnTriggerEnter(Collider otherCollider)
		{
			if (Player.Singleton != null && otherCollider.transform == Player.Singleton.cachedTransform)
			{
				started = true;
			}
		}
		
		void Update()
		{
			if (!started) return;
			
			// Check player is ready
			if (Player.Singleton == null) return;
			
			// Rotate platform
			float radians = 2.0f * Time.deltaTime * Player.Singleton.movementSpeed / (Mathf.PI * this.radius);
			cachedTransform.Rotate(Vector3.up, Mathf.Rad2Deg * radians);
			
			Vector3 playerPos = Player.Singleton.cachedTransform.position;
			Vector3 trackPos = cachedTransform.position;
			
			// Track player's x position
			if (playerPos.x > trackPos.x)
			{
				trackPos.x = playerPos.x;
				cachedTransform.position = trackPos;
			}
			
			// Stop if past end distance
			float x = trackPos.x - this.startPos.x;
			if (x > endDistance)
			{
				started = false;
			}
		}
		
		void ClearEnts()
		{
			for (int i = 0; i < ents.Count; ++i)
			{
				// Only active ents are despawned, so ents already returned to the pool are not
				// despawned again.
				if (ents[i] != null && ents[i].gameObject.activeSelf)
				{
					PathologicalGames.PoolManager.Pools["ents"].Despawn(ents[i], true);
				}
			}
			ents.Clear();
		}
		
		/// <summary>
		/// Drops the ent from the list without despawning it, so ClearEnts will not touch it later.
		/// </summary>
		public void RemoveEnt(Transform ent)
		{
			ents.Remove(ent);
		}
		
		public void Generate()
		{
			ClearEnts();
			
			// Generate platform
			float angle = 0.0f;
			float height = startHeight;
			// Walks the layout string backwards, so the last row of text sits lowest on the
			// platform and the last character of each row is placed first at angle zero.
			for (int i = layout.Length-1; i >= 0; --i)
			{
				char key = layout[i];
				switch (key)
				{
				case ' ':  // Space
				case '_':  // Underline
					// A blank still advances the angle, leaving a gap the width of one ent in the
					// row.
					angle += angleSpacing;
					break;
				case '\n': // Newline
				case '\r': // Return
					// A "\r\n" pair raises the height twice, so that pair gives double row
					// spacing.
					angle = 0.0f;
					height += heightSpacing;
					break;
				default:
					// Keys are matched as one-character strings, and a key string longer than one
					// character never matches. Unknown characters and keys with no matching value
					// spawn nothing and do not advance the angle.
					int index = keys.IndexOf(key.ToString());
					if (index >= 0 && index < values.Count)
					{
						Transform prefab = values[index];
						Transform ent = PathologicalGames.PoolManager.Pools["ents"].Spawn(prefab.gameObject);
						
						float entRadians = angle * Mathf.Deg2Rad;
						Vector3 localLocation = new Vector3(Mathf.Sin(entRadians), 0.0f, Mathf.Cos(entRadians));
						Vector3 location = this.cachedTransform.position + this.radius * localLocation + height * Vector3.up;
						Quaternion localRotation = Quaternion.Euler(0.0f, angle, 0.0f);
						
						// prevent GameEnt from calling despawn later
						GameEnt entScript = ent.GetComponent<GameEnt>();
						if (entScript != null)
						{
							entScript.preallocated = true;
							entScript.StartPos = location;
							entScript.StartRot = localRotation;
							entScript.Restart();
						}
						
						ent.position = location;
						ent.rotation = localRotation;
						
						// attach ent as child for easy removal
						ent.parent = this.cachedTransform;
						ents.Add(ent);
						
						angle += angleSpacing; // rotation happens at the end of the frame unless we do this now
					}
					break;
				}
			}
		}
	}
}
