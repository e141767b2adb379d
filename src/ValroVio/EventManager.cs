/*
 * Provides a global publish and subscribe hub. Each delegate type fixes a handler signature, a
 * static event of that type holds the subscribers, and a matching static Trigger method raises it.
 * Publishers call a Trigger method, and subscribers add handlers to the public On events with +=.
 * The Trigger method then runs those handlers synchronously on the caller's thread, in the order
 * they were added, before it returns. The events are the only shared state, and because they are
 * static they are not tied to any object's lifetime.
 */
using UnityEngine;
namespace ValroVio
{
    /// <summary>
    /// All members are static, so creating an instance gives no separate set of events, and code
    /// reaches everything through the class name.
    /// </summary>
    public class EventManager
    {
        /// <summary>
        /// Each delegate here is a distinct type even where signatures match, as with the many
        /// parameterless ones. A method fits any of them by method group conversion, but a stored
        /// delegate of one type cannot be assigned to an event of another.
        /// </summary>
        public delegate void SceneLoad();

        public delegate void SceneLoadCompleted();

        public delegate void PageChanged();

        public delegate void PreGame();

        public delegate void GameStart();

        public delegate void Revive();

        public delegate void GameOver();

        /// <summary>
        /// LevelWon and LevelWasContinued both carry a LevelContinued value, and their Trigger
        /// methods pass it on untouched, so subscribers see exactly the object the publisher
        /// supplied, including null.
        /// </summary>
        public delegate void LevelWon(LevelContinued levelContinued);

        public delegate void LevelWasContinued(LevelContinued levelContinued);

        public delegate void Lose();

        /// <summary>
        /// The level id is forwarded as given, and nothing here checks it for null or empty, so
        /// handlers get whatever string the publisher sends.
        /// </summary>
        public delegate void LevelSelected(string levelId);

        public delegate void LevelExit();

        public delegate void LevelSpawn();

        public delegate void LevelIntro();

        public delegate void GameText(string text);

        public delegate void NewCheckpoint(Checkpoint checkpoint);

        /// <summary>
        /// NewCollection is the handler type of the event OnCollection, which TriggerCollection
        /// raises, so the delegate, event and trigger names do not share one stem.
        /// </summary>
        public delegate void NewCollection(Collection collectable, bool multiplier);

        public delegate void NewCollectable(Collectable collectable);

        public delegate void NewHealthPickup(HealthPickup pickup);

        public delegate void NewWeaponPickup(WeaponPickup pickup);

        /// <summary>
        /// Duration is a plain float with no range rule here, so zero or negative values reach
        /// handlers unchanged.
        /// </summary>
        public delegate void WeaponChanged(Weapon weapon, float duration);

        public delegate void NewPowerup(Powerup.PowerupType type);

        public delegate void UpdatedCollection(Collection collectable, int amount);

        public delegate void Jumped();

        /// <summary>
        /// TriggerSwitchCamera defaults distance to 0, so callers that omit it raise this delegate
        /// with 0.
        /// </summary>
        public delegate void SwitchCamera(CameraSwitch.Type type, float distance);

        public delegate void BallSmashStarted();

        public delegate void BallSmashEnded();

        public delegate void DashStarted();

        public delegate void BossFightIntro(Boss boss);

        public delegate void BossFightStarted(Boss boss);

        public delegate void BossFightEnded(Boss boss);

        public delegate void BossHealthChanged(Boss boss);

        /// <summary>
        /// Entered and exited delegates come in pairs taking the same object type, so a handler can
        /// match an exit to the earlier entry by reference. Nothing in this class makes an exit
        /// follow an entry.
        /// </summary>
        public delegate void EnteredVehicle(Vehicle v);

        /// <summary>
        /// The isDestroyed flag travels with the vehicle, so one handler can tell the two kinds of
        /// exit apart without a second event.
        /// </summary>
        public delegate void ExitedVehicle(Vehicle v, bool isDestroyed);

        public delegate void EnteredPlatformTransition();

        public delegate void ExitedPlatformTransition();

        public delegate void EnteredWater(WaterVolume v);

        public delegate void ExitedWater(WaterVolume v);

        public delegate void EnteredCannon(Cannon v);

