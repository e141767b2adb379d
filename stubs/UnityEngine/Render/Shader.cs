// Stand-in for UnityEngine.Shader: a named object; compiles and shades nothing.
namespace UnityEngine
{
	public class Shader : Object
	{
	}
}
