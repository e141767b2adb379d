// Stand-in for Curvy's CurvySplineSegment: a control point (child of the spline's GameObject) and the segment that starts at it.
using UnityEngine;

public class CurvySplineSegment : MonoBehaviour
{
	public Vector3[] UserValues = new Vector3[0];

	public Transform Transform
	{
		get { return transform; }
	}

	public Vector3 Position
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	public CurvySpline Spline
	{
		get { return transform.parent != null ? transform.parent.GetComponent<CurvySpline>() : null; }
	}

	public float LocalFToTF(float localF)
	{
		CurvySpline spline = Spline;
		return spline != null ? spline.SegmentToTF(this, localF) : 0f;
	}

	public Vector3 Interpolate(float localF)
	{
		CurvySpline spline = Spline;
		return spline != null ? spline.SegmentPosition(this, localF) : Position;
	}

	public Vector3 GetTangent(float localF)
	{
		CurvySpline spline = Spline;
		return spline != null ? spline.SegmentTangent(this, localF) : transform.forward;
	}

	public Quaternion GetOrientationFast(float localF)
	{
		CurvySpline spline = Spline;
		return spline != null ? spline.SegmentOrientation(this, localF) : transform.rotation;
	}
}
