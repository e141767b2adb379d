using UnityEngine;

namespace ValroVio
{	
	public class SlitherCreature : AvoidanceCreature 
	{		
		public LineRenderer lineRenderer;
		public float amplitude = 2; // size of sine wave
		public float frequency = 3; // frequency of sine wave		
		public float curvature = 1; // curvature of movement
		public int segments = 5; // number of segments
		public float segmentLength = 2.0f; // how far apart to place each segment	
		
		float t;

		protected override void Start () 
		{			 
			base.Start();	
			
			// The vertex count is set once at Start; changing segments later would not resize the
			// line.
			lineRenderer.SetVertexCount(segments);
		}
		
		// Update is called once per frame
		protected override void Update () 
		{
			base.Update();
			
			if(Player.Singleton == null) return;			
			
			float playerDistance = cachedTransform.position.x - Player.Singleton.cachedTransform.position.x;
			
			// The wave animates only while the player is within moveProximity along x, on either
			// side.
			if(playerDistance < moveProximity && playerDistance > -moveProximity)
			{
				t += frequency * Time.deltaTime;
				
				for(int i = 0; i < segments; i++)
				{		
					// Each segment lags the one before by curvature radians, which makes the wave
					// travel down the body.
					float wave = amplitude * Mathf.Sin(t - i * curvature);
					Vector3 pos = i * segmentLength * Vector3.right + wave * Vector3.forward;
					lineRenderer.SetPosition(i, pos);				
				}
			}
		}
	}
}
