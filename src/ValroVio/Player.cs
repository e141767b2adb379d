/*
 * Drives a player character that runs along the X axis. It moves a Rigidbody along the walls it
 * lands on, handles jumps, dashes, ball smashes and swimming, and hands control to climb paths,
 * balloons, ropes, cannons, vehicles and timed pickups. Input arrives through the public Try
 * methods, contact through the trigger and collision callbacks, and game-wide news through
 * EventManager handlers that Awake subscribes. Update runs timers, grounding and visual rotation,
 * and FixedUpdate sets velocity by mode. Shared flags such as curWall, runForward, jumped and the
 * attachment references choose the movement rule, and StartAt resets them for a new life.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using DarkTonic.MasterAudio;
using PigeonCoopToolkit.Effects.Trails;

namespace ValroVio
{
    /// <summary>
    /// Both components are needed because every movement path writes the Rigidbody, and contacts
    /// drive landing, triggers and attacks.
    /// </summary>
    [RequireComponent(typeof(Collider), typeof(Rigidbody))]
    public class Player : GameEnt
    {
        /// <summary>
        /// Bit flags held in enabledActions. TryJump tests Jump, TryDash tests Dash, and
        /// TryBallSmash and TryPogoStick test BallSmash. All sets the low sixteen bits, so every
        /// listed action starts enabled.
        /// </summary>
        public enum Action
        {
            None        = 0,
            Jump        = 1 << 0,
            Dash        = 1 << 1,
            AirDash     = 1 << 2,
            BallSmash   = 1 << 3,
            All         = 0xFFFF
        }

        [Tooltip("Player running speed")]
        public float movementSpeed = 1f;
        [Tooltip("Upward impulse for normal jump")]
        public float jumpForce = 2f;
        [Tooltip("Extra force applied as player is falling")]
        public float fallingForce = 15f;
        [Tooltip("Player dash impulse magnitude")]
        public float dashForce = 30f;
        [Tooltip("Player downward force magnitude for ball smash")]
        public float smashForce = 30f;
        [Tooltip("Player swimming speed")]
        public float swimSpeed = 0.75f;
        [Tooltip("Upward impulse for swim")]
        public float swimForce = 2f;
        [Tooltip("Speed body is rotated to stay aligned with the current wall")]
        public float bodyRotSpeed = 3f;
        /// <summary>
        /// StartAt writes this into Physics.gravity as a vertical vector, so the negative default
        /// pulls down. Because Physics.gravity is global, the value acts on every Rigidbody in the
        /// scene, not only the player.
        /// </summary>
        [Tooltip("World gravity strength")]
        public float gravityMagnitude = -9.81f;
        [Tooltip("Reference to animator for animation states")]
        public Animator anim = null;
        /// <summary>
        /// When true, OnEnable restarts the player where it stands and Start only makes sure the
        /// effects pool exists. The debug GUI button is also hidden in this case.
        /// </summary>
        public bool isCinematic = false;
        [Tooltip("Sidekick (if one exists)")]
        public Sidekick sidekick = null;
        [Tooltip("Player's jetpack")]
        public Jetpack jetpack = null;
        [Tooltip("Player's shooter")]
        public ShooterShip shooter = null;
        [Tooltip("Player's glider")]
        public Glider glider = null;
        [Tooltip("Player's pogo stick")]
        public PogoStick pogoStick = null;
        [Tooltip("Player's gravity boots")]
        public GravityBoots gravityBoots = null;
        [Tooltip("Model transform")]
        public Transform body = null;
        [Tooltip("Animator root")]
        public Transform animRoot = null;
        [Tooltip("Player trail [Optional]")]
        public Trail trail = null;
        [Tooltip("Prefab instantiated when player falls out of bounds")]
        public Transform fallPrefab = null;
        [Tooltip("Explosion spawned after landing ball smash")]
        public Transform ballSmashExplosion = null;
        [Tooltip("Boost is ready to be used")]
        public ParticleSystem boostReadyEffect = null;
        [Tooltip("Emmitted when player becomes invincible")]
        public ParticleSystem invincibleEffect = null;
        [Tooltip("Emmitted when player gets boots powerup")]
        public ParticleSystem bootsEffect = null;
        [Tooltip("Emmitted when player gets slow motion powerup")]
        public ParticleSystem slowMotionEffect = null;
        [Tooltip("Emmitted when player gets magnet powerup")]
        public ParticleSystem magnetEffect = null;
        [Tooltip("Emmitted when player triggers ball smash start")]
        public ParticleSystem ballSmashEffect = null;
        [Tooltip("Magnet for attracting stars")]
        public Magnet magnet = null;
        /// <summary>
        /// Unlike curWall, this stays set after the player leaves the wall. JumpMovementUpdate
        /// therefore keeps forward speed in the air only once the player has landed at least once.
        /// StartAt clears it.
        /// </summary>
        [Tooltip("Last Wall played landed on")]
        public Wall lastWall = null;
        /// <summary>
        /// OnGUI-free camera target: UpdateSideCamAnchor mirrors its local X to the side the player
        /// faces, keeping Y and Z.
        /// </summary>
        public Transform sideCamAnchor = null;
        /// <summary>
        /// These start as inspector templates. Awake replaces each with a disabled copy on the
        /// animator's GameObject, and only one copy runs at a time because every shape method first
        /// disables them all.
        /// </summary>
        public TweenScale expandTween = null;
        public TweenScale shrinkTween = null;
        public TweenScale pancakeTween = null;
        public TweenScale springyTween = null;
        public TweenScale stretchyTween = null;
        public TweenScale stretchVerticalTween = null;

        [Tooltip("Sound played when player dashes")]
        public AudioClip dashClip = null;
        [Tooltip("Sound played when player jumps")]
        public AudioClip jumpClip = null;
        [Tooltip("Sound played when player bounces of trampoline")]
        public AudioClip bounceClip = null;
        [Tooltip("Sound played when player lands on ground from normal jump")]
        public AudioClip landClip = null;
        [Tooltip("Sound played when player starts ball smash")]
        public AudioClip smashStartClip = null;
        [Tooltip("Sound played when player lands ball smash")]
        public AudioClip smashClip = null;
        [Tooltip("Sound played when player swims")]
        public AudioClip swimClip = null;
        [Tooltip("Sound played when player zipline")]
        public AudioClip ziplineClip = null;
        [Tooltip("Sound played when player swings rope")]
        public AudioClip ropeClip = null;

        /// <summary>
        /// Wall the player last landed on from above. While it is set and no launch pad, pogo stick
        /// or jetpack is active, MovementUpdate overwrites velocity with the wall's direction and
        /// speed. ReleaseWall clears it on leaving, bouncing, launching or when the wall vanishes.
        /// </summary>
        Wall curWall = null;

        /// <summary>
        /// Seconds since the last jump, swim stroke, ball smash and bounce, advanced in Update. The
        /// first three limit repeats to one per 0.25 s. The last limits the downward bounce in
        /// AttackEnt to one per 0.025 s.
        /// </summary>
        float lastJump = 0f;
        float lastSwim = 0f;
        float lastBallSmash = 0f;
        float lastBounce = 0f;

        /// <summary>
        /// AirJump volume the player is inside. It lets TryJump and TryBallSmash act in mid-air.
        /// The next jump consumes it, and leaving the volume clears it.
        /// </summary>
        AirJump airJump = null;
        /// <summary>
        /// Extra velocity from dashing. JumpMovementUpdate adds it each physics step while it
        /// decays toward zero, and its size also decides CanGroundAttack and IsGroundAttack.
        /// </summary>
        Vector3 dashMovement = Vector3.zero;

        /// <summary>
        /// Result of the ground raycast in Update, separate from curWall, which comes from
        /// collisions. It gates jumping, dashing and ball smashing.
        /// </summary>
        bool isGrounded = false;
        /// <summary>
        /// Run speed: the product of player and wall speed while on a wall. It is kept afterward
        /// for air movement and for the velocity reset after an attack.
        /// </summary>
        float currentGroundSpeed = 0f;
        /// <summary>
        /// Copied from the water volume's player speed multiplier on entry and used by
        /// SwimmingMovementUpdate.
        /// </summary>
        float currentWaterSpeed = 0f;

        Vehicle currentVehicle = null;

        bool invincible = false;
        /// <summary>
        /// Health captured in Awake and sent with current health on each damage event.
        /// </summary>
        int maxHealth = 0;

        /// <summary>
        /// jumped marks that the airborne phase began with a jump, so Landed plays the land sound.
        /// Landed and StartAt reset it.
        /// </summary>
        bool jumped = false;
        /// <summary>
        /// True once the jump button is up or the jump is over. Detaching, attacking, landing and
        /// cannon exit set it directly.
        /// </summary>
        bool releasedJump = false;

        /// <summary>
        /// Set during the boss intro and after the boss fight. MovementUpdate then returns at once,
        /// leaving velocity and rotation untouched.
        /// </summary>
        bool stopMoving = false;
        /// <summary>
        /// Remaining seconds of the latest Shield, Magnet, Slow or Boots boost, counted down in
        /// Update. BlinkPowerupOn uses it to shorten the gaps between blinks.
        /// </summary>
        float powerupTimeleft = 0f;
        /// <summary>
        /// Effect of the latest boost whose renderer BlinkPowerupOn and BlinkPowerupOff toggle.
        /// </summary>
        ParticleSystem powerupEffect = null;

        /// <summary>
        /// Set inside a Bounce volume or a non-lethal LauncherPad until exit or the next landing.
        /// It keeps MovementUpdate from snapping velocity to a wall during a launch.
        /// </summary>
        bool enteredLaunchPad = false;
        /// <summary>
        /// Each attachment reference doubles as a mode flag: the Is properties test it for null,
        /// and IsRunningMode needs them all null.
        /// </summary>
        ClimbPath climbPath = null;
        Balloon balloon = null;
        Rope rope = null;
        Cannon cannon = null;
        WaterVolume water = null;

        /// <summary>
        /// Seconds left on each pickup. Activation adds to them, Update counts them down, and
        /// deactivation zeroes them.
        /// </summary>
        public float JetpackTimeleft { get { return jetpackTimeleft; } }
        public float GliderTimeleft { get { return gliderTimeleft; } }
        public float PogoStickTimeleft { get { return pogoStickTimeleft; } }
        public float GravityBootsTimeleft { get { return gravityBootsTimeleft; } }

        /// <summary>
        /// Base boost length in seconds. OnPowerup adds the equipped accessory bonus when it
        /// matches the current boost.
        /// </summary>
        public float DefaultBoostDuration = 4f;

        public float speedMultiplier = 1f;
        /// <summary>
        /// Scales the impulses of jump, dash and ball smash. Boots sets it to 1.15 for its
        /// duration, and EndBoots and StartAt restore 1.
        /// </summary>
        float bootsMultiplier = 1f;

        /// <summary>
        /// Changed only by OnEnablePlayerAction. Cleared bits make the matching Try methods return
        /// at once.
        /// </summary>
        Action enabledActions = Action.All;

        /// <summary>
        /// While true, JumpMovementUpdate keeps airborne horizontal speed at or above ground speed
        /// in the facing direction. Side wall hits, launch pads, bounce pads and cannons clear it
        /// so their velocity is not overridden.
        /// </summary>
        bool runForward = true;

        /// <summary>
        /// Gives the player's own movement while a jetpack or glider is active. Otherwise it gives
        /// the sidekick's movement, or null when there is no sidekick.
        /// </summary>
        public EntMovement AirTarget
        {
            get
            {
                if (IsJetpackActive || IsGliderActive)
                { return movement; }
                else if (sidekick != null)
                { return sidekick.movement; }
                else
                { return null; }
            }
        }

        /// <summary>
        /// Animator and root transforms captured in Awake so StartAt can undo flips, facing turns
        /// and scale tweens.
        /// </summary>
        Quaternion startAnimRootRotation = new Quaternion();
        Vector3 startAnimScale = Vector3.zero;
        Vector3 startAnimPosition = Vector3.zero;
        Quaternion startAnimRotation = new Quaternion();
        SphereCollider sphereCollider = null;
        /// <summary>
        /// Degrees of upside-down rotation about X. A target of 180 flips the model for gravity
        /// boots, and Update eases the current value toward the target.
        /// </summary>
        float currentFlipRotation = 0f;
        float targetFlipRotation = 0f;
        /// <summary>
        /// Only ever 0 (facing right) or 180 (facing left). FaceDirection sets it and
        /// FacingDirection reads it.
        /// </summary>
        float currentFacingRotation = 0f;
        /// <summary>
        /// Seconds since the last facing change, used as the SmoothStep parameter. After one second
        /// the camera anchor has reached its new side.
        /// </summary>
        float lastFacingTime = 0f;
        Vector3 sideCamStartPos = Vector3.zero;
        Vector3 lastSideCamPos = Vector3.zero;
        /// <summary>
        /// Velocity computed on entering a portal and applied by ExitPortal when the player
        /// reappears.
        /// </summary>
        Vector3 portalExitVelocity = Vector3.zero;
        /// <summary>
        /// Frozen death effect from the previous death, hidden when the next death leaves a new
        /// one.
        /// </summary>
        Transform lastDestroyInstance = null;

        /// <summary>
        /// Hashed once so PlayAnimation can crossfade by integer. The three "Base Layer." hashes
        /// are full state paths, compared by IsAnimationState rather than played.
        /// </summary>
        int runHash = Animator.StringToHash("Run");
        int ballSmashHash = Animator.StringToHash("BallSmash");
        int jumpHash = Animator.StringToHash("Jump");
        int speedRunHash = Animator.StringToHash("SpeedRun");
        int swingHash = Animator.StringToHash("swing");
        int swimHash = Animator.StringToHash("swim");
        int slidingHash = Animator.StringToHash("slide");
        int swimLandedHash = Animator.StringToHash("swimLanded");
        int ziplineHash = Animator.StringToHash("zipLine");
        int jetpackHash = Animator.StringToHash("jetPack");
        int fallingHash = Animator.StringToHash("Falling");
        int spawnPlayerHash = Animator.StringToHash("spawnPlayer");
        int impactAttackHash = Animator.StringToHash("impactAttack");
        int antiGravityEnabledHash = Animator.StringToHash("antiGravityEnabled");
        int antiGravityThrustHash = Animator.StringToHash("antiGravityThrust");
        int pogoEnabledHash = Animator.StringToHash("pogoEnable");
        int pogoLandHash = Animator.StringToHash("pogoLand");
        int ballSmashStateHash = Animator.StringToHash("Base Layer.BallSmash");
        int fallingStateHash = Animator.StringToHash("Base Layer.Falling");
        int slidingStateHash = Animator.StringToHash("Base Layer.slide");

        /// <summary>
        /// Set in Awake and cleared in OnDestroy. A second Player's Awake would replace it.
        /// </summary>
        static Player player = null;

        public static Player Singleton
        {
            get            
            { return player; }
            set
            {
                player = value;
            }
        }

        /// <summary>
        /// Every subscription here has a matching removal in OnDestroy. maxHealth is taken before
        /// base.Awake runs. animRoot, anim and sideCamAnchor are dereferenced here, so they must be
        /// assigned. The collider's object is expected to hold a SphereCollider, which later
        /// rotations and overlap checks use as their centre.
        /// </summary>
        protected override void Awake()
        {
            EventManager.OnBossFightIntro += this.OnBossFightIntro;
            EventManager.OnBossFightStarted += this.OnBossFightStarted;
            EventManager.OnBossFightEnded += this.OnBossFightEnded;
            EventManager.OnActivatedShooter += this.OnActivatedShooter;
            EventManager.OnActivatedJetpack += this.OnActivatedJetpack;
            EventManager.OnActivatedGlider += this.OnActivatedGlider;
            EventManager.OnActivatedPogoStick += this.OnActivatedPogoStick;
            EventManager.OnActivatedGravityBoots += this.OnActivatedGravityBoots;
            EventManager.OnPowerup += this.OnPowerup;
            EventManager.OnCollectable += this.OnCollectable;
            EventManager.OnGameStart += this.OnGameStart;
            EventManager.OnEnablePlayerAction += this.OnEnablePlayerAction;
            EventManager.OnExitedClimbingPath += this.OnExitedClimbingPath;
            EventManager.OnExitedVehicle += this.OnExitedVehicle;
            EventManager.OnExitedRope += this.OnExitedRope;
            EventManager.OnExitedBalloon += this.OnExitedBalloon;
            EventManager.OnExitedCannon += this.OnExitedCannon;
            EventManager.OnWallVanished += this.OnWallVanished;
            EventManager.OnBoostEnergyChanged += this.OnBoostEnergyChanged;
            EventManager.OnRevive += this.OnRevive;

            Singleton = this;
            entType = EntType.Player;
            maxHealth = health;
            damageOnImpact = false;
            currentGroundSpeed = movementSpeed;
            startAnimRootRotation = animRoot.transform.localRotation;
            startAnimPosition = anim.transform.localPosition;
            startAnimRotation = anim.transform.localRotation;
            startAnimScale = anim.transform.localScale;
            sphereCollider = collider.GetComponent<SphereCollider>();
            sideCamStartPos = sideCamAnchor.localPosition;
            lastSideCamPos = sideCamAnchor.localPosition;
            // Starts the animator in its airborne state until the first ground raycast in Update.
            SetAnimationState("isGrounded", false);
            // Keeps the death effect instance so PrepareEffects can freeze it in place instead of
            // letting it be destroyed.
            destroyDestroyedEffect = false;
            InitTweens();
            
            base.Awake();
        }

        void OnRevive()
        {
        }

        /// <summary>
        /// Without an animator the inspector tweens are kept as they are, since the copies must
        /// live on the animator's object.
        /// </summary>
        void InitTweens()
        {
            if (anim != null)
            {
                expandTween = CopyScaleTween(expandTween);
                shrinkTween = CopyScaleTween(shrinkTween);
                pancakeTween = CopyScaleTween(pancakeTween);
                springyTween = CopyScaleTween(springyTween);
                stretchyTween = CopyScaleTween(stretchyTween);
                stretchVerticalTween = CopyScaleTween(stretchVerticalTween);
            }
        }

        /// <summary>
        /// Example: current 3 of max 5 is not ready and hides the effect. Current 5 of max 5 is
        /// ready, shows the boost tutorial and shows the effect. A max of zero or less is ignored.
        /// </summary>
        void OnBoostEnergyChanged(int current, int max)
        {
            if (max <= 0)
            { return; }

            bool ready = current >= max;

            if (ready && GameManager.Singleton != null)
            {
                GameManager.Singleton.ShowMechanicTutorial("HowToBoostMenu", false, 0f);
            }
            
            // The effect is reparented to the sidekick and centred on every call, so it always
            // follows the sidekick.
            if (sidekick != null && boostReadyEffect != null)
            {
                boostReadyEffect.transform.parent = sidekick.cachedTransform;
                boostReadyEffect.transform.localPosition = Vector3.zero;
                boostReadyEffect.gameObject.SetActive(ready);
            }
        }

        /// <summary>
        /// A cinematic player is restarted on each enable at its current position, with gravity on.
        /// </summary>
        void OnEnable()
        {
            if (isCinematic)
            {
                StartAt(cachedTransform.position);
                rigidbody.useGravity = true;
            }
        }

        /// <summary>
        /// When death effects are kept, the new debris is frozen: its Explosion is disabled, child
        /// bodies become kinematic and colliders are turned off. Only one frozen instance stays
        /// visible, because the previous one is hidden first. The new one moves into
        /// lastDestroyInstance, and the base field is cleared before base.PrepareEffects runs.
        /// </summary>
        protected override void PrepareEffects()
        {
            if (!destroyDestroyedEffect && destroyEffectInstance != null)
            {
                Explosion exp = destroyEffectInstance.GetComponent<Explosion>();

                if (exp != null)
                {
                    exp.enabled = false;
                }

                Rigidbody[] childBodies = destroyEffectInstance.GetComponentsInChildren<Rigidbody>();

                for (int i = 0; i < childBodies.Length; i++)
                {
                    childBodies[i].isKinematic = true;
                }

                Collider[] cols = destroyEffectInstance.GetComponentsInChildren<Collider>();

                for (int i = 0; i < cols.Length; i++)
                {
                    cols[i].enabled = false;
                }

                if (lastDestroyInstance != null)
                {
                    lastDestroyInstance.gameObject.SetActive(false);
                    lastDestroyInstance = null;
                }
                
                lastDestroyInstance = destroyEffectInstance;
                destroyEffectInstance = null;
            }

            base.PrepareEffects();
        }

        /// <summary>
        /// Landed spawns the ball-smash explosion from the "effects" pool. A cinematic player
        /// therefore only makes sure that pool exists, while a playing player preloads the
        /// explosion into it.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            if (isCinematic)
            {
                if (!PoolManager.Pools.ContainsKey("effects"))
                {
                    PoolManager.Pools.Create("effects");
                }

                return;
            }
            else
            {
                if (ObjectPreloader.Singleton != null)
                {
                    ObjectPreloader.Singleton.Preload("effects", ballSmashExplosion);
                }
            }

            bool alive = false;

            if (LevelManager.Singleton != null)
            {
                cachedTransform.position = LevelManager.Singleton.LevelStartPosition;
            }

            if (!alive)
            {
                gameObject.SetActive(false);
            }
        }

        void StartEditorGame()
        {
            if (LevelManager.Singleton != null)
            {
                LevelManager.Singleton.BeginLevel();
            }
        }

        /// <summary>
        /// Unsubscribes every handler Awake added and clears the static instance.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            Singleton = null;
            EventManager.OnBossFightIntro -= this.OnBossFightIntro;
            EventManager.OnBossFightStarted -= this.OnBossFightStarted;
            EventManager.OnBossFightEnded -= this.OnBossFightEnded;
            EventManager.OnActivatedShooter -= this.OnActivatedShooter;
            EventManager.OnActivatedJetpack -= this.OnActivatedJetpack;
            EventManager.OnActivatedGlider -= this.OnActivatedGlider;
            EventManager.OnActivatedPogoStick -= this.OnActivatedPogoStick;
            EventManager.OnActivatedGravityBoots -= this.OnActivatedGravityBoots;
            EventManager.OnPowerup -= this.OnPowerup;
            EventManager.OnCollectable -= this.OnCollectable;
            EventManager.OnGameStart -= this.OnGameStart;
            EventManager.OnEnablePlayerAction -= this.OnEnablePlayerAction;
            EventManager.OnExitedClimbingPath -= this.OnExitedClimbingPath;
            EventManager.OnExitedVehicle -= this.OnExitedVehicle;
            EventManager.OnExitedRope -= this.OnExitedRope;
            EventManager.OnExitedBalloon -= this.OnExitedBalloon;
            EventManager.OnExitedCannon -= this.OnExitedCannon;
            EventManager.OnWallVanished -= this.OnWallVanished;
            EventManager.OnBoostEnergyChanged -= this.OnBoostEnergyChanged;
            EventManager.OnRevive -= this.OnRevive;
        }

        /// <summary>
        /// Adds a new disabled TweenScale on the animator's object and copies the curve, endpoints,
        /// duration and time-scale setting from the template. The copy animates the animator
        /// transform's scale. The template must not be null.
        /// </summary>
        TweenScale CopyScaleTween(TweenScale tween)
        {
            TweenScale newTween = anim.gameObject.AddComponent<TweenScale>();

            newTween.ignoreTimeScale = tween.ignoreTimeScale;
            newTween.animationCurve = tween.animationCurve;
            newTween.from = tween.from;
            newTween.to = tween.to;
            newTween.duration = tween.duration;
            newTween.enabled = false;

            return newTween;
        }

        /// <summary>
        /// Stops all shape tweens and snaps the model back to the scale recorded in Awake. Used on
        /// landing softly and on attaching to paths, balloons and ropes.
        /// </summary>
        void RestoreScale()
        {
            DisableScaleTweens();
            anim.transform.localScale = startAnimScale;
        }

        /// <summary>
        /// Run before each tween starts so no two tweens fight over the same scale.
        /// </summary>
        void DisableScaleTweens()
        {
            shrinkTween.enabled = false;
            expandTween.enabled = false;
            pancakeTween.enabled = false;
            springyTween.enabled = false;
            stretchyTween.enabled = false;
            stretchVerticalTween.enabled = false;
        }

        /// <summary>
        /// Example: start X of 2 and the player turns left, so the desired X is -2, and
        /// lastSideCamPos holds the X at the moment of turning. Mathf.SmoothStep clamps its
        /// parameter to 0..1, so half a second after a turn from 2 the X is 0, and from one second
        /// on it stays at -2.
        /// </summary>
        void UpdateSideCamAnchor()
        {
            Vector3 cur = sideCamAnchor.localPosition;
            float desiredX = Mathf.Abs(sideCamStartPos.x);

            if (FacingDirection.x < 0)
            {
                desiredX *= -1f;
            }

            lastFacingTime += Time.deltaTime;
            float newX = Mathf.SmoothStep(lastSideCamPos.x, desiredX, lastFacingTime);
            sideCamAnchor.localPosition = new Vector3(newX, cur.y, cur.z);
        }

        /// <summary>
        /// A negative X faces left (180); zero or positive faces right (0). On a change, the model
        /// is turned by the shortest angle around a vertical axis through the sphere collider's
        /// centre, so it spins in place. The camera anchor's sweep is also restarted from where it
        /// is.
        /// </summary>
        public void FaceDirection(Vector3 dir)
        {
            float targetRot = 0f;

            if (dir.x < 0)
            {
                targetRot = 180f;
            }

            if (currentFacingRotation != targetRot)
            {
                float angle = Mathf.DeltaAngle(currentFacingRotation, targetRot);
                anim.transform.RotateAround(cachedTransform.position + sphereCollider.center, Vector3.up, angle);
                currentFacingRotation = targetRot;
                lastSideCamPos = sideCamAnchor.localPosition;
                lastFacingTime = 0f;
            }
        }

        /// <summary>
        /// Both only set the target. Update animates the model's rotation about X toward it.
        /// </summary>
        void FlipInverted()
        {
            targetFlipRotation = 180f;
        }

        void FlipUpright()
        {
            targetFlipRotation = 0f;
        }

        /// <summary>
        /// Each shape method stops every other tween before playing its own.
        /// </summary>
        void Expand()
        {
            DisableScaleTweens();
            PlayTween(expandTween);
        }

        void Shrink()
        {
            DisableScaleTweens();
            PlayTween(shrinkTween);
        }

        void Pancake()
        {
            DisableScaleTweens();
            PlayTween(pancakeTween);
        }

        void Springy()
        {
            DisableScaleTweens();
            PlayTween(springyTween);
        }

        void Stretchy()
        {
            DisableScaleTweens();
            PlayTween(stretchyTween);
        }

        void StretchVertical()
        {
            DisableScaleTweens();
            PlayTween(stretchVerticalTween);
        }

        /// <summary>
        /// Leaving a path or balloon only drops the reference, which returns the player to running
        /// mode, and starts the falling animation.
        /// </summary>
        void OnExitedClimbingPath(ClimbPath path)
        {
            climbPath = null;
            PlayAnimation(fallingHash, 0.25f);
        }

        void OnExitedBalloon(Balloon b)
        {
            balloon = null;
            PlayAnimation(fallingHash, 0.25f);
        }

        void OnExitedRope(Rope r)
        {
            // Restores the rotation stored in the base class, undoing the swing's tilt before
            // falling.
            cachedTransform.rotation = startRot;
            rope = null;
            Stretchy();
            PlayAnimation(fallingHash, 0.25f);
        }

        /// <summary>
        /// Each deactivator does nothing for a pickup that isn't active. Calling this from cannon,
        /// water and StartAt therefore clears whatever is running.
        /// </summary>
        public void DeactivatePickups()
        {
            DeactivateJetpack();
            DeactivateShooter();
            DeactivateGlider();
            DeactivatePogoStick();
            DeactivateGravityBoots();

            if (sidekick != null)
            {
                sidekick.useAsSidearm = false;
            }
        }

        /// <summary>
        /// The shooter uses the pickup's duration as given. Cancelling the pending deactivation
        /// first means a repeat pickup restarts the timer instead of ending early.
        /// </summary>
        void OnActivatedShooter(ShooterPickup pickup)
        {
            if (shooter != null)
            {
                if (!shooter.gameObject.activeSelf)
                {
                    shooter.gameObject.SetActive(true);
                }

                this.CancelInvoke("DeactivateShooter");
                this.Invoke("DeactivateShooter", pickup.duration);

                if (sidekick != null)
                {
                    sidekick.useAsSidearm = true;
                }
            }
        }

        /// <summary>
        /// Also makes the body non-kinematic again and returns sidearm duty from the sidekick.
        /// </summary>
        void DeactivateShooter()
        {
            if (shooter != null && shooter.gameObject.activeSelf)
            {
                Expand();
                shooter.gameObject.SetActive(false);
                cachedRigidbody.isKinematic = false;
                EventManager.TriggerDeactivatedShooter();

                if (sidekick != null)
                {
                    sidekick.useAsSidearm = false;
                }
            }
        }

        /// <summary>
        /// The jump must come before activation: TryJump refuses outside running mode, and an
        /// active jetpack leaves it. Time stacks: with 2 s left and a 5 s pickup, jetpackTimeleft
        /// becomes 7 and deactivation is rescheduled for 7 s.
        /// </summary>
        void OnActivatedJetpack(JetpackPickup pickup)
        {
            if (jetpack != null)
            {
                if (GameManager.Singleton != null)
                {
                    GameManager.Singleton.ShowMechanicTutorial("HowToJetpackMenu", true, 0f);
                }

                if (!jetpack.gameObject.activeSelf)
                {
                    TryJump(1.5f * jumpForce);
                    jetpack.gameObject.SetActive(true);
                }

                Stretchy();
                jetpackTimeleft += pickup.duration;
                runForward = true;
                PlayAnimation(jetpackHash, 0.25f);
                this.CancelInvoke("DeactivateJetpack");
                this.Invoke("DeactivateJetpack", jetpackTimeleft);

                if (sidekick != null)
                {
                    sidekick.useAsSidearm = true;
                }
            }
        }

        float jetpackTimeleft = 0f;

        /// <summary>
        /// Zeroes the time first, so the countdown also reads zero when nothing was active.
        /// Stopping thrust keeps the jetpack from firing on its next activation.
        /// </summary>
        void DeactivateJetpack()
        {
            jetpackTimeleft = 0f;

            if (jetpack != null && jetpack.gameObject.activeSelf)
            {
                Expand();
                jetpack.gameObject.SetActive(false);
                jetpack.Thrust(false);
                EventManager.TriggerDeactivatedJetpack();

                if (sidekick != null)
                {
                    sidekick.useAsSidearm = false;
                }
            }
        }

        /// <summary>
        /// Thrust runs only while the jetpack is active and the player is alive; ReleaseJetpack
        /// stops it.
        /// </summary>
        public void TryJetpack()
        {
            if (isDead) { return; }

            if (IsJetpackActive)
            {
                PlayAnimation(jetpackHash, 0.25f);
                jetpack.Thrust(true);
            }
        }

        public void ReleaseJetpack()
        {
            if (isDead) { return; }

            if (IsJetpackActive)
            {
                jetpack.Thrust(false);
            }
        }

        /// <summary>
        /// No launch jump is made here. Gravity is turned off, which also stops MovementUpdate from
        /// steering velocity, and the model is flipped upside down. Time stacks as with the
        /// jetpack.
        /// </summary>
        void OnActivatedGravityBoots(GravityBootsPickup pickup)
        {
            if (gravityBoots != null)
            {
                if (GameManager.Singleton != null)
                {
                    GameManager.Singleton.ShowMechanicTutorial("HowToGravityBootsMenu", true, 0f);
                }

                if (!gravityBoots.gameObject.activeSelf)
                {
                    gravityBoots.gameObject.SetActive(true);
                }

                cachedRigidbody.useGravity = false;
                gravityBootsTimeleft += pickup.duration;
                runForward = true;
                FlipInverted();
                this.CancelInvoke("DeactivateGravityBoots");
                this.Invoke("DeactivateGravityBoots", gravityBootsTimeleft);
            }
        }

        float gravityBootsTimeleft = 0f;

        /// <summary>
        /// Restores gravity and turns the model upright before hiding the boots.
        /// </summary>
        void DeactivateGravityBoots()
        {
            gravityBootsTimeleft = 0f;

            if (gravityBoots != null && gravityBoots.gameObject.activeSelf)
            {
                FlipUpright();
                cachedRigidbody.useGravity = true;
                gravityBoots.gameObject.SetActive(false);
                EventManager.TriggerDeactivatedGravityBoots();
            }
        }

        /// <summary>
        /// Each call flips the boots' gravity and then matches the model's flip target to the new
        /// orientation.
        /// </summary>
        public void TryGravityBoots()
        {
            if (isDead) { return; }

            if (IsGravityBootsActive)
            {
                gravityBoots.FlipGravity();
                Expand();

                if (gravityBoots.IsInverted)
                {
                    FlipInverted();
                }
                else
                {
                    FlipUpright();
                }
            }
        }

        /// <summary>
        /// Same pattern as the jetpack: a launch jump only on first activation, stacking time, and
        /// the sidekick switched to sidearm.
        /// </summary>
        void OnActivatedGlider(GliderPickup pickup)
        {
            if (glider != null)
            {
                if (GameManager.Singleton != null)
                {
                    GameManager.Singleton.ShowMechanicTutorial("HowToGliderMenu", true, 0f);
                }

                if (!glider.gameObject.activeSelf)
                {
                    TryJump(1.5f * jumpForce);
                    glider.gameObject.SetActive(true);
                }

                Stretchy();
                gliderTimeleft += pickup.duration;
                runForward = true;
                PlayAnimation(antiGravityEnabledHash, 0.25f);
                this.CancelInvoke("DeactivateGlider");
                this.Invoke("DeactivateGlider", gliderTimeleft);

                if (sidekick != null)
                {
                    sidekick.useAsSidearm = true;
                }
            }
        }

        float gliderTimeleft = 0f;

        /// <summary>
        /// Ends any dive before hiding the glider.
        /// </summary>
        void DeactivateGlider()
        {
            gliderTimeleft = 0f;

            if (glider != null && glider.gameObject.activeSelf)
            {
                Expand();
                glider.gameObject.SetActive(false);
                glider.Dive(false);
                EventManager.TriggerDeactivatedGlider();

                if (sidekick != null)
                {
                    sidekick.useAsSidearm = false;
                }
            }
        }

        /// <summary>
        /// Dive and the thrust animation while held; ReleaseGlider returns to gliding.
        /// </summary>
        public void TryGlider()
        {
            if (isDead) { return; }

            if (IsGliderActive)
            {
                PlayAnimation(antiGravityThrustHash, 0.25f);
                glider.Dive(true);
            }
        }

        public void ReleaseGlider()
        {
            if (isDead) { return; }

            if (IsGliderActive)
            {
                PlayAnimation(antiGravityEnabledHash, 0.25f);
                glider.Dive(false);
            }
        }

        /// <summary>
        /// Same stacking pattern as the jetpack, without a tutorial, scale tween or sidekick
        /// change.
        /// </summary>
        void OnActivatedPogoStick(PogoStickPickup pickup)
        {
            if (pogoStick != null)
            {
                if (!pogoStick.gameObject.activeSelf)
                {
                    TryJump(1.5f * jumpForce);
                    pogoStick.gameObject.SetActive(true);
                }

                pogoStickTimeleft += pickup.duration;
                runForward = true;
                PlayAnimation(pogoEnabledHash, 0.25f);
                this.CancelInvoke("DeactivatePogoStick");
                this.Invoke("DeactivatePogoStick", pogoStickTimeleft);
            }
        }

        /// <summary>
        /// Works only while airborne with no air jump available, and only if BallSmash is enabled.
        /// It smashes down without switching to the ball-smash animation, keeping the pogo pose.
        /// </summary>
        public void TryPogoStick()
        {
            if (isDead) { return; }
            if ((enabledActions & Action.BallSmash) == 0) { return; }
            if (!IsPogoStickActive) { return; }

            if (!IsGrounded && !IsAirJump)
            {
                PlayAnimation(pogoEnabledHash, 0.25f);
                BallSmash(smashForce, false);
            }
        }

        float pogoStickTimeleft = 0f;

        void DeactivatePogoStick()
        {
            pogoStickTimeleft = 0f;

            if (pogoStick != null && pogoStick.gameObject.activeSelf)
            {
                pogoStick.gameObject.SetActive(false);
                EventManager.TriggerDeactivatedPogoStick();
            }
        }

        /// <summary>
        /// The ray starts one unit above the body and looks three units down. If it meets a
        /// WaterVolume there, the player is near the surface and jumps out with the boots-scaled
        /// jump force. Otherwise a swim stroke pushes up by swimForce.
        /// </summary>
        public void TrySwim()
        {
            if (isDead) { return; }

            if (IsSwimming)
            {
                RaycastHit hitInfo;

                if (Physics.Raycast(body.position + Vector3.up, Vector3.down, out hitInfo, 3f) &&
                    hitInfo.collider.gameObject.GetComponent<WaterVolume>() != null)
                {
                    //Jump above water
                    Jump(bootsMultiplier * jumpForce);
                }
                else
                {
                    Swim(swimForce);
                }
            }
        }

        public void TryTurn()
        {
            if (currentVehicle != null)
            {
                currentVehicle.Turn();
            }
        }

        /// <summary>
        /// Manual firing applies only to cannons that do not fire by themselves.
        /// </summary>
        public void TryCannonFire()
        {
            if (cannon != null && !cannon.autoFire)
            {
                cannon.Fire();
            }
        }

        /// <summary>
        /// The parameter has the same name as the field, so this.cannon is needed to compare
        /// against the one the player is in. The exit counts as a finished jump.
        /// </summary>
        void OnExitedCannon(Cannon cannon)
        {
            if (cannon == this.cannon)
            {
                Stretchy();
                jumped = false;
                releasedJump = true;
                this.cannon = null;
                EventManager.TriggerShake(0.1f, 0.005f);
            }
        }

        /// <summary>
        /// Detaching from a balloon, climb path or rope all jump with the plain jumpForce (no boots
        /// multiplier) and resume forward running.
        /// </summary>
        public void TryDetachBalloon()
        {
            if (isDead) { return; }

            if (IsBallooning)
            {
                balloon.Detach();
                Jump(jumpForce);
                jumped = true;
                releasedJump = true;
                runForward = true;
            }
        }

        public void TryDetachClimbPath()
        {
            if (isDead) { return; }

            if (IsClimbing)
            {
                if (ziplineClip != null)
                {
                    MasterAudio.PlaySound3DFollowTransformAndForget(ziplineClip.name, cachedTransform);
                }

                climbPath.Detach();
                Jump(jumpForce);
                jumped = true;
                releasedJump = true;
                runForward = true;
            }
        }

        public void TryDetachRope()
        {
            if (isDead) { return; }

            if (IsSwinging)
            {
                rope.Detach();
                Jump(jumpForce);
                jumped = true;
                releasedJump = true;
                runForward = true;
            }
        }

        /// <summary>
        /// A zero or negative magnitude uses the boots-scaled jump force. For example, with Boots
        /// active it is 1.15 × 2 = 2.3. An available air jump is activated and consumed, so each
        /// AirJump volume gives one jump per entry.
        /// </summary>
        public void TryJump(float magnitude = 0f)
        {
            if (isDead) { return; }
            if ((enabledActions & Action.Jump) == 0) { return; }
            if (!IsRunningMode) { return; }

            if (IsGrounded || IsAirJump)
            {
                if (IsAirJump)
                {
                    airJump.Activate();
                    airJump = null;
                }

                jumped = true;
                releasedJump = false;
                Jump(magnitude <= 0f ? bootsMultiplier * jumpForce : magnitude);
                EventManager.TriggerJumped();
            }
        }

        /// <summary>
        /// Tries the dash first and the ball smash only when the dash is refused.
        /// </summary>
        public void TryAttack()
        {
            if (isDead) { return; }
            if (!IsRunningMode) { return; }

            if (!TryDash())
            { TryBallSmash(smashForce); }
        }

        /// <summary>
        /// Returns true whenever the player is grounded, even if DashAttack then declines. While
        /// grounded, TryAttack therefore never falls through to a ball smash.
        /// </summary>
        public bool TryDash()
        {
            if (isDead) { return false; }
            if ((enabledActions & Action.Dash) == 0) { return false; }
            if (!IsRunningMode) { return false; }

            if (IsGrounded)
            {
                DashAttack();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Refused during the cinematic game state. Allowed only when airborne without an air jump,
        /// so an air jump is not used up by a smash.
        /// </summary>
        public bool TryBallSmash(float magnitude = 0f)
        {
            if (isDead) { return false; }

            if ((enabledActions & Action.BallSmash) == 0)
            { return false; }

            if (!IsRunningMode) { return false; }

            if (GameManager.Singleton != null && GameManager.Singleton.State == GameManager.GameState.Cinematic)
            { return false; }

            if (!IsGrounded && !IsAirJump)
            {
                BallSmash(magnitude <= 0f ? smashForce : magnitude, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Toggles every child renderer. Portals use it to hide the player in transit.
        /// </summary>
        public void ShowPlayer(bool show)
        {
            Renderer[] renderers = this.GetComponentsInChildren<Renderer>();

            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].enabled = show;
            }
        }

        bool IsAttack { get { return IsAirAttack || IsGroundAttack; } }
        bool IsFalling { get { return IsAnimationState(fallingStateHash); } }
        /// <summary>
        /// A new dash is allowed only once the previous one has decayed below a speed of about 0.71
        /// (squared 0.5).
        /// </summary>
        bool CanGroundAttack { get { return IsGrounded && dashMovement.sqrMagnitude < 0.5f; } }
        public bool IsGrounded { get { return isGrounded; } }
        public bool IsClimbing { get { return climbPath != null; } }
        public bool IsBallooning { get { return balloon != null; } }
        public bool IsAirJump { get { return airJump != null; } }
        public bool IsSwinging { get { return rope != null; } }
        public bool IsCannon { get { return cannon != null; } }
        public bool IsVehicle { get { return currentVehicle != null; } }
        public bool IsSwimming { get { return water != null; } }
        public bool IsJetpackActive { get { return jetpack != null && jetpack.gameObject.activeSelf; } }
        public bool IsShooterActive { get { return shooter != null && shooter.gameObject.activeSelf; } }
        public bool IsGliderActive { get { return glider != null && glider.gameObject.activeSelf; } }
        public bool IsPogoStickActive { get { return pogoStick != null && pogoStick.gameObject.activeSelf; } }
        public bool IsGravityBootsActive { get { return gravityBoots != null && gravityBoots.gameObject.activeSelf; } }
        /// <summary>
        /// True only when no attachment, pickup, water, cannon or vehicle is active. Normal
        /// jumping, dashing, smashing and air movement require it.
        /// </summary>
        public bool IsRunningMode
        {
            get
            {
                return !IsClimbing && !IsSwinging && !IsBallooning && !IsSwimming && 
                    !IsJetpackActive && !IsGliderActive && !IsGravityBootsActive && !IsShooterActive &&
                    !IsPogoStickActive && !IsCannon && !IsVehicle;
            }
        }

        /// <summary>
        /// Checks only the current state of layer 0, which is why the state hashes carry the "Base
        /// Layer." prefix.
        /// </summary>
        bool IsAnimationState(int nameHash)
        {
            var stateInfo = anim.GetCurrentAnimatorStateInfo(0);
            return stateInfo.nameHash == nameHash;
        }

        public bool IsAirAttack { get { return IsBallSmash; } }
        /// <summary>
        /// Needs a dash speed above 1 while grounded. This is a stricter threshold than the one
        /// CanGroundAttack uses to allow a new dash.
        /// </summary>
        public bool IsGroundAttack { get { return dashMovement.sqrMagnitude > 1f && IsGrounded; } }
        public bool IsBallSmash { get { return IsAnimationState(ballSmashStateHash); } }
        public bool IsSliding { get { return IsAnimationState(slidingStateHash); } }
        public bool IsInverted { get { return IsGravityBootsActive && gravityBoots.IsInverted; } }
        /// <summary>
        /// Derived only from the facing angle, so the answer is exactly left or right along X.
        /// </summary>
        public Vector3 FacingDirection { get { return currentFacingRotation < 180f ? Vector3.right : Vector3.left; } }

        /// <summary>
        /// Adds a burst along world X to dashMovement. For example, with Boots active, 1.15 × 30 =
        /// 34.5. A kinematic body, such as during portal travel, is ignored.
        /// </summary>
        void DashAttack()
        {
            if (cachedRigidbody.isKinematic) { return; }

            if (CanGroundAttack)
            {
                if (dashClip != null)
                {
                    MasterAudio.PlaySound3DFollowTransformAndForget(dashClip.name, cachedTransform);
                }

                dashMovement += bootsMultiplier * dashForce * Vector3.right;
                PlayAnimation(speedRunHash, 0.25f);
                EventManager.TriggerDashStarted();
            }
        }

        /// <summary>
        /// Adds to the current velocity rather than replacing it. For example, rising at 5 with
        /// force 30 and no boots gives -25. The 0.25 s cooldown prevents stacking, and
        /// lastBallSmash restarts only when a smash fires.
        /// </summary>
        void BallSmash(float force, bool playAnimation = true)
        {
            if (cachedRigidbody.isKinematic) { return; }

            if (lastBallSmash > 0.25f)
            {
                if (smashStartClip != null)
                {
                    MasterAudio.PlaySound3DFollowTransformAndForget(smashStartClip.name, cachedTransform);
                }

                StretchVertical();
                cachedRigidbody.velocity += bootsMultiplier * force * Vector3.down;

                if (playAnimation)
                { PlayAnimation(ballSmashHash, 0f); }

                if (ballSmashEffect != null)
                {
                    ballSmashEffect.gameObject.SetActive(true);
                }

                EventManager.TriggerBallSmashStarted();
                lastBallSmash = 0f;
            }
        }

        /// <summary>
        /// Jump and Swim share one pattern: a kinematic check, a 0.25 s cooldown, a sound, the
        /// expand tween, and a Bounce that sets vertical speed.
        /// </summary>
        void Jump(float magnitude)
        {
            if (cachedRigidbody.isKinematic) { return; }

            if (lastJump > 0.25f)
            {
                if (jumpClip != null)
                {
                    MasterAudio.PlaySound3DFollowTransformAndForget(jumpClip.name, cachedTransform);
                }

                Expand();
                Bounce(magnitude);
                PlayAnimation(jumpHash);
                lastJump = 0f;
            }
        }

        void Swim(float magnitude)
        {
            if (cachedRigidbody.isKinematic) { return; }

            if (lastSwim > 0.25f)
            {
                if (swimClip != null)
                {
                    MasterAudio.PlaySound3DFollowTransformAndForget(swimClip.name, cachedTransform);
                }

                Expand();
                Bounce(magnitude);
                PlayAnimation(swimHash);
                lastSwim = 0f;
            }
        }

        /// <summary>
        /// Records only the button release. Gravity and fall speed are not changed here.
        /// </summary>
        public void ReleaseJump()
        {
            if (cachedRigidbody.isKinematic) { return; }

            if (jumped && !releasedJump)
            {
                releasedJump = true;
            }
        }

        protected override void Update()
        {
            base.Update();
            // The countdowns are clamped at zero. The Invoke calls, not these values, actually end
            // the pickups.
            powerupTimeleft = Mathf.Max(powerupTimeleft - Time.deltaTime, 0f);
            jetpackTimeleft = Mathf.Max(jetpackTimeleft - Time.deltaTime, 0f);
            gliderTimeleft = Mathf.Max(gliderTimeleft - Time.deltaTime, 0f);
            pogoStickTimeleft = Mathf.Max(pogoStickTimeleft - Time.deltaTime, 0f);
            gravityBootsTimeleft = Mathf.Max(gravityBootsTimeleft - Time.deltaTime, 0f);

            lastJump += Time.deltaTime;
            lastSwim += Time.deltaTime;
            lastBallSmash += Time.deltaTime;
            lastBounce += Time.deltaTime;

            UpdateSideCamAnchor();

                // Eases toward the flip target by a tenth of the remaining angle per 0.01 s. For
                // example, from 0 toward 180 with deltaTime 0.02, the first step is 0.2 × 180 = 36
                // degrees, then 28.8, and so on. The rotation is about X through the sphere
                // collider's centre.
                float speed = 10f * Time.deltaTime * Mathf.DeltaAngle(currentFlipRotation, targetFlipRotation);
                currentFlipRotation += speed;
                anim.transform.RotateAround(cachedTransform.position + sphereCollider.center, Vector3.right, speed);

            // While in a vehicle, cannon or on a climb path the old grounded value is kept.
            // Otherwise a ray is cast one unit behind the facing direction, upward when inverted.
            // It reaches 2.5 units, or 3 while sliding, and counts only hits on a Wall.
            if (!IsVehicle && !IsCannon && !IsClimbing)
            {
                Vector3 castDir = IsInverted ? Vector3.up : Vector3.down;
                RaycastHit hitInfo;
                Vector3 castPos = body.position - FacingDirection;
                float castDistance = IsSliding ? 3f : 2.5f;
                isGrounded = Physics.Raycast(castPos, castDir, out hitInfo, castDistance) && hitInfo.collider.gameObject.GetComponent<Wall>() != null;
                Debug.DrawRay(castPos, castDir, Color.red);
            }

            SetAnimationState("isGrounded", isGrounded);
        }

        void FixedUpdate()
        {
            // All velocity steering happens at the physics rate with the fixed step.
            MovementUpdate(Time.fixedDeltaTime);
        }

        void MovementUpdate(float dt)
        {
            // While stopped, even the rotation reset below is skipped.
            if (stopMoving) { return; }

            // Kinematic bodies and bodies with gravity off, such as during gravity boots, are left
            // to whatever else moves them.
            if (!cachedRigidbody.isKinematic && cachedRigidbody.useGravity)
            {
                if (curWall != null && !enteredLaunchPad && !IsPogoStickActive && !IsJetpackActive)
                {
                    // On a wall, velocity is replaced outright, including its vertical part. For
                    // example, player speed 1 × wall speed 8 along direction (1,0,0) gives
                    // (8,0,0). This is why Bounce and launches release the wall first.
                    currentGroundSpeed = movementSpeed * curWall.movementSpeed;
                    cachedRigidbody.velocity = curWall.direction * currentGroundSpeed;
                }
                else if (IsSwimming)
                {
                    SwimmingMovementUpdate(dt);
                }
                else if (IsRunningMode)
                {
                    JumpMovementUpdate(dt);
                }
            }

            // The root is forced upright every step so contacts can't tip it over. Facing and
            // flipping are done on the animator child instead.
            cachedTransform.rotation = Quaternion.identity;
        }

        /// <summary>
        /// Sets horizontal speed from the water's multiplier, swimSpeed and facing. Vertical speed
        /// is kept and depth motion is removed.
        /// </summary>
        void SwimmingMovementUpdate(float dt)
        {
            Vector3 vel = cachedRigidbody.velocity;
            cachedRigidbody.velocity = new Vector3(currentWaterSpeed * swimSpeed * FacingDirection.x, vel.y, 0f);
        }

        /// <summary>
        /// Off a wall, depth motion is removed and falls get extra pull: fallingForce × dt, so 15 ×
        /// 0.02 = 0.3 per step. With runForward and a known last wall, horizontal speed is raised
        /// to ground speed if slower, keeping vertical speed. Faster motion, such as from a launch,
        /// is left alone.
        /// </summary>
        void JumpMovementUpdate(float dt)
        {
            if (curWall == null)
            {
                cachedRigidbody.velocity -= new Vector3(0f, 0f, cachedRigidbody.velocity.z);

                if (cachedRigidbody.velocity.y < 0f)
                {
                    cachedRigidbody.velocity += Vector3.up * (-fallingForce * dt);
                }

                if (runForward && lastWall != null)
                {
                    float curX = cachedRigidbody.velocity.x;
                    Vector3 targetVel = FacingDirection * currentGroundSpeed;

                    if (Mathf.Abs(curX) < Mathf.Abs(targetVel.x))
                    {
                        cachedRigidbody.velocity = targetVel + Vector3.up * cachedRigidbody.velocity.y;
                    }
                }
            }

            // The dash decays by 5 × fixedDeltaTime per step, which is 10% at 0.02. So 30 becomes
            // 27, then 24.3, and so on, and the remainder is added to velocity each step.
            dashMovement = Vector3.Lerp(dashMovement, Vector3.zero, 5f * Time.fixedDeltaTime);
            cachedRigidbody.velocity += dashMovement;
        }

        /// <summary>
        /// The else-if chain means only the first matching component type on the trigger is
        /// handled. The GameEnt attack and the hiding of the ball-smash effect below run for every
        /// trigger.
        /// </summary>
        protected override void OnTriggerEnter(Collider collider)
        {
            if (collider.gameObject.GetComponent<ActionCommand>() != null)
            {
                ActionCommand command = collider.gameObject.GetComponent<ActionCommand>();

                // Commands aimed at "player", matched without regard to case, are dispatched by
                // the trigger object's own name, lower-cased: "jump" or "ballsmash".
                if (command.targetName.ToLower().CompareTo("player") == 0)
                {
                    string commandName = command.name.ToLower();

                    if (commandName.CompareTo("jump") == 0)
                    {
                        TryJump();
                    }
                    else if (commandName.CompareTo("ballsmash") == 0)
                    {
                        TryBallSmash();
                    }
                }
            }
            else if (collider.gameObject.GetComponent<ClimbPathTrigger>() != null)
            {
                // Active jetpack, glider or pogo stick keeps the player from grabbing paths,
                // balloons and ropes.
                if (!IsJetpackActive &&
                    !IsGliderActive &&
                    !IsPogoStickActive)
                {
                    cachedRigidbody.useGravity = true;

                    ClimbPathTrigger climbTrigger = collider.gameObject.GetComponent<ClimbPathTrigger>();
                    ClimbPath path = climbTrigger.path;

                    if (path != null)
                    {
                        if (ziplineClip != null)
                        {
                            MasterAudio.PlaySound3DFollowTransformAndForget(ziplineClip.name, cachedTransform);
                        }

                        RestoreScale();
                        climbPath = path;
                        path.Attach(cachedTransform);
                        PlayAnimation(ziplineHash, 0.25f);
                        EventManager.TriggerDashStarted();
                    }
                }
            }
            else if (collider.gameObject.GetComponent<AirJump>() != null)
            {
                // Stored only; TryJump consumes it.
                airJump = collider.gameObject.GetComponent<AirJump>();
            }
            else if (collider.gameObject.GetComponent<Balloon>() != null)
            {
                if (!IsJetpackActive &&
                    !IsGliderActive &&
                    !IsPogoStickActive)
                {
                    RestoreScale();
                    balloon = collider.gameObject.GetComponent<Balloon>();
                    balloon.Attach(cachedTransform);
                    PlayAnimation(swingHash, 0.25f);
                    EventManager.TriggerDashStarted();
                }
            }
            else if (collider.gameObject.GetComponent<Rope>() != null)
            {
                // Gravity is turned back on even when the grab is refused.
                cachedRigidbody.useGravity = true;

                if (!IsJetpackActive &&
                    !IsGliderActive &&
                    !IsPogoStickActive)
                {
                    RestoreScale();
                    Rope r = collider.gameObject.GetComponent<Rope>();
                    r.Attach(cachedTransform);
                    runForward = true;

                    // The rope is attached either way, but only a rope with cargo is recorded.
                    // IsSwinging and TryDetachRope therefore only apply to that case.
                    if (r.HasCargo)
                    {
                        if (ropeClip != null)
                        {
                            MasterAudio.PlaySound3DFollowTransformAndForget(ropeClip.name, cachedTransform);
                        }

                        PlayAnimation(swingHash, 0.25f);
                        rope = r;
                    }
                }
            }
            else if (collider.gameObject.GetComponent<Cannon>() != null)
            {
                if (GameManager.Singleton != null)
                {
                    GameManager.Singleton.ShowMechanicTutorial("HowToCannonMenu", true, 0f);
                }

                // Entering a cannon clears pickups, leaves any balloon and the wall, and stops
                // forward running so the cannon owns the player's motion.
                DeactivatePickups();
                TryDetachBalloon();
                ReleaseWall();
                runForward = false;
                cannon = collider.gameObject.GetComponent<Cannon>();
                cannon.Attach(this);
            }
            else if (collider.gameObject.GetComponent<Bounce>() != null)
            {
                runForward = false;
                enteredLaunchPad = true;
            }
            else if (collider.gameObject.GetComponent<LauncherPad>() != null)
            {
                cachedRigidbody.useGravity = true;
                LauncherPad pad = collider.gameObject.GetComponent<LauncherPad>();

                // A lethal pad still launches the player but doesn't set enteredLaunchPad.
                if (!pad.deathOnImpact)
                {
                    enteredLaunchPad = true;
                }

                LaunchPad(pad);
            }
            else if (collider.gameObject.GetComponent<WaterVolume>() != null)
            {
                if (GameManager.Singleton != null)
                {
                    GameManager.Singleton.ShowMechanicTutorial("HowToSwimMenu", true, 0.5f);
                }

                cachedRigidbody.useGravity = true;
                water = collider.gameObject.GetComponent<WaterVolume>();
                // Swimming deactivates all pickups and switches the sidekick to sidearm until the
                // player leaves this same volume.
                currentWaterSpeed = water.playerSpeedMultiplier;
                runForward = true;
                PlayAnimation(swimLandedHash, 0.25f);
                DeactivatePickups();
                EventManager.TriggerEnteredWater(water);

                if (sidekick != null)
                {
                    sidekick.useAsSidearm = true;
                }
            }
            else if (collider.gameObject.GetComponent<Portal>() != null)
            {
                Portal portal = collider.gameObject.GetComponent<Portal>();

                Transform exit = portal.exit;

                if (exit != null)
                {
                    ReleaseWall();
                    EventManager.TriggerEnteredPortal(portal);
                    FaceDirection(portal.exitDirection);
                    // Speed carries across the portal, re-aimed along the exit's axes. For
                    // example, velocity (-8, 12) with ySpeedMax 5 leaves as 8 along exit.right
                    // plus 5 along exit.up. Facing is set from the exit direction first.
                    float curX = Mathf.Abs(cachedRigidbody.velocity.x);
                    float curY = Mathf.Abs(cachedRigidbody.velocity.y);
                    portalExitVelocity = (exit.right * curX) + (exit.up * Mathf.Min(curY, portal.ySpeedMax));
                    // The player becomes intangible, kinematic and invisible while a one-second
                    // ease-out tween moves it to the exit. ExitPortal waits 1.1 s, just past the
                    // tween, before restoring physics.
                    base.collider.enabled = false;
                    cachedRigidbody.isKinematic = true;
                    ShowPlayer(false);

                    if (portal.entrySound != null)
                    {
                        MasterAudio.PlaySound(portal.entrySound.name);
                    }
                    
                    TweenScale portalTween = portal.GetComponent<TweenScale>();
                    
                    if (portalTween != null)
                    {
                        portalTween.ResetToBeginning();
                        portalTween.PlayForward();
                    }

                    TweenPosition tweener = TweenPosition.Begin(gameObject, 1f, exit.position);
                    tweener.method = UITweener.Method.EaseOut;
                    StartCoroutine(ExitPortal(portal));
                }
            }
            else if (collider.gameObject.GetComponent<CameraSwitch>() != null)
            {
                // Forwards the switch's camera type and distance to listeners.
                CameraSwitch switcher = collider.gameObject.GetComponent<CameraSwitch>();
                EventManager.TriggerSwitchCamera(switcher.type, switcher.distance);
            }
            else if (collider.gameObject.GetComponent<Vehicle>() != null)
            {
                Vehicle vehicle = collider.gameObject.GetComponent<Vehicle>();    
                EnterVehicle(vehicle);
            }
            
            // Any GameEnt trigger is attacked. AttackEnt itself skips walls and entities that
            // can't be attacked.
            GameEnt ent = collider.gameObject.GetComponent<GameEnt>();

            if (ent != null)
            {
                AttackEnt(ent);
            }

            if (ballSmashEffect != null)
            {
                ballSmashEffect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Crossing out of a LevelBoundary kills the player without the death effect and spawns the
        /// fall prefab where it left.
        /// </summary>
        void OnTriggerExit(Collider collider)
        {
            if (collider.gameObject.GetComponent<LevelBoundary>() != null)
            {
                OnDeath(null, false, false);

                if (fallPrefab != null)
                {
                    Instantiate(fallPrefab, cachedTransform.position, cachedTransform.rotation);
                }
            }
            else if (collider.gameObject.GetComponent<AirJump>() != null)
            {
                airJump = null;
            }
            else if (collider.gameObject.GetComponent<Bounce>() != null)
            {
                enteredLaunchPad = false;
            }
            else if (collider.gameObject.GetComponent<LauncherPad>() != null)
            {
                enteredLaunchPad = false;
            }
            else if (collider.gameObject.GetComponent<WaterVolume>() != null)
            {
                WaterVolume w = collider.gameObject.GetComponent<WaterVolume>();

                // Exiting a different volume than the current one, for example when overlapping
                // two, is ignored.
                if (water == w)
                {
                    water = null;
                    EventManager.TriggerExitedWater(w);

                    if (sidekick != null)
                    {
                        sidekick.useAsSidearm = false;
                    }
                }
            }
        }

        /// <summary>
        /// Plays the exit sound and tween, then restores the physics state that portal entry
        /// switched off, applying the stored exit velocity.
        /// </summary>
        IEnumerator ExitPortal(Portal p)
        {
            yield return new WaitForSeconds(1.1f);

            if (p.exitSound != null)
            {
                MasterAudio.PlaySound(p.exitSound.name);
            }

            TweenScale exitTween = p.exit.GetComponent<TweenScale>();

            if (exitTween != null)
            {
                exitTween.ResetToBeginning();
                exitTween.PlayForward();
            }

            cachedRigidbody.isKinematic = false;
            cachedRigidbody.velocity = portalExitVelocity;
            collider.enabled = true;
            ShowPlayer(true);
        }

        /// <summary>
        /// Any wall contact makes the body dynamic again, with gravity on unless gravity boots are
        /// active.
        /// </summary>
        protected override void OnCollisionEnter(Collision col)
        {
            base.OnCollisionEnter(col);

            if (col.gameObject.GetComponent<Wall>() != null)
            {
                cachedRigidbody.isKinematic = false;
                cachedRigidbody.useGravity = !IsGravityBootsActive;
                bool landed = true;
                bool hitHorizontal = false;

                for (int i = 0; i < col.contacts.Length; i++)
                {
                    ContactPoint contact = col.contacts[i];

                    // With normal gravity, a contact normal pointing down means the wall is
                    // overhead. Inverted, the test flips sign. A single such contact cancels the
                    // landing.
                    if ((IsInverted ? -1f : 1f) * contact.normal.y < 0f)
                    {
                        landed = false;
                    }

                    // A normal that is more horizontal than vertical, for example (0.9, 0.3), is a
                    // side hit.
                    if (Mathf.Abs(contact.normal.x) > Mathf.Abs(contact.normal.y))
                    {
                        hitHorizontal = true;
                    }
                }

                // A side hit wins over landing. Horizontal speed becomes half the relative X
                // speed, with a camera shake, and forward running stops so JumpMovementUpdate
                // doesn't drive back into the wall.
                if (hitHorizontal)
                {
                    cachedRigidbody.velocity = new Vector3(0.5f * col.relativeVelocity.x, cachedRigidbody.velocity.y, cachedRigidbody.velocity.z);
                    EventManager.TriggerShake(0.1f, 0.01f);
                    runForward = false;
                }
                else if (landed)
                {
                    enteredLaunchPad = false;                    
                    curWall = col.gameObject.GetComponent<Wall>();
                    lastWall = curWall;

                    // Slippery walls slide only in running mode. A pogo stick plays its landing.
                    // Everything else runs.
                    if (curWall.slippery && IsRunningMode)
                    {
                        PlayAnimation(slidingHash, 0.25f);
                    }
                    else if (IsPogoStickActive)
                    {
                        PlayAnimation(pogoLandHash, 0.25f);
                    }
                    else
                    {
                        PlayAnimation(runHash, 0.25f);
                    }
                    
                    // Turns the model to the wall's direction and tells listeners whether the
                    // player will run on it.
                    FaceDirection(curWall.direction);
                    EventManager.TriggerNewWall(curWall, IsRunningMode || IsPogoStickActive);
                    Landed(col.relativeVelocity);
                }
            }

            // Runs for walls too, but AttackEnt ignores them. Only entities that don't damage the
            // player on this collision are attacked.
            GameEnt ent = col.gameObject.GetComponent<GameEnt>();

            if (ent != null && !ent.DamagesEnt(col, false))
            {
                AttackEnt(ent);
            }
        }

        void OnCollectable(Collectable c)
        {
            if (LevelManager.Singleton != null)
            {
                int lvlNum = LevelManager.Singleton.CurrentLevelIndex;
                // The menu name carries the level index plus one after "0". For example, index 0
                // gives "HowToKeysMenu01".
                string menuName = string.Format("HowToKeysMenu0{0}", lvlNum + 1);

                if (GameManager.Singleton != null)
                {
                    GameManager.Singleton.ShowMechanicTutorial(menuName, false, 0f);
                }
            }
        }

        void OnWallVanished(Wall wall)
        {
            if (wall == curWall)
            {
                ReleaseWall();
            }
        }

        /// <summary>
        /// Replaces velocity with the pad's force rotated by the pad, after clearing any dash. A
        /// mostly upward force such as (5, 20, 0) plays the springy tween; otherwise stretchy. The
        /// wall is released and forward running stopped, so neither the wall branch nor
        /// JumpMovementUpdate overrides the launch.
        /// </summary>
        void LaunchPad(LauncherPad pad)
        {
            if (dashClip != null)
            {
                MasterAudio.PlaySound3DFollowTransformAndForget(dashClip.name, cachedTransform);
            }

            dashMovement = Vector3.zero;
            cachedRigidbody.velocity = pad.cachedTransform.rotation * pad.force;

            if (pad.force.y > pad.force.x)
            {
                Springy();
            }
            else
            {
                Stretchy();
            }

            runForward = false;
            PlayAnimation(jumpHash, 0.25f);
            EventManager.TriggerDashStarted();
            EventManager.TriggerLaunchPad(pad);
            ReleaseWall();
        }

        /// <summary>
        /// Walls and entities with canAttack false are ignored. Any running ball smash ends on
        /// impact. The target takes one damage.
        /// </summary>
        void AttackEnt(GameEnt ent)
        {
            if (isDead) { return; }

            if (ent.GetComponent<Wall>() == null && ent.canAttack)
            {
                if (IsBallSmash)
                {
                    EventManager.TriggerBallSmashEnded();

                    if (ballSmashEffect != null)
                    {
                        ballSmashEffect.gameObject.SetActive(false);
                    }
                }

                releasedJump = true;
                EventManager.TriggerShake(0.1f, 0.01f);
                ent.TakeDamage(1, this);

                // Unless the target lets the player break through, horizontal speed is reset to
                // ground speed in the facing direction, depth motion is removed and forward
                // running resumes.
                if (!ent.breakthrough)
                {
                    PlayAnimation(impactAttackHash, 0.25f);
                    cachedRigidbody.useGravity = true;
                    Vector3 curVel = cachedRigidbody.velocity;
                    cachedRigidbody.velocity = new Vector3(currentGroundSpeed * FacingDirection.x, curVel.y, 0f);
                    runForward = true;
                    Vector3 entToPlayer = cachedTransform.position - ent.cachedTransform.position;

                    // A player more than half a unit below the target was hitting from underneath
                    // and is pushed down at half jump force, at most once per 0.025 s. Otherwise
                    // the player bounces up at full jump force and a bounce event is raised.
                    if (entToPlayer.y < -0.5f)
                    {
                        if (lastBounce > 0.025f)
                        {
                            Shrink();
                            Bounce(-jumpForce * 0.5f);
                        }
                    }
                    else
                    {
                        Expand();
                        Bounce(jumpForce);
                        EventManager.TriggerBounce(ent.cachedTransform, IsRunningMode);
                    }
                }
            }
        }

        /// <summary>
        /// The sound and effect depend on how the player arrived. A pogo stick passes the impact to
        /// the stick. A ball smash plays its sound and spawns a pooled explosion that despawns
        /// after 2 s. A jump or fall plays the land sound.
        /// </summary>
        void Landed(Vector3 relativeVelocity)
        {
            if (ballSmashEffect != null)
            {
                ballSmashEffect.gameObject.SetActive(false);
            }

            if (IsPogoStickActive)
            {
                pogoStick.Bounce(relativeVelocity);
                EventManager.TriggerShake(0.075f, 0.01f);
            }
            else if (IsBallSmash)
            {
                if (smashClip != null)
                {
                    MasterAudio.PlaySound3DFollowTransformAndForget(smashClip.name, cachedTransform);
                }
                
                EventManager.TriggerBallSmashEnded();

                if (ballSmashExplosion != null)
                {
                    Transform explosion = PoolManager.Pools["effects"].Spawn(ballSmashExplosion, cachedTransform.position, cachedTransform.rotation);
                    PoolManager.Pools["effects"].Despawn(explosion, 2f);
                }
            }
            else if (jumped || IsFalling)
            {
                if (landClip != null)
                {
                    MasterAudio.PlaySound3DFollowTransformAndForget(landClip.name, cachedTransform);
                }
            }

            // The landing shape uses the same ball-smash check. A vertical impact faster than 20
            // squashes the model; a softer one restores normal scale.
            if (IsBallSmash)
            {
                Pancake();
            }
            else if (Mathf.Abs(relativeVelocity.y) > 20f)
            {
                Shrink();
            }
            else
            {
                RestoreScale();
            }

            // Every landing ends the jump and resumes forward running.
            jumped = false;
            releasedJump = true;
            runForward = true;
        }

        void OnCollisionExit(Collision col)
        {
            // Only leaving the current wall releases it, so brushing another wall while on one
            // keeps the player attached.
            if (col.gameObject.GetComponent<Wall>() != null && curWall != null &&
                curWall.gameObject == col.gameObject)
            {
                ReleaseWall();
            }
        }

        //Take damage
        public override void TakeDamage(int damage, GameEnt attacker)
        {
            // Zero or negative damage and any damage while invincible are dropped before the base
            // class sees them.
            if (damage > 0 && !invincible)
            {
                base.TakeDamage(damage, attacker);
            }
        }

        protected override void OnDamage(int damage, GameEnt attacker)
        {
            base.OnDamage(damage, attacker);
            EventManager.TriggerPlayerHealthChanged(health, maxHealth);
        }

        /// <summary>
        /// Deactivates the body's GameObject and raises the final death event two seconds later.
        /// </summary>
        protected override void OnDeath(GameEnt attacker, bool showEffect, bool bonusMultiplier)
        {
            base.OnDeath(attacker, showEffect, bonusMultiplier);
            EventManager.TriggerPlayerKilled();
            cachedRigidbody.gameObject.SetActive(false);
            Invoke("NotifyDeath", 2f);
        }

        void NotifyDeath()
        {
            EventManager.TriggerPlayerDeath();
        }

        void ReleaseWall()
        {
            curWall = null;
        }

        /// <summary>
        /// Sets vertical speed outright and keeps horizontal speed. The wall is released, because
        /// MovementUpdate's wall branch would otherwise overwrite the new vertical speed on the
        /// next step.
        /// </summary>
        void Bounce(float force)
        {
            lastBounce = 0f;

            cachedRigidbody.velocity = new Vector3(cachedRigidbody.velocity.x, force,
                cachedRigidbody.velocity.z);

            ReleaseWall();
        }

        /// <summary>
        /// Puts the player back to a fresh state at startPos. It restores the animator transforms
        /// recorded in Awake, sets global gravity, cancels pending pickup and boost timers,
        /// detaches any path, balloon or rope, drops other attachments, deactivates pickups, and
        /// turns off trail and boost effects. It also clears invincibility, boots, the current wall
        /// and the last wall.
        /// </summary>
        public void StartAt(Vector3 startPos)
        {
            cachedTransform.position = startPos;
            cachedTransform.rotation = Quaternion.identity;
            cachedRigidbody.gameObject.SetActive(true);
            cachedRigidbody.isKinematic = false;
            cachedRigidbody.velocity = Vector3.zero;

            animRoot.localRotation = startAnimRootRotation;
            anim.transform.localRotation = startAnimRotation;
            anim.transform.localPosition = startAnimPosition;
            isDead = false;
            jumped = false;
            releasedJump = true;
            body.rotation = Quaternion.identity;
            collider.enabled = true;
            Physics.gravity = gravityMagnitude * Vector3.up;
            enteredLaunchPad = false;
            runForward = true;
            airJump = null;
            currentFacingRotation = 0f;
            currentFlipRotation = 0f;
            targetFlipRotation = 0f;
            this.CancelInvoke("DeactivateGravityBoots");
            this.CancelInvoke("DeactivateJetpack");
            this.CancelInvoke("DeactivateShooter");
            this.CancelInvoke("DeactivateGlider");
            this.CancelInvoke("DeactivatePogoStick");
            this.CancelInvoke("BoostStarted");

            if (climbPath != null)
            {
                climbPath.Detach();
                climbPath = null;
            }

            if (balloon != null)
            {
                balloon.Detach();
                balloon = null;
            }

            if (rope != null)
            {
                rope.Detach();
                rope = null;
            }

            currentVehicle = null;
            cannon = null;
            water = null;
            DeactivatePickups();

            if (trail != null)
            {
                trail.ClearSystem(true);
            }

            if (boostReadyEffect != null)
            {
                boostReadyEffect.gameObject.SetActive(false);
            }

            if (magnet != null)
            {
                magnet.gameObject.SetActive(false);
            }

            if (magnetEffect != null)
            {
                magnetEffect.gameObject.SetActive(false);
            }

            bootsMultiplier = 1f;

            if (bootsEffect != null)
            {
                bootsEffect.gameObject.SetActive(false);
            }

            if (slowMotionEffect != null)
            {
                slowMotionEffect.gameObject.SetActive(false);
            }

            invincible = false;

            if (invincibleEffect != null)
            {
                invincibleEffect.gameObject.SetActive(false);
            }

            if (ballSmashEffect != null)
            {
                ballSmashEffect.gameObject.SetActive(false);
            }

            ReleaseWall();
            lastWall = null;
        }

        /// <summary>
        /// Launches the player forward and up at the start. With the defaults, that is 1 along X
        /// and 2 / 1.5 ≈ 1.33 upward.
        /// </summary>
        void OnGameStart()
        {
            rigidbody.useGravity = true;
            rigidbody.velocity = movementSpeed * Vector3.right + (jumpForce / 1.5f) * Vector3.up;
            PlayAnimation(spawnPlayerHash, 0.25f);
        }

        /// <summary>
        /// Example: disabling Jump from All takes 0xFFFF ^ 1 = 0xFFFE, and enabling it again ORs
        /// the bit back in. A request that matches the current state changes nothing.
        /// </summary>
        void OnEnablePlayerAction(Action action, bool enable)
        {
            if (enable && (enabledActions & action) == 0)
            {
                enabledActions |= action;
            }
            else if (!enable && (enabledActions & action) != 0)
            {
                enabledActions ^= action;
            }
        }

        /// <summary>
        /// The intro freezes the player. The fight start releases it, and the fight end freezes it
        /// again.
        /// </summary>
        void OnBossFightIntro(Boss boss)
        {
            cachedRigidbody.velocity = Vector3.zero;
            StopMoving();
        }

        void OnBossFightStarted(Boss boss)
        {
            ContinueMoving();
        }

        void OnBossFightEnded(Boss boss)
        {
            StopMoving();
        }

        void StopMoving()
        {
            stopMoving = true;
        }

        void ContinueMoving()
        {
            stopMoving = false;
        }

        /// <summary>
        /// The vehicle takes over through Attach. IsVehicle then keeps grounding, running mode and
        /// most movement off.
        /// </summary>
        void EnterVehicle(Vehicle v)
        {
            if (GameManager.Singleton != null)
            {
                GameManager.Singleton.ShowMechanicTutorial("HowToVehicleMenu", true, 0f);
            }

            currentVehicle = v;
            currentVehicle.Attach(this);
            EventManager.TriggerDashStarted();
        }

        /// <summary>
        /// Only the current vehicle's exit is handled. The renderer is set upright, the collider is
        /// turned back on, and the player jumps away.
        /// </summary>
        void OnExitedVehicle(Vehicle v, bool isDestroyed)
        {
            if (v == currentVehicle)
            {
                mainRenderer.transform.rotation = Quaternion.identity;
                collider.enabled = true;
                currentVehicle = null;
                runForward = true;
                Jump(jumpForce);
            }
        }

        /* Powerups */
        void OnPowerup(Powerup.PowerupType type)
        {
            // The bonus counts only when the equipped bundle's bonus type matches the game's
            // current boost. With the default of 4 and a bonus of 2, the boost lasts 6 s.
            float bonus = 0f;

            if (GameManager.Singleton != null && AccessoriesManager.Singleton != null)
            {
                AccessoryBundle bundle = AccessoriesManager.Singleton.GetEquippedAccessoryBundle();

                if (bundle.bonusType == GameManager.Singleton.Boost)
                {
                    bonus = bundle.bonus;
                }
            }

            float duration = DefaultBoostDuration + bonus;

            switch (type)
            {
                case Powerup.PowerupType.Shield:
                    {
                        Invincible(duration);
                        break;
                    }
                case Powerup.PowerupType.Magnet:
                    {
                        Magnet(duration, 5.5f);
                        break;
                    }
                case Powerup.PowerupType.Slow:
                    {
                        SlowMotion(duration, 0.75f);
                        break;
                    }
                case Powerup.PowerupType.Boots:
                    {
                        Boots(duration, 1.15f);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            if (boostReadyEffect != null)
            {
                boostReadyEffect.gameObject.SetActive(false);
            }

            // The flash, shake and cinematic mode follow 0.55 s after pickup. StartAt cancels this
            // if the player restarts first.
            this.Invoke("BoostStarted", 0.55f);
        }

        void BoostStarted()
        {
            EventManager.TriggerScreenFlash(new Color(1f, 1f, 1f, 0.25f), 0.25f);
            EventManager.TriggerShake(0.1f, 0.005f);
            GameManager.Singleton.EnterCinematicMode();
        }

        /// <summary>
        /// Magnet, SlowMotion, Boots and Invincible share one pattern: they set powerupTimeleft,
        /// apply their effect, reschedule their own end, and show their particle effect. Blinking
        /// starts 2 s before the end.
        /// </summary>
        void Magnet(float duration, float radius)
        {
            powerupTimeleft = duration;

            if (magnet != null)
            {
                magnet.gameObject.SetActive(true);
                magnet.SetRadius(radius);
            }

            this.CancelInvoke("EndMagnet");
            this.Invoke("EndMagnet", duration);

            if (magnetEffect != null)
            {
                magnetEffect.gameObject.SetActive(true);
                powerupEffect = magnetEffect;
                this.Invoke("BlinkPowerupOff", duration - 2f);
            }
        }

        void EndMagnet()
        {
            this.CancelInvoke("EndMagnet");

            if (magnet != null)
            {
                magnet.gameObject.SetActive(false);
            }

            if (magnetEffect != null)
            {
                magnetEffect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Slow motion is applied through GameManager's speed multiplier, here 0.75, and
        /// EndSlowMotion restores 1.
        /// </summary>
        void SlowMotion(float duration, float speed)
        {
            powerupTimeleft = duration;

            if (GameManager.Singleton != null)
            {
                GameManager.Singleton.SpeedMultiplier = speed;
            }

            this.CancelInvoke("EndSlowMotion");
            this.Invoke("EndSlowMotion", duration);

            if (slowMotionEffect != null)
            {
                slowMotionEffect.gameObject.SetActive(true);
                powerupEffect = slowMotionEffect;
                this.Invoke("BlinkPowerupOff", duration - 2f);
            }
        }

        void EndSlowMotion()
        {
            this.CancelInvoke("EndSlowMotion");
            
            if (GameManager.Singleton != null)
            {
                GameManager.Singleton.SpeedMultiplier = 1f;
            }

            if (slowMotionEffect != null)
            {
                slowMotionEffect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The strength becomes bootsMultiplier, which scales jump, dash and smash impulses until
        /// EndBoots.
        /// </summary>
        void Boots(float duration, float strength)
        {
            powerupTimeleft = duration;
            bootsMultiplier = strength;
            this.CancelInvoke("EndBoots");
            this.Invoke("EndBoots", duration);

            if (bootsEffect != null)
            {
                bootsEffect.gameObject.SetActive(true);
                powerupEffect = bootsEffect;
                this.Invoke("BlinkPowerupOff", duration - 2f);
            }
        }

        void EndBoots()
        {
            this.CancelInvoke("EndBoots");
            bootsMultiplier = 1f;

            if (bootsEffect != null)
            {
                bootsEffect.gameObject.SetActive(false);
            }
        }

        void Invincible(float duration)
        {
            powerupTimeleft = duration;
            invincible = true;
            this.CancelInvoke("EndInvincible");
            this.Invoke("EndInvincible", duration);

            if (invincibleEffect != null)
            {
                invincibleEffect.gameObject.SetActive(true);
                powerupEffect = invincibleEffect;
                this.Invoke("BlinkPowerupOff", duration - 2f);
            }
        }

        /// <summary>
        /// Besides clearing the flag and blinking, it looks for every collider overlapping the
        /// player's sphere and reports a collision to each GameEnt found. Contacts that began while
        /// invincible are then handled as if they had just happened.
        /// </summary>
        void EndInvincible()
        {
            this.CancelInvoke("BlinkPowerupOn");
            this.CancelInvoke("BlinkPowerupOff");
            this.CancelInvoke("EndInvincible");
            invincible = false;

            if (invincibleEffect != null)
            {
                invincibleEffect.gameObject.SetActive(false);
            }

            Collider[] bumpColliders = Physics.OverlapSphere(cachedTransform.position + sphereCollider.center, sphereCollider.radius);

            foreach (Collider c in bumpColliders)
            {
                if (c.transform != cachedTransform)
                {
                    GameEnt ent = c.GetComponent<GameEnt>();

                    if (ent != null)
                    {
                        ent.CollidedWith(gameObject, null);
                    }
                }
            }
        }

        /// <summary>
        /// The effect is on for half the remaining boost time, then off for 0.1 s. For example, at
        /// 2 s left it stays on 1 s, then off, then on for about 0.45 s. Blinks therefore speed up
        /// as the boost ends.
        /// </summary>
        void BlinkPowerupOn()
        {
            if (powerupEffect != null)
            {
                powerupEffect.gameObject.renderer.enabled = true;
            }

            this.Invoke("BlinkPowerupOff", 0.5f * powerupTimeleft);
        }

        void BlinkPowerupOff()
        {
            if (powerupEffect != null)
            {
                powerupEffect.gameObject.renderer.enabled = false;
            }

            this.Invoke("BlinkPowerupOn", 0.1f);
        }

        /// <summary>
        /// Every crossfade is mirrored on the sidekick so both animators play the same state.
        /// Nothing plays when no animator is assigned.
        /// </summary>
        void PlayAnimation(int animHash, float crossfadeSpeed = 0.25f)
        {
            if (anim != null)
            {
                anim.CrossFade(animHash, crossfadeSpeed);

                if (sidekick != null)
                {
                    sidekick.PlayAnimation(animHash, crossfadeSpeed);
                }
            }
        }

        void SetAnimationTrigger(string name)
        {
            if (anim != null)
            {
                anim.SetTrigger(name);
            }
        }

        void SetAnimationState(string name, bool state)
        {
            if (anim != null)
            {
                anim.SetBool(name, state);

                if (sidekick != null)
                {
                    // The sidekick is given the same bool through its own SetAnimationState, so its
                    // animator stays in step.
                    sidekick.SetAnimationState(name, state);
                }
            }
        }

        /// <summary>
        /// With cheats enabled outside cinematics, the button moves the player to the first
        /// LevelContinued object found.
        /// </summary>
        void OnGUI()
        {
            if (DebugCheats.CheatsEnabled && !isCinematic)
            {
                if (GUI.Button(new Rect(5, 100, 100, 40), "Auto Win"))
                {
                    LevelContinued continuedLevel = FindObjectOfType(typeof(LevelContinued)) as LevelContinued;

                    if (continuedLevel != null)
                    {
                        transform.position = continuedLevel.transform.position;
                        return;
                    }
                }
            }
        }
    }
}
