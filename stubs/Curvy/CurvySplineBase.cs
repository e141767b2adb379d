// Stand-in for Curvy's CurvySplineBase: the queries the game makes on any spline (position, tangent, orientation, length, TF/distance, user values).
using UnityEngine;

public abstract class CurvySplineBase : MonoBehaviour
{
	public abstract float Length { get; }

	public abstract bool IsInitialized { get; }

	public abstract Vector3 Interpolate(float tf);

	public abstract Vector3 GetTangent(float tf);

	public abstract Quaternion GetOrientationFast(float tf);

	public abstract Vector3 InterpolateUserValue(float tf, int index);

	public abstract float DistanceToTF(float distance);

	public abstract float TFToDistance(float tf);

	public abstract float GetNearestPointTF(Vector3 p);

	public Vector3 InterpolateByDistance(float distance)
	{
		return Interpolate(DistanceToTF(distance));
	}
}
