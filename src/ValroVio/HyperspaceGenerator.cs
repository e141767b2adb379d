/*
 * Builds the hyperspace spline and fills it zone by zone. Awake publishes the spline through the
 * static MainSpline, which HyperspaceMovement.OnEnable reads to attach itself. Start then
 * generates control points unless the spline is pregenerated, runs CreateZones, and caches the
 * mesh renderer's material, which OnGameStart restores. CreateZones walks the zones in order,
 * drops a ZoneStart marker at each zone's start, and calls SpawnEnt at evenly spaced distances
 * with prefabs drawn by Zone.RandomEnt. SpawnEnt either hands distance and angle to the prefab's
 * HyperspaceMovement or places the prefab once at a fixed point around the spline.
 */
using UnityEngine;

namespace ValroVio
{
    /// <summary>
    /// This script generates the spline followed by the players, items, and enemies.
    /// I suggest you don't mess with the generator too much because the models probably won't work as well.
    /// </summary>
    [RequireComponent(typeof(CurvySpline))]
	public class HyperspaceGenerator : MonoBehaviour
	{
        [System.Serializable]
        public class Zone
        {
            public enum Type { Normal, BossFight }

            [System.Serializable]
			public class ZoneEnt
			{
                public Transform prefab;
                public float p;
                public bool isCentered;
                public bool randomizeOffset = true;
            }

            public ZoneEnt[] ents;

            public float spacing;
            public float totalDistance;

            public Type type;

            // Returns a random ent (p = probability, isCentered = orientation, randomizeOffset = start at random angle)
            public Transform RandomEnt(out bool centered, out bool randomizedOffset)
            {
                // Picks by cumulative probability. With p values 0.2 and 0.3, r = 0.4 fails the
                // first test (0.4 > 0.2) and passes the second (0.4 <= 0.5). Any r above the total
                // of all p returns null, so a total below 1 leaves that share of slots empty, and
                // probability beyond a running total of 1 is never reached.
                float r = Random.value;
                float sum = 0f;

                for(int i=0; i<ents.Length; i++)
                {
                    ZoneEnt ze = ents[i];

                    // This chance matched
                    if(r <= sum + ze.p)
                    {
                        centered = ze.isCentered;
                        randomizedOffset = ze.randomizeOffset;

                        return ze.prefab;
                    }

                    sum += ze.p;
                }

                // No match? Return null and default settings
                centered = false;
                randomizedOffset = false;
                return null;
            }
        }

		public float splineLength = 200.0f;
		public float distanceBetweenSegments = 10.0f;
		public float controlPointRandomDistance = 5.0f;
        public float maxSplineOffset = 7.0f;

        public Transform endPrefab;
        public Transform endGate;

        public ZoneStart zoneStartPrefab;
        public Zone[] zones;

        private CurvySpline spline;
		private Material startMaterial;

        public static CurvySpline MainSpline { get { return currentSpline; }}
        private static CurvySpline currentSpline;

        public bool isPregeneratedSpline = false;

        private void Awake()
        {
            // Hacky, may be called before Start()
            currentSpline = GetComponent<CurvySpline>();
            spline = currentSpline;
        }

		// Use this for initialization
		void Start ()
		{
			EventManager.OnGameStart += OnGameStart;

            if(!isPregeneratedSpline)
			{	
				CreateSpline();
			}

            CreateZones();

			SplinePathMeshBuilder mb = GetComponent<SplinePathMeshBuilder>();
			if(mb != null)
			{
				// The cached material is reassigned to the mesh at every game start by
				// OnGameStart.
				startMaterial = mb.renderer.material;
			}
        }

		void OnDestroy()
		{
			EventManager.OnGameStart -= OnGameStart;
		}

		private void OnGameStart()
		{
			SplinePathMeshBuilder mb = GetComponent<SplinePathMeshBuilder>();
			if(mb != null)
			{
				mb.renderer.material = startMaterial;
			}
		}

        public void CreateSpline()
		{
			// Existing segments and control points are cleared before appending, so calling this
			// again replaces the spline instead of extending it.
			spline = GetComponent<CurvySpline>();
			spline.Segments.Clear();
			spline.Clear();
			spline.RefreshImmediately();
			
			// With the defaults, 200 / 10 gives 20 appended control points.
			int numSegments = (int)(splineLength / distanceBetweenSegments);
			for(int i=0; i<numSegments; i++)
			{
				AppendSegment();
			}			
			
			SplinePathMeshBuilder mb = GetComponent<SplinePathMeshBuilder>();

			if(mb != null)
			{
				mb.Refresh();
			}
        }