        public delegate void ExitedCannon(Cannon v);

        public delegate void EnteredPortal(Portal p);

        public delegate void EnteredBalloon(Balloon balloon);

        public delegate void ExitedBalloon(Balloon balloon);

        public delegate void EnteredClimbingPath(ClimbPath path);

        public delegate void ExitedClimbingPath(ClimbPath path);

        public delegate void EnteredRope(Rope rope);

        public delegate void ExitedRope(Rope rope);

        /// <summary>
        /// Activation delegates take the pickup while the matching deactivation delegates take no
        /// arguments. A handler that needs the pickup at deactivation must keep it from the
        /// activation call.
        /// </summary>
        public delegate void ActivatedGlider(GliderPickup pickup);

        public delegate void DeactivatedGlider();

        public delegate void ActivatedPogoStick(PogoStickPickup pickup);

        public delegate void DeactivatedPogoStick();

        public delegate void ActivatedJetpack(JetpackPickup pickup);

        public delegate void DeactivatedJetpack();

        public delegate void ActivatedShooter(ShooterPickup pickup);

        public delegate void DeactivatedShooter();

        public delegate void ActivatedGravityBoots(GravityBootsPickup pickup);

        public delegate void DeactivatedGravityBoots();

        public delegate void OutsideLevelBoundary();

        public delegate void PlayerDeath();

        public delegate void VehicleDeath(Vehicle v);

        /// <summary>
        /// PlayerHealthChanged and BoostEnergyChanged share the (current, max) int shape but are
        /// separate types. One handler method can still subscribe to both events through method
        /// group conversion.
        /// </summary>
        public delegate void PlayerHealthChanged(int current, int max);

        public delegate void BoostEnergyChanged(int current, int max);

        public delegate void BoostUpgraded(Powerup.PowerupType type, int level);

        public delegate void NewWall(Wall w, bool running);

        public delegate void WallVanished(Wall w);

        public delegate void PlayerKilled();

        /// <summary>
        /// The attacker is a GameEnt reference passed through unchanged, and nothing here checks it
        /// for null.
        /// </summary>
        public delegate void EnemyKilled(Enemy e, GameEnt attacker);

        public delegate void EntKilled(GameEnt e, GameEnt attacker);

        public delegate void WarpShipKilled(WarpShip ship, GameEnt attacker);

        public delegate void TargetChanged(GameEnt ship);

        public delegate void Multiplier(int m, Transform target);

        public delegate void SpinEarned(Transform target);

        public delegate void EntDamaged(GameEnt ent, GameEnt attacker);

        public delegate void KillStreak(int m);

        public delegate void Combo(int m);

        public delegate void ComboBonus();

        /// <summary>
        /// Tip and EndTip both take a BasicTip, and the events built on them are named OnBasicTip
        /// and OnEndTip.
        /// </summary>
        public delegate void Tip(BasicTip tip);

        public delegate void EndTip(BasicTip tip);

        public delegate void BoostTutorial();

        public delegate void TutorialStarted();

        public delegate void TutorialEnded();

        public delegate void HyperspaceTutorial();

        /// <summary>
        /// Intensity and decay are forwarded as given, with no range or sign rules applied by this
        /// class.
        /// </summary>
        public delegate void Shake(float intensity, float decay);

        public delegate void EnteredCinematic(float duration);

        /// <summary>
        /// Color is a struct, so each handler receives its own copy, and changing it in one handler
        /// does not affect the next.
        /// </summary>
        public delegate void ScreenFlash(Color color, float duration);

        public delegate void Bounce(Transform t, bool running);

        public delegate void LaunchPad(LauncherPad pad);

        public delegate void MasteryEarned(LevelManager.LevelMastery mastery);

        public delegate void SharedReplay();

        public delegate void SocialLogin(bool success);

        public delegate void FacebookLoginCompleted();

        public delegate void NewDailyChallenge();

        /// <summary>
        /// A single delegate covers both turning an action on and off, and the enable flag, not a
        /// second event, tells the two apart.
        /// </summary>
        public delegate void EnablePlayerAction(Player.Action action, bool enable);

