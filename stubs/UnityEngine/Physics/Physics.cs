// Stand-in for UnityEngine.Physics: boxes and spheres; ray and sphere queries; each step moves bodies, resolves contacts and sends trigger/collision messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Physics
	{
		const float Skin = 0.01f;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<Pair> ignored = new HashSet<Pair>();
		static Dictionary<Pair, bool> touching = new Dictionary<Pair, bool>();

		struct Pair : IEquatable<Pair>
		{
			public readonly Collider a;
			public readonly Collider b;

			public Pair(Collider a, Collider b)
			{
				this.a = a;
				this.b = b;
			}

			public bool Equals(Pair other)
			{
				return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b)) || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
			}

			public override bool Equals(object obj)
			{
				return obj is Pair && Equals((Pair)obj);
			}

			public override int GetHashCode()
			{
				return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
			}
		}

		struct Shape
		{
			public bool sphere;
			public Vector3 center;
			public float radius;
			public Vector3 min;
			public Vector3 max;
		}

		struct Message
		{
			public GameObject target;
			public string name;
			public object value;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, maxDistance);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (direction.sqrMagnitude == 0f)
			{
				return hits.ToArray();
			}
			Vector3 dir = direction.normalized;
			foreach (Collider c in ActiveColliders())
			{
				float t;
				if (RayHits(ShapeOf(c), origin, dir, out t) && t <= maxDistance)
				{
					hits.Add(new RaycastHit(c, origin + dir * t, t));
				}
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			Shape probe = new Shape { sphere = true, center = position, radius = radius };
			List<Collider> found = new List<Collider>();
			foreach (Collider c in ActiveColliders())
			{
				Vector3 normal;
				float depth;
				if (Overlap(ShapeOf(c), probe, 0f, out normal, out depth))
				{
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore)
			{
				ignored.Add(new Pair(collider1, collider2));
			}
			else
			{
				ignored.Remove(new Pair(collider1, collider2));
			}
		}

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
			{
				body.Step(dt, gravity);
			}

			ignored.RemoveWhere(p => p.a == null || p.b == null);
			List<Collider> colliders = ActiveColliders();
			int count = colliders.Count;
			Rigidbody[] bodies = new Rigidbody[count];
			Shape[] shapes = new Shape[count];
			for (int i = 0; i < count; i++)
			{
				bodies[i] = colliders[i].GetComponentInParent<Rigidbody>();
				shapes[i] = ShapeOf(colliders[i]);
			}

			Dictionary<Pair, bool> now = new Dictionary<Pair, bool>();
			List<Message> messages = new List<Message>();
			for (int i = 0; i < count; i++)
			{
				Rigidbody ra = bodies[i];
				if (ra == null)
				{
					continue;
				}
				for (int j = 0; j < count; j++)
				{
					Rigidbody rb = bodies[j];
					if (j == i || ReferenceEquals(ra, rb) || (rb != null && j < i))
					{
						continue;
					}
					Collider a = colliders[i];
					Collider b = colliders[j];
					Pair pair = new Pair(a, b);
					if (ignored.Contains(pair))
					{
						continue;
					}
					bool trigger = a.isTrigger || b.isTrigger;
					bool dynamicA = !ra.isKinematic;
					bool dynamicB = rb != null && !rb.isKinematic;
					if (!trigger && !dynamicA && !dynamicB)
					{
						continue;
					}
					Vector3 normal;
					float depth;
					if (!Overlap(ShapeOf(a), rb != null ? ShapeOf(b) : shapes[j], Skin, out normal, out depth))
					{
						continue;
					}
					bool wasTrigger;
					bool stay = touching.TryGetValue(pair, out wasTrigger) && wasTrigger == trigger;
					now[pair] = trigger;
					if (trigger)
					{
						string name = stay ? "OnTriggerStay" : "OnTriggerEnter";
						Queue(messages, a, ra, name, b);
						Queue(messages, b, rb, name, a);
						continue;
					}

					Vector3 va = ra.velocity;
					Vector3 vb = rb != null ? rb.velocity : Vector3.zero;
					if (depth > 0f)
					{
						// The overlap is split evenly between two dynamic bodies whatever their
						// masses, or pushed entirely onto the single dynamic one; Unity's solver
						// weighs the correction by mass.
						float shareA = dynamicA && dynamicB ? 0.5f : (dynamicA ? 1f : 0f);
						if (dynamicA)
						{
							ra.transform.position += normal * (depth * shareA);
						}
						if (dynamicB)
						{
							rb.transform.position -= normal * (depth * (1f - shareA));
						}
					}
					// Only the part of each velocity that drives the bodies into each other along
					// the normal is removed, with no bounce or friction; Unity applies the
					// colliders' physic materials, whose default friction slows sliding contacts.
					if (dynamicA && Vector3.Dot(ra.velocity, normal) < 0f)
					{
						ra.velocity -= normal * Vector3.Dot(ra.velocity, normal);
					}
					if (dynamicB && Vector3.Dot(rb.velocity, normal) > 0f)
					{
						rb.velocity -= normal * Vector3.Dot(rb.velocity, normal);
					}
					string collision = stay ? "OnCollisionStay" : "OnCollisionEnter";
					Queue(messages, a, ra, collision, new Collision(b, rb, new[] { new ContactPoint(normal) }, vb - va));
					Queue(messages, b, rb, collision, new Collision(a, ra, new[] { new ContactPoint(-normal) }, va - vb));
				}
			}

			foreach (KeyValuePair<Pair, bool> old in touching)
			{
				Collider a = old.Key.a;
				Collider b = old.Key.b;
				if (now.ContainsKey(old.Key) || !Present(a) || !Present(b))
				{
					continue;
				}
				Rigidbody ra = a.GetComponentInParent<Rigidbody>();
				Rigidbody rb = b.GetComponentInParent<Rigidbody>();
				if (old.Value)
				{
					Queue(messages, a, ra, "OnTriggerExit", b);
					Queue(messages, b, rb, "OnTriggerExit", a);
				}
				else
				{
					Vector3 va = ra != null ? ra.velocity : Vector3.zero;
					Vector3 vb = rb != null ? rb.velocity : Vector3.zero;
					Queue(messages, a, ra, "OnCollisionExit", new Collision(b, rb, new ContactPoint[0], vb - va));
					Queue(messages, b, rb, "OnCollisionExit", new Collision(a, ra, new ContactPoint[0], va - vb));
				}
			}
			touching = now;

			foreach (Message m in messages)
			{
				if (m.target != null)
				{
					m.target.SendMessage(m.name, m.value, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		static void Queue(List<Message> messages, Collider receiver, Rigidbody body, string name, object value)
		{
			messages.Add(new Message { target = receiver.gameObject, name = name, value = value });
			if (body != null && body.gameObject != receiver.gameObject)
			{
				messages.Add(new Message { target = body.gameObject, name = name, value = value });
			}
		}

		static bool Present(Collider c)
		{
			return c != null && c.enabled && c.gameObject.activeInHierarchy;
		}

		static List<Collider> ActiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c.enabled)
				{
					list.Add(c);
				}
			}
			return list;
		}

		static Shape ShapeOf(Collider c)
		{
			Shape s = new Shape();
			SphereCollider sphere = c as SphereCollider;
			if (sphere != null)
			{
				s.sphere = true;
				s.center = sphere.WorldCenter;
				s.radius = sphere.WorldRadius;
				s.min = s.center - s.radius * Vector3.one;
				s.max = s.center + s.radius * Vector3.one;
			}
			else
			{
				// A box collider is taken as its world axis-aligned bounds, so a rotated box
				// collides and is hit by rays as that larger enclosing box; Unity tests the
				// rotated box itself.
				Bounds b = c.bounds;
				s.center = b.center;
				s.min = b.min;
				s.max = b.max;
			}
			return s;
		}

		// True when the shapes overlap or lie within skin of each other; normal points from b toward a.
		static bool Overlap(Shape a, Shape b, float skin, out Vector3 normal, out float depth)
		{
			if (a.sphere && b.sphere)
			{
				Vector3 d = a.center - b.center;
				float distance = d.magnitude;
				normal = distance > 0f ? d / distance : Vector3.up;
				depth = a.radius + b.radius - distance;
				return depth >= -skin;
			}
			if (a.sphere)
			{
				return SphereBox(a, b, skin, out normal, out depth);
			}
			if (b.sphere)
			{
				bool hit = SphereBox(b, a, skin, out normal, out depth);
				normal = -normal;
				return hit;
			}
			Vector3 delta = a.center - b.center;
			Vector3 ea = 0.5f * (a.max - a.min);
			Vector3 eb = 0.5f * (b.max - b.min);
			float ox = ea.x + eb.x - Mathf.Abs(delta.x);
			float oy = ea.y + eb.y - Mathf.Abs(delta.y);
			float oz = ea.z + eb.z - Mathf.Abs(delta.z);
			if (ox < -skin || oy < -skin || oz < -skin)
			{
				normal = Vector3.zero;
				depth = 0f;
				return false;
			}
			if (oy <= ox && oy <= oz)
			{
				normal = delta.y >= 0f ? Vector3.up : Vector3.down;
				depth = oy;
			}
			else if (ox <= oz)
			{
				normal = delta.x >= 0f ? Vector3.right : Vector3.left;
				depth = ox;
			}
			else
			{
				normal = delta.z >= 0f ? Vector3.forward : Vector3.back;
				depth = oz;
			}
			return true;
		}

		// Normal points from the box toward the sphere.
		static bool SphereBox(Shape sphere, Shape box, float skin, out Vector3 normal, out float depth)
		{
			Vector3 c = sphere.center;
			Vector3 closest = Vector3.Min(Vector3.Max(c, box.min), box.max);
			Vector3 d = c - closest;
			float distance = d.magnitude;
			if (distance > 0f)
			{
				normal = d / distance;
				depth = sphere.radius - distance;
				return depth >= -skin;
			}
			float[] faces = { box.max.y - c.y, c.y - box.min.y, box.max.x - c.x, c.x - box.min.x, box.max.z - c.z, c.z - box.min.z };
			Vector3[] normals = { Vector3.up, Vector3.down, Vector3.right, Vector3.left, Vector3.forward, Vector3.back };
			int best = 0;
			for (int i = 1; i < faces.Length; i++)
			{
				if (faces[i] < faces[best])
				{
					best = i;
				}
			}
			normal = normals[best];
			depth = faces[best] + sphere.radius;
			return true;
		}

		// Rays starting inside a shape do not hit it.
		static bool RayHits(Shape s, Vector3 origin, Vector3 dir, out float t)
		{
			t = 0f;
			if (s.sphere)
			{
				Vector3 oc = origin - s.center;
				float b = Vector3.Dot(oc, dir);
				float c = Vector3.Dot(oc, oc) - s.radius * s.radius;
				if (c <= 0f)
				{
					return false;
				}
				float disc = b * b - c;
				if (disc < 0f)
				{
					return false;
				}
				t = -b - Mathf.Sqrt(disc);
				return t >= 0f;
			}
			float near = 0f;
			float far = float.PositiveInfinity;
			bool inside = true;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = Axis(origin, axis);
				float d = Axis(dir, axis);
				float lo = Axis(s.min, axis);
				float hi = Axis(s.max, axis);
				if (o <= lo || o >= hi)
				{
					inside = false;
				}
				if (Mathf.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi)
					{
						return false;
					}
					continue;
				}
				float t1 = (lo - o) / d;
				float t2 = (hi - o) / d;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				near = Mathf.Max(near, t1);
				far = Mathf.Min(far, t2);
				if (near > far)
				{
					return false;
				}
			}
			t = near;
			return !inside;
		}

		static float Axis(Vector3 v, int axis)
		{
			return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
		}
	}
}
