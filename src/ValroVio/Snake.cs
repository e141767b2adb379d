/*
 * Turns a WarpShip into a chain of body segments that trail the head at fixed distance steps and
 * sway sideways in a travelling sine wave, with a LineRenderer on the same object drawn through
 * them. Awake places the segments and zeroes their own speed and torque. Restart lines them up
 * behind the head again. LateUpdate runs after the base update and repositions every segment and
 * line vertex each frame.
 */
using UnityEngine;

namespace ValroVio
{	
	public class Snake : WarpShip 
	{
		public EntMovement[] segments;
		private LineRenderer lineRenderer;
		public float amplitude = 2; // size of sine wave
		public float frequency = 3; // frequency of sine wave		
		public float curvature = 1; // curvature of movement	
		public float segmentLength = 2.0f; // how far apart to place each segment		
		float t;
		
		protected override void Awake()
		{		
			base.Awake();
			reactToDamage = false;		
			lineRenderer = GetComponent<LineRenderer>();
							
			for(int i = 0; i < segments.Length; i++)
			{
				if(segments[i] != null)
				{					
					segments[i].startOffset = movement.startOffset;
					segments[i].startDistance = movement.startDistance + i * segmentLength;
					segments[i].startDepth = movement.startDepth;					
					segments[i].speed = 0;
					segments[i].torque = 0;
				}
			}		
		}
		
		public override void Restart()
		{
			base.Restart();
			
			for(int i = 0; i < segments.Length; i++)
			{				
				if(segments[i] != null)
				{
					segments[i].Distance = movement.Distance + i * segmentLength;
					segments[i].Offset = movement.Offset;
				}
			}
		}
		
		void OnEnable()
		{			
			EnableSegments(true);		
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();		
			EnableSegments(false);
		}
		
		void EnableSegments(bool enable)
		{
			for(int i = 0; i < segments.Length; i++)
			{
				if(segments[i] != null)
				{
					 segments[i].gameObject.SetActive(enable);	
				}
			}
		}
		
		protected override void LateUpdate()
		{ 			
			base.LateUpdate();			
			
			t += frequency * Time.deltaTime;
			
			for(int i = 0; i < segments.Length; i++)
			{				
				if(segments[i] != null)
				{					
					// Segment i lags the wave by i*curvature radians. With amplitude 2 and
					// curvature 1, segment 0 sits at the head's offset plus 2*sin(t), and segment
					// 1 at the head's offset plus 2*sin(t-1).
					float wave = movement.Offset + amplitude * Mathf.Sin(t - i * curvature);
					segments[i].Offset = wave;
					segments[i].Distance = movement.Distance + i * segmentLength;
					// Vertex i tracks segment i, so a null segment leaves its vertex where it was.
					lineRenderer.SetPosition(i, segments[i].transform.position);
				}
			}			
		}
	}
}
