using UnityEngine;

namespace ValroVio
{
	/// <summary>
	/// Level exit: hides the player, raises the win or continued event, then runs effect, fade and
	/// scene load in delayed steps.
	/// </summary>
	[RequireComponent (typeof(BoxCollider))]
	public class LevelContinued : MonoBehaviour
	{
		[Tooltip("name of scene to load")]
		public string nextSceneName;								// name of next scene to load
		
		public GameObject preEffect;								// effect shown when the player triggers this
		public Transform tweenTarget;								// used for tweening effect
		public GameObject effect;									// effect shown during intro

		[Tooltip("Sound when triggered")]
		public AudioClip triggeredClip;								// sound to play when started
		
		[Tooltip("Sound during transition")]
		public AudioClip continuedClip;								// sound to play when continuing
		
		public bool isLevelEnd;										// regular level end
		/// <summary>
		/// Set only after the fade is started here, so fades begun elsewhere never load a scene.
		/// </summary>
		bool transitionScene;										// ready to launch next level

		[Tooltip("Delay before transition effect")]
		public float transitionEffectDelay = 1.0f;					// delay before transition effect is shown

		[Tooltip("Delay before launching minigame")]
		public float transitionDelay = 2.0f;						// delay after level continues
		
		void Awake ()
		{
			EventManager.OnCompletedEndFade += OnCompletedEndFade;
		}
		
		void Start ()
		{
			if (preEffect != null) {
				preEffect.SetActive(false);
			}
			
			if (effect != null) {
				effect.SetActive(false);
			}
		}
		
		void OnDestroy ()
		{
			EventManager.OnCompletedEndFade -= OnCompletedEndFade;
		}
		
		void OnTriggerEnter (Collider collider)
		{
			GameEnt ent = (GameEnt)collider.GetComponent(typeof(GameEnt));
			if (ent != null && (ent.Type & GameEnt.EntType.Player) != 0) {
				// Hiding the player first stops further triggers and movement during the
				// transition.
				ent.gameObject.SetActive(false);
				
				if (isLevelEnd) {
					EventManager.TriggerLevelWon(this);
				} else {
					EventManager.TriggerLevelWasContinued(this);
				}

				// play sound
				if (triggeredClip != null) {
					DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(triggeredClip.name);
				}

				if (preEffect != null) {
					TweenPosition tween = preEffect.GetComponent<TweenPosition>();
					if (tween != null && tweenTarget != null) {
						// Tweens the pre-effect from where the player vanished to tweenTarget in
						// world coordinates.
						tween.worldSpace = true;
						tween.from = ent.cachedTransform.position;
						tween.to = tweenTarget.position;
					}
					
					preEffect.transform.rotation = ent.cachedTransform.rotation;
					
					preEffect.SetActive(true);
				}

				Activate();
			}
		}

		public void Activate ()
		{
			// Chain: transitionEffectDelay, then TransitionEffect, then transitionDelay, then
			// ReadyLaunch, then the fade's completion event loads the scene.
			Invoke("TransitionEffect", transitionEffectDelay);
		}

		void TransitionEffect ()
		{
			// play sound
			if (continuedClip != null) {
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(continuedClip.name);
			}

			if (effect != null) {
				effect.transform.position = transform.position;
				effect.SetActive(true);
			}
			
			Invoke("ReadyLaunch", transitionDelay);
		}

		void ReadyLaunch ()
		{
			transitionScene = true;
			EventManager.TriggerBeginEndFade("spiral");
		}

		void OnCompletedEndFade ()
		{
			if (transitionScene) {
				LaunchNextScene();
			}
		}

		void LaunchNextScene ()
		{
			// Collectable progress is written before the scene is torn down.
			Collectable.UpdatePlayerPrefs();
			
			if (isLevelEnd) {
				// stop recording save data and win state for next level
				if (GameManager.Singleton != null) {
					GameManager.Singleton.StopRecording();
				}
				
				// Time scale is reset in case the game was slowed or paused, so the next screen
				// runs at normal speed.
				Time.timeScale = 1.0f;
				StartCoroutine(ScreenManager.ReplaceScreen(nextSceneName, false, true));
			} else {
				// launch next level
				LevelManager.Singleton.LoadScene(nextSceneName);
			}
		}
	}
}
