// Stand-in for Curvy's FollowSpline: moves its transform along a spline at Speed world units per second.
using UnityEngine;

namespace FluffyUnderware.Curvy
{
	public class FollowSpline : MonoBehaviour
	{
		public CurvySplineBase Spline;
		public float InitialF;
		public float Speed;
		public CurvyClamping Clamping = CurvyClamping.Clamp;
		public bool SetOrientation = true;
		public CurvyUpdateMethod UpdateIn = CurvyUpdateMethod.Update;

		protected float mDirection = 1f;

		public Transform Transform
		{
			get { return transform; }
		}

		public float CurrentTF { get; set; }

		void Start()
		{
			Initialize();
		}

		public void Initialize()
		{
			CurrentTF = InitialF;
			mDirection = 1f;
			Place();
		}

		void Update()
		{
			if (UpdateIn == CurvyUpdateMethod.Update)
			{
				Refresh();
			}
		}

		void LateUpdate()
		{
			if (UpdateIn == CurvyUpdateMethod.LateUpdate)
			{
				Refresh();
			}
		}

		void FixedUpdate()
		{
			if (UpdateIn == CurvyUpdateMethod.FixedUpdate)
			{
				Refresh();
			}
		}

		public virtual void Refresh()
		{
			if (Spline == null)
			{
				return;
			}
			float length = Spline.Length;
			float step = UpdateIn == CurvyUpdateMethod.FixedUpdate ? Time.fixedDeltaTime : Time.deltaTime;
			float distance = Spline.TFToDistance(CurrentTF) + Speed * mDirection * step;
			if (length > 0f)
			{
				switch (Clamping)
				{
					case CurvyClamping.Loop:
						distance = Mathf.Repeat(distance, length);
						break;
					case CurvyClamping.PingPong:
						if (distance > length)
						{
							distance = 2f * length - distance;
							mDirection = -mDirection;
						}
						else if (distance < 0f)
						{
							distance = -distance;
							mDirection = -mDirection;
						}
						distance = Mathf.Clamp(distance, 0f, length);
						break;
					default:
						distance = Mathf.Clamp(distance, 0f, length);
						break;
				}
			}
			CurrentTF = Spline.DistanceToTF(distance);
			Place();
		}

		protected virtual void Place()
		{
			if (Spline == null)
			{
				return;
			}
			transform.position = Spline.Interpolate(CurrentTF);
			if (SetOrientation)
			{
				transform.rotation = Spline.GetOrientationFast(CurrentTF);
			}
		}
	}
}
