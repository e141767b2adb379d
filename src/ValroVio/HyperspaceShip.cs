/*
 * Runs the player's ship in hyperspace levels: each frame it turns tilt or a direction set by
 * SetMoveDirection into sideways movement along the track, then in LateUpdate picks the nearest
 * boss, enemy or gate as the current target. Update reads that target to auto-fire, so the choice
 * made in one frame drives the shots of the next. Weapon pickups swap in a pooled weapon and
 * schedule a return to the default weapon after the pickup's duration. Checkpoint health is stored
 * and restored on Restart after a revive. Event handlers are subscribed in Awake and removed in
 * OnDestroy, and the static Singleton is set and cleared in the same places.
 */
using UnityEngine;
using ValroVio.SuperSplines.Scripts;

namespace ValroVio {
  /// <summary>
  /// All ship level code.
  /// </summary>
  [RequireComponent(typeof(Collider), typeof(Rigidbody), typeof(HyperspaceMovement))]
  public class HyperspaceShip : GameEnt {
    public Animator anim;
    public bool useAccelerometer;
    /// <summary>
    /// Scales the sideways speed: at 4 with direction 1, Offset grows by 4 units per second, about
    /// 0.067 per frame at 60 fps.
    /// </summary>
    public float tiltSensitivity = 4;
    public bool autoFire = true;
    public bool chargeBoost = true;
	
    /// <summary>
    /// The weapon in use, which Fire and the ShotEnergy properties read; pickups replace it, and
    /// EquipDefaultWeapon puts back the one captured in Awake.
    /// </summary>
    public Weapon weapon;
    public Weapon superWeapon;
    public SplineLineRenderer targetLine;
    /// <summary>
    /// When set, OnDamage skips the base damage handling, but the health event, screen shake and
    /// hit animation still run.
    /// </summary>
    public bool ignoreDamage;
    
    public float Distance {
      get { return movement.Distance; }
    }
    
    public float Offset {
      get { return movement.Offset; }
    }

    public float ShotEnergy {
      get {
        return weapon != null ? weapon.shotEnergy : 0;
      }
    }
    
    public float ShotEnergyMax {
      get {
        return weapon != null ? weapon.shotEnergyMax : 0;
      }
    }
    
    public float ShotEnergyRequired {
      get {
        return weapon != null ? weapon.shotEnergyRequired: 0;
      }
    }

    /// <summary>
    /// Keeps its last value between frames, so a direction set by SetMoveDirection keeps moving the
    /// ship until it is changed or a nonzero tilt replaces it.
    /// </summary>
    private float direction;
    private Weapon defaultWeapon;
    /// <summary>
    /// Health copied on each new checkpoint; Restart uses it only after a revive.
    /// </summary>
    private int checkpointHealth;
    private bool revived;
    /// <summary>
    /// Chosen in LateUpdate and read by Update for auto-fire; cleared when a warp ship is killed or
    /// on Restart.
    /// </summary>
    private GameEnt currentTargetEnemy;
    private float hoverTime;
    private HyperspaceMovement hsMovement;

    private static HyperspaceShip ship;
    public static HyperspaceShip Singleton {
      get { return ship; }
      set { ship = value; }
    }
    
    protected override void Awake () {
      base.Awake ();
      EventManager.OnWeaponPickup += OnWeaponPickup;
      EventManager.OnHealthPickup += OnHealthPickup;
      EventManager.OnNewCheckpoint += OnNewCheckpoint;
      EventManager.OnRevive += OnRevive;
      EventManager.OnWarpShipKilled += OnWarpShipKilled;
      Singleton = this;
      entType = EntType.Player;
      movement = GetComponent<EntMovement>();
      hsMovement = GetComponent<HyperspaceMovement>();
      // Captured before any pickup, so it always points to the weapon the ship started with.
      defaultWeapon = weapon;
      if (anim != null) anim.CrossFade("hyperSurf", 0.125F);
    }

    protected override void Start () {
      base.Start();
    }
    
