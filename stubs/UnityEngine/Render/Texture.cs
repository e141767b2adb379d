// Stand-in for UnityEngine.Texture: keeps its size and anisotropic level; holds no pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int anisoLevel = 1;

		public int width { get; internal set; }

		public int height { get; internal set; }
	}
}