		public void CreateZones()
		{
			int i;
			spline.RefreshImmediately();
			float current = 0f;

            for(i=0; i<zones.Length; i++)
			{
                Zone zone = zones[i];

				// The cutoff uses the configured splineLength, not the spline's measured Length.
				if(current >= splineLength)
				{
					break;
				}

				float pos = 0f;

                // Add spawner prefab at the beginning of the zone
                if(zoneStartPrefab != null)
                {
                    ZoneStart zs = Instantiate(zoneStartPrefab) as ZoneStart;
                    zs.transform.position = spline.InterpolateByDistance(current);
                    zs.transform.rotation = spline.GetOrientationFast(spline.DistanceToTF(current));

                    zs.zone = zone;
                }

                // Doesn't spawn any ents
                if(zone.spacing <= 0f || zone.ents.Length <= 0)
                {
                    // A zone with no spacing or no ents still uses up its totalDistance, leaving
                    // that stretch empty apart from its marker.
                    current += zone.totalDistance;
                }
				else
				{
	                // Get positions where we should spawn ents
	                while(pos + zone.spacing < zone.totalDistance)
	                {
	                    // Slots fall at whole multiples of spacing strictly inside the zone.
	                    // Spacing 10 with totalDistance 35 gives 10, 20 and 30, but totalDistance
	                    // 30 gives only 10 and 20.
	                    pos += zone.spacing;
	
						// pos is below totalDistance here, so the zone's end also lies past
						// splineLength, and the outer check then ends the zone loop.
						if(current + pos >= splineLength)
						{
							break;
						}
	
                        bool isCentered, randomOffset;

                        Transform randomEnt = zone.RandomEnt(out isCentered, out randomOffset);

                        if(randomEnt != null)
                        {
                            // The angle is in radians here and converted to degrees for the
                            // movement offset; a negative one keeps a centered ent on the spline.
                            SpawnEnt(randomEnt, current + pos, randomOffset ? Random.Range(0f, 2.0f * Mathf.PI) : (isCentered ? -1f : 0f));
                        }
	                }
	
	                current += zone.totalDistance;
				}
            }

            if(endPrefab != null)
            {
				Transform end = spline.LastVisibleControlPoint.Transform;
				// The end prefab takes the spline's orientation at its very end (TF 1).
				Instantiate(endPrefab, end.position, spline.GetOrientationFast(1f));
			}
			
			// Spawn end of level sign
			if(endGate != null)
			{
                // The gate sits 5 units of arc length before the spline's end, with angle 0.
                SpawnEnt(endGate, spline.TFToDistance(1.0f) - 5f, 0f);
			}
        }
		
		private void AppendSegment()
		{
			CurvySplineSegment control = spline.Add();
			
			if(spline.Count > 0)
			{
				// Each new point steps distanceBetweenSegments along world x and is jittered in y
				// and z by up to controlPointRandomDistance, relative to the control point at
				// index Count - 1.
				Vector3 right = Vector3.right * distanceBetweenSegments;
				Vector3 randomOffset = right + Vector3.up * Random.Range(-controlPointRandomDistance, controlPointRandomDistance) +
										Vector3.forward * Random.Range(-controlPointRandomDistance, controlPointRandomDistance);
				
				CurvySplineSegment controlB = spline.ControlPoints[spline.Count - 1];
				control.Position = controlB.Transform.position + randomOffset;
			}

			spline.RefreshImmediately();
		}

		// Angle is in radians
		private void SpawnEnt(Transform prefab, float distance, float angle)
		{
			Transform ent = Instantiate(prefab) as Transform;
			// Ents with a HyperspaceMovement keep moving after spawning, so they get the spline,
			// the ship's movement as target, and their coordinates. Initialize then records these
			// as start values and places the ent.
			HyperspaceMovement hm = ent.GetComponentInChildren<HyperspaceMovement>();

			if(hm != null)
			{
				if(HyperspaceShip.Singleton != null)
				{
					hm.target = HyperspaceShip.Singleton.movement;
				}

				hm.spline = spline;
                // Negative angles clamp to 0, so a centered moving ent gets an offset of 0
                // degrees, the same as a non-random one. Its depth stays the prefab's own
                // startDepth.
                hm.Offset = Mathf.Rad2Deg * Mathf.Max(angle, 0f);
				hm.Distance = distance;

                hm.Initialize();
			}
			else
			{
				float tf = spline.DistanceToTF(distance);
                Vector3 offsetPos = Vector3.zero;

                // Don't do a random angle if it's negative
                if(angle >= 0f)
                {
                    // This generates a random orientation offset from the interpolated spline position
                    Vector3 tan = spline.GetTangent(tf);
                    // right and up are both perpendicular to the tangent, so the offset lies in
                    // the plane across the spline at that point.
                    Vector3 right = Vector3.Cross(Vector3.up, tan);
                    Vector3 up = Vector3.Cross(right, tan);
                    // Static ents are placed once at radius maxSplineOffset: angle 0 puts them
                    // along up and pi/2 along right, while a negative angle leaves them on the
                    // spline itself.
                    offsetPos = maxSplineOffset * (Mathf.Cos(angle) * up + Mathf.Sin(angle) * right);
                }

                ent.position = spline.Interpolate(tf) + offsetPos;
                ent.rotation = spline.GetOrientationFast(tf);
			}
		}
    }
}
