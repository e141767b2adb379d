/*
 * Enemy that runs along a Curvy spline once BeginChase is called. Each frame it advances by
 * baseSpeed times the spline's user value at its current spot and faces along the spline's
 * orientation. Restart rewinds it to distance 0, stops it and makes its rigidbody kinematic.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider), typeof(Rigidbody))]
	public class Chaser : GameEnt
	{
		public CurvySplineBase spline;
		
		bool isMoving;
		float distance;

		public float baseSpeed = 50;

		public bool IsMoving
		{
			get { return isMoving; }
			set { isMoving = value; }
		}

		protected override void Awake()
		{
			base.Awake();

			entType = EntType.Enemy;
		}

		public override void Restart()
		{
			base.Restart();

			cachedRigidbody.isKinematic = true;
			distance = 0;
			isMoving = false;
		}

		protected override void Update()
		{
			base.Update();

			if (IsMoving)
			{
				float currentTF = spline.DistanceToTF(distance);
				// Only the x of user value 0 is used as a speed factor. For example, baseSpeed 50
				// and a user value x of 0.5 move it 25 units per second.
				Vector2 spd = baseSpeed * spline.InterpolateUserValue(currentTF, 0);

				distance += Time.deltaTime * spd.x;
				cachedTransform.position = spline.InterpolateByDistance(distance);

				// Orientation is sampled at the new distance after the move, and world up is kept
				// as up so the chaser does not roll.
				Quaternion q = spline.GetOrientationFast(spline.DistanceToTF(distance));

				Vector3 forward = q * Vector3.forward;
				cachedTransform.rotation = Quaternion.LookRotation(forward, Vector3.up);
			}
		}

		public void BeginChase()
		{
			IsMoving = true;
		}
	}

}
