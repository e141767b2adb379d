// Stand-in for PigeonCoop's Trail: keeps whether it emits; draws nothing.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	public class Trail : MonoBehaviour
	{
		public bool Emit = true;

		public void ClearSystem(bool emitState)
		{
			Emit = emitState;
		}
	}
}
