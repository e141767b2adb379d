/*
 * Base component for game entities, covering health, collision damage, death effects, spawn-in
 * tweens, restarting and static lookups. Awake adds every instance to a shared static list and
 * OnDestroy removes it, and the static queries and RestartAll scan that list. Collisions and
 * triggers go to CollidedWith, which calls TakeDamage on the other entity; a hit that gets past
 * the cooldown goes to OnDamage, then OnDeath when health reaches zero, then Despawn back to the
 * "ents" pool. Restart restores the position, rotation, scale, health and gravity captured in
 * Awake, so Awake must run first. Sounds play through MasterAudio and effects are spawned from the
 * "effects" pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace ValroVio
{
    /// <summary>
    /// Subclasses extend it by overriding the virtual Unity callbacks, OnDamage, OnDeath, Despawn,
    /// Restart, Show and PrepareEffects.
    /// </summary>
    public class GameEnt : MonoBehaviour {

        /// <summary>
        /// Holds every awakened entity, including inactive pooled ones, which is why the queries
        /// also check activeInHierarchy.
        /// </summary>
        public static List<GameEnt> sEnts = new List<GameEnt>();

        /// <summary>
        /// Values are distinct powers of two, so masks can be combined; for example Enemy | Boss is
        /// 68, and the queries accept an entity when (mask &amp; Type) is non-zero.
        /// </summary>
        public enum EntType { Player = 1, Sidekick = 2, Enemy = 4, Obstacle = 8, Projectile = 16, Collectable = 32, Boss = 64 }
        /// <summary>
        /// Left at its default of 0, an entity matches no type mask in FindNearest,
        /// FindNearestHyperspace or TypeCount.
        /// </summary>
        protected EntType entType;

        public EntType Type { get { return entType; } }
        /// <summary>
        /// Restart moves the entity back here, so changing it moves the respawn point.
        /// </summary>
        public Vector3 StartPos { get { return startPos; } set { startPos = value; } }
        public Quaternion StartRot { get { return startRot; } set { startRot = value; } }

        [Tooltip("entity health  -- damage it can take")]
        public int health = 1;
        [Tooltip("damages other ents when they collide?")]
        public bool damageOnImpact = true;
        [Tooltip("can other ents attack this?")]
        public bool canAttack = true;
        [Tooltip("Amount of damage to dealt to other entity when they collide")]
        public int damage = 1;
        [Tooltip("Collider of object owning this weapon (to ignore projectile collisions with this collider)")]
        public Collider owner;
        [Tooltip("orientation that damages other ents")]
        public Vector3 damageOrientation = Vector3.zero;
        [Tooltip("Auto-spawned collection rewarded when this entity is killed")]
        public GameObject collectionPrefab;
        [Tooltip("Trigger multiplier on death")]
        public bool triggerMultiplier = false;

        /// <summary>
        /// When false, PrepareEffects instantiates one inactive copy of destroyedPrefab ahead of
        /// time, and OnDeath shows that copy instead of spawning from the pool.
        /// </summary>
        [Tooltip("use object pooling. otherwise preallocate on during restart")]
        public bool poolDestroyedPrefab = true;
        [Tooltip("Reference to renderer for damage material effect. Leave blank to find automatically")]
        public Renderer mainRenderer;
        [Tooltip("destroy this game object when killed?")]
        public bool destroyOnDeath = true;
        [Tooltip("Effect when player is damaged")]
        public GameObject damagePrefab;
        [Tooltip("Material briefly swapped to when this entity is damaged")]
        public Material damageMaterial;

        [Tooltip("sound played when this entity starts birth")]
        public AudioClip startBirthClip;
        [Tooltip("sound played when this entity is killed")]
        public AudioClip deathClip;
        [Tooltip("sound played when this entity is damaged")]
        public AudioClip damageClip;
        [Tooltip("sound played when this entity collides with another entity")]
        public AudioClip collisionClip;

        [Tooltip("prefab instantiated when entity is killed e.g., for vfx")]
        public Transform destroyedPrefab;
        [Tooltip("prefab instantiated when entity is killed from the side")]
        public Transform sideDestroyedPrefab;
        /// <summary>
        /// Compared against lastDamage, the seconds since the last accepted hit; hits at or under
        /// this gap are dropped.
        /// </summary>
        [Tooltip("ignore attacks occuring too quickly after the last attack")]
        public float nextDamageDelay = 0.1f;
        [Tooltip("immediately die when colliding with another ent?")]
        public bool deathOnImpact = false;
        [Tooltip("must entity stay parented to another object?")]
        public bool stayParented = false;
        [Tooltip("allow player to breakthrough entity without bouncing after jump")]
        public bool breakthrough = false;
        /// <summary>
        /// RestartAll destroys these instead of resetting them.
        /// </summary>
        [Tooltip("was ent procedurally spawned at runtime?")]
        public bool spawnedDuringRuntime;
        /// <summary>
        /// RestartAll resets these but leaves them inactive until something else enables them.
        /// </summary>
        [Tooltip("is preallocated for later use")]
        public bool preallocated;

        [Tooltip("Plays cartoon scale animation before triggering death effect")]
        public bool tweenDeath = false;
        [Tooltip("Plays cartoon tween animation when appearing in the scene")]
        public bool tweenBirth = false;
        public TweenPosition birthMove;
        public TweenScale birthScale;
        public GameObject birthEffectPrefab;
        public bool birthEffectShake = false;
        /// <summary>
        /// Compared with the x-axis distance only (GetPlayerDistance), so height and depth are
        /// ignored.
        /// </summary>
        public float birthPlayerRange = 10f;
        public float birthShakeMagnitude = 0.1f;
        public float birthEffectDelay = 0.5f;

        public Transform crosshair;
        public GameObject emotePrefab;

        //scalars
        protected Material baseMaterial;
        /// <summary>
        /// Counts up in Update and is reset to zero by an accepted hit and by Restart, so hits that
        /// come within nextDamageDelay of a restart are ignored.
        /// </summary>
        protected float lastDamage;
        protected bool isDead;
        /// <summary>
        /// Decides whether PrepareEffects destroys the previously prepared death effect before it
        /// instantiates a new one.
        /// </summary>
        protected bool destroyDestroyedEffect = true;
        public bool canTarget = true;

        //vectors
        protected Vector3 startPos;
        protected Quaternion startRot;
        protected Vector3 startScale;

        protected int startHealth;
        protected bool startUseGravity;
        /// <summary>
        /// Set by StartBirth and cleared by Restart, so the birth sequence runs once per restart.
        /// </summary>
        protected bool born;
        /// <summary>
        /// Seconds left on the flashing countdown started by StartDestroyCountdown; Restart sets it
        /// to -1.
        /// </summary>
        protected float detonationTime;
        public EntMovement movement;

        //cached
        public Transform cachedTransform;
        public Rigidbody cachedRigidbody;

        /// <summary>
        /// A copy that PrepareEffects made for this entity and that OnDestroy destroys, or, in
        /// pooled mode, the most recent pooled death effect.
        /// </summary>
        protected Transform destroyEffectInstance;
        /// <summary>
        /// Set by OnDamage when the killing attacker is to the left, and read by OnDeath to pick
        /// sideDestroyedPrefab.
        /// </summary>
        private bool sideDeath = false;

        public int Health { get { return health; } }
        public int MaxHealth { get { return startHealth; } }

        /// <summary>
        /// The loop uses the count taken at the start. Unity's Destroy takes effect later, so
        /// OnDestroy removes entries after the loop and indices stay valid while it runs.
        /// </summary>
        public static void RestartAll()
        {
            int len = sEnts.Count;
            for (int i = 0; i < len; i++)
            {
                var ent = sEnts[i];
                if (ent.spawnedDuringRuntime)
                {
                    Destroy(ent.gameObject);
                }
                else
                {
                    ent.Restart();
                    if (!ent.preallocated)
                    {
                        ent.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Sums the amount of Common collections for the active entities that FindObjectsOfType
        /// returns. Amounts from a collectionPrefab always count; a Collection on the entity itself
        /// counts only while active. For example, a prefab reward worth 3 plus an active star worth
        /// 1 gives 4.
        /// </summary>
        public static int GetTotalStars()
        {
            GameEnt[] ents = GameObject.FindObjectsOfType<GameEnt>();

            Collection c = null;
            int stars = 0;
            for (int i = 0; i < ents.Length; i++)
            {
                var ent = ents[i];
                bool prefabbed = false;
                if (ent.collectionPrefab != null)
                {
                    c = ent.collectionPrefab.GetComponent<Collection>();
                    prefabbed = true;
                }
                else
                {
                    c = ent.GetComponent<Collection>();
                }

                if (c != null && c.rarity == Collection.Rarity.Common)
                {
                    if (c.gameObject.activeInHierarchy || prefabbed)
                    {
                        stars += c.amount;
                    }
                }
            }

            return stars;
        }

        /// <summary>
        /// Only entities in the half-space that dir faces are kept (dot &gt;= 0), so only the sign
        /// matters and dir need not be normalized. Starting min at maxDistance means a result must
        /// be strictly closer than maxDistance. The strict &lt; keeps the earliest of equally near
        /// entities, and the result is null when nothing qualifies.
        /// </summary>
        public static GameEnt FindNearest(EntType allowedTypes, Vector3 pos, Vector3 dir, float minDistance = 0f, float maxDistance = Mathf.Infinity)
        {
            float min = maxDistance;
            GameEnt result = null;

            int len = sEnts.Count;
            for (int i = 0; i < len; i++)
            {
                var ent = sEnts[i];
                if ((allowedTypes & ent.Type) != 0 && ent.gameObject.activeInHierarchy)
                {
                    Vector3 diff = ent.cachedTransform.position - pos;
                    if (Vector3.Dot(dir, diff) >= 0f)
                    {
                        float dist = diff.magnitude;
                        if (dist < min && dist >= minDistance)
                        {
                            min = dist;
                            result = ent;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Works in path space through EntMovement: Distance along the path, OffsetFrom for the
        /// angle and Depth for the offset. For example, with d = 100 and an entity at Distance 112,
        /// diff is 12 going forward but -12 going backward, which minDistance 0 rejects. diff must
        /// also stay under maxDistance, and Depth must lie in [minSplineOffset, maxSplineOffset).
        /// </summary>
        public static GameEnt FindNearestHyperspace(EntType allowedTypes, float d, float angle, bool isForward, float minSplineOffset = 0, float maxSplineOffset = 10f, float minDistance = 0f, float maxDistance = 50f, float maxAngle = 10f)
        {
            GameEnt result = null;

            float nearest = maxDistance;
            int len = sEnts.Count;
            for (int i = 0; i < len; i++)
            {
                var ent = sEnts[i];
                if ((allowedTypes & ent.Type) != 0 && ent.movement != null && ent.gameObject.activeInHierarchy && ent.canTarget)
                {
                    float diff = ent.movement.Distance - d;
                    if (!isForward)
                    {
                        diff *= -1f;
                    }
                    float angleDiff = Mathf.Abs(ent.movement.OffsetFrom(angle));
                    
                    if (diff >= minDistance && diff < nearest && angleDiff <= maxAngle && ent.movement.Depth >= minSplineOffset && ent.movement.Depth < maxSplineOffset)
                    {
                        nearest = diff;
                        result = ent;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Counts active entities whose type overlaps the mask.
        /// </summary>
        public static int TypeCount(EntType allowedTypes)
        {
            int count = 0;
            int len = sEnts.Count;
            for (int i = 0; i < len; i++)
            {
                var ent = sEnts[i];
                if ((allowedTypes & ent.Type) != 0 && ent.gameObject.activeInHierarchy)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Cancels pending Invoke calls (DamageEnd, BirthEffect, DestroyCountdown, TakeMaxDamage)
        /// when the entity is pooled or deactivated. A flash cut short this way is undone when
        /// Restart sets the base material again.
        /// </summary>
        protected virtual void OnDisable()
        {
            CancelInvoke();
        }

        protected virtual void Awake()
        {
            // Later code reads these cached references instead of calling the component accessors
            // again.
            cachedTransform = transform;
            cachedRigidbody = rigidbody;

            // The search order for the renderer is the inspector value, then this object's
            // renderer, then the first renderer in the children.
            if (mainRenderer == null)
            {
                if (renderer == null)
                {
                    mainRenderer = GetComponentInChildren<Renderer>();
                }
                else
                {
                    mainRenderer = renderer;
                }
            }

            if (mainRenderer != null)
            {
                // Kept so that DamageEnd, DestroyCountdown and Restart can switch back from
                // damageMaterial.
                baseMaterial = mainRenderer.material;
            }

            // These start values are what Restart, Update's birth tweens and the death tween scale
            // against.
            startPos = cachedTransform.position;
            startRot = cachedTransform.rotation;
            startScale = cachedTransform.localScale;
            startHealth = health;

            if (cachedRigidbody != null)
            {
                startUseGravity = cachedRigidbody.useGravity;
            }
            // Stops the owner's collider from hitting this object, such as a projectile and the
            // one who fired it. It is set only if this collider is enabled when Awake runs.
            if (collider != null && collider.enabled && owner != null)
            {
                Physics.IgnoreCollision(collider, owner);
            }
            sEnts.Add(this);

            // Makes the first non-pooled death effect instance ready before the entity can die.
            PrepareEffects();
        }

        protected virtual void Start()
        {
            // Warms the "effects" pool with each effect prefab. destroyedPrefab is loaded only in
            // pooled mode because otherwise PrepareEffects instantiates it.
            if (ObjectPreloader.Singleton != null)
            {
                ObjectPreloader.Singleton.Preload(POOL_EFFECTS, damagePrefab);
                ObjectPreloader.Singleton.Preload(POOL_EFFECTS, collectionPrefab);
                ObjectPreloader.Singleton.Preload(POOL_EFFECTS, sideDestroyedPrefab);
                if (poolDestroyedPrefab)
                {
                    ObjectPreloader.Singleton.Preload(POOL_EFFECTS, destroyedPrefab);
                }
                ObjectPreloader.Singleton.Preload(POOL_EFFECTS, birthEffectPrefab);
                ObjectPreloader.Singleton.Preload(POOL_EFFECTS, collectionPrefab);
                ObjectPreloader.Singleton.Preload(POOL_EFFECTS, emotePrefab);
            }
        }

        protected virtual void Update()
        {
            // Keeps the damage cooldown moving even while nothing hits the entity.
            lastDamage += Time.deltaTime;

            if(tweenBirth)
            {
                if(!born)
                {
                    // The birth sequence starts once the player comes within birthPlayerRange
                    // along x.
                    if(GetPlayerDistance() < birthPlayerRange)
                    {
                        StartBirth();
                    }
                }
                else
                {
                    if (birthMove != null && birthMove.gameObject.activeSelf)
                    {
                        // The tween value is used as an offset from startPos each frame, not as an
                        // absolute position.
                        cachedTransform.position = startPos + birthMove.value;
                    }

                    if(birthScale != null && birthScale.gameObject.activeSelf)
                    {
                        // Multiplies each component; for example, startScale (2,2,2) with tween
                        // value (0.5,1,1) gives (1,2,2).
                        cachedTransform.localScale = ScaleVectorFields(startScale, birthScale.value);
                    }
                }
            }
        }

        private Vector3 ScaleVectorFields(Vector3 scale, Vector3 v)
        {
            return new Vector3(scale.x * v.x, scale.y * v.y, scale.z * v.z);
        }

        protected virtual void OnDestroy()
        {
            // Only the copy made by PrepareEffects belongs to this entity; pooled effects go back
            // to the pool.
            if (destroyEffectInstance != null && !poolDestroyedPrefab)
            {
                Destroy(destroyEffectInstance.gameObject);
                destroyEffectInstance = null;
            }
            sEnts.Remove(this);
        }

        protected virtual void OnCollisionEnter(Collision col)
        {
            CollidedWith(col.gameObject, col);
        }

        protected virtual void OnTriggerEnter(Collider collider)
        {
            CollidedWith(collider.gameObject);
        }

        /// <summary>
        /// Does nothing unless the other object has a GameEnt and this entity has damageOnImpact.
        /// Trigger contacts pass no Collision, so with a non-zero damageOrientation they never deal
        /// damage. deathOnImpact kills this entity even when no damage was dealt.
        /// </summary>
        public void CollidedWith(GameObject obj, Collision col = null)
        {
            GameEnt other = obj.GetComponent<GameEnt>();
            if (other != null && damageOnImpact)
            {
                if (collisionClip != null)
                {
                    MasterAudio.PlaySound3DFollowTransformAndForget(collisionClip.name, cachedTransform);
                }

                if (DamagesEnt(col, true))
                {
                    other.TakeDamage(damage, this);
                }

                if (deathOnImpact)
                {
                    OnDeath(other, true, triggerMultiplier);
                }
            }
        }

        /// <summary>
        /// isThisEntsCollision flips the contact normal before the test. For example, with
        /// orientation (0,-1,0), normal (0,1,0) and the flag true, the flipped normal is (0,-1,0),
        /// the dot product is 1 &gt; 0.9, and the result is true. Any one contact that passes is
        /// enough.
        /// </summary>
        public bool DamagesEnt(Collision col, bool isThisEntsCollision = true)
        {
            if (damageOnImpact)
            {
                if (damageOrientation == Vector3.zero)
                {
                    return true;
                }

                if (col != null)
                {
                    for (int i = 0; i < col.contacts.Length; i++)
                    {
                        if (Vector3.Dot(damageOrientation, (isThisEntsCollision ? -1 : 1) * col.contacts[i].normal) > 0.9f)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public virtual void TakeDamage(int damage, GameEnt attacker)
        {
            // Hits of zero or less are ignored, and lastDamage must be above nextDamageDelay; an
            // accepted hit restarts the cooldown.
            if (damage > 0 && lastDamage > nextDamageDelay)
            {
                lastDamage = 0f;
                OnDamage(damage, attacker);
            }
        }

        /// <summary>
        /// Does this entity count towards the current combo meter?
        /// </summary>
        /// <param name="attacker">Entity that attacked this entity</param>
        /// <returns></returns>
        public bool CountsTowardsCombo(GameEnt attacker)
        {
            // True only when this is an Enemy or Boss and the attacker is a Projectile whose owner
            // collider sits on the HyperspaceShip singleton's transform.
            if ((Type & (EntType.Enemy | EntType.Boss)) != 0 && attacker != null && (attacker.Type & EntType.Projectile) != 0 && HyperspaceShip.Singleton != null)
            {
                if (attacker.owner != null && attacker.owner.transform == HyperspaceShip.Singleton.transform)
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual void OnDamage(int damage, GameEnt attacker)
        {
            // Inactive entities, such as pooled ones, take no effect from damage.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (damageClip != null)
            {
                float soundPitch = 1f;
                if (CountsTowardsCombo(attacker) && GameManager.Singleton != null)
                {
                    // Pitch rises by 0.05 for each combo step from 0.5, up to MAX_PITCH; for
                    // example, combo 10 gives 1.0 and combo 20 or more gives 1.5.
                    soundPitch = Mathf.Min(MAX_PITCH, 0.5f + GameManager.Singleton.Combo * 0.05f);
                }
                MasterAudio.PlaySound3DFollowTransformAndForget(damageClip.name, cachedTransform, 1f, soundPitch);
            }

            health -= damage;

            EventManager.TriggerEntDamaged(this, attacker);

            // A TweenScale on this object is restarted from its beginning as a hit bounce.
            TweenScale tweenScale = GetComponent<TweenScale>();
            if (tweenScale != null)
            {
                tweenScale.ResetToBeginning();
                tweenScale.PlayForward();
            }

            if (damagePrefab != null)
            {
                var damageEffect = PoolManager.Pools[POOL_EFFECTS].Spawn(damagePrefab, cachedTransform.position, cachedTransform.rotation);
                PoolManager.Pools[POOL_EFFECTS].Despawn(damageEffect, 2.0f);
            }

            if (damageMaterial != null)
            {
                // Starts a 0.1 second flash to damageMaterial.
                DamageStart();
            }

            if (health <= 0f)
            {
                isDead = true;

                // Turns off the collider so the dying entity gets no more collisions during a
                // death tween.
                collider.enabled = false;

                if (sideDestroyedPrefab != null && attacker != null)
                {
                    Vector3 diff = (attacker.cachedTransform.position - this.cachedTransform.position);
                    // The normalized direction to the attacker must be within 60 degrees of -x.
                    // For example, an attacker offset (-3,1,0) normalizes to about
                    // (-0.949,0.316,0), whose dot with left is 0.949, so it is a side death.
                    sideDeath = Vector3.Dot(Vector3.left, diff.normalized) > 0.5f;

                    if (sideDeath)
                    {
                        OnDeath(attacker, true, false);
                        // A side death skips the death tween.
                        return;
                    }
                }

                if (tweenDeath)
                {
                    // Grows to 1.5 times the start scale over 0.125 seconds, and DeathDelayed
                    // waits the same 0.125 seconds, so death follows the end of the swell.
                    Vector3 endScale = 1.5f * startScale;
                    TweenScale tween = TweenScale.Begin(this.gameObject, 0.125f, endScale);
                    tween.method = UITweener.Method.EaseIn;
                    StartCoroutine("DeathDelayed", attacker);
                }
                else
                {
                    OnDeath(attacker, true, false);
                }

            }
        }

        /// <summary>
        /// Started by name so it can be stopped by name. Deactivating the GameObject ends it before
        /// OnDeath runs.
        /// </summary>
        IEnumerator DeathDelayed(GameEnt attacker)
        {
            yield return new WaitForSeconds(0.125f);
            OnDeath(attacker);
        }

        /// <summary>
        /// The death sound pitch is min(MAX_PITCH, BASE_PITCH + Multiplier * COMBO_PITCH); for
        /// example, Multiplier 4 gives 1.05 and Multiplier 10 or more gives 1.5.
        /// </summary>
        const float COMBO_PITCH = .075f;
        const float BASE_PITCH = .75f;
        const float MAX_PITCH = 1.5f;
        const string POOL_EFFECTS = "effects";
        /// <summary>
        /// The order is the killed event, the sound, the death effect, the collection reward, then
        /// the despawn.
        /// </summary>
        protected virtual void OnDeath(GameEnt attacker = null, bool showEffect = true, bool bonusMultiplier = false)
        {
            isDead = true;

            EventManager.TriggerEntKilled(this, attacker);

            if (deathClip != null)
            {
                float soundPitch = 0.5f;
                // Checks the triggerMultiplier field, not the bonusMultiplier argument.
                if(GameManager.Singleton != null && triggerMultiplier)
                {
                    soundPitch = Mathf.Min(MAX_PITCH, BASE_PITCH + GameManager.Singleton.Multiplier * COMBO_PITCH);
                }
                MasterAudio.PlaySound3DFollowTransformAndForget(deathClip.name, cachedTransform, 1f, soundPitch);
            }

            if (showEffect)
            {
                // sideDeath is only set in OnDamage, so deaths that start in CollidedWith or
                // DeathDelayed use the side prefab only if an earlier damage call set the flag. The
                // pooled side effect is kept apart from destroyEffectInstance, which this entity owns.
                Transform effectInstance = destroyEffectInstance;
                if (sideDeath && sideDestroyedPrefab != null)
                {
                    effectInstance = PoolManager.Pools[POOL_EFFECTS].Spawn(sideDestroyedPrefab);
                    PoolManager.Pools[POOL_EFFECTS].Despawn(effectInstance, 2f);
                }
                else if (poolDestroyedPrefab && destroyedPrefab != null)
                {
                    // The pooled death effect is also stored in destroyEffectInstance, with its
                    // return to the pool set for 2 seconds.
                    effectInstance = destroyEffectInstance = PoolManager.Pools[POOL_EFFECTS].Spawn(destroyedPrefab);
                    PoolManager.Pools[POOL_EFFECTS].Despawn(destroyEffectInstance, 2f);
                }

                if (effectInstance != null)
                {
                    // Whichever effect was chosen is moved to the entity's pose and shown.
                    effectInstance.position = cachedTransform.position;
                    effectInstance.rotation = cachedTransform.rotation;
                    effectInstance.gameObject.SetActive(true);
                }
            }

            // A reward is given only when there is an attacker; it is spawned and collected at
            // once, then returned to the pool after 2 seconds.
            if (attacker != null && collectionPrefab != null)
            {
                var collection = PoolManager.Pools[POOL_EFFECTS].Spawn(collectionPrefab, cachedTransform.position, cachedTransform.rotation);
                PoolManager.Pools[POOL_EFFECTS].Despawn(collection, 2f);
                if (collection != null)
                {
                    Collection c = collection.GetComponent<Collection>();
                    if (c != null)
                    {
                        c.Collect(bonusMultiplier);
                    }
                }
            }

            if (destroyOnDeath)
            {
                Despawn();
            }

        }

        /// <summary>
        /// Guarded by activeSelf, so repeated deaths despawn once; the object goes back to the
        /// "ents" pool and is deactivated.
        /// </summary>
        protected virtual void Despawn()
        {
            if (gameObject.activeSelf)
            {
                isDead = true;
                PoolManager.Pools["ents"].Despawn(transform, true);
                gameObject.SetActive(false);
            }
        }

        void StartBirth()
        {
            // Setting born before the tweens play switches Update from checking range to applying
            // the tween values.
            born = true;
            if(startBirthClip != null)
            {
                MasterAudio.PlaySound3DFollowTransformAndForget(startBirthClip.name, cachedTransform);
            }

            if(birthMove != null)
            {
                birthMove.ResetToBeginning();
                birthMove.PlayForward();
            }

            if(birthScale != null)
            {
                birthScale.ResetToBeginning();
                birthScale.PlayForward();
            }

            // The effect is delayed by birthEffectDelay; OnDisable cancels it if the entity is
            // deactivated first.
            Invoke("BirthEffect", birthEffectDelay);
            
        }

        void BirthEffect()
        {
            if(birthEffectPrefab != null)
            {
                var birthEffect = PoolManager.Pools[POOL_EFFECTS].Spawn(birthEffectPrefab, cachedTransform.position, cachedTransform.rotation);
                PoolManager.Pools[POOL_EFFECTS].Despawn(birthEffect, 2.0f);
            }

            if(birthEffectShake)
            {
                // Shake strength comes from birthShakeMagnitude; the second argument is fixed at
                // 0.01.
                EventManager.TriggerShake(birthShakeMagnitude, 0.01f);
            }
        }

        public void ShowCrosshair(bool show)
        {
            if(crosshair != null)
            {
                crosshair.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// Returns early until Awake has cached the transform, so RestartAll can reach entities
        /// that are not fully set up.
        /// </summary>
        public virtual void Restart()
        {
            if(cachedTransform == null)
            {
                return;
            }

            if (cachedRigidbody != null && !cachedRigidbody.isKinematic)
            {
                cachedRigidbody.velocity = Vector3.zero;
                cachedRigidbody.angularVelocity = Vector3.zero;
                cachedRigidbody.useGravity = startUseGravity;
            }

            // Entities that do not have to stay parented are detached so that startPos, a world
            // position, places them correctly.
            if (!stayParented)
            {
                cachedTransform.parent = null;
            }

            if (tweenDeath)
            {
                // Undoes the 1.5x death swell and disables the scale tweens so they do not play on
                // after the reset.
                cachedTransform.localScale = startScale;
                var tweens = GetComponents<TweenScale>();
                for (int i = 0; i < tweens.Length; i++)
                {
                    tweens[i].enabled = false;
                }
            }

            // Each hit, death, birth and countdown flag goes back to its starting value here.
            lastDamage = 0f;
            isDead = false;
            health = startHealth;
            sideDeath = false;
            born = false;
            detonationTime = -1f; //destroy beneath player countdown

            if (collider != null)
            {
                collider.enabled = true;
            }

            cachedTransform.position = startPos;

            // With birth tweens, the entity starts at the tweens' from pose, so it matches the
            // first frame Update applies once birth begins.
            if (tweenBirth)
            {
                if (birthMove != null)
                {
                    cachedTransform.position = startPos + birthMove.from;
                }
                if (birthScale != null)
                {
                    cachedTransform.localScale = ScaleVectorFields(startScale, birthScale.from);
                }
            }
            cachedTransform.rotation = startRot;
            SetMaterial(baseMaterial);

            // Makes a new non-pooled death effect ready, because the last one may already have
            // played.
            PrepareEffects();
        }

        protected float GetPlayerDistance()
        {
            // The absolute difference along x only.
            float dist = Player.Singleton.cachedTransform.position.x - cachedTransform.position.x;
            return dist > 0f ? dist : -dist;
        }

        protected Vector3 GetPlayerPosition()
        {
            return Player.Singleton.cachedTransform.position;
        }

        protected Vector3 GetPlayerDirection()
        {
            return (Player.Singleton.cachedTransform.position - cachedTransform.position).normalized;
        }

        protected bool PassedPlayer()
        {
            // True once the entity is at a lower x than the player.
            return cachedTransform.position.x < Player.Singleton.cachedTransform.position.x;
        }

        void DamageStart()
        {
            SetMaterial(damageMaterial);
            // Cancelling the pending DamageEnd means a new hit keeps the flash going for a full
            // 0.1 seconds.
            CancelInvoke("DamageEnd");
            Invoke("DamageEnd", 0.1f);
        }

        void DamageEnd()
        {
            SetMaterial(baseMaterial);
        }

        public void StartDestroyCountdown(float seconds)
        {
            detonationTime = seconds;
            DestroyCountdown();
        }

        /// <summary>
        /// Flashes faster as time runs out. With detonationTime 2, the base branch waits 0.2,
        /// leaving 1.8, and shows damage for 0.1; the other branch takes 0.1, leaving 1.7, and
        /// waits 0.18. At or below 0.1, TakeMaxDamage runs after the time left. Nothing happens
        /// when there is no renderer.
        /// </summary>
        void DestroyCountdown()
        {
            if (mainRenderer != null)
            {
                if (detonationTime > 0.1f)
                {
                    float flashTime = 0.1f;
                    float waitTime = 0.1f * detonationTime;
                    if (mainRenderer.material == baseMaterial)
                    {
                        detonationTime -= waitTime;
                        SetMaterial(damageMaterial);
                        Invoke("DestroyCountdown", flashTime);
                    }
                    else
                    {
                        detonationTime -= flashTime;
                        SetMaterial(baseMaterial);
                        Invoke("DestroyCountdown", waitTime);
                    }
                }
                else
                {
                    Invoke("TakeMaxDamage", detonationTime);
                }
            }
        }

        void TakeMaxDamage()
        {
            // Deals the entity's whole health with the current player as attacker, still subject
            // to the nextDamageDelay cooldown.
            TakeDamage(health, GameManager.Singleton.CurrentPlayer);
        }

        protected void PlayTween(UITweener tween)
        {
            if (tween != null)
            {
                // Enabled first, since Restart and other code may have disabled the tweener.
                tween.enabled = true;
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }

        protected HUDText ShowEmote(object display, Transform target = null, float waitSeconds = 0f)
        {
            return ShowEmote(emotePrefab, display, target, waitSeconds);
        }

        /// <summary>
        /// Returns null when there is no prefab or no GameInterface. The spawned prefab must have
        /// UIFollowTarget and HUDText, goes back to the pool after 2 seconds, and is detached so it
        /// follows the target on screen.
        /// </summary>
        protected HUDText ShowEmote(GameObject hudTextPrefab, object display, Transform target = null, float waitSeconds = 0f)
        {
            if (hudTextPrefab != null)
            {
                Transform effect = PoolManager.Pools[POOL_EFFECTS].Spawn(hudTextPrefab);
                PoolManager.Pools[POOL_EFFECTS].Despawn(effect, 2.0f);
                if (effect != null && GameInterface.Singleton != null)
                {
                    effect.parent = null;
                    UIFollowTarget follow = effect.GetComponent<UIFollowTarget>();
                    follow.gameCamera = Camera.main;
                    follow.uiCamera = GameInterface.Singleton.uiCamera;
                    follow.target = target != null ? target : this.cachedTransform;
                    follow.enabled = true;

                    HUDText hud = effect.GetComponent<HUDText>();
                    hud.Add(display, Color.white, waitSeconds);

                    return hud;
                }
            }
            return null;
        }

        /// <summary>
        /// Toggles the renderer and collider together, but decides whether anything changes from
        /// the renderer state alone.
        /// </summary>
        protected virtual void Show(bool visible)
        {
            if (IsVisible == visible)
            {
                return;
            }

            if (mainRenderer != null)
            {
                mainRenderer.enabled = visible;
            }

            if (collider != null)
            {
                collider.enabled = visible;
            }
        }

        protected bool IsVisible
        {
            get
            {
                // An entity with no renderer always counts as visible.
                return mainRenderer == null || mainRenderer.enabled;
            }
        }

        protected void SetMaterial(Material mat)
        {
            // A null material is ignored, so an unset damageMaterial leaves the current material
            // as it is.
            if (mainRenderer != null && mat != null)
            {
                mainRenderer.material = mat;
            }
        }

        protected Wall FindWall()
        {
            RaycastHit hit;
            // Only the first hit straight down is checked; it must be under 50 units away and
            // carry a Wall, and nothing beyond it is looked at.
            if (Physics.Raycast(cachedTransform.position, Vector3.down, out hit))
            {
                if (hit.distance < 50f)
                {
                    Wall wall = hit.collider.gameObject.GetComponent<Wall>();
                    if (wall != null)
                    {
                        return wall;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Pools death effect. MUST despawn to re-allocate pool
        /// </summary>
        protected virtual void PrepareEffects()
        {
            // Only in non-pooled mode: keeps exactly one inactive copy of destroyedPrefab ready
            // for OnDeath to position and enable.
            if (destroyedPrefab != null && !poolDestroyedPrefab)
            {
                if (destroyEffectInstance != null && destroyDestroyedEffect)
                {
                    Destroy(destroyEffectInstance.gameObject);
                    destroyEffectInstance = null;
                }

                destroyEffectInstance = Instantiate(destroyedPrefab) as Transform;
                destroyEffectInstance.gameObject.SetActive(false);
            }
        }
    }
}
