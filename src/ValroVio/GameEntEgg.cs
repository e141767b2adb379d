/*
 * Makes an egg that pulses in size as the player nears it along the x axis and, once the player is
 * close enough, switches to its triggered look and releases a spawn object placed in the scene.
 * Update compares only horizontal positions: inside beatDistance a timer drives a smooth triangle
 * wave on the x and z scale, and inside hatchDistance Hatch runs once, after which the hatched
 * flag stops all further updates. Hatch shows the spawn with its GameEnt turned off, plays a
 * rotation tween and turns the AI on one second later through Invoke. OnPreGame undoes every one
 * of these steps so the egg can hatch again in the next run.
 */
using UnityEngine;

namespace ValroVio
{
	public class GameEntEgg : MonoBehaviour
	{
		[Tooltip("starting state")]
		public GameObject normalState;
		[Tooltip("state just before object vanishes")]
		public GameObject triggeredState;
		public GameObject spawnInstance;
		public float beatDistance = 30;
		public float beatFrequency = 0.5f;
		public float beatMagnitude = 0.25f;
		public float hatchDistance = 1f;
		/// <summary>
		/// Added to the player's position to choose the point, 30 units ahead in x by default, from
		/// which Hatch casts a ray downward to find where the spawn should face.
		/// </summary>
		public Vector3 spawnedOffset = new Vector3(30f, 0, 0);
		private Transform cachedTransform;
		private Vector3 startScale;
		private float t;
		private bool hatched;

		#region Unity Functions
		private void Awake()
		{
			cachedTransform = transform;
			startScale = cachedTransform.localScale;
			// Hides the triggered state from the first frame, so only the normal look shows until
			// Hatch.
			ToggleTriggered(false);
		}
        
		void Start()
		{
			EventManager.OnPreGame += OnPreGame;
		}
        
		void OnDestroy()
		{
			EventManager.OnPreGame -= OnPreGame;
		}
        
		void OnPreGame()
		{
			ToggleTriggered(false);
			cachedTransform.localScale = startScale;
			spawnInstance.SetActive(false);
			hatched = false;
			t = 0f;
			ClearSpawn();
			// Drops an EnableSpawnedAI call still pending from a hatch less than a second ago.
			CancelInvoke("EnableSpawnedAI");
		}

		private void Update()
		{
			if (hatched) {
				return;
			}
			float displacment = Mathf.Abs(cachedTransform.position.x - Player.Singleton.cachedTransform.position.x);
			if (displacment < beatDistance) {
				t += Time.deltaTime;
				// Only x and z are scaled and y keeps its start value. t advances only while the
				// player is in range, so the pulse pauses rather than restarts when the player
				// moves away.
				cachedTransform.localScale = startScale + beatMagnitude * TriangleWave.SmoothTriangleWave(beatFrequency * t) * new Vector3(1f, 0, 1f);
			}
			// With the defaults (1 against 30) the egg pulses for a while before it hatches.
			if (displacment < hatchDistance) {
				Hatch();
			}
		}

		private void ToggleTriggered(bool triggered)
		{
			if (normalState != null) {
				normalState.gameObject.SetActive(!triggered);
			}
			if (triggeredState != null) {
				triggeredState.gameObject.SetActive(triggered);
			}
		}

		private void Hatch()
		{
			if (Player.Singleton == null) {
				return;
			}
			ToggleTriggered(true);
			EventManager.TriggerShake(0.1f, 0.005f);
			ClearSpawn();
			spawnInstance.transform.position = cachedTransform.position;
			spawnInstance.SetActive(true);
			// The AI stays off while the rotation tween plays, and the Invoke below turns it on
			// after 1 second.
			SetSpawnedAI(false);
			TweenRotation tr = spawnInstance.GetComponent<TweenRotation>();
			tr.ResetToBeginning();
			tr.PlayForward();
			Invoke("EnableSpawnedAI", 1f);

			Vector3 rayStart = Player.Singleton.cachedTransform.position + spawnedOffset;
			RaycastHit hitInfo;
			// The ray reaches 20 units down; if it hits nothing, the spawn keeps the orientation
			// it already had.
			if (Physics.Raycast(rayStart, Vector3.down, out hitInfo, 20f)) {
				PhysicsHelper.AimAt(spawnInstance.transform, hitInfo.point, 1f, float.PositiveInfinity);
			}

			hatched = true;
		}

		private void EnableSpawnedAI()
		{
			SetSpawnedAI(true);
		}

		private void SetSpawnedAI(bool aiEnabled)
		{
			if (spawnInstance != null) {
				GameEnt ent = spawnInstance.GetComponent<GameEnt>();
				if (ent != null) {
					ent.enabled = aiEnabled;
				}
			}
		}

		private void ClearSpawn()
		{
			if (spawnInstance != null) {
				// Leaves the spawned GameEnt enabled while its object is deactivated.
				SetSpawnedAI(true);
				spawnInstance.SetActive(false);
			}
		}
		#endregion
	}
}
