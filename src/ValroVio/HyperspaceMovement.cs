using UnityEngine;

namespace ValroVio
{
	/// <summary>
	/// Movement script for entities in the hyperspace stage (moving along a spline).
	/// The formula for position is specified in terms of arc length along the spline,
	/// a radius around the spline and finally the rotation around the tangent of the
	/// spline at that point.
	/// </summary>
	public class HyperspaceMovement : EntMovement
    {        
		public CurvySplineBase spline; //!< Spline that the ent follows

        public override Vector3 CoordinatesToPosition(float distance, float offset, float depth)
        {

            // Returns the origin until the spline exists and is initialized.
            if(spline == null || !spline.IsInitialized)
            {
                return Vector3.zero;
            }
            
            Vector3 p = spline.InterpolateByDistance(distance);
            float tf = spline.DistanceToTF(distance);
            Quaternion q = spline.GetOrientationFast(tf);

            float rad = Mathf.Deg2Rad * offset;

            // Offset rotates a radial vector around the path tangent, and depth is the radius.
            // Offset 0 points along the orientation's right, and 90 points along its up.
            Vector3 right = q * (Vector3.up * Mathf.Sin(rad) + Vector3.right * Mathf.Cos(rad));
            
            return p + depth * right;
        }

        protected override void Awake()
        {
            base.Awake();

			UpdatePosition();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

			if(HyperspaceGenerator.MainSpline != null)
			{
				spline = HyperspaceGenerator.MainSpline;

				UpdatePosition();
			}
        }

		public override bool IsOutsideLevel()
		{
			if(spline != null)
			{
				return distance >= spline.Length;
			}

			return false;
		}

        protected override void UpdatePosition()
		{
			if(spline == null || !spline.IsInitialized)
			{
				return;
			}

            float tf = spline.DistanceToTF(distance);

            // Position
            Vector3 p = spline.Interpolate(tf);

            // Rotation
            Quaternion q = spline.GetOrientationFast(tf);

            float rad = Mathf.Deg2Rad * offset;

            // Direction in which the ent is facing at the end
            Vector3 right = q * (Vector3.up * Mathf.Sin(rad) + Vector3.right * Mathf.Cos(rad));

            // This is the same position as before, except it's calculated the way it was done in the Y coordinate level (cylinder-wrapping)
            cachedTransform.position = p + depth * right;

            // Forward orientation
            Vector3 forward = q * Vector3.forward;

            if(!faceForward)
			{
				forward *= -1.0f;
			}

			// The ent's up points toward the spline axis, so ents on a tube face inward.
			cachedTransform.rotation = Quaternion.LookRotation(forward, -right);
		}

        /// <summary>
        /// Only wraps by one turn. For example, 725 becomes 365.
        /// </summary>
        private float NormalizeAngle(float angle)
        {
            float outputAngle = angle;

            if(angle >= 360.0f)
			{
				outputAngle -= 360.0f;
			}
			else if(angle < 0.0f)
			{
				outputAngle += 360.0f;
			}

            return outputAngle;
        }
		
		public override float OffsetFrom(float other)
		{
			// Returns the shortest signed angle from offset to other, in the range -180 to 180.
			return Mathf.DeltaAngle(offset, other);
		}
		
		public override void ApproachTargetOffset()
		{
			// Lerp the offset toward the target
			
			offset = Mathf.LerpAngle(offset, target.Offset, Time.deltaTime);
		}
	}
}
