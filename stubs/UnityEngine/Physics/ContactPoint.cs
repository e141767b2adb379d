// Stand-in for UnityEngine.ContactPoint: the contact normal of a collision, pointing toward the receiving body.
namespace UnityEngine
{
	public struct ContactPoint
	{
		Vector3 normalValue;

		internal ContactPoint(Vector3 normal)
		{
			normalValue = normal;
		}

		public Vector3 normal
		{
			get { return normalValue; }
		}
	}
}
