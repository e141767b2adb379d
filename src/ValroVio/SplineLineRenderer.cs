/*
 * Draws a line along part of a spline, from startDistance over totalDistance, with one vertex per
 * stepDistance. Each vertex is pushed out from the curve by depth, in a direction turned by offset
 * degrees in the spline's local frame. Each frame the vertices ease toward their new targets, and
 * points keeps the last frame's positions for that easing.
 */
using UnityEngine;

namespace ValroVio {
	[RequireComponent(typeof(LineRenderer))]
	public class SplineLineRenderer : MonoBehaviour {
		public CurvySplineBase spline;
		public float startDistance;
		public float totalDistance;
		public float stepDistance = 1.0f;
		public float interpolationSpeed = 10.0f;
		public float offset;
		public float depth;

		LineRenderer lineRenderer;
		Vector3[] points;

		void Awake() {
			lineRenderer = GetComponent<LineRenderer>();
		}

		void OnEnable() {
			// Rebuilding the buffer here and in Reset keeps its length equal to the segment count
			// that LateUpdate loops over.
			points = new Vector3[GetSegments()];
			if (spline == null) spline = HyperspaceGenerator.MainSpline;
			if (lineRenderer != null) lineRenderer.enabled = true;
		}

		void OnDisable() {
			if (lineRenderer != null) lineRenderer.enabled = false;
		}

		public void Reset() {
			points = new Vector3[GetSegments()];
		}

		int GetSegments() {
			// The cast truncates, so totalDistance 10 with stepDistance 3 gives 3 vertices.
			return (int) (totalDistance / stepDistance);
		}

		void LateUpdate() {
			if (lineRenderer != null && spline != null && stepDistance > 0) {
				float endDistance = startDistance + totalDistance;
				float startTF = spline.DistanceToTF(startDistance);
				float endTF = spline.DistanceToTF(endDistance);
				// The vertices run from startTF to one interval short of endTF, because i stops at
				// segments minus one.
				float tfInterval = (endTF - startTF) / GetSegments();
				float pos = startTF;
				int segments = GetSegments();

				lineRenderer.SetVertexCount(segments);
				for (int i = 0; i < segments; ++i) {
					Vector3 position = spline.Interpolate(pos);
					Quaternion rotation = spline.GetOrientationFast(pos);
					float rotOffset = Mathf.Deg2Rad * offset;
					Vector3 localUp = rotation*(Vector3.up*Mathf.Sin(rotOffset) + Vector3.right*Mathf.Cos(rotOffset));
					Vector3 pnt = position + depth*localUp;
					Vector3 lpnt = pnt;
					// A zero entry marks a fresh slot, which snaps to its target instead of easing
					// in from the origin.
					if (points[i] != Vector3.zero) lpnt = Vector3.Lerp(points[i], pnt, interpolationSpeed*Time.deltaTime);
					points[i] = lpnt;
					lineRenderer.SetPosition(i, lpnt);

					pos += tfInterval;
				}
			}
		}
	}
}
