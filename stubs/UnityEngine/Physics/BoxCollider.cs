// Stand-in for UnityEngine.BoxCollider: a box (center, size) taken by its world axis-aligned bounds.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// <summary>
		/// Unlike Unity, a disabled collider still reports its box here.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				Vector3 half = 0.5f * new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z));
				Quaternion r = transform.rotation;
				Vector3 ax = r * new Vector3(half.x, 0f, 0f);
				Vector3 ay = r * new Vector3(0f, half.y, 0f);
				Vector3 az = r * new Vector3(0f, 0f, half.z);
				Vector3 extents = new Vector3(
					Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
					Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
					Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(transform.TransformPoint(center), 2f * extents);
			}
		}
	}
}
