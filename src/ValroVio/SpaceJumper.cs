/*
 * Controls the player in the vertical jump level: tilt sets the horizontal speed and gravity
 * handles the fall. Landing on a Bounce trigger while falling makes the player jump, pushes the
 * platform down and back up, and raises the camera and death trigger to follow the platform's
 * height. Game events reset the position and velocity.
 */
using UnityEngine;
using System.Collections;

namespace ValroVio {
  /// <summary>
  /// All SpaceJump level code.
  /// </summary>
  [RequireComponent(typeof(Collider), typeof(Rigidbody))]
  public class SpaceJumper : GameEnt {
    public Animator anim;
    public float jumpForce = 20;
    public Transform deathTrigger;
    public float deathTriggerOffset = 5;
    public Transform cameraTransform;
    public float cameraOffset = 5;
    
    public float tiltSensitivity = 80;
    
    private static SpaceJumper jumper;
    public static SpaceJumper Singleton {
      get { return jumper; }
      set { jumper = value; }
    }
    
    protected override void Awake () {
      base.Awake ();
      EventManager.OnPreGame += OnPreGame;
      EventManager.OnGameStart += OnGameStart;
      Singleton = this;
      entType = EntType.Player;
      // Turns off damage from impacts, so landing on platforms does not hurt the player.
      damageOnImpact = false;
      if (anim != null) anim.Play("Falling");
    }
    
    protected override void OnDestroy () {
      base.OnDestroy ();
      EventManager.OnPreGame -= OnPreGame;
      EventManager.OnGameStart -= OnGameStart;
      Singleton = null;
    }
    
    protected override void Update () {
      base.Update ();
      
      // Manipulate position using input.
      // Tilt is always used here; there is no keyboard fallback.
      float newDirection = Input.acceleration.x;
      
      // Keeps the vertical velocity, sets x from tilt, and sets z to 0: a tilt of 0.5 at 80
      // sensitivity and 60 fps gives about 0.67 units per second.
      cachedRigidbody.velocity = Vector3.up * cachedRigidbody.velocity.y + tiltSensitivity * Time.deltaTime * newDirection * Vector3.right;
    }
    
    protected void OnTriggerStay(Collider collider) {
      // Bounces only while falling and more than 1 unit above the trigger's center, so touching a
      // platform from below or from the side does nothing.
      if (cachedRigidbody.velocity.y < 0) {
        if (cachedTransform.position.y - collider.transform.position.y > 1) {
          Bounce bounce = collider.GetComponent<Bounce>();

          if (bounce != null) {
            Jump();
            // Moves the camera and death trigger up to the new platform height.
            SetPlatformHeight(bounce.transform.position.y);
            
            StartCoroutine(Bounce(bounce.gameObject));
          }
        }
      }
    }
    
    /// <summary>
    /// Pushes the platform down 1.5 units, then after 0.125 seconds back up by the same amount.
    /// </summary>
    private IEnumerator Bounce(GameObject target) {
      TweenPosition.Begin(target.gameObject, 0.125F, target.transform.position + Vector3.down * 1.5F);
      yield return new WaitForSeconds(0.125F);
      TweenPosition.Begin(target.gameObject, 0.125F, target.transform.position + Vector3.up * 1.5F);
    }

    private void OnTriggerExit(Collider collider) {
      if (collider.gameObject.GetComponent<LevelBoundary>() != null) {
        EventManager.TriggerOutsideLevelBoundary();
      }
    }
    
    private void Jump() {
      // Replaces only the vertical velocity with jumpForce, so the horizontal motion from tilt
      // carries on.
      cachedRigidbody.velocity = new Vector3(cachedRigidbody.velocity.x, jumpForce, cachedRigidbody.velocity.z);
      if (anim != null) anim.CrossFade("Jump", 0.125F);
    }

    protected void Reset() {
      cachedRigidbody.velocity = Vector3.zero;
      cachedTransform.position = Vector3.zero;
      // Snaps the camera and death trigger to height 0 without tweening.
      SetPlatformHeight(0, false);
    }
    
    /// <summary>
    /// The camera goes to height + cameraOffset and the death trigger to height -
    /// deathTriggerOffset; with height 10 and the defaults, that is 15 and 5.
    /// </summary>
    private void SetPlatformHeight(float height, bool interpolate = true) {
      if (cameraTransform != null) {
        Vector3 newPos = new Vector3(cameraTransform.position.x, height + cameraOffset, cameraTransform.position.z);
        if (interpolate) {
          TweenPosition.Begin(cameraTransform.gameObject, 0.5F, newPos);
        } else {
          cameraTransform.position = newPos;
        }
      }
      
      if (deathTrigger != null) {
        Vector3 newPos = new Vector3(deathTrigger.position.x, height - deathTriggerOffset, deathTrigger.position.z);
        if (interpolate) {
          TweenPosition.Begin(deathTrigger.gameObject, 0.5F, newPos);
        } else {
          deathTrigger.position = newPos;
        }
      }
    }

    private void OnPreGame() {
      Reset();
    }

    /// <summary>
    /// Hides the player, snaps the camera and death trigger back to height 0, and sends PlayerDeath
    /// 2 seconds after PlayerKilled.
    /// </summary>
    protected override void OnDeath(GameEnt attacker, bool showEffect, bool bonusMultiplier)
    {
      base.OnDeath (attacker, showEffect, bonusMultiplier);
      EventManager.TriggerPlayerKilled ();
      Invoke("NotifyDeath", 2);
      cachedRigidbody.gameObject.SetActive (false);
      SetPlatformHeight(0, false);
    }
    
    private void NotifyDeath() {
			EventManager.TriggerPlayerDeath();
    }

    private void OnGameStart() {
      rigidbody.velocity = Vector3.zero;
    }
  }
}