    private bool startEditorGame;
    private void OnEnable() {
      if (startEditorGame) StartEditorGame();
    }
    
    private void StartEditorGame() {
      if (!LevelManager.Singleton.IsBossFight) {
        GameManager.Singleton.StartLevel();
        startEditorGame = false;
      }
    }
    
    /// <summary>
    /// Sets the direction from an outside source, such as on-screen buttons, and updates the turn
    /// animation at the same time.
    /// </summary>
    public void SetMoveDirection(float dir) {
      direction = dir;
      UpdateTurnAnimation(dir);
    }
    
    protected override void OnDestroy () {
      base.OnDestroy ();
      EventManager.OnWeaponPickup -= OnWeaponPickup;
      EventManager.OnHealthPickup -= OnHealthPickup;
      EventManager.OnNewCheckpoint -= OnNewCheckpoint;
      EventManager.OnRevive -= OnRevive;
      EventManager.OnWarpShipKilled -= OnWarpShipKilled;
      
      Singleton = null;
    }
    
    protected override void Update () {
      base.Update ();
      
      // Manipulate position using input.
      float newDirection = 0;
      if (useAccelerometer) newDirection = Input.acceleration.x;
      // Tilting input overrides any keyboard input.
      if (newDirection != 0) {
        UpdateTurnAnimation(newDirection);
        direction = newDirection;
      }
      
      movement.Offset += tiltSensitivity * Time.deltaTime * direction;
      
      // Fires every frame while a target is held; how often shots actually leave depends on
      // Weapon.Fire.
      if (autoFire && currentTargetEnemy != null) Fire();
    }
    
    private void UpdateTurnAnimation(float newDirection) {
      if (anim == null) return;
      
      // Readings within ±0.1 count as straight, so 0.05 clears both turn triggers. Resetting the
      // opposite trigger stops an older turn from playing after the new one.
      bool moving = Mathf.Abs(newDirection) > 0.1F;
      if (newDirection > 0 && moving) {
        anim.ResetTrigger("hyperSurfLeft");
        anim.SetTrigger("hyperSurfRight");
      } else if (newDirection < 0 && moving) {
        anim.ResetTrigger("hyperSurfRight");
        anim.SetTrigger("hyperSurfLeft");
      } else {
        anim.ResetTrigger("hyperSurfLeft");
        anim.ResetTrigger("hyperSurfRight");
      }
    }
    
    /// <summary>
    /// Runs after all Update calls, so the target it picks is based on this frame's positions.
    /// </summary>
    void LateUpdate () {
      UpdateHover();
      
      // search nearest by type
      EntType nearestType = EntType.Boss | EntType.Enemy;
      var nearestEnemy = FindNearestHyperspace(nearestType, Distance, Offset, true, movement.Depth - 1, movement.Depth + 1, 0, 65, 40);
      
      // if no targetable object found, look for obstacles instead
      if (nearestEnemy == null) {
        // Gates are the only obstacles kept as targets; this search uses depth bounds of ±100 and
        // 360 as its last argument, where the first search uses ±1 and 40.
        var enemy = FindNearestHyperspace(EntType.Obstacle, Distance, Offset, true, movement.Depth - 100, movement.Depth + 100, 0, 65, 360);
        if (enemy != null && enemy.GetComponent<Gate>() != null) {
          nearestEnemy = enemy;
        }
      }
      
      // fallback boss search
      var nearestBoss = FindNearestHyperspace(EntType.Boss, Distance, Offset, true, 0, movement.Depth + 1, 0, 65, 360);
      // A boss wins when nothing else was found or when its Distance is smaller, so a nearer enemy
      // keeps priority over a farther boss.
      if (nearestBoss != null) {
        if (nearestEnemy == null || nearestBoss.movement.Distance < nearestEnemy.movement.Distance) {          
          nearestEnemy = nearestBoss;
        }
      }
      
      // The crosshair and the TargetChanged event are updated only when the target changes,
      // including a change to null.
      if (currentTargetEnemy != nearestEnemy) {
        if (currentTargetEnemy != null) {
          currentTargetEnemy.ShowCrosshair(false);
          currentTargetEnemy = null;
        }
 
        if (nearestEnemy != null) {
          currentTargetEnemy = nearestEnemy;
          currentTargetEnemy.ShowCrosshair(true);
        }
        
        EventManager.TriggerTargetChanged(currentTargetEnemy);
      }
      
      // Target line
      if (targetLine != null) {
        // The line follows the ship's spline, starting 1 unit ahead of the ship and 0.5 in front
        // of it in depth.
        targetLine.spline = hsMovement.spline;
        targetLine.depth = movement.Depth - 0.5f;
        targetLine.startDistance = Distance + 1;
        targetLine.offset = Offset;
      }
    }

