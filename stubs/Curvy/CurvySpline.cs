// Stand-in for Curvy's CurvySpline: control points are its child CurvySplineSegments in order; Catmull-Rom or linear interpolation, length and TF/distance tables by sampling.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CurvySpline : CurvySplineBase
{
	const int Samples = 16;

	public CurvyInterpolation Interpolation = CurvyInterpolation.CatmulRom;
	public CurvyOrientation Orientation = CurvyOrientation.Tangent;
	public bool Closed;
	public bool AutoRefresh = true;
	public bool AutoRefreshLength = true;
	public bool AutoRefreshOrientation = true;

	// Caches, rebuilt from the child control points; not copied when the spline is cloned.
	[NonSerialized] List<CurvySplineSegment> mPoints;
	[NonSerialized] int mChildCount;
	[NonSerialized] Vector3[] mSnapshot;
	[NonSerialized] Quaternion[] mRotSnapshot;
	[NonSerialized] bool mSnapClosed;
	[NonSerialized] CurvyInterpolation mSnapInterpolation;
	[NonSerialized] CurvyOrientation mSnapOrientation;
	[NonSerialized] bool mDirty;
	[NonSerialized] bool mInitialized;

	// Cumulative distance at each sample (Samples + 1 per segment) and the up vector carried along to it.
	[NonSerialized] float[] mDist;
	[NonSerialized] Vector3[] mUp;
	[NonSerialized] float mLength;

	public static CurvySpline Create()
	{
		GameObject go = new GameObject("Curvy Spline");
		return go.AddComponent<CurvySpline>();
	}

	void Start()
	{
		RefreshImmediately();
	}

	public override bool IsInitialized
	{
		get { return mInitialized; }
	}

	public List<CurvySplineSegment> ControlPoints
	{
		get
		{
			SyncPoints();
			return mPoints;
		}
	}

	public int ControlPointCount
	{
		get { return ControlPoints.Count; }
	}

	// The segments: every control point that starts one (all of them when closed, all but the last when open).
	public List<CurvySplineSegment> Segments
	{
		get
		{
			List<CurvySplineSegment> points = ControlPoints;
			int count = SegmentCount;
			List<CurvySplineSegment> segments = new List<CurvySplineSegment>(count);
			for (int i = 0; i < count; i++)
			{
				segments.Add(points[i]);
			}
			return segments;
		}
	}

	// Number of segments.
	public int Count
	{
		get { return SegmentCount; }
	}

	public CurvySplineSegment LastVisibleControlPoint
	{
		get
		{
			List<CurvySplineSegment> points = ControlPoints;
			return points.Count > 0 ? points[points.Count - 1] : null;
		}
	}

	public override float Length
	{
		get
		{
			EnsureCache();
			return mLength;
		}
	}

	// Appends a control point at the position of the current last one (or the spline's own position).
	public CurvySplineSegment Add()
	{
		List<CurvySplineSegment> points = ControlPoints;
		Vector3 position = points.Count > 0 ? points[points.Count - 1].Position : transform.position;
		return AddPoint(position);
	}

	public CurvySplineSegment[] Add(params Vector3[] positions)
	{
		CurvySplineSegment[] added = new CurvySplineSegment[positions.Length];
		for (int i = 0; i < positions.Length; i++)
		{
			added[i] = AddPoint(positions[i]);
		}
		return added;
	}

	public void Clear()
	{
		List<CurvySplineSegment> points = ControlPoints;
		for (int i = 0; i < points.Count; i++)
		{
			// Detached first, so the points are gone from the spline before the end-of-frame destroy.
			points[i].transform.SetParent(null);
			Destroy(points[i].gameObject);
		}
		mPoints = null;
		mDirty = true;
	}

	public void RefreshImmediately()
	{
		mPoints = null;
		mDirty = true;
		EnsureCache();
		mInitialized = true;
	}

	public override Vector3 Interpolate(float tf)
	{
		int seg;
		float f;
		if (!TFToSegment(tf, out seg, out f))
		{
			return SinglePosition();
		}
		return PositionAt(seg, f);
	}

	public override Vector3 GetTangent(float tf)
	{
		int seg;
		float f;
		if (!TFToSegment(tf, out seg, out f))
		{
			return transform.forward;
		}
		return TangentAt(seg, f);
	}

	public override Quaternion GetOrientationFast(float tf)
	{
		int seg;
		float f;
		if (!TFToSegment(tf, out seg, out f))
		{
			return transform.rotation;
		}
		return OrientationAt(seg, f);
	}

	public override Vector3 InterpolateUserValue(float tf, int index)
	{
		List<CurvySplineSegment> points = ControlPoints;
		if (points.Count == 0)
		{
			return Vector3.zero;
		}
		int seg;
		float f;
		if (!TFToSegment(tf, out seg, out f))
		{
			return UserValue(points[0], index);
		}
		Vector3 a = UserValue(points[seg], index);
		Vector3 b = UserValue(points[(seg + 1) % points.Count], index);
		return Vector3.Lerp(a, b, f);
	}

	public override float DistanceToTF(float distance)
	{
		EnsureCache();
		int count = SegmentCount;
		if (count == 0 || mLength <= 0f)
		{
			return 0f;
		}
		if (distance <= 0f)
		{
			return 0f;
		}
		if (distance >= mLength)
		{
			return 1f;
		}
		int lo = 0;
		int hi = count * Samples;
		// Binary search over all samples for the last one whose distance is <= distance.
		while (hi - lo > 1)
		{
			int mid = (lo + hi) / 2;
			if (SampleDistance(mid) <= distance)
			{
				lo = mid;
			}
			else
			{
				hi = mid;
			}
		}
		float d0 = SampleDistance(lo);
		float d1 = SampleDistance(lo + 1);
		float frac = d1 > d0 ? (distance - d0) / (d1 - d0) : 0f;
		return Mathf.Clamp01((lo + frac) / (count * Samples));
	}

	public override float TFToDistance(float tf)
	{
		EnsureCache();
		int count = SegmentCount;
		if (count == 0)
		{
			return 0f;
		}
		float s = Mathf.Clamp01(tf) * count * Samples;
		int k = Mathf.Min(Mathf.FloorToInt(s), count * Samples - 1);
		float frac = s - k;
		return Mathf.Lerp(SampleDistance(k), SampleDistance(k + 1), frac);
	}

	public override float GetNearestPointTF(Vector3 p)
	{
		EnsureCache();
		int count = SegmentCount;
		if (count == 0)
		{
			return 0f;
		}
		float bestTF = 0f;
		float bestSqr = float.MaxValue;
		int total = count * Samples;
		Vector3 a = PositionAt(0, 0f);
		for (int k = 0; k < total; k++)
		{
			int seg = (k + 1) / Samples;
			float f = (float)((k + 1) % Samples) / Samples;
			if (seg == count)
			{
				seg = count - 1;
				f = 1f;
			}
			Vector3 b = PositionAt(seg, f);
			Vector3 ab = b - a;
			float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
			float sqr = (a + ab * t - p).sqrMagnitude;
			if (sqr < bestSqr)
			{
				bestSqr = sqr;
				bestTF = (k + t) / total;
			}
			a = b;
		}
		return bestTF;
	}

	internal float SegmentToTF(CurvySplineSegment point, float localF)
	{
		int count = SegmentCount;
		int index = ControlPoints.IndexOf(point);
		if (count == 0 || index < 0)
		{
			return 0f;
		}
		return Mathf.Clamp01((index + localF) / count);
	}

	internal Vector3 SegmentPosition(CurvySplineSegment point, float localF)
	{
		int seg;
		float f;
		if (!PointToSegment(point, localF, out seg, out f))
		{
			return point.Position;
		}
		return PositionAt(seg, f);
	}

	internal Vector3 SegmentTangent(CurvySplineSegment point, float localF)
	{
		int seg;
		float f;
		if (!PointToSegment(point, localF, out seg, out f))
		{
			return point.transform.forward;
		}
		return TangentAt(seg, f);
	}

	internal Quaternion SegmentOrientation(CurvySplineSegment point, float localF)
	{
		int seg;
		float f;
		if (!PointToSegment(point, localF, out seg, out f))
		{
			return point.transform.rotation;
		}
		return OrientationAt(seg, f);
	}

	CurvySplineSegment AddPoint(Vector3 position)
	{
		int index = ControlPoints.Count;
		GameObject go = new GameObject("CP" + index.ToString("D4"));
		go.transform.SetParent(transform);
		go.transform.position = position;
		CurvySplineSegment point = go.AddComponent<CurvySplineSegment>();
		mPoints = null;
		mDirty = true;
		return point;
	}

	int SegmentCount
	{
		get
		{
			int n = ControlPoints.Count;
			if (n < 2)
			{
				return 0;
			}
			return Closed ? n : n - 1;
		}
	}

	void SyncPoints()
	{
		bool stale = mPoints == null || mChildCount != transform.childCount;
		if (!stale && mPoints.Count > 0 && mPoints[0].transform.parent != transform)
		{
			stale = true;
		}
		if (!stale)
		{
			return;
		}
		List<CurvySplineSegment> points = new List<CurvySplineSegment>();
		int children = transform.childCount;
		for (int i = 0; i < children; i++)
		{
			CurvySplineSegment point = transform.GetChild(i).GetComponent<CurvySplineSegment>();
			if (point != null)
			{
				points.Add(point);
			}
		}
		mPoints = points;
		mChildCount = children;
		mDirty = true;
	}

	// Rebuilds the length table and up vectors when points, their positions or the settings changed.
	void EnsureCache()
	{
		List<CurvySplineSegment> points = ControlPoints;
		int n = points.Count;
		if (!mDirty)
		{
			if (mSnapshot == null || mSnapshot.Length != n || mSnapClosed != Closed || mSnapInterpolation != Interpolation || mSnapOrientation != Orientation)
			{
				mDirty = true;
			}
			else
			{
				for (int i = 0; i < n; i++)
				{
					if (points[i].transform.position != mSnapshot[i] || (Orientation == CurvyOrientation.ControlPoints && points[i].transform.rotation != mRotSnapshot[i]))
					{
						mDirty = true;
						break;
					}
				}
			}
		}
		if (!mDirty)
		{
			return;
		}
		mSnapshot = new Vector3[n];
		mRotSnapshot = new Quaternion[n];
		for (int i = 0; i < n; i++)
		{
			mSnapshot[i] = points[i].transform.position;
			mRotSnapshot[i] = points[i].transform.rotation;
		}
		mSnapClosed = Closed;
		mSnapInterpolation = Interpolation;
		mSnapOrientation = Orientation;
		mDirty = false;

		int count = SegmentCount;
		mDist = new float[count * Samples + 1];
		mUp = new Vector3[count * Samples + 1];
		mLength = 0f;
		if (count == 0)
		{
			return;
		}
		Vector3 prev = PositionAt(0, 0f);
		Vector3 prevTangent = SafeTangent(0, 0f, Vector3.forward);
		mUp[0] = InitialUp(points[0].transform.up, prevTangent);
		for (int k = 1; k <= count * Samples; k++)
		{
			int seg = Mathf.Min(k / Samples, count - 1);
			float f = (float)(k - seg * Samples) / Samples;
			Vector3 p = PositionAt(seg, f);
			mLength += Vector3.Distance(prev, p);
			mDist[k] = mLength;
			prev = p;
			// Carries the up vector along the curve, turning it only as much as the tangent turns.
			Vector3 tangent = SafeTangent(seg, f, prevTangent);
			Vector3 up = mUp[k - 1] - tangent * Vector3.Dot(mUp[k - 1], tangent);
			mUp[k] = up.sqrMagnitude > 1e-8f ? up.normalized : mUp[k - 1];
			prevTangent = tangent;
		}
	}

	float SampleDistance(int k)
	{
		return mDist[k];
	}

	static Vector3 InitialUp(Vector3 preferred, Vector3 tangent)
	{
		if (Mathf.Abs(Vector3.Dot(preferred.normalized, tangent)) > 0.99f)
		{
			// The axis least aligned with the tangent.
			Vector3 ax = new Vector3(Mathf.Abs(tangent.x), Mathf.Abs(tangent.y), Mathf.Abs(tangent.z));
			if (ax.x <= ax.y && ax.x <= ax.z)
			{
				preferred = Vector3.right;
			}
			else if (ax.y <= ax.z)
			{
				preferred = Vector3.up;
			}
			else
			{
				preferred = Vector3.forward;
			}
		}
		Vector3 up = preferred - tangent * Vector3.Dot(preferred, tangent);
		return up.sqrMagnitude > 1e-8f ? up.normalized : Vector3.up;
	}

	bool TFToSegment(float tf, out int seg, out float f)
	{
		int count = SegmentCount;
		seg = 0;
		f = 0f;
		if (count == 0)
		{
			return false;
		}
		float s = Mathf.Clamp01(tf) * count;
		seg = Mathf.Min(Mathf.FloorToInt(s), count - 1);
		f = s - seg;
		return true;
	}

	bool PointToSegment(CurvySplineSegment point, float localF, out int seg, out float f)
	{
		int count = SegmentCount;
		seg = ControlPoints.IndexOf(point);
		f = Mathf.Clamp01(localF);
		if (count == 0 || seg < 0)
		{
			return false;
		}
		if (seg >= count)
		{
			// The last point of an open spline starts no segment: it is the end of the one before it.
			seg = count - 1;
			f = 1f;
		}
		return true;
	}

	Vector3 SinglePosition()
	{
		List<CurvySplineSegment> points = ControlPoints;
		return points.Count > 0 ? points[0].Position : transform.position;
	}

	void Neighbours(int seg, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3)
	{
		List<CurvySplineSegment> points = ControlPoints;
		int n = points.Count;
		p1 = points[seg].transform.position;
		p2 = points[(seg + 1) % n].transform.position;
		if (seg > 0)
		{
			p0 = points[seg - 1].transform.position;
		}
		else
		{
			p0 = Closed ? points[n - 1].transform.position : p1;
		}
		if (seg + 2 < n)
		{
			p3 = points[seg + 2].transform.position;
		}
		else
		{
			p3 = Closed ? points[(seg + 2) % n].transform.position : p2;
		}
	}

	Vector3 PositionAt(int seg, float f)
	{
		Vector3 p0, p1, p2, p3;
		Neighbours(seg, out p0, out p1, out p2, out p3);
		if (Interpolation == CurvyInterpolation.Linear)
		{
			return Vector3.Lerp(p1, p2, f);
		}
		// Catmull-Rom (TCB and Bezier are drawn the same way here).
		float f2 = f * f;
		float f3 = f2 * f;
		return 0.5f * (2f * p1 + (p2 - p0) * f + (2f * p0 - 5f * p1 + 4f * p2 - p3) * f2 + (3f * p1 - p0 - 3f * p2 + p3) * f3);
	}

	Vector3 Derivative(int seg, float f)
	{
		Vector3 p0, p1, p2, p3;
		Neighbours(seg, out p0, out p1, out p2, out p3);
		if (Interpolation == CurvyInterpolation.Linear)
		{
			return p2 - p1;
		}
		return 0.5f * ((p2 - p0) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (2f * f) + (3f * p1 - p0 - 3f * p2 + p3) * (3f * f * f));
	}

	Vector3 SafeTangent(int seg, float f, Vector3 fallback)
	{
		Vector3 d = Derivative(seg, f);
		if (d.sqrMagnitude > 1e-10f)
		{
			return d.normalized;
		}
		List<CurvySplineSegment> points = ControlPoints;
		Vector3 chord = points[(seg + 1) % points.Count].transform.position - points[seg].transform.position;
		return chord.sqrMagnitude > 1e-10f ? chord.normalized : fallback;
	}

	Vector3 TangentAt(int seg, float f)
	{
		return SafeTangent(seg, f, transform.forward);
	}

	Quaternion OrientationAt(int seg, float f)
	{
		EnsureCache();
		Vector3 tangent = TangentAt(seg, f);
		Vector3 up;
		if (Orientation == CurvyOrientation.ControlPoints)
		{
			List<CurvySplineSegment> points = ControlPoints;
			up = Vector3.Lerp(points[seg].transform.up, points[(seg + 1) % points.Count].transform.up, f);
		}
		else
		{
			float s = seg * Samples + f * Samples;
			int k = Mathf.Min(Mathf.FloorToInt(s), mUp.Length - 2);
			up = Vector3.Lerp(mUp[k], mUp[k + 1], s - k);
		}
		up = up - tangent * Vector3.Dot(up, tangent);
		if (up.sqrMagnitude < 1e-8f)
		{
			up = InitialUp(Vector3.up, tangent);
		}
		return Quaternion.LookRotation(tangent, up.normalized);
	}

	static Vector3 UserValue(CurvySplineSegment point, int index)
	{
		if (point.UserValues == null || index < 0 || index >= point.UserValues.Length)
		{
			return Vector3.zero;
		}
		return point.UserValues[index];
	}
}
