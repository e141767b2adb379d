/*
 * Drives the in-game heads-up display. Awake subscribes to several dozen EventManager events,
 * hides every widget and creates a "ui" pool. Each event handler then toggles, tweens or updates
 * NGUI widgets and spawns pooled effects. EnableControls picks the runner-only or the
 * hyperspace-only widget set, depending on whether a HyperspaceShip singleton exists, and sets the
 * flag that ActionUpdate reads each frame to turn mouse or Pause input into Player or
 * HyperspaceShip calls. Timed behaviour uses coroutines, named Invoke or InvokeRepeating timers,
 * and NGUI tweens. Reset, called by OnPreGame and OnBossFightStarted, cancels those timers, clears
 * transient fields and hides any fly animations still in flight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

namespace ValroVio
{
	public class GameInterface : ScreenController
	{
		/// <summary>
		/// Camera that converts viewport positions into HUD world space for the fly-in and fly-out
		/// animations. It is also handed to multiplier HUD text followers as their UI camera.
		/// </summary>
		public Camera uiCamera;

		/// <summary>
		/// Start attaches pauseButton to OnPause and boostButton to OnBoost. boostButton is shown
		/// only while runner controls are on and the boost bar is full.
		/// </summary>
		public UIButton	pauseButton, boostButton;

		public UILabel gameText;
		public UILabel attemptLabel;
		public Transform hypeTutorial1;

		/// <summary>
		/// Daily challenge widgets, shown only in a daily challenge level. The On and Off milestone
		/// arrays are index-parallel: milestone i is lit once more than i rewards are reached.
		/// </summary>
		public UISlider dailyChallengeProgress;
		public UISprite[] dailyChallegeMilestonesOn;
		public UISprite[] dailyChallegeMilestonesOff;
		public UILabel dailyChallengeScore;

		public Transform collectionIcon;
		public UILabel collectionLabel;
		public UILabel checkpointLabel;

		public UILabel playTime;
		public UILabel spinBonusLabel;
		public UILabel weaponPickupLabel;

		public GameObject multiplierHudTextPrefab;
		public GameObject multiplierEffectPrefab;
		public GameObject spinEffectPrefab;
		public GameObject collectStarEffectPrefab;
		public GameObject collectJetpackEffectPrefab;

		public Transform boostReadyEffect;
		public GameObject boostTrailEffectPrefab;
		public GameObject boostStartedEffectPrefab;

		public Transform hyperspaceShotReadyEffect;

		public UILabel hyperspaceTransitionLabel;

		public UISlider bossHealthBar;
		public UISprite bossIcon;

		public UnitProgressBar playerHealthBar;
		public EnergyBarToolkitNGUIAnchor boostBar;
		public EnergyBarToolkitNGUIAnchor hyperspaceComboBar;
		public UIButton hyperspaceSuperWeaponButton;

		public UIFollowTarget enemyTargetHealth;
		public UISlider enemyHealthBar;

		public UILabel weaponCountdown;
		/// <summary>
		/// Indexed by the integer value of Powerup.PowerupType; OnGameStart shows only the icon
		/// matching the equipped boost.
		/// </summary>
		public UISprite[] boostIcons;
		public Transform jetpackComponent;
		public UILabel jetpackCounter;

		public UILabel comboCounter;
		public UILabel comboTitle;

		public GameObject multiKill;
		public UILabel multiKillLabel;
		public UILabel superWeaponTitle;

		public UILabel levelName;
		public UILabel goLabel;

		public UILabel gameoverLabel;

		/// <summary>
		/// trophies and trophyPrefabs are indexed by the integer value of
		/// LevelManager.LevelMastery; a tier at or beyond trophies.Length is never shown.
		/// </summary>
		public UISprite[] trophies;
		public GameObject[] trophyPrefabs;

		public UISprite levelProgressBar;
		public UISprite screenFlash;

		public GameObject holdTip;
		public GameObject tapTip;

		private int timeElapsed = 0;
		/// <summary>
		/// Last daily challenge score drawn; Update redraws the slider and milestones only when the
		/// score differs from it.
		/// </summary>
		private int lastDailyChallengeScore;
		/// <summary>
		/// Seconds left on the timed weapon, shown and decremented by WeaponCountdown.
		/// </summary>
		private int weaponTimeleft;
		/// <summary>
		/// Seconds still to show on the jetpack counter. Pickups add to it, so overlapping pickups
		/// extend the count; OnDeactivatedJetpack and OnGameStart zero it.
		/// </summary>
		private int jetpackTimeleft;

		/// <summary>
		/// Weapon whose UI NextWeapon still has to apply; it is set to null once applied.
		/// </summary>
		private Weapon nextWeapon;
		private float nextWeaponDuration;

		/// <summary>
		/// Read by ActionUpdate each frame and written only by EnableControls.
		/// </summary>
		private bool enableControls = true;
		/// <summary>
		/// True when boost energy is full, except that it is forced false while the player is in a
		/// vehicle or cannon. It drives the boost button, the collection icon and the ready effect.
		/// </summary>
		private bool isBoostReady;
		/// <summary>
		/// Loop condition of the LowHealth coroutine; clearing it ends the pulse on the coroutine's
		/// next frame.
		/// </summary>
		private bool isLowHealth;

		/// <summary>
		/// Highest trophy tier already shown this run, so each tier pops at most once and only
		/// upward.
		/// </summary>
		private LevelManager.LevelMastery lastLevelMastery = LevelManager.LevelMastery.None;
		/// <summary>
		/// Transforms currently flying in AnimateWorldToScreen or AnimateScreenToWorld; Reset hides
		/// them and empties the list.
		/// </summary>
		private List<Transform> activeAnimations = new List<Transform>();

		private EnergyBar boostEnergyBar;
		private EnergyBar hyperspaceComboEnergyBar;


		/// <summary>
		/// Backing field for Singleton, set in Awake and cleared in OnDestroy.
		/// </summary>
		private static GameInterface gameInterface;
		/// <summary>Singleton access for Core only!</summary>
		public static GameInterface Singleton {
				get { return gameInterface; }
			set { gameInterface = value; }
		}

		void Awake()
		{
			Singleton = this;

			// Each handler added here is removed again in OnDestroy; keep the two lists matched
			// when adding an event.
			EventManager.OnLevelSpawn += OnLevelSpawn;
			EventManager.OnLevelIntro += OnLevelIntro;
			EventManager.OnUpdatedCollection += OnUpdatedCollection;
			EventManager.OnGameStart += OnGameStart;
			EventManager.OnPowerup += OnPowerup;
			EventManager.OnPreGame += OnPreGame;
			EventManager.OnPlayerKilled += OnPlayerKilled;
			EventManager.OnNewCheckpoint += OnNewCheckpoint;
			EventManager.OnRevive += OnRevive;
			EventManager.OnEnteredVehicle += OnEnteredVehicle;
			EventManager.OnExitedVehicle += OnExitedVehicle;
			EventManager.OnBasicTip += OnBasicTip;
			EventManager.OnEndTip += OnEndTip;
			EventManager.OnHyperspaceTutorial += OnHyperspaceTutorial;

			EventManager.OnLevelWasContinued += OnLevelWasContinued;
			EventManager.OnLevelWon += OnLevelWon;

			EventManager.OnMultiplier += OnMultiplier;
			EventManager.OnSpinEarned += OnSpinEarned;

			EventManager.OnWeaponChanged += OnWeaponChanged;
			EventManager.OnWeaponPickup += OnWeaponPickup;

			EventManager.OnBossFightIntro += OnBossFightIntro;
			EventManager.OnBossFightStarted += OnBossFightStarted;
			EventManager.OnBossFightEnded += OnBossFightEnded;
			EventManager.OnBossHealthChanged += OnBossHealthChanged;
			EventManager.OnPlayerHealthChanged += OnPlayerHealthChanged;
			EventManager.OnBoostEnergyChanged += OnBoostEnergyChanged;
			EventManager.OnActivatedJetpack += OnActivatedJetpack;
			EventManager.OnDeactivatedJetpack += OnDeactivatedJetpack;

			EventManager.OnActivatedGravityBoots += OnActivatedGravityBoots;
			EventManager.OnActivatedPogoStick += OnActivatedPogoStick;

			EventManager.OnEnteredCannon += OnEnteredCannon;
			EventManager.OnExitedCannon += OnExitedCannon;

			EventManager.OnKillStreak += OnKillStreak;
			EventManager.OnCombo += OnCombo;
			EventManager.OnComboBonus += OnComboBonus;

			EventManager.OnGameText += OnGameText;

			EventManager.OnTargetChanged += OnTargetChanged;

			EventManager.OnScreenFlash += OnScreenFlash;

			// Clears the transient labels before the bars are resolved and hidden below.
			ClearDynamicFields();

			// The EnergyBar components are looked up once here, and UpdateBoostControlVisibility,
			// OnCombo, Reset and OnSuperWeapon use these cached references.
			boostEnergyBar = boostBar.energyBar.GetComponent<EnergyBar>();
			hyperspaceComboEnergyBar = hyperspaceComboBar.energyBar.GetComponent<EnergyBar>();

			boostButton.gameObject.SetActive(false);
			boostEnergyBar.gameObject.SetActive(false);

			playerHealthBar.gameObject.SetActive(false);
			bossHealthBar.gameObject.SetActive(false);

			hyperspaceComboBar.gameObject.SetActive(false);
			hyperspaceComboEnergyBar.gameObject.SetActive(false);
			hyperspaceSuperWeaponButton.gameObject.SetActive(false);

			hypeTutorial1.gameObject.SetActive(false);

			jetpackComponent.gameObject.SetActive(false);

			multiKill.gameObject.SetActive(false);
			comboCounter.gameObject.SetActive(false);
			comboTitle.gameObject.SetActive(false);
			superWeaponTitle.gameObject.SetActive(false);

			levelName.gameObject.SetActive(false);
			gameText.gameObject.SetActive(false);
			goLabel.gameObject.SetActive(false);
			weaponPickupLabel.gameObject.SetActive(false);
			gameoverLabel.gameObject.SetActive(false);

			pauseButton.gameObject.SetActive(false);

			holdTip.SetActive(false);
			tapTip.SetActive(false);

			for ( int i=0; i<trophies.Length; i++ )
			{
				trophies[i].gameObject.SetActive(false);
			}

			// A daily challenge swaps the star counter for the progress slider: the star icon and
			// label are hidden, the slider is set to zero and every milestone is shown unlit.
			if ( LevelManager.Singleton != null && LevelManager.Singleton.IsDailyChallenge ) 
			{
				collectionIcon.gameObject.SetActive(false);
				collectionLabel.gameObject.SetActive(false);

				lastDailyChallengeScore = 0;
				dailyChallengeProgress.value = 0;
				dailyChallengeScore.text = "0";

				for ( int i=0; i<dailyChallegeMilestonesOn.Length; i++ )
				{
					dailyChallegeMilestonesOn[i].gameObject.SetActive(false);
				}

				for ( int i=0; i<dailyChallegeMilestonesOff.Length; i++ )
				{
					dailyChallegeMilestonesOff[i].gameObject.SetActive(true);
				}

				dailyChallengeProgress.gameObject.SetActive(true);
			}
			else
			{
				// The label must hold an integer, since OnUpdatedCollection and
				// AnimateWorldToScreen parse it with int.Parse before adding to it.
				collectionLabel.text = "0";
				dailyChallengeProgress.gameObject.SetActive(false);
			}

			// The "ui" pool must exist before anything spawns from PoolManager.Pools["ui"] and
			// before Start preloads into it.
			PoolManager.Pools.Create("ui");

			// Inputs and gameplay widgets stay off until OnLevelSpawn or OnGameStart enables them.
			EnableControls(false);
		}

		/// <summary>
		/// Transient labels are hidden by zeroing their alpha while they stay active; ShowWidget,
		/// the alpha tweens and the flash bring them back by raising alpha. Called from Awake and
		/// from Reset.
		/// </summary>
		void ClearDynamicFields()
		{
			playTime.text = string.Empty;
			gameText.alpha = 0;
			attemptLabel.alpha = 0;
			spinBonusLabel.alpha = 0;
			checkpointLabel.alpha = 0;
			weaponCountdown.alpha = 0;
			levelProgressBar.alpha = 0;
			screenFlash.alpha = 0;

			comboCounter.gameObject.SetActive(false);
			multiKill.gameObject.SetActive(false);
			comboTitle.gameObject.SetActive(false);
			superWeaponTitle.gameObject.SetActive(false);

			hyperspaceComboBar.gameObject.SetActive(false);

			goLabel.gameObject.SetActive(false);
			gameoverLabel.gameObject.SetActive(false);

			tapTip.SetActive(false);
			holdTip.SetActive(false);

			for ( int i=0; i<trophies.Length; i++ )
			{
				trophies[i].gameObject.SetActive(false);
			}
		}

		void OnPlayerKilled()
		{
			// Restarts the label's tween and undoes any leftover fade or rotation. The label then
			// fades out over 0.25 s after a 1 s delay.
			PlayTween(gameoverLabel.gameObject);
			gameoverLabel.gameObject.SetActive(true);
			gameoverLabel.alpha = 1;
			gameoverLabel.cachedTransform.rotation = Quaternion.identity;

			var alphaTween = TweenAlpha.Begin(gameoverLabel.gameObject, 0.25f, 0);
			alphaTween.delay = 1;

			// Death ends the jetpack display, and the timer is cancelled so no pending tick
			// switches the component back on.
			jetpackComponent.gameObject.SetActive(false);
			CancelInvoke("JetpackCountdown");
		}

		/// <summary>
		/// Shows a tip, replays its slide-in if it has a TweenPosition, and hides it again after
		/// duration seconds.
		/// </summary>
		IEnumerator ShowTip(GameObject tip, float duration)
		{
			tip.SetActive(true);

			TweenPosition tp = tip.GetComponent<TweenPosition>();
			if ( tp != null )
			{
				tp.ResetToBeginning();
				tp.PlayForward();
			}

			yield return new WaitForSeconds(duration);
			tip.SetActive(false);
		}

		void OnActivatedGravityBoots(GravityBootsPickup pickup)
		{
			StartCoroutine(ShowTip(tapTip, 3));
		}

		void OnActivatedPogoStick(PogoStickPickup pickup)
		{
			StartCoroutine(ShowTip(tapTip, 3));
		}

		void OnEnteredCannon(Cannon cannon)
		{
			// Only a manually fired cannon gets the tap tip; an auto-firing one needs no input.
			if ( cannon != null && !cannon.autoFire )
			{
				StartCoroutine(ShowTip(tapTip, 3));
			}
		}

		void OnExitedCannon(Cannon cannon)
		{
			// Leaving the cannon hides the tap tip at once.
			StopCoroutine("ShowTip");
			tapTip.SetActive(false);
		}

		void OnActivatedJetpack(JetpackPickup pickup)
		{
			// The hold tip shows even when the countdown is skipped below.
			StartCoroutine(ShowTip(holdTip, 3));

			// Cancelling before the early return stops any earlier countdown, even for a pickup
			// that shows no counter.
			CancelInvoke("JetpackCountdown");

			if ( !pickup.showCountdown )
				return;

			float firstDelay = 1.0f;
			// Adds to whatever is left. Example: with nothing left and a 5 s pickup this gives 4,
			// and the ticks at 1 to 5 s show 4, 3, 2, 1, 0. The tick that drops the count to -1
			// hides the component. The cast truncates, so a 5.7 s pickup also gives 4.
			jetpackTimeleft += (int)pickup.duration - 1;
			InvokeRepeating("JetpackCountdown", firstDelay, 1);

			if ( pickup.collectedPrefab != null )
			{
				// The collected prefab starts at the pickup's world position and flies to the
				// jetpack counter with amount 0. Its flight lasts firstDelay, so it lands near the
				// first countdown tick.
				Transform t = PoolManager.Pools["ui"].Spawn(pickup.collectedPrefab, pickup.cachedTransform.position, Quaternion.identity);
				if ( t != null )
				{
					StartCoroutine(AnimateWorldToScreen(t, jetpackComponent, jetpackCounter, collectJetpackEffectPrefab, 0,
						firstDelay, false));
				}
			}
		}

		void OnPowerup(Powerup.PowerupType type)
		{
			// The trail starts at the boost button and chases the player's on-screen position for
			// 0.5 s, with the start effect spawned at the button.
			if ( boostTrailEffectPrefab != null && Player.Singleton.cachedTransform )
			{
				Transform t = PoolManager.Pools["ui"].Spawn(boostTrailEffectPrefab, boostButton.transform.position, Quaternion.identity);
				if ( t != null )
				{
					StartCoroutine(AnimateScreenToWorld(t, Player.Singleton.cachedTransform, boostStartedEffectPrefab, 0.5f));
				}
			}
		}

		void OnDeactivatedJetpack()
		{
			CancelInvoke("JetpackCountdown");
			// Zeroing lets a later pickup count from its own duration.
			jetpackTimeleft = 0;
			jetpackComponent.gameObject.SetActive(false);
		}

		/// <summary>
		/// Each hyperspace widget shows only when enable is set and the ship supports it: the
		/// health bar only if the ship takes damage, and the combo bar and super weapon button only
		/// if chargeBoost is on. Without a ship the method does nothing.
		/// </summary>
		void ShowHyperspaceOnlyControls(bool enable)
		{
			if ( HyperspaceShip.Singleton == null )
				return;
			
			bool isBoostCharged = HyperspaceShip.Singleton.chargeBoost;
			bool isDamageEnabled = !HyperspaceShip.Singleton.ignoreDamage;

			playerHealthBar.gameObject.SetActive(isDamageEnabled && enable);

			hyperspaceComboBar.gameObject.SetActive(isBoostCharged && enable);
			hyperspaceComboEnergyBar.gameObject.SetActive(isBoostCharged && enable);
			hyperspaceSuperWeaponButton.gameObject.SetActive( isBoostCharged && enable );
		}

		void ShowRunnerOnlyControls(bool show)
		{
			// The label's active state is set first because UpdateBoostControlVisibility reads it
			// as the switch for every boost widget.
			collectionLabel.gameObject.SetActive(show);
			UpdateBoostControlVisibility();
		}

		/// <summary>
		/// When runner controls are hidden, every boost widget hides. When they are shown, the
		/// energy bar shows together with either the boost button and ready effect (bar full) or
		/// the collection icon (bar not full).
		/// </summary>
		void UpdateBoostControlVisibility()
		{
			bool showBoostEnergy = collectionLabel.gameObject.activeInHierarchy;

			boostEnergyBar.gameObject.SetActive(showBoostEnergy);
			boostButton.gameObject.SetActive( showBoostEnergy && isBoostReady );
			boostButton.state = UIButtonColor.State.Normal;
			// The collider follows the button's active state so a hidden button takes no clicks,
			// and the Normal state clears any pressed or hover tint.
			boostButton.collider.enabled = boostButton.isActiveAndEnabled;
			collectionIcon.gameObject.SetActive(showBoostEnergy && !isBoostReady);

			boostReadyEffect.gameObject.SetActive(showBoostEnergy && isBoostReady);
		}

		/// <summary>
		/// Runs once a second while invoked. Each tick with a count of zero or more shows the
		/// number with a small scale punch, starts a fade after 0.75 s and decrements the count;
		/// the component hides once the count falls below zero.
		/// </summary>
		void JetpackCountdown()
		{
			if ( jetpackTimeleft >= 0 )
			{
				jetpackCounter.text = jetpackTimeleft.ToString();
				jetpackCounter.transform.localScale = Vector3.one;
				TweenScale.Begin(jetpackCounter.gameObject, 0.125f, 1.125f * Vector3.one);

				jetpackCounter.alpha = 1;
				var alphaTween = TweenAlpha.Begin(jetpackCounter.gameObject, 0.25f, 0);
				alphaTween.delay = 0.75f;

				jetpackTimeleft--;
			}

			jetpackComponent.gameObject.SetActive(jetpackTimeleft >= 0);
		}

		public override void Start()
		{
			// screenName is set before base.Start runs.
			screenName = "Game";
			base.Start();
			EventDelegate.Add(pauseButton.onClick, OnPause);
			EventDelegate.Add(boostButton.onClick, OnBoost);
			EventDelegate.Add(hyperspaceSuperWeaponButton.onClick, OnSuperWeapon);

			// Effects are preloaded only for runner levels; other levels spawn them on demand.
			if ( LevelManager.Singleton != null && LevelManager.Singleton.IsRunnerStart )
			{
				ObjectPreloader.Singleton.Preload("ui", multiplierHudTextPrefab);
				ObjectPreloader.Singleton.Preload("ui", multiplierEffectPrefab);
				ObjectPreloader.Singleton.Preload("ui", spinEffectPrefab);
				ObjectPreloader.Singleton.Preload("ui", collectStarEffectPrefab);
				ObjectPreloader.Singleton.Preload("ui", collectJetpackEffectPrefab);

				ObjectPreloader.Singleton.Preload("ui", boostReadyEffect);
				ObjectPreloader.Singleton.Preload("ui", boostTrailEffectPrefab);
				ObjectPreloader.Singleton.Preload("ui", boostStartedEffectPrefab);

				for ( int i=0; i<trophyPrefabs.Length; i++ )
				{
					ObjectPreloader.Singleton.Preload("effects", trophyPrefabs[i]);
				}
			}
		}

		public override void OnDestroy()
		{
			// Clearing Singleton keeps the static reference from outliving this object.
			base.OnDestroy();
			Singleton = null;
			
			EventManager.OnLevelSpawn -= OnLevelSpawn;
			EventManager.OnLevelIntro -= OnLevelIntro;
			EventManager.OnGameStart -= OnGameStart;
			EventManager.OnPowerup -= OnPowerup;
			EventManager.OnPreGame -= OnPreGame;
			EventManager.OnPlayerKilled -= OnPlayerKilled;
			EventManager.OnUpdatedCollection -= OnUpdatedCollection;
			EventManager.OnNewCheckpoint -= OnNewCheckpoint;
			EventManager.OnRevive -= OnRevive;
			EventManager.OnEnteredVehicle -= OnEnteredVehicle;
			EventManager.OnExitedVehicle -= OnExitedVehicle;
			EventManager.OnBasicTip -= OnBasicTip;
			EventManager.OnEndTip -= OnEndTip;
			EventManager.OnHyperspaceTutorial -= OnHyperspaceTutorial;

			EventManager.OnLevelWasContinued -= OnLevelWasContinued;
			EventManager.OnLevelWon -= OnLevelWon;

			EventManager.OnMultiplier -= OnMultiplier;
			EventManager.OnSpinEarned -= OnSpinEarned;

			EventManager.OnWeaponChanged -= OnWeaponChanged;
			EventManager.OnWeaponPickup -= OnWeaponPickup;

			EventManager.OnBossFightIntro -= OnBossFightIntro;
			EventManager.OnBossFightStarted -= OnBossFightStarted;
			EventManager.OnBossFightEnded -= OnBossFightEnded;
			EventManager.OnBossHealthChanged -= OnBossHealthChanged;
			EventManager.OnPlayerHealthChanged -= OnPlayerHealthChanged;
			EventManager.OnBoostEnergyChanged -= OnBoostEnergyChanged;
			EventManager.OnActivatedJetpack -= OnActivatedJetpack;
			EventManager.OnDeactivatedJetpack -= OnDeactivatedJetpack;

			EventManager.OnActivatedGravityBoots -= OnActivatedGravityBoots;
			EventManager.OnActivatedPogoStick -= OnActivatedPogoStick;

			EventManager.OnEnteredCannon -= OnEnteredCannon;
			EventManager.OnExitedCannon -= OnExitedCannon;

			EventManager.OnKillStreak -= OnKillStreak;
			EventManager.OnCombo -= OnCombo;
			EventManager.OnComboBonus -= OnComboBonus;

			EventManager.OnGameText -= OnGameText;

			EventManager.OnTargetChanged -= OnTargetChanged;
			
			EventManager.OnScreenFlash -= OnScreenFlash;
		}

		void OnLevelIntro()
		{
			EnableControls(false);
		}
		
		void OnLevelSpawn()
		{
			EnableControls(true);
		}

		/// <summary>
		/// Pulses the health bar background between the TweenColor's from and to colours, following
		/// a triangle wave of elapsed time, without playing the tween itself. It exits at once if
		/// either component is missing; otherwise it runs until isLowHealth turns false.
		/// </summary>
		IEnumerator LowHealth() 
		{
			UISprite bg = playerHealthBar.GetComponent<UISprite>();
			if ( bg == null )
				yield break;
			
			TweenColor colorTween = playerHealthBar.GetComponent<TweenColor>();
			if ( colorTween == null )
				yield break;

			float t = 0;
			while( isLowHealth )
			{
				t += Time.deltaTime;
				float v = TriangleWave.ValueAt(t);
				bg.color = Color.Lerp(colorTween.from, colorTween.to, v);
				yield return null;
			}
		}

		void OnPlayerHealthChanged(int current, int max)
		{
			// Any running beat stops before the new value is set, and previous is read first for
			// the damage check below.
			playerHealthBar.StopBeating();
			int previous = playerHealthBar.CurrentValue;
			playerHealthBar.SetUnitValue(current);

			// Two units or fewer count as low, and the pulse starts or stops only when this
			// threshold is crossed. Example: 3 to 2 starts it, 2 to 1 leaves it running, and 2 to
			// 3 stops it and restores the from colour.
			bool isLow = current <= 2;
			if ( isLow != isLowHealth )
			{
				isLowHealth = isLow;
				TweenColor colorTween = playerHealthBar.GetComponent<TweenColor>();

				if ( colorTween != null )
				{
					if ( isLow )
					{
						StartCoroutine(LowHealth());
					}
					else
					{
						StopCoroutine("LowHealth");

						UISprite bg = playerHealthBar.GetComponent<UISprite>();
						if ( bg != null )
						{
							bg.color = colorTween.from; //if we interupt the coroutine before it can reset it
						}
					}
				}
			}

			// This compares against the bar's value read before SetUnitValue changes it.
			if ( current < previous )
			{
				// Only damage gets a red half-alpha flash and a replay of the bar's tween; at two
				// units or fewer, slots 0 through current also beat. Healing gets none of this.
				ScreenFlash(new Color(1, 0, 0, 0.5f), 0.25f);
				PlayTween(playerHealthBar.gameObject);

				if ( current <= 2 )
					playerHealthBar.BeatSlots(0, current, 0.25f);
			}
		}

		void OnScreenFlash(Color color, float duration)
		{
			ScreenFlash(color, duration);
		}

		/// <summary>
		/// Every flash in this class comes through here; the colour's alpha sets how strong it is.
		/// </summary>
		void ScreenFlash(Color color, float duration = 0.25f)
		{
			StopCoroutine("FlashScreen");
			StartCoroutine(FlashScreen(color,duration));
		}

		/// <summary>
		/// Applies the whole colour at once, then sets alpha to zero after duration. A duration of
		/// zero or less waits only until the end of the frame, so the flash lasts a single frame.
		/// </summary>
		IEnumerator FlashScreen(Color color, float duration)
		{
			screenFlash.color = color;

			if ( duration <= 0 )
			{
				yield return new WaitForEndOfFrame();
			}
			else
			{
				yield return new WaitForSeconds(duration);
			}
			screenFlash.alpha = 0;
		}

		void OnTargetChanged(GameEnt ship)
		{
			if ( enemyTargetHealth != null )
			{
				bool show = ship != null && ship.MaxHealth < 100; //100 isn't a magic number...it's a hack to keep it simple that our enemies never are that large
				enemyTargetHealth.gameObject.SetActive(show);

				if ( show ) 
				{
					// The bar follows the target's transform as seen by the main camera. Example:
					// 30 of 60 health gives 0.5.
					enemyTargetHealth.target = ship.cachedTransform;
					enemyTargetHealth.gameCamera = Camera.main;

					if ( enemyHealthBar != null )
					{
						enemyHealthBar.value = (float)ship.Health / (float)ship.MaxHealth;
					}
				}
			}
		}

		void OnBoostEnergyChanged(int current, int max)
		{
			// A zero max would divide by zero below, so such an event is ignored.
			if ( max <= 0 )
				return;

			// The flash fires only on the step from not ready to ready, judged from energy alone,
			// before the vehicle and cannon override.
			bool wasBoostReady = isBoostReady;
			isBoostReady = current >= max;

			if ( isBoostReady && !wasBoostReady ) 
			{
				ScreenFlash(new Color(1,0,0,0.25f), 0.25f);
			}

			if ( Player.Singleton != null )
			{	
				if ( Player.Singleton.IsVehicle || Player.Singleton.IsCannon )
					isBoostReady = false;
			}

			// The clamp keeps overfill in range. Example: 150 of 100 gives 1, and 40 of 100 gives
			// 0.4.
			boostEnergyBar.ValueF = Mathf.Clamp01((float)current / (float)max);

			UpdateBoostControlVisibility();
		}
		
		void Update()
		{
			// Progress is measured against the last reward's distance. Example: a score of 250
			// with the last reward at 1000 gives 0.25. The redraw happens only when the
			// whole-number score changes.
			if ( LevelManager.Singleton != null && LevelManager.Singleton.IsDailyChallenge )
			{
				int score = (int)GameManager.Singleton.DailyChallengeScore;
				if ( lastDailyChallengeScore != score && DailyChallengeManager.Singleton != null )
				{
					var reward = DailyChallengeManager.Singleton.GetReward(DailyChallengeManager.Singleton.RewardCount - 1);
					dailyChallengeProgress.value = (float)score / (float)reward.distance;
					dailyChallengeScore.text = score.ToString();
					lastDailyChallengeScore = score;

					UpdateDailyChallengeRewards();
				}
			}
				
			// Input runs every frame after the daily challenge check, and ActionUpdate returns
			// early while controls are off.
			ActionUpdate();
		}
		
		void ActionUpdate()
		{
			if ( !enableControls )
				return;

			// Pause is read before the hover check, so it works even with the pointer over a
			// widget; it is ignored while time is stopped.
			if ( Input.GetButtonDown("Pause") && Time.timeScale > 0 )
			{
				OnPause();
			}

			// A press over any UI object other than the one named "_GameInterface" is left to that
			// widget, so a button tap does not also drive the player or ship.
			if ( UICamera.hoveredObject != null && UICamera.hoveredObject.name.CompareTo("_GameInterface") != 0 )
				return;

			Player p = Player.Singleton;

			if ( p != null )
			{
				// A press calls every Try method in this order for the same click; a release ends
				// the jump, jetpack and glider holds.
				if (Input.GetMouseButtonDown(0))
				{
					p.TryJump(0);
					p.TrySwim();
					p.TryBallSmash(0);
					p.TryJetpack();
					p.TryGlider();
					p.TryPogoStick();
					p.TryGravityBoots();
					p.TryDetachClimbPath();
					p.TryDetachRope();
					p.TryCannonFire();
					p.TryTurn();
				}
				else if (Input.GetMouseButtonUp(0))
				{
					p.ReleaseJump();
					p.ReleaseJetpack();
					p.ReleaseGlider();
				}
			}
			else if (HyperspaceShip.Singleton != null  && !HyperspaceShip.Singleton.useAccelerometer)
			{	
				if (Input.GetMouseButton(0))
				{
					// The ship is steered only when there is no Player and the ship is not using
					// the accelerometer. Holding on the left half of the screen gives -0.5 and the
					// right half gives 0.5; letting go centres it at 0. Example: with a width of
					// 1080, x 400 is under 540, so the direction is -0.5.
					float dir = Input.mousePosition.x < 0.5f * Screen.width ? -0.5f : 0.5f;
					HyperspaceShip.Singleton.SetMoveDirection(dir);
				} 
				else 
				{
					HyperspaceShip.Singleton.SetMoveDirection(0.0f);
				}
			}
		}
		
		/// <summary>
		/// Lights one milestone per reward reached at the current score. Example: with 2 rewards
		/// and 4 milestones, On 0 and 1 show, and Off 2 and 3 show.
		/// </summary>
		void UpdateDailyChallengeRewards()
		{
			List<Reward> rewards = DailyChallengeManager.Singleton.GetRewardsAt(lastDailyChallengeScore);

			for ( int i=0; i<dailyChallegeMilestonesOn.Length; i++ )
			{
				dailyChallegeMilestonesOn[i].gameObject.SetActive(i < rewards.Count);
			}

			for ( int i=0; i<dailyChallegeMilestonesOff.Length; i++ )
			{
				dailyChallegeMilestonesOff[i].gameObject.SetActive(i >= rewards.Count);
			}
		}
		
		void OnLevelWasContinued(LevelContinued levelContinued)
		{
			// Controls and pause go away at once; the transition label appears 3 s later and
			// starts fading 2 s after that.
			EnableControls(false);
			Invoke("ShowHyperspaceContinued", 3.0f);

			pauseButton.gameObject.SetActive(false);
			StopTimeCounter();
		}
		
		void ShowHyperspaceContinued()
		{
			hyperspaceTransitionLabel.gameObject.SetActive(true);
			var alphaTween = TweenAlpha.Begin(hyperspaceTransitionLabel.gameObject, 0.25f, 0);
			alphaTween.delay = 2.0f;
		}
		
		void OnLevelWon(LevelContinued levelContinued)
		{
			EnableControls(false);
			pauseButton.gameObject.SetActive(false);
			StopTimeCounter();
		}
		
		void OnPause()
		{
			// Pauses the level first, then pushes the pause menu.
			GameManager.Singleton.PauseLevel();
			ScreenManager.PushScreen("PauseMenu");
		}
		
		void OnUpdatedCollection(Collection collectable, int amount)
		{
			// Only Common items count toward the star counter and the trophies.
			if ( collectable != null && collectable.rarity == Collection.Rarity.Common )
			{
				// When the counter is hidden, as happens outside runner controls, the item is
				// simply deactivated.
				if ( collectionLabel.gameObject.activeInHierarchy )
				{
					if ( collectable.collectedPrefab != null )
					{
						Transform t = PoolManager.Pools["ui"].Spawn(collectable.collectedPrefab, collectable.cachedTransform.position, Quaternion.identity);
						// An item whose boost amount exceeds its star amount counts as a boost
						// canister: it flies in a spiral and shows the localized canister label.
						bool spiral = collectable.boostAmount > collectable.amount;

						if ( spiral ) 
						{
							weaponPickupLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue("BoostCannisterLabel");
							weaponPickupLabel.alpha = 1;
							PlayTween(weaponPickupLabel.gameObject);
							weaponPickupLabel.gameObject.SetActive(true);
							var alphaTween = TweenAlpha.Begin(weaponPickupLabel.gameObject, 0.25f, 0);
							alphaTween.delay = 1;
						}

						if ( t != null )
						{
							StartCoroutine(AnimateWorldToScreen(t, collectionIcon, collectionLabel, collectStarEffectPrefab, amount,
								0.75f, spiral));
						}
					}

					if ( collectable.rarity == Collection.Rarity.Common ) 
					{
						LevelManager.LevelMastery mastery = LevelManager.LevelMastery.None;
						
						// Star requirements are checked only for levels with a valid index.
						if (LevelManager.Singleton.CurrentLevelIndex >= 0)
						{
							LevelDescription ld = LevelManager.Singleton.GetLevelDescription(LevelManager.Singleton.CurrentLevelId);

							if ( ld != null )
							{
								// The label is still short by this pickup's amount, because
								// AnimateWorldToScreen adds it only on landing. Example: with the
								// label at 9, an amount of 1 and a gold requirement of 10, stars
								// is 10 and the tier is Gold.
								int stars = int.Parse(collectionLabel.text) + amount;
								// Tiers are checked from gold down so the highest reached wins; a
								// pickup that reaches gold directly shows only the gold trophy.
								if ( ld.goldStarRequirement <= stars )
								{
									mastery = LevelManager.LevelMastery.Gold;
								}
								else if ( ld.silverStarRequirement <= stars )
								{
									mastery = LevelManager.LevelMastery.Silver;
								}
								else if ( ld.bronzeStarRequirement <= stars )
								{
									mastery = LevelManager.LevelMastery.Bronze;
								}
							}

							// This relies on LevelMastery integers rising from None to Gold. A
							// tier shows only if it is above the last one shown and inside the
							// trophies array, and then only once, with its tween, a fade after 1.5
							// s and its effect prefab.
							if ( (int)mastery > (int)lastLevelMastery && (int)mastery < trophies.Length )
							{
								lastLevelMastery = mastery;

								UISprite trophy = trophies[(int)mastery];
								trophy.gameObject.SetActive(true);
								PlayTween(trophy.gameObject);

								TweenAlpha alphaTween = TweenAlpha.Begin(trophy.gameObject, 0.25f, 0);
								alphaTween.delay = 1.5f;

								PoolManager.Pools["ui"].Spawn(trophyPrefabs[(int)mastery], trophy.cachedTransform.position, Quaternion.identity);
							}
						}
					}
					// A faint yellow flash marks every Common pickup while the counter is shown.
					ScreenFlash(new Color(1.0f, 1.0f, 0.0f, 0.1f), 0.1f);
				}
				else
				{
					collectable.gameObject.SetActive(false);
				}
			}
		}
		
		void OnGameStart()
		{
			if ( LevelManager.Singleton != null )
			{
				if ( LevelManager.Singleton.IsRunnerStart ) 
				{
					// The localized template is filled with the stored attempt count plus one;
					// with 4 recorded attempts it shows 5. The label appears after 1 s through
					// ShowAttempts, which is started by name.
					string attemptText = SmartLocalization.LanguageManager.Instance.GetTextValue("AttemptLabel");
					int attempt = LevelManager.Singleton.GetStat(LevelManager.LevelMetric.Attempts) + 1;
					attemptText = System.String.Format(attemptText, attempt);
					attemptLabel.text = attemptText;
					StartCoroutine("ShowAttempts");
				}
				else if ( LevelManager.Singleton.IsHyperspace && !LevelManager.Singleton.IsBossFight && !LevelManager.Singleton.IsCinematic )
				{
					// Ordinary hyperspace levels get the GO label after half a second; boss fights
					// and cinematics do not.
					Invoke("ShowGo", 0.5f);
				}

				// Resetting per run lets each trophy tier pop again.
				lastLevelMastery = LevelManager.LevelMastery.None;
			}

			if ( GameManager.Singleton != null )
			{
				Powerup.PowerupType powerup = GameManager.Singleton.Boost;

				for (int i=0; i<boostIcons.Length; i++) 
				{
					// Shows only the icon whose index equals the equipped boost's enum value.
					boostIcons[i].gameObject.SetActive((int)powerup == i);
				}
			}
			
			// Jetpack time left over from an earlier run is dropped.
			jetpackTimeleft = 0;
			EnableControls(true);

			for ( int i=0; i<trophies.Length; i++ )
			{
				trophies[i].gameObject.SetActive(false);
			}
		}
		
		void OnPreGame()
		{
			// Clears the previous run's HUD before the level title is queued.
			Reset();

			if ( LevelManager.Singleton != null && LevelManager.Singleton.IsRunnerStart )
			{
				string levelId = LevelManager.Singleton.CurrentLevelId;
				var ld = LevelManager.Singleton.GetLevelDescription(levelId);

				if ( ld != null )
				{
					levelName.text = SmartLocalization.LanguageManager.Instance.GetTextValue(ld.displayName);
					// The title appears 0.75 s after pre-game.
					Invoke("ShowLevelTitle", 0.75f);
				}
			}
		}
		
		/// <summary>
		/// Returns the HUD to its pre-run state. It clears transient labels, cancels the named
		/// timers, restores the health bar's colour and scale to their tween start values and
		/// reloads the star counter from saved totals. It also empties the boost and super weapon
		/// state and hides fly animations still in flight.
		/// </summary>
		void Reset()
		{
			StopCoroutine("ShowSpinBonus");
			StopCoroutine("ShowCheckpoint");
			StopCoroutine("ScreenFlash");
			StopCoroutine("ShowTip");
			StopCoroutine("LowHealth");
			ClearDynamicFields();

			CancelInvoke("WeaponCountdown");
			CancelInvoke("JetpackCountdown");
			CancelInvoke("NextWeapon");
			CancelInvoke("ShowGo");

			StopTimeCounter();

			{
				// Undoes whatever an interrupted pulse or scale tween left on the health bar.
				TweenColor tc = playerHealthBar.GetComponent<TweenColor>();
				if ( tc != null )
				{
					UISprite bg = playerHealthBar.GetComponent<UISprite>();
					if ( bg != null )
					{
						bg.color = tc.from;
					}
				}

				TweenScale st = playerHealthBar.GetComponent<TweenScale>();
				if ( st != null )
				{
					playerHealthBar.transform.localScale = st.from;
				}
			}

			jetpackComponent.gameObject.SetActive(false);
			
			if ( GameManager.Singleton != null )
				collectionLabel.text = GameManager.Singleton.NumCollections(Collection.Rarity.Common).ToString();

			isBoostReady = false;

			if ( hyperspaceComboEnergyBar != null )
			{
				hyperspaceComboEnergyBar.ValueF = 0;
			}
			// The button stays visible but disabled, with its collider off, until OnComboBonus
			// arms it.
			if ( hyperspaceSuperWeaponButton != null )
			{
				hyperspaceSuperWeaponButton.gameObject.SetActive(true);
				hyperspaceSuperWeaponButton.state = UIButtonColor.State.Disabled;
				hyperspaceSuperWeaponButton.collider.enabled = false;
			}
			if ( hyperspaceShotReadyEffect != null )
			{
				hyperspaceShotReadyEffect.gameObject.SetActive(false);
			}
			// Each object still in flight gets its renderer switched back on, since
			// AnimateWorldToScreen hides it for its final half second, and is then deactivated. A
			// flight coroutine still in its loop sees this on its next frame and exits.
			int n = activeAnimations.Count;
			for ( int i=0; i<n; i++ )
			{
				Transform t = activeAnimations[i];

				MeshRenderer mr = t.GetComponent<MeshRenderer>();
				if ( mr != null )
				{
					mr.enabled = true;
				}

				t.gameObject.SetActive(false);
			}
			activeAnimations.Clear();
		}
		
		void StartTimeCounter()
		{
		}
		
		void StopTimeCounter()
		{
		}
		
		void PlayTimeUpdate()
		{
		}

		void OnRevive()
		{
			if ( LevelManager.Singleton == null )
				return;

			// After a revive in a runner level, the current checkpoint animates and the progress
			// bar pops in at once.
			if ( LevelManager.Singleton.IsRunnerStart ) 
			{
				levelProgressBar.GetComponent<LevelProgressBar>().AnimateCurrentCheckpoint();

				StartCoroutine(ShowWidget(levelProgressBar, 0));
			}
		}
		
		void OnNewCheckpoint(Checkpoint checkpoint)
		{
			if ( LevelManager.Singleton == null )
				return;
			
			// Runner and boss levels show the checkpoint popup, which is started by name so Reset
			// can stop it. The spin bonus is stopped and its label hidden so the two do not
			// overlap.
			if ( LevelManager.Singleton.IsRunnerStart || LevelManager.Singleton.IsBossFight ) 
			{
				StartCoroutine("ShowCheckpoint");

				StopCoroutine("ShowSpinBonus");
				spinBonusLabel.alpha = 0;

				ScreenFlash(new Color(1.0f, 1.0f, 1.0f, 0.25f), 0.25f);
			}
		}

		/// <summary>
		/// The tap tip stays up from OnBasicTip until OnEndTip; the tip argument is not used.
		/// </summary>
		void OnBasicTip(BasicTip tip)
		{
			tapTip.SetActive(true);
		}

		void OnEndTip(BasicTip tip)
		{
			tapTip.SetActive(false);
		}
		
		void OnHyperspaceTutorial()
		{
			StartCoroutine("HyperspaceTutorialSequence");
		}
		
		/// <summary>
		/// Shows the first hyperspace tutorial panel for 3 s.
		/// </summary>
		IEnumerator HyperspaceTutorialSequence()
		{
			hypeTutorial1.gameObject.SetActive(true);

			yield return new WaitForSeconds(3.0f);
			
			hypeTutorial1.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Restarts the first UITweener on obj from its beginning; an object without one is left
		/// alone.
		/// </summary>
		void PlayTween(GameObject obj)
		{
			UITweener tween = obj.GetComponent<UITweener>();
			
			if ( tween != null )
			{
				tween.ResetToBeginning();
				tween.PlayForward();
			}
		}
		
		/// <summary>
		/// Each message replaces the last, replays the label's tween and fades out over 0.25 s
		/// after 1 s.
		/// </summary>
		void OnGameText(string text)
		{
			gameText.text = text;
			PlayTween(gameText.gameObject);
			gameText.gameObject.SetActive(true);
			var alphaTween = TweenAlpha.Begin(gameText.gameObject, 0.25f, 0);
			alphaTween.delay = 1;
		}

		void OnKillStreak(int streak)
		{
			TweenPosition tween = multiKill.GetComponent<TweenPosition>();
			
			// A streak of zero or less slides the banner out, streaks of 1 and 2 change nothing,
			// and 3 or more slide it in. Example: a streak of 4 shows "4X".
			if ( streak <= 0 )
			{
				if ( tween != null )
				{
					tween.PlayReverse();
				}
			}
			else if ( streak >= 3 ) 
			{
				multiKill.gameObject.SetActive(true);
				if ( tween != null )
				{
					tween.PlayForward();
				}
				
				PlayTween(multiKillLabel.gameObject);
				multiKillLabel.text = streak + "X";
			}
		}

		void OnCombo(int combo)
		{
			TweenPosition counterTween = comboCounter.GetComponent<TweenPosition>();
			TweenPosition comboTitleTween = comboTitle.GetComponent<TweenPosition>();
			TweenPosition superWeaponTween = superWeaponTitle.GetComponent<TweenPosition>();

			if ( combo <= 0 )
			{
				if ( counterTween != null )
				{
					counterTween.PlayReverse();
				}

				if ( comboTitleTween != null )
				{
					comboTitleTween.PlayReverse();
				}

				if ( superWeaponTween != null )
				{
					superWeaponTween.PlayReverse();
				}

				// A broken combo empties the bar only while it is not full, so a charged super
				// weapon survives.
				if ( hyperspaceComboEnergyBar != null && hyperspaceComboEnergyBar.ValueF < 1 )
				{
					hyperspaceComboEnergyBar.ValueF = 0;
				}
			}
			else
			{
				if ( counterTween != null )
				{
					counterTween.PlayForward();
				}

				if ( comboTitleTween != null )
				{
					comboTitleTween.PlayForward();
				}

				PlayTween(comboCounter.gameObject);
				comboCounter.text = combo.ToString();
				comboCounter.gameObject.SetActive(true);

				if ( !comboTitle.gameObject.activeSelf )
					PlayTween(comboTitle.gameObject);

				if ( hyperspaceComboEnergyBar != null && hyperspaceComboEnergyBar.ValueF < 1 && GameManager.Singleton != null )
				{
					// Uses GameManager's combo rather than the argument. Example: a Combo of 6
					// with a comboBonus of 10 gives 0.6. A full bar is left alone until the weapon
					// is fired.
					hyperspaceComboEnergyBar.ValueF = (float)GameManager.Singleton.Combo / (float)GameManager.Singleton.comboBonus;
				}

				if ( superWeaponTween != null )
				{
					// The super weapon title counts as showing while it is active and either
					// sliding forward or parked at its end position; the combo title is hidden
					// meanwhile so the two do not overlap.
					bool showingSuperWeapon = superWeaponTitle.gameObject.activeSelf && (superWeaponTween.direction == AnimationOrTween.Direction.Forward || superWeaponTween.value == superWeaponTween.to);
					comboTitle.gameObject.SetActive(!showingSuperWeapon);
				}
			}
		}
		
		void OnComboBonus()
		{
			// A ship that does not charge boost ignores combo bonuses; with no ship at all, the
			// bonus still applies.
			if ( HyperspaceShip.Singleton != null && !HyperspaceShip.Singleton.chargeBoost )
				return;

			ScreenFlash(new Color(1,1,1,0.25f), 0.25f);

			if ( hyperspaceComboEnergyBar != null )
			{
				hyperspaceComboEnergyBar.ValueF = 1;
			}

			// Arms the button by setting the Normal state and turning its collider on, after
			// asking for the super weapon tutorial.
			if ( hyperspaceSuperWeaponButton != null && GameManager.Singleton != null )
			{
				GameManager.Singleton.ShowMechanicTutorial("HowToSuperWeaponMenu", false);
				hyperspaceSuperWeaponButton.state = UIButtonColor.State.Normal;
				hyperspaceSuperWeaponButton.collider.enabled = true;
			}

			if ( hyperspaceShotReadyEffect != null )
			{
				hyperspaceShotReadyEffect.gameObject.SetActive(true);
			}

			PlayTween(superWeaponTitle.gameObject);
			superWeaponTitle.gameObject.SetActive(true);

			TweenPosition superWeaponTween = superWeaponTitle.GetComponent<TweenPosition>();
			if ( superWeaponTween != null )
			{
				superWeaponTween.PlayForward();
				superWeaponTween.ResetToBeginning();
			}

			TweenPosition comboTitleTween = comboTitle.GetComponent<TweenPosition>();
			if ( comboTitleTween != null )
			{
				// Sends the combo title back to its starting position.
				comboTitleTween.ResetToBeginning();
			}
		}

		void OnMultiplier(int multiplier, Transform target)
		{
			if ( multiplierHudTextPrefab == null )
				return;
			
			// Only multipliers above 1 are shown; a multiplier of 3 shows "x3" over the target.
			if ( multiplier > 1 )
			{
				Transform t = PoolManager.Pools["ui"].Spawn(multiplierHudTextPrefab);
				// The despawn is scheduled for 4 s. The text is detached from its parent and set
				// to follow target as seen by the main camera.
				PoolManager.Pools["ui"].Despawn(t, 4.0f);

				if ( t != null )
				{
					t.parent = null;

					UIFollowTarget fol =  t.GetComponent<UIFollowTarget>();
					fol.gameCamera = Camera.main;
					fol.uiCamera = uiCamera;
					fol.target = target;
					fol.enabled = true;

					HUDText textItem = t.GetComponent<HUDText>();
					textItem.Add("x" + multiplier, Color.white, 0.0f);
				}

				if ( multiplierEffectPrefab != null )
				{
					Transform fxTran = PoolManager.Pools["ui"].Spawn(multiplierEffectPrefab, target.position, Quaternion.identity);
					PoolManager.Pools["ui"].Despawn(fxTran, 2.0f);
				}
			}
		}

		/// <summary>
		/// ShowWidget hides by shrinking to zero scale while alpha stays at 1, so visibility needs
		/// the scale test as well.
		/// </summary>
		bool IsWidgetVisible(UIWidget widget)
		{
			return widget.isVisible && widget.cachedTransform.localScale.x > 0.001f; //0.001f is weird, but there seems to be residual visibility with the default tween
		}

		void OnSpinEarned(Transform target)
		{
			ScreenFlash(new Color(1,1,1,0.25f), 0.25f);

			if ( spinEffectPrefab != null )
			{
				Transform t = PoolManager.Pools["ui"].Spawn(spinEffectPrefab, target.position, Quaternion.identity);
				PoolManager.Pools["ui"].Despawn(t, 2.0f);
			}

			// The spin bonus popup is skipped while the progress bar is on screen; it is started
			// by name so OnNewCheckpoint and Reset can stop it.
			if ( !IsWidgetVisible(levelProgressBar) )
			{
				StartCoroutine("ShowSpinBonus");
			}
		}

		void OnWeaponPickup(WeaponPickup pickup)
		{
			ScreenFlash(new Color(1,1,1,0.25f), 0.25f);

			weaponPickupLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue(pickup.displayName);
			weaponPickupLabel.alpha = 1;
			PlayTween(weaponPickupLabel.gameObject);
			weaponPickupLabel.gameObject.SetActive(true);
			var alphaTween = TweenAlpha.Begin(weaponPickupLabel.gameObject, 0.25f, 0);
			alphaTween.delay = 1;

			CancelInvoke("NextWeapon"); //here, on collection, is a lil weird. don't care close enough

			// Each pickup replaces the pending weapon. NextWeapon applies it 1 s later and then
			// keeps repeating with nothing to do until the next pickup or Reset cancels it.
			nextWeapon = pickup.weaponPrefab;
			nextWeaponDuration = pickup.duration;
			float firstDelay = 1;
			InvokeRepeating("NextWeapon", firstDelay, 1);

			if ( pickup.collectedPrefab != null )
			{
				Transform t = PoolManager.Pools["ui"].Spawn(pickup.collectedPrefab, pickup.cachedTransform.position, Quaternion.identity);
				PoolManager.Pools["ui"].Despawn(t, 2.0f);
			}
		}
		
		void OnWeaponChanged(Weapon weapon, float duration)
		{
			if ( duration <= 0 )
			{	//if duration > 0, countdown will start in NextWeapon once the change is applied
				SetWeaponUI(weapon.iconName, duration);
			}
		}
		
		/// <summary>
		/// Repeats every second until cancelled; the pending weapon UI is applied once, which
		/// starts WeaponCountdown.
		/// </summary>
		void NextWeapon()
		{
			if ( nextWeapon != null )
			{
				SetWeaponUI(nextWeapon.iconName, nextWeaponDuration);
				nextWeapon = null;
			}
		}

		/// <summary>
		/// A positive duration is truncated and counted down once a second, while zero or less
		/// clears the countdown. Example: 10.9 shows 10, ticks show 9 down to 1, and the tick that
		/// reaches 0 clears the text.
		/// </summary>
		void SetWeaponUI(string iconName, float duration)
		{
			if ( duration > 0 )
			{
				weaponTimeleft = (int)duration;
				weaponCountdown.text = weaponTimeleft.ToString();
				CancelInvoke("WeaponCountdown");
				InvokeRepeating("WeaponCountdown", 1, 1);
			}
			else
			{
				weaponCountdown.text = string.Empty;
				CancelInvoke("WeaponCountdown");
			}
		}
		
		void WeaponCountdown()
		{
			// The countdown keeps repeating after reaching zero; each further tick leaves the text
			// empty until it is cancelled.
			weaponTimeleft--;

			if ( weaponTimeleft <= 0 )
			{
				weaponCountdown.text = string.Empty;
			}
			else
			{
				weaponCountdown.text = weaponTimeleft.ToString();
			}
		}

		void ShowLevelTitle()
		{
			// Activates the title only if it is not already showing.
			if ( !levelName.isActiveAndEnabled )
			{
				levelName.gameObject.SetActive(true);
			}
		}
		
		void ShowGo()
		{
			PlayTween(goLabel.gameObject);
			goLabel.gameObject.SetActive(true);
			goLabel.alpha = 1;
			goLabel.cachedTransform.rotation = Quaternion.identity;

			var alphaTween = TweenAlpha.Begin(goLabel.gameObject, 0.25f, 0);
			alphaTween.delay = 1;
			// After 1 s the label fades and spins toward 359 degrees; 360 would be the same
			// orientation as the identity rotation set above.
			var rotTween = TweenRotation.Begin(goLabel.gameObject, 0.25f, Quaternion.Euler(0,0,359));
			rotTween.delay = 1;
		}

		/// <summary>
		/// The attempt label pops in after a 1 s delay.
		/// </summary>
		IEnumerator ShowAttempts()
		{
			return ShowWidget(attemptLabel, 1);
		}

		IEnumerator ShowSpinBonus()
		{
			return ShowWidget(spinBonusLabel);
		}


		/// <summary>
		/// In runner levels the progress bar pops in alongside the checkpoint label.
		/// </summary>
		IEnumerator ShowCheckpoint()
		{
			if ( LevelManager.Singleton != null && LevelManager.Singleton.IsRunnerStart )
			{
				StartCoroutine(ShowWidget(levelProgressBar));
			}
			return ShowWidget(checkpointLabel);
		}

		/// <summary>
		/// After delay, sets alpha to 1 and bounces the scale from 0 to 1 over 1 s; 1.5 s later it
		/// bounces back to 0 over 1 s. The widget ends at zero scale with alpha still at 1.
		/// </summary>
		IEnumerator ShowWidget(UIWidget widget, float delay = 0) 
		{
			yield return new WaitForSeconds(delay);

			widget.alpha = 1;
			widget.cachedTransform.localScale = Vector3.zero;
			var scaleIn = TweenScale.Begin(widget.gameObject, 1, Vector3.one);
			scaleIn.method = UITweener.Method.BounceIn;

			yield return new WaitForSeconds(1.5f);

			var scaleOut = TweenScale.Begin(widget.gameObject, 1, Vector3.zero);
			scaleOut.method = UITweener.Method.BounceOut;
		}


		/// <summary>
		/// Flies a spawned object from a world position to a HUD target, then credits amount to
		/// label and plays the collect effect.
		/// </summary>
		IEnumerator AnimateWorldToScreen(Transform t, Transform target, UILabel label, GameObject collectEffectPrefab, int amount, 
			float duration, bool spiral)
		{
			activeAnimations.Add(t);
			
			// Moves the object to the same viewport spot in UI camera space, then holds it there
			// for 0.125 s before flying.
			Vector3 viewportPos = Camera.main.WorldToViewportPoint(t.position);
			viewportPos.z = -uiCamera.nearClipPlane;
			t.position = uiCamera.ViewportToWorldPoint(viewportPos);
			t.rotation = Quaternion.identity;

			yield return new WaitForSeconds(0.125f);

			// The target position is read once and not tracked during the flight.
			Vector3 targetPos = target.position;
			
			Vector3 start = t.position;
			float timeElapsed = 0;
			
			// perp lies perpendicular to the flight direction, in the plane that contains up. On
			// an exactly vertical path the cross products are zero and the spiral adds nothing.
			Vector3 dir = (start - targetPos).normalized;
			Vector3 cross = Vector3.Cross(dir, Vector3.up);
			Vector3 perp = Vector3.Cross(cross, dir);

			Quaternion startRot = Quaternion.Euler(0, 0, 30);

			TweenScale ts = t.GetComponent<TweenScale>();
			if ( ts != null )
			{
				ts.ResetToBeginning();
				ts.PlayForward();
			}
			
			while ( timeElapsed < duration )
			{
				yield return null;
				
				if ( !t.gameObject.activeSelf )
					yield break;
				
				timeElapsed += Time.deltaTime;
				float lerpT = timeElapsed / duration;
				// The sine term lifts the path into an arc that peaks 0.125 up at the midpoint,
				// where lerpT 0.5 gives sin(pi/2) = 1. The rotation eases from a 30 degree tilt to
				// upright.
				float sinLerpT = Mathf.Sin(Mathf.PI * lerpT);
				
				t.position = Vector3.Lerp(start, targetPos, lerpT) + sinLerpT * 0.125f * Vector3.up;
				t.rotation = Quaternion.Lerp(startRot, Quaternion.identity, lerpT);

				if ( spiral )
				{
					// Eight pi over the flight makes four full side-to-side wobbles.
					t.position += perp * 0.125f * Mathf.Sin(8 * Mathf.PI * lerpT);
				}
			}
			
			if ( target.gameObject.activeInHierarchy )
			{
				JiggleItem targetJiggler = target.GetComponent<JiggleItem>();
				if ( targetJiggler != null ) 
				{
					targetJiggler.Jiggle();
				}
			}
			
			// The label must hold an integer; amount is added to it and its scale is punched.
			if ( label.gameObject.activeInHierarchy )
			{
				label.text = (int.Parse(label.text) + amount).ToString();
				
				TweenScale textJiggler = label.GetComponent<TweenScale>();
				if ( textJiggler != null )
				{
					textJiggler.ResetToBeginning();
					textJiggler.PlayForward();
				}
			}

			if ( collectEffectPrefab != null )
			{
				Transform collectEffectInstance = PoolManager.Pools["ui"].Spawn(collectEffectPrefab, target.position, Quaternion.identity);
				PoolManager.Pools["ui"].Despawn(collectEffectInstance, 2.0f);
			}
			
			// The renderer stays hidden for half a second while the collect effect plays, then
			// comes back on so the pooled instance is visible on its next spawn.
			MeshRenderer mr = t.GetComponent<MeshRenderer>();
			if ( mr != null )
			{
				mr.enabled = false;
			}
			yield return new WaitForSeconds(0.5f);
			if ( mr != null )
			{
				mr.enabled = true;
			}

			activeAnimations.Remove(t);
			PoolManager.Pools["ui"].Despawn(t, true);
		}
		
		
		/// <summary>
		/// Flies a HUD object to a moving world target, reprojecting the target into UI space every
		/// frame; it stops as soon as either object is inactive.
		/// </summary>
		IEnumerator AnimateScreenToWorld(Transform t, Transform target, GameObject startEffectPrefab, float duration)
		{
			activeAnimations.Add(t);
			
			Vector3 start = t.position;
			float timeElapsed = 0;

			if ( startEffectPrefab != null )
			{
				Transform startEffectInstance = PoolManager.Pools["ui"].Spawn(startEffectPrefab, t.position, Quaternion.identity);
				PoolManager.Pools["ui"].Despawn(startEffectInstance, 2.0f);
			}

			while ( timeElapsed < duration )
			{
				yield return null;
				
				if ( !t.gameObject.activeSelf || !target.gameObject.activeSelf )
					yield break;

				Vector3 viewportPos = Camera.main.WorldToViewportPoint(target.position);
				viewportPos.z = -uiCamera.nearClipPlane;

				Vector3 targetPos = uiCamera.ViewportToWorldPoint(viewportPos);

				timeElapsed += Time.deltaTime;
				float lerpT = timeElapsed / duration;
				float sinLerpT = Mathf.Sin(Mathf.PI * lerpT);
				
				// Uses the same 0.125 arc as the inward flight, without rotation or spiral.
				t.position = Vector3.Lerp(start, targetPos, lerpT) + sinLerpT * 0.125f * Vector3.up;
			}

			activeAnimations.Remove(t);
			PoolManager.Pools["ui"].Despawn(t, true);
		}
		
		/// <summary>
		/// Whether a HyperspaceShip exists decides which widget set shows: runner or hyperspace,
		/// never both. With enable false both sets hide, and cinematic levels never show pause. The
		/// flag is stored last for ActionUpdate.
		/// </summary>
		void EnableControls(bool enable)
		{
			ShowRunnerOnlyControls(enable && HyperspaceShip.Singleton == null);
			ShowHyperspaceOnlyControls(enable && HyperspaceShip.Singleton != null);

			if (LevelManager.Singleton != null && LevelManager.Singleton.IsCinematic)
			{
				pauseButton.gameObject.SetActive(false);
			}
			else
			{
				pauseButton.gameObject.SetActive(enable);
				pauseButton.state = UIButtonColor.State.Normal;
				pauseButton.collider.enabled = pauseButton.isActiveAndEnabled;
			}

			enableControls = enable;
		}
		
		void OnEnteredVehicle(Vehicle vehicle)
		{
		}

		void OnExitedVehicle(Vehicle vehicle, bool isDestroyed)
		{
		}
		
		/// <summary>
		/// The boss intro disables controls, the fight start resets the HUD and shows the boss bar,
		/// and the fight end hides it again.
		/// </summary>
		void OnBossFightIntro(Boss boss) 
		{
			EnableControls(false);
		}

		void OnBossFightStarted(Boss boss) 
		{
			Reset();
			EnableControls(true);
			bossHealthBar.gameObject.SetActive(true);
		}
		
		void OnBossFightEnded(Boss boss) 
		{
			EnableControls(false);
			bossHealthBar.gameObject.SetActive(false);
		}
		
		void OnBossHealthChanged(Boss boss)
		{
			// boss.maxHealth must not be 0. The bar switches to the alarm colour at 25 health or
			// less.
			float healthFraction = (float)boss.health / (float)boss.maxHealth;

			TweenColor tween = bossHealthBar.GetComponent<TweenColor>();
			if ( tween != null )
			{
				UIWidget widget = bossHealthBar.backgroundWidget;
				if ( widget != null )
				{
					widget.color =  boss.health <= 25 ? tween.to : tween.from;
				}
			}

			// The icon's tween plays only when health drops below the value shown. Example: 40 of
			// 100 gives 0.4.
			if ( healthFraction < bossHealthBar.value )
			{
				PlayTween(bossIcon.gameObject);
			}

			bossHealthBar.value = healthFraction;
		}
				
		void OnBoost() 
		{
			if ( GameManager.Singleton != null )
			{
				// Raising the powerup event also reaches this class's OnPowerup, which plays the
				// trail from the button to the player.
				EventManager.TriggerPowerup(GameManager.Singleton.Boost);
			}
		}
		
		void OnSuperWeapon()
		{
			if ( HyperspaceShip.Singleton != null ) 
			{
				// After firing, the bar empties, and the button and ready effect stay disabled
				// until the next OnComboBonus.
				HyperspaceShip.Singleton.FireSuperWeapon();

				if ( hyperspaceComboEnergyBar != null )
				{
					hyperspaceComboEnergyBar.ValueF = 0;
				}
				if ( hyperspaceSuperWeaponButton != null )
				{
					hyperspaceSuperWeaponButton.state = UIButtonColor.State.Disabled;
					hyperspaceSuperWeaponButton.collider.enabled = false;
				}
				if ( hyperspaceShotReadyEffect != null )
				{
					hyperspaceShotReadyEffect.gameObject.SetActive(false);
				}
			}
		}
	}
}
