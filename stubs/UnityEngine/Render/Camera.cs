// Stand-in for UnityEngine.Camera: converts between world and viewport points with a perspective or orthographic projection from its transform (scale ignored); renders nothing.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (!c.enabled)
					{
						continue;
					}
					if (c.tag == "MainCamera")
					{
						return c;
					}
					// Unlike Unity, whose Camera.main gives null when no enabled camera is tagged
					// MainCamera, this stub falls back to the first enabled camera it finds.
					if (first == null)
					{
						first = c;
					}
				}
				return first;
			}
		}

		public float aspect
		{
			get { return (float)Screen.width / (float)Screen.height; }
		}

		public int pixelWidth
		{
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		// Half the view's height and width at distance 1 (perspective) or overall (orthographic).
		float HalfHeight(float distance)
		{
			if (orthographic)
			{
				return orthographicSize;
			}
			return distance * Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeight(local.z);
			float halfWidth = halfHeight * aspect;
			return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeight(position.z);
			float halfWidth = halfHeight * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}
	}
}
