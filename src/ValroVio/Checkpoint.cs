/*
 * Shows a pooled off-state marker until a Player enters. It then raises the new-checkpoint event
 * and swaps the marker for an on-state one whose scale tweens restart. On a loss outside minigames
 * the checkpoint resets to untriggered and the off-state marker returns. currentState holds the
 * single spawned marker, so each swap despawns the previous one first.
 */
using UnityEngine;

namespace ValroVio {
	[RequireComponent(typeof(Collider))]
	public class Checkpoint : MonoBehaviour {
		[Tooltip("visible as soon as checkpoint is triggered")]
		public GameObject onStatePrefab;
		[Tooltip("visible when checkpoint is not triggered")]
		public GameObject offStatePrefab;

		Transform currentState;
		bool isTriggered;

		void Awake() {
			EventManager.OnLose += OnLose;
		}

		void OnDestroy() {
			EventManager.OnLose -= OnLose;
		}

		void Start() {
			ObjectPreloader.Singleton.Preload("world", onStatePrefab);

			// The off marker is spawned only if nothing was placed already, for example by a
			// non-silent Trigger call that ran before Start.
			if (currentState == null && offStatePrefab != null) {
				Transform tf = PathologicalGames.PoolManager.Pools["world"].Spawn(offStatePrefab);
				if (tf != null) {
					tf.position = transform.position;
					currentState = tf;
				}
			}
		}

		void OnTriggerEnter(Collider collider) {
			if (isTriggered) return;
			GameEnt ge = collider.GetComponent<GameEnt>();
			if (ge != null && ((ge.Type & GameEnt.EntType.Player) != 0)) Trigger(false);
		}

		/// <summary>
		/// A silent trigger records the checkpoint and raises the event, but leaves whatever marker
		/// is showing.
		/// </summary>
		public void Trigger(bool silent) {
			isTriggered = true;
			EventManager.TriggerNewCheckpoint(this);

			if (!silent) {
				// remove danger state prefab
				if (currentState != null) PathologicalGames.PoolManager.Pools["world"].Despawn(currentState, true);
				currentState = null;

				// spawn safe state prefab
				if (onStatePrefab != null) {
					Transform tf = PathologicalGames.PoolManager.Pools["world"].Spawn(onStatePrefab);
					if (tf != null) {
						tf.position = transform.position;
						TweenScale[] scales = tf.GetComponentsInChildren<TweenScale>();
						for (int i = 0; i < scales.Length; ++i) {
							// Resetting before PlayForward makes the pop-in scale animation start
							// from its first frame each time a pooled marker is reused.
							scales[i].ResetToBeginning();
							scales[i].PlayForward();
						}
						currentState = tf;
					}
				}
			}
		}

		void OnLose() {
			if (!LevelManager.Singleton.IsMinigame) {
				isTriggered = false;

				// remove safe state prefab
				if (currentState != null) {
					PathologicalGames.PoolManager.Pools["world"].Despawn(currentState, true);
					currentState = null;
				}

				// spawn danger state prefab
				if (offStatePrefab != null) {
					Transform tf = PathologicalGames.PoolManager.Pools["world"].Spawn(offStatePrefab);
					if (tf != null) {
						tf.position = transform.position;
						currentState = tf;
					}
				}
			}
		}
	}
}
