/*
 * Moves an entity along a side-scrolling plane where distance is x, offset is y and depth is z. It
 * either reads these from the transform or writes them to the transform, then turns the entity to
 * face right or left. Torque builds up a phase value that makes the offset move up and down around
 * its start.
 */
using UnityEngine;

namespace ValroVio {
  /// <summary>
  /// Simple sidescroller movement controller.
  /// </summary>
  public class SideScrollerMovement : EntMovement {
    public bool trackTransform;
    public float offsetRange = 5;
    
    private float torqueAmount;
    
    protected override void Awake() {
      base.Awake();
      
      startDistance = cachedTransform.position.x;
      startOffset = cachedTransform.position.y;
      startDepth = cachedTransform.position.z;
    }

    protected override void OnEnable () {
      base.OnEnable ();
      torqueAmount = 0;
    }

    protected override void UpdatePosition() {
      if (cachedTransform == null) return;
      
      // In tracking mode the coordinates come from the transform, and position and rotation are
      // left as they are.
      if (trackTransform) {
        // Allows positioning in the editor.
        distance = cachedTransform.position.x;
        offset = cachedTransform.position.y;
        depth = cachedTransform.position.z;
        return;
      } else {
        // Offset from start position, unless part of a formation.
        if (formation == null) {
          // The offset moves within about ±offsetRange of startOffset as torqueAmount grows;
          // members of a formation keep the offset they are given.
          offset = startOffset + offsetRange * TriangleWave.SmoothTriangleWave(torqueAmount);
        }
      }
      
      cachedTransform.position = CoordinatesToPosition(distance, offset, depth);
      
      Vector3 referenceDir = Vector3.right;
      if (!faceForward) referenceDir *= -1;
      cachedTransform.rotation = Quaternion.LookRotation(referenceDir, Vector3.up);
    }
    
    protected override void UpdateTorque() {
      // Reset to 0 in OnEnable, so each activation starts at the same point of the wave.
      torqueAmount += Time.deltaTime * torque;
    }
  }
}
