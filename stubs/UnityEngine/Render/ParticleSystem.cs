// Stand-in for UnityEngine.ParticleSystem: a component that simulates and draws no particles.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public void Simulate(float t, bool withChildren, bool restart)
		{
		}
	}
}