        /// <summary>
        /// The begin fade delegates carry a name, but the completed ones carry none. Handlers of
        /// the completed events cannot tell from their arguments which named fade finished.
        /// </summary>
        public delegate void BeginStartFade(string name);

        public delegate void BeginEndFade(string name);

        public delegate void CompletedStartFade();

        public delegate void CompletedEndFade();


        /// <summary>
        /// FormationMove follows the same pattern as the rest, with an OnFormationMove event and a
        /// TriggerFormationMove method.
        /// </summary>
        public delegate void FormationMove();




        /// <summary>
        /// Because these are declared with the event keyword, outside code can only add or remove
        /// handlers. Only code inside EventManager can invoke them or set them to null, which is
        /// why each event has a Trigger method.
        /// </summary>
        public static event SceneLoad OnSceneLoad;
        /// <summary>
        /// An event field is null until its first handler is added and returns to null once the
        /// last one is removed, and each Trigger method tests for that case.
        /// </summary>
        public static event SceneLoadCompleted OnSceneLoadCompleted;
        public static event PageChanged OnPageChanged;
        public static event LevelSelected OnLevelSelected;
        public static event LevelExit OnLevelExit;
        public static event PreGame OnPreGame;
        public static event GameStart OnGameStart;
        public static event Revive OnRevive;
        public static event GameOver OnGameOver;
        public static event LevelWon OnLevelWon;
        public static event LevelWasContinued OnLevelWasContinued;
        public static event Lose OnLose;
        public static event LevelSpawn OnLevelSpawn;
        public static event LevelIntro OnLevelIntro;
        public static event GameText OnGameText;
        public static event NewCheckpoint OnNewCheckpoint;
        /// <summary>
        /// OnCollection uses the NewCollection type and OnCollectable uses NewCollectable, so these
        /// event names drop the New prefix of their delegate types.
        /// </summary>
        public static event NewCollection OnCollection;
        public static event NewCollectable OnCollectable;
        public static event NewHealthPickup OnHealthPickup;
        public static event NewWeaponPickup OnWeaponPickup;
        public static event WeaponChanged OnWeaponChanged;
        public static event NewPowerup OnPowerup;
        public static event UpdatedCollection OnUpdatedCollection;
        public static event Jumped OnJumped;
        public static event SwitchCamera OnSwitchCamera;
        public static event BallSmashStarted OnBallSmashStarted;
        public static event BallSmashEnded OnBallSmashEnded;
        public static event DashStarted OnDashStarted;
        public static event BossFightIntro OnBossFightIntro;
        public static event BossFightStarted OnBossFightStarted;
        public static event BossFightEnded OnBossFightEnded;
        public static event BossHealthChanged OnBossHealthChanged;
        public static event EnteredVehicle OnEnteredVehicle;
        public static event ExitedVehicle OnExitedVehicle;
        public static event EnteredPlatformTransition OnEnteredPlatformTransition;
        public static event ExitedPlatformTransition OnExitedPlatformTransition;
        public static event EnteredWater OnEnteredWater;
        public static event ExitedWater OnExitedWater;
        public static event EnteredCannon OnEnteredCannon;
        public static event ExitedCannon OnExitedCannon;
        public static event EnteredPortal OnEnteredPortal;
        public static event EnteredBalloon OnEnteredBalloon;
        public static event ExitedBalloon OnExitedBalloon;
        public static event EnteredClimbingPath OnEnteredClimbingPath;
        public static event ExitedClimbingPath OnExitedClimbingPath;
        public static event EnteredRope OnEnteredRope;
        public static event ExitedRope OnExitedRope;
        public static event ActivatedGlider OnActivatedGlider;
        public static event DeactivatedGlider OnDeactivatedGlider;
        public static event ActivatedPogoStick OnActivatedPogoStick;
        public static event DeactivatedPogoStick OnDeactivatedPogoStick;
        public static event ActivatedJetpack OnActivatedJetpack;
        public static event DeactivatedJetpack OnDeactivatedJetpack;
        public static event ActivatedShooter OnActivatedShooter;
        public static event DeactivatedShooter OnDeactivatedShooter;
        public static event ActivatedGravityBoots OnActivatedGravityBoots;
        public static event DeactivatedGravityBoots OnDeactivatedGravityBoots;
        public static event OutsideLevelBoundary OnOutsideLevelBoundary;
        /// <summary>
        /// These events are static, so handlers added by scene objects stay registered across Unity
        /// scene loads until removed with -=. An instance handler also keeps its target object
        /// reachable, so subscribers should unsubscribe when they are disabled or destroyed.
        /// </summary>
        public static event PlayerDeath OnPlayerDeath;
        public static event VehicleDeath OnVehicleDeath;
        public static event PlayerHealthChanged OnPlayerHealthChanged;
        public static event BoostEnergyChanged OnBoostEnergyChanged;
        public static event BoostUpgraded OnBoostUpgraded;
        public static event NewWall OnNewWall;
        public static event WallVanished OnWallVanished;
        public static event PlayerKilled OnPlayerKilled;
        public static event EnemyKilled OnEnemyKilled;
        public static event EntKilled OnEntKilled;
        public static event WarpShipKilled OnWarpShipKilled;
        public static event TargetChanged OnTargetChanged;
        public static event Multiplier OnMultiplier;
        public static event SpinEarned OnSpinEarned;
        public static event EntDamaged OnEntDamaged;
        public static event KillStreak OnKillStreak;
        public static event Combo OnCombo;
        public static event ComboBonus OnComboBonus;
        /// <summary>
        /// OnBasicTip is declared with the Tip delegate type and raised by TriggerBasicTip.
        /// </summary>
        public static event Tip OnBasicTip;
        public static event EndTip OnEndTip;
        public static event BoostTutorial OnBoostTutorial;
        public static event TutorialStarted OnTutorialStarted;
        public static event TutorialEnded OnTutorialEnded;
        public static event HyperspaceTutorial OnHyperspaceTutorial;
        public static event Shake OnShake;
        public static event EnteredCinematic OnEnteredCinematic;
        public static event ScreenFlash OnScreenFlash;
        public static event Bounce OnBounce;
        public static event LaunchPad OnLaunchPad;
        public static event MasteryEarned OnMasteryEarned;
        public static event SharedReplay OnSharedReplay;
        public static event SocialLogin OnSocialLogin;
        public static event FacebookLoginCompleted OnFacebookLoginCompleted;
        public static event NewDailyChallenge OnNewDailyChallenge;
        public static event EnablePlayerAction OnEnablePlayerAction;
        public static event BeginStartFade OnBeginStartFade;
        public static event BeginEndFade OnBeginEndFade;
        public static event CompletedStartFade OnCompletedStartFade;
        public static event CompletedEndFade OnCompletedEndFade;
        /// <summary>
        /// When any of these events is invoked, the handlers run one after another. An exception
        /// thrown by one handler stops the remaining handlers and propagates out of the Trigger
        /// method to the publisher.
        /// </summary>
        public static event FormationMove OnFormationMove;




