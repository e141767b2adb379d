// Stand-in for UnityEngine.Collision: what OnCollisionEnter/Stay/Exit receive about the other collider.
namespace UnityEngine
{
	public class Collision
	{
		readonly Collider other;
		readonly Rigidbody otherBody;
		readonly ContactPoint[] contactPoints;
		readonly Vector3 relative;

		internal Collision(Collider other, Rigidbody otherBody, ContactPoint[] contacts, Vector3 relativeVelocity)
		{
			this.other = other;
			this.otherBody = otherBody;
			contactPoints = contacts;
			relative = relativeVelocity;
		}

		public GameObject gameObject
		{
			// Collider's object even with a rigidbody; Unity then returns the rigidbody's object.
			get { return other.gameObject; }
		}

		public Transform transform
		{
			get { return other.transform; }
		}

		public ContactPoint[] contacts
		{
			get { return contactPoints; }
		}

		public Vector3 relativeVelocity
		{
			get { return relative; }
		}
	}
}
