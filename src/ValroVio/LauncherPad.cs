/*
 * A GameEnt that holds only a launch force, by default 5 in x and 10 up.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider))]
	public class LauncherPad : GameEnt
	{
		[Tooltip("Force applied when player collides")]
		public Vector3 force = new Vector3(5f, 10f, 0);
	}
}