        /// <summary>
        /// Each Trigger method reads its event field and skips the call when no handler is
        /// registered. Otherwise it invokes the whole invocation list synchronously and returns
        /// after the last handler finishes.
        /// </summary>
        public static void TriggerSceneLoad()
        {
            // Invoking a null event would throw NullReferenceException, so this check turns a
            // publish with no subscribers into a no-op.
            if (OnSceneLoad != null)
                OnSceneLoad();
        }

        public static void TriggerSceneLoadCompleted()
        {
            if (OnSceneLoadCompleted != null)
                OnSceneLoadCompleted();
        }

        public static void TriggerPageChanged()
        {
            if (OnPageChanged != null)
                OnPageChanged();
        }

        /// <summary>
        /// The id is forwarded unchanged, so with three handlers subscribed, one call runs all
        /// three with the same string.
        /// </summary>
        public static void TriggerLevelSelected(string levelId)
        {
            if (OnLevelSelected != null)
                OnLevelSelected(levelId);
        }

        public static void TriggerLevelExit()
        {
            if (OnLevelExit != null)
                OnLevelExit();
        }

        public static void TriggerPreGame()
        {
            if (OnPreGame != null)
                OnPreGame();
        }

        /// <summary>
        /// Handlers run inside this call. A handler that itself calls another Trigger method runs
        /// that event's handlers to completion before the remaining OnGameStart handlers continue.
        /// </summary>
        public static void TriggerGameStart()
        {
            if (OnGameStart != null)
                OnGameStart();
        }

