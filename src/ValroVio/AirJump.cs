/*
 * Shows exactly one of three state objects: the start state on Awake and at each game start, the
 * ready state once a Player enters the trigger, and the activated state when Activate is called.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace ValroVio {
	[RequireComponent(typeof(Collider))]
	public class AirJump : MonoBehaviour {
		public GameObject startState;
		public GameObject readyState;
		public GameObject activatedState;

		void Awake() {
			EventManager.OnGameStart += OnGameStart;
			SetState(0);
		}

		void OnDestroy() {
			EventManager.OnGameStart -= OnGameStart;
		}
		
		void OnGameStart() {
			SetState(0);
		}

		void OnTriggerEnter(Collider otherCollider) {
			if (otherCollider.GetComponent<Player>() != null) SetState(1);
		}

		public void Activate() {
			SetState(2);
		}

		/// <summary>
		/// Indexes 0, 1 and 2 select start, ready and activated; any other value hides all three,
		/// and unset references are skipped.
		/// </summary>
		void SetState(int i) {
			if (startState != null) startState.SetActive(i == 0);
			if (readyState != null) readyState.SetActive(i == 1);
			if (activatedState != null) activatedState.SetActive(i == 2);
		}
	}
}
