/*
 * Spawns a group of pooled entities from a text layout and keeps them placed relative to this
 * object's own EntMovement, the leader. A space in the layout advances the sideways offset, a line
 * break starts a new row further along distance, and a key character spawns its prefab at the
 * current spot. Each LateUpdate sets every active member to its start values plus the leader's
 * Offset, Distance and Depth, with an optional sine sway for snaking. The leader is disabled once
 * no member is active. Game start rebuilds the formation through Restart, and disabling the
 * component despawns the members.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PathologicalGames;

namespace ValroVio
{
	[RequireComponent(typeof(EntMovement))]
	public class Formation : MonoBehaviour
	{			
		public string layout;
		public float offsetSpacing = 32;
		public float distanceSpacing = 2;				
		public bool createOnGameStart = true;
		public bool faceForward;
		/// <summary>
		/// keys and values are parallel lists: the one-character key at index i selects the prefab
		/// values[i].
		/// </summary>
		public List<string> keys = new List<string>();
		public List<EntMovement> values = new List<EntMovement>();		
						
		private List<EntMovement> ents = new List<EntMovement>();
		private EntMovement movement;
		
		public bool snaking;
		public float amplitude = 2;
		public float frequency = 3;
		public float curvature = 1;
		float t;

		void Awake()
		{
			movement = GetComponent<EntMovement>();

			if (movement != null)
			{
				movement.OnMoveEvent += OnMoveEvent;
			}
		}

		void OnDestroy()
		{
			if (movement != null)
			{
				movement.OnMoveEvent -= OnMoveEvent;
			}
		}
		
		void OnMoveEvent()
		{
			EventManager.TriggerFormationMove();
		}

		void OnEnable()
		{
			// Only enabled formations react to game start.
			EventManager.OnGameStart += OnGameStart;
		}
		
		void OnDisable()
		{
			EventManager.OnGameStart -= OnGameStart;

			ClearEnts();
		}

		void ClearEnts()
		{
			for (int i = 0; i < ents.Count; i++)
			{
				// Only active instances are despawned. A missing "ents" pool is logged instead of
				// thrown.
				if (ents[i] != null && ents[i].gameObject.activeSelf)
				{
					try
					{
						PoolManager.Pools["ents"].Despawn(ents[i].transform, true);
					}
					catch (KeyNotFoundException)
					{
						Debug.Log("ents pool not available");
					}
				}
			}

			ents.Clear();
		}
		
		void Update()
		{
			if (GameManager.Singleton != null && movement != null)
			{
				// Each frame, the leader's target is updated to the current player target.
				movement.target = GameManager.Singleton.CurrentPlayerTargetMovement;
			}
		}

		public void RemoveEnt(EntMovement ent)
		{
			ents.Remove(ent);
		}

		public void Restart(bool createEnts)
		{
			// Re-enables the leader, which UpdateEntPositions disables when no member is left.
			movement.enabled = true;
			movement.Reset();
			t = 0;

			if (createEnts)
			{
				CreateFormation();
				UpdateEntPositions();
			}
		}

		public void CreateFormation()
		{
			ClearEnts();

			float offset = 0;
			float dist = 0;
			
			// Example: layout "A A\nB" with offsetSpacing 32 and distanceSpacing 2 puts the first
			// A at offset 32, distance 0, the second A at 96, 0, and B at 32, 2. "\r\n" counts as
			// two breaks and adds 4 to distance.
			for (int i = 0; i < layout.Length; i++)
			{
				char c = layout[i];
				switch (c)
				{
				case ' ':
					offset += offsetSpacing;
					break;
				case '\n':
				case '\r':
					offset = 0;
					dist += distanceSpacing;
					break;
				default:
					// A character with no key, or whose key has no matching value, is skipped
					// without advancing the offset.
					int idx = keys.IndexOf(c.ToString());
					
					if (idx >= 0 && idx < values.Count)
					{
						EntMovement entPrefab = values[idx];					
						
						offset += offsetSpacing;
	
						Transform entTr = PoolManager.Pools["ents"].Spawn(entPrefab.gameObject);
						GameEnt entEnt = entTr.GetComponent<GameEnt>();		
						if (entEnt != null)
						{
							entEnt.preallocated = true;
							entEnt.Restart();
						}

						EntMovement ent = entTr.GetComponent<EntMovement>();						
						ent.startOffset = offset;
						ent.startDistance = dist;
						ent.faceForward = faceForward;						
						ent.SetFormation(this);
						ent.StopMoving();

						ents.Add(ent);
					}					
					break;
				}
			}
		}
		
		void OnGameStart()
		{
			Restart(createOnGameStart);
		}
		
		void LateUpdate()
		{
			UpdateEntPositions();
		}		
		
		void UpdateEntPositions()
		{
			if (!movement.enabled)
				return;
			
			int numActiveEnts = 0;
			// t advances once per frame, whatever the size of the formation.
			if (snaking) t += frequency * Time.deltaTime;
			
			for (int i = 0; i < ents.Count; i++)
			{
				if (ents[i] != null && ents[i].isActiveAndEnabled)
				{
					ents[i].Offset = ents[i].startOffset + movement.Offset;

					if (snaking)
					{
						// Each row lags the wave by startDistance times curvature radians. With
						// curvature 1, a row at distance 2 trails the front row by 2 radians,
						// which gives the snaking shape.
						ents[i].Offset += amplitude * Mathf.Sin(t - ents[i].startDistance * curvature);
					}
					
					ents[i].Distance = ents[i].startDistance + movement.Distance;
					ents[i].Depth = ents[i].startDepth + movement.Depth;
					
					numActiveEnts++;
				}
			}
			
			// A disabled leader stops all position updates until Restart. An empty layout disables
			// it on the first frame.
			if (numActiveEnts <= 0)
			{
				movement.enabled = false;
			}
		}
	}
}