        public static void TriggerRevive()
        {
            if (OnRevive != null)
                OnRevive();
        }

        public static void TriggerGameOver()
        {
            if (OnGameOver != null)
                OnGameOver();
        }

        public static void TriggerLevelWon(LevelContinued levelContinued)
        {
            if (OnLevelWon != null)
                OnLevelWon(levelContinued);
        }

        public static void TriggerLevelWasContinued(LevelContinued levelContinued)
        {
            if (OnLevelWasContinued != null)
                OnLevelWasContinued(levelContinued);
        }

        public static void TriggerLose()
        {
            if (OnLose != null)
                OnLose();
        }

        public static void TriggerLevelSpawn()
        {
            if (OnLevelSpawn != null)
                OnLevelSpawn();
        }

        public static void TriggerLevelIntro()
        {
            if (OnLevelIntro != null)
                OnLevelIntro();
        }

        public static void TriggerGameText(string text)
        {
            if (OnGameText != null)
                OnGameText(text);
        }

        public static void TriggerNewCheckpoint(Checkpoint checkpoint)
        {
            if (OnNewCheckpoint != null)
                OnNewCheckpoint(checkpoint);
        }

        /// <summary>
        /// The multiplier flag is only passed through, so any difference it makes lives in the
        /// handlers.
        /// </summary>
        public static void TriggerCollection(Collection collectable, bool multiplier)
        {
            if (OnCollection != null)
                OnCollection(collectable, multiplier);
        }

        public static void TriggerCollectable(Collectable collectable)
        {
            if (OnCollectable != null)
                OnCollectable(collectable);
        }

        public static void TriggerHealthPickup(HealthPickup pickup)
        {
            if (OnHealthPickup != null)
                OnHealthPickup(pickup);
        }

        public static void TriggerWeaponPickup(WeaponPickup pickup)
        {
            if (OnWeaponPickup != null)
                OnWeaponPickup(pickup);
        }

        public static void TriggerWeaponChanged(Weapon weapon, float duration)
        {
            if (OnWeaponChanged != null)
                OnWeaponChanged(weapon, duration);
        }

        public static void TriggerPowerup(Powerup.PowerupType type)
        {
            if (OnPowerup != null)
                OnPowerup(type);
        }

        /// <summary>
        /// Amount is forwarded as an int without checks, so zero or negative values reach handlers
        /// exactly as sent.
        /// </summary>
        public static void TriggerUpdatedCollection(Collection collectable, int amount)
        {
            if (OnUpdatedCollection != null)
                OnUpdatedCollection(collectable, amount);
        }

        public static void TriggerJumped()
        {
            if (OnJumped != null)
                OnJumped();
        }

        /// <summary>
        /// The 0f default is compiled into each call site that omits distance, so
        /// TriggerSwitchCamera(type) behaves as TriggerSwitchCamera(type, 0f). A changed default
        /// reaches those call sites only when they are recompiled.
        /// </summary>
        public static void TriggerSwitchCamera(CameraSwitch.Type type, float distance = 0f)
        {
            if (OnSwitchCamera != null)
                OnSwitchCamera(type, distance);
        }

        public static void TriggerBallSmashStarted()
        {
            if (OnBallSmashStarted != null)
                OnBallSmashStarted();
        }

        public static void TriggerBallSmashEnded()
        {
            if (OnBallSmashEnded != null)
                OnBallSmashEnded();
        }

        public static void TriggerDashStarted()
        {
            if (OnDashStarted != null)
                OnDashStarted();
        }

        public static void TriggerBossFightIntro(Boss boss)
        {
            if (OnBossFightIntro != null)
                OnBossFightIntro(boss);
        }

        public static void TriggerBossFightStarted(Boss boss)
        {
            if (OnBossFightStarted != null)
                OnBossFightStarted(boss);
        }

        public static void TriggerBossFightEnded(Boss boss)
        {
            if (OnBossFightEnded != null)
                OnBossFightEnded(boss);
        }

