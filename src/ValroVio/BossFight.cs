using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace ValroVio {
	/// <summary>
	/// Starts the boss intro, then the fight after introDuration seconds; activated keeps it to
	/// once per game.
	/// </summary>
	public class BossFight : MonoBehaviour {
		[Tooltip("Reference to boss instance")]
		public Boss boss;

		[Tooltip("Force player position as soon as boss intro cinematic starts")]
		public Transform playerPosition;


		bool activated;
		public float introDuration = 1;

		void Awake() {
			EventManager.OnGameStart += OnGameStart;
			activated = false;
		}

		void OnDestroy() {
			EventManager.OnGameStart -= OnGameStart;
		}

		void OnGameStart() {
			activated = false;
			// A game start clears the flag; the intro then waits for the player to reach the
			// trigger, and starts at once only for a fight that has no trigger to reach.
			if (collider == null) Activate();
		}

		public void OnTriggerEnter (Collider collider) {
			GameEnt ge = collider.gameObject.GetComponent<GameEnt>();
			if (ge != null && ((ge.Type & GameEnt.EntType.Player) != 0)) Activate();
		}

		void Activate() {
			if (!activated) {
				activated = true;
				
				EventManager.TriggerBossFightIntro(boss);
				Invoke("StartFight", introDuration);
			}
		}

		void StartFight() {
			// Health is sent first so displays show it before the fight begins.
			EventManager.TriggerBossHealthChanged(boss);
			EventManager.TriggerBossFightStarted(boss);
		}
	}
}
