// Stand-in for UnityEngine.RigidbodyInterpolation: the interpolation setting a Rigidbody keeps (no effect here).
namespace UnityEngine
{
	public enum RigidbodyInterpolation
	{
		None,
		Interpolate
	}
}