        public static void TriggerBossHealthChanged(Boss boss)
        {
            if (OnBossHealthChanged != null)
                OnBossHealthChanged(boss);
        }

        public static void TriggerEnteredVehicle(Vehicle v)
        {
            if (OnEnteredVehicle != null)
                OnEnteredVehicle(v);
        }

        /// <summary>
        /// This method raises only OnExitedVehicle. OnVehicleDeath is a separate event with its own
        /// trigger, and it is not raised here even when isDestroyed is true.
        /// </summary>
        public static void TriggerExitedVehicle(Vehicle v, bool isDestroyed)
        {
            if (OnExitedVehicle != null)
                OnExitedVehicle(v, isDestroyed);
        }

        public static void TriggerEnteredPlatformTransition()
        {
            if (OnEnteredPlatformTransition != null)
                OnEnteredPlatformTransition();
        }

        public static void TriggerExitedPlatformTransition()
        {
            if (OnExitedPlatformTransition != null)
                OnExitedPlatformTransition();
        }

        public static void TriggerEnteredWater(WaterVolume v)
        {
            if (OnEnteredWater != null)
                OnEnteredWater(v);
        }

        public static void TriggerExitedWater(WaterVolume v)
        {
            if (OnExitedWater != null)
                OnExitedWater(v);
        }

        public static void TriggerEnteredCannon(Cannon v)
        {
            if (OnEnteredCannon != null)
                OnEnteredCannon(v);
        }

        public static void TriggerExitedCannon(Cannon v)
        {
            if (OnExitedCannon != null)
                OnExitedCannon(v);
        }

        public static void TriggerEnteredPortal(Portal p)
        {
            if (OnEnteredPortal != null)
                OnEnteredPortal(p);
        }

        public static void TriggerEnteredBalloon(Balloon balloon)
        {
            if (OnEnteredBalloon != null)
                OnEnteredBalloon(balloon);
        }

        public static void TriggerExitedBalloon(Balloon balloon)
        {
            if (OnExitedBalloon != null)
                OnExitedBalloon(balloon);
        }

        public static void TriggerEnteredClimbingPath(ClimbPath path)
        {
            if (OnEnteredClimbingPath != null)
                OnEnteredClimbingPath(path);
        }

        public static void TriggerExitedClimbingPath(ClimbPath path)
        {
            if (OnExitedClimbingPath != null)
                OnExitedClimbingPath(path);
        }

        public static void TriggerEnteredRope(Rope rope)
        {
            if (OnEnteredRope != null)
                OnEnteredRope(rope);
        }

        public static void TriggerExitedRope(Rope rope)
        {
            if (OnExitedRope != null)
                OnExitedRope(rope);
        }

        /// <summary>
        /// The pickup is forwarded here, but TriggerDeactivatedGlider passes nothing, so listeners
        /// must remember the pickup between the two calls if they need it.
        /// </summary>
        public static void TriggerActivatedGlider(GliderPickup pickup)
        {
            if (OnActivatedGlider != null)
                OnActivatedGlider(pickup);
        }

        public static void TriggerDeactivatedGlider()
        {
            if (OnDeactivatedGlider != null)
                OnDeactivatedGlider();
        }

        public static void TriggerActivatedPogoStick(PogoStickPickup pickup)
        {
            if (OnActivatedPogoStick != null)
                OnActivatedPogoStick(pickup);
        }

        public static void TriggerDeactivatedPogoStick()
        {
            if (OnDeactivatedPogoStick != null)
                OnDeactivatedPogoStick();
        }

        public static void TriggerActivatedJetpack(JetpackPickup pickup)
        {
            if (OnActivatedJetpack != null)
                OnActivatedJetpack(pickup);
        }

        public static void TriggerDeactivatedJetpack()
        {
            if (OnDeactivatedJetpack != null)
                OnDeactivatedJetpack();
        }

        public static void TriggerActivatedShooter(ShooterPickup pickup)
        {
            if (OnActivatedShooter != null)
                OnActivatedShooter(pickup);
        }

        public static void TriggerDeactivatedShooter()
        {
            if (OnDeactivatedShooter != null)
                OnDeactivatedShooter();
        }

