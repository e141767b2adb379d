/*
 * Runs the game's session loop: it listens to gameplay, ad and rating events, tracks the state
 * machine and drives Time.timeScale from that state. A level begins with StartLevel, which resets
 * counters and schedules StartGame after a delay. Deaths go through GameOver, which either opens
 * the revive flow when a checkpoint snapshot exists or raises the lose event, after which OnLose
 * records stats and schedules BeginRestart. Collections, combo, multiplier, kill streak and boost
 * energy are counted here and raised as events. Per-level results go to LevelManager stats,
 * PlayerPrefs, analytics and the store, while Everyplay recording follows the same start, pause,
 * resume and stop points.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;
using System.Collections.Generic;
using System;

namespace ValroVio
{
	public class GameManager : MonoBehaviour
	{	
		/// <summary>
		/// Started is the only state in which Update advances playTime and eases timeScale;
		/// Cinematic only counts real time toward its exit.
		/// </summary>
		public enum GameState
		{
			Menu,
			Started,
			Paused,
			Ended,
			Cinematic,
		}
		
		public const int NEW_INSTALL_GEMS = 10;
		public const int NEW_INSTALL_STARS = 50;
		
		bool enableNotifications = true;
		bool enableTutorials = true;
		/// <summary>
		/// Base time scale for play; Update eases Time.timeScale toward gameSpeed times
		/// speedMultiplier, and Slowdown lowers it until ResetGameSpeed restores the level speed.
		/// </summary>
		float gameSpeed = 1f;
		float speedMultiplier = 1f;
		
		/// <summary>
		/// Real-time seconds a cinematic freeze lasts before Update calls ExitCinematicMode.
		/// </summary>
		float cinematicDuration = 0.5f;
		/// <summary>
		/// Screen names pushed by BeginTutorial and also PlayerPrefs keys; Awake marks each one
		/// stored with a value above zero as already shown.
		/// </summary>
		string[] tutorialList = {
			"HowToBoostMenu",
			"HowToJetpackMenu",
			"HowToGravityBootsMenu",
			"HowToGliderMenu",
			"HowToCannonMenu",
			"HowToSwimMenu",
			"HowToVehicleMenu",
			"HowToSuperWeaponMenu"
		};
		
		/// <summary>
		/// Set by GameOver when a checkpoint exists, so that the end fade finishing opens
		/// ReviveMenu exactly once.
		/// </summary>
		bool openReviveMenu = false;
		Dictionary<string, bool> mechanicTutorials = new Dictionary<string, bool>();
		/// <summary>
		/// Real-time stamp of the previous Update, used to measure frame time independent of
		/// timeScale, which is 0 during cinematics.
		/// </summary>
		float lastRealtimeSinceStartup = 0f;
		float cinematicTime = 0f;
		
		// Game state
		GameState state = GameState.Paused;
		int playerDeaths = 0;
		/// <summary>
		/// Counts per Collection.Rarity, indexed by the enum's integer value; OnCollection ignores
		/// rarities at or beyond this length.
		/// </summary>
		int[] collections = new int[3];
		/// <summary>
		/// Total stars in the level, refreshed in StartGame only for runner starts.
		/// </summary>
		int levelStars = 0;
		float playTime = 0f;
		/// <summary>
		/// Index into boostEnergyRequired, so every Powerup.PowerupType value must be below that array's
		/// length.
		/// </summary>
		Powerup.PowerupType boost = 0;
		int jumps = 0;
		/// <summary>
		/// Common collections not yet paid out; UpdateLevelStats grants them as star currency and
		/// zeroes this.
		/// </summary>
		int newStars = 0;
		int multiplier = 0;
		int combo = 0;
		int killStreak = 0;
		int spins = 0;
		
		// Checkpoint
		bool isCheckpoint = false;
		/// <summary>
		/// Snapshot taken by SaveGameState and restored by RestartLastCheckpoint; the position is
		/// filled separately by OnNewCheckpoint, and ClearCheckpoint leaves it as is.
		/// </summary>
		float checkpointTime = 0f;
		Vector3 checkpointPosition = Vector3.zero;
		int[] checkpointCollections = new int[3];
		int checkpointSpins = 0;
		
		// Boost
		int boostEnergy = 0;
		/// <summary>
		/// Every comboBonus-th combo step raises a bonus event; it must be nonzero because it is a
		/// modulo divisor.
		/// </summary>
		public int comboBonus = 10;
		/// <summary>
		/// Energy needed per boost type, indexed by the boost field; BoostEnergy and IsBoostReady
		/// compare against the entry for the stored type.
		/// </summary>
		public int[] boostEnergyRequired = new int[5];
		/// <summary>
		/// Each time the multiplier reaches a multiple of this value a spin is earned; it must be
		/// nonzero because it is a modulo divisor.
		/// </summary>
		public int freeSpinMultiplier = 5;
		/// <summary>
		/// Scales how fast timeScale eases: per frame the lerp fraction is this times the real
		/// frame time, so 4 with a 0.05 s frame moves 20% of the way.
		/// </summary>
		public float gameSpeedTransitionSpeed = 4f;
		
        public float SpeedMultiplier
        {
            get
            {
                return speedMultiplier;
            }
            set
            {
                speedMultiplier = value;
            }
        }
        
        public float GameSpeed
        {
        	set
        	{
	            gameSpeed = value;
            }
        }
		
		public bool EnableNotifications
		{
			get
			{
				return enableNotifications;
			}
			set
			{
				enableNotifications = value;
				// Stored as 1 or 0 so Awake can read it back with a default of 1, meaning enabled
				// on a fresh install.
				PlayerPrefs.SetInt("NOTIFS", (value) ? 1 : 0);
			}
		}
		
		public bool EnableTutorials
		{
			get
			{
				return enableTutorials;
			}
			set
			{
				enableTutorials = value;
				PlayerPrefs.SetInt("TUTORIALS", (value) ? 1 : 0);
			}
		}
		
		public float PlayTime
		{
			get
			{
				return playTime;
			}
		}
		
		public float DailyChallengeScore
		{
			get
			{
				// Ten points per second of play, truncated: 12.37 s gives 123, returned as a
				// float.
				return (int)(10f * playTime);
			}
		}
		
		/// <summary>
		/// In hyperspace the getter reports Nuke whatever is stored; BoostEnergy, IsBoostReady and
		/// MaximizeBoostEnergy read the boost field directly, so their threshold ignores this
		/// override.
		/// </summary>
		public Powerup.PowerupType Boost
		{
			get
			{
				if(LevelManager.Singleton)
				{
					if(LevelManager.Singleton.IsHyperspace)
					{
						return Powerup.PowerupType.Nuke;
					}
				}
				
				return boost;
			}
			set
			{
				boost = value;
			}
		}
		
		public int NumCollections(Collection.Rarity type)
		{
			return collections[(int)type];
		}
		
		public int Jumps
		{
			get
			{
				return jumps;
			}
		}
		
		public int Multiplier
		{
			get
			{
				return multiplier;
			}
			set
			{
				// Each set, including to 0, restarts a two-second timer that puts the multiplier
				// back to 0, so kills must keep coming to hold it; Invoke runs on scaled time, so
				// slowdowns stretch that window.
				multiplier = value;
				CancelInvoke("ResetMultiplier");
				Invoke("ResetMultiplier", 2f);
			}
		}
		
		public int Combo
		{
			get
			{
				return combo;
			}
			set
			{
				combo = value;
				// The event fires on every set, zero included, but the reset timer and bonus check
				// only run for positive values.
				EventManager.TriggerCombo(Combo);	
				if(combo > 0)
				{
					CancelInvoke("ResetCombo");
					Invoke("ResetCombo", 2f);
					
					// Fires on every comboBonus-th hit: with 10, at combos 10, 20, 30 and so on.
					if(combo % comboBonus == 0)
					{
						EventManager.TriggerComboBonus();
					}
				}
			}
		}
		
		public int KillStreak
		{
			get
			{
				return killStreak;
			}
			set
			{
				killStreak = value;
				// Same pattern as Combo: the event fires on every set, and the two-second reset is
				// scheduled only while positive.
				EventManager.TriggerKillStreak(KillStreak);
				if(killStreak > 0)
				{
					CancelInvoke("ResetKillStreak");
					Invoke("ResetKillStreak", 2f);
				}
			}
		}
		
		public int Spins
		{
			get
			{
				return spins;
			}
		}
		
		public int MaxStars
		{
			get
			{
				return levelStars;
			}
		}
		
		public GameState State
		{
			get
			{
				return state;
			}
		}
		
		public int BoostEnergy
		{
			get
			{
				return boostEnergy;
			}
			set
			{
				boostEnergy = value;
				// Listeners get the new value together with the requirement for the stored boost
				// type.
				EventManager.TriggerBoostEnergyChanged(value, boostEnergyRequired[(int)boost]);
			}
		}
		
		public bool IsBoostReady
		{
			get
			{
				return BoostEnergy >= boostEnergyRequired[(int)boost];
			}
		}
		
		public void MaximizeBoostEnergy()
		{
			BoostEnergy = boostEnergyRequired[(int)boost];
		}
		
		/// <summary>
		/// Assigned by GameManagerSpawner rather than by Awake, and cleared in OnDestroy.
		/// </summary>
		static GameManager gm = null;

		public static GameManager Singleton
		{
			get
			{
				return gm;
			}
			set
			{
				gm = value;
			}
		}
		
		/// <summary>
		/// Handlers attached here are detached one for one in OnDestroy; a new subscription needs
		/// its matching removal added there.
		/// </summary>
		void Awake()
		{
			EventManager.OnLose += OnLose;	
			EventManager.OnRevive += OnRevive;	
			EventManager.OnNewCheckpoint += OnNewCheckpoint;	
			EventManager.OnCollection += OnCollection;	
			EventManager.OnCollectable += OnCollectable;
			EventManager.OnLevelWon += OnLevelWon;
			EventManager.OnJumped += OnJumped;	
			EventManager.OnOutsideLevelBoundary += OnOutsideBoundary;	
			EventManager.OnPlayerKilled += OnPlayerKilled;	
			EventManager.OnPlayerDeath += OnPlayerDeath;
			EventManager.OnWarpShipKilled += OnWarpShipKilled;
			EventManager.OnEntKilled += OnEntKilled;	
			EventManager.OnEntDamaged += OnEntDamaged;	
			EventManager.OnBossFightIntro += OnBossFightIntro;
			EventManager.OnBossFightStarted += OnBossFightStarted;
			EventManager.OnBossFightEnded += OnBossFightEnded;
			EventManager.OnPowerup += OnPowerup;
			EventManager.OnCompletedEndFade += OnCompletedEndFade;
			
			AdManager.OnDidDismissInterstitial += OnDidDismissInterstitial;
			AdManager.OnDidDisplayInterstitial += OnDidDisplayInterstitial;
			
			UniRate.Instance.ShouldUniRatePromptForRating += ShouldAllowRatingDialog;
			
			// A missing key reads as 1, so both settings start enabled.
			enableNotifications = (PlayerPrefs.GetInt("NOTIFS", 1) > 0);
			enableTutorials = (PlayerPrefs.GetInt("TUTORIALS", 1) > 0);
			
			for(int i = 0; i < tutorialList.Length; ++i)
			{
				string tut = tutorialList[i];
				// Missing keys read as 0, so only tutorials stored as shown are marked.
				if(PlayerPrefs.GetInt(tut) > 0)
				{
					mechanicTutorials[tut] = true;	
				}
			}
		}
		
		void Start()
		{
			lastRealtimeSinceStartup = Time.realtimeSinceStartup;
			// State stays Paused from its initializer until this first frame.
			state = GameState.Menu;
			
			if(Everyplay.IsSupported())
			{
				Everyplay.UploadDidComplete += UploadDidComplete;
			}
		}
		
		void Update()
		{
			switch(state)
			{
				case GameState.Started:
					// interpolate game speed
					float blend = gameSpeedTransitionSpeed * (Time.realtimeSinceStartup - lastRealtimeSinceStartup);
					Time.timeScale = Mathf.Lerp(Time.timeScale, speedMultiplier * gameSpeed, blend);
					// Scaled delta, so playTime runs slower during slowdowns and stops while
					// timeScale is 0.
					playTime += Time.deltaTime;
					break;
				case GameState.Cinematic:
					// timeScale is 0 in this state, so only real time can advance the cinematic
					// timer.
					cinematicTime += (Time.realtimeSinceStartup - lastRealtimeSinceStartup);
					if(cinematicTime > cinematicDuration)
					{
						ExitCinematicMode();	
					}
					break;
				default:
					break;
			}
			
			// Updated in every state so the next Started or Cinematic frame measures one frame,
			// not the whole time spent paused.
			lastRealtimeSinceStartup = Time.realtimeSinceStartup;
		}
		
		void OnDestroy()
		{
			EventManager.OnLose -= OnLose;	
			EventManager.OnRevive -= OnRevive;		
			EventManager.OnNewCheckpoint -= OnNewCheckpoint;	
			EventManager.OnCollection -= OnCollection;	
			EventManager.OnCollectable -= OnCollectable;	
			EventManager.OnLevelWon -= OnLevelWon;	
			EventManager.OnJumped -= OnJumped;	
			EventManager.OnOutsideLevelBoundary -= OnOutsideBoundary;
			EventManager.OnPlayerKilled -= OnPlayerKilled;	
			EventManager.OnPlayerDeath -= OnPlayerDeath;
			EventManager.OnWarpShipKilled -= OnWarpShipKilled;
			EventManager.OnEntKilled -= OnEntKilled;	
			EventManager.OnEntDamaged -= OnEntDamaged;	
			EventManager.OnBossFightIntro -= OnBossFightIntro;
			EventManager.OnBossFightStarted -= OnBossFightStarted;
			EventManager.OnBossFightEnded -= OnBossFightEnded;
			EventManager.OnPowerup -= OnPowerup;
			EventManager.OnCompletedEndFade -= OnCompletedEndFade;
			
			AdManager.OnDidDismissInterstitial -= OnDidDismissInterstitial;
			AdManager.OnDidDisplayInterstitial -= OnDidDisplayInterstitial;
			
			UniRate.Instance.ShouldUniRatePromptForRating -= ShouldAllowRatingDialog;
			
			Singleton = null;
		}
		
		void OnDidDismissInterstitial()
		{
			// Restores the base speed without speedMultiplier; in Started state Update then eases
			// toward the full target.
			Time.timeScale = gameSpeed;
		}
		
		void OnDidDisplayInterstitial()
		{
			Time.timeScale = 0f;	
		}
		
		void UploadDidComplete(int videoId)
		{
			EventManager.TriggerSharedReplay();
		}
		
		bool ShouldAllowRatingDialog()
		{
			// The rating prompt is allowed only from these two screens.
			return ScreenManager.CurrentScreen == "LevelSelectMenu" || ScreenManager.CurrentScreen == "MainMenu";	
		}
		
		public void UpdateNotifications()
		{
		}

		public void ShowMechanicTutorial(string tutorialName, bool isManeuver = true, float delay= 0f)
		{
			// With the default isManeuver of true the method returns at once; only callers that
			// pass false reach the tutorial checks.
			if(isManeuver)
			{
				return;
			}
			
			// Shown at most once: both the in-memory set and the stored PlayerPrefs flag are
			// checked, and both are set before the screen is pushed.
			if(Singleton && 
				Singleton.EnableTutorials && 
				!mechanicTutorials.ContainsKey(tutorialName) &&
				PlayerPrefs.GetInt(tutorialName) <= 0)
			{
				// Leaving cinematic mode restores a nonzero timeScale, which the scaled-time
				// WaitForSeconds in BeginTutorial needs in order to elapse.
				ExitCinematicMode();
				
				StopCoroutine("ResetGameSpeed");
				
				mechanicTutorials[tutorialName] = true;
				PlayerPrefs.SetInt(tutorialName, 1);
				PlayerPrefs.Save();
				StartCoroutine(BeginTutorial(tutorialName, delay));
			}
		}

		IEnumerator BeginTutorial(string tutorialName, float delay)
		{
			yield return new WaitForSeconds(delay);
			ScreenManager.PushScreen(tutorialName);
		}
		
		public GameEnt CurrentPlayer
		{
			get
			{
				// The platformer Player is preferred when both it and the hyperspace ship exist.
				if(ValroVio.Player.Singleton)
				{
					return ValroVio.Player.Singleton;
				}
				else if(HyperspaceShip.Singleton)
				{
					return HyperspaceShip.Singleton;
				}
				
				return null;
			}
		}
		
		public Transform CurrentPlayerTarget
		{
			get
			{
				if(ValroVio.Player.Singleton)
				{
					return ValroVio.Player.Singleton.cachedTransform;
				}
				else if(HyperspaceShip.Singleton)
				{
					return HyperspaceShip.Singleton.cachedTransform;
				}
				
				return null;
			}
		}
		
		public EntMovement CurrentPlayerTargetMovement
		{
			get
			{
				if(ValroVio.Player.Singleton)
				{
					return ValroVio.Player.Singleton.AirTarget;
				}
				else if(HyperspaceShip.Singleton)
				{
					return HyperspaceShip.Singleton.movement;
				}
				
				return null;
			}
		}
		
		public Vector3 PlayerPosition
		{
			get
			{
				GameEnt currentPlayer = this.CurrentPlayer;
				
				if(currentPlayer)
				{
					return currentPlayer.cachedTransform.position;
				}
				
				// Zero when neither avatar exists.
				return Vector3.zero;
			}
		}

		/***************************************/
		// Everyplay
		
		public void StartRecording()
		{
			if(Everyplay.IsSupported())
			{
				// Resumes a paused recording and starts one only when none is running, so repeated
				// calls do not restart an ongoing recording.
				if(Everyplay.IsPaused())
				{
					Everyplay.ResumeRecording();
				}
				else if(!Everyplay.IsRecording())
				{
					Everyplay.SetTargetFPS(Application.targetFrameRate);
					Everyplay.StartRecording();
				}
			}
		}
		
		public void PauseRecording()
		{
			if(Everyplay.IsSupported())
			{
				Everyplay.PauseRecording();
			}		
		}
		
		public void ResumeRecording()
		{
			if(Everyplay.IsSupported())
			{
				Everyplay.ResumeRecording();
			}		
		}
		
		public void StopRecording()
		{
			if(Everyplay.IsSupported())
			{
				// Needs LevelManager.Singleton; a level with a description gets its localized name
				// and common count as score, a daily challenge gets the play-time score, and
				// anything else stops with no metadata.
				LevelDescription levelDescription = LevelManager.Singleton.GetLevelDescription(LevelManager.Singleton.CurrentLevelId);
				if(levelDescription != null)
				{
					string levelName = LanguageManager.Instance.GetTextValue(levelDescription.displayName);
					Everyplay.SetMetadata("level_name", levelName);
					Everyplay.SetMetadata("score", collections[(int)Collection.Rarity.Common]);
				}
				else if(LevelManager.Singleton.IsDailyChallenge)
				{
					Everyplay.SetMetadata("level_name", "Hyperspace Challenge");
					Everyplay.SetMetadata("score", Convert.ToInt32(DailyChallengeScore));
				}
					
				Everyplay.StopRecording();
			}		
		}
		
		public void ShowSharingModal()
		{
			if(Everyplay.IsSupported())
			{
				Everyplay.ShowSharingModal();
			}		
		}
		
		public void ShowReplay()
		{
			if(Everyplay.IsSupported())
			{
				Everyplay.PlayLastRecording();
			}		
		}
		
		public void EnterCinematicMode()
		{
			// cinematic
			state = GameState.Cinematic;
			// Freezes scaled time; Update counts real time and calls ExitCinematicMode after
			// cinematicDuration.
			Time.timeScale = 0f;
			cinematicTime = 0;
			
			EventManager.TriggerEnteredCinematic(cinematicDuration);	
		}
		
		public void ExitCinematicMode()
		{
			state = GameState.Started;
			// Resumes at the level speed directly; Update eases from there toward gameSpeed times
			// speedMultiplier.
			Time.timeScale = LevelManager.Singleton.LevelSpeed;
		}
		
		/// <summary>
		/// Run by Invoke from StartLevel and RestartLastCheckpoint after their delay; it re-enables
		/// the avatar those methods disabled and sets Started.
		/// </summary>
		void StartGame()
		{
			if(LevelManager.Singleton.IsRunnerStart)
			{
				levelStars = GameEnt.GetTotalStars();
			}
			
			DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(1f, 1f);
			DarkTonic.MasterAudio.MasterAudio.ResumePlaylist();
			
			StartRecording();
			state = GameState.Started;
			openReviveMenu = false;
			
			EnablePlayer(true);
			
			LevelManager.Singleton.ShowSpawnEffect();
			
			EventManager.TriggerGameStart();
		}
		
		public void ResumeLevel()
		{
			DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(1f, 1f);
			
			// Ends any slowdown early; timeScale, left at 0 by PauseLevel, is then eased back up
			// by Update.
			ResetGameSpeed();
			
			ResumeRecording();
			state = GameState.Started;
		}
		
		public void QuitLevel()
		{
			StopRecording();
			// Stats are written before the counters below are reset, while playTime and jumps
			// still hold this run's values.
			UpdateGameStats();
			ClearCheckpoint();
			
			playerDeaths = 0;
			newStars = 0;
			spins = 0;
			state = GameState.Menu;
			Time.timeScale = 1f;
		}
		
		public void PauseLevel()
		{
			PauseRecording();
			state = GameState.Paused;
			Time.timeScale = 0f;
		}
		
		public void Slowdown(float slowRate, float seconds)
		{
			// Both the current scale and the base drop at once; Invoke counts scaled seconds, so
			// slowRate 0.5 for 1 second lasts about 2 real seconds before ResetGameSpeed restores
			// the base.
			Time.timeScale = slowRate;
			gameSpeed = slowRate;
			Invoke("ResetGameSpeed", seconds);
		}
		
		void ResetGameSpeed()
		{
			// Only the base changes; timeScale follows through Update's easing while Started.
			gameSpeed = LevelManager.Singleton.LevelSpeed;
		}
		
		public void StartLevel()
		{
			gameSpeed = LevelManager.Singleton.LevelSpeed;
			
			// clear out old entitiess
			GameEnt.RestartAll();
			
			if(ValroVio.Player.Singleton)
			{
				ValroVio.Player.Singleton.gameObject.SetActive(true);
				// Activated and moved to the start position here; EnablePlayer(false) below
				// deactivates it again until StartGame.
				ValroVio.Player.Singleton.StartAt(LevelManager.Singleton.LevelStartPosition);
			}
			
			// reset stars
			if(LevelManager.Singleton.IsRunnerStart)
			{
				// Collections, new stars and spins reset only on a runner start; otherwise they
				// carry over.
				for(int i = 0; i < collections.Length; ++i)
				{
					collections[i] = 0;
				}
				
				newStars = 0;
				spins = 0;
			}
			
			// reset time
			playTime = 0f;
			jumps = 0;
			// Set through the property so the boost meter event fires with 0.
			BoostEnergy = 0;
			
			// multiplier
			Multiplier = 0;
			Combo = 0;
			KillStreak = 0;
			
			// game speed
			speedMultiplier = 1f;
			Time.timeScale = gameSpeed;
			
			// These must follow the property sets above: setting Multiplier schedules
			// ResetMultiplier, and the cancels drop that along with pending timers, including a
			// StartGame left from an earlier call.
			CancelInvoke("ResetMultiplier");
			CancelInvoke("ResetCombo");
			CancelInvoke("ResetKillStreak");
			CancelInvoke("ResetGameSpeed");
			CancelInvoke("StartGame");
			
			// cannot take damage while starting
			EnablePlayer(false);
			
			EventManager.TriggerPreGame();
			
			// Invoke counts scaled time, so the pre-game wait runs at gameSpeed: 1 s for
			// hyperspace, 3 s otherwise.
			float delay = (LevelManager.Singleton.IsHyperspace)?1f:3f;
			Invoke("StartGame", delay);
			
			TrackLevelAction("start");
		}
		
		/// <summary>
		/// Restores the checkpoint snapshot without clearing it, so later deaths can revive again;
		/// the kill streak is not reset here.
		/// </summary>
		void RestartLastCheckpoint()
		{
			// clear out old entitiess
			GameEnt.RestartAll();
			
			if(ValroVio.Player.Singleton)
			{
				ValroVio.Player.Singleton.StartAt(checkpointPosition);
			}
			
			// timescale
			Time.timeScale = gameSpeed;
			
			// reset time
			playTime = checkpointTime;
			spins = checkpointSpins;
			BoostEnergy = 0;
			
			// multiplier
			Multiplier = 0;
			Combo = 0;
			
			// game speed
			speedMultiplier = 1f;
			
			CancelInvoke("ResetMultiplier");
			CancelInvoke("ResetCombo");
			CancelInvoke("ResetGameSpeed");
			
			// cannot take damage while starting
			EnablePlayer(false);
			
			// restore collections from checkpoint
			for(int i = 0; i < checkpointCollections.Length; ++i)
			{
				collections[i] = checkpointCollections[i];
			}
			
			// All restored common collections count as unpaid new stars again.
			newStars = collections[(int)Collection.Rarity.Common];
			
			EventManager.TriggerPreGame();
			
			float delay = (LevelManager.Singleton.IsHyperspace)?0f:3f;
			Invoke("StartGame", delay);
		}
		
		
		void GameOver()
		{
			// Recording is paused, not stopped, so a revive can resume it.
			PauseRecording();
			
			// cant take damage anymore
			EnablePlayer(false);
	
			state = GameState.Ended;
			
			// checking if we should rewind to checkpoint
			if(isCheckpoint)
			{
				// With a checkpoint, the revive menu waits for the spotlight fade;
				// OnCompletedEndFade pushes it when the fade completes.
				openReviveMenu = true;
				// first fade
				EventManager.TriggerBeginEndFade("spotlight");
			}
			// show lose screen
			else
			{
				// game is now lost
				EventManager.TriggerLose();
			}
		}
		
		void OnCompletedEndFade()
		{
			if(openReviveMenu)
			{
				ScreenManager.PushScreen("ReviveMenu");
				openReviveMenu = false;
			}
		}
		
		void OnBossFightIntro(Boss boss)
		{
			EnablePlayer(false);
			// Paused stops playTime and the timeScale easing in Update without changing timeScale
			// itself; OnBossFightStarted restores Started.
			state = GameState.Paused;
		}
		
		void OnBossFightStarted(Boss boss)
		{
			EnablePlayer(true);
			state = GameState.Started;
		}
		
		void OnOutsideBoundary()
		{
			GameOver();
		}
		
		void OnPlayerKilled()
		{	
			// game speed
			speedMultiplier = 1f;
			
			// speedMultiplier is reset before this check, so it is reset even when no LevelManager
			// exists.
			if(LevelManager.Singleton == null)
			{
				return;
			}
			
			DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(0f, 1f);
			// BeginTutorial, the only coroutine here, is started by routine, which a stop by name
			// does not reach.
			StopAllCoroutines();
			
			if(LevelManager.Singleton.IsDailyChallenge)
			{
				state = GameState.Ended;
			}
		}
		
		void OnPlayerDeath()
		{
			// show lose effects
			GameOver();
		}
		
		void OnEntDamaged(GameEnt ent, GameEnt attacker)
		{
			// Each qualifying hit adds one to the combo, restarting its two-second window, and
			// gives a small shake.
			if(ent && ent.CountsTowardsCombo(attacker))
			{
				Combo++;
				EventManager.TriggerShake(0.05f, 0.01f);
			}
		}
		
		void OnWarpShipKilled(WarpShip ship, GameEnt attacker)
		{
			// The multiplier is credited to CurrentPlayer rather than the attacker whenever an
			// attacker is given; the kill streak rises either way.
			if(attacker)
			{
				MaybeAddMultiplier(ship, CurrentPlayer);
			}
			
			KillStreak++;
		}
		
		void ResetKillStreak()
		{
			KillStreak = 0;
		}
		
		void OnEntKilled(GameEnt e, GameEnt attacker)
		{	
			MaybeAddMultiplier(e, attacker);
		}
		
		void MaybeAddMultiplier(GameEnt e, GameEnt attacker)
		{
			// Needs a non-null e; counts only kills by an attacker carrying the Player flag, on
			// targets flagged to trigger a multiplier.
			if(attacker && (attacker.Type & GameEnt.EntType.Player) != 0 &&
				e.triggerMultiplier)
			{
				Multiplier++;
				
				// Every freeSpinMultiplier-th step earns a spin: with 5, at 5, 10, 15 as long as
				// the two-second resets keep being refreshed. The cinematic freeze is skipped
				// while a jetpack is active.
				if(multiplier % freeSpinMultiplier == 0)
				{
					spins++;
					if(Player.Singleton && !Player.Singleton.IsJetpackActive)
					{
						EnterCinematicMode();	
					}
					EventManager.TriggerSpinEarned(e.cachedTransform);
				}
				 
				EventManager.TriggerMultiplier(Multiplier, e.cachedTransform);
			}
		}
		
		void ResetMultiplier()
		{
			Multiplier = 0;
		}
		
		void ResetCombo()
		{
			Combo = 0;
		}
		
		void OnRevive()
		{	
			// Counts the failed run as an attempt, then rewinds to the checkpoint and resumes the
			// recording that GameOver paused.
			speedMultiplier = 1f;
			
			TrackLevelAction("revive");
			
			UpdateGameStats();
			
			state = GameState.Started;
			
			RestartLastCheckpoint();
			
			ResumeRecording();
		}
		
		void OnNewCheckpoint(Checkpoint checkpoint)
		{
			TrackLevelAction("checkpoint");
			
			if(checkpoint)
			{
				// A null checkpoint keeps the previous position but still snapshots the counters.
				checkpointPosition = checkpoint.transform.position;	
			}
			
			SaveGameState();
		}
		
		void TrackLevelAction(string action, long value = -1)
		{	
			if(AnalyticsManager.Singleton)
			{
				// The event value defaults to whole seconds of playTime, or to the player's x
				// position on runner starts, which then needs Player.Singleton; value -1 at x
				// 153.8 logs 153, while an explicit value of 0 or more is logged as is.
				long defaultValue = (long)playTime;
				if(LevelManager.Singleton.IsRunnerStart)
				{
					float playerPosition = Player.Singleton.cachedTransform.position.x;
					defaultValue = (long)playerPosition;
				}
				
				long eventValue = (value >= 0)?value:defaultValue;
				
				string lvl = (LevelManager.Singleton.IsDailyChallenge)?
					"daily-challenge":LevelManager.Singleton.CurrentLevelIndex.ToString();
				string lvlType = (LevelManager.Singleton.IsHyperspace)?
					"hyperspace":"run";
				// The action name joins mode and action, such as run-win or hyperspace-lose, with
				// the level index or daily-challenge as label.
				AnalyticsManager.Singleton.LogEvent("level", lvlType + "-" + action, lvl, eventValue);
			}
		}
		
		public void SaveGameState()
		{
			isCheckpoint = true;
			checkpointTime = playTime;
			checkpointSpins = spins;
			for(int i = 0; i < checkpointCollections.Length; ++i)
			{
				checkpointCollections[i] = collections[i];
			}
		}
		
		void ClearCheckpoint()
		{
			isCheckpoint = false;
			checkpointTime = 0f;
			checkpointSpins = 0;
			for(int i = 0; i < checkpointCollections.Length; ++i)
			{
				checkpointCollections[i] = 0;
			}
		}
		
		void OnLevelWon(LevelContinued levelContinued)
		{
			// Stops pending tutorial coroutines before disabling the player and clearing the
			// checkpoint.
			StopAllCoroutines();
			TrackLevelAction("win");
			
			EnablePlayer(false);
			ClearCheckpoint();
			
			LevelManager.Singleton.LastWonLevelIndex = LevelManager.Singleton.LastSelectedLevelIndex;
			
			if(LevelManager.Singleton.IsDailyChallenge)
			{
				DailyChallengeManager.Singleton.ReportScore(Convert.ToInt32(DailyChallengeScore));
			}
			else
			{
				UpdateLevelStats();
			}
			
			UpdateGameStats();
			
			speedMultiplier = 1f;	
			Time.timeScale = 1f;
			state = GameState.Menu;
			
			// Resets the death count that paces interstitial ads in OnLose.
			playerDeaths = 0;
		}
		
		void OnBossFightEnded(Boss boss)
		{
			// Looks up the first LevelContinued in the scene, if any, and activates it after the
			// boss.
			LevelContinued levelContinued = FindObjectOfType(typeof(LevelContinued)) as LevelContinued;
			if(levelContinued)
			{
				levelContinued.Activate();
			}
		}

		void UpdateGameStats()
		{
			// Adds this run's time, jumps and one attempt; jumps is zeroed so a later call does
			// not add them twice, but playTime is not.
			LevelManager.Singleton.AddStat(LevelManager.LevelMetric.TotalTime, (int)playTime, string.Empty);
			LevelManager.Singleton.AddStat(LevelManager.LevelMetric.TotalJumps, jumps, string.Empty);
			jumps = 0;
			LevelManager.Singleton.AddStat(LevelManager.LevelMetric.Attempts, 1, string.Empty);
			
			Collectable.UpdatePlayerPrefs();
			
			PlayerPrefs.Save();
		}
		
		void UpdateLevelStats()
		{
			int stars = collections[(int)Collection.Rarity.Common];
			// Each rarity's stat only ever rises to a new best.
			if(LevelManager.Singleton.GetStat(LevelManager.LevelMetric.CommonCollections, string.Empty) < stars)
			{
				LevelManager.Singleton.SetStat(LevelManager.LevelMetric.CommonCollections, stars, string.Empty);
			}
			
			int starsUncommon = collections[(int)Collection.Rarity.Uncommon];
			if(LevelManager.Singleton.GetStat(LevelManager.LevelMetric.UncommonCollections, string.Empty) < starsUncommon)
			{
				LevelManager.Singleton.SetStat(LevelManager.LevelMetric.UncommonCollections, starsUncommon, string.Empty);
			}
			
			int starsRare = collections[(int)Collection.Rarity.Rare];
			if(LevelManager.Singleton.GetStat(LevelManager.LevelMetric.RareCollections, string.Empty) < starsRare)
			{
				LevelManager.Singleton.SetStat(LevelManager.LevelMetric.RareCollections, starsRare, string.Empty);
			}
			
			LevelManager.LevelMastery earnedMastery = LevelManager.LevelMastery.None;
			// A negative level index keeps mastery at None.
			if(LevelManager.Singleton.CurrentLevelIndex >= 0)
			{
				LevelDescription levelDescription = LevelManager.Singleton.GetLevelDescription(LevelManager.Singleton.CurrentLevelId);
				if(levelDescription != null)
				{
					// Thresholds are checked from gold down: with gold 100, silver 60 and bronze
					// 30, a run of 75 common stars earns Silver and 20 earns None.
					if(levelDescription.goldStarRequirement <= stars)
					{
						earnedMastery = LevelManager.LevelMastery.Gold;
					}
					else if(levelDescription.silverStarRequirement <= stars)
					{
						earnedMastery = LevelManager.LevelMastery.Silver;
					}
					else if(levelDescription.bronzeStarRequirement <= stars)
					{
						earnedMastery = LevelManager.LevelMastery.Bronze;
					}
					
					TrackLevelAction("mastery", (int)earnedMastery);
				}
			}
			
			// Stored mastery and its event change only on improvement, while completion and 100%
			// progress are written on every win.
			if(LevelManager.Singleton.GetStat(LevelManager.LevelMetric.Mastery, string.Empty) < (int)earnedMastery)
			{
				LevelManager.Singleton.SetStat(LevelManager.LevelMetric.Mastery, (int)earnedMastery, string.Empty);
				
				// broadcast mastery
				EventManager.TriggerMasteryEarned(earnedMastery);
			}
			LevelManager.Singleton.SetStat(LevelManager.LevelMetric.Lock, (int)LevelManager.LevelState.Completed, string.Empty);
			LevelManager.Singleton.SetStat(LevelManager.LevelMetric.Progress, 100, string.Empty);
			
			// Unpaid common stars are granted once as star currency, then zeroed.
			if(newStars > 0)
			{
				GameStore.Singleton.GiveItem("currency_star", newStars, "level");
			}
			TrackLevelAction("stars",  newStars);
			
			newStars = 0;
			
			// report scores
			if(LeaderboardManager.Singleton)
			{
				// The leaderboard score is the common collection count for this level id.
				LeaderboardManager.Singleton.ReportScore(stars, LevelManager.Singleton.CurrentLevelId);
			}
		}
		
		void EnablePlayer(bool enable)
		{
			// Toggles every avatar singleton that exists, whichever mode is running.
			if(ValroVio.Player.Singleton)
			{
				ValroVio.Player.Singleton.gameObject.SetActive(enable);
			}
			if(HyperspaceShip.Singleton)
			{
				HyperspaceShip.Singleton.gameObject.SetActive(enable);	
			}
			if(FreeFaller.Singleton)
			{
				FreeFaller.Singleton.gameObject.SetActive(enable);	
			}
			if(SpaceJumper.Singleton)
			{
				SpaceJumper.Singleton.gameObject.SetActive(enable);	
			}
		}
		
		void OnLose()
		{	
			TrackLevelAction("lose");
			
			EnablePlayer(false);
			
			// Counts losses since the last win or quit; every third one (3, 6, 9) shows an
			// interstitial, whose display handler sets timeScale to 0.
			playerDeaths++;
			StopRecording();
			
			ClearCheckpoint();
			
			if(LevelManager.Singleton.IsDailyChallenge)
			{
				DailyChallengeManager.Singleton.ReportScore(Convert.ToInt32(DailyChallengeScore));
			}
			
			UpdateGameStats();
			
			if((playerDeaths % 3 == 0))
			{
				AdManager.ShowInterstitial();
			}
			
			// Invoke runs on scaled time, so while an interstitial holds timeScale at 0, the
			// restart waits until the dismissal handler restores it.
			Invoke("BeginRestart", 0.1f);
		}
		
		void BeginRestart()
		{
			// Daily challenges return to their screen, hyperspace outside boss fights reloads the
			// level, and everything else replays through StartLevel.
			if(LevelManager.Singleton.IsDailyChallenge)
			{
				ScreenManager.PushScreen("DailyChallenge");
			}
			else
			{
				if(LevelManager.Singleton.IsHyperspace && !LevelManager.Singleton.IsBossFight)
				{
					LevelManager.Singleton.LoadCurrentLevel(false);
				}
				else
				{
					StartLevel();
				}
			}
		}
		
		void OnCollection(Collection collectable, bool useMultiplier)
		{
			if((int)collectable.rarity < collections.Length)
			{
				int amount = collectable.amount;
				// When allowed, the multiplier acts as a floor: amount 1 with multiplier 4 adds 4,
				// and amount 6 with multiplier 4 adds 6; boost energy follows the same rule.
				amount = (useMultiplier)?Mathf.Max(amount, Multiplier):amount;
				
				int boostAmount = collectable.boostAmount;
				boostAmount = (useMultiplier)?Mathf.Max(boostAmount, Multiplier):boostAmount;
				
				collections[(int)collectable.rarity] += amount;
				// Only common items feed new stars and boost energy; other rarities only raise
				// their count.
				if(collectable.rarity == Collection.Rarity.Common)
				{
					newStars += amount;
					BoostEnergy += boostAmount;
				}
				
				EventManager.TriggerUpdatedCollection(collectable, amount);
			}
		}
		
		void OnCollectable(Collectable collectable)
		{
		}
		
		void OnPowerup(Powerup.PowerupType type)
		{
			if(AnalyticsManager.Singleton)
			{
				AnalyticsManager.Singleton.LogEvent("boost", "used", type.ToString(), 1L);
			}
			// Using a boost empties the meter and raises the energy event with 0.
			BoostEnergy = 0;
		}
		
		void OnJumped()
		{
			// Accumulated until UpdateGameStats adds it to the stats and zeroes it.
			jumps++;
		}
	}
}
