// Stand-in for UnityEngine.TextureFormat: the pixel formats the game names.
namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5
	}
}