    /// <summary>
    /// Each frame adds a sine shift along the ship's up axis; with speed 0.5 the sine has a 4
    /// second period.
    /// </summary>
    private void UpdateHover() {
      float speed = 0.5F;
      float amount = 1F;
      hoverTime += Time.deltaTime;
      cachedTransform.position += cachedTransform.up * Mathf.Sin(Mathf.PI * hoverTime * speed) * amount;
    }
    
    /// <summary>
    /// Drops a killed warp ship as the target so auto-fire stops; LateUpdate picks a new target in
    /// the next frame.
    /// </summary>
    private void OnWarpShipKilled(WarpShip enemy, GameEnt attacker) {
      if (currentTargetEnemy == enemy) {
        currentTargetEnemy.ShowCrosshair(false);
        currentTargetEnemy = null;
      }
    }
    
    public override void Restart() {
      base.Restart ();
      // After a revive, health is set to the checkpoint value but never below 1, so a checkpoint
      // saved at 0 health does not restart a dead ship.
      movement.Reset ();

      // Restore Checkpoint state.
      if (revived) health = Mathf.Max(checkpointHealth, 1);
      EventManager.TriggerPlayerHealthChanged(health, startHealth);
      
      if (targetLine != null) targetLine.Reset();
      currentTargetEnemy = null;
      revived = false;
      
      // Cancels any pending revert from a pickup, then equips the default weapon at once.
      CancelInvoke("EquipDefaultWeapon");
      EquipDefaultWeapon();
    }
    
    protected override void OnDamage(int damage, GameEnt attacker) {
      if (!ignoreDamage) {
        base.OnDamage (damage, attacker);
      }
      EventManager.TriggerPlayerHealthChanged(health, startHealth);
      EventManager.TriggerShake(0.2F, 0.005F);
     
      if (anim != null) anim.SetTrigger("hyperSurfHitDamage");
    }
    
    /// <summary>
    /// Hides the ship at once and sends PlayerDeath 2 seconds later through NotifyDeath, after the
    /// PlayerKilled event.
    /// </summary>
    protected override void OnDeath(GameEnt attacker, bool showEffect, bool bonusMultiplier) {
      base.OnDeath (attacker, showEffect, bonusMultiplier);
      EventManager.TriggerPlayerKilled ();
      cachedRigidbody.gameObject.SetActive (false);
      Invoke("NotifyDeath", 2);
    }

    private void NotifyDeath() {
      EventManager.TriggerPlayerDeath();
    }
    
    /// <summary>
    /// With no weapon, both values are 0, so this returns true.
    /// </summary>
    public bool CanShoot() {
      return ShotEnergy >= ShotEnergyRequired;
    }

    /// Fires the projectile.
    public void Fire () {
      // Weapon.Fire may return null, in which case there is no homing setup and no shake.
      GameObject projectile = weapon.Fire(movement, 1);
      
      // free-fire
      if (projectile != null) {
        Projectile p = projectile.GetComponent<Projectile>();
        
        // homing projectile?
        if (p != null && p.movementTrajectory == Projectile.Movement.Homing) {
          // Homing shots use a separate search for their target, with depth bounds of -1 to +5 and
          // other arguments than the crosshair search, so the two can pick different targets.
          EntType homingType = EntType.Boss | EntType.Enemy;
          var nearestEnemy = FindNearestHyperspace(homingType, Distance, Offset, true, movement.Depth - 1, movement.Depth + 5, 0, 50, 180);
          if (nearestEnemy != null) {
            p.SetHomingTarget(nearestEnemy.cachedTransform);
          }
        }
        EventManager.TriggerShake(0.05F, 0.01F);
      }
    }
    
