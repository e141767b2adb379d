// Stand-in for Curvy's FollowSplineAndLookAt: a FollowSpline that also turns its transform to face the way it moves.
using UnityEngine;

namespace FluffyUnderware.Curvy
{
	public class FollowSplineAndLookAt : FollowSpline
	{
		protected override void Place()
		{
			if (Spline == null)
			{
				return;
			}
			transform.position = Spline.Interpolate(CurrentTF);
			Quaternion orientation = Spline.GetOrientationFast(CurrentTF);
			Vector3 ahead = Spline.GetTangent(CurrentTF) * mDirection;
			transform.rotation = Quaternion.LookRotation(ahead, orientation * Vector3.up);
		}
	}
}
