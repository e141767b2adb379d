using UnityEngine;
using ValroVio;

// Based on http://forum.unity3d.com/threads/35317-Calculating-ball-trajectory-to-hit-a-target

namespace ValroVio {
  public class PhysicsHelper : MonoBehaviour {
    /// <summary>
    /// Sets rigidbody velocity to follow a parabolic trajectory to the target position.
    /// </summary>
    public static void AimAt(Transform t, Vector3 targetPosition, float lob = 1f, float maxSpeed = Mathf.Infinity) {
      // Speed is capped at maxSpeed while direction is kept, so a capped shot may fall short.
      var velocity = GetTrajectoryVelocity(t.position, targetPosition, lob, Physics.gravity);
      var speed = Vector3.Magnitude(velocity);
      var clampedVelocity = velocity.normalized * Mathf.Min(speed, maxSpeed);
      t.rigidbody.velocity = clampedVelocity;
    }
    
    /// <summary>
    /// Calculates the velocity to reach the target.
    /// </summary>
    public static Vector3 GetTrajectoryVelocity(Vector3 startingPosition, Vector3 targetPosition,
                                                float lob, Vector3 gravity) {
      // Time delta
      var timeDelta = Time.fixedDeltaTime;
    
      // Projectile will reach target in n frames.
      var n = Mathf.Ceil(1.0F / timeDelta);
      
      // Timescaled to projectile frames
      var timeScaledToProjectileFPS = lob * n;
    
      // per frame delta
      var deltaPerFrame = timeDelta * timeDelta * gravity;
    
      // Solves start + v*t + g*(t*t + t)/2 = target for a per-frame v, with t = lob * n frames;
      // lob is roughly the flight time in seconds.
      var result = (startingPosition + ((timeScaledToProjectileFPS * timeScaledToProjectileFPS + timeScaledToProjectileFPS) * deltaPerFrame / 2) - targetPosition) * -1 / timeScaledToProjectileFPS;
      
      // Converts the per-frame displacement into a per-second velocity.
      result /= timeDelta;      
      return result;
    }
  }
}
