// Stand-in for UnityEngine.Light: an enable-able component that lights nothing.
namespace UnityEngine
{
	public class Light : Behaviour
	{
	}
}
