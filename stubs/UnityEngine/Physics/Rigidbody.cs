// Stand-in for UnityEngine.Rigidbody: integrates forces, gravity and spin each physics step unless kinematic.
using System;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		[NonSerialized] public Vector3 velocity;
		[NonSerialized] public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		public float mass = 1f;
		public float angularDrag = 0.05f;
		public float maxAngularVelocity = 7f;
		public RigidbodyInterpolation interpolation;

		[NonSerialized] Vector3 force;
		[NonSerialized] Vector3 torque;
		[NonSerialized] bool moving;
		[NonSerialized] Vector3 moveTarget;

		public Vector3 position
		{
			get { return transform.position; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
		}

		public void AddForce(Vector3 force)
		{
			this.force += force;
		}

		public void AddTorque(Vector3 torque)
		{
			this.torque += torque;
		}

		public void AddRelativeTorque(Vector3 torque)
		{
			this.torque += transform.rotation * torque;
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 delta = position - (explosionPosition - upwardsModifier * Vector3.up);
			float distance = delta.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius)
			{
				return;
			}
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 direction = distance > 0f ? delta / distance : Vector3.up;
			AddForce(direction * (explosionForce * falloff));
		}

		public void MovePosition(Vector3 position)
		{
			moving = true;
			moveTarget = position;
		}

		internal void Step(float dt, Vector3 gravity)
		{
			if (moving)
			{
				transform.position = moveTarget;
				moving = false;
			}
			if (isKinematic)
			{
				force = Vector3.zero;
				torque = Vector3.zero;
				return;
			}
			Vector3 acceleration = force / mass;
			if (useGravity)
			{
				acceleration += gravity;
			}
			velocity += acceleration * dt;
			// Torque is divided by mass here, while Unity divides it by the body's inertia tensor,
			// so spin builds at other rates than in Unity.
			angularVelocity += torque / mass * dt;
			angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			if (angularVelocity.magnitude > maxAngularVelocity)
			{
				angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			}
			force = Vector3.zero;
			torque = Vector3.zero;
			transform.position += velocity * dt;
			float spin = angularVelocity.magnitude;
			if (spin > 0f)
			{
				transform.rotation = Quaternion.AngleAxis(spin * dt * Mathf.Rad2Deg, angularVelocity / spin) * transform.rotation;
			}
		}
	}
}
