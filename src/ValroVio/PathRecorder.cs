/*
 * Records the target's position every updateSeconds while the game is running, and can send the
 * target back along those samples to the last checkpoint. Checkpoints append a sample and store
 * its index. ReturnToCheckpoint builds a temporary spline through all samples and moves the target
 * from the newest sample back to the checkpoint sample over the given time. On game start the list
 * is cleared, or cut back to the checkpoint after a revive. Sampling pauses during a traverse so
 * the return trip is not recorded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ValroVio.SuperSplines.Scripts;

namespace ValroVio {
  
  /// <summary>
  /// Records movement of a target transform and optionally replays it on the same object.
  /// </summary>
  public class PathRecorder : MonoBehaviour {
    public Transform target;
    public float updateSeconds = 1;
    public bool normalizeDepth = true;
    
    private List<Vector3> positions = new List<Vector3>();
    private int lastCheckpointIndex;
    private bool isRevive;
    private bool isTraversing;
    private CurvySpline spline;

    /// <summary>
    /// Needs at least two samples and returns false otherwise; any traverse already running is
    /// stopped first.
    /// </summary>
    public bool ReturnToCheckpoint(float seconds) {
      if (positions.Count <= 1) return false;
      StopTraverse();
      StartCoroutine(Traverse(seconds, positions.Count - 1, lastCheckpointIndex));
      return true;
    }

    private IEnumerator Traverse(float seconds, int startIndex, int endIndex)
    {
      // Stops sampling; OnGameStart or the next checkpoint starts it again.
      EndPathUpdate();

      System.GC.Collect();
      spline = CurvySpline.Create();
      spline.AutoRefresh = false;
      spline.AutoRefreshLength = true;
      spline.AutoRefreshOrientation = false;
      spline.Closed = false;
      spline.Orientation = CurvyOrientation.ControlPoints;
      // Each recorded position becomes one control point, so sample and control point indices
      // match.
      spline.Add(positions.ToArray());
      spline.RefreshImmediately();

      // The invalid-index exits leave the temporary spline object in the scene until the next stop.
      if (startIndex < 0 || startIndex >= spline.ControlPointCount) {
        yield break;
      }

      if (endIndex < 0 || endIndex >= spline.ControlPointCount) {
        yield break;
      }

      if (target == null) {
        Debug.LogError("missing target");
        yield break;
      }
	
      isTraversing = true;
      CurvySplineSegment start = spline.ControlPoints[startIndex];
      CurvySplineSegment end = spline.ControlPoints[endIndex];
      // Converts each control point's start into a distance along the spline, so the motion can be
      // eased by distance.
      float startDistance = spline.TFToDistance(start.LocalFToTF(0));
      float endDistance = spline.TFToDistance(end.LocalFToTF(0));

      float distance = startDistance;
      float timeElapsed = 0F;
      float totalZ = 0;
      while (timeElapsed < seconds) {
        timeElapsed += Time.deltaTime;

        // SmoothStep eases at both ends; with start 100, end 20 and 2 seconds, the distance is 60
        // after 1 second. Once timeElapsed reaches seconds, the ratio is at least 1 and the result
        // is clamped to endDistance.
        distance = Mathf.SmoothStep(startDistance, endDistance, timeElapsed / seconds);
        
        Vector3 pos = spline.InterpolateByDistance(distance);

        if (normalizeDepth) {
          // normalize depth, which all be lost as a line
          totalZ += pos.z * Time.deltaTime;
          // Replaces z with a time-weighted running mean of the sampled z, so depth changes are
          // flattened; if every sample has z 5, the result stays 5.
          pos.z = totalZ / timeElapsed;
        }

        target.position = pos;
        yield return null;
      }
      
      isTraversing = false;
      Destroy(spline.gameObject);
    }
  
    /// <summary>
    /// Also destroys any spline left by an earlier traverse.
    /// </summary>
    private void StopTraverse() {
      StopAllCoroutines();
      isTraversing = false;
      if (spline != null) Destroy(spline.gameObject);
    }

    private void BeginPathUpdate() {
      EndPathUpdate();
      // The first sample comes updateSeconds after the call, then one every updateSeconds.
      InvokeRepeating("UpdateSpline", updateSeconds, updateSeconds);
    }
    
    private void EndPathUpdate() {
      CancelInvoke("UpdateSpline");
    }
    
    private void Start () {
      EventManager.OnNewCheckpoint += OnNewCheckpoint;
      EventManager.OnLose += OnLose;
      EventManager.OnRevive += OnRevive;
      EventManager.OnGameStart += OnGameStart;
    }

    private void OnDestroy () {
      EventManager.OnNewCheckpoint -= OnNewCheckpoint;
      EventManager.OnLose -= OnLose;
      EventManager.OnRevive -= OnRevive;
      EventManager.OnGameStart -= OnGameStart;
    }
    
    private void AppendCurrentPosition() {
      if (target == null) {
        Debug.LogError("missing target");
        return;
      }
      AppendPosition(target);
    }
    
    private void AppendPosition(Transform t) {
      positions.Add(t.position);
    }
    
    private void ResetTo(int index) {
      EndPathUpdate();
      if (positions.Count <= 0) {
        return;
      }
      if (index < 0 || index >= positions.Count) {
        return;
      }
      // Removes the sample at index and all later ones: with 10 samples and index 4, samples 0 to
      // 3 remain.
      positions.RemoveRange(index, positions.Count - index);
    }
    
    private void UpdateSpline() {
      if (GameManager.Singleton == null) return;
      if (GameManager.Singleton.State != GameManager.GameState.Started) return;
      // Samples are taken only while the game is in the Started state and no traverse is running.
      if (isTraversing) return;
      
      AppendCurrentPosition();
    }

    private void OnGameStart () {
      StopTraverse();
      
      // After a revive, the path is kept up to the checkpoint; otherwise a new path starts. Both
      // cases then add the current position as the first new sample.
      if (isRevive) {
        ResetTo(lastCheckpointIndex);
      } else {
        positions.Clear();
      }
      
      AppendCurrentPosition();
      BeginPathUpdate();
    }

    private void OnNewCheckpoint (Checkpoint checkpoint) {
      int lastIndex = positions.Count;
      // Compares against this component's own transform; a last sample within 10 units is replaced
      // by the checkpoint sample.
      if (lastIndex > 0 && Vector3.Distance(positions[lastIndex - 1], transform.position) < 10) {
        positions.RemoveAt(lastIndex - 1);  // remove potentially footsy checkpoint
      }
      AppendCurrentPosition();
      BeginPathUpdate();
      
      // Points at the sample just added, which ReturnToCheckpoint uses as the end of its traverse.
      lastCheckpointIndex = positions.Count - 1;
    }

    /// <summary>
    /// After a loss, the next game start clears the path instead of trimming it.
    /// </summary>
    private void OnLose () {
      isRevive = false;
      lastCheckpointIndex = 0;
      EndPathUpdate();
    }

    private void OnRevive () {
      isRevive = true;
    }
  }
}
