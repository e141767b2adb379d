/*
 * Shows one object and hides another when a Player or Sidekick, as chosen by type, enters this
 * trigger collider, and restarts the tweens on the object shown. The toggle returns to its off
 * state at Start and on each game-start event. Awake subscribes to that event and OnDestroy
 * unsubscribes.
 */
using UnityEngine;

namespace ValroVio
{
	public class GameToggleTrigger : MonoBehaviour
	{
		public GameObject toggleOn;
		public GameObject toggleOff;

		public enum TriggerType
		{
			Player,
			Sidekick
		}
		public TriggerType type;

		private bool toggleBackOnExit = false;

		void Awake ()
		{
			// subscribe for toggle
			EventManager.OnGameStart += OnGameStart;
		}
		
		// use this for initialization
		void Start ()
		{
			ToggleOn(false);
		}

		void OnDestroy()
		{
			// unsubscribe
			EventManager.OnGameStart -= OnGameStart;
		}
		
		void OnGameStart ()
		{
			ToggleOn(false);
		}


		// toggle on when a matching object enters
		void OnTriggerEnter(Collider otherCollider)
		{
			if(IsTrigger(otherCollider.gameObject))
			{
				ToggleOn(true);
			}
		}

		// toggle back when a matching object exits, if allowed
		void OnTriggerExit(Collider otherCollider)
		{
			if(IsTrigger(otherCollider.gameObject) && toggleBackOnExit)
			{
				ToggleOn(false);
			}
		}


		/// <summary>
		/// Either target may be null and is then skipped. The two objects always get opposite
		/// states, and tweens replay only on the one being shown.
		/// </summary>
		void ToggleOn(bool toggle)
		{
			if(toggleOn != null)
			{
				toggleOn.SetActive(toggle);

				if(toggle)
				{
					ResetTweens(toggleOn);
				}
			}

			if(toggleOff != null)
			{
				toggleOff.SetActive(!toggle);
				
				if(!toggle)
				{
					ResetTweens(toggleOff);
				}
			}
		}

		void ResetTweens(GameObject target)
		{
			UITweener[] tweens = target.GetComponents<UITweener>();
			for (int i = 0; i < tweens.Length; i++)
			{
				tweens[i].ResetToBeginning();
				tweens[i].PlayForward();
			}
		}


		// check trigger type
		bool IsTrigger(GameObject obj)
		{
			// Only the component that matches type counts, so a Sidekick entering a Player trigger
			// returns false.
			return (type == TriggerType.Player && obj.GetComponent<Player>() != null)
				|| (type == TriggerType.Sidekick && obj.GetComponent<Sidekick>() != null);
		}

	}
}