    /// <summary>
    /// Firing the super weapon also starts a slowdown and resets the combo to 0; nothing happens if
    /// none is assigned.
    /// </summary>
    public void FireSuperWeapon() {
      if (superWeapon != null) {
        superWeapon.Fire(movement, 1);
        GameManager.Singleton.Slowdown(0.5F, 0.75F);
        GameManager.Singleton.Combo = 0;
      }
    }
    
    private void OnNewCheckpoint(Checkpoint checkpoint) {
      checkpointHealth = health;
    }
    
    private void OnRevive() {
      revived = true;
    }

    private void OnHealthPickup(HealthPickup pickup) {
      // Capped at startHealth: with health 8, a pickup of 5 and startHealth 10, health becomes 10.
      health = Mathf.Min(pickup.amount + health, startHealth);
      EventManager.TriggerPlayerHealthChanged(health, startHealth);
    }
    
    private void OnWeaponPickup(WeaponPickup pickup) {
      // Cancels the previous pickup's timer so it cannot end the new weapon early.
      CancelInvoke("EquipDefaultWeapon");
      
      // The new weapon comes from the "effects" pool and takes the current weapon's position and
      // rotation before it replaces it.
      Transform spawned = PathologicalGames.PoolManager.Pools["effects"].Spawn(pickup.weaponPrefab.gameObject);
      if (spawned != null) {
        Weapon newWeapon = spawned.GetComponent<Weapon>();
        if (newWeapon != null) {
          newWeapon.cachedTransform.position = weapon.cachedTransform.position;
          newWeapon.cachedTransform.rotation = weapon.cachedTransform.rotation;
          // A replaced pickup weapon goes back to the pool; the default weapon is kept.
          if (weapon != defaultWeapon) PathologicalGames.PoolManager.Pools["effects"].Despawn(weapon.transform, true);
          weapon = newWeapon; // this automatically changes the current weapon
          weapon.owner = collider; // this weapon is in possession
          weapon.cachedTransform.parent = cachedTransform;
          EventManager.TriggerWeaponChanged(weapon, pickup.duration);
          // Reverts to the default weapon after the pickup's duration unless another pickup or
          // Restart cancels it first.
          Invoke("EquipDefaultWeapon", pickup.duration);
        }
      }
    }
    
    /// <summary>
    /// Despawns a pickup weapon back to the pool, but never the default weapon, then sends
    /// WeaponChanged with -1 as the duration.
    /// </summary>
    private void EquipDefaultWeapon() {
      // despawn the old weapon
      if (weapon != null && weapon != defaultWeapon) {
        PathologicalGames.PoolManager.Pools["effects"].Despawn(weapon.transform, true);
        weapon = null;
      }
      
      weapon = defaultWeapon;
      EventManager.TriggerWeaponChanged(weapon, -1);
    }
    
    private void OnGUI() {
      if (DebugCheats.CheatsEnabled) {
        if (GUI.Button(new Rect(5, 100, 100, 20), "Restart")) {
          // Kills the ship with overwhelming damage to go through the normal death and restart
          // flow.
          TakeDamage(99999, null);
        }
        
        if (GUI.Button(new Rect(5, 130, 100, 20), "Auto Win")) {
          // Moves the ship to 95% of the way along the spline.
          movement.Distance = hsMovement.spline.TFToDistance(0.95F);
        }
        
        if (GUI.Button(new Rect(5, 160, 100, 20), "Full Health")) {
          health = startHealth;
          EventManager.TriggerPlayerHealthChanged(health, startHealth);
        }
      }
    }
  }
}
