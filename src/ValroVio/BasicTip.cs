/*
 * Pauses the level and raises a tip event the first time a Player that is not in ball-smash mode
 * enters the trigger. When a ball smash then starts while the game is paused, the same tip resumes
 * the level and raises the end-tip event. The started flag is cleared at each game start, so the
 * tip can fire once per run.
 */
using UnityEngine;

namespace ValroVio {
	public class BasicTip : MonoBehaviour {
		public enum TipType {
			BallSmash
		};
		
		public TipType type;
		bool started;

		void Start () {
			EventManager.OnBallSmashStarted += OnBallSmashStarted;
			EventManager.OnGameStart += OnGameStart;
		}
		
		void OnDestroy () {
			EventManager.OnBallSmashStarted -= OnBallSmashStarted;
			EventManager.OnGameStart -= OnGameStart;
		}
		
		void OnBallSmashStarted () {
			// Only the tip that paused the level resumes it, and only while it is still paused.
			if (started && GameManager.Singleton.State == GameManager.GameState.Paused) {
				GameManager.Singleton.ResumeLevel();
				EventManager.TriggerEndTip(this);
			}
		}
		
		void OnGameStart () {
			started = false;
		}
		
		void OnTriggerEnter(Collider otherCollider) {
			if (started) return;

			var player = otherCollider.GetComponent<Player>();
			if (player == null) return;
			if (player.IsBallSmash) return;
			if (GameManager.Singleton == null) return;

			started = true;
			EventManager.TriggerBasicTip(this);
			GameManager.Singleton.PauseLevel();
		}
	}
}
