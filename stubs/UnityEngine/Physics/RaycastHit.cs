// Stand-in for UnityEngine.RaycastHit: the collider a ray hit, where, and how far along the ray.
namespace UnityEngine
{
	public struct RaycastHit
	{
		Collider hitCollider;
		Vector3 hitPoint;
		float hitDistance;

		internal RaycastHit(Collider collider, Vector3 point, float distance)
		{
			hitCollider = collider;
			hitPoint = point;
			hitDistance = distance;
		}

		public Collider collider
		{
			get { return hitCollider; }
		}

		public Vector3 point
		{
			get { return hitPoint; }
		}

		public float distance
		{
			get { return hitDistance; }
		}
	}
}
