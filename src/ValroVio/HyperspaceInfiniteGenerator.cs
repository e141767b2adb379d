/*
 * Keeps extending a spline ahead of the hyperspace ship. Start builds splineLength /
 * distanceBetweenSegments initial points and refreshes the mesh once at the end. Afterwards,
 * Update appends one point per frame, each with a mesh refresh, while the ship's Distance is
 * within generateDistanceAhead of the spline's Length.
 */
using UnityEngine;

namespace ValroVio
{
    [RequireComponent(typeof(CurvySpline))]
	public class HyperspaceInfiniteGenerator : MonoBehaviour
	{
		public float splineLength = 200.0f;
		public float distanceBetweenSegments = 10.0f;
		public float controlPointRandomDistance = 5.0f;
		public float generateDistanceAhead = 50.0f;
		
		private CurvySpline spline;
		
		// Use this for initialization
		void Start ()
		{
			spline = GetComponent<CurvySpline>();
			CreateSpline();
		}
		
		private void CreateSpline()
		{
			spline.RefreshImmediately();
			
			int numSegments = (int)(splineLength / distanceBetweenSegments);
			for(int i=0; i<numSegments; i++)
			{
				AppendSegment(false);
			}			
			
			SplinePathMeshBuilder mb = GetComponent<SplinePathMeshBuilder>();
			if(mb != null)
			{
				mb.Refresh();
			}
		}
		
		void Update()
		{
			if(HyperspaceShip.Singleton != null)
			{
				// With the defaults, growth starts once the ship passes 150 of 200 units and
				// continues until the spline again reaches 50 units beyond it.
				if(HyperspaceShip.Singleton.Distance > spline.Length - generateDistanceAhead)
				{
					AppendSegment(true);
				}
			}
		}
		
		private void AppendSegment(bool refreshMesh)
		{
			CurvySplineSegment control = spline.Add();
			// The step along x is a fixed 10 units; distanceBetweenSegments only sets how many
			// initial points are made.
			Vector3 right = Vector3.right * 10.0f;
			Vector3 randomOffset = right + Vector3.up * Random.Range(-controlPointRandomDistance, controlPointRandomDistance) +
									Vector3.forward * Random.Range(-controlPointRandomDistance, controlPointRandomDistance);
			
			if(spline.ControlPoints.Count > 0)
			{
				CurvySplineSegment controlB = spline.ControlPoints[spline.Count - 1];
				control.Position = controlB.Transform.position + randomOffset;
			}
			
			spline.RefreshImmediately();
			
			if(refreshMesh)
			{
				SplinePathMeshBuilder mb = GetComponent<SplinePathMeshBuilder>();
				if(mb != null)
				{
					mb.Refresh();
				}
			}
		}
	}
}
