// Stand-in for UnityEngine.Renderer: keeps its enabled flag and material (the first read of `material` makes this renderer its own copy); draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		bool enabledValue = true;
		Material current;

		public bool enabled
		{
			get { return enabledValue; }
			set { enabledValue = value; }
		}

		public bool isVisible
		{
			get { return enabledValue && gameObject != null && gameObject.activeInHierarchy; }
		}

		public Material material
		{
			get
			{
				if (current != null && current.instanceOwner != this)
				{
					current = new Material(current);
					current.instanceOwner = this;
				}
				return current;
			}
			set { current = value; }
		}

		public Material[] materials
		{
			get { return new Material[] { material }; }
		}
	}
}
