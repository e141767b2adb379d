using UnityEngine;

namespace ValroVio
{
	/*
	 * Tutorial step which pauses the game when player is well within range */
	public class TutorialStep : MonoBehaviour
	{
		public bool isGrounded = false;
		private enum State
		{
			OutOfZone = 0,
			Entered,
			Started,
			Finished
		};
		private State state = State.OutOfZone;
		public bool disableAlreadyCompleted = false;
		public Player.Action lockAction = Player.Action.None;
		
		void Start()
		{
			ValroVio.EventManager.OnGameStart += new ValroVio.EventManager.GameStart(OnGameStart);
			gameObject.AddComponent<SwipeDetector>().OnSwipeCompleted += delegate { On_Swipe(); };
		}
		
		void OnGameStart()
		{
			// A finished step no longer locks, as it no longer re-enables the action on entry.
			if (lockAction != Player.Action.None && state != State.Finished)
			{
				EventManager.TriggerEnablePlayerAction(lockAction, false);
			}
		}
		
		void OnDestroy()
		{
			ValroVio.EventManager.OnGameStart -= new ValroVio.EventManager.GameStart(OnGameStart); 
		}
		
		void OnTriggerEnter(Collider col)
		{
			// A finished step ignores every later entry.
			if (state == State.Finished) return;
			Player player = col.gameObject.GetComponent<Player>();
			if (player != null)
			{
				// Only the player entering the zone re-enables the locked action.
				EventManager.TriggerEnablePlayerAction(lockAction, true);
				state = State.Entered;
				// start immediately if state is already fulfilled
				if (player.IsGrounded == isGrounded)
				{
					StartTutorial();
				}
			}
		}

		void OnTriggerExit(Collider col)
		{
			// Only the player leaving the zone resets the state, and a finished step stays finished.
			if (state != State.Finished && col.gameObject.GetComponent<Player>() != null) state = State.OutOfZone;
		}

		void OnTriggerStay(Collider col)
		{
			if (state == State.Entered)
			{
				Player player = col.gameObject.GetComponent<Player>();
				if (player != null && player.IsGrounded == isGrounded)
				{
					StartTutorial();
				}
			}
		}
		
		private void StartTutorial()
		{
			if (state == State.Entered)
			{
				state = State.Started;
				// The game stays frozen until a swipe arrives while the state is Started.
				Time.timeScale = 0;
				
				EventManager.TriggerTutorialStarted();
			}
		}

		void On_Swipe()
		{
			if (state == State.Started)
			{
				EndTutorial();
				Time.timeScale = 1;
				
				EventManager.TriggerTutorialEnded();
			}
			else if (disableAlreadyCompleted && isGrounded == Player.Singleton.IsGrounded)
			{
				EndTutorial();
			}
		}
		
		private void EndTutorial()
		{
			state = State.Finished;
		}
	}
}
