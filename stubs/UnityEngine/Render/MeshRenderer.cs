// Stand-in for UnityEngine.MeshRenderer: a Renderer with nothing of its own.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
