// Stand-in for UnityEngine.GameObject and Component: components, active state, messages and the legacy shortcuts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfValue = true;
		[NonSerialized] internal bool isAsset;
		[NonSerialized] internal bool keepOnLoad;
		public int layer;
		public string tag = "Untagged";

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool suspended)
		{
			this.name = name;
			isAsset = Engine.BuildingAssets;
			Attach(new Transform());
			if (!isAsset)
			{
				Engine.Register(this);
			}
		}

		internal void Attach(Component c)
		{
			c.holder = this;
			components.Add(c);
			if (c is MonoBehaviour mb && !isAsset)
			{
				Engine.behaviours.Add(mb);
			}
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public bool activeSelf
		{
			get { return activeSelfValue; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isAsset || !activeSelfValue)
				{
					return false;
				}
				Transform parent = transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfValue)
			{
				return;
			}
			bool was = activeInHierarchy;
			if (!value)
			{
				if (was)
				{
					Engine.Deactivate(this);
				}
				activeSelfValue = false;
			}
			else
			{
				activeSelfValue = true;
				if (activeInHierarchy)
				{
					Engine.Activate(this);
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (needed != null && GetComponent(needed) == null && !needed.IsAbstract)
					{
						AddComponent(needed);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb && activeInHierarchy)
			{
				Engine.Awaken(mb);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return GetComponents(typeof(T)).Cast<T>().ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy && !isAsset)
			{
				return null;
			}
			Component c = GetComponent(type);
			if (c != null)
			{
				return c;
			}
			foreach (Transform child in transform.children)
			{
				if (child.gameObject.activeSelf)
				{
					c = child.gameObject.GetComponentInChildren(type);
					if (c != null)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			Collect(type, includeInactive, found);
			return found.ToArray();
		}

		void Collect(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeSelfValue)
			{
				return;
			}
			found.AddRange(GetComponents(type));
			foreach (Transform child in transform.children)
			{
				child.gameObject.Collect(type, includeInactive, found);
			}
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		/// <summary>
		/// Each GameObject from here up to the root is searched whether it is active or not, unlike
		/// Unity, whose GetComponentInParent returns only components on active GameObjects.
		/// </summary>
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					received |= Engine.Call(mb, methodName, value, true);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Split(new[] { '/' }, 2);
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.activeInHierarchy && go.name == path[0] && (path.Length == 1 || go.transform.parent == null))
				{
					Transform found = path.Length == 1 ? go.transform : go.transform.Find(path[1]);
					if (found != null && found.gameObject.activeInHierarchy)
					{
						return found.gameObject;
					}
				}
			}
			return null;
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject holder;

		public GameObject gameObject
		{
			get { return holder; }
		}

		public Transform transform
		{
			get { return holder == null ? null : holder.transform; }
		}

		public override string name
		{
			get { return holder == null ? base.name : holder.name; }
			set { if (holder != null) holder.name = value; }
		}

		public string tag
		{
			get { return holder.tag; }
			set { holder.tag = value; }
		}

		public Component GetComponent(Type type) { return holder.GetComponent(type); }
		public T GetComponent<T>() { return holder.GetComponent<T>(); }
		public T[] GetComponents<T>() { return holder.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return holder.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return holder.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return holder.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			holder.SendMessage(methodName, value, options);
		}

		public Rigidbody rigidbody { get { return holder.rigidbody; } }
		public Collider collider { get { return holder.collider; } }
		public Renderer renderer { get { return holder.renderer; } }
		public AudioSource audio { get { return holder.audio; } }
		public Animation animation { get { return holder.animation; } }
		public ParticleSystem particleSystem { get { return holder.particleSystem; } }
		public Camera camera { get { return holder.camera; } }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (value == enabledValue)
				{
					return;
				}
				enabledValue = value;
				if (this is MonoBehaviour mb && holder != null && holder.activeInHierarchy && mb.awoken)
				{
					Engine.Call(mb, value ? "OnEnable" : "OnDisable", null, false);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledValue && holder != null && holder.activeInHierarchy; }
		}
	}
}
