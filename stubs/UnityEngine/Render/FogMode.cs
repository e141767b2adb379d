// Stand-in for UnityEngine.FogMode: the fog falloff kinds.
namespace UnityEngine
{
	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}
}