        public static void TriggerActivatedGravityBoots(GravityBootsPickup pickup)
        {
            if (OnActivatedGravityBoots != null)
                OnActivatedGravityBoots(pickup);
        }

        public static void TriggerDeactivatedGravityBoots()
        {
            if (OnDeactivatedGravityBoots != null)
                OnDeactivatedGravityBoots();
        }

        public static void TriggerOutsideLevelBoundary()
        {
            if (OnOutsideLevelBoundary != null)
                OnOutsideLevelBoundary();
        }

        /// <summary>
        /// Only OnPlayerDeath is raised here. OnPlayerKilled is a separate event with its own
        /// trigger.
        /// </summary>
        public static void TriggerPlayerDeath()
        {
            if (OnPlayerDeath != null)
                OnPlayerDeath();
        }

        public static void TriggerVehicleDeath(Vehicle v)
        {
            if (OnVehicleDeath != null)
                OnVehicleDeath(v);
        }

        /// <summary>
        /// Current and max are separate ints, so a handler computing a fraction such as 3 of 4 must
        /// cast to float first, because integer division 3 / 4 gives 0. It must also handle a max
        /// of 0.
        /// </summary>
        public static void TriggerPlayerHealthChanged(int current, int max)
        {
            if (OnPlayerHealthChanged != null)
                OnPlayerHealthChanged(current, max);
        }

        public static void TriggerBoostEnergyChanged(int current, int max)
        {
            if (OnBoostEnergyChanged != null)
                OnBoostEnergyChanged(current, max);
        }

        public static void TriggerBoostUpgraded(Powerup.PowerupType type, int level)
        {
            if (OnBoostUpgraded != null)
                OnBoostUpgraded(type, level);
        }

        public static void TriggerNewWall(Wall w, bool running)
        {
            if (OnNewWall != null)
                OnNewWall(w, running);
        }

        public static void TriggerWallVanished(Wall w)
        {
            if (OnWallVanished != null)
                OnWallVanished(w);
        }

        public static void TriggerPlayerKilled()
        {
            if (OnPlayerKilled != null)
                OnPlayerKilled();
        }

        /// <summary>
        /// Only OnEnemyKilled is raised here. A publisher that also wants OnEntKilled listeners to
        /// react must call TriggerEntKilled separately.
        /// </summary>
        public static void TriggerEnemyKilled(Enemy e, GameEnt attacker)
        {
            if (OnEnemyKilled != null)
                OnEnemyKilled(e, attacker);
        }

        public static void TriggerEntKilled(GameEnt e, GameEnt attacker)
        {
            if (OnEntKilled != null)
                OnEntKilled(e, attacker);
        }

        public static void TriggerWarpShipKilled(WarpShip ship, GameEnt attacker)
        {
            if (OnWarpShipKilled != null)
                OnWarpShipKilled(ship, attacker);
        }

        /// <summary>
        /// The parameter is named ship but typed GameEnt, so any GameEnt, or null, is passed on.
        /// </summary>
        public static void TriggerTargetChanged(GameEnt ship)
        {
            if (OnTargetChanged != null)
                OnTargetChanged(ship);
        }

        /// <summary>
        /// Target is a Unity Transform. If its object has been destroyed before a handler runs,
        /// Unity's overloaded equality makes it compare equal to null.
        /// </summary>
        public static void TriggerMultiplier(int m, Transform target)
        {
            if (OnMultiplier != null)
                OnMultiplier(m, target);
        }

        public static void TriggerSpinEarned(Transform target)
        {
            if (OnSpinEarned != null)
                OnSpinEarned(target);
        }

        public static void TriggerEntDamaged(GameEnt ent, GameEnt attacker)
        {
            if (OnEntDamaged != null)
                OnEntDamaged(ent, attacker);
        }

        public static void TriggerKillStreak(int m)
        {
            if (OnKillStreak != null)
                OnKillStreak(m);
        }

        public static void TriggerCombo(int m)
        {
            if (OnCombo != null)
                OnCombo(m);
        }

        public static void TriggerComboBonus()
        {
            if (OnComboBonus != null)
                OnComboBonus();
        }

        public static void TriggerBasicTip(BasicTip tip)
        {
            if (OnBasicTip != null)
                OnBasicTip(tip);
        }

