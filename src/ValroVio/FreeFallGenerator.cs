/*
 * Builds a random downward spline at startup and scatters star and obstacle prefabs along its
 * middle segments. Start calls CreateSpline, which appends control points one at a time through
 * AppendSegment. Each append can fill the segment behind the new point by stepping t along it and
 * calling SpawnInside. Star placement depends on counters that carry over between appends
 * (consecutiveStars, starChainSize, lastStarX, totalGaps, totalStars), so segments must be
 * appended in order. Item positions are scaled by the FreeFaller singleton's maxSplineOffset, so a
 * FreeFaller must exist when the spline is generated or no items appear.
 */
using UnityEngine;

namespace ValroVio
{
    [RequireComponent(typeof(CurvySpline))]
    public class FreeFallGenerator : MonoBehaviour
	{
        public FluffyUnderware.Curvy.FollowSpline playerFollow;

        public float splineLength = 200.0f;
        public float distanceBetweenSegments = 10.0f;
        public float gapBetweenPrefabs = 5.0f;
        public float controlPointRandomDistance = 5.0f;

        public float obstacleDensity = 0.25f;

        public int minStarChainSize = 5;
        public int maxStarChainSize = 10;
        public int starGapLength = 5;
        private int starChainSize;
        private int consecutiveStars;
        private float lastStarX;
        private int totalGaps;
        private int totalStars;

        public Transform endPrefab;
        public Transform starPrefab;
        public Transform obstaclePrefab;

		private CurvySpline spline;

		// Use this for initialization
		void Start()
		{
			spline = GetComponent<CurvySpline>();
			CreateSpline();
        }
	
		private void CreateSpline()
		{
            totalStars = 0;
			spline.RefreshImmediately();

            // With the defaults, 200 / 10 gives 20 appends; only indices 3 to 16 generate
            // environment, so the first three and last three segments stay empty.
            int numSegments = (int)(splineLength / distanceBetweenSegments);
            for(int i=0; i<numSegments; i++)
			{
                AppendSegment(i > 2 && i < numSegments - 3);
			}
			
			Transform end = spline.LastVisibleControlPoint.Transform;
			Instantiate(endPrefab, end.position, Quaternion.LookRotation(Vector3.up, Vector3.right));
			
			// Refresh immediately so the mesh gets refreshed as well
			SplinePathMeshBuilder mb = GetComponent<SplinePathMeshBuilder>();

			if(mb != null)
			{
				mb.Refresh();
			}
        }
		
		private void AppendSegment(bool generateEnvironment)
		{
			CurvySplineSegment control = spline.Add();
			// Each control point sits distanceBetweenSegments below the previous one and is jittered
			// sideways and in depth by up to controlPointRandomDistance.
			Vector3 randomOffset = Vector3.down * distanceBetweenSegments +
									Vector3.right * Random.Range(-controlPointRandomDistance, controlPointRandomDistance) +
									Vector3.forward * Random.Range(-controlPointRandomDistance, controlPointRandomDistance);

			if(spline.ControlPoints.Count > 0)
			{
				CurvySplineSegment controlB = spline.ControlPoints[spline.Count - 1];
				control.Position = controlB.Transform.position + randomOffset;

				if(generateEnvironment)
				{
                    // tDelta is the fraction of a segment between item slots: 5 / 10 = 0.5 gives
                    // slots at t = 0 and t = 0.5, two per segment.
                    float tDelta = gapBetweenPrefabs / distanceBetweenSegments;

                    for(float t=0; t<1f; t+=tDelta)
                    {
                        // Both counters start at zero, so the first slot opens a chain. The
                        // counter restarts at -starGapLength, and stars appear only while it is
                        // between 1 and starChainSize - 1. With a gap of 5 and a chain size of 7,
                        // six empty slots (-5 to 0) are followed by six stars, and then a new
                        // chain begins.
                        if(consecutiveStars == starChainSize)
                        {
                            // The integer Random.Range excludes its upper bound, so the chain size
                            // runs from minStarChainSize to maxStarChainSize - 1.
                            starChainSize = Random.Range(minStarChainSize, maxStarChainSize);
                            consecutiveStars = -starGapLength;
                            lastStarX = Random.Range(-1f, 1f);
                        }

                        if(consecutiveStars > 0 && consecutiveStars < starChainSize)
                        {
                            // The star line drifts sideways by a sine of the running slot count
                            // and is clamped to -1..1, the range that SpawnInside scales to
                            // maxSplineOffset.
                            lastStarX += 0.25f * Mathf.Sin(50f * gapBetweenPrefabs * totalGaps / splineLength);
                            lastStarX = Mathf.Clamp(lastStarX, -1f, 1f);

                            // totalStars also counts stars that SpawnInside skips when no
                            // FreeFaller exists, and it stops at the level's per-minigame limit.
                            if(totalStars < LevelManager.Singleton.StarsPerMinigame)
                            {
                                SpawnInside(controlB, starPrefab, t, lastStarX);

                                totalStars++;
                            }
                        }

                        // Each slot rolls for up to two obstacles, each with chance
                        // obstacleDensity / 2. One goes left and one goes right of the star line,
                        // with 0.2 of clearance, so their x can reach -1.2 or 1.2, just outside
                        // the star range.
                        if(Random.Range(0f, 1f) <= obstacleDensity / 2.0f)
                        {
                            SpawnInside(controlB, obstaclePrefab, t, Random.Range(-1f, lastStarX) - 0.2f);
                        }

                        if(Random.Range(0f, 1f) <= obstacleDensity / 2.0f)
                        {
                            SpawnInside(controlB, obstaclePrefab, t, Random.Range(lastStarX, 1f) + 0.2f);
                        }

                        consecutiveStars++;
                        totalGaps++;
                    }
				}
			}

			spline.RefreshImmediately();
		}

        /// <summary>
        /// The side vector is perpendicular to both world forward and the segment's tangent at t. x
        /// scales it by the faller's maxSplineOffset, the same limit that clamps the faller's own
        /// sideways offset.
        /// </summary>
        private void SpawnInside(CurvySplineSegment segment, Transform prefab, float t, float x)
        {
            if(FreeFaller.Singleton != null)
            {
                Vector3 tangent = segment.GetTangent(t);
                Vector3 side = Vector3.Cross(Vector3.forward, tangent);
                Vector3 sideOffset = FreeFaller.Singleton.maxSplineOffset * (x * side);
                
                Vector3 position = segment.Interpolate(t) + sideOffset;
                Instantiate(prefab, position, segment.GetOrientationFast(t));
		    }
        }
    }
}
