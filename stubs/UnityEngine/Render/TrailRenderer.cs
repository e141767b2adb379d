// Stand-in for UnityEngine.TrailRenderer: keeps its trail time; draws nothing.
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}
}