        /// <summary>
        /// TriggerEndTip takes the same BasicTip type as TriggerBasicTip, so a handler can match
        /// the end call to an earlier tip by reference.
        /// </summary>
        public static void TriggerEndTip(BasicTip tip)
        {
            if (OnEndTip != null)
                OnEndTip(tip);
        }

        public static void TriggerBoostTutorial()
        {
            if (OnBoostTutorial != null)
                OnBoostTutorial();
        }

        public static void TriggerTutorialStarted()
        {
            if (OnTutorialStarted != null)
                OnTutorialStarted();
        }

        public static void TriggerTutorialEnded()
        {
            if (OnTutorialEnded != null)
                OnTutorialEnded();
        }

        public static void TriggerHyperspaceTutorial()
        {
            if (OnHyperspaceTutorial != null)
                OnHyperspaceTutorial();
        }

        public static void TriggerShake(float intensity, float decay)
        {
            if (OnShake != null)
                OnShake(intensity, decay);
        }

        public static void TriggerEnteredCinematic(float duration)
        {
            if (OnEnteredCinematic != null)
                OnEnteredCinematic(duration);
        }

        /// <summary>
        /// Duration defaults to 0.25f, so TriggerScreenFlash(color) is the same call as
        /// TriggerScreenFlash(color, 0.25f).
        /// </summary>
        public static void TriggerScreenFlash(Color color, float duration = 0.25f)
        {
            if (OnScreenFlash != null)
                OnScreenFlash(color, duration);
        }

        public static void TriggerBounce(Transform t, bool running)
        {
            if (OnBounce != null)
                OnBounce(t, running);
        }

        public static void TriggerLaunchPad(LauncherPad pad)
        {
            if (OnLaunchPad != null)
                OnLaunchPad(pad);
        }

        public static void TriggerMasteryEarned(LevelManager.LevelMastery mastery)
        {
            if (OnMasteryEarned != null)
                OnMasteryEarned(mastery);
        }

        public static void TriggerSharedReplay()
        {
            if (OnSharedReplay != null)
                OnSharedReplay();
        }

        /// <summary>
        /// One event reports both outcomes, and handlers branch on the success flag.
        /// </summary>
        public static void TriggerSocialLogin(bool success)
        {
            if (OnSocialLogin != null)
                OnSocialLogin(success);
        }

        public static void TriggerFacebookLoginCompleted()
        {
            if (OnFacebookLoginCompleted != null)
                OnFacebookLoginCompleted();
        }

        public static void TriggerNewDailyChallenge()
        {
            if (OnNewDailyChallenge != null)
                OnNewDailyChallenge();
        }

        /// <summary>
        /// For example, TriggerEnablePlayerAction(a, false) followed by
        /// TriggerEnablePlayerAction(a, true) gives each handler two calls with the same action and
        /// opposite flags.
        /// </summary>
        public static void TriggerEnablePlayerAction(Player.Action action, bool enable)
        {
            if (OnEnablePlayerAction != null)
                OnEnablePlayerAction(action, enable);
        }

        /// <summary>
        /// The fade name goes only to the begin events. Listeners that track several fades must
        /// record the name when the begin event arrives, because the completed triggers pass
        /// nothing.
        /// </summary>
        public static void TriggerBeginStartFade(string name)
        {
            if (OnBeginStartFade != null)
                OnBeginStartFade(name);
        }

        public static void TriggerBeginEndFade(string name)
        {
            if (OnBeginEndFade != null)
                OnBeginEndFade(name);
        }

        public static void TriggerCompletedStartFade()
        {
            if (OnCompletedStartFade != null)
                OnCompletedStartFade();
        }

        public static void TriggerCompletedEndFade()
        {
            if (OnCompletedEndFade != null)
                OnCompletedEndFade();
        }

        /// <summary>
        /// Delegates are immutable, and the invocation list is fixed when the field is read. A
        /// handler that adds or removes handlers of this event while it runs therefore does not
        /// change the current call.
        /// </summary>
        public static void TriggerFormationMove()
        {
            if (OnFormationMove != null)
                OnFormationMove();
        }
    }
}
